/*
 * Reads the mouse position through user32's GetCursorPos into a sequential-layout POINT, then
 * converts it to a WPF Point with the implicit operator, which lets GetCursorPosition return the
 * struct directly; the values are screen coordinates, not relative to any element.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace NorvaVan.Utilities
{
    public class CursorUtil
    {
        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GetCursorPos(out POINT lpPoint);

        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public Int32 X;
            public Int32 Y;

            public static implicit operator Point(POINT point)
            {
                return new Point(point.X, point.Y);
            }
        }

        public static Point GetCursorPosition()
        {
            POINT lpPoint;
            GetCursorPos(out lpPoint);

            return lpPoint;
        }
    }
}
