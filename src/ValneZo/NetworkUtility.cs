/*
 * Checks internet reachability with Unity's Ping. It pings either an IP address or the first DNS
 * result for a hostname, and retries when a ping times out. Both public checks first look in a
 * static cache of targets that failed recently, and return false without pinging while that entry
 * is still fresh. A new failure is cached under the exact string the caller passed, stamped with
 * Time.time. Every failure logs a warning about the Android internet and network-state
 * permissions, and isDebug adds logs for each attempt and each success.
 */
using System;
using System.Diagnostics;
using System.Net;

using UnityEngine;

namespace ValneZo
{
    public struct NetworkUtility
    {
        /// <summary>
        /// This is compared with Time.time, which counts seconds, so a failed target stays cached
        /// for 5000 seconds of game time before it is pinged again.
        /// </summary>
        private const float _timeToLiveInCache = 5000f;

        /// <summary>
        /// Maps an IP or hostname string to the Time.time of its last failure. All callers share
        /// it, and an entry is removed only when IsAlreadyUnableToReach finds that it has expired.
        /// </summary>
        static System.Collections.Generic.Dictionary<string, float> _failedAddressCache = new System.Collections.Generic.Dictionary<string, float>();

        private static string GetWarning(string ipAddressToReach)
        {
            string warningMessage = "Internet reachability test failed to reach: " + ipAddressToReach;
            warningMessage += "\nRemember to add <uses-permission android:name=\"android.permission.INTERNET\"/>\nand <uses-permission android:name=\"android.permission.ACCESS_NETWORK_STATE\"/> to AndroidManifest.xml";
            return warningMessage;
        }

		/// <summary>
		/// Returns false at once for a null, empty or recently failed address; otherwise it pings
		/// and caches any failure. The warning is logged on both the cached path and the
		/// fresh-failure path.
		/// </summary>
		public static bool CanReachInternetIP(int retryCount = 3, string ipAddressToReach = "203.0.113.10", float timeOutSeconds = 2, bool isDebug = false)
        {
            float currentTime = Time.time;
            if(IsAlreadyUnableToReach(ipAddressToReach, currentTime))
            {
                UnityEngine.Debug.LogWarning(GetWarning(ipAddressToReach));
                return false;
            }

            bool b  = PingIpAddress(retryCount, ipAddressToReach, timeOutSeconds, isDebug);
            if(!b)
            {
                _failedAddressCache.Add(ipAddressToReach, currentTime);
                UnityEngine.Debug.LogWarning(GetWarning(ipAddressToReach));
            }
            else if(isDebug)
            {
                UnityEngine.Debug.Log("Internet reachability test reached " + ipAddressToReach);
            }

            return b;
        }

        /// <summary>
        /// Pings only the first resolved address. A failure is cached under the hostname rather
        /// than the IP, so the next call within the TTL skips the DNS lookup as well.
        /// </summary>
        public static bool CanReachInternetHostname(int retryCount = 3, string hostNameToReach = "www.studio.example", float timeOutSeconds = 2, bool isDebug = false)
        {
            float currentTime = Time.time;
            if(IsAlreadyUnableToReach(hostNameToReach, currentTime))
            {
                UnityEngine.Debug.LogWarning(GetWarning(hostNameToReach));
                return false;
            }

            try
            {
                IPHostEntry ipEntry = Dns.GetHostEntry(hostNameToReach);
                IPAddress[] addresses = ipEntry.AddressList;
                // An empty address list falls through to return false without caching anything, so
                // the next call resolves the name again.
                if (addresses.Length > 0)
                {
                    string ipAddress = addresses[0].ToString();
                    bool b = PingIpAddress(retryCount, ipAddress, timeOutSeconds, isDebug);
                    if(!b)
                    {
                        _failedAddressCache.Add(hostNameToReach, currentTime);
                        UnityEngine.Debug.LogWarning(GetWarning(hostNameToReach));
                    }
                    else if(isDebug)
                    {
                        UnityEngine.Debug.Log("Internet reachability test reached " + ipAddress);
                    }
                    return b;
                }
            }
            catch(Exception e)
            {
                // A DNS or ping exception counts as a failure and is cached like a timed-out ping,
                // with the exception message appended to the warning.
                _failedAddressCache.Add(hostNameToReach, currentTime);
                UnityEngine.Debug.LogWarning(GetWarning(hostNameToReach + "\n" + e.Message));
            }

            return false;
        }

        /// <summary>
        /// Each timeout decrements retryCount and recurses with a new Ping, so retryCount counts
        /// attempts. With 3, the tries run with 3, 2 and 1, and the third timeout logs and gives
        /// up, after up to about 3 × timeOutSeconds. A value of 1 or less allows one attempt.
        /// </summary>
        static bool PingIpAddress(int retryCount = 3, string ipAddressToReach = "", float timeOutSeconds = 2, bool isDebug = false)
        {
            Ping p = new Ping(ipAddressToReach);

            if(isDebug)
                UnityEngine.Debug.Log("Trying to ping " + ipAddressToReach);

            Stopwatch sw = Stopwatch.StartNew();
            // Polls isDone in a tight loop without yielding. Control leaves only when the ping
            // completes, a retry starts or the last attempt times out.
            while (!p.isDone)
            {
                // Elapsed.TotalSeconds is the full elapsed time, so with timeOutSeconds = 2 a wait
                // times out once 2 seconds have passed.
                if(sw.Elapsed.TotalSeconds > timeOutSeconds)
                {
                    retryCount--;
                    if(retryCount > 0)
                    {
                        return PingIpAddress(retryCount, ipAddressToReach, timeOutSeconds, isDebug);
                    }
                    else
                    {
                        UnityEngine.Debug.Log("pinging timed out...");
                        break;
                    }
                }
            }

            sw.Stop();

            // Succeeds only when the ping finished with a reply; a negative time means no reply.
            return p.isDone && p.time >= 0;
        }

        /// <summary>
        /// A null or empty address counts as unreachable. An entry stays fresh while failure time
        /// plus TTL exceeds currentTime: a failure at 10 s blocks until 5010 s. After that the
        /// entry is removed and false is returned, so the caller pings again.
        /// </summary>
        static bool IsAlreadyUnableToReach(string addressToReach, float currentTime)
        {
            if(string.IsNullOrEmpty(addressToReach))
            {
                return true;
            }

            if(_failedAddressCache.ContainsKey(addressToReach))
            {
                if(_failedAddressCache[addressToReach] + _timeToLiveInCache > currentTime)
                {
                    return true;
                }
                else
                {
                    _failedAddressCache.Remove(addressToReach);
                }
            }

            return false;
        }

    }
}
