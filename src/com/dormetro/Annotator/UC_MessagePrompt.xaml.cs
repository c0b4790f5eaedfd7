/*
 * After enableAutoHide, takes the prompt off its parent Canvas once the delay has passed and then
 * calls timeUpExe if it is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Forms = System.Windows.Forms;

namespace com.dormetro.annotator
{
    /// <summary>
    /// UC_MessagePrompt.xaml 的互動邏輯
    /// </summary>
    public partial class UC_MessagePrompt : UserControl
    {
        Forms.Timer hideTimer;
        public deleTimeUp timeUpExe = null;
        public UC_MessagePrompt()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Calling this again stops the old timer and starts over, so the prompt stays up for
        /// milliSec counted from the latest call.
        /// </summary>
        public void enableAutoHide(int milliSec)
        {
            if (hideTimer != null)
                hideTimer.Stop();
            hideTimer = null;
            hideTimer = new Forms.Timer();
            hideTimer.Interval = milliSec;
            hideTimer.Tick += new EventHandler(hideTimer_Tick);
            hideTimer.Start();
        }

        /// <summary>
        /// Runs through the message loop of the thread that created the timer. The timer stops
        /// after this first tick, so the prompt hides only once.
        /// </summary>
        void hideTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // When the parent is not a Canvas, the null cast throws, the catch swallows it,
                // and timeUpExe is skipped.
                if ((this.Parent as Canvas).Children.Contains(this))
                {
                    (this.Parent as Canvas).Children.Remove(this);
                }
                if (null != timeUpExe)
                {
                    timeUpExe();
                }
            }
            catch(Exception ex)
            {
                
            }

            hideTimer.Stop();
        }

        public delegate void deleTimeUp();
    }
}
