/*
 * A small popup menu window that turns clicks on its items into string commands ("quit",
 * "setting", "hide_Toolbar", "show_Toolbar") passed to the action delegate. A single
 * DispatcherTimer hides the window after AutoHideDelay seconds. The countdown restarts when the
 * window becomes visible or the mouse leaves it, and stops while the mouse moves over it. The
 * checkmark image on the toolbar item doubles as the toolbar's shown/hidden state.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using com.dormetro.windows;
using System;
using System.Windows.Media;
using com.dormetro.wpf_lib;


namespace com.dormetro.annotator {
    /// <summary>
    /// UC_TrayMenu.xaml 的互動邏輯
    /// </summary>
    public partial class UC_TrayMenu : CustomWindow {
        public delegate void dele_action(string menuAction);
        /// <summary>
        /// Receives the command string for each menu click; when it is null, clicks do nothing, not
        /// even the checkmark toggle.
        /// </summary>
        public dele_action action;
        private DispatcherTimer timer;
        /// <summary>
        /// Seconds before auto-hide; it is 0 until AutoHideDelay is set, so the timer interval
        /// starts at zero.
        /// </summary>
        private int _autoHideDelay;

        #region Image_Source
        /// <summary>
        /// Shared instance whose reference identity is compared in menu_Click to tell whether the
        /// toolbar item is checked.
        /// </summary>
        ImageSource checkImg = new ImageSourceConverter().ConvertFromString("pack://application:,,,/com.dormetro.annotator;component/image/icon/check.png") as ImageSource;
        #endregion
        public UC_TrayMenu() {
            this.Loaded += NewIWDriverMenu_Loaded;
            InitializeComponent();
            this.MouseMove += AutoHide_MouseMove;
            this.MouseLeave += NewIWDriverMenu_MouseLeave;
            this.IsVisibleChanged += NewIWDriverMenu_IsVisibleChanged;
            this.Closed += AutoHide_Closed;

            // Created on this window's dispatcher so Tick runs on the UI thread and may change
            // Visibility directly.
            timer = new DispatcherTimer(DispatcherPriority.Normal, this.Dispatcher);
            timer.Interval = TimeSpan.FromSeconds(AutoHideDelay);
            timer.Stop();
            timer.Tick += timer_Tick;

            // The toolbar item starts checked, matching a toolbar that is shown at startup.
            menu_showToolbar.Image = checkImg;
        }
        #region AutoHideForm
        private void NewIWDriverMenu_MouseLeave(object sender, MouseEventArgs e) {
            // Stop then Start resets the countdown to the full interval instead of continuing a
            // partial one.
            timer.Stop();
            timer.Start();

        }
        private void NewIWDriverMenu_Loaded(object sender, RoutedEventArgs e) {

            ShowInTaskbar = false;
            this.ShowInTaskbar = false;
        }
        private void NewIWDriverMenu_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e) {
            if (this.Visibility == Visibility.Visible) {
                timer.Stop();
                timer.Start();
            }
        }
        protected override Size ArrangeOverride(Size arrangeBounds) {
            base.ArrangeOverride(arrangeBounds);
            // Minimum width is 100; a wider item sets the width, e.g. items of 80 and 140 give
            // 140. ActualWidth comes from the earlier layout pass.
            double width = 100;
            foreach (FrameworkElement item in menuPanel.Children) {
                if (item.ActualWidth > width) {
                    width = item.ActualWidth;
                }
            }
            return new Size(width, arrangeBounds.Height);
        }

        //Hide
        public int AutoHideDelay {
            get {
                return _autoHideDelay;
            }
            set {
                _autoHideDelay = value;
                // Applies to the next countdown; a running timer picks up the new interval.
                timer.Interval = TimeSpan.FromSeconds(AutoHideDelay);
            }
        }

        private void timer_Tick(object sender, EventArgs e) {
            if (Visibility == Visibility.Visible) {
                // Hidden rather than Collapsed, so the window keeps its layout space.
                Visibility = Visibility.Hidden;
                timer.Stop();
            }
        }

        private void AutoHide_MouseMove(object sender, MouseEventArgs e) {
            timer.Stop();
        }

        private void AutoHide_Closed(object sender, EventArgs e) {
            timer.Stop();
        }
        public void restart_autohide() {
            timer.Stop();
            timer.Start();
        }
        #endregion
        private void menu_Click(object sender, RoutedEventArgs e) {
            if (action != null) {
                string btn_name = (sender as SubMenuButton).Name;
                if (btn_name == "menu_quit") {
                    action("quit");
                } else if (btn_name == "menu_setting") {
                    action("setting");
                } else if (btn_name == "menu_showToolbar") {
                    // Reference equality with checkImg decides the toggle direction; any other
                    // image counts as unchecked.
                    if (menu_showToolbar.Image == checkImg) {
                        menu_showToolbar.Image = null;
                        action("hide_Toolbar");
                    } else {
                        menu_showToolbar.Image = checkImg;
                        action("show_Toolbar");
                    }
                }
            }
        }
    }
}
