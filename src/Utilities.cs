using System;
using Microsoft.VisualBasic.Devices;

namespace HurricaneView
{
    class Utilities
    {
        /// <summary>
        /// Physical memory of this machine, read when constructed.
        /// </summary>
        internal class MemoryStatus
        {
            public ulong TotalPhysical;
            public ulong AvailablePhysical;
            public int MemoryLoad; // Percent of memory in use

            public MemoryStatus()
            {
                ComputerInfo info = new ComputerInfo();
                TotalPhysical = info.TotalPhysicalMemory;
                AvailablePhysical = info.AvailablePhysicalMemory;
                MemoryLoad = (int)(100 - AvailablePhysical * 100 / TotalPhysical);
            }
        }

        /// <summary>
        /// An area string is "tag|url": the storm's tag, which prefixes its saved frames, and its
        /// floater folder. Without a '|' the string is returned whole.
        /// </summary>
        internal static string DecodeAreaTag(string area)
        {
            int separator = area.IndexOf('|');
            return separator == -1 ? area : area.Substring(0, separator);
        }

        internal static string DecodeAreaUrl(string area)
        {
            return area.Substring(area.IndexOf('|') + 1);
        }

        /// <summary>
        /// While ManageBuffer is on, turns Preload off when the memory load reaches
        /// ManagedMemoryLoadStop, and back on when it falls to ManagedMemoryLoadStart. Returns true
        /// when Preload was changed.
        /// </summary>
        internal static bool ChangeBufferManagement(bool preload)
        {
            if (!Globals.Settings.ManageBuffer)
                return false;

            int load = new MemoryStatus().MemoryLoad;
            if (preload && load >= Globals.Settings.ManagedMemoryLoadStop)
                Globals.Settings.Preload = false;
            else if (!preload && load <= Globals.Settings.ManagedMemoryLoadStart)
                Globals.Settings.Preload = true;
            else
                return false;

            return true;
        }
    }
}
