/*
 * Builds a channel factory for a contract interface and picks its endpoint at run time from the
 * service's published description, not from client endpoint configuration. The description address
 * comes either from the constructor or from the register entry for the contract's full name in the
 * RD/clientConfiguration section. Initialize adds ?wsdl when needed and gets endpoints from the
 * shared repository. It keeps only endpoints usable from this machine's zone, takes the first by
 * zone and then scheme, and initializes the factory with that endpoint's binding and address. As a
 * transaction participant, the factory votes based on its communication state.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Transactions;
using System.Collections.Generic;
using System.ServiceModel.Channels;
using ServiceModel.Utils;
using ServiceModel.Configuration;
using System.Configuration;

namespace ServiceModel
{
    public class SmartChannelFactory<IServiceContract> : ChannelFactory<IServiceContract>, IEnlistmentNotification
    {
        public SmartChannelFactory() : base(typeof(IServiceContract))
        {
            // A missing section makes cs null, and the null-conditional then yields a null sie. A
            // missing section and a missing entry therefore end in the same exception.
            ClientSection cs = ConfigurationManager.GetSection("RD/clientConfiguration") as ClientSection;
            ServiceInfoElement sie = cs?.ServiceMetadataInfo[typeof(IServiceContract).FullName];
            if (sie == null)
            {
                throw new Exception(string.Format("Service info for {0} are not provided in configuration file.", typeof(IServiceContract).FullName));
            }
            Uri serviceMexAddress = null;
            // Only absolute URIs are accepted. Any other value throws UriFormatException carrying
            // the configured text.
            if (Uri.TryCreate(sie.ServiceWsdlUri, UriKind.Absolute, out serviceMexAddress))
            {
                Initialize(serviceMexAddress);
            }
            else
            {
                throw new UriFormatException(sie.ServiceWsdlUri);
            }
        }

        public SmartChannelFactory(Uri serviceMexAddress) : base(typeof(IServiceContract))
        {
            Initialize(serviceMexAddress);
        }
        
        private void Initialize(Uri serviceMexAddress)
        {
            if (!typeof(IServiceContract).IsInterface)
                throw new ArgumentException("The IServiceContract generic parameter must be a WCF contract (Interface).");

            // The check ignores case, so an address already ending in ?WSDL is used unchanged. An
            // address ending in Svc.svc becomes Svc.svc?wsdl.
            Uri mexUri = serviceMexAddress.AbsoluteUri.ToLowerInvariant().EndsWith("?wsdl")
                            ? serviceMexAddress
                            : new Uri(serviceMexAddress + "?wsdl");

            // The repository may return a cached collection that other factories for the same
            // address share.
            ServiceEndpointCollection serviceEndpoints = ServiceEndpointCollectionRepository.Get(mexUri);

            ServiceEndpoint serviceEndpoint = GetBestServiceEndpoint(serviceEndpoints);
            // The result is null when no endpoint qualifies, including when the description lists
            // no endpoints.
            if (serviceEndpoint == null)
            {
                throw new CommunicationException(string.Format("No endpoint of {0} at {1} can be used from this computer's zone.", typeof(IServiceContract).FullName, mexUri));
            }
            this.InitializeEndpoint(serviceEndpoint.Binding, serviceEndpoint.Address);
        }

        /// <summary>
        /// Subclasses may replace the selection. Returning null makes Initialize throw
        /// CommunicationException.
        /// </summary>
        protected virtual ServiceEndpoint GetBestServiceEndpoint(ServiceEndpointCollection serviceEndpoints)
        {
            List<ServiceEndpoint> list = new List<ServiceEndpoint>();
            foreach (ServiceEndpoint serviceEndpoint in serviceEndpoints)
            {
                Uri uri = serviceEndpoint.Address.Uri;
                System.Security.SecurityZone securityZone = Network.GetSecurityZone(uri);
                // Zones not listed here, such as Trusted, Untrusted or NoZone, drop the endpoint
                // entirely.
                switch (securityZone)
                {
                    case System.Security.SecurityZone.MyComputer:
                    case System.Security.SecurityZone.Intranet:
                        {
                            // We can pretty much go anywhere, but "named pipes" is supposed to be the fastest
                            list.Add(serviceEndpoint);
                        }
                        break;
                    case System.Security.SecurityZone.Internet:
                        {
                            // http & https is the only option - all other bindings are for local or private LAN
                            if (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
                            {
                                list.Add(serviceEndpoint);
                            }
                        }
                        break;
                }
            }
            // Order by security zone (presence of the service) and then by protocol (rather arbitrary, but NetPipe being most preferred)
            list.Sort(Network.CompareServiceEndpointByZone);

            // After sorting, the first element is the nearest zone with the earliest scheme, for
            // example a net.pipe endpoint on this machine ahead of an http one.
            return list.Count > 0 ? list[0] : null;
        }

        #region IEnlistmentNotification Members

        /// <summary>
        /// Commit and Rollback only acknowledge the outcome. InDoubt is handled as a rollback.
        /// </summary>
        public void Commit(Enlistment enlistment)
        {
            enlistment.Done();
        }

        public void InDoubt(Enlistment enlistment)
        {
            Rollback(enlistment);
        }

        public void Prepare(PreparingEnlistment preparingEnlistment)
        {
            // Analyze the state of the channel to confirm participation in the transaction     
            switch (State)
            {
                case CommunicationState.Closing:
                case CommunicationState.Closed:
                case CommunicationState.Faulted:
                    {
                        preparingEnlistment.ForceRollback(new CommunicationException(string.Format("The {0} channel factory is not in a state that allows transaction enlistment ({1}).", typeof(IServiceContract).FullName, State)));
                        break;
                    }
                case CommunicationState.Created:
                case CommunicationState.Opening:
                case CommunicationState.Opened:
                    {
                        preparingEnlistment.Prepared();
                        break;
                    }
            }
        }

        public void Rollback(Enlistment enlistment)
        {
            enlistment.Done();
        }

        #endregion

        protected override void OnClosing()
        {
            // This can happen if the service throws an exception, aborts, and closes the factory
            if (Transaction.Current != null && Transaction.Current.TransactionInformation.Status == TransactionStatus.Active)
            {
                // Rollback the active transaction
                Transaction.Current.Rollback();
            }
            // The ambient transaction is rolled back before the base closing work runs.
            base.OnClosing();
        }
    }
}
