using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Net;
using System.Globalization;

namespace LansaRio.Time {
    public static class Tools {

        public static Tuple<DateTime, DateTime> LastAccurateTime;

        /// <summary>
        /// Get current network time by querying a NPT server. If querying the server failes, falls back to an HTTP based timeservice form google (https://stackoverflow.com/questions/1193955/how-to-query-an-ntp-server-using-c)
        /// </summary>
        /// <returns>Returns UTC Time based on ntp request.</returns>
        public static DateTime? GetNetworkUTCTime() {


            try {
                var ntpData = new byte[48];
                ntpData[0] = 0x1B;

                var addresses = Dns.GetHostEntry("time.windows.com").AddressList;
                var ipEndPoint = new IPEndPoint(addresses[0], 123);

                var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                socket.Connect(ipEndPoint);

                socket.ReceiveTimeout = 3000;
                socket.Send(ntpData);
                socket.Receive(ntpData);
                socket.Close();

                ulong intPart = BitConverter.ToUInt32(ntpData, 40);
                ulong fractPart = BitConverter.ToUInt32(ntpData, 44);

                intPart = SwapEndianness(intPart);
                fractPart = SwapEndianness(fractPart);

               var milliseconds = (intPart * 1000) + ((fractPart * 1000) / 0x100000000L);

                //**UTC** time
                var networkDateTime = (new DateTime(1900, 1, 1, 0,0, 0, DateTimeKind.Utc)).AddMilliseconds((long)milliseconds);

                return networkDateTime;

            } catch (Exception) {


                    using (WebResponse response = WebRequest.Create("http://www.google.com").GetResponse()) {
                        DateTime todaysDates = DateTime.ParseExact(response.Headers["date"],
                            "ddd, dd MMM yyyy HH:mm:ss 'GMT'",
                            System.Globalization.CultureInfo.InvariantCulture.DateTimeFormat,
                            DateTimeStyles.AssumeUniversal);

                    return todaysDates.ToUniversalTime();
                    }

            }


           

        }


    

        // stackoverflow.com/a/3294698/162671
        static uint SwapEndianness(ulong x) {
            return (uint)(((x & 0x000000ff) << 24) +
                           ((x & 0x0000ff00) << 8) +
                           ((x & 0x00ff0000) >> 8) +
                           ((x & 0xff000000) >> 24));
        }

        /// <summary>
        /// Get exact time of day via NTP protocol.
        /// </summary>
        /// <param name="hosts">URLs of NTP servers to use. Default is "pool.ntp.org". The average of the replys will be used as exact time.</param>
        /// <param name="secondsBetweenServerChecks">Number of seconds after which a new NTP query is carried out. Within the time window the global time is computed by the elpased time since last request and the last known time given by the server result. If no other request has been made within that specified time, a new NTP request is carried out. Every message that failed to fetch the server result will not be saved to last result cache thus a new query will be started immediatly.</param>
        /// <returns>Current time as given by NTP server - average of the replys from all server. Or null if no result could be fetched and secons between server checks elpased.</returns>
        public static DateTime? getExactGloablTime(List<string> hosts=null, int secondsBetweenServerChecks=90) {


            if (LastAccurateTime != null) {
                var elapsedSinceNTPRequest = DateTime.UtcNow - Tools.LastAccurateTime.Item1;

                if(elapsedSinceNTPRequest<TimeSpan.FromSeconds(secondsBetweenServerChecks) ) {
                    return LastAccurateTime.Item2 + elapsedSinceNTPRequest;
                }
            }



            if (hosts== null)
                hosts = new List<string> {"pool.ntp.org"};

            TimeSpan timeOffset = new TimeSpan(0);
            bool success = false;

            foreach (var host in hosts) {
                try {
                    using (var client = new GuerrillaNtp.NtpClient(host, 123)) {
                        client.Timeout = TimeSpan.FromSeconds(5);
                        var packet = client.Query();

                        if (timeOffset.Ticks == 0)
                            timeOffset = packet.CorrectionOffset;
                        else
                            timeOffset = new TimeSpan((packet.CorrectionOffset.Ticks + timeOffset.Ticks) / 2);
                    }

                    success = true;
                }catch(Exception) { }               
            }


            if (!success)
                return null;

          
            var result = DateTime.UtcNow + timeOffset;
            Tools.LastAccurateTime = new Tuple<DateTime, DateTime>(DateTime.UtcNow, result);
            return result;


            
        }

    }
}
