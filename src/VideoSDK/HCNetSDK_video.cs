/*
 * Declares managed copies of the native video SDK types: a link-mode enum, a stream-type enum and
 * two sequential ANSI structs that are marshalled to and from the native HCNetSDK calls. Field
 * order and fixed array sizes define the native layout, so reordering or resizing any field breaks
 * marshalling.
 */
using System;
using System.Runtime.InteropServices;

namespace VideoSDK
{
    #region Interface

    #region LoginInfo

    // 链路类型( BasccLatform/LinkMode )
    public enum LinkMode
    {
        /// <summary>
        /// VideoSDKHC only uses TCP, cast to Int32 for NET_DVR_CLIENTINFO.lLinkMode.
        /// </summary>
        TCP = 0,
        UDP = 1,
        MultiCast = 2,
        RTP = 3,
        VA = 4
    }

    #endregion

    #region VideoInfo

    // 码流类型( VideoDecodeInfo/StreamType )
    public enum StreamType
    {
        Master = 0,
        Slave = 1
    }

    #endregion

    #endregion

    #region Struct

    // Video Client Information ( HCNetSDK/Video )
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_DVR_CLIENTINFO
    {
        public Int32 lChannel;
        public Int32 lLinkMode;
        public IntPtr hPlayWnd;
        /// <summary>
        /// Under CharSet.Ansi this String is marshalled as a pointer to an ANSI string; VideoSDKHC
        /// never sets it, so it stays null.
        /// </summary>
        public String sMultiCastIP;
    }

    // Device Information ( HCNetSDK/Video )
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NET_DVR_DEVICEINFO_V30
    {
        /// <summary>
        /// Fixed at SERIALNO_LEN (48) bytes; byChanNum below sets the range of channel numbers that
        /// VideoSDKHC accepts.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = HCNetSDK.SERIALNO_LEN)]
        public Byte[] sSerialNumber;		//序列号
        public Byte byAlarmInPortNum;		//DVR报警输入个数
        public Byte byAlarmOutPortNum;		//DVR报警输出个数
        public Byte byDiskNum;				//DVR硬盘个数
        public Byte byDVRType;				//DVR类型, 1:DVR 2:ATM DVR 3:DVS ......
        public Byte byChanNum;				//DVR通道个数/录像通道个数，该字段表示 数字/模拟 通道的总数，最大值 = 数字+模拟
        public Byte byStartChan;			//模拟通道起始通道号           
        public Byte byAudioChanNum;         //语音通道数
        public Byte byIPChanNum;            //最大数字通道个数
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 24)]
        public Byte[] byRes1;				//保留
    }

    #endregion

}
