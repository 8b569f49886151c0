/*
 * Wraps WPF's MessageBox in enums whose values equal MessageBoxButton and MessageBoxImage members,
 * so they cast straight across.
 */
using System.Windows;

namespace WpfUtils
{
    internal enum WpfMessageBoxButtons
    {
        OK = MessageBoxButton.OK
    }

    internal enum WpfMessageBoxImage
    {
        Error = MessageBoxImage.Error
    }

    /// <summary>
    /// Shows a WPF MessageBox over its owner window.
    /// </summary>
    internal static class WpfMessageBox
    {
        internal static MessageBoxResult Show(Window owner, string caption, string text, WpfMessageBoxButtons buttons, WpfMessageBoxImage image)
        {
            // Show takes the caption before the text, while MessageBox.Show takes the text first,
            // so the two swap here.
            return MessageBox.Show(owner, text, caption, (MessageBoxButton)buttons, (MessageBoxImage)image);
        }
    }
}
