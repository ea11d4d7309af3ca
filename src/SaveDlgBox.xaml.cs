/*
 * Shows a progress window that fills on a 250 ms timer and closes itself once it is done. The
 * speed argument picks the tick count and the step size. For fast, the window closes on the sixth
 * tick with the value at 120, after about 1.5 s. Any other speed text keeps the defaults of 10 and
 * 10, closing on tick 11 at 110.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;


namespace USBSecure_V1._0
{
    public partial class SaveDlgBox : Window
    {
        public int counter = 0;

        public string speed = "slow";
        public int max_counter = 10;
        public int multiplikator = 10;

        public SaveDlgBox(string speed_arg)
        {
            InitializeComponent();
            this.Owner = Application.Current.MainWindow;
            speed = speed_arg;
            if (speed == "slow")
            {
                max_counter = 15;
                multiplikator = 8;
            }
            if (speed == "fast")
            {
                max_counter = 5;
                multiplikator = 20;
            }
            if (speed == "veryslow")
            {
                max_counter = 25;
                multiplikator = 4;
            }
            DispatcherTimer dispatcherTimer = new DispatcherTimer();
            dispatcherTimer.Tick += dispatcherTimer_Tick;

            dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 250);
            dispatcherTimer.Start();
        }

        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            this.counter++;
            ProgressBarSave.Value = this.counter * multiplikator;
            // The test is counter > max_counter, so the window closes one tick after the counter
            // reaches max_counter.
            if (this.counter > max_counter)
            {
                ((DispatcherTimer)sender).Stop();
                this.Close();
            }
        }
    }
}
