/*
 * Ranks service endpoints for the channel factory. Endpoints are ordered first by the security
 * zone of their host, which measures how near the host is. Ties are then broken by transport
 * scheme, in the order that the Scheme enum declares.
 */
using System;
using System.Security;
using System.Net;
using System.Security.Policy;
using System.ServiceModel.Description;

namespace ServiceModel
{
    internal static class Network
    {
        /// <summary>
        /// Maps a URI scheme to the enum, ignoring case and dots, so "net.pipe" gives NetPipe and
        /// "http" gives Http; any other scheme maps to Unknown.
        /// </summary>
        private static Scheme GetScheme(string scheme)
        {
            try
            {
                // A null scheme passes null to Enum.Parse, and that failure is rethrown as
                // ArgumentNullException naming scheme.
                return (Scheme)Enum.Parse(typeof(Scheme), scheme?.Replace(".", string.Empty), true);
            }
            catch (ArgumentNullException)
            {
                throw new ArgumentNullException("scheme");
            }
            catch (ArgumentException)
            {
                return Scheme.Unknown;
            }
        }

        internal static SecurityZone GetSecurityZone(Uri uri)
        {
            // Loopback addresses, the local host name and any of its DNS aliases all count as
            // MyComputer. Names are compared without regard to case.
            if (uri.IsLoopback)
                return SecurityZone.MyComputer;

            string hostName = Dns.GetHostName();

            if (string.Compare(hostName, uri.Host, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                return SecurityZone.MyComputer;

            // Each call makes DNS lookups, and sorting calls the comparison for many pairs of
            // endpoints.
            foreach (string hostAlias in Dns.GetHostEntry(hostName).Aliases)
            {
                if (string.Compare(hostAlias, uri.Host, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                    return SecurityZone.MyComputer;
            }

            // The zone is found from an http URL built from the host alone, so the endpoint's port
            // and scheme never change its zone.
            return Zone.CreateFromUrl(new UriBuilder(Uri.UriSchemeHttp, uri.Host).ToString()).SecurityZone;
        }

        internal static int CompareServiceEndpointByZone(ServiceEndpoint x, ServiceEndpoint y)
        {
            SecurityZone zoneX = GetSecurityZone(x.Address.Uri);
            SecurityZone zoneY = GetSecurityZone(y.Address.Uri);

            // SecurityZone values rise from MyComputer (0) through Intranet (1) and Trusted (2) to
            // Internet (3), so a nearer host sorts first.
            int compResult = zoneX.CompareTo(zoneY);
            if (compResult != 0)
                return compResult;

            Scheme schemeX = GetScheme(x.Address.Uri.Scheme);
            Scheme schemeY = GetScheme(y.Address.Uri.Scheme);

            // Ties follow the enum order. For example, net.pipe maps to NetPipe (0) and sorts
            // before http, which maps to Http (2); unknown schemes sort last.
            return schemeX.CompareTo(schemeY);
        }
    }

    public enum Scheme
    {
        NetPipe, NetTcp, Http, Https, Unknown
    }
}
