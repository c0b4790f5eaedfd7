/*
 * Backs the settings window: it shows the running file version, switches the interface language
 * and vendor link, lists audio capture devices, and keeps the broadcast and update state. The host
 * listens by assigning the public delegate fields (setLanguage, audio_select_change,
 * updateItem_isSelect). Each is invoked only when non-null, so a delegate assigned after a
 * selection change misses that change. Update status comes in through setDownloadProgress and
 * setDownloadComplete, which may be called from any thread and re-dispatch themselves to the UI
 * thread. Closing stores the broadcast fields in DrawingAppMainWindow.settingEX and hides the
 * window, so the same instance and its control state are reused.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Windows.Threading;
using Google.Apis.Auth.OAuth2;
using MF_VideoRecording;
using com.dormetro.windows;

namespace com.dormetro.annotator
{
    /// <summary>
    ///     UC_Settings.xaml 的互動邏輯
    /// </summary>
    public partial class UC_Settings : CustomWindow
    {
        /// <summary>
        /// Callers pass the selected item's ToString text as the argument, not a numeric index.
        /// </summary>
        public delegate void dele_audio_select_change(string selectIndex);

        public delegate void dele_updateItem_isSelect();

        /// <summary>
        /// These delegate types let the update methods re-invoke themselves through
        /// Dispatcher.Invoke, which passes the argument untyped.
        /// </summary>
        public delegate void deleSetDownloadComplete(object downloadInfo);

        public delegate void deleSetDownloadProgress(object downloadInfo);

        public delegate void deleSetLanguage(string lang);

        private readonly string dormetroYoutubeAppID = "YOUR_CLIENT_ID.apps.googleusercontent.com";


        private readonly string dormetroYoutubeAppSecret = "YOUR_CLIENT_SECRET";


        private List<string> audio_list;
        /// <summary>
        /// Invoked with the selected item's text whenever the audio selection changes or a preset
        /// is applied.
        /// </summary>
        public dele_audio_select_change audio_select_change;


        /// <summary>
        /// Raised when the Update tab is selected, including through jumpForUpdateTab.
        /// </summary>
        public dele_updateItem_isSelect updateItem_isSelect;
        private Google.Apis.Auth.OAuth2.UserCredential credential;

        /// <summary>
        /// Relative folder under the roaming application data folder; IsAssetsTokenExists appends
        /// the token file name to it.
        /// </summary>
        private string googleAuthLocation = @"DORMETRO\Annotator\googleAPI_token";


        private DispatcherTimer dispatcherTimer;


        private Point prePoint;


        public string rtmpServerAddress = "";


        /// <summary>
        /// Called with the checked radio button's Tag, such as "en" or "zh-tw".
        /// </summary>
        public deleSetLanguage setLanguage;
        private static string youtubeWebURL = string.Empty;

        public UC_Settings()
        {
            InitializeComponent();

            // Reads FileVersion from the executing assembly's file, the same source
            // setDownloadComplete uses for its "current -> new" text.
            labelVersion.Content = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion.ToString();
            init_audio_list(false);
            // Hides the Broadcast tab only when the OS version is exactly 6.1; other versions keep
            // it.
            if ((Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor == 1))
            {
                this.tabBroadcastItem.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Rebinds the combo box to a fresh list from VideoGenerator.GetUpdatedAudioList on every
        /// call; the isPlugIning argument does not change the behaviour. Items are AudioDevice
        /// objects shown by AudioName, with AudioDeviceID as the selected value.
        /// </summary>
        public void init_audio_list(bool isPlugIning = false)
        {
            object prevSelectedAudio = comboBox_audio_list.SelectedItem;

            System.Threading.Thread.Sleep(100);
            List<AudioDevice> device_list = VideoGenerator.GetUpdatedAudioList();
       
            comboBox_audio_list.DisplayMemberPath = "AudioName";
            comboBox_audio_list.SelectedValuePath = "AudioDeviceID";

            comboBox_audio_list.ItemsSource = device_list;

               
            if (comboBox_audio_list.Items.Count > 0)
            {
                int index = 0;
                for (int i = 0; i < comboBox_audio_list.Items.Count; i++)
                    if (prevSelectedAudio != null && comboBox_audio_list.Items[i].ToString() == prevSelectedAudio.ToString())
                        index = i;
                comboBox_audio_list.SelectedIndex = index;
            }
         
        }

        /// <summary>
        /// Scans langCanvas for the checked button instead of using sender, and nothing changes,
        /// not even the vendor link, while setLanguage is unassigned.
        /// </summary>
        private void lang_Checked(object sender, RoutedEventArgs e)
        {
            string lang = "";
            foreach (UIElement item in langCanvas.Children)
            {
                if (item is RadioButton && (item as RadioButton).IsChecked == true)
                {
                    lang = (item as RadioButton).Tag.ToString();
                    break;
                }
            }

            if (setLanguage != null && lang != "")
            {
                setLanguage(lang);

                #region modify corp considering lang

                // Only "zh-tw" and "ja" get regional vendor sites; any other tag, such as "de",
                // resets the link to the default site.
                if (lang == "zh-tw")
                {
                    this.corp_link_text.Text = @"www.vendor-tw.example";
                    this.corp_link.NavigateUri = new Uri(@"http://www.vendor-tw.example");
                }
                else if (lang == "ja")
                {
                    this.corp_link_text.Text = @"www.vendor-jp.example";
                    this.corp_link.NavigateUri = new Uri(@"http://www.vendor-jp.example");
                }
                else
                {
                    this.corp_link_text.Text = @"www.vendor.example";
                    this.corp_link.NavigateUri = new Uri(@"http://www.vendor.example");
                }

                #endregion
            }
        }

        /// <summary>
        /// Matches Tag exactly and case-sensitively, and checking the button raises lang_Checked
        /// and so setLanguage; an unknown code such as "zh-TW" falls back to English.
        /// </summary>
        public void setPresetLang(string lang)
        {
            foreach (UIElement item in langCanvas.Children)
            {
                if (item is RadioButton && (item as RadioButton).Tag.ToString() == lang)
                {
                    (item as RadioButton).IsChecked = true;
                    return;
                }
            }

            lang_EN.IsChecked = true;
        }

        public void setPresetAudio(string audioDeviceID)
        {

            comboBox_audio_list.SelectedIndex = 0;
            for (int i = 0; i < comboBox_audio_list.Items.Count; i++)
            {
                if (comboBox_audio_list.Items[i].ToString() == audioDeviceID)
                {
                    comboBox_audio_list.SelectedIndex = i;
                }
            }

            // Reports the final selection's text to the host so it learns the device without a
            // user change.
            if (audio_select_change != null && comboBox_audio_list.SelectedItem != null)
            {
                audio_select_change(comboBox_audio_list.SelectedItem.ToString());
            }
        }


        /// <summary>
        /// Broadcast settings are persisted only here; the cast relies on every broadcastResolution
        /// item being a ComboBoxItem, and Hide keeps the instance alive for reuse.
        /// </summary>
        private void closeBtn_Click(object sender, RoutedEventArgs e)
        {
            DrawingAppMainWindow.settingEX.addSetting("rtmpAddrStr", this.rtmpAddrStr.Text.ToString());
            DrawingAppMainWindow.settingEX.addSetting("broadcastResolution",((ComboBoxItem)this.broadcastResolution.SelectedItem).Content.ToString());
            Hide();
        }

        private void comboBox_audio_list_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (audio_select_change != null && comboBox_audio_list.SelectedItem != null) audio_select_change(comboBox_audio_list.SelectedItem.ToString());
        }

        /// <summary>
        /// An empty selection is forced to index 0 first, which raises SelectionChanged and so also
        /// notifies audio_select_change.
        /// </summary>
        public int get_audio_select()
        {
            if (comboBox_audio_list.SelectedIndex < 0) comboBox_audio_list.SelectedIndex = 0;

            return comboBox_audio_list.SelectedIndex;
        }

        /// <summary>
        /// SelectionChanged is a bubbling routed event, so this also runs when the audio or
        /// resolution combo box changes, re-raising updateItem_isSelect whenever the Update tab is
        /// the selected one. The null check covers calls made during InitializeComponent, and all
        /// exceptions are swallowed.
        /// </summary>
        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (tabUpdateItem!=null&&tabUpdateItem.IsSelected == true)
                {
                    if (updateItem_isSelect != null) updateItem_isSelect();
                }

                if (this.tabBroadcastItem.IsSelected == true)
                {
                   
                    IsAssetsTokenExists();
                }

            }
            catch (Exception)
            {
            }
        }

        public void setDownloadComplete(object downloadInfo)
        {
            //on Form thread
            try
            {
                // Dispatcher.Invoke is synchronous, so the calling thread waits until the UI has
                // been updated.
                if (!Dispatcher.CheckAccess())
                {
                    Dispatcher.Invoke(new deleSetDownloadComplete(setDownloadComplete), downloadInfo);
                }
                else
                {

                    this.latestVersion.Content = "";
                   
                    string str_version = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion.ToString();
                    latestVersion.Content = str_version.ToString();
                    var info = downloadInfo as Dictionary<string, string>;
                    if (info["msg"] == "download_complete")
                    {
                        updateBtn.IsEnabled = true;
                        updateMsg.Visibility = Visibility.Hidden;
                        latestVersion.Content = str_version.ToString() +" -> "+ info["version"];
                        updateBtn.Tag = info["exe_filePath"];
                        updateInfo.Text = info["total_release_note"];
                        
                    }
                    else
                    {
                        updateBtn.IsEnabled = false;
                        updateMsg.Visibility = Visibility.Visible;

                        // Any other message is the text of the error that ended the check or the
                        // download.
                        if (info["msg"] == "Application is up to date.")
                        {
                            this.updateMsgText.Text = FindResource("lang_App_is_up_to_date").ToString();
                           
                        }
                        else
                        {
                            this.updateMsgText.Text = info["msg"];
                        }
                    }
                    
                    
                }
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// downloadInfo must be a boxed int; 42 shows "42 %". There is no try/catch here, so
        /// another type throws back to the caller.
        /// </summary>
        public void setDownloadProgress(object downloadInfo)
        {
            //on Form thread
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new deleSetDownloadProgress(setDownloadProgress), downloadInfo);
            }
            else
            {
                updateMsg.Visibility = Visibility.Visible;
                updateMsgText.Text = ((int)downloadInfo).ToString() + " %";
            }
        }

        /// <summary>
        /// Hands the URI to the shell's default handler and marks the event handled so WPF does no
        /// navigation of its own.
        /// </summary>
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            System.Diagnostics.Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

        //https://stackoverflow.com/questions/14710267/wpf-how-to-move-a-dynamically-generated-user-control-around-by-click-drag-with
        private void thumbMove_DragStarted(object sender, DragStartedEventArgs e)
        {
            Point point = Mouse.GetPosition(this);
            prePoint = new Point(point.X, point.Y);
        }

        /// <summary>
        /// Adds the thumb's drag delta to the window's Top and Left.
        /// </summary>
        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            Point currentPoint = Mouse.GetPosition(this);
            double top = this.Top + e.VerticalChange;
            double left = this.Left + e.HorizontalChange;
            this.Top = top;
            this.Left = left;
            prePoint = currentPoint;
        }

        public object controlOwner { get; set; }

        /// <summary>
        /// Tag holds a string only after a completed download. The installer is then started and
        /// this process ends at once with exit code 1, so closeBtn_Click's saving of settings does
        /// not run.
        /// </summary>
        private void updateBtn_Click(object sender, RoutedEventArgs e)
        {
            if(this.updateBtn.Tag is string)
            {
                Process.Start(this.updateBtn.Tag as string);
                Environment.Exit(1);
            }
        }

        public string getRTMPaddr()
        {
            return this.rtmpAddrStr.Text;
        }

        /// <summary>
        /// Checks for the token file under ApplicationData\DORMETRO\Annotator\googleAPI_token; any
        /// exception during the lookup yields false.
        /// </summary>
        public bool IsAssetsTokenExists()
        {
            try
            {
               return File.Exists( Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),this.googleAuthLocation),@"Google.Apis.Auth.OAuth2.Responses.TokenResponse-user"));
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Records the chosen broadcast option in settingEX under the key "broadcastSelect".
        /// </summary>
        private void BroadcastSelect1_Checked(object sender, RoutedEventArgs e)
        {
            DrawingAppMainWindow.settingEX.addSetting("broadcastSelect", "broadcastSelect1");
        }

        private void BroadcastSelect2_Checked(object sender, RoutedEventArgs e)
        {
            DrawingAppMainWindow.settingEX.addSetting("broadcastSelect", "broadcastSelect2");
        }
        /// <summary>
        /// Matches by exact item text, "720p" or "1080p"; a value that matches nothing leaves the
        /// current selection unchanged.
        /// </summary>
        public void setBroadcastResolution(string val)
        {
            for (int i = 0; i < broadcastResolution.Items.Count; i++)
            {
                if (((ComboBoxItem)broadcastResolution.Items[i]).Content.ToString()==val)
                {
                    ((ComboBoxItem)broadcastResolution.Items[i]).IsSelected = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Selecting the tab raises TabControl_SelectionChanged, which in turn invokes
        /// updateItem_isSelect.
        /// </summary>
        public void jumpForUpdateTab()
        {
            
            this.tabUpdateItem.IsSelected = true;
        }
    }
}
