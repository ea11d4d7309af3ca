/*
 * Shows the About window, owned by the main window so it stays above it.
 */
using System.Windows;


namespace USBSecure_V1._0
{
    public partial class AboutDlgBox : Window
    {
        public AboutDlgBox()
        {
            InitializeComponent();
            this.Owner = Application.Current.MainWindow;
        }
    }
}
