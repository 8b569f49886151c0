/*
 * Dismisses the splash through MainFrm.Instance.HideSplash when a hyperlink with one tag is
 * followed, a button gets a mouse press or a key is released; a hyperlink with another tag opens
 * its URI externally instead.
 */
using BibleReader.Windows;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Navigation;
using System.Windows.Controls;
using System.Windows.Input;

namespace BibleReader.Views
{
    public partial class SplashView : UserControl
    {
		public SplashView()
		{
            this.InitializeComponent();
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Hyperlink hyperlink = sender as Hyperlink;
            string tag = (string)hyperlink.Tag;
            // A tag that matches neither resource string falls through with no action.
            if (tag == Resources2.StringTable.Hm6EIAljY9(4936))
                MainFrm.Instance.HideSplash();
            else if (tag == Resources2.StringTable.Hm6EIAljY9(4950))
            {
                Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
                // Marks the navigation as handled once the external launch has started.
                e.Handled = true;
            }
        }

        private void button_MouseDown(object sender, MouseButtonEventArgs e)
        {
            MainFrm.Instance.HideSplash();
        }

        private void button_KeyUp(object sender, KeyEventArgs e)
        {
            MainFrm.Instance.HideSplash();
        }
    }
}
