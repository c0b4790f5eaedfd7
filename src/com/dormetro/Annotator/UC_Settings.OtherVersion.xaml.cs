/*
 * Implements a settings panel hosted on a Canvas that lets the user pick a UI language and an
 * audio input device, shows the file version and update state, and can be dragged and closed. Host
 * code plugs in through three public delegate fields, which the panel calls when the language, the
 * audio selection or the update tab changes. The host drives it back with setPresetLang,
 * setPresetAudio, init_audio_list and the two download callbacks. The download callbacks may
 * arrive on any thread and re-run themselves on the UI thread. A finished download leaves an
 * executable path in updateBtn.Tag, which the update button later starts before ending the
 * process.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Navigation;

using System.Diagnostics;
using ScreenRecording;
using NLog;

namespace com.dormetro.Annotator
{
    /// <summary>
    /// UC_Settings.xaml 的互動邏輯
    /// </summary>
    public partial class UC_Settings : UserControl
    {
        /// <summary>
        /// Last device list loaded into the combo box; only its count is compared to decide whether
        /// the items must be rebuilt.
        /// </summary>
        List<string> audio_list;
        public delegate void deleSetLanguage(string lang);
        /// <summary>
        /// Called with the Tag of the checked language radio button; when null, a language change
        /// updates nothing, not even the link.
        /// </summary>
        public deleSetLanguage setLanguage;

        public delegate void dele_audio_select_change(int selectIndex);
        /// <summary>
        /// Receives the combo box index, where 0 is the leading "None" entry, so device n in the
        /// list arrives as n + 1.
        /// </summary>
        public dele_audio_select_change audio_select_change;

        public delegate void dele_updateItem_isSelect();
        /// <summary>
        /// Called when a selection change reaches the TabControl while the update tab is selected.
        /// </summary>
        public dele_updateItem_isSelect updateItem_isSelect;

        /// <summary>
        /// Mouse position from the previous drag step, in main-window coordinates.
        /// </summary>
        Point prePoint;

        public UC_Settings()
        {
            InitializeComponent();
            // The version label shows the file version of the running assembly, read from its file
            // on disk.
            labelVersion.Content = FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).FileVersion.ToString();
            init_audio_list();
        }

        /***************************************************************************/
        public void init_audio_list()
        {
            // The selected item is kept by value so the same device can be reselected by its text
            // after the items are rebuilt.
            object saveSelectItem = comboBox_audio_list.SelectedItem;
            // Blocks the calling thread for 100 ms before reading the shared device list.
            System.Threading.Thread.Sleep(100);
            List<String> this_audio_list = ScreenRecording.ScreenRecord.audio_device_list;
            // Items are rebuilt only on first use or when the device count changes; a list with
            // the same count keeps the current items.
            if (audio_list == null || audio_list.Count != this_audio_list.Count)
            {
                audio_list = this_audio_list;
                comboBox_audio_list.Items.Clear();
                // The localized "None" entry always sits at index 0, shifting each device down by
                // one.
                comboBox_audio_list.Items.Add(this.FindResource("lang_None").ToString());
                for (int i = 0; i < audio_list.Count; i++)
                    comboBox_audio_list.Items.Add(audio_list[i]);
            }
            // Example: devices "Mic A", "Mic B" give items None, Mic A, Mic B; if Mic B was
            // selected before, index 2 is chosen again.
            for (int i = 0; i < comboBox_audio_list.Items.Count; i++)
                if (saveSelectItem != null && comboBox_audio_list.Items[i].ToString() == saveSelectItem.ToString())
                {
                    comboBox_audio_list.SelectedIndex = i;
                    return;
                }
            // With no previous selection or no match, the selection falls back to "None".
            comboBox_audio_list.SelectedIndex = 0;//not find
        }

        /***************************************************************************/
        private void lang_Checked(object sender, RoutedEventArgs e)
        {
            string tag = "";
            // Takes the first checked RadioButton on langCanvas; other children are skipped.
            foreach (UIElement ele in langCanvas.Children)
            {
                if (ele is RadioButton && (ele as RadioButton).IsChecked == true)
                {
                    tag = (ele as RadioButton).Tag.ToString();
                    break;
                }
            }
            if (setLanguage != null && tag != "")
            {
                setLanguage(tag);
                // The link text and target follow the language tag, with the third branch as the
                // default for every tag other than "zh-tw" and "ja".
                if (tag == "zh-tw")
                {
                    corp_link_text.Text = "www.vendor-tw.example";
                    corp_link.NavigateUri = new Uri("http://www.vendor-tw.example");
                } 
                else if (tag == "ja")
                {
                    corp_link_text.Text = "www.vendor-jp.example";
                    corp_link.NavigateUri = new Uri("http://www.vendor-jp.example");
                }
                else
                {
                    corp_link_text.Text = "www.vendor.example";
                    corp_link.NavigateUri = new Uri("http://www.vendor.example");
                }
            }
        }

        /***************************************************************************/
        public void setPresetLang(string lang)
        {
            // Checks the radio button whose Tag equals lang; an unknown or empty lang checks
            // lang_EN instead.
            foreach (UIElement ele in langCanvas.Children)
            {
                if (ele is RadioButton && (ele as RadioButton).Tag.ToString() == lang)
                {
                    (ele as RadioButton).IsChecked = true;
                    return;
                }
            }
            lang_EN.IsChecked = true;
        }

        /***************************************************************************/
        public void setPresetAudio(int audioIndex)
        {
            // An index at or past the item count is ignored and the current selection stays.
            if (audioIndex < comboBox_audio_list.Items.Count)
            {
                comboBox_audio_list.SelectedIndex = audioIndex;
            }
        }

        /***************************************************************************/
        private void closeBtn_Click(object sender, RoutedEventArgs e)
        {
            (this.Parent as Canvas).Children.Remove(this);
        }
        /***************************************************************************/
        private void comboBox_audio_list_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (audio_select_change != null)
            {
                // The index passed on can be 0 for "None" or -1 when nothing is selected.
                audio_select_change(comboBox_audio_list.SelectedIndex);
            }
        }

        /***************************************************************************/
        public int get_audio_select()
        {
            // A missing selection is turned into "None"; setting the index raises SelectionChanged
            // and so audio_select_change.
            if (comboBox_audio_list.SelectedIndex < 0)
                comboBox_audio_list.SelectedIndex = 0;
            return comboBox_audio_list.SelectedIndex;
        }

        /***************************************************************************/
        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (tabUpdateItem.IsSelected && updateItem_isSelect != null)
            {
                updateItem_isSelect();
            }
        }

        /***************************************************************************/
        public delegate void deleSetDownloadComplete(object downloadInfo);
        /// <summary>
        /// Expects a Dictionary&lt;string, string&gt; with a "msg" key, and "App_Ver" and
        /// "exe_filePath" when msg is "download_complete".
        /// </summary>
        public void setDownloadComplete(Object downloadInfo)
        {
            if (!this.Dispatcher.CheckAccess()) // CheckAccess returns true if you're on the dispatcher thread
            {
                // Invoke runs this same method synchronously on the UI thread, then the
                // worker-thread call returns.
                this.Dispatcher.Invoke(new deleSetDownloadComplete(setDownloadComplete), downloadInfo);
                return;
            }
            latestVersion.Content = "";
            string localVersion = FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).FileVersion.ToString();
            latestVersion.Content = localVersion.ToString();
            Dictionary<string, string> tmpDic = downloadInfo as Dictionary<string, string>;
            if (tmpDic["msg"] == "download_complete")
            {
                updateBtn.IsEnabled = true;
                updateMsg.Visibility = System.Windows.Visibility.Hidden;
                latestVersion.Content = localVersion.ToString() + " -> " + tmpDic["App_Ver"];
                // The Tag carries the downloaded executable path to updateBtn_Click.
                updateBtn.Tag = tmpDic["exe_filePath"];
                return;
            }
            updateBtn.IsEnabled = false;
            updateMsg.Visibility = System.Windows.Visibility.Visible;
            // Any other msg value shows the message area with its previous text left unchanged.
            if (tmpDic["msg"] == "Annotator is up to date.")
            {
                updateMsgText.Text = this.FindResource("lang_Annotator_is_up_to_date").ToString();
            }
            else if (tmpDic["msg"] == "Can not connect to server...")
            {
                updateMsgText.Text = this.FindResource("lang_cannot_connect_to_server").ToString();
            }
        }
        /***************************************************************************/
        public delegate void deleSetDownloadProgress(Object downloadInfo);
        public void setDownloadProgress(Object downloadInfo)
        {
            if (!this.Dispatcher.CheckAccess()) // CheckAccess returns true if you're on the dispatcher thread
            {
                this.Dispatcher.Invoke(new deleSetDownloadProgress(setDownloadProgress), downloadInfo);
                return;
            }
            updateMsg.Visibility = System.Windows.Visibility.Visible;
            // downloadInfo must be a boxed int; 42 shows "42 %".
            updateMsgText.Text = ((int)downloadInfo).ToString() + " %";
        }
        /***************************************************************************/
        private void updateBtn_Click(object sender, RoutedEventArgs e)
        {
            // Only a path left by a completed download enables this; the new process is started,
            // then this one exits with code 1.
            if(updateBtn.Tag is string)
            {
                Process.Start(updateBtn.Tag as string);
                Environment.Exit(1);
            }
        }
        /***************************************************************************/
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // The URI is opened through the shell; marking it handled stops the hyperlink's own
            // navigation.
            System.Diagnostics.Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

        private void thumbMove_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            // Stores the start point in main-window coordinates so each drag step can measure how
            // far the mouse moved.
            Point mouse = Mouse.GetPosition(Application.Current.MainWindow);
            prePoint = new Point(mouse.X, mouse.Y);
        }

        private void Thumb_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            double movingNewTop = 0;
            double movingNewLeft = 0;

            Point mouse = Mouse.GetPosition(Application.Current.MainWindow);
            double offsetX = 0;
            double offsetY = 0;
            // Offsets are taken from the mouse rather than the thumb, measured from the previous
            // step.
            offsetX = mouse.X - prePoint.X;
            offsetY = mouse.Y - prePoint.Y;

            // Example: prePoint (100, 50) and mouse (110, 45) move the panel 10 right and 5 up.
            // Canvas.GetTop and GetLeft return NaN when unset, so explicit Top and Left are
            // needed.
            movingNewTop = Canvas.GetTop(this) + offsetY;
            movingNewLeft = Canvas.GetLeft(this) + offsetX;

            Canvas.SetTop(this, movingNewTop);
            Canvas.SetLeft(this, movingNewLeft);
            // Updating prePoint makes each step move by only its own offset, not the total since
            // the drag began.
            prePoint = mouse;
        }
    }
}
