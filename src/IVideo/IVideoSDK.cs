/*
 * Declares what a host needs to drive a video encoder: write-only callbacks, read-only state
 * flags, and Boolean calls grouped by login, video, PTZ and 485. The example and the tests set the
 * callbacks first, then log in and open video on a channel before they snap, record or move.
 */
using System;

namespace IVideo
{
    #region Delegate

    // 实时码流回调
    public delegate void RealStreamCallback(IntPtr stream, UInt32 size);

    // 参数回调
    public delegate void GetParametersCallback();

    // 485透明通道数据回调
    public delegate void Transfer485Callback(Byte[] data);

    // 画面叠加回调
    public delegate void PaintCallback(IntPtr hDc);

    #endregion

    // 视频编码器接口
    public interface IVideoSDK
    {
        #region Callback

        RealStreamCallback RealStreamCallback { set; }
        GetParametersCallback GetParametersCallback { set; }
        Transfer485Callback Transfer485Callback { set; }
        PaintCallback PaintCallback { set; }

        #endregion

        #region State

        Boolean IsLogined { get; }
        Boolean IsOpened { get; }
        Boolean IsRecording { get; }
        Boolean IsTransferOpened { get; }

        #endregion

        #region Encoder

        Boolean LoginEncoder(String ip, UInt16 port, String user, String password);
        Boolean LogoutEncoder();

        #endregion

        #region Video

        Boolean OpenVideoDecode(Byte channel, IntPtr handle);
        /// <summary>
        /// In VideoSDKHC the handle passed here comes back as hDc in PaintCallback, while
        /// OpenVideoDecode feeds RealStreamCallback instead.
        /// </summary>
        Boolean OpenVideo(Byte channel, IntPtr handle);
        Boolean CloseVideo();
        Boolean SnapVideo(String file);
        Boolean StartRecord(String file);
        Boolean StopRecord();

        #endregion

        #region PTZ

        Boolean PanLeft(Byte speed);
        Boolean PanRight(Byte speed);
        Boolean TiltUp(Byte speed);
        Boolean TiltDown(Byte speed);
        Boolean PanLeftTiltUp(Byte speed);
        Boolean PanLeftTiltDown(Byte speed);
        Boolean PanRightTiltUp(Byte speed);
        Boolean PanRightTiltDown(Byte speed);
        Boolean ZoomOut();
        Boolean ZoomIn();
        Boolean FocusNear();
        Boolean FocusFar();
        Boolean IrisClose();
        Boolean IrisOpen();
        Boolean PTZStop();

        #endregion

        #region Transfer 485

        Boolean OpenTransfer485();
        /// <summary>
        /// VideoSDKHC needs OpenTransfer485 first and throws on an empty message; replies arrive
        /// through Transfer485Callback.
        /// </summary>
        Boolean SendTransfer485(Byte[] Message);
        Boolean CloseTransfer485();

        #endregion
    }
}
