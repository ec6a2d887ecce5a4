/*
 * Wraps a fingerprint reader driven through the SecuGen SDK and turns finger-on notifications into
 * captured prints. Devices come from AutoGetDevice or getDeviceList, and InitDevice must then open
 * one: it caches the reported image size and registers the device's hidden window for auto-on
 * messages. WndProc reacts to each finger-on message under a lock by calling CaptureImage, which
 * fills a FingerPrint with image, quality score and template and raises PrintCapturedEvent. Static
 * helpers score raw images, match or join templates and map numeric error codes to text.
 */
using System;
using System.Collections.Generic;
using System.Text;

using System.Windows.Forms; 
using System.Runtime.InteropServices;
using SecuGen.FDxSDKPro.Windows;
using System.Threading;

namespace meldaRen
{
    public static class SecuCapture
    {        
        /// <summary>
        /// A hidden Form is used so the SDK has a window handle to post auto-on messages to; each
        /// instance owns its own SGFingerPrintManager.
        /// </summary>
        public class SecuDevice : Form
        {
            [DllImport("user32.dll", EntryPoint = "SetParent")]
            static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

            /// <summary>
            /// Guards CaptureImage inside WndProc; in this class no other method takes it.
            /// </summary>
            object _Lock;
            
            SGFingerPrintManager _FPM;
            SGFPMDeviceName _DeviceName;

            /// <summary>
            /// These cached device values stay 0 (the serial stays empty) until InitDevice reads
            /// device info successfully.
            /// </summary>
            int _Brightness;
            int _ComPort;
            int _ComSpeed;
            int _Contrast;
            int _DeviceID;
            int _FWVersion;
            int _Gain;
            int _ImageDPI;
            int _ImageHeight;
            int _ImageWidth;

            string _DeviceSN;

            public event PrintCapturedDelegate PrintCapturedEvent;
            public delegate void PrintCapturedDelegate(FingerPrint fPrint);


            public int Brightness { get{return _Brightness;} }
            public int ComPort { get{return _ComPort;} }
            public int ComSpeed { get{return _ComSpeed;} }
            public int Contrast { get{return _Contrast;} }
            public int FWVersion { get{return _FWVersion;} }
            public int Gain { get{return _Gain;} }
            public int ImageDPI { get{return _ImageDPI;} }
            public int ImageHeight { get{return _ImageHeight;} }
            public int ImageWidth { get{return _ImageWidth;} }
            public string DeviceSN{ get{return _DeviceSN;} }

            public SGFPMDeviceName DeviceName { get { return _DeviceName; } }
            public int DeviceID { get { return _DeviceID; } }

            /// <summary>
            /// Write-only setters exist so the static factories can set name and ID through object
            /// initializers before InitDevice runs.
            /// </summary>
            private SGFPMDeviceName setDeviceName { set { _DeviceName = value; } }
            private int setDeviceID { set { _DeviceID = value; } }

            public string DeviceDescription
            {
                get
                {
                    // Joins name, numeric ID and serial with " - "; before a successful InitDevice
                    // the serial part is empty.
                    return string.Format("{0} - {1} - {2}", DeviceName.ToString(), DeviceID.ToString(), DeviceSN);
                }
            }

            private SGFPMDeviceInfoParam _InfoParam = new SecuGen.FDxSDKPro.Windows.SGFPMDeviceInfoParam();

            public SecuDevice()
            {
                // Reading Handle forces the window to be created now, which runs OnHandleCreated
                // and makes it message-only before InitDevice hands this handle to the SDK.
                IntPtr handle = this.Handle;
                _FPM = new SGFingerPrintManager();

                _Brightness = 0;
                _ComPort = 0;
                _ComSpeed = 0;
                _Contrast = 0;
                _DeviceID = 0;
                _FWVersion = 0;
                _Gain = 0;
                _ImageDPI = 0;
                _ImageHeight = 0;
                _ImageWidth = 0;
                _DeviceSN = "";

                _Lock = new object();
            }
            /// <summary>
            /// Closes the device during finalization and ignores any error, since an exception must
            /// not escape a finalizer.
            /// </summary>
            ~SecuDevice()
            {
                try
                {
                    _FPM.CloseDevice();
                    _FPM = null;
                }
                catch (Exception) { }
            }
            public Int32 CloseDevice() { return _FPM.CloseDevice(); }
            /// <summary>
            /// Passes this window's handle to the SDK's Configure call.
            /// </summary>
            public void CalibrateDevice() { _FPM.Configure((Int32)Handle); }
            /// <summary>
            /// Returns the code of the last SDK call made: OpenDevice's code if opening fails,
            /// otherwise GetDeviceInfo's.
            /// </summary>
            public Int32 InitDevice()
            {
                Int32 result = 0;
                result = _FPM.Init(DeviceName);
                result = _FPM.OpenDevice(DeviceID);

                if (result == (Int32)SGFPMError.ERROR_NONE)
                {
                    SGFPMDeviceInfoParam deviceInfo = new SGFPMDeviceInfoParam();
                    result = _FPM.GetDeviceInfo(deviceInfo);
                    if (result == (Int32)SGFPMError.ERROR_NONE)
                    {
                        _Brightness = deviceInfo.Brightness;
                        _ComPort = deviceInfo.ComPort;
                        _ComSpeed = deviceInfo.ComSpeed;
                        _Contrast = deviceInfo.Contrast;
                        // The ID reported by the device replaces the one given by the factory.
                        _DeviceID = deviceInfo.DeviceID;
                        _FWVersion = deviceInfo.FWVersion;
                        _Gain = deviceInfo.Gain;
                        _ImageDPI = deviceInfo.ImageDPI;
                        _ImageHeight = deviceInfo.ImageHeight;
                        _ImageWidth = deviceInfo.ImageWidth;
                        // The serial arrives as a byte array and is decoded as UTF-8.
                        _DeviceSN = Encoding.UTF8.GetString(deviceInfo.DeviceSN);
                        // Auto-on events are enabled only after the device info has been read, so
                        // WndProc sees DEV_AUTOONEVENT only for a device whose image size is
                        // already known.
                        _FPM.EnableAutoOnEvent(true, Handle.ToInt32());
                    }
                }
                return result;
            }


            // Capture a finger image
            private void CaptureImage()
            {
                try
                {
                    // The buffer size comes from the cached image size, so before a successful
                    // InitDevice both dimensions are 0 and the buffer is empty.
                    FingerPrint fPrint = new FingerPrint(ImageWidth, ImageHeight);

                    if ((SGFPMError)_FPM.GetImage(fPrint.RawImage) == SGFPMError.ERROR_NONE)
                    {
                        var image_score = 0;
                        // The quality score and the template are computed from the same raw image;
                        // CreateTemplate writes the template into fPrint.Minutiae.
                        _FPM.GetImageQuality(fPrint.ImageWidth, fPrint.ImageHeight, fPrint.RawImage, ref image_score);

                        SGFPMFingerInfo ftemplate = new SGFPMFingerInfo();
                        _FPM.CreateTemplate(ftemplate, fPrint.RawImage, fPrint.Minutiae);

                        fPrint.ImageScore = image_score;

                        // Subscribers run on the thread that processes this window's messages. Any
                        // exception they throw is swallowed by the catch below.
                        if (PrintCapturedEvent != null)
                        {
                            PrintCapturedEvent(fPrint);
                        }
                    }
                }
                catch (Exception) { }
            }

            /// <summary>
            /// Returns the SDK's score for the two templates; the score stays 0 if the SDK never
            /// sets it.
            /// </summary>
            public Int32 GetMatchingScore(byte[] targetTemplate, byte[] template)
            {
                Int32 score = 0;
                _FPM.GetMatchingScore(targetTemplate, template, ref score);
                return score;
            }

            public bool MatchTemplate(byte[] targetTemplate, byte[] template)
            {
                bool result = false;
                // Matches at the SDK's NORMAL security level.
                _FPM.MatchTemplate(template, targetTemplate, SGFPMSecurityLevel.NORMAL, ref result);
                return result;
            }
            public bool MatchTemplate(byte[] targetTemplate, byte[] template, byte matchingLevel)
            {
                bool result = false;

                SGFPMSecurityLevel secLevel = SGFPMSecurityLevel.LOW;
                // Levels 0 to 9 are cast straight to SGFPMSecurityLevel, and any other value falls
                // back to LOW: 5 gives the level with value 5, while 12 gives LOW.
                if ((matchingLevel >= 0) && (matchingLevel <= 9))
                { secLevel = (SGFPMSecurityLevel)matchingLevel; }

                _FPM.MatchTemplate(template, targetTemplate, secLevel, ref result);
                return result;
            }
            /// <summary>
            /// Takes a fresh image on the calling thread, without the lock or the event. It builds
            /// a template and matches it against targetTemplate at LOW. Returns false if the image
            /// cannot be read.
            /// </summary>
            public bool MatchLiveTemplate(byte[] targetTemplate)
            {
                FingerPrint fPrint = new FingerPrint(ImageWidth, ImageHeight);
                if ((SGFPMError)_FPM.GetImage(fPrint.RawImage) == SGFPMError.ERROR_NONE)
                {
                    SGFPMFingerInfo ftemplate = new SGFPMFingerInfo();
                    bool result = false;

                    _FPM.CreateTemplate(ftemplate, fPrint.RawImage, fPrint.Minutiae);
                    _FPM.MatchTemplate(fPrint.Minutiae, targetTemplate, SGFPMSecurityLevel.LOW, ref result);

                    return result;
                }
                return false;
            }

            /// <summary>
            /// Returns a device set to auto-detect both model and USB port; it is not opened until
            /// InitDevice is called.
            /// </summary>
            static public SecuDevice AutoGetDevice()
            {
                return new SecuDevice()
                {
                    setDeviceName = SGFPMDeviceName.DEV_AUTO,
                    setDeviceID = (int)SGFPMPortAddr.USB_AUTO_DETECT
                };
            }
            /// <summary>
            /// Returns one unopened SecuDevice per enumerated reader, or an empty list when none is
            /// found. It returns null if enumeration fails or anything throws, because the inner
            /// wrapping exception is caught by the outer catch.
            /// </summary>
            static public List<SecuDevice> getDeviceList()
            {
                try
                {
                    int numDevice = 0;
                    SGFingerPrintManager fpm = new SGFingerPrintManager();
                    List<SecuDevice> result = new List<SecuDevice>();

                    try
                    {
                        if (fpm.EnumerateDevice() != (Int32)SGFPMError.ERROR_NONE)
                        {
                            return null;
                        }

                        numDevice = fpm.NumberOfDevice;
                        for (Int32 i = 0; i < numDevice; ++i)
                        {
                            SecuDevice device = new SecuDevice();
                            SGFPMDeviceList deviceInfo = new SGFPMDeviceList();

                            // Only the name and ID are copied from the enumeration; all other
                            // values wait for InitDevice on each device.
                            fpm.GetEnumDeviceInfo(i, deviceInfo);

                            device.setDeviceName = deviceInfo.DevName;
                            device.setDeviceID = deviceInfo.DevID;


                            result.Add(device);
                        }
                        return result;
                    }
                    catch (Exception ex) { throw new Exception("List secugend devices had an unxepected error", ex); }

                }
                catch (Exception) { return null; }
            }

            /// <summary>
            /// Clamps the SDK's quality score into 0 to 100 (120 gives 100, -5 gives 0), so -1
            /// always marks an exception rather than a score.
            /// </summary>
            static public int GetImageScore(byte[] image, int img_height, int img_width)
            {
                try
                {
                    SGFingerPrintManager fpm = new SGFingerPrintManager();

                    int image_score = 0;
                    fpm.GetImageQuality(img_width, img_height, image, ref image_score);

                    return (image_score > 100) ? 100 : ((image_score < 0) ? 0 : image_score);
                }
                catch (Exception)
                {
                    return -1;
                }
            }
            static public int GetImageScore(byte[] image)
            {
                try
                {
                    // Assumes a 260-wide, 300-high image; the three-argument overload takes height
                    // before width.
                    return GetImageScore(image, 300, 260);
                }
                catch (Exception)
                {
                    return -1;
                }
            }

            #region Override-Methods to convert window into messageOnlywindow
            protected override void OnHandleCreated(EventArgs e)
            {
                try
                {
                    base.OnHandleCreated(e);
                    ChangeToMessageOnlyWindow();
                }

                catch (Exception) { }
            }
            /// <summary>
            /// Reparenting to HWND_MESSAGE (-3) makes the form a Win32 message-only window: it
            /// never shows, yet it still receives the SDK's posted messages.
            /// </summary>
            void ChangeToMessageOnlyWindow()
            {
                try
                {
                    IntPtr HWND_MESSAGE = new IntPtr(-3);
                    SetParent(this.Handle, HWND_MESSAGE);
                }
                catch (Exception) { }
            }


            protected override void WndProc(ref Message message)
            {
                try
                {
                    if (message.Msg == (Int32)SGFPMMessages.DEV_AUTOONEVENT)
                    {
                        // The lock is tried only for finger-on events. If it cannot be taken
                        // within 1000 ms, that touch is skipped and no print is raised.
                        if ((message.WParam.ToInt32() == (Int32)SGFPMAutoOnEvent.FINGER_ON) &&
                            (Monitor.TryEnter(_Lock, 1000)))
                        {
                            try
                            {
                                try
                                {
                                    CaptureImage();
                                }
                                catch (Exception) { ; }
                            }
                            finally
                            {
                                Monitor.Exit(_Lock);
                            }
                        }
                    }
                    // Every message, handled or not, still goes to the base Form procedure.
                    base.WndProc(ref message);
                }
                catch (Exception) { ; }
            }
            #endregion
        }
        
        /// <summary>
        /// Maps SDK result codes to fixed English text; a code missing from the table gives "Error
        /// Code not found".
        /// </summary>
        public static string getSecuErrorString(int iErrorCode)
        {
            switch (iErrorCode)
            {
                case 0: { return "Success"; }
                case 1: { return "Can not create object"; }
                case 2: { return "Function Failed"; }
                case 3: { return "Invalid Parameter"; }
                case 4: { return "Not used function"; }
                case 5: { return "Can not create object"; }
                case 6: { return "Can not load device driver"; }
                case 7: { return "Can not load sgfpamx.dll"; }

                case 51: { return "Can not load driver kernel file"; }
                case 52: { return "Failed to initialize the device"; }
                case 53: { return "Data transmission is not good"; }
                case 54: { return "Sensor Timeout."; }
                case 55: { return "Device not found"; }
                case 56: { return "Can not load library or driver file"; }
                case 57: { return "Wrong Image format or size"; }
                case 58: { return "Lack of USB Bandwith"; }
                case 59: { return "Device is already opened"; }
                case 60: { return "Failed to get device serial number"; }
                case 61: { return "Unsupported device"; }
                case 101: { return "The number of minutiae is too small"; }
                case 102: { return "Template is invalid"; }
                case 103: { return "1st template is invalid"; }
                case 104: { return "2nd template is invalid"; }
                case 105: { return "Minutiae extraction failed"; }
                case 106: { return "Matching failed"; }
                default:
                    {
                        return "Error Code not found";
                    }

            }

        }

        public class FingerPrint
        {
            public int ImageHeight { get; set; }
            public int ImageWidth { get; set; }

            public byte[] RawImage { get; set; }
            public byte[] Minutiae { get; set; }

            public int ImageScore { get; set; }
            public int MinutiaeScore { get; set; }

            public FingerPrint(int width, int height)
            {
                ImageWidth = width;
                ImageHeight = height;

                // RawImage holds width times height bytes, matching the size GetImage fills;
                // Minutiae is a fixed 400-byte buffer that CreateTemplate writes into.
                RawImage = new byte[width * height];
                Minutiae = new byte[400];
            }
        }

        /// <summary>
        /// Concatenates the two arrays: with 400 bytes each, the result is 800 bytes with the
        /// second array starting at offset 400. A null argument ends up as the wrapping exception.
        /// </summary>
        public static byte[] BuildPrintTemplate(byte[] minutiae1, byte[] minutiae2)
        {
            try
            {
                byte[] bytes = new byte[minutiae1.Length + minutiae2.Length];
                Array.Copy(minutiae1, 0, bytes, 0, minutiae1.Length);
                Array.Copy(minutiae2, 0, bytes, minutiae1.Length, minutiae2.Length);
                return bytes;
            }
            catch (Exception ex)
            {
                throw new Exception("BuildPrintTemplate function failed", ex);
            }
        }

    }
}
