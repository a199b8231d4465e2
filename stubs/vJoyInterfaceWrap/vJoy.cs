// Stand-in for the vJoy driver (a Windows device driver) and its wrapper assembly vJoyInterfaceWrap,
// which these machines lack: the members the plug-in calls, on devices 1 to 16 kept in memory,
// shared by every instance of the process; each change is printed on standard output.
using System;
using System.Collections.Generic;
using System.Linq;

namespace vJoyInterfaceWrap
{
    public static class VJoyNativeMethods
    {
        public const int MIN_AXIS = 0;
        public const int MAX_AXIS = 0x8000;
    }

    public class vJoy : IDisposable
    {
        public class NoFreeDeviceException : Exception { }

        private const uint Devices = 16;

        // The instance that holds each device (null when free) and the values set on each device.
        private static readonly vJoy[] Holders = new vJoy[Devices + 1];
        private static readonly Dictionary<string, object>[] Values =
            Enumerable.Range(0, (int)Devices + 1).Select(_ => new Dictionary<string, object>()).ToArray();

        private static bool Exists(uint rID) => rID >= 1 && rID <= Devices;

        public bool AcquireVJD(uint rID)
        {
            if (!Exists(rID)) throw new NoFreeDeviceException();
            if (Holders[rID] != null && Holders[rID] != this) return false;
            Holders[rID] = this;
            Console.WriteLine($"vJoy device {rID}: acquired");
            return true;
        }

        public void RelinquishVJD(uint rID)
        {
            if (!Exists(rID) || Holders[rID] == null) return;
            Holders[rID] = null;
            Console.WriteLine($"vJoy device {rID}: relinquished");
        }

        public bool ResetVJD(uint rID)
        {
            if (!Exists(rID)) return false;
            Values[rID].Clear();
            Console.WriteLine($"vJoy device {rID}: reset");
            return true;
        }

        public bool SetBtn(bool value, uint rID, uint nBtn) => Set(rID, "button " + nBtn, value);

        public bool SetDiscPov(int value, uint rID, uint nPov) => Set(rID, "discrete POV " + nPov, value);

        public bool SetContPov(int value, uint rID, uint nPov) => Set(rID, "continuous POV " + nPov, value);

        public bool SetAxis(int value, uint rID, uint axis) => Set(rID, "axis " + axis, value);

        private bool Set(uint rID, string what, object value)
        {
            if (!Exists(rID) || Holders[rID] != this) return false;
            Values[rID][what] = value;
            Console.WriteLine($"vJoy device {rID}: {what} = {value}");
            return true;
        }

        public void Dispose()
        {
            for (uint rID = 1; rID <= Devices; rID++)
            {
                if (Holders[rID] == this) RelinquishVJD(rID);
            }
        }
    }
}
