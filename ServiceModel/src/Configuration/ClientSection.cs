/*
 * Reads a configuration section whose default collection holds register elements, each tying a
 * contract type name to the address of that service's description. The channel factory loads this
 * section and looks up an entry by the contract's full name to find where to fetch endpoints.
 */
using System.Configuration;
using System.ServiceModel;

namespace ServiceModel.Configuration
{
    public class ClientSection : ConfigurationSection
    {
        private const string SectionName = "serviceMetadataInfo";

        [ConfigurationProperty(SectionName, IsRequired = false, IsDefaultCollection = true)]
        public ServiceInfoCollection ServiceMetadataInfo
        {
            get { return (ServiceInfoCollection)this[SectionName]; }
        }
    }

    [ConfigurationCollection(typeof(ServiceInfoElement), CollectionType = ConfigurationElementCollectionType.BasicMap, AddItemName = "register")]
    public class ServiceInfoCollection : ConfigurationElementCollection
    {
        public ServiceInfoCollection() : base()
        {
        }

        /// <summary>
        /// Returns the entry whose serviceContractType equals the key, or null when none matches.
        /// The channel factory relies on that null to report a contract that has no entry.
        /// </summary>
        public ServiceInfoElement this[string serviceContractType]
        {
            get { return (ServiceInfoElement)BaseGet(serviceContractType); }
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new ServiceInfoElement();
        }

        /// <summary>
        /// Each entry's key is its serviceContractType, so lookups through the indexer go by that
        /// attribute.
        /// </summary>
        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((ServiceInfoElement)element).ServiceContractType;
        }
    }
}
