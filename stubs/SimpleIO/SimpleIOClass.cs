// Stand-in for the SimpleIO USB I/O pin library (a device): keeps each pin's state and writes
// every change on standard output, so that the station's lights can be seen.
using System;
using System.Collections.Generic;

namespace SimpleIO
{
    public static class SimpleIOClass
    {
        static readonly Dictionary<uint, bool> pins = new Dictionary<uint, bool>();

        static bool IsSet(uint pin)
        {
            lock (pins) { return pins.TryGetValue(pin, out bool on) && on; }
        }

        public static void SetPin(uint pin) { Change(pin, true); }

        public static void ClearPin(uint pin) { Change(pin, false); }

        static void Change(uint pin, bool on)
        {
            lock (pins)
            {
                if (IsSet(pin) == on) return;
                pins[pin] = on;
                Console.WriteLine("pin {0} {1}", pin, on ? "on" : "off");
            }
        }
    }
}
