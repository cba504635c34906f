/*
 * Tests the ServiceModel library: which address SmartChannelFactory derives for a contract, the
 * background polling that drops a description that no longer imports, how Network ranks endpoints
 * by security zone and then scheme, and the round trip of the contract timestamp through WSDL
 * export and import. The first three interfaces are plain one-operation contracts whose names key
 * the factory test's cases, and the last carries the timestamp attribute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Text;
using System.Threading;
using System.Web.Services.Description;
using System.Xml;
using ServiceModel;
using ServiceModel.Metadata;
using Xunit;

namespace BackEnd.Tests
{
    [ServiceContract]
    public interface IUnregisteredService
    {
        [OperationContract]
        string Echo(string text);
    }

    [ServiceContract]
    public interface IRelativeAddressService
    {
        [OperationContract]
        string Echo(string text);
    }

    [ServiceContract]
    public interface IAbsentService
    {
        [OperationContract]
        string Echo(string text);
    }

    [ServiceContract]
    [WsdlContractTimestamp("en-US")]
    public interface ITimestampedService
    {
        [OperationContract]
        string Echo(string text);
    }

    public class ServiceModelTests
    {
        [Fact]
        public void ConfigurationDecidesWhereTheFactoryLooks()
        {
            // The repository's polling BackgroundWorker never completes; started under xunit's
            // context it would count as a pending async operation and the run would never end.
            SynchronizationContext.SetSynchronizationContext(null);

            // Assert.Throws needs exactly Exception here, not a subtype, and the message names the
            // contract's full type name.
            Exception missing = Assert.Throws<Exception>(() => new SmartChannelFactory<IUnregisteredService>());
            Assert.Contains(typeof(IUnregisteredService).FullName, missing.Message);

            // This contract's case ends in UriFormatException, not in the CommunicationException
            // of the next case.
            Assert.Throws<UriFormatException>(() => new SmartChannelFactory<IRelativeAddressService>());

            // The description fetch fails, and the message names the address it tried, with ?wsdl
            // after it and a closing period.
            CommunicationException absent = Assert.Throws<CommunicationException>(() => new SmartChannelFactory<IAbsentService>());
            Assert.Contains("http://localhost:1/Absent?wsdl.", absent.Message);

            // A Uri passed in is used as given, so its upper-case query appears unchanged in the
            // message.
            CommunicationException given = Assert.Throws<CommunicationException>(() => new SmartChannelFactory<IAbsentService>(new Uri("http://localhost:1/Absent?WSDL")));
            Assert.Contains("http://localhost:1/Absent?WSDL.", given.Message);
        }

        [Fact]
        public void PollingEvictsAServiceWhoseDescriptionFailsToImport()
        {
            SynchronizationContext.SetSynchronizationContext(null);
            // A service that answers the description request and the metadata request, the latter
            // with a section the import cannot read.
            HttpListener listener = new HttpListener();
            // This is the same host and port as the repository entry made below, so the poller's
            // requests reach this listener.
            listener.Prefixes.Add("http://localhost:8768/");
            listener.Start();
            new Thread(() =>
            {
                // The loop ends after two replies, and because the thread is a background thread
                // it cannot keep the process alive.
                for (int request = 0; request < 2; request++)
                {
                    HttpListenerContext context = listener.GetContext();
                    byte[] reply = Encoding.UTF8.GetBytes("<s:Envelope xmlns:s='http://www.w3.org/2003/05/soap-envelope'><s:Body>" +
                        "<Metadata xmlns='http://schemas.xmlsoap.org/ws/2004/09/mex'><MetadataSection Dialect='http://schemas.xmlsoap.org/wsdl/'>" +
                        "<x/></MetadataSection></Metadata></s:Body></s:Envelope>");
                    context.Response.ContentType = "application/soap+xml; charset=utf-8";
                    context.Response.OutputStream.Write(reply, 0, reply.Length);
                    context.Response.Close();
                }
            }) { IsBackground = true }.Start();

            // Under Mono no description is ever cached by Get, so the entry an earlier Get would
            // have made is put in directly.
            Uri address = new Uri("http://localhost:8768/Service?wsdl");
            Type repositoryType = typeof(ServiceEndpointCollectionRepository);
            // The repository's private static dictionary and its lock are reached by reflection,
            // and every read and write below holds that same lock so it does not race the poller.
            Dictionary<Uri, ServiceEndpointsRepositoryItem> repository = (Dictionary<Uri, ServiceEndpointsRepositoryItem>)repositoryType
                .GetField("_repository", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            object gate = repositoryType.GetField("_lock", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            lock (gate)
            {
                repository[address] = new ServiceEndpointsRepositoryItem(DateTime.MinValue, null);
            }

            bool evicted = false;
            // The next pass comes within the default interval of 60 s: Mono's settings provider
            // does not read the test's configuration in xunit's AppDomain.
            for (int wait = 0; wait < 70 && !evicted; wait++)
            {
                // The loop makes up to 70 one-second waits, 10 s past the 60 s interval, and stops
                // as soon as the key is gone.
                Thread.Sleep(1000);
                lock (gate)
                {
                    evicted = !repository.ContainsKey(address);
                }
            }
            // The listener is closed before asserting, so its port is freed whether or not the
            // check passes.
            listener.Close();
            Assert.True(evicted);
        }

        [Fact]
        public void LoopbackAndThisHostAreMyComputer()
        {
            Assert.Equal(SecurityZone.MyComputer, Network.GetSecurityZone(new Uri("http://127.0.0.1/Service")));
            Assert.Equal(SecurityZone.MyComputer, Network.GetSecurityZone(new Uri("http://" + Dns.GetHostName() + "/Service")));
        }

        [Fact]
        public void EndpointsSortByZoneThenByScheme()
        {
            // One remote http address and four localhost ones that differ only in scheme.
            List<ServiceEndpoint> endpoints = new[]
            {
                "http://service.example/Service",
                "https://localhost/Service",
                "http://localhost/Service",
                "net.tcp://localhost/Service",
                "net.pipe://localhost/Service",
            }.Select(address => new ServiceEndpoint(new ContractDescription("Service"), null, new EndpointAddress(address))).ToList();

            endpoints.Sort(Network.CompareServiceEndpointByZone);

            // The localhost entries come first, in the order pipe, tcp, http, https, and the
            // remote http comes last, after the local https, so zone is compared before scheme.
            Assert.Equal(
                new[] { "net.pipe", "net.tcp", "http", "https", "http" },
                endpoints.Select(endpoint => endpoint.Address.Uri.Scheme));
            Assert.Equal("service.example", endpoints[4].Address.Uri.Host);
        }

        [Fact]
        public void TimestampIsExportedIntoThePortTypeAndImportedBack()
        {
            ContractDescription contract = ContractDescription.GetContract(typeof(ITimestampedService));
            // Mono does not add the interface's attribute to Behaviors, and the test reads back the
            // instance it exports, so that one replaces any other.
            WsdlContractTimestampAttribute attribute = new WsdlContractTimestampAttribute("en-US");
            contract.Behaviors.Remove<WsdlContractTimestampAttribute>();
            contract.Behaviors.Add(attribute);
            WsdlExporter exporter = new WsdlExporter();
            exporter.ExportContract(contract);
            // The exported contract yields one WSDL document whose first port type holds the
            // timestamp in its documentation element.
            PortType portType = exporter.GeneratedWsdlDocuments[0].PortTypes[0];
            XmlElement timestamp = (XmlElement)portType.DocumentationElement
                .GetElementsByTagName("contractWsdlTimestamp", WsdlContractTimestampAttribute.ContractWsdlTimestampNamespace)[0];

            // The element uses the rd prefix and carries both the time and the culture name as
            // attributes.
            Assert.Equal("rd", timestamp.Prefix);
            Assert.NotEmpty(timestamp.GetAttribute("timeStamp"));
            Assert.Equal("en-US", timestamp.GetAttribute("cultureName"));

            // A client parses the element into DocumentationElement, with no Documentation string set.
            portType.DocumentationElement = portType.DocumentationElement;
            WsdlContractTimestampAttribute imported = Timestamp(Import(exporter));

            // The import keeps whole seconds only: for 12,345,678 ticks, 12,345,678 % 10,000,000 =
            // 2,345,678 is removed, leaving 10,000,000 as the value the import must return.
            Assert.Equal(attribute.TimeStamp.AddTicks(-(attribute.TimeStamp.Ticks % TimeSpan.TicksPerSecond)), imported.TimeStamp);
            Assert.Equal("en-US", imported.CultureInfo.Name);

            // With plain documentation text in its place, the import finds no timestamp and Find
            // below returns null.
            portType.Documentation = "A port type with no timestamp.";
            Assert.Null(Timestamp(Import(exporter)));
        }

        private static ContractDescription Import(WsdlExporter exporter)
        {
            // The metadata is built from the exporter's documents, so the edits made to portType
            // before each call reach the importer.
            WsdlImporter importer = new WsdlImporter(exporter.GetGeneratedMetadata());
            // The timestamp importer has to be registered before ImportAllContracts runs.
            importer.WsdlImportExtensions.Add(new WsdlContractTimestampImporter());
            return importer.ImportAllContracts().Single();
        }

        private static WsdlContractTimestampAttribute Timestamp(ContractDescription contract)
        {
            // Find returns null when no behavior of this type was added.
            return contract.Behaviors.Find<WsdlContractTimestampAttribute>();
        }
    }
}
