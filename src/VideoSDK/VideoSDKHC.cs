/*
 * Wraps the native HCNetSDK library behind IVideoSDK for one encoder session: login, one live
 * video on one channel, recording, snapshots, pan-tilt-zoom and a serial transparent channel.
 * State is kept in integer handles where -1 means closed, and the Check helpers throw
 * InvalidOperationException when a call comes out of order. The required order is LoginEncoder,
 * then OpenVideo or OpenVideoDecode, then the per-video operations, then CloseVideo and
 * LogoutEncoder. Native callbacks for stream data, serial data and drawing arrive in private
 * methods that filter by handle and forward to the delegates the caller sets through the
 * write-only properties.
 */
using System;
using System.IO;
using System.Threading;
using System.Runtime.InteropServices;
using IVideo;

namespace VideoSDK
{
    public class VideoSDKHC : IVideoSDK
    {
        #region Variables

        /// <summary>
        /// Set by NET_DVR_Init on the first login and cleared only when NET_DVR_Cleanup succeeds in
        /// LogoutEncoder.
        /// </summary>
        private bool isInitialized = false;
        private bool isRecording = false;

        /// <summary>
        /// Native handles where -1 means none, and every check treats any negative value as closed.
        /// channel is set only after a video opens successfully, and SendTransfer485 reuses it.
        /// </summary>
        private int userID = -1;
        private int playHandle = -1;
        private int transfer485Handle = -1;
        private int channel = -1;
        /// <summary>
        /// Last PTZ command sent, so that PTZControlStop can send the stop for that same command; 0
        /// means none has been sent yet.
        /// </summary>
        private uint command = 0;

        private RealStreamCallback realStreamCallback = null;
        private GetParametersCallback getParametersCallback = null;
        private Transfer485Callback transfer485Callback = null;
        private PaintCallback paintCallback = null;

        /// <summary>
        /// Delegates passed to native code are held in fields so they stay reachable while the
        /// library may still call them; a delegate referenced only by a local variable could be
        /// garbage-collected.
        /// </summary>
        private HCNetSDK.RealDataCallBack_V30 realDataCallBack = null;
        private HCNetSDK.SerialDataCallBack serialDataCallBack = null;
        private HCNetSDK.DrawFun drawFun = null;

        private IntPtr handle;
        /// <summary>
        /// Reused on every open, which overwrites the window, channel and link mode each time;
        /// sMultiCastIP stays null.
        /// </summary>
        private NET_DVR_CLIENTINFO clientInfo = new NET_DVR_CLIENTINFO();
        /// <summary>
        /// Filled by NET_DVR_Login_V30; its byChanNum sets the upper limit for channel numbers.
        /// </summary>
        private NET_DVR_DEVICEINFO_V30 deviceInfo;

        private AutoResetEvent transfer485Lock = new AutoResetEvent(true);

        #endregion

        #region Methods

        #region private

        /// <summary>
        /// Ignores data for any handle other than the current play handle. The native buffer is
        /// copied into a fresh unmanaged block, and data types 0x01 and 0x02 are both forwarded
        /// unchanged to realStreamCallback; other types are dropped. The block is freed when the
        /// callback returns, so a receiver must copy the bytes it wants to keep rather than store
        /// the pointer.
        /// </summary>
        private void RealDataCallback(int playHandle, uint dataType, IntPtr buffer, uint bufferSize, IntPtr user)
        {
            if (this.playHandle < 0 || this.playHandle != playHandle) return;
            IntPtr stream = Marshal.AllocHGlobal((int)bufferSize);
            HCNetSDK.CopyMemory(stream, buffer, bufferSize);
            if (dataType == 0x01)
            {
                if (realStreamCallback != null) realStreamCallback(stream, bufferSize);
            }
            else if (dataType == 0x02)
            {
                if (realStreamCallback != null) realStreamCallback(stream, bufferSize);
            }
            Marshal.FreeHGlobal(stream);
        }

        /// <summary>
        /// Drops incoming serial data unless its handle matches the open transfer. The bytes are
        /// copied into a new managed array, so transfer485Callback may keep that array after it
        /// returns; a zero-length buffer yields an empty array.
        /// </summary>
        private void Serial485DataCall(int lSerialHandle, IntPtr pRecvDataBuffer, uint dwBufSize, uint dwUser)
        {
            if (transfer485Handle < 0 || lSerialHandle < 0) return;
            if (transfer485Handle != lSerialHandle) return;
            Byte[] data = new Byte[dwBufSize];
            Marshal.Copy(pRecvDataBuffer, data, 0, Convert.ToInt32(dwBufSize));
            if (transfer485Callback != null) transfer485Callback(data);
        }

        /// <summary>
        /// Draw callback registered when a video opens; it passes the device context to
        /// paintCallback only while IsOpened is true.
        /// </summary>
        private void PaintCall(int lRealHandle, IntPtr hDc, uint dwUser)
        {
            if (!IsOpened || paintCallback == null) return;
            if (paintCallback != null) paintCallback(hDc);
        }

        /// <summary>
        /// Records the command for PTZControlStop, then sends it as a start (stop flag 0) on the
        /// play handle; zoom, focus and iris use this overload, which sends no speed.
        /// </summary>
        private bool PTZControl(uint command)
        {
            CheckLogined(true, "StopRecord");
            CheckOpened(true, "StopRecord");
            this.command = command;
            return HCNetSDK.NET_DVR_PTZControl(playHandle, command, 0);
        }

        /// <summary>
        /// Overload used by pan and tilt: the speed byte goes straight to
        /// NET_DVR_PTZControlWithSpeed with stop flag 0, and the command is recorded for
        /// PTZControlStop.
        /// </summary>
        private bool PTZControl(uint command, Boolean stop, Byte speed)
        {
            CheckLogined(true, "StopRecord");
            CheckOpened(true, "StopRecord");
            this.command = command;
            return HCNetSDK.NET_DVR_PTZControlWithSpeed(playHandle, command, 0, speed);
        }

        /// <summary>
        /// Sends the recorded command again with stop flag 1. Returns false without calling the SDK
        /// if no command has been sent yet; command is never reset, so repeated PTZStop calls
        /// resend the same stop.
        /// </summary>
        private bool PTZControlStop()
        {
            CheckLogined(true, "StopRecord");
            CheckOpened(true, "StopRecord");
            if (this.command == 0) return false;
            return HCNetSDK.NET_DVR_PTZControl(playHandle, command, 1);
        }

        /// <summary>
        /// With state true it requires a login (initialised and a non-negative userID); with state
        /// false it requires that there is none. The function name follows a '|' in the message.
        /// </summary>
        private void CheckLogined(Boolean state, String function)
        {
            if (state && (!isInitialized || userID < 0)) throw new InvalidOperationException("User hasn't logined encoder!|" + function);
            if (!state && isInitialized && userID >= 0) throw new InvalidOperationException("User has logined encoder!|" + function);
        }

        /// <summary>
        /// Follows the same pattern as CheckLogined, applied to the play handle; CheckRecording and
        /// CheckTransfer485 below apply it to isRecording and to the serial handle.
        /// </summary>
        private void CheckOpened(Boolean state, String function)
        {
            if (state && playHandle < 0) throw new InvalidOperationException("Video hasn't been opened!|" + function);
            if (!state && playHandle >= 0) throw new InvalidOperationException("Video has been opened!|" + function);
        }

        private void CheckRecording(Boolean state, String function)
        {
            if (state && !isRecording) throw new InvalidOperationException("Video recording hasn't been started!|" + function);
            if (!state && isRecording) throw new InvalidOperationException("Video recording has been started!|" + function);
        }

        private void CheckTransfer485(Boolean state, String function)
        {
            if (state && transfer485Handle < 0) throw new InvalidOperationException("Transfer 485 hasn't been opened!|" + function);
            if (!state && transfer485Handle >= 0) throw new InvalidOperationException("Transfer 485 has been started!|" + function);
        }

        #endregion

        #region IVideoSDK

        /// <summary>
        /// The callback properties are write-only; assigning null turns off forwarding, because
        /// each forwarding site tests for null first.
        /// </summary>
        public RealStreamCallback RealStreamCallback
        {
            set { this.realStreamCallback = value; }
        }

        public GetParametersCallback GetParametersCallback
        {
            set { this.getParametersCallback = value; }
        }

        public Transfer485Callback Transfer485Callback
        {
            set { this.transfer485Callback = value; }
        }

        public PaintCallback PaintCallback
        {
            set { this.paintCallback = value; }
        }

        /// <summary>
        /// Checks only userID, unlike CheckLogined, which also requires isInitialized.
        /// </summary>
        public Boolean IsLogined
        {
            get { return userID >= 0; }
        }

        /// <summary>
        /// True only when both the login handle and the play handle are valid; PaintCall relies on
        /// this.
        /// </summary>
        public Boolean IsOpened
        {
            get { return userID >= 0 && playHandle >= 0; }
        }

        public Boolean IsRecording
        {
            get { return isRecording; }
        }

        public Boolean IsTransferOpened
        {
            get { return transfer485Handle >= 0; }
        }

        /// <summary>
        /// Throws if a session is already active. NET_DVR_Init runs only when the SDK is not
        /// initialised, so after a failed login (negative userID, isInitialized still true) the
        /// next attempt skips it. The login fills deviceInfo, which later bounds the channel
        /// checks. Returns true when the SDK returns a non-negative user ID.
        /// </summary>
        public Boolean LoginEncoder(String ip, UInt16 port, String user, String password)
        {
            CheckLogined(false, "LoginEncoder");
            if (!isInitialized)
            {
                isInitialized = HCNetSDK.NET_DVR_Init();
                userID = -1;
            }
            userID = HCNetSDK.NET_DVR_Login_V30(ip, port, user, password, out deviceInfo);
            return userID >= 0;
        }

        /// <summary>
        /// Logs out, then cleans up the SDK so that the next LoginEncoder initialises it again. If
        /// logout fails, nothing changes and the method returns false; if logout succeeds but
        /// cleanup fails, userID is already -1 and the method throws.
        /// </summary>
        public Boolean LogoutEncoder()
        {
            CheckLogined(true, "LogoutEncoder");
            if (HCNetSDK.NET_DVR_Logout_V30(userID))
            {
                userID = -1;
                isInitialized = !HCNetSDK.NET_DVR_Cleanup();
                if (isInitialized) throw new InvalidOperationException("Cleanup Failed!|LogoutEncoder");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Opens live video with a stream callback, so RealDataCallback receives the data and
        /// forwards it to realStreamCallback. channel must lie in 1..byChanNum: with byChanNum 4,
        /// channels 1 to 4 pass, while 0 or 5 throw ArgumentOutOfRangeException. The call passes a
        /// null user pointer and the blocking flag true.
        /// </summary>
        public Boolean OpenVideoDecode(Byte channel, IntPtr handle)
        {
            CheckLogined(true, "OpenVideo");
            CheckOpened(false, "OpenVideo");
            if (channel <= 0 || channel > deviceInfo.byChanNum) throw new ArgumentOutOfRangeException("Channel is out of range!|OpenVideo");

            realDataCallBack = new HCNetSDK.RealDataCallBack_V30(RealDataCallback);
            clientInfo.hPlayWnd = handle;
            clientInfo.lChannel = channel;
            clientInfo.lLinkMode = (Int32)LinkMode.TCP;

            playHandle = HCNetSDK.NET_DVR_RealPlay_V30(userID, ref clientInfo, realDataCallBack, IntPtr.Zero, true);
            drawFun = new HCNetSDK.DrawFun(PaintCall);
            HCNetSDK.NET_DVR_RigisterDrawFun(playHandle, drawFun, 0);
            // On failure playHandle stays negative, so the video counts as closed, and handle and
            // channel keep their previous values.
            if (playHandle < 0) return false;

            this.handle = handle;
            this.channel = channel;
            return true;
        }

        /// <summary>
        /// Same as OpenVideoDecode, but it calls NET_DVR_RealPlay, which takes no stream callback,
        /// so realStreamCallback gets nothing for this video.
        /// </summary>
        public Boolean OpenVideo(Byte channel, IntPtr handle)
        {
            CheckLogined(true, "OpenVideo");
            CheckOpened(false, "OpenVideo");
            if (channel <= 0 || channel > deviceInfo.byChanNum) throw new ArgumentOutOfRangeException("Channel is out of range!|OpenVideo");

            clientInfo.hPlayWnd = handle;
            clientInfo.lChannel = channel;
            clientInfo.lLinkMode = (Int32)LinkMode.TCP;
            playHandle = HCNetSDK.NET_DVR_RealPlay(userID, ref clientInfo);
            drawFun = new HCNetSDK.DrawFun(PaintCall);
            HCNetSDK.NET_DVR_RigisterDrawFun(playHandle, drawFun, 0);
            if (playHandle < 0) return false;

            this.handle = handle;
            this.channel = channel;
            return true;
        }

        /// <summary>
        /// Tears down in dependency order: first the serial transfer, then recording (which needs
        /// the play handle to still be valid), then live play. Each step clears its state only when
        /// its SDK call succeeds. The return value reflects only NET_DVR_StopRealPlay; on success
        /// channel goes back to -1, so SendTransfer485 throws until another video opens.
        /// </summary>
        public Boolean CloseVideo()
        {
            CheckLogined(true, "CloseVideo");
            CheckOpened(true, "CloseVideo");

            if (transfer485Handle >= 0)
            {
                if (HCNetSDK.NET_DVR_SerialStop(transfer485Handle))
                {
                    transfer485Handle = -1;
                }
            }
            if (isRecording) isRecording = !HCNetSDK.NET_DVR_StopSaveRealData(playHandle);
            
            Boolean state = HCNetSDK.NET_DVR_StopRealPlay(playHandle);
            if (state)
            {
                playHandle = -1;
                channel = -1;
            }
            return state;
        }

        /// <summary>
        /// Saves a still image from the open video to the given path and returns the SDK result.
        /// </summary>
        public Boolean SnapVideo(String file)
        {
            CheckLogined(true, "SnapVideo");
            CheckOpened(true, "SnapVideo");
            return HCNetSDK.NET_DVR_CapturePicture(playHandle, file);
        }

        /// <summary>
        /// Creates the target file's directory if it is missing, then starts recording. isRecording
        /// takes the SDK result, so a failed start leaves it false and StartRecord can be called
        /// again.
        /// </summary>
        public Boolean StartRecord(String file)
        {
            CheckLogined(true, "StartRecord");
            CheckOpened(true, "StartRecord");
            CheckRecording(false, "StopRecord");
            FileInfo info = new FileInfo(file);
            if (!info.Directory.Exists) info.Directory.Create();
            return isRecording = HCNetSDK.NET_DVR_SaveRealData(playHandle, file);
        }

        /// <summary>
        /// Returns the SDK's stop result: isRecording becomes its negation, and the outer ! undoes
        /// the inner one. A failed stop leaves isRecording true, so StopRecord can be retried.
        /// </summary>
        public Boolean StopRecord()
        {
            CheckLogined(true, "StopRecord");
            CheckOpened(true, "StopRecord");
            CheckRecording(true, "StopRecord");
            return !(isRecording = !HCNetSDK.NET_DVR_StopSaveRealData(playHandle));
        }

        /// <summary>
        /// Pan and tilt moves are started with a speed and stop flag 0; PTZStop later sends the
        /// matching stop.
        /// </summary>
        public Boolean PanLeft(Byte speed)
        {
            return PTZControl(HCNetSDK.PAN_LEFT, false, speed);
        }

        public Boolean PanRight(Byte speed)
        {
            return PTZControl(HCNetSDK.PAN_RIGHT, false, speed);
        }

        public Boolean TiltUp(Byte speed)
        {
            return PTZControl(HCNetSDK.TILT_UP, false, speed);
        }

        public Boolean TiltDown(Byte speed)
        {
            return PTZControl(HCNetSDK.TILT_DOWN, false, speed);
        }

        public Boolean PanLeftTiltUp(Byte speed)
        {
            return PTZControl(HCNetSDK.UP_LEFT, false, speed);
        }

        public Boolean PanLeftTiltDown(Byte speed)
        {
            return PTZControl(HCNetSDK.DOWN_LEFT, false, speed);
        }

        public Boolean PanRightTiltUp(Byte speed)
        {
            return PTZControl(HCNetSDK.UP_RIGHT, false, speed);
        }

        public Boolean PanRightTiltDown(Byte speed)
        {
            return PTZControl(HCNetSDK.DOWN_RIGHT, false, speed);
        }

        /// <summary>
        /// Zoom, focus and iris use the overload without a speed.
        /// </summary>
        public Boolean ZoomOut()
        {
            return PTZControl(HCNetSDK.ZOOM_OUT);
        }

        public Boolean ZoomIn()
        {
            return PTZControl(HCNetSDK.ZOOM_IN);
        }

        public Boolean FocusNear()
        {
            return PTZControl(HCNetSDK.FOCUS_NEAR);
        }

        public Boolean FocusFar()
        {
            return PTZControl(HCNetSDK.FOCUS_FAR);
        }

        public Boolean IrisClose()
        {
            return PTZControl(HCNetSDK.IRIS_CLOSE);
        }

        public Boolean IrisOpen()
        {
            return PTZControl(HCNetSDK.IRIS_OPEN);
        }

        /// <summary>
        /// Stops only the most recent command, because only one command is recorded.
        /// </summary>
        public Boolean PTZStop()
        {
            return PTZControlStop();
        }

        /// <summary>
        /// Requires a login but not an open video. Opens the serial transparent channel with port
        /// argument 2 and routes incoming data through Serial485DataCall; a negative handle means
        /// failure.
        /// </summary>
        public Boolean OpenTransfer485()
        {
            CheckLogined(true, "OpenTransfer485");
            CheckTransfer485(false, "OpenTransfer485");
            serialDataCallBack = new HCNetSDK.SerialDataCallBack(Serial485DataCall);
            transfer485Handle = HCNetSDK.NET_DVR_SerialStart(userID, 2, serialDataCallBack, 0);
            return transfer485Handle >= 0;
        }

        /// <summary>
        /// Requires an open transfer and a channel from an open video; without a video, channel is
        /// -1, which fails the range check with ArgumentOutOfRangeException. A null or empty
        /// message also throws. The bytes are copied into unmanaged memory while the array is
        /// locked, sent on the stored channel, and the block is freed before the SDK result is
        /// returned.
        /// </summary>
        public Boolean SendTransfer485(Byte[] Message)
        {
            CheckLogined(true, "SendTransfer485");
            CheckTransfer485(true, "SendTransfer485");

            if (Message == null || Message.Length == 0) throw new ArgumentOutOfRangeException("Message is null or length of message is zero!|SendTransfer485");
            if (channel <= 0 || channel > deviceInfo.byChanNum) throw new ArgumentOutOfRangeException("Channel is out of range!|SendTransfer485");
            int count = -1;
            IntPtr buffer = IntPtr.Zero;
            lock (Message)
            {
                count = Message.Length;
                buffer = Marshal.AllocHGlobal(count);
                Marshal.Copy(Message, 0, buffer, count);
            }

            Boolean state = HCNetSDK.NET_DVR_SerialSend(transfer485Handle, channel, buffer, Convert.ToUInt32(count));

            Marshal.FreeHGlobal(buffer);
            transfer485Lock.Set();
            return state;
        }

        /// <summary>
        /// Clears the handle and drops the delegate only when the stop succeeds; otherwise the
        /// transfer stays open and the call can be repeated.
        /// </summary>
        public Boolean CloseTransfer485()
        {
            CheckLogined(true, "CloseTransfer485");
            CheckTransfer485(true, "CloseTransfer485");
            Boolean state = HCNetSDK.NET_DVR_SerialStop(transfer485Handle);
            if (state)
            {
                transfer485Handle = -1;
                serialDataCallBack = null;
            }
            return state;
        }

        #endregion

        #endregion
    }

    /// <summary>
    /// Static P/Invoke layer holding PTZ command codes, callback delegate signatures and the native
    /// imports. Delegate signatures and parameter types must match the native functions, because a
    /// mismatch corrupts the call at run time.
    /// </summary>
    static class HCNetSDK
    {

        #region Constants

        /// <summary>
        /// Length of the serial number array in NET_DVR_DEVICEINFO_V30; that struct's ByValArray
        /// size uses this constant.
        /// </summary>
        public const Int32 SERIALNO_LEN = 48;
        #region 云台控制命令
        // 云台控制命令
        public const UInt32 LIGHT_PWRON = 2;				/*接通灯光电源*/
        public const UInt32 WIPER_PWRON = 3;				/*接通雨刷开关*/
        public const UInt32 FAN_PWRON = 4;					/*接通风扇开关*/
        public const UInt32 HEATER_PWRON = 5;				/*接通加热器开关*/
        public const UInt32 AUX_PWRON1 = 6;					/*接通辅助设备开关*/
        public const UInt32 AUX_PWRON2 = 7;					/*接通辅助设备开关*/
        public const UInt32 SET_PRESET = 8;					/*设置预置点*/
        public const UInt32 CLE_PRESET = 9;					/*清除预置点*/
        public const UInt32 GOTO_PRESET = 39;				/*快速定位预置点*/
        public const UInt32 ZOOM_IN = 11;					/*焦距以速度SS变大(倍率变大)*/
        public const UInt32 ZOOM_OUT = 12;					/*焦距以速度SS变小(倍率变小)*/
        public const UInt32 FOCUS_NEAR = 13;				/*焦点以速度SS前调*/
        public const UInt32 FOCUS_FAR = 14;					/*焦点以速度SS后调*/
        public const UInt32 IRIS_OPEN = 15;					/*光圈以速度SS扩大*/
        public const UInt32 IRIS_CLOSE = 16;				/*光圈以速度SS缩小*/
        public const UInt32 TILT_UP = 21;					/*云台以SS的速度上仰*/
        public const UInt32 TILT_DOWN = 22;					/*云台以SS的速度下俯*/
        public const UInt32 PAN_LEFT = 23;					/*云台以SS的速度左转*/
        public const UInt32 PAN_RIGHT = 24;					/*云台以SS的速度右转*/
        public const UInt32 UP_LEFT = 25;					/*云台以SS的速度上仰和左转*/
        public const UInt32 UP_RIGHT = 26;					/*云台以SS的速度上仰和右转*/
        public const UInt32 DOWN_LEFT = 27;					/*云台以SS的速度下俯和左转*/
        public const UInt32 DOWN_RIGHT = 28;				/*云台以SS的速度下俯和右转*/
        public const UInt32 PAN_AUTO = 29;					/*云台以SS的速度左右自动扫描*/
        #endregion

        #endregion

        #region Delegate Method For Call Back

        /// <summary>
        /// Native callback signatures; each instance must stay referenced while it is registered,
        /// which VideoSDKHC does by keeping them in fields.
        /// </summary>
        public delegate void DrawFun(Int32 lRealHandle, IntPtr hDc, UInt32 dwUser);

        public delegate void RealDataCallBack_V30(Int32 lRealHandle, UInt32 dwDataType,
            IntPtr pBuffer, UInt32 dwBufSize, IntPtr pUser);

        public delegate void SerialDataCallBack(Int32 lSerialHandle, IntPtr pRecvDataBuffer, UInt32 dwBufSize,
            UInt32 dwUser);

        #endregion

        #region Function

        #region Video Monitor

        // 初始化海康视频SDK
        [DllImport("HCNetSDK.dll")]
        public static extern Boolean NET_DVR_Init();

        // 释放海康视频SDK
        [DllImport("HCNetSDK.dll")]
        public static extern Boolean NET_DVR_Cleanup();

        // 登陆视频编码器
        [DllImport("HCNetSDK.dll")]
        public static extern Int32 NET_DVR_Login_V30(String ip, UInt16 port, String user, String password,
            out NET_DVR_DEVICEINFO_V30 deviceInfo);

        // 注销视频编码器
        [DllImport("HCNetSDK.dll")]
        public static extern Boolean NET_DVR_Logout_V30(Int32 lUserID);

        /// <summary>
        /// Maps kernel32's RtlMoveMemory; RealDataCallback uses it to copy size bytes out of the
        /// native stream buffer.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "RtlMoveMemory")]
        internal static extern Int64 CopyMemory(IntPtr dest, IntPtr source, UInt32 size);

        // 开始视频解码（回调）
        [DllImport("HCNetSDK.dll")]
        public static extern Int32 NET_DVR_RealPlay_V30(Int32 lUserID, ref NET_DVR_CLIENTINFO lpClientInfo,
            RealDataCallBack_V30 fRealDataCallBack_V30, IntPtr pUser, Boolean bBlocked);


        // 开始视频解码（不回调）
        [DllImport("HCNetSDK.dll")]
        public static extern Int32 NET_DVR_RealPlay(Int32 lUserID, ref NET_DVR_CLIENTINFO lpClientInfo);

        // 停止视频解码
        [DllImport("HCNetSDK.dll")]
        public static extern Boolean NET_DVR_StopRealPlay(Int32 lRealHandle);

        // 保存视频录像
        [DllImport("HCNetSDK.dll")]
        public static extern Boolean NET_DVR_SaveRealData(Int32 lRealHandle, String sFileName);

        // 停止保存视频录像
        [DllImport("HCNetSDK.dll")]
        public static extern Boolean NET_DVR_StopSaveRealData(Int32 lRealHandle);

        // 保存快照照片
        [DllImport("HCNetSDK.dll")]
        public static extern Boolean NET_DVR_CapturePicture(Int32 lRealHandle, String sPicFileName);

        // PTZ控制
        [DllImport("HCNetSDK.dll")]
        public static extern Boolean NET_DVR_PTZControl(Int32 lRealHandle, UInt32 dwPTZCommand, UInt32 dwStop);

        // PTZ控制速度
        [DllImport("HCNetSDK.dll")]
        public static extern Boolean NET_DVR_PTZControlWithSpeed(Int32 lRealHandle, UInt32 dwPTZCommand, UInt32 dwStop,
            UInt32 dwSpeed);

        #endregion

        #region Transfer 485

        // 启用透明通道
        [DllImport("HCNetSDK.dll")]
        public static extern Int32 NET_DVR_SerialStart(Int32 lUserID, Int32 lSerialPort,
            SerialDataCallBack fSerialDataCallBack, UInt32 dwUser);

        // 透传数据发送
        [DllImport("HCNetSDK.dll")]
        public static extern Boolean NET_DVR_SerialSend(Int32 lSerialHandle, Int32 lChannel, IntPtr pSendBuf,
            UInt32 dwBufSize);

        // 停止透明通道
        [DllImport("HCNetSDK.dll")]
        public static extern Boolean NET_DVR_SerialStop(Int32 lSerialHandle);

        #endregion

        #region Screen Paint

        // 画面叠加
        [DllImport("HCNetSDK.dll")]
        public static extern Boolean NET_DVR_RigisterDrawFun(Int32 lRealHandle, DrawFun fDrawFun, UInt32 dwUser);

        #endregion

        #endregion
    }
}
