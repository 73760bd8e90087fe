/*
 * Mirrors the Windows ICONINFO structure for interop, with fIcon marshalled as a four-byte BOOL.
 */
using System;
using System.Runtime.InteropServices;

namespace SeldaZa.Drawing
{
    public struct ICONINFO
    {
        [MarshalAs(UnmanagedType.Bool)]
        public bool fIcon;
        public uint xHotspot;
        public uint yHotspot;
        public IntPtr hbmMask;
        public IntPtr hbmColor;
    }
}
