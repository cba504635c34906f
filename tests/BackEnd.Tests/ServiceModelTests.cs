using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security;
using System.ServiceModel;
using System.ServiceModel.Description;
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

            Exception missing = Assert.Throws<Exception>(() => new SmartChannelFactory<IUnregisteredService>());
            Assert.Contains(typeof(IUnregisteredService).FullName, missing.Message);

            Assert.Throws<UriFormatException>(() => new SmartChannelFactory<IRelativeAddressService>());

            CommunicationException absent = Assert.Throws<CommunicationException>(() => new SmartChannelFactory<IAbsentService>());
            Assert.Contains("http://localhost:1/Absent?wsdl.", absent.Message);

            CommunicationException given = Assert.Throws<CommunicationException>(() => new SmartChannelFactory<IAbsentService>(new Uri("http://localhost:1/Absent?WSDL")));
            Assert.Contains("http://localhost:1/Absent?WSDL.", given.Message);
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
            List<ServiceEndpoint> endpoints = new[]
            {
                "http://service.example/Service",
                "https://localhost/Service",
                "http://localhost/Service",
                "net.tcp://localhost/Service",
                "net.pipe://localhost/Service",
            }.Select(address => new ServiceEndpoint(new ContractDescription("Service"), null, new EndpointAddress(address))).ToList();

            endpoints.Sort(Network.CompareServiceEndpointByZone);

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
            PortType portType = exporter.GeneratedWsdlDocuments[0].PortTypes[0];
            XmlElement timestamp = (XmlElement)portType.DocumentationElement
                .GetElementsByTagName("contractWsdlTimestamp", WsdlContractTimestampAttribute.ContractWsdlTimestampNamespace)[0];

            Assert.Equal("rd", timestamp.Prefix);
            Assert.NotEmpty(timestamp.GetAttribute("timeStamp"));
            Assert.Equal("en-US", timestamp.GetAttribute("cultureName"));

            // A client parses the element into DocumentationElement, with no Documentation string set.
            portType.DocumentationElement = portType.DocumentationElement;
            WsdlContractTimestampAttribute imported = Timestamp(Import(exporter));

            Assert.Equal(attribute.TimeStamp.AddTicks(-(attribute.TimeStamp.Ticks % TimeSpan.TicksPerSecond)), imported.TimeStamp);
            Assert.Equal("en-US", imported.CultureInfo.Name);

            portType.Documentation = "A port type with no timestamp.";
            Assert.Null(Timestamp(Import(exporter)));
        }

        private static ContractDescription Import(WsdlExporter exporter)
        {
            WsdlImporter importer = new WsdlImporter(exporter.GetGeneratedMetadata());
            importer.WsdlImportExtensions.Add(new WsdlContractTimestampImporter());
            return importer.ImportAllContracts().Single();
        }

        private static WsdlContractTimestampAttribute Timestamp(ContractDescription contract)
        {
            return contract.Behaviors.Find<WsdlContractTimestampAttribute>();
        }
    }
}
