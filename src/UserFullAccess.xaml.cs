/*
 * Shows a window owned by the main application window. Its only handler closes it.
 */
using System.Windows;


namespace USBSecure_V1._0
{
    public partial class UserFullAccess : Window
    {
        public MainWindow mainWindowRefUFA;

        public UserFullAccess()
        {
            InitializeComponent();
            this.Owner = Application.Current.MainWindow;
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
