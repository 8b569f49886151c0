/*
 * Saves and restores a window's size, position, window state and a splitter position under a
 * subkey of HKEY_CURRENT_USER. TryLoadWindowState reads six values from the subkey, using a
 * default for any value that is missing, and writes them into a WindowSettings object and its
 * WindowPlacement. SaveWindowState reads the same six fields back out and writes them to the
 * subkey. Both methods look up value names by the same string table indices, so each saved value
 * is read back into the field it came from. Every registry access, cast and property access goes
 * through a small helper that takes object arguments and casts them inside.
 */
using System;
using Microsoft.Win32;
using System.Windows;

namespace WindowStateStorage {
    /// <summary>
    /// Holds no fields; every member is static, so calls share no state except the registry itself.
    /// </summary>
    internal static class WindowStateRegistry {

        /// <summary>
        /// Returns true only when the subkey exists and all six values are read and applied. A
        /// missing subkey returns false and leaves settings unchanged. If a read or conversion
        /// throws partway through, the values already applied stay in settings, the error is shown,
        /// and false is returned.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool TryLoadWindowState(object settings, object keyName) {
            // loaded becomes true only at the end of the if block, after the last value is set.
            bool loaded = false; RegistryKey key = null;
            try {
                try {
                    // A null key means no state has been saved yet, so every step is skipped.
                    key = (RegistryKey)OpenRegistryKey(Registry.CurrentUser, keyName); if (key != null) {
                        // Missing values fall back to 600 by 400 at (0,0), a splitter position of
                        // 100 and Normal. The defaults are boxed ints, which ToFloat converts, for
                        // example 600 to 600f. Floats that were saved come back from the registry
                        // as strings, which Convert.ToSingle parses. The state was stored as an
                        // int, so ToInt followed by the enum cast restores it.
                        SetPlacementWidth(GetWindowPlacement(settings), ToFloat(ReadValue(key, Resources2.StringTable.Hm6EIAljY9(2270), 600))); SetPlacementHeight(GetWindowPlacement(settings), ToFloat(ReadValue(key, Resources2.StringTable.Hm6EIAljY9(2276), 400))); SetPlacementLeft(GetWindowPlacement(settings), ToFloat(ReadValue(key, Resources2.StringTable.Hm6EIAljY9(2282), 0))); SetPlacementTop(GetWindowPlacement(settings), ToFloat(ReadValue(key, Resources2.StringTable.Hm6EIAljY9(2288), 0))); SetSplitterPos(settings, ToFloat(ReadValue(key, Resources2.StringTable.Hm6EIAljY9(2294), 100))); SetWindowState(GetWindowPlacement(settings), (WindowState)ToInt(ReadValue(key, Resources2.StringTable.Hm6EIAljY9(2320), WindowState.Normal))); loaded = true; } } catch (Exception ex) {
                    // Shows the exception text in a message box owned by MainFrm.Instance and does
                    // not rethrow, so the caller sees only the false result.
                    ShowMessage(BibleReader.Windows.MainFrm.Instance, GetExceptionMessage(ex), null, MessageBoxButton.OK, MessageBoxImage.Error); } } finally { if (key != null) {
                    // Runs on every path, including after a caught error, so the key handle is
                    // always released.
                    CloseRegistryKey(key); } } return loaded; }

        /// <summary>
        /// Writes the window state first and then the splitter, width, height, left and top. If one
        /// write throws, the values written before it stay in the registry and the error is shown.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SaveWindowState(object settings, object keyName) {
            RegistryKey key = null;
            try {
                try {
                    // Each string table index here matches the one read in TryLoadWindowState. For
                    // example, index 2270 is written from the placement width and read back into
                    // it.
                    key = (RegistryKey)CreateRegistryKey(Registry.CurrentUser, keyName); WriteValue(key, Resources2.StringTable.Hm6EIAljY9(2320), (int)GetWindowState(GetWindowPlacement(settings))); WriteValue(key, Resources2.StringTable.Hm6EIAljY9(2294), GetSplitterPos(settings)); WriteValue(key, Resources2.StringTable.Hm6EIAljY9(2270), GetPlacementWidth(GetWindowPlacement(settings))); WriteValue(key, Resources2.StringTable.Hm6EIAljY9(2276), GetPlacementHeight(GetWindowPlacement(settings))); WriteValue(key, Resources2.StringTable.Hm6EIAljY9(2282), GetPlacementLeft(GetWindowPlacement(settings))); WriteValue(key, Resources2.StringTable.Hm6EIAljY9(2288), GetPlacementTop(GetWindowPlacement(settings))); } catch (Exception ex) { ShowMessage(BibleReader.Windows.MainFrm.Instance, GetExceptionMessage(ex), null, MessageBoxButton.OK, MessageBoxImage.Error); } } finally { if (key != null) { CloseRegistryKey(key); } } }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object OpenRegistryKey(object parent, object name) {
            // The one-argument OpenSubKey opens the key read-only and returns null when it does
            // not exist.
            return ((RegistryKey)parent).OpenSubKey((string)name);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetWindowPlacement(object settings) {
            // Called again for each value in both load and save; the result is not cached.
            return ((BibleReader.Classes.WindowSettings)settings).WindowPlacement;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object ReadValue(object key, object name, object defaultValue) {
            // GetValue returns defaultValue when no value with that name exists under the key.
            return ((RegistryKey)key).GetValue((string)name, defaultValue);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static float ToFloat(object value) {
            // Accepts boxed numbers and numeric strings, and parses strings with the current
            // culture. A non-numeric string throws, which the callers catch.
            return System.Convert.ToSingle(value);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetPlacementWidth(object placement, float value) {
            ((BibleReader.Classes.WindowPlacement)placement).Width = value;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetPlacementHeight(object placement, float value) {
            ((BibleReader.Classes.WindowPlacement)placement).Height = value;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetPlacementLeft(object placement, float value) {
            ((BibleReader.Classes.WindowPlacement)placement).Left = value;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetPlacementTop(object placement, float value) {
            ((BibleReader.Classes.WindowPlacement)placement).Top = value;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetSplitterPos(object settings, float value) {
            ((BibleReader.Classes.WindowSettings)settings).SplitterPos = value;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int ToInt(object value) {
            // Also converts boxed enums, because enums implement IConvertible; WindowState.Normal
            // gives 0.
            return System.Convert.ToInt32(value);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetWindowState(object placement, WindowState value) {
            ((BibleReader.Classes.WindowPlacement)placement).WindowState = value;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetExceptionMessage(object exception) {
            return ((Exception)exception).Message;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static MessageBoxResult ShowMessage(object owner, object text, object caption, MessageBoxButton button, MessageBoxImage icon) {
            // owner must be a Window or the cast throws. The caption passed by this class is null.
            return System.Windows.MessageBox.Show((Window)owner, (string)text, (string)caption, button, icon);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void CloseRegistryKey(object key) {
            ((RegistryKey)key).Close();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object CreateRegistryKey(object parent, object name) {
            // CreateSubKey opens the key for writing and creates it first if it does not exist.
            return ((RegistryKey)parent).CreateSubKey((string)name);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static WindowState GetWindowState(object placement) {
            return ((BibleReader.Classes.WindowPlacement)placement).WindowState;
        }

        /// <summary>
        /// SetValue with an object stores an int as a DWORD and stores other types such as float as
        /// their ToString text, which is why ToFloat parses strings on load.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void WriteValue(object key, object name, object value) {
            ((RegistryKey)key).SetValue((string)name, value);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static float GetSplitterPos(object settings) {
            // Read at save time, so the value stored is whatever the settings hold at that moment.
            return ((BibleReader.Classes.WindowSettings)settings).SplitterPos;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static float GetPlacementWidth(object placement) {
            // Saved as a string because it is a float.
            return ((BibleReader.Classes.WindowPlacement)placement).Width;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static float GetPlacementHeight(object placement) {
            return ((BibleReader.Classes.WindowPlacement)placement).Height;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static float GetPlacementLeft(object placement) {
            return ((BibleReader.Classes.WindowPlacement)placement).Left;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static float GetPlacementTop(object placement) {
            return ((BibleReader.Classes.WindowPlacement)placement).Top;
        }
    }
}
