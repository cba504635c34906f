/*
 * Describes one register entry with two required attributes: the contract type name, which keys
 * the collection, and the address of the service description. An entry missing either attribute is
 * rejected when the section loads.
 */
using System.Configuration;

namespace ServiceModel.Configuration
{
    public class ServiceInfoElement : ConfigurationElement
    {
        private const string _ServiceWsdlUri = "serviceWsdlUri";
        private const string _ServiceContractType = "serviceContractType";

        [ConfigurationProperty(_ServiceContractType, IsRequired = true, IsKey = true)]
        public string ServiceContractType
        {
            get { return (string)this[_ServiceContractType]; }
        }

        [ConfigurationProperty(_ServiceWsdlUri, IsRequired = true, IsKey = false)]
        public string ServiceWsdlUri
        {
            get { return (string)this[_ServiceWsdlUri]; }
        }
    }
}
