/*
 * Logs in to one encoder named on the command line, then runs live view, snapshot, recording, pan
 * and zoom, and the 485 channel in a fixed order, printing each call's result. The stream and
 * paint callbacks only count what arrives, so the printed totals show whether data flowed. Exit
 * code 1 means bad usage, a failed login or an exception; otherwise it is 0.
 */
using System;
using System.IO;
using System.Threading;
using IVideo;
using VideoSDK;

namespace Example
{
    // Does a host program's part: drives one encoder through IVideoSDK and prints every call.
    static class Program
    {
        #region Methods

        static Int32 Main(String[] args)
        {
            if (args.Length < 8)
            {
                Console.WriteLine("usage: example ip port user password channel speed folder message");
                Console.WriteLine("  message: the bytes for the 485 channel in hex, such as 0102A0");
                return 1;
            }

            // Callbacks may run on the SDK's own threads, so the counters are changed and read
            // through Interlocked.
            Int64 packets = 0, bytes = 0, paints = 0;
            IntPtr lastDc = IntPtr.Zero;
            IVideoSDK sdk = new VideoSDKHC();
            sdk.RealStreamCallback = (stream, size) =>
            {
                Interlocked.Increment(ref packets);
                Interlocked.Add(ref bytes, size);
            };
            sdk.PaintCallback = hDc =>
            {
                Interlocked.Increment(ref paints);
                lastDc = hDc;
            };
            // Bytes 01 02 A0 print as 0102A0, the same form the message argument takes.
            sdk.Transfer485Callback = data => Console.WriteLine("485 received: " + Convert.ToHexString(data));

            try
            {
                // Byte.Parse throws on text such as 256 or abc, which lands in the catch below and
                // exits with 1.
                Byte channel = Byte.Parse(args[4]);
                Byte speed = Byte.Parse(args[5]);
                String folder = args[6];
                // The folder is created before any SDK call so the snapshot and record paths
                // already have somewhere to go; an existing folder is left as is.
                Directory.CreateDirectory(folder);

                // Only the login result ends the run early; every later call prints its result and
                // the run goes on.
                if (!Show("LoginEncoder", sdk.LoginEncoder(args[0], UInt16.Parse(args[1]), args[2], args[3]))) return 1;

                Show("OpenVideo", sdk.OpenVideo(channel, IntPtr.Zero));
                Thread.Sleep(1000);
                Console.WriteLine("paint calls: " + Interlocked.Read(ref paints) + ", last device context: " + lastDc);
                Show("SnapVideo", sdk.SnapVideo(Path.Combine(folder, "snap.bmp")));
                Show("CloseVideo", sdk.CloseVideo());

                String record = Path.Combine(folder, "record.mp4");
                Show("OpenVideoDecode", sdk.OpenVideoDecode(channel, IntPtr.Zero));
                Show("StartRecord", sdk.StartRecord(record));
                Thread.Sleep(1000);
                Show("StopRecord", sdk.StopRecord());
                // FileInfo.Length throws if the record file was never written, which also ends in
                // the catch.
                Console.WriteLine("stream packets: " + Interlocked.Read(ref packets) + ", bytes: " + Interlocked.Read(ref bytes)
                    + ", record file: " + new FileInfo(record).Length + " bytes");

                Show("PanLeft", sdk.PanLeft(speed));
                Show("PTZStop", sdk.PTZStop());
                Show("ZoomIn", sdk.ZoomIn());
                Show("PTZStop", sdk.PTZStop());

                Show("OpenTransfer485", sdk.OpenTransfer485());
                Console.WriteLine("485 sent: " + args[7]);
                // FromHexString needs an even count of hex digits: 0102A0 becomes 01 02 A0, while
                // 0102A throws FormatException after the sent line is already printed.
                Show("SendTransfer485", sdk.SendTransfer485(Convert.FromHexString(args[7])));
                Show("CloseTransfer485", sdk.CloseTransfer485());

                // This closes the decode session opened for recording, since the first live view
                // was closed after the snapshot.
                Show("CloseVideo", sdk.CloseVideo());
                Show("LogoutEncoder", sdk.LogoutEncoder());
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Returns the result it prints so a caller can log and branch on one call, as the login
        /// does.
        /// </summary>
        static Boolean Show(String call, Boolean result)
        {
            Console.WriteLine(call + ": " + result);
            return result;
        }

        #endregion
    }
}
