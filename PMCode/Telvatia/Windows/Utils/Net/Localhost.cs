/*
 * Static helpers that report facts about the local machine: its host name, the current Windows
 * user, the first IPv4 address on an Ethernet or Wi-Fi adapter, and the public address as reported
 * by an external web service. ProcessRelativeURI uses these helpers to replace @-placeholders in a
 * string. The address helpers return the loopback address instead of throwing when a lookup fails.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Security.Principal;
using System.Net.NetworkInformation;

namespace Telvatia.Windows.Utils.Net {

    public class Localhost
    {
        public const string
            IDMACHINENAME = "@MACHINENAME",
            IDLOCALHOST = "@LOCALHOST",
            IDINTERNET = "@INTERNET",
            IDETHERNET = "@ETHERNET",
            IDWIRELESS = "@WIRELESS",
            IDUSERNAME = "@USERNAME";




        /// <summary>
        /// Returns every address that DNS resolves for the host name, which can mix IPv4 and IPv6.
        /// </summary>
        public static IPAddress[] getIPLocal()
        {
            IPHostEntry host;
            host = Dns.GetHostEntry(Dns.GetHostName());
            return host.AddressList; 

        }

        public static string getLocalMachineName()
        {
            return getHostName();
        }

        public static string getHostName()
        {
            return Dns.GetHostName();
        }
        public static string ProcessRelativeURI(string uri)
        {
            string r = uri;
            if (uri.Contains(IDLOCALHOST)) r = r.Replace(IDLOCALHOST, getLocalHostIPAddress());
            if (uri.Contains(IDUSERNAME)) r = r.Replace(IDUSERNAME, getCurrentUser());
            if (uri.Contains(IDETHERNET)) r = r.Replace(IDETHERNET, getEthernetIPAddress().ToString());
            if (uri.Contains(IDWIRELESS)) r = r.Replace(IDWIRELESS, getWirelessIPAddress().ToString());
            if (uri.Contains(IDMACHINENAME)) r = r.Replace(IDMACHINENAME, getLocalMachineName());
            if (uri.Contains(IDINTERNET)) r = r.Replace(IDINTERNET, getInternetActiveIPAddress());
            return r;
        }

        /// <summary>
        /// The name comes in the Windows account form, which includes the domain or machine prefix.
        /// </summary>
        public static string getCurrentUser()
        {
            return WindowsIdentity.GetCurrent().Name;
        }
        /// <summary>
        /// Tries Ethernet, then wireless, then loopback. The getters return the IPAddress.Loopback
        /// instance itself when they find nothing, which is what these comparisons detect.
        /// </summary>
        public static string getLocalHostIPAddress()
        {
            IPAddress ip = null;
            ip = getEthernetIPAddress();
            if (ip != IPAddress.Loopback)
                return ip.ToString();
            else
            {
                ip = getWirelessIPAddress();
                if (ip != IPAddress.Loopback)
                    return ip.ToString();
               else
                {
                    return IPAddress.Loopback.ToString();
                }
            }
        }

        /// <summary>
        /// Returns the first IPv4 unicast address on the first Ethernet adapter in enumeration
        /// order. The adapter is chosen by interface type and address family only. Any exception is
        /// swallowed.
        /// </summary>
        public static IPAddress getEthernetIPAddress()
        {
            try
            {
                //Most probably this PC is connected by an ethernet cable so take the ip from it
                foreach (NetworkInterface f in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (f.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
                    {
                        foreach (UnicastIPAddressInformation d in f.GetIPProperties().UnicastAddresses)
                        {
                            if (d.Address.AddressFamily == AddressFamily.InterNetwork)
                            {
                                return d.Address;
                            }

                        }
                    }
                }

            } catch { }
            return IPAddress.Loopback;
        }

        /// <summary>
        /// Same search as getEthernetIPAddress, but for Wireless80211 adapters.
        /// </summary>
        public static IPAddress getWirelessIPAddress()
        {
            try
            {
                //This PC is connected with wifi so take the ip from that card
                foreach (NetworkInterface f in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (f.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
                    {
                        foreach (UnicastIPAddressInformation d in f.GetIPProperties().UnicastAddresses)
                        {
                            if (d.Address.AddressFamily == AddressFamily.InterNetwork)
                            {
                                return d.Address;
                            }

                        }
                    }
                }

            } catch { }
            return IPAddress.Loopback;
            
        }

        public static string getInternetActiveIPAddress()
        {
            try
            {
                //Internet call to know what is my ip
                System.Net.WebRequest wr = System.Net.WebRequest.Create("http://checkip.dyndns.org");
                wr.Proxy = null;
                using (System.Net.WebResponse resp = wr.GetResponse())
                using (System.IO.StreamReader sr = new System.IO.StreamReader(resp.GetResponseStream()))
                {
                string response = sr.ReadToEnd();
                return response.Replace("<html><head><title>Current IP Check</title></head><body>Current IP Address: ", string.Empty).Replace("</body></html>", string.Empty).Trim();
                }

            }
            catch (Exception)
            {
                return IPAddress.Loopback.ToString();
            }
        }
        



    }
    
}
