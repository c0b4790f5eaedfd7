/*
 * A running clock label: startCount resets the count to zero and starts a one-second
 * DispatcherTimer whose ticks format the count as hours, minutes and seconds; stopCount halts it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Xml.Serialization;

namespace com.dormetro.annotator
{
    /// <summary>
    /// UC_RecordTimer.xaml 的互動邏輯
    /// </summary>
    public partial class UC_RecordTimer : UserControl
    {
        public UC_RecordTimer()
        {
            InitializeComponent();

            
        }
        /// <summary>
        /// Seconds counted since startCount; each tick formats it and then increments it.
        /// </summary>
        private long count;
        private System.Windows.Threading.DispatcherTimer dispatcherTimer;
        public void startCount()
        {
            count = 0;
            this.timeLabel.Content = "00:00:00";
            // A new timer is created on every call.
            dispatcherTimer = new System.Windows.Threading.DispatcherTimer();
            dispatcherTimer.Tick += new EventHandler((object sender, EventArgs e) => { dispatcherTimer_Tick(sender, e, count); });
            dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 1, 0);
            dispatcherTimer.Start();
        }
        /// <summary>
        /// elapsedSeconds is the field's value read when the tick fires. Example: 3725 gives hours
        /// 1, minutes 62−60=2, seconds 5, shown as "01:02:05".
        /// </summary>
        private void dispatcherTimer_Tick(object sender, EventArgs e, object elapsedSeconds)
        {

            long count = (long)elapsedSeconds;

            timeLabel.Content = String.Format("{0:00}:{1:00}:{2:00}",
                                               (count / 60) / 60, 
                                                (count/60)- (60*((count / 60) / 60)), 
                                              
                                                (count % 60)); //大於60時的分計算(時的餘數)
            this.count++;
        }
        public void stopCount()
        {

            // Does nothing if startCount was never called.
            if (dispatcherTimer != null)
                dispatcherTimer.Stop();
        }

       
    }
}
