/*
 * Converts text into IP end points and looks up, through DNS, either the host's own IPv4 addresses
 * or an address for a domain.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

namespace Common
{
    public static class NetworkHelper
    {
        public static IPEndPoint ToIPEndPoint(string host, int port)
        {
            // host must be a literal IP address; IPAddress.Parse throws on a host name.
            return new IPEndPoint(IPAddress.Parse(host), port);
        }

        public static IPEndPoint ToIPEndPoint(string address)
        {
            // Splitting at the last ':' turns 'host:8080' into 'host' and port 8080; text without
            // ':' gives index -1, and Substring throws.
            int index = address.LastIndexOf(':');
            string host = address.Substring(0, index);
            string p = address.Substring(index + 1);
            int port = int.Parse(p);
            return ToIPEndPoint(host, port);
        }

        public static string[] GetAddressIPs()
        {
            List<string> ipAddress = new List<string>();
            foreach (IPAddress ip in Dns.GetHostEntry(Dns.GetHostName()).AddressList)
            {
                // InterNetwork is the IPv4 family, so IPv6 addresses are skipped.
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    ipAddress.Add(ip.ToString());
                }
            }

            return ipAddress.ToArray();
        }

        public static string GetIPByDomain(string kDomain)
        {
            // Only the scheme is removed; a path or port left in kDomain goes to the DNS lookup as
            // part of the name.
            kDomain = kDomain.Replace("http://", "").Replace("https://", "");
            IPHostEntry ipHostEntry = Dns.GetHostEntry(kDomain);
            // The first listed address is returned whatever its family, so it may be IPv6.
            return ipHostEntry.AddressList[0].ToString();
        }
    }
}
