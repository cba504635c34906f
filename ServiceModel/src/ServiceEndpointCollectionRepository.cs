/*
 * Caches resolved service endpoints per description address and keeps them current. On first use
 * of an address, Get resolves it; if the first endpoint's contract carries the timestamp behavior,
 * Get stores the result under the lock and serves it from then on. Otherwise the result is
 * returned uncached and resolved again on the next call. A background worker, started on first use
 * of the class, repeatedly snapshots the cache and re-resolves each address. It replaces an entry
 * whose timestamp differs, evicts an address on failure, then sleeps for the configured interval.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Description;
using ServiceModel.Metadata;
using System.Threading;

namespace ServiceModel
{
    internal static class ServiceEndpointCollectionRepository
    {
        /// <summary>
        /// Milliseconds between passes, taken from the WsdlChangelookUpInterval setting, which
        /// defaults to 60000 (one minute).
        /// </summary>
        static int _sleepTime = Properties.Settings.Default.WsdlChangelookUpInterval;
        /// <summary>
        /// Read and written by both Get and the worker; every access goes through _lock.
        /// </summary>
        static Dictionary<Uri, ServiceEndpointsRepositoryItem> _repository = new Dictionary<Uri, ServiceEndpointsRepositoryItem>();

        static BackgroundWorker _backgroundWorker = new BackgroundWorker();
        private static readonly object _lock = new object();
        
        /// <summary>
        /// Runs once, before the first access to the class. Because the worker's loop never exits,
        /// polling lasts for the rest of the process.
        /// </summary>
        static ServiceEndpointCollectionRepository()
        {
            _backgroundWorker.DoWork += new DoWorkEventHandler(RepositoryItemsInvalidation);
            _backgroundWorker.RunWorkerAsync();
        }

        private static void RepositoryItemsInvalidation(object sender, DoWorkEventArgs e)
        {
            while (true)
            {
                Dictionary<Uri, ServiceEndpointsRepositoryItem> repository = null;
                lock (_lock)
                {
                    // The copy lets the network calls below run without holding the lock. Entries
                    // added during a pass are picked up on the next one.
                    repository = new Dictionary<Uri, ServiceEndpointsRepositoryItem>(_repository);
                }
                foreach (KeyValuePair<Uri, ServiceEndpointsRepositoryItem> kvp in repository)
                {
                    Uri uri = kvp.Key;
                    DateTime wsdlTimestamp = kvp.Value.WsdlTimestamp;

                    try
                    {
                        ServiceEndpointCollection serviceEndpointCollectionWsdl = Resolve(uri);

                        // A fresh result without the timestamp behavior leaves the cached entry
                        // unchanged.
                        if (serviceEndpointCollectionWsdl.Count > 0 &&
                            serviceEndpointCollectionWsdl[0].Contract.Behaviors.Contains(typeof(WsdlContractTimestampAttribute)))
                        {
                            WsdlContractTimestampAttribute wctsa = (WsdlContractTimestampAttribute)serviceEndpointCollectionWsdl[0].Contract.Behaviors[typeof(WsdlContractTimestampAttribute)];
                            // Any difference replaces the entry, whether the new time is earlier
                            // or later.
                            if (wsdlTimestamp != wctsa.TimeStamp)
                            {
                                ServiceEndpointsRepositoryItem serviceEndpointsRepositoryItem = new ServiceEndpointsRepositoryItem(wctsa.TimeStamp, serviceEndpointCollectionWsdl);
                                lock (_lock)
                                {
                                    _repository[uri] = serviceEndpointsRepositoryItem;
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                        lock (_lock)
                        {
                            if (_repository.ContainsKey(uri))
                            {
                                _repository.Remove(uri);
                            }
                        }
                        // Any failure, such as an unreachable address, a timeout or a description
                        // that cannot be imported, evicts the address and ends this pass; remaining
                        // addresses wait until the next pass.
                        break;
                    }
                }
                Thread.Sleep(_sleepTime);
            }
        }

        /// <summary>
        /// Holds the lock for the whole call, including Resolve, so a slow address delays other
        /// callers and the worker's updates. Exceptions from Resolve reach the caller, and nothing
        /// is cached in that case.
        /// </summary>
        internal static ServiceEndpointCollection Get(Uri serviceMexAddress)
        {
            lock (_lock)
            {
                if (!_repository.ContainsKey(serviceMexAddress))
                {
                    ServiceEndpointCollection serviceEndpointCollection = Resolve(serviceMexAddress);
                    // Only the first endpoint is checked for the behavior. An empty collection is
                    // returned uncached.
                    if (serviceEndpointCollection.Count > 0 &&
                        serviceEndpointCollection[0].Contract.Behaviors.Contains(typeof(WsdlContractTimestampAttribute)))
                    {
                        WsdlContractTimestampAttribute wctsa = (WsdlContractTimestampAttribute)serviceEndpointCollection[0].Contract.Behaviors[typeof(WsdlContractTimestampAttribute)];

                        // Subscribe to changes in the wsdl.
                        _repository.Add(serviceMexAddress, new ServiceEndpointsRepositoryItem(wctsa.TimeStamp, serviceEndpointCollection));
                    }
                    else
                    {
                        return serviceEndpointCollection;
                    }
                }
                return _repository[serviceMexAddress].ServiceEndpoints;
            }
        }

        [Obsolete("This method does not work at the moment because ImportContract method of custom wsdl importers is not called by Metadataresolver.Resolve()")]
        internal static ServiceEndpointCollection Resolve(Type serviceContract, Uri serviceMexAddress)
        {
            ServiceEndpointCollection resolverItems = null;

            try
            {
                // attempt to get a response first in order to sevice the typical exception in which there is no endpoint at mexAddress
                WebRequest.Create(serviceMexAddress).GetResponse().Close();
                resolverItems = MetadataResolver.Resolve(serviceContract, serviceMexAddress, MetadataExchangeClientMode.HttpGet);
            }
            catch (InvalidOperationException)
            {
                throw new CommunicationException(string.Format("There is no Endpoint listening at {0}. Check that the service is running.", serviceMexAddress));
            }
            return resolverItems;
        }

        /// <summary>
        /// The probe request fails with the web request's own exception if nothing answers. An
        /// InvalidOperationException from retrieval or import is turned into a
        /// CommunicationException naming the address.
        /// </summary>
        internal static ServiceEndpointCollection Resolve(Uri serviceMexAddress)
        {
            ServiceEndpointCollection resolverItems = null;

            try
            {
                // attempt to get a response first in order to sevice the typical exception in which there is no endpoint at mexAddress
                WebRequest.Create(serviceMexAddress).GetResponse().Close();

                MetadataExchangeClient mexClient = new MetadataExchangeClient(serviceMexAddress, MetadataExchangeClientMode.HttpGet);
                MetadataSet metadataSet = mexClient.GetMetadata();
                WsdlImporter importer = new WsdlImporter(metadataSet);
                // The importer must be registered before ImportAllContracts, because the import is
                // where it adds the timestamp behavior that Get and the worker check.
                importer.WsdlImportExtensions.Add(new WsdlContractTimestampImporter());
                System.Collections.ObjectModel.Collection<ContractDescription> contractCollection = importer.ImportAllContracts();

                resolverItems = MetadataResolver.Resolve(contractCollection, serviceMexAddress, MetadataExchangeClientMode.HttpGet, mexClient);
            }
            catch (InvalidOperationException)
            {
                throw new CommunicationException(string.Format("There is no Endpoint listening at {0}. Check that the service is running.", serviceMexAddress));
            }
            return resolverItems;
        }
    }
}
