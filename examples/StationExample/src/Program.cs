using System;
using System.IO;
using meldaRen;
using static meldaRen.SecuCapture;

namespace StationExample
{
    /// <summary>
    /// Example of the station library: reads the card on the reader and shows the result on the
    /// lights; given a file holding a Base64 template as the program uploads it, it also checks
    /// the finger on the sensor against it.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            var station = new ralveRo2Enterprise();
            if (!station.Connect())
            {
                Console.WriteLine("No card reader found.");
            }
            else
            {
                Console.WriteLine("Card reader found.");
                string serial = station.ReadCardData();
                if (serial.Length > 0)
                {
                    Console.WriteLine("Card serial: {0}", serial);
                    station.setGreen();
                }
                else
                {
                    Console.WriteLine("No card on the reader.");
                    station.setRed();
                }
            }

            if (args.Length > 0)
            {
                byte[] template = Convert.FromBase64String(File.ReadAllText(args[0]).Trim());
                SecuDevice device = SecuDevice.AutoGetDevice();
                int result = device.InitDevice();
                if (result != 0)
                {
                    Console.WriteLine("Sensor: {0}", getSecuErrorString(result));
                }
                else
                {
                    Console.WriteLine("Sensor: {0}", device.DeviceDescription);
                    Console.WriteLine(device.MatchLiveTemplate(template) ? "The finger matches." : "The finger does not match.");
                    device.CloseDevice();
                }
            }

            station.setOff();
        }
    }
}
