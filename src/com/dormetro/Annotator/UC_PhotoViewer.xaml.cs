/*
 * Presents the JPG and PNG files of one subfolder under a fixed folder in the user's Documents
 * directory as a thumbnail strip with a large preview. It supports next and previous, deleting to
 * the Recycle Bin, and importing into a whiteboard or desktop background through the importImage
 * callback. A recursive FileSystemWatcher re-lists the subfolders into cbSelectDir and reloads the
 * current one on every change, while choosing a folder in cbSelectDir reloads it directly. Each
 * load rebuilds empty thumbnails newest first on the UI thread through ReadImage. A 100 ms
 * DispatcherTimer then calls LoadFileImage to fill one bitmap per tick, selecting the first
 * thumbnail once it is filled.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Threading;
using System.Windows.Threading;
using Microsoft.VisualBasic;
using com.dormetro.wpf_lib;
namespace com.dormetro.annotator
{
    /// <summary>
    /// UC_PhotoViewer.xaml 的互動邏輯
    /// </summary>
    public partial class UC_PhotoViewer : UserControl
    {
        #region ===============本地變數===============
        /// <summary>
        /// Every folder the viewer reads is this root plus _strDirName.
        /// </summary>
        private string _strRootDir = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\DORMETRO_Annotator";
        /// <summary>
        /// Patterns joined by '|'; GetFiles splits them and searches each one separately, so
        /// another type only needs another '|' entry.
        /// </summary>
        private string _strFileExtension = "*.jpg|*.png";
        /// <summary>
        /// Background thread started for each load to run ReadImage; one still alive is aborted and
        /// joined before the next load starts.
        /// </summary>
        private Thread myThread = null;
        private string DEFAULT_DIR_NAME = "Image Capture";
        /// <summary>
        /// Selected subfolder with a leading backslash; appended to _strRootDir as is, and compared
        /// to combo entries without that first character.
        /// </summary>
        private string _strDirName = "\\Image Capture";

        //================================
        public dele_importImage importImage = null;
        //===================
        private System.IO.FileSystemWatcher watcher = null;
        /// <summary>
        /// Position of the thumbnail removed by delBtn_Click, reused to pick the one to select
        /// next.
        /// </summary>
        private int last_selected_index = 0;
        private iwb.MainMenuPosition m_mmpos;

        #endregion

        public UC_PhotoViewer()
        {
            // Stays hidden until its owner shows it; while hidden, LoadFileImage and ReadImage do
            // nothing.
            this.Visibility = System.Windows.Visibility.Hidden;
            InitializeComponent();

            // The import menu items are wired here in code; importBtn_Click opens the context menu
            // that holds them.
            this.menuImportToWhiteboard.Click += new RoutedEventHandler(menuImportToWhiteboard_Click);
            this.menuImportToDesktop.Click += new RoutedEventHandler(menuImportToDesktop_Click);
            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(UC_PhotoViewer_IsVisibleChanged);

            try
            {
                // If not exist Image Capture root directory, create it.
                if (!Directory.Exists(this._strRootDir))
                {
                    Directory.CreateDirectory(this._strRootDir);
                }

                // Add file watcher to watch _strRootDirectory
                this.enableFileSystemWatcher(_strRootDir);
                // Fills cbSelectDir and selects the default folder if it exists; errors during
                // setup are only written to the console.
                this.ListDirectories(this._strRootDir);

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }

        private void UC_PhotoViewer_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Fires on both showing and hiding; only the hidden case acts, releasing every bitmap
            // while the viewer is closed.
            if (this.Visibility == System.Windows.Visibility.Hidden)
            {
                clearAll();
            }
        }

        private void enableFileSystemWatcher(string path)
        {
            // The old watcher is disposed before replacement, so only one watcher raises events
            // for this control.
            if (this.watcher != null)
            {
                this.watcher.Dispose();
            }
            this.watcher = new System.IO.FileSystemWatcher();
            this.watcher.Path = path;

            // Name, folder, size or time changes raise Changed, Created, Deleted or Renamed.
            // RenamedEventArgs derives from FileSystemEventArgs, which lets the single
            // watcher_Changed handler take all four.
            this.watcher.NotifyFilter = (System.IO.NotifyFilters.FileName
               | System.IO.NotifyFilters.DirectoryName
               | System.IO.NotifyFilters.Size
               | System.IO.NotifyFilters.LastWrite
               | System.IO.NotifyFilters.LastAccess);

            this.watcher.Filter = "*.*";
            // Subfolders are included, so changes inside the shown image folder are seen and not
            // only changes at the root.
            this.watcher.IncludeSubdirectories = true;

            this.watcher.Changed += new System.IO.FileSystemEventHandler(watcher_Changed);
            this.watcher.Created += new System.IO.FileSystemEventHandler(watcher_Changed);
            this.watcher.Deleted += new System.IO.FileSystemEventHandler(watcher_Changed);
            this.watcher.Renamed += new System.IO.RenamedEventHandler(watcher_Changed);
            this.watcher.EnableRaisingEvents = true;
        }
        //=============================================================
        // Occurs when a file or directory in Image Capture that being watched by watcher has been changed
        //=============================================================
        private void watcher_Changed(object sender, System.IO.FileSystemEventArgs e)
        {
            
            // The handler re-queues itself on the dispatcher with the same sender and args before
            // touching any control.
            if (false == Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new dele_watcher_Changed(watcher_Changed), new object[] { sender, e });
                return;
            }
            
            // The order matters: re-listing first lets LoadImages see current folders and fall
            // back to the default if the selected one was removed.
            this.ListDirectories(this._strRootDir);
            this.LoadImages();
        }

        public bool LoadImages()
        {
            // Returns the path overload's result, which is false when the folder holds no matching
            // files. If the selected folder is gone, "\Image Capture" is restored and the combo
            // re-listed; if even that is missing, the view is cleared and false returned.
            if (System.IO.Directory.Exists(this._strRootDir + this._strDirName))
            {
                return this.LoadImages(this._strRootDir + this._strDirName);
            }
            else
            {
                this._strDirName = "\\Image Capture";
                this.ListDirectories(this._strRootDir);
                if (!System.IO.Directory.Exists(this._strRootDir + this._strDirName))
                {
                    clearAll();
                    return false;
                }
                return this.LoadImages(this._strRootDir + this._strDirName);
            }
        }

        public delegate bool dele_LoadImages();

        private void clearAll()
        {
            // The preview and each thumbnail's image are detached before the children are removed,
            // then a collection is forced so decoded bitmaps are released promptly.
            imgBox.Source = null;
            fileLabel.Content = "";

            foreach (var img in thumbPanel.Children)
            {
                if (img is UC_ImageThumbnail)
                {
                    (img as UC_ImageThumbnail).thumbImage.Source = null;
                }
            }
            thumbPanel.Children.Clear();
            GC.Collect();
        }

        /// <summary>
        /// Null whenever no fill-in pass is pending; LoadFileImage nulls it after stopping, so the
        /// next LoadImages creates and starts a new one.
        /// </summary>
        System.Windows.Threading.DispatcherTimer dispatcherTimer = null;
        private bool LoadImages(string path)
        {
            // Keeps to one ReadImage worker: an earlier one still alive is aborted and joined.
            if (null != myThread && myThread.IsAlive)
            {
                myThread.Abort();
                myThread.Join();
            }
            // Early exit when the folder has no top-level JPG or PNG: the panel is cleared, false
            // is returned, and no thread or timer starts. Subfolders are not searched.
            if (0 == this.GetFiles(path, _strFileExtension, System.IO.SearchOption.TopDirectoryOnly).Length)
            {
                clearAll();
                return false;
            }
            // The thread only calls ReadImage, which from off the UI thread posts itself to the
            // dispatcher, so thumbnail creation happens on the UI thread once it is free.
            myThread = new Thread(ReadImage);
            myThread.Start();
            this.InvalidateVisual();
            // The calling thread pauses 300 ms here, before the timer is set up.
            Thread.Sleep(300);
            // A timer still running from an earlier load is reused, keeping one 100 ms tick that
            // serves whatever thumbnails are now in the panel.
            if (null == dispatcherTimer)
            {
                dispatcherTimer = new System.Windows.Threading.DispatcherTimer();
                dispatcherTimer.Tick += (local_sender, local_e) =>
                {
                    dispatcherTimer_Tick(local_sender, local_e);
                };
                dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 100);
                dispatcherTimer.Start();
            }
            return true;
        }

        void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            this.LoadFileImage();
        }

        private void ListDirectories(string parentPath)
        {
            // Folder names only, one level deep: e.g. parent "D:\Root" and child "D:\Root\Image
            // Capture" yield "Image Capture" after dropping the parent length plus one separator.
            string[] dirs = Directory.GetDirectories(parentPath);

            // Clearing resets the selection to -1, and cbSelectDir_SelectionChanged ignores that
            // value.
            this.cbSelectDir.Items.Clear();
            for (int i = 0; i < dirs.Length; i++)
            {

                string curDir = dirs[i].Substring(parentPath.Length + 1);
                this.cbSelectDir.Items.Add(curDir);

            }
            // Re-selects the entry matching _strDirName. Compare is case-sensitive, so "image
            // capture" would not match "\Image Capture". When the index changes, SelectionChanged
            // is raised, which can reload the folder.
            for (int i = 0; i < this.cbSelectDir.Items.Count; i++)
            {
                if (string.Compare(this._strDirName.Substring(1), this.cbSelectDir.Items[i].ToString()) == 0)
                {
                    this.cbSelectDir.SelectedIndex = i;
                }
            }
        }

        private string[] GetFiles(string folderPath, string filter, System.IO.SearchOption searchOption)
        {
            ArrayList resultList = new ArrayList();
            // E.g. "*.jpg|*.png" gives two searches. The combined list is sorted again at the end
            // by creation time, newest first, so the file types interleave by age.
            string[] filterArray = filter.Split(new char[] { '|' });

            //We need to cout all files from our storing string[] array
            for (int indexOfArray = 0; indexOfArray != filterArray.Length; indexOfArray++)
            {
                // Each pattern's files are sorted newest first as they are added.
                resultList.AddRange(
                    System.IO.Directory.GetFiles(folderPath, filterArray[indexOfArray], searchOption)
                    .OrderByDescending(d => new FileInfo(d).CreationTime).ToArray()
                    );
            }

            //We need this conversion in order to cast to string[]
            return ((string[])resultList.ToArray(typeof(string))).OrderByDescending(d => new FileInfo(d).CreationTime).ToArray();
        }

        private void LoadFileImage()
        {
            // Nothing happens while hidden; the timer keeps ticking and resumes filling thumbnails
            // once the control is visible again.
            if (this.Visibility == System.Windows.Visibility.Visible)
            {
                try
                {
                    bool hasLoaded = false;
                    // Timer ticks already arrive on the UI thread; this branch re-posts the call
                    // only when it comes from elsewhere.
                    if (false == Dispatcher.CheckAccess())
                    {
                        Dispatcher.BeginInvoke(new dele_LoadFileImage(LoadFileImage), new object[] { });
                    }
                    else
                    {
                        // One bitmap per tick: the first thumbnail with a path but no image is
                        // loaded and the loop ends. Example: 6 files take 6 ticks, roughly 600 ms,
                        // and the seventh tick finds none. Every panel child is cast to
                        // UC_ImageThumbnail here.
                        foreach (UC_ImageThumbnail thumb in thumbPanel.Children)
                        {
                            if (thumb.Tag != null && thumb.thumbImage.Source == null)
                            {
                                // The bitmap decoded from the file path becomes the thumbnail
                                // image, and the large preview later reuses this same source.
                                BitmapSource bitmap = ImageAPI.BitmapFromPath(thumb.Tag.ToString());
                                thumb.setThumbImage(bitmap);
                                // Once the first (newest) thumbnail is loaded, a synthetic left
                                // MouseDown selects it. WPF turns this into MouseLeftButtonDown,
                                // which reaches imageThumb_MouseLeftButtonDown, and the thumbnail
                                // is then scrolled into view.
                                if (thumb == thumbPanel.Children[0])
                                {
                                    thumbPanel.Children[0].RaiseEvent(
                                        new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left)
                                        {
                                            RoutedEvent = Mouse.MouseDownEvent,
                                            Source = thumbPanel.Children[0]
                                        });

                                    (thumbPanel.Children[0] as UC_ImageThumbnail).BringIntoView();
                                }
                                hasLoaded = true;
                                break;
                            }
                        }
                        // The timer stops only after a pass with nothing left to load; exceptions
                        // in a pass are ignored and the next tick tries again.
                        if (!hasLoaded && null != dispatcherTimer && dispatcherTimer.IsEnabled)
                        {
                            dispatcherTimer.Stop();
                            dispatcherTimer = null;
                        }
                    }
                }
                catch (Exception ex)
                {
                }
            }
        }

        private void ReadImage()
        {
            // Acts only on the UI thread while visible. From another thread, such as the worker
            // started by LoadImages, it posts itself to the dispatcher and returns, so the
            // visibility check then happens on the UI thread.
            if (false == Dispatcher.CheckAccess() || this.Visibility == System.Windows.Visibility.Visible)
            {
                try
                {
                    if (false == Dispatcher.CheckAccess())
                    {
                        Dispatcher.BeginInvoke(new dele_readImage(ReadImage), new object[] { });
                    }
                    else
                    {
                        // Starts from an empty panel and adds one bitmap-less thumbnail per file
                        // in GetFiles order, with the full path in Tag; a failure on one file is
                        // logged to the console and the rest continue.
                        clearAll();
                        string[] files = this.GetFiles(this._strRootDir + this._strDirName, _strFileExtension, System.IO.SearchOption.TopDirectoryOnly);
                        for (int i = 0; i < files.Length; i++)
                        {
                            try
                            {
                                UC_ImageThumbnail imageThumb = new UC_ImageThumbnail();
                                GC.Collect();
                                imageThumb.Tag = files[i];
                                imageThumb.MouseLeftButtonDown += new MouseButtonEventHandler(imageThumb_MouseLeftButtonDown);
                                thumbPanel.Children.Add(imageThumb);
                                thumbPanel.InvalidateVisual();
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine(ex.ToString());
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                }
            }
        }

        void imageThumb_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marks only the clicked thumbnail as selected, then shows its image and path; if its
            // bitmap is not loaded yet, the preview is empty.
            foreach (UC_ImageThumbnail item in thumbPanel.Children)
            {
                item.IsSelected = false;
            }

            (sender as UC_ImageThumbnail).IsSelected = true;
            this.imgBox.Source = (sender as UC_ImageThumbnail).thumbImage.Source;
            fileLabel.Content = (sender as UC_ImageThumbnail).Tag as string;
        }

        private void cbSelectDir_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // -1 appears while the list is cleared or empty and is ignored.
                if (-1 == this.cbSelectDir.SelectedIndex)
                {
                    return;
                }
                // Rebuilds _strDirName with its leading backslash, e.g. "Image Capture" becomes
                // "\Image Capture", then reloads; errors are ignored.
                _strDirName = "\\" + this.cbSelectDir.Items[this.cbSelectDir.SelectedIndex].ToString();
                this.LoadImages();
            }
            catch (Exception ex)
            {
            }
        }

        private void nextBtn_Click(object sender, RoutedEventArgs e)
        {
            // Finds the first selected thumbnail and selects its successor through the same
            // synthetic MouseDown; at the last thumbnail, or with none selected, nothing changes.
            for (int i = 0; i < thumbPanel.Children.Count; i++)
            {
                if (thumbPanel.Children[i] is UC_ImageThumbnail && (thumbPanel.Children[i] as UC_ImageThumbnail).IsSelected)
                {
                    if (i != thumbPanel.Children.Count - 1)
                    {
                        (thumbPanel.Children[i + 1] as UC_ImageThumbnail).RaiseEvent(
                            new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left)
                            {
                                RoutedEvent = Mouse.MouseDownEvent,
                                Source = thumbPanel.Children[i + 1] as UC_ImageThumbnail
                            });

                        (thumbPanel.Children[i + 1] as UC_ImageThumbnail).BringIntoView();
                    }
                    break;
                }
            }
        }

        private void preBtn_Click(object sender, RoutedEventArgs e)
        {
            // Works like nextBtn_Click in reverse; the first thumbnail has no predecessor, so
            // nothing happens there.
            for (int i = 0; i < thumbPanel.Children.Count; i++)
            {
                if (thumbPanel.Children[i] is UC_ImageThumbnail && (thumbPanel.Children[i] as UC_ImageThumbnail).IsSelected)
                {
                    if (i != 0)
                    {
                        (thumbPanel.Children[i - 1] as UC_ImageThumbnail).RaiseEvent(
                            new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left)
                            {
                                RoutedEvent = Mouse.MouseDownEvent,
                                Source = thumbPanel.Children[i - 1] as UC_ImageThumbnail
                            });

                        (thumbPanel.Children[i - 1] as UC_ImageThumbnail).BringIntoView();
                    }
                    break;
                }
            }
        }

        private void delBtn_Click(object sender, RoutedEventArgs e)
        {
            // The watcher is paused so the deletion does not trigger a full reload; the panel is
            // updated by hand below.
            if (this.watcher != null)
                this.watcher.EnableRaisingEvents = false;
            for (int i = 0; i < thumbPanel.Children.Count; i++)
            {
                if (thumbPanel.Children[i] is UC_ImageThumbnail && (thumbPanel.Children[i] as UC_ImageThumbnail).IsSelected)
                {
                    string path = (thumbPanel.Children[i] as UC_ImageThumbnail).Tag as string;
                    // A selected path that no longer exists is left alone and the loop ends.
                    if (File.Exists(path))
                    {
                        // Moves the file to the Recycle Bin; a dialog appears only on error.
                        Microsoft.VisualBasic.FileIO.FileSystem.DeleteFile(path, Microsoft.VisualBasic.FileIO.UIOption.OnlyErrorDialogs, Microsoft.VisualBasic.FileIO.RecycleOption.SendToRecycleBin);
                        last_selected_index = i;
                        thumbPanel.Children.Remove(thumbPanel.Children[i]);
                        imgBox.Source = null;
                        if(thumbPanel.Children.Count == 0)
                            break;

                        // The same index now holds the next image, and past the end it steps back
                        // one. Example: with 4 thumbnails, deleting index 3 leaves a count of 3,
                        // so index 2 is selected; deleting index 1 instead selects the former
                        // index 2, now at index 1.
                        if (last_selected_index == thumbPanel.Children.Count)
                            last_selected_index = thumbPanel.Children.Count - 1;

                        (thumbPanel.Children[last_selected_index] as UC_ImageThumbnail).RaiseEvent(
                             new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left)
                             {
                                 RoutedEvent = Mouse.MouseDownEvent,
                                 Source = thumbPanel.Children[last_selected_index] as UC_ImageThumbnail
                             });

                        (thumbPanel.Children[last_selected_index] as UC_ImageThumbnail).BringIntoView();
                    }
                    break;
                }
            }
            // Waits 100 ms with events still off before the watcher is re-enabled.
            Thread.Sleep(100);
            if (this.watcher != null)
                this.watcher.EnableRaisingEvents = true;
        }

        private void RaiseSelectEvent(int i)
        {
            // Clamps to the last thumbnail; an empty panel gives -1, and the method returns
            // without raising anything.
            if (i >= thumbPanel.Children.Count)
                i = thumbPanel.Children.Count - 1;
            if (i < 0)
                return;
            (thumbPanel.Children[i] as UC_ImageThumbnail).RaiseEvent(
                             new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left)
                             {
                                 RoutedEvent = Mouse.MouseDownEvent,
                                 Source = thumbPanel.Children[i] as UC_ImageThumbnail
                             });
        }

        private void importBtn_Click(object sender, RoutedEventArgs e)
        {
            // Shows the import menu anchored to the button, if the button has one.
            if (null != this.importBtn.ContextMenu)
            {
                this.importBtn.ContextMenu.PlacementTarget = this.importBtn;
                this.importBtn.ContextMenu.IsOpen = true;
            }
        }

        void menuImportToWhiteboard_Click(object sender, RoutedEventArgs e)
        {
            string filepath = this.getSelectedItemPath();
            this.importToWhich(filepath, iwb.BACKGROUND_MODE.WHITEBOARD);
        }

        void menuImportToDesktop_Click(object sender, RoutedEventArgs e)
        {
            string filepath = this.getSelectedItemPath();
            // The desktop item passes BACKGROUND_MODE.DESKTOP, and the whiteboard item passes
            // WHITEBOARD.
            this.importToWhich(filepath, iwb.BACKGROUND_MODE.DESKTOP);

        }

        private void importToWhich(string filePath, iwb.BACKGROUND_MODE toWhichMode)
        {
            // filePath will be "" when no item selected.
            if (filePath != "" && System.IO.File.Exists(filePath))
            {
                // The callback is optional; after a valid path the viewer hides either way, which
                // also clears it through IsVisibleChanged.
                if (null != importImage)
                {
                    importImage(filePath, toWhichMode);
                }
                this.Visibility = Visibility.Hidden;
            }
            else
            {
                try
                {
                    // With an empty path, FileInfo throws ArgumentException, which the catch
                    // absorbs, so nothing is shown when no thumbnail is selected; a missing file
                    // gets a message with its name.
                    System.Windows.MessageBox.Show(new FileInfo(filePath).Name + " is not existed.");
                }
                catch (Exception ex)
                { }
            }
        }

        private string getSelectedItemPath()
        {
            for (int i = 0; i < thumbPanel.Children.Count; i++)
            {
                if (thumbPanel.Children[i] is UC_ImageThumbnail && (thumbPanel.Children[i] as UC_ImageThumbnail).IsSelected)
                {
                    // The path stored in the first selected thumbnail's Tag.
                    return (thumbPanel.Children[i] as UC_ImageThumbnail).Tag.ToString();
                }
            }
            return "";
        }

        /// <summary>
        /// Setting this only changes the look: for MainMenu_Right the collapse arrow points left
        /// and the left corners are rounded, and MainMenu_Left is the mirror. The control's
        /// position is not touched, and other values are just stored.
        /// </summary>
        public iwb.MainMenuPosition RelativePosition
        {
            get
            {
                return m_mmpos;
            }
            set
            {
                m_mmpos = value;

                if (value == iwb.MainMenuPosition.MainMenu_Right)
                {
                    collapseBtn.Image = (ImageSource)new ImageSourceConverter().ConvertFromString("pack://application:,,,/com.dormetro.annotator;component/image/mainMenu/btn_arrowLeft.png");
                    allCanvasRoundRect.RoundTopLeft = true;
                    allCanvasRoundRect.RoundBottomLeft = true;
                    allCanvasRoundRect.RoundTopRight = false;
                    allCanvasRoundRect.RoundBottomRight = false;
                    // Redraws the rounded rectangle with its new corner flags.
                    allCanvasRoundRect.InvalidateVisual();
                }
                else if (value == iwb.MainMenuPosition.MainMenu_Left)
                {
                    collapseBtn.Image = (ImageSource)new ImageSourceConverter().ConvertFromString("pack://application:,,,/com.dormetro.annotator;component/image/mainMenu/btn_arrowRight.png");
                    allCanvasRoundRect.RoundTopLeft = false;
                    allCanvasRoundRect.RoundBottomLeft = false;
                    allCanvasRoundRect.RoundTopRight = true;
                    allCanvasRoundRect.RoundBottomRight = true;
                    allCanvasRoundRect.InvalidateVisual();
                }
            }
        }

        private void collapseBtn_Click(object sender, RoutedEventArgs e)
        {
            // Hiding triggers clearAll through UC_PhotoViewer_IsVisibleChanged.
            this.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Dispatcher.BeginInvoke takes a concrete delegate, so these private types let
        /// LoadFileImage, ReadImage and watcher_Changed re-post themselves to the UI thread.
        /// </summary>
        private delegate void dele_LoadFileImage();
        /// <summary>
        /// Signature of the importImage callback: the file path plus the target background mode.
        /// </summary>
        public delegate void dele_importImage(string filePath, iwb.BACKGROUND_MODE toWhichMode);
        private delegate void dele_readImage();
        private delegate void dele_watcher_Changed(object sender, System.IO.FileSystemEventArgs e);
    }
}
