/*
 * Sequential layout keeps these fields in declared order for native interop, so reordering them
 * changes what native code reads.
 */
using System.Runtime.InteropServices;

namespace Quavilor.Phone.Native
{
    [StructLayout(LayoutKind.Sequential)]
    public struct RILOPERATORNAMES
    {
        public uint cbSize;
        public uint dwParams;
        public string szLongName;
        public string szShortName;
        public string szNumName;
        public string szCountryCode;
    }
}
