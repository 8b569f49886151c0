using System.Runtime.InteropServices;

namespace Utils
{
    internal static class Win32Api
    {
        internal enum MessageBeepFlags : uint
        {
            Information = 0x40    // MB_ICONINFORMATION
        }

        /// <summary>
        /// Plays the system sound for the given kind of message.
        /// </summary>
        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool MessageBeep(MessageBeepFlags type);
    }
}
