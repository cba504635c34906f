/*
 * Hosts a one-operation greeting service on a local HTTP address, publishes its description over
 * HTTP GET, and calls it through a SmartChannelFactory given no address, so the factory's
 * configuration decides where it looks.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using ServiceModel;
using ServiceModel.Metadata;

namespace SmartChannelExample
{
    [ServiceContract]
    [WsdlContractTimestamp]
    public interface IGreetingService
    {
        [OperationContract]
        string Greet(string name);
    }

    public class GreetingService : IGreetingService
    {
        public string Greet(string name)
        {
            return "Hello, " + name;
        }
    }

    /// <summary>
    /// Hosts GreetingService with its description published over HTTP GET, then calls it through a
    /// SmartChannelFactory that App.config points at the service's address.
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            ServiceHost host = new ServiceHost(typeof(GreetingService), new Uri("http://localhost:8767/Greeting"));
            host.AddServiceEndpoint(typeof(IGreetingService), new BasicHttpBinding(), string.Empty);
            host.Description.Behaviors.Add(new ServiceMetadataBehavior { HttpGetEnabled = true });
            // The host must be open first, because constructing the factory already fetches the
            // service's description, as the factory tests show.
            host.Open();
            try
            {
                SmartChannelFactory<IGreetingService> factory = new SmartChannelFactory<IGreetingService>();
                IGreetingService channel = factory.CreateChannel();
                Console.WriteLine(channel.Greet("world"));
            }
            finally
            {
                // Closing in finally frees the port even when the call throws.
                host.Close();
            }
        }
    }
}
