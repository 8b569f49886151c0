using System;
using Microsoft.Win32;
using System.Windows;

namespace WindowStateStorage {
    /// <summary>
    /// Keeps one user's window layout under a subkey of HKEY_CURRENT_USER, so each Windows user
    /// gets a separate layout.
    /// </summary>
    internal static class WindowStateRegistry {

        /// <summary>
        /// Returns true only when the subkey exists and every value converts. It returns false if
        /// the subkey is missing, and then the settings are left untouched.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool TryLoadWindowState(object e, object o) {
            bool z = default(bool); RegistryKey aa = default(RegistryKey);
            z = false;
            aa = null; try {
                try {
                    // OpenSubKey returns null for a missing subkey, which skips all reads without
                    // raising an error.
                    aa = (RegistryKey)OpenRegistryKey(Registry.CurrentUser, o); if (aa != null) {
                        // Each name index here must match the one used for the same field in
                        // SaveWindowState. A missing value falls back to its default: 600 wide,
                        // 400 high, at 0,0, splitter at 100, Normal state. If a conversion throws
                        // partway, the fields already set keep their new values and the result
                        // stays false.
                        SetPlacementWidth(GetWindowPlacement(e), ToFloat(ReadValue(aa, Resources2.StringTable.Hm6EIAljY9(2270), 600))); SetPlacementHeight(GetWindowPlacement(e), ToFloat(ReadValue(aa, Resources2.StringTable.Hm6EIAljY9(2276), 400))); SetPlacementLeft(GetWindowPlacement(e), ToFloat(ReadValue(aa, Resources2.StringTable.Hm6EIAljY9(2282), 0))); SetPlacementTop(GetWindowPlacement(e), ToFloat(ReadValue(aa, Resources2.StringTable.Hm6EIAljY9(2288), 0))); SetSplitterPos(e, ToFloat(ReadValue(aa, Resources2.StringTable.Hm6EIAljY9(2294), 100))); SetWindowState(GetWindowPlacement(e), (WindowState)ToInt(ReadValue(aa, Resources2.StringTable.Hm6EIAljY9(2320), WindowState.Normal))); z = true; } } catch (Exception ab) {
                    // Read errors are reported to the user and not rethrown, so start-up goes on
                    // with whatever was loaded.
                    ShowMessage(BibleReader.Windows.MainFrm.Instance, GetExceptionMessage(ab), null, MessageBoxButton.OK, MessageBoxImage.Error); } } finally { if (aa != null) {
                    // The key is closed on every path, including after a caught error.
                    CloseRegistryKey(aa); } } return z; }

        /// <summary>
        /// Creates the subkey if needed and overwrites all six values. Errors are shown to the user
        /// and not rethrown.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SaveWindowState(object e, object o) {
            RegistryKey z = default(RegistryKey);
            z = null; try {
                try {
                    // SetValue stores the int state as a DWORD and each float as a string made by
                    // ToString. A write that throws leaves the earlier values already written.
                    z = (RegistryKey)CreateRegistryKey(Registry.CurrentUser, o); WriteValue(z, Resources2.StringTable.Hm6EIAljY9(2320), (int)GetWindowState(GetWindowPlacement(e))); WriteValue(z, Resources2.StringTable.Hm6EIAljY9(2294), GetSplitterPos(e)); WriteValue(z, Resources2.StringTable.Hm6EIAljY9(2270), GetPlacementWidth(GetWindowPlacement(e))); WriteValue(z, Resources2.StringTable.Hm6EIAljY9(2276), GetPlacementHeight(GetWindowPlacement(e))); WriteValue(z, Resources2.StringTable.Hm6EIAljY9(2282), GetPlacementLeft(GetWindowPlacement(e))); WriteValue(z, Resources2.StringTable.Hm6EIAljY9(2288), GetPlacementTop(GetWindowPlacement(e))); } catch (Exception aa) { ShowMessage(BibleReader.Windows.MainFrm.Instance, GetExceptionMessage(aa), null, MessageBoxButton.OK, MessageBoxImage.Error); } } finally { if (z != null) { CloseRegistryKey(z); } } }

        /// <summary>
        /// The key is opened read-only.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object OpenRegistryKey(object e, object o) {
            return ((RegistryKey)e).OpenSubKey((string)o);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetWindowPlacement(object e) {
            return ((BibleReader.Classes.WindowSettings)e).WindowPlacement;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object ReadValue(object e, object o, object z) {
            return ((RegistryKey)e).GetValue((string)o, z);
        }

        /// <summary>
        /// A float saved as a string is parsed with the current culture, so text saved under one
        /// decimal separator may not read back under another.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static float ToFloat(object e) {
            return System.Convert.ToSingle(e);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetPlacementWidth(object e, float value) {
            ((BibleReader.Classes.WindowPlacement)e).Width = value;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetPlacementHeight(object e, float value) {
            ((BibleReader.Classes.WindowPlacement)e).Height = value;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetPlacementLeft(object e, float value) {
            ((BibleReader.Classes.WindowPlacement)e).Left = value;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetPlacementTop(object e, float value) {
            ((BibleReader.Classes.WindowPlacement)e).Top = value;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetSplitterPos(object e, float value) {
            ((BibleReader.Classes.WindowSettings)e).SplitterPos = value;
        }

        /// <summary>
        /// Converts the stored DWORD, or the boxed WindowState default when the value is absent.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int ToInt(object e) {
            return System.Convert.ToInt32(e);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetWindowState(object e, WindowState value) {
            ((BibleReader.Classes.WindowPlacement)e).WindowState = value;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetExceptionMessage(object e) {
            return ((Exception)e).Message;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static MessageBoxResult ShowMessage(object e, object o, object z, MessageBoxButton aa, MessageBoxImage ab) {
            return System.Windows.MessageBox.Show((Window)e, (string)o, (string)z, aa, ab);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void CloseRegistryKey(object e) {
            ((RegistryKey)e).Close();
        }

        /// <summary>
        /// Opens the subkey for writing, creating it first if it does not exist.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object CreateRegistryKey(object e, object o) {
            return ((RegistryKey)e).CreateSubKey((string)o);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static WindowState GetWindowState(object e) {
            return ((BibleReader.Classes.WindowPlacement)e).WindowState;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void WriteValue(object e, object o, object z) {
            ((RegistryKey)e).SetValue((string)o, z);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static float GetSplitterPos(object e) {
            return ((BibleReader.Classes.WindowSettings)e).SplitterPos;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static float GetPlacementWidth(object e) {
            return ((BibleReader.Classes.WindowPlacement)e).Width;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static float GetPlacementHeight(object e) {
            return ((BibleReader.Classes.WindowPlacement)e).Height;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static float GetPlacementLeft(object e) {
            return ((BibleReader.Classes.WindowPlacement)e).Left;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static float GetPlacementTop(object e) {
            return ((BibleReader.Classes.WindowPlacement)e).Top;
        }
    }
}
