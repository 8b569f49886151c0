/*
 * Splash window that stores itself as the static Instance and closes when it loses activation.
 */
using System.Windows;

namespace BibleReader.Windows
{
    public partial class SplashWindow : Window
    {
		internal static SplashWindow Instance;
        public SplashWindow()
        {
            InitializeComponent();
            Instance = this;
            this.Deactivated += (s, e) => Close();
        }
    }
}
