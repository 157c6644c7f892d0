// Stand-in for the ETCH library's CH class, which can't be had here. It only keeps the version
// stamp that Settings hands it, so that XmlSerializer can write and read Settings.
using System;

namespace ETCH
{
    public class CH
    {
        public UInt64 Stamp;

        public CH()
        {
        }

        public CH(UInt64 stamp)
        {
            Stamp = stamp;
        }
    }
}
