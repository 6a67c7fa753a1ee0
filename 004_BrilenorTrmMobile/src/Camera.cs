/*
 * Talks to a camera reachable over Wi-Fi through short TCP sessions on port 63210, and reports
 * when the device joins or leaves the camera's network. A one-shot timer re-arms itself after each
 * check, looking for a local IPv4 address with a fixed prefix, and raises static connected or
 * disconnected events from the timer thread. Every session reads a greeting from the camera before
 * sending a command, and the third '^'-separated field of that greeting supplies the camera id.
 * Snap sends a snap command and collects the reply bytes as an image. GetId only reads the id, and
 * SetGuid and Quit send their own commands the same way.
 */
using Plugin.CurrentActivity;
using System;
using System.Threading;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using Xamarin.Forms;


namespace Brilenor.Trm.Mobile
{
    /// <summary>
    /// Carries the camera id to ConnectedEvent handlers. CheckConnective raises it twice: first
    /// with an empty id when the network appears, then again with the id read from the camera.
    /// </summary>
    public class ConnectedEventArgs
    {
        private string _CameraId;

        public string CameraId
        {
            get { return _CameraId; }
        }

        public ConnectedEventArgs(string camId)
        {
            _CameraId = camId;
        }
    }


    class TsfCamera
    {
        public delegate void ConnectedHandle(object sender, ConnectedEventArgs e);
        public delegate void DisconnectedHandle(object sender, EventArgs e);

        public static event ConnectedHandle ConnectedEvent;
        public static event DisconnectedHandle DisconnectedEvent;

        /// <summary>
        /// Created with a 200 ms due time and an infinite period, so it fires only once.
        /// CheckConnective re-arms it at its end, which keeps checks from overlapping and starts
        /// each one 200 ms after the previous one finishes, including the 1 s wait and the TCP
        /// round trip.
        /// </summary>
        private static Timer CheckConnectiveTimer = new Timer(new TimerCallback(CheckConnective), null, 200, Timeout.Infinite);

        /// <summary>
        /// Set and cleared only by CheckConnective, which compares against it so that each event
        /// fires on a change of state rather than on every tick.
        /// </summary>
        public static bool IsConnected = false;

        /// <summary>
        /// Runs on a thread-pool timer thread, so event handlers are called from that thread and
        /// not from the UI thread.
        /// </summary>
        private static void CheckConnective(object state)
        {
            string ssid = "";
            if (IsConnectedTsfWifi(out ssid))
            {
                if (!IsConnected)
                {
                    IsConnected = true;

                    // Handlers get an early notice with an empty id before the camera is queried,
                    // so an empty CameraId means the network is present but the id is not known
                    // yet.
                    if (ConnectedEvent != null) ConnectedEvent(null, new ConnectedEventArgs(""));

                    // Gives the camera a second after the network appears before GetId opens its
                    // TCP session.
                    Thread.Sleep(1000);

                    string camId = GetId();
                    // If no id comes back, IsConnected is reset so the next tick treats the
                    // network as new. That tick repeats the empty-id event, the wait and the
                    // query.
                    if (string.IsNullOrEmpty(camId))
                    {
                        IsConnected = false;
                    }
                    else if (ConnectedEvent != null) ConnectedEvent(null, new ConnectedEventArgs(camId));
                }
            }
            else
            {
                if (IsConnected)
                {
                    IsConnected = false;
                    if (DisconnectedEvent != null) DisconnectedEvent(null, new EventArgs());
                }
            }
            // Re-arming only here, after all the work above, schedules the next check 200 ms after
            // this one ends.
            CheckConnectiveTimer.Change(200, Timeout.Infinite);
        }

        /// <summary>
        /// Calls Snap1 and, when it reports success but yields no image, tries once more. Returns
        /// true only when an ImageSource was produced, and the out values come from the last
        /// attempt.
        /// </summary>
        public static bool Snap(out ImageSource imgSrc, out byte[] imgBytes, out string cameraId, out string ver, out string ssid, out string msg)
        {
            bool ok = false;
            if (Snap1(out imgSrc, out imgBytes, out cameraId, out ver, out ssid, out msg))
            {
                // retry once
                if (imgSrc == null)
                {
                    if (Snap1(out imgSrc, out imgBytes, out cameraId, out ver, out ssid, out msg))
                    {
                        ok = imgSrc != null;
                    }
                }
                else
                {
                    ok = true;
                }
            }
            return ok;
        }

        /// <summary>
        /// Runs one full snap session: it reads the greeting, sends the command, then reads until
        /// the camera closes the connection or a read fails. The collected bytes become both an
        /// ImageSource and an exact-length byte copy.
        /// </summary>
        private static bool Snap1(out ImageSource imgSrc, out byte[] imgBytes, out string cameraId, out string ver, out string ssid, out string msg)
        {
            bool ok = false;
            imgSrc = null;
            cameraId = "";
            ver = "";
            ssid = "";
            msg = "";
            imgBytes = new byte[0];
            // Fails fast, with a fixed message in msg, when no local address matches the camera
            // network, and opens no socket.
            if (!IsConnectedTsfWifi(out ssid))
            {
                msg = "没有连接摄像头。";
                return false;
            }
            try
            {
                string server = Global.CameraIp;
                string message = "snap";
                // The command is 'snap', a '^', the local time in the current culture's default
                // DateTime format, and a closing '#'.
                message = message + "^" + DateTime.Now.ToString() + "#";
                int port = 63210;

                TcpClient client = new TcpClient();
                client.Connect(server, port);
                // Set after Connect, so it governs every read below: a read that waits longer than
                // 5000 ms throws an IOException.
                client.ReceiveTimeout = 5000;

                // Get a client stream for reading and writing.  
                NetworkStream stream = client.GetStream();

                Byte[] data = new Byte[128];
                // The camera speaks first. A single read of up to 128 bytes is taken as the whole
                // greeting, and the full text is returned in ver.
                var bytes = stream.Read(data, 0, data.Length);
                string responseData = System.Text.Encoding.ASCII.GetString(data, 0, bytes);
                ver = responseData;
                var ss = responseData.Split('^');
                // Example: a greeting of 'a^b^' followed by a 40-character field splits into three
                // parts, and the id is that field's first 36 characters, the length of a
                // hyphenated GUID string. With fewer than three parts or a shorter field, cameraId
                // stays empty.
                if (ss.Length > 2 && ss[2].Length >= 36)
                {
                    cameraId = ss[2].Substring(0, 36);
                }

                // Send the message to the connected TcpServer. 
                data = System.Text.Encoding.ASCII.GetBytes(message);
                stream.Write(data, 0, data.Length);

                Console.WriteLine("Sent: {0}", message);

                // Buffer to store the response bytes.  
                data = new Byte[client.ReceiveBufferSize];
                // Fixed accumulator of 2,097,152 bytes (2 MiB) for the reply.
                Byte[] resultData = new Byte[2 * 1024 * 1024];

                // Read the first batch of the TcpServer response bytes.
                Int32 length = 0;
                Int32 resultLength = 0;
                // The loop ends when Read returns 0 because the camera closed the stream, or when
                // something throws. That can be the IOException from the 5000 ms timeout, or an
                // ArgumentException from Array.Copy once the reply would pass 2 MiB. The empty
                // catch keeps whatever was copied before that point.
                try
                {
                    while ((length = stream.Read(data, 0, data.Length)) > 0)
                    {
                        Console.WriteLine("Received: {0}", length.ToString());
                        Array.Copy(data, 0, resultData, resultLength, length);
                        resultLength += length;
                    }
                }
                catch (Exception)
                {
                }

                // Any non-empty reply counts as success, and the bytes are passed on as they are.
                if (resultLength != 0)
                {
                    try
                    {
                        // The stream wraps the first resultLength bytes of resultData without
                        // copying them, and the lambda hands that same stream to every caller.
                        var ms = new System.IO.MemoryStream(resultData, 0, resultLength);
                        imgSrc = ImageSource.FromStream(() => ms);
                        imgBytes = new byte[resultLength];
                        Array.Copy(resultData, 0, imgBytes, 0, resultLength);
                        ok = true;
                    }
                    catch (Exception)
                    {
                        // ingored
                    }

                }

                // Close everything.
                stream.Close();
                client.Close();
            }
            catch (ArgumentNullException)
            {
            }
            catch (SocketException)
            {
            }
            catch (System.IO.IOException)
            {
            }
            // Only the three caught exception types are absorbed above, leaving ok false; any
            // other exception reaches the caller.
            return ok;
        }

        /// <summary>
        /// Opens a session only to read the id from the greeting, answers with 'Hello' and closes.
        /// Returns an empty string when off the camera network, when the greeting has no usable
        /// third field, or when one of the caught connection errors occurs.
        /// </summary>
        public static string GetId()
        {
            string guid = "";
            string ssid;
            if (!IsConnectedTsfWifi(out ssid))
            {
                return "";
            }

            try
            {
                string server = Global.CameraIp;
                int port = 63210;


                TcpClient client = new TcpClient();
                client.Connect(server, port);
                client.ReceiveTimeout = 5000;

                NetworkStream stream = client.GetStream();

                Byte[] data = new Byte[128];
                var bytes = stream.Read(data, 0, data.Length);
                string responseData = System.Text.Encoding.ASCII.GetString(data, 0, bytes);
                var ss = responseData.Split('^');
                if (ss.Length > 2 && ss[2].Length >= 36)
                {
                    guid = ss[2].Substring(0, 36);
                }

                data = System.Text.Encoding.ASCII.GetBytes("Hello");
                stream.Write(data, 0, data.Length);

                stream.Close();
                client.Close();
            }
            catch (ArgumentNullException)
            {
            }
            catch (SocketException)
            {
            }
            catch (System.IO.IOException)
            {
            }

            return guid;
        }

        /// <summary>
        /// 设置摄像头的GUID
        /// </summary>
        /// <returns></returns>
        public static bool SetGuid()
        {
            bool ok = false;
            // The new GUID is sent as 'set_guid:' followed by its default hyphenated text, which
            // is 36 characters long, the same length GetId extracts from the greeting.
            Guid guid = Guid.NewGuid();
            try
            {
                string server = Global.CameraIp;
                string message = "set_guid:" + guid.ToString();
                int port = 63210;

                // Unlike Snap1 and GetId, no network check comes before this. The constructor
                // connects at once, and failures are printed to the console by the catches below.
                TcpClient client = new TcpClient(server, port);
                client.ReceiveTimeout = 5000;

                // Get a client stream for reading and writing.  
                NetworkStream stream = client.GetStream();

                Byte[] data = new Byte[128];
                // The greeting is read so the command follows it, as in the other sessions, but
                // its content is not used.
                var bytes = stream.Read(data, 0, data.Length);
                string responseData = System.Text.Encoding.ASCII.GetString(data, 0, bytes);

                // Send the message to the connected TcpServer. 
                data = System.Text.Encoding.ASCII.GetBytes(message);
                stream.Write(data, 0, data.Length);

                Console.WriteLine("Sent: {0}", message);

                // Close everything.
                stream.Close();
                client.Close();
            }
            catch (ArgumentNullException e)
            {
                Console.WriteLine("ArgumentNullException: {0}", e);
            }
            catch (SocketException e)
            {
                Console.WriteLine("SocketException: {0}", e);
            }
            catch (System.IO.IOException e)
            {
                Console.WriteLine("IOException: {0}", e);
            }
            return ok;
        }

        /// <summary>
        /// 摄像头停止工作
        /// </summary>
        /// <returns></returns>
        public static bool Quit()
        {
            bool ok = false;
            try
            {
                // Follows the same session steps as SetGuid but sends the plain 'quit' command
                // after reading the greeting.
                string server = Global.CameraIp;
                string message = "quit";
                int port = 63210;

                TcpClient client = new TcpClient(server, port);
                client.ReceiveTimeout = 5000;

                // Get a client stream for reading and writing.  
                NetworkStream stream = client.GetStream();

                Byte[] data = new Byte[128];
                var bytes = stream.Read(data, 0, data.Length);
                string responseData = System.Text.Encoding.ASCII.GetString(data, 0, bytes);

                // Send the message to the connected TcpServer. 
                data = System.Text.Encoding.ASCII.GetBytes(message);
                stream.Write(data, 0, data.Length);

                Console.WriteLine("Sent: {0}", message);


                // Close everything.
                stream.Close();
                client.Close();
            }
            catch (ArgumentNullException e)
            {
                Console.WriteLine("ArgumentNullException: {0}", e);
            }
            catch (SocketException e)
            {
                Console.WriteLine("SocketException: {0}", e);
            }
            catch (System.IO.IOException e)
            {
                Console.WriteLine("IOException: {0}", e);
            }
            return ok;
        }

        /// <summary>
        /// Matches by substring, so the pattern may occur anywhere in the dotted IPv4 text. Only
        /// IPv4 addresses on adapters whose status is Up count, and the scan does not stop at the
        /// first match.
        /// </summary>
        private static bool IsContainIp(string pattern)
        {
            bool ok = false;
            NetworkInterface[] adapters = NetworkInterface.GetAllNetworkInterfaces();

            foreach (NetworkInterface adapter in adapters)
            {
                var ad = adapter.GetIPProperties();
                foreach (UnicastIPAddressInformation ip in ad.UnicastAddresses)
                {
                    if (ip.Address.AddressFamily == AddressFamily.InterNetwork
                         && ip.Address.ToString().IndexOf(pattern) != -1
                        && adapter.OperationalStatus == OperationalStatus.Up)
                    {
                        ok = true;
                    }
                }
            }
            return ok;
        }

        public static bool IsConnectedTsfWifi(out string ssid)
        {
            bool ok = false;
            ssid = "";

            // Being on the camera network is judged solely by holding an IPv4 address that
            // contains this fixed prefix; ssid is set to an empty string.
            ok = IsContainIp("203.0.113.");

            return ok;
        }
    }
}
