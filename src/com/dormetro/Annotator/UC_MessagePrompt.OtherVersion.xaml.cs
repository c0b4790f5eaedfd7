/*
 * Once enableAutoHide is called, removes the prompt from its parent Canvas after the given delay
 * and then calls timeUpExe, if one is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace com.dormetro.Annotator
{
    /// <summary>
    /// UC_MessagePrompt.xaml 的互動邏輯
    /// </summary>
    public partial class UC_MessagePrompt : UserControl
    {
        public deleTimeUp timeUpExe;

        private System.Windows.Forms.Timer hideTimer;

        public UC_MessagePrompt()
        {
            InitializeComponent();
        }



        /// <summary>
        /// Each call stops any running timer and starts a new one, so the delay counts from the
        /// latest call.
        /// </summary>
        public void enableAutoHide(int milliSec)
        {
            if (hideTimer != null)
                hideTimer.Stop();
            hideTimer = null;
            hideTimer = new System.Windows.Forms.Timer();
            hideTimer.Interval = milliSec;
            hideTimer.Tick += new EventHandler(this.hideTimer_Tick);
            hideTimer.Start();
        }

        /// <summary>
        /// The Windows Forms timer raises Tick through the message loop of the thread that created
        /// it. Stopping it after the first tick makes the hide happen once.
        /// </summary>
        private void hideTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // If Parent is not a Canvas, the cast gives null, the exception is caught, and
                // timeUpExe is not called.
                if ((this.Parent as Canvas).Children.Contains(this) == true)
                {
                    (this.Parent as Canvas).Children.Remove(this);
                }

                if (timeUpExe != null)
                {
                    timeUpExe();
                }
            }
            catch (Exception)
            {

            }

            hideTimer.Stop();
        }

        public delegate void deleTimeUp();


    }
}
