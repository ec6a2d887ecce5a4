// Stand-in for the value types of the SecuGen FDx SDK Pro for Windows (SecuGen.FDxSDKPro.Windows):
// the enums, codes and parameter classes the program uses with SGFingerPrintManager.
namespace SecuGen.FDxSDKPro.Windows
{
    /// <summary>Result codes of the manager's calls, as SecuCapture.getSecuErrorString names them.</summary>
    public enum SGFPMError
    {
        ERROR_NONE = 0,
        ERROR_FUNCTION_FAILED = 2,
        ERROR_INVALID_PARAM = 3,
        ERROR_TIME_OUT = 54,
        ERROR_DEVICE_NOT_FOUND = 55,
        ERROR_WRONG_IMAGE = 57,
        ERROR_FEAT_NUMBER = 101,
        ERROR_INVALID_TEMPLATE1 = 103,
        ERROR_INVALID_TEMPLATE2 = 104,
    }

    /// <summary>Device kinds: auto-detect, or the one USB sensor this stand-in provides.</summary>
    public enum SGFPMDeviceName
    {
        DEV_AUTO = 0,
        DEV_USB_SENSOR = 1,
    }

    /// <summary>Device addresses for OpenDevice: the sensor's own ID is 0.</summary>
    public enum SGFPMPortAddr
    {
        USB_AUTO_DETECT = 0xFF,
    }

    /// <summary>Match strictness: 0 accepts anything, 9 is the strictest; the program casts 0..9.</summary>
    public enum SGFPMSecurityLevel
    {
        LOW = 3,
        NORMAL = 5,
    }

    /// <summary>Window message the sensor sends to the auto-on window (in the WM_APP range).</summary>
    public enum SGFPMMessages
    {
        DEV_AUTOONEVENT = 0x8100,
    }

    /// <summary>WParam of DEV_AUTOONEVENT.</summary>
    public enum SGFPMAutoOnEvent
    {
        FINGER_ON = 1,
    }

    /// <summary>Settings of the opened device, filled by GetDeviceInfo.</summary>
    public class SGFPMDeviceInfoParam
    {
        public int Brightness;
        public int ComPort;
        public int ComSpeed;
        public int Contrast;
        public int DeviceID;
        public int FWVersion;
        public int Gain;
        public int ImageDPI;
        public int ImageHeight;
        public int ImageWidth;
        public byte[] DeviceSN = new byte[0];
    }

    /// <summary>One entry of the enumerated devices, filled by GetEnumDeviceInfo.</summary>
    public class SGFPMDeviceList
    {
        public SGFPMDeviceName DevName;
        public int DevID;
    }

    /// <summary>Finger details for CreateTemplate; the program passes it empty.</summary>
    public class SGFPMFingerInfo
    {
    }
}
