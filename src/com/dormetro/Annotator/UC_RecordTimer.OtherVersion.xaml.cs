/*
 * Shows elapsed seconds as hh:mm:ss: startCount zeroes the counter and starts a one-second
 * dispatcher timer whose ticks display the count and then advance it; stopCount halts that timer.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace com.dormetro.Annotator
{
    /// <summary>
    /// Interaction logic for UC_RecordTimer.xaml
    /// </summary>
    public partial class UC_RecordTimer : UserControl
    {
        private long count;
        DispatcherTimer dispatcherTimer;
        public UC_RecordTimer()
        {
            InitializeComponent();
        }

        public void startCount()
        {
            count = 0;
            timeLabel.Content = "00:00:00";
            dispatcherTimer = new DispatcherTimer();
            // The lambda reads the count field at each tick, not when it is attached, so the
            // handler always sees the running value.
            dispatcherTimer.Tick += (sender, e) => dispatcherTimer_Tick(sender, e, count);
            dispatcherTimer.Interval = TimeSpan.FromSeconds(1);
            dispatcherTimer.Start();
        }

        private void dispatcherTimer_Tick(object sender, EventArgs e,object _count)
        {
            long c = (long)_count;
            // For 3725 seconds this gives 01:02:05.
            timeLabel.Content = string.Format("{0:00}:{1:00}:{2:00}", c / 3600, (c / 60) - (60 * (c / 3600)), c % 60);
            count++;    
        }

        public void stopCount()
        {
            // Skips stopping when startCount never ran.
            if (dispatcherTimer != null)
            {
                dispatcherTimer.Stop();
            }
        }
    }
}
