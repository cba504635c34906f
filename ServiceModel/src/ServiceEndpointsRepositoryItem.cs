/*
 * Pairs a cached endpoint collection with the description timestamp under which it was resolved.
 * The repository compares this timestamp with a freshly imported one to decide whether to replace
 * the entry.
 */
using System;
using System.ServiceModel.Description;

namespace ServiceModel
{
    class ServiceEndpointsRepositoryItem
    {
        private DateTime _wsdlTimestamp;
        private ServiceEndpointCollection _serviceEndpoints;

        /// <summary>
        /// Leaves the timestamp at DateTime.MinValue and the endpoints null. The repository uses
        /// only the two-argument constructor.
        /// </summary>
        public ServiceEndpointsRepositoryItem()
        {
        }

        public ServiceEndpointsRepositoryItem(DateTime wsdlTimestamp, ServiceEndpointCollection serviceEndpoints)
        {
            this._serviceEndpoints = serviceEndpoints;
            this._wsdlTimestamp = wsdlTimestamp;
        }

        public DateTime WsdlTimestamp
        {
            get { return _wsdlTimestamp; }
            set { _wsdlTimestamp = value; }
        }

        public ServiceEndpointCollection ServiceEndpoints
        {
            get { return _serviceEndpoints; }
            set { _serviceEndpoints = value; }
        }
    }
}
