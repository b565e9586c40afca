/*
 * Returns the machine's DNS host name and first resolved address as one line, or an empty string
 * on any failure.
 */
using System;
using System.Net;

namespace MIBENIX.Application_Classes
{
    public class DeviceInfo
    {
        public static string GetInfo()
        {
            string info = string.Empty;

            try
            {
                String hostname = Dns.GetHostName();
                String ip = Dns.GetHostEntry(hostname).AddressList[0].ToString();

                info = "Host name: " + hostname + ", IP: " + ip;
            }
            catch { }
            return info;
        }
    }
}
