/*
 * Runs every job of VideoSDKHC the way a host would and checks the rules it enforces. Calls in the
 * wrong state throw InvalidOperationException, and bad channels or empty 485 messages throw
 * ArgumentOutOfRangeException, while a wrong password or a refused PTZ command only returns false.
 * xUnit builds a new instance for each test, so each test gets its own sdk and temp folder, and
 * Dispose undoes what a test left open. Callbacks arrive on other threads, so tests poll with
 * WaitFor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using IVideo;
using VideoSDK;
using Xunit;

namespace VideoSDK.Tests
{
    // Every job through VideoSDKHC, as a host uses it, on the stand-in encoder in stubs/.
    public class VideoSDKHCTests : IDisposable
    {
        #region Variables

        private readonly VideoSDKHC sdk = new VideoSDKHC();
        /// <summary>
        /// A fresh Guid keeps each test's files apart; the folder is not created here, so tests
        /// that record into it also show that StartRecord creates missing folders.
        /// </summary>
        private readonly String folder = Path.Combine(Path.GetTempPath(), "VideoSDK.Tests", Guid.NewGuid().ToString());

        #endregion

        #region Helpers

        private VideoSDKHC Logined()
        {
            Assert.True(sdk.LoginEncoder("127.0.0.1", 8000, "admin", "12345"));
            return sdk;
        }

        // Callbacks arrive on the stand-in's threads: wait for them, within a bound.
        private static void WaitFor(Func<Boolean> condition)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(10);
            while (!condition() && DateTime.UtcNow < end) Thread.Sleep(10);
            // Checks once more after the deadline so a timeout fails the test instead of passing
            // silently.
            Assert.True(condition());
        }

        public void Dispose()
        {
            // CloseVideo also ends recording and the 485 channel, so no separate StopRecord or
            // CloseTransfer485 is called here.
            if (sdk.IsOpened) sdk.CloseVideo();
            if (sdk.IsLogined) sdk.LogoutEncoder();
        }

        #endregion

        #region Jobs

        [Fact]
        public void LoginAndLogout()
        {
            Logined();
            Assert.True(sdk.IsLogined);
            Assert.True(sdk.LogoutEncoder());
            Assert.False(sdk.IsLogined);
        }

        [Fact]
        public void OpenAndCloseVideo()
        {
            Assert.True(Logined().OpenVideo(1, IntPtr.Zero));
            Assert.True(sdk.IsOpened);
            Assert.True(sdk.CloseVideo());
            Assert.False(sdk.IsOpened);
        }

        [Fact]
        public void OpenVideoDecodeHandsStreamToCallback()
        {
            Int32 packets = 0;
            HashSet<IntPtr> buffers = new HashSet<IntPtr>();
            sdk.RealStreamCallback = (stream, size) =>
            {
                lock (buffers) buffers.Add(stream);
                // Only packets whose first byte is non-zero are counted, so empty or zeroed blocks
                // don't reach the threshold.
                if (size > 0 && Marshal.ReadByte(stream) != 0) Interlocked.Increment(ref packets);
            };
            Assert.True(Logined().OpenVideoDecode(2, IntPtr.Zero));
            // After three counted packets the set holds their block addresses; blocks at A, B, A
            // give a count of 2, which is below 3, as the next check needs.
            WaitFor(() => packets >= 3);
            // Each block's copy is freed after its callback, so its memory comes back for the next.
            lock (buffers) Assert.True(buffers.Count < packets);
        }

        [Fact]
        public void PaintCallbackGetsWindowOfOpen()
        {
            Int64 hDc = 0;
            // The IntPtr is stored as Int64 through Interlocked so the callback thread's write is
            // seen by WaitFor.
            sdk.PaintCallback = dc => Interlocked.Exchange(ref hDc, (Int64)dc);
            Assert.True(Logined().OpenVideo(1, new IntPtr(0x1234)));
            // 0x1234 is the window handle given to OpenVideo, so the paint callback must receive
            // that same value.
            WaitFor(() => Interlocked.Read(ref hDc) == 0x1234);
        }

        [Fact]
        public void SnapVideoWritesBmp()
        {
            String file = Path.Combine(folder, "snap.bmp");
            Directory.CreateDirectory(folder);
            Assert.True(Logined().OpenVideo(1, IntPtr.Zero));
            Assert.True(sdk.SnapVideo(file));
            Byte[] bmp = File.ReadAllBytes(file);
            Assert.Equal("BM", Encoding.ASCII.GetString(bmp, 0, 2));
            // A BMP file header stores the whole file size as a little-endian Int32 at offset 2,
            // so it must equal the bytes read.
            Assert.Equal(bmp.Length, BitConverter.ToInt32(bmp, 2));
        }

        [Fact]
        public void RecordWritesFileInNewFolder()
        {
            String file = Path.Combine(folder, "new", "record.mp4");
            Assert.True(Logined().OpenVideoDecode(1, IntPtr.Zero));
            Assert.True(sdk.StartRecord(file));
            Assert.True(sdk.IsRecording);
            // The test stops only after the file has grown beyond 16 bytes, so written data is
            // checked and not just a created file.
            WaitFor(() => new FileInfo(file).Length > 16);
            Assert.True(sdk.StopRecord());
            Assert.False(sdk.IsRecording);
            Assert.NotEqual(0, new FileInfo(file).Length);
        }

        [Fact]
        public void PTZMoveAndStop()
        {
            Assert.True(Logined().OpenVideo(1, IntPtr.Zero));
            Assert.True(sdk.PanLeft(4));
            Assert.True(sdk.PTZStop());
            Assert.True(sdk.ZoomIn());
            Assert.True(sdk.PTZStop());
        }

        [Fact]
        public void Transfer485EchoesThroughCallback()
        {
            Byte[] received = null;
            sdk.Transfer485Callback = data => received = data;
            // Channel 3 is open before the 485 calls, and the sent bytes return unchanged through
            // Transfer485Callback.
            Assert.True(Logined().OpenVideo(3, IntPtr.Zero));
            Assert.True(sdk.OpenTransfer485());
            Assert.True(sdk.IsTransferOpened);
            Assert.True(sdk.SendTransfer485(new Byte[] { 0x01, 0x02, 0xA0 }));
            WaitFor(() => received != null);
            Assert.Equal(new Byte[] { 0x01, 0x02, 0xA0 }, received);
            Assert.True(sdk.CloseTransfer485());
            Assert.False(sdk.IsTransferOpened);
        }

        #endregion

        #region Rules

        [Fact]
        public void StateGuardsRefuseCallsInWrongState()
        {
            Assert.Throws<InvalidOperationException>(() => sdk.OpenVideo(1, IntPtr.Zero));
            Logined();
            Assert.Throws<InvalidOperationException>(() => sdk.LoginEncoder("127.0.0.1", 8000, "admin", "12345"));
            Assert.Throws<InvalidOperationException>(() => sdk.SnapVideo("x.bmp"));
            Assert.Throws<InvalidOperationException>(() => sdk.SendTransfer485(new Byte[] { 1 }));
            // The 485 channel opens with only a login; no video needs to be open.
            Assert.True(sdk.OpenTransfer485());
            Assert.Throws<InvalidOperationException>(() => sdk.OpenTransfer485());
            Assert.True(sdk.OpenVideo(1, IntPtr.Zero));
            // A decode open is refused while a live view is open, even on the same channel.
            Assert.Throws<InvalidOperationException>(() => sdk.OpenVideoDecode(1, IntPtr.Zero));
            Assert.Throws<InvalidOperationException>(() => sdk.StopRecord());
            Assert.True(sdk.StartRecord(Path.Combine(folder, "record.mp4")));
            Assert.Throws<InvalidOperationException>(() => sdk.StartRecord(Path.Combine(folder, "again.mp4")));
        }

        [Fact]
        public void BadArgumentsAreRefused()
        {
            // A wrong password returns false rather than throwing, so the next Logined call still
            // starts logged out.
            Assert.False(sdk.LoginEncoder("127.0.0.1", 8000, "admin", "wrong"));
            Logined();
            // Channels 0 and 5 are rejected, while channels 1 to 4 are used elsewhere in these
            // tests.
            Assert.Throws<ArgumentOutOfRangeException>(() => sdk.OpenVideo(0, IntPtr.Zero));
            Assert.Throws<ArgumentOutOfRangeException>(() => sdk.OpenVideoDecode(5, IntPtr.Zero));
            Assert.True(sdk.OpenVideo(4, IntPtr.Zero));
            // On channel 4 PTZStop returns false instead of throwing, so a PTZ refusal shows only
            // in the result.
            Assert.False(sdk.PTZStop());
            Assert.True(sdk.OpenTransfer485());
            Assert.Throws<ArgumentOutOfRangeException>(() => sdk.SendTransfer485(new Byte[0]));
        }

        [Fact]
        public void CloseVideoEndsRecordingAndTransfer485()
        {
            Assert.True(Logined().OpenVideoDecode(1, IntPtr.Zero));
            Assert.True(sdk.StartRecord(Path.Combine(folder, "record.mp4")));
            Assert.True(sdk.OpenTransfer485());
            // Closing the video while recording and 485 are active clears both flags in one call.
            Assert.True(sdk.CloseVideo());
            Assert.False(sdk.IsRecording);
            Assert.False(sdk.IsTransferOpened);
        }

        #endregion
    }
}
