// Stand-in for SecuGen.FDxSDKPro.Windows.SGFingerPrintManager (SecuGen FDx SDK Pro for Windows):
// one USB sensor (260 x 300, 500 dpi) that is plugged in while the folder named by
// SECUGEN_SENSOR_DIR exists; each image file put in that folder is a finger placed on it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace SecuGen.FDxSDKPro.Windows
{
    public class SGFingerPrintManager
    {
        const int SensorId = 0, Dpi = 500, PollMs = 200;

        static readonly MethodInfo WndProcMethod = typeof(Control).GetMethod("WndProc",
            BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(Message).MakeByRefType() }, null);

        // One sensor: a finger placed on it is taken once, whichever manager takes it.
        static readonly object _lock = new object();
        static readonly HashSet<string> _taken = new HashSet<string>(StringComparer.Ordinal);
        static readonly Dictionary<string, byte[]> _announced = new Dictionary<string, byte[]>(StringComparer.Ordinal);
        int _devices;
        bool _open;
        System.Threading.Timer _timer;
        Control _window;
        IntPtr _hwnd;
        int _polling;

        static string SensorDir
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("SECUGEN_SENSOR_DIR");
                return string.IsNullOrEmpty(dir) ? null : Path.GetFullPath(dir);
            }
        }

        static bool Plugged
        {
            get { return SensorDir != null && Directory.Exists(SensorDir); }
        }

        public int NumberOfDevice
        {
            get { return _devices; }
        }

        public int Init(SGFPMDeviceName devName)
        {
            return (int)SGFPMError.ERROR_NONE;
        }

        public int EnumerateDevice()
        {
            _devices = Plugged ? 1 : 0;
            return (int)SGFPMError.ERROR_NONE;
        }

        public int GetEnumDeviceInfo(int index, SGFPMDeviceList info)
        {
            if (info == null || index < 0 || index >= _devices)
            {
                return (int)SGFPMError.ERROR_INVALID_PARAM;
            }
            info.DevName = SGFPMDeviceName.DEV_USB_SENSOR;
            info.DevID = SensorId;
            return (int)SGFPMError.ERROR_NONE;
        }

        public int OpenDevice(int deviceId)
        {
            if (!Plugged || (deviceId != SensorId && deviceId != (int)SGFPMPortAddr.USB_AUTO_DETECT))
            {
                return (int)SGFPMError.ERROR_DEVICE_NOT_FOUND;
            }
            lock (_lock)
            {
                _open = true;
            }
            return (int)SGFPMError.ERROR_NONE;
        }

        public int CloseDevice()
        {
            EnableAutoOnEvent(false, 0);
            lock (_lock)
            {
                _open = false;
            }
            return (int)SGFPMError.ERROR_NONE;
        }

        public int GetDeviceInfo(SGFPMDeviceInfoParam info)
        {
            int state = DeviceState();
            if (state != 0 || info == null)
            {
                return state != 0 ? state : (int)SGFPMError.ERROR_INVALID_PARAM;
            }
            info.Brightness = 50;
            info.Contrast = 50;
            info.Gain = 1;
            info.ComPort = 0;
            info.ComSpeed = 0;
            info.DeviceID = SensorId;
            info.FWVersion = 0x0100;
            info.ImageDPI = Dpi;
            info.ImageWidth = FingerTemplate.Width;
            info.ImageHeight = FingerTemplate.Height;
            // The serial number is derived from the sensor folder, so each folder is its own device.
            uint hash = 2166136261;
            foreach (char c in SensorDir)
            {
                hash = (hash ^ c) * 16777619;
            }
            info.DeviceSN = Encoding.ASCII.GetBytes("SG" + hash.ToString("X8"));
            return (int)SGFPMError.ERROR_NONE;
        }

        /// <summary>
        /// Starts (or stops) watching the sensor folder; each new image there is announced to the
        /// window as DEV_AUTOONEVENT / FINGER_ON, on the window's own thread.
        /// </summary>
        public int EnableAutoOnEvent(bool enable, int hwnd)
        {
            lock (_lock)
            {
                if (_timer != null)
                {
                    _timer.Dispose();
                    _timer = null;
                }
                _window = null;
                if (!enable)
                {
                    return (int)SGFPMError.ERROR_NONE;
                }
                if (!_open)
                {
                    return (int)SGFPMError.ERROR_FUNCTION_FAILED;
                }
                _hwnd = new IntPtr(hwnd);
                _window = Control.FromHandle(_hwnd);
                if (_window == null)
                {
                    return (int)SGFPMError.ERROR_INVALID_PARAM;
                }
                _timer = new System.Threading.Timer(Poll, null, 0, PollMs);
                return (int)SGFPMError.ERROR_NONE;
            }
        }

        void Poll(object state)
        {
            if (Interlocked.Exchange(ref _polling, 1) == 1)
            {
                return;
            }
            try
            {
                Control window;
                List<string> fresh = new List<string>();
                lock (_lock)
                {
                    window = _window;
                    if (window == null || !Plugged)
                    {
                        return;
                    }
                    foreach (string file in ImageFiles())
                    {
                        if (_taken.Contains(file) || _announced.ContainsKey(file))
                        {
                            continue;
                        }
                        // A file still being written does not decode yet; it is tried again next tick.
                        byte[] pixels = SensorImage.Load(file);
                        if (pixels != null)
                        {
                            _announced[file] = pixels;
                            fresh.Add(file);
                        }
                    }
                }
                foreach (string file in fresh)
                {
                    window.BeginInvoke((MethodInvoker)delegate { Announce(window); });
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                Interlocked.Exchange(ref _polling, 0);
            }
        }

        /// <summary>Runs the window's message handling as if the message had been posted to it.</summary>
        void Announce(Control window)
        {
            if (_window != window || window.IsDisposed)
            {
                return;
            }
            object[] args = { Message.Create(_hwnd, (int)SGFPMMessages.DEV_AUTOONEVENT, new IntPtr((int)SGFPMAutoOnEvent.FINGER_ON), IntPtr.Zero) };
            WndProcMethod.Invoke(window, args);
        }

        List<string> ImageFiles()
        {
            List<string> files = new List<string>();
            foreach (string file in Directory.GetFiles(SensorDir))
            {
                if (SensorImage.IsImageFile(file))
                {
                    files.Add(file);
                }
            }
            files.Sort(StringComparer.Ordinal);
            return files;
        }

        int DeviceState()
        {
            if (!Plugged)
            {
                return (int)SGFPMError.ERROR_DEVICE_NOT_FOUND;
            }
            return _open ? (int)SGFPMError.ERROR_NONE : (int)SGFPMError.ERROR_FUNCTION_FAILED;
        }

        /// <summary>Takes the oldest finger image not yet taken; with none waiting the sensor times out.</summary>
        public int GetImage(byte[] buffer)
        {
            lock (_lock)
            {
                int state = DeviceState();
                if (state != 0)
                {
                    return state;
                }
                if (buffer == null)
                {
                    return (int)SGFPMError.ERROR_INVALID_PARAM;
                }
                if (buffer.Length < FingerTemplate.Width * FingerTemplate.Height)
                {
                    return (int)SGFPMError.ERROR_WRONG_IMAGE;
                }
                foreach (string file in ImageFiles())
                {
                    if (_taken.Contains(file))
                    {
                        continue;
                    }
                    byte[] pixels;
                    if (!_announced.TryGetValue(file, out pixels))
                    {
                        pixels = SensorImage.Load(file);
                    }
                    if (pixels == null)
                    {
                        continue;
                    }
                    _announced.Remove(file);
                    _taken.Add(file);
                    Buffer.BlockCopy(pixels, 0, buffer, 0, pixels.Length);
                    return (int)SGFPMError.ERROR_NONE;
                }
                return (int)SGFPMError.ERROR_TIME_OUT;
            }
        }

        public int GetImageQuality(int width, int height, byte[] image, ref int quality)
        {
            if (image == null || width <= 0 || height <= 0)
            {
                return (int)SGFPMError.ERROR_INVALID_PARAM;
            }
            if (image.Length < width * height)
            {
                return (int)SGFPMError.ERROR_WRONG_IMAGE;
            }
            quality = FingerTemplate.Quality(image, width, height);
            return (int)SGFPMError.ERROR_NONE;
        }

        /// <summary>Writes the 400-byte template of a sensor image; too few minutiae give code 101.</summary>
        public int CreateTemplate(SGFPMFingerInfo fingerInfo, byte[] image, byte[] template)
        {
            if (image == null || template == null || template.Length < FingerTemplate.Size)
            {
                return (int)SGFPMError.ERROR_INVALID_PARAM;
            }
            if (image.Length < FingerTemplate.Width * FingerTemplate.Height)
            {
                return (int)SGFPMError.ERROR_WRONG_IMAGE;
            }
            int count = FingerTemplate.Create(image, template);
            return count < 5 ? (int)SGFPMError.ERROR_FEAT_NUMBER : (int)SGFPMError.ERROR_NONE;
        }

        public int GetMatchingScore(byte[] template1, byte[] template2, ref int score)
        {
            int check = CheckTemplates(template1, template2);
            score = check == 0 ? FingerTemplate.Score(template1, template2) : 0;
            return check;
        }

        public int MatchTemplate(byte[] template1, byte[] template2, SGFPMSecurityLevel level, ref bool matched)
        {
            int check = CheckTemplates(template1, template2);
            matched = check == 0 && FingerTemplate.Score(template1, template2) >= FingerTemplate.Threshold((int)level);
            return check;
        }

        static int CheckTemplates(byte[] template1, byte[] template2)
        {
            if (!FingerTemplate.IsTemplate(template1))
            {
                return (int)SGFPMError.ERROR_INVALID_TEMPLATE1;
            }
            return FingerTemplate.IsTemplate(template2) ? 0 : (int)SGFPMError.ERROR_INVALID_TEMPLATE2;
        }

        /// <summary>Shows the opened device's settings in a small modal dialog.</summary>
        public int Configure(int hwnd)
        {
            SGFPMDeviceInfoParam info = new SGFPMDeviceInfoParam();
            int result = GetDeviceInfo(info);
            if (result != 0)
            {
                return result;
            }
            using (Form dialog = new Form())
            {
                dialog.Text = "Device settings";
                dialog.FormBorderStyle = FormBorderStyle.FixedDialog;
                dialog.StartPosition = FormStartPosition.CenterScreen;
                dialog.MinimizeBox = false;
                dialog.MaximizeBox = false;
                dialog.ShowInTaskbar = false;
                string[] lines =
                {
                    "Device ID: " + info.DeviceID, "Serial number: " + Encoding.ASCII.GetString(info.DeviceSN),
                    "Image: " + info.ImageWidth + " x " + info.ImageHeight + " at " + info.ImageDPI + " dpi",
                    "Brightness: " + info.Brightness, "Contrast: " + info.Contrast, "Gain: " + info.Gain,
                    "Firmware: " + info.FWVersion.ToString("X4"), "Sensor folder: " + SensorDir,
                };
                int y = 12;
                foreach (string line in lines)
                {
                    dialog.Controls.Add(new Label { Text = line, Left = 12, Top = y, AutoSize = true });
                    y += 22;
                }
                Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Left = 12, Top = y + 6, Width = 80 };
                dialog.Controls.Add(ok);
                dialog.AcceptButton = ok;
                dialog.ClientSize = new System.Drawing.Size(360, y + 42);
                Control owner = Control.FromHandle(new IntPtr(hwnd));
                if (owner != null && owner.Visible)
                {
                    dialog.ShowDialog(owner);
                }
                else
                {
                    dialog.ShowDialog();
                }
            }
            return (int)SGFPMError.ERROR_NONE;
        }
    }
}
