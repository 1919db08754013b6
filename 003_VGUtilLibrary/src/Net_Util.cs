/*
 * Reports whether the internet is reachable by pinging a fixed host up to three times and stopping
 * at the first successful reply.
 */
using System;
using System.Net.NetworkInformation;

namespace VG_Util_Library
{
    public class Net_Util
    {
        public static bool WeHaveConnection()
        {
            bool toReturn = false;

            // The attempts run back to back with no delay, and each can wait up to the 1000 ms
            // timeout.
            for (int i = 0; i < 3; i++)
            {
                if (CheckInternetConnection())
                {
                    toReturn = true;
                    break;
                }
            }

            return toReturn;
        }

        private static bool CheckInternetConnection()
        {
            // Use Ping
            try
            {
                using Ping myPing = new Ping();
                String host = "google.com";
                byte[] buffer = new byte[32];
                int timeout = 1000;
                PingOptions pingOptions = new PingOptions();

                PingReply reply = myPing.Send(host, timeout, buffer, pingOptions);
                return (reply.Status == IPStatus.Success);
            }
            catch (Exception)
            {
            }

            // Any exception, such as a failed name lookup, counts as no connection.
            return false;
        }
    }
}
