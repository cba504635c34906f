using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Xml.Serialization;
using thinktecture.ProxyModel.Test;

namespace StockQuotesExample
{
    /// <summary>
    /// Hosts StockService on a localhost TcpChannel, asks it for quotes of the symbols given on the
    /// command line through a remoting proxy, and writes them as the StockQuotes XML message.
    /// </summary>
    internal static class Program
    {
        private static void Main(string[] args)
        {
            ChannelServices.RegisterChannel(new TcpChannel(8765), false);
            RemotingConfiguration.RegisterWellKnownServiceType(typeof(StockService), "StockService", WellKnownObjectMode.Singleton);

            IStockService service = (IStockService)Activator.GetObject(typeof(IStockService), "tcp://localhost:8765/StockService");

            StockQuotes message = new StockQuotes();
            message.Quotes = service.GetStockQuotes(args);
            new XmlSerializer(typeof(StockQuotes)).Serialize(Console.Out, message);
            Console.WriteLine();
        }
    }
}
