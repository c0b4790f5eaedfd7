/*
 * Shows a browsable gallery of the JPG and PNG files in one subfolder under a fixed folder in the
 * user's Documents directory, and lets the user step through them, delete one, or hand one off for
 * import. It also places itself on a Canvas beside a main menu. A recursive FileSystemWatcher on
 * that root re-lists the subfolders into cbSelectDir and reloads the current one on any change,
 * and picking a folder also reloads it. A load first builds empty thumbnails, newest first,
 * through ReadImage on the UI dispatcher. A 100 ms DispatcherTimer then gives one thumbnail its
 * bitmap per tick through LoadFileImage, and hiding the control clears every image.
 */
using iwb;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace com.dormetro.Annotator
{
	public partial class UC_PhotoViewer : UserControl
	{
		public delegate bool dele_LoadImages();

		private delegate void dele_LoadFileImage();

		private delegate void dele_readImage();

		private delegate void dele_watcher_Changed(object sender, FileSystemEventArgs e);

		/// <summary>
		/// Signature of the importImage callback: the chosen file path plus the background mode to
		/// import into.
		/// </summary>
		public delegate void dele_importImage(string filePath, BACKGROUND_MODE toWhichMode);

		/// <summary>
		/// Root scanned for image subfolders; the constructor creates it if it is missing, and
		/// every folder read is this root plus _strDirName.
		/// </summary>
		private string _strRootDir = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\DORMETRO_Annotator";

		/// <summary>
		/// Pipe-separated search patterns; GetFiles splits them on '|' and searches each pattern in
		/// turn.
		/// </summary>
		private string _strFileExtension = "*.jpg|*.png";

		private string DEFAULT_DIR_NAME = "Image Capture";

		/// <summary>
		/// Currently chosen subfolder with a leading backslash, so it can be appended to
		/// _strRootDir as is; ListDirectories drops that first character to match combo entries.
		/// </summary>
		private string _strDirName = "\\Image Capture";

		/// <summary>
		/// Worker started by LoadImages(string) to run ReadImage; if one is still alive, it is
		/// aborted and joined before a new load begins.
		/// </summary>
		private Thread myThread;

		private Thread myThread2;

		public UC_PhotoViewer.dele_importImage importImage;

		private FileSystemWatcher watcher;

		/// <summary>
		/// Drives LoadFileImage every 100 ms while thumbnails lack bitmaps; it is set back to null
		/// when it stops, so the next load creates a fresh one.
		/// </summary>
		private System.Windows.Threading.DispatcherTimer dispatcherTimer;

		private int last_selected_index;

		private MainMenuPosition m_mmpos;

		/// <summary>
		/// Storing the position also moves the control on its parent Canvas and mirrors its look.
		/// For right, Left is cleared and Right is set to 90, the arrow points left and only the
		/// left corners are rounded; left is the mirror image. Any other value is only stored.
		/// </summary>
		public MainMenuPosition RelativePosition
		{
			get
			{
				return this.m_mmpos;
			}
			set
			{
				this.m_mmpos = value;
				if (value == MainMenuPosition.right)
				{
					// The opposite attached property is cleared first, because Canvas uses Left
					// when both Left and Right are set.
					base.ClearValue(Canvas.LeftProperty);
					Canvas.SetRight(this, 90.0);
					collapseBtn.Image = new ImageSourceConverter().ConvertFromString("pack://application:,,,/image/mainMenu/btn_arrowLeft.png") as ImageSource;
					allCanvasRoundRect.RoundTopLeft = true;
					allCanvasRoundRect.RoundBottomLeft = true;
					allCanvasRoundRect.RoundTopRight = false;
					allCanvasRoundRect.RoundBottomRight = false;
					allCanvasRoundRect.InvalidateVisual();
					return;
				}
				if (value == MainMenuPosition.left)
				{
					base.ClearValue(Canvas.RightProperty);
					Canvas.SetLeft(this, 90.0);
					collapseBtn.Image = new ImageSourceConverter().ConvertFromString("pack://application:,,,/image/mainMenu/btn_arrowRight.png") as ImageSource;
					allCanvasRoundRect.RoundTopLeft = false;
					allCanvasRoundRect.RoundBottomLeft = false;
					allCanvasRoundRect.RoundTopRight = true;
					allCanvasRoundRect.RoundBottomRight = true;
					allCanvasRoundRect.InvalidateVisual();
				}
			}
		}

		public UC_PhotoViewer()
		{
			this.Visibility = Visibility.Hidden;
			InitializeComponent();
			this.menuImportToWhiteboard.Click += new RoutedEventHandler(this.menuImportToWhiteboard_Click);
			this.menuImportToDesktop.Click += new RoutedEventHandler(this.menuImportToDesktop_Click);
			base.IsVisibleChanged += new DependencyPropertyChangedEventHandler(this.UC_PhotoViewer_IsVisibleChanged);
			try
			{
				if (!Directory.Exists(this._strRootDir))
				{
					Directory.CreateDirectory(this._strRootDir);
				}
				// Any failure during setup, such as an unreadable Documents folder, is only
				// written to the console and leaves the viewer empty.
				this.enableFileSystemWatcher(this._strRootDir);
				this.ListDirectories(this._strRootDir);
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.ToString());
			}
		}

		private void UC_PhotoViewer_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Hiding drops all thumbnails and the large image so their bitmaps can be reclaimed;
			// they are rebuilt by the next LoadImages.
			if (this.Visibility == Visibility.Hidden)
			{
				this.clearAll();
			}
		}

		private void enableFileSystemWatcher(string path)
		{
			// Only one watcher exists at a time; the previous one is disposed before it is
			// replaced.
			if (this.watcher != null)
			{
				this.watcher.Dispose();
			}
			this.watcher = new FileSystemWatcher();
			this.watcher.Path = path;
			// Creation, deletion, renaming, size or time changes anywhere under the root,
			// including in subfolders, all end in watcher_Changed.
			this.watcher.NotifyFilter = (NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.Size | NotifyFilters.LastWrite | NotifyFilters.LastAccess);
			this.watcher.Filter = "*.*";
			this.watcher.IncludeSubdirectories = true;
			this.watcher.Changed += new FileSystemEventHandler(this.watcher_Changed);
			this.watcher.Created += new FileSystemEventHandler(this.watcher_Changed);
			this.watcher.Deleted += new FileSystemEventHandler(this.watcher_Changed);
			this.watcher.Renamed += new RenamedEventHandler(this.watcher_Changed);
			this.watcher.EnableRaisingEvents = true;
		}

		private void watcher_Changed(object sender, FileSystemEventArgs e)
		{
			// Watcher events arrive off the UI thread, so the handler re-posts itself to the
			// dispatcher with the same arguments and does its work there.
			if (!base.Dispatcher.CheckAccess())
			{
				base.Dispatcher.BeginInvoke(new UC_PhotoViewer.dele_watcher_Changed(this.watcher_Changed), new object[]
				{
					sender,
					e
				});
				return;
			}
			// The combo is re-listed first, so added or removed subfolders are known before the
			// current one is reloaded.
			this.ListDirectories(this._strRootDir);
			this.LoadImages();
		}

		public bool LoadImages()
		{
			// If the current subfolder has vanished, _strDirName is reset to the default and the
			// combo is re-listed. If that folder is missing too, the view is cleared and false is
			// returned.
			if (Directory.Exists(this._strRootDir + this._strDirName))
			{
				return this.LoadImages(this._strRootDir + this._strDirName);
			}
			this._strDirName = "\\Image Capture";
			this.ListDirectories(this._strRootDir);
			if (!Directory.Exists(this._strRootDir + this._strDirName))
			{
				this.clearAll();
				return false;
			}
			return this.LoadImages(this._strRootDir + this._strDirName);
		}

		private void clearAll()
		{
			// Image sources are nulled before the children are removed, then a full collection is
			// forced to release decoded bitmaps promptly.
			this.imgBox.Source = null;
			this.fileLabel.Content = "";
			foreach (UIElement uIElement in this.thumbPanel.Children)
			{
				if (uIElement is UC_ImageThumbnail)
				{
					(uIElement as UC_ImageThumbnail).thumbImage.Source = null;
				}
			}
			this.thumbPanel.Children.Clear();
			GC.Collect();
		}

		private bool LoadImages(string path)
		{
			if (this.myThread != null && this.myThread.IsAlive)
			{
				this.myThread.Abort();
				this.myThread.Join();
			}
			if (this.myThread2 != null && this.myThread2.IsAlive)
			{
				this.myThread2.Abort();
				this.myThread2.Join();
			}
			// This list only decides whether there is anything to show; ReadImage lists the folder
			// again from _strRootDir + _strDirName.
			string[] files = this.GetFiles(path, this._strFileExtension, SearchOption.TopDirectoryOnly);
			if (files.Length == 0)
			{
				this.clearAll();
				return false;
			}
			// ReadImage, started off the UI thread, only posts itself to the dispatcher, so the
			// thumbnails are actually built on the UI thread.
			this.myThread = new Thread(new ThreadStart(this.ReadImage));
			this.myThread.Start();
			base.InvalidateVisual();
			// Blocks the calling thread for 300 ms before the timer is set up.
			Thread.Sleep(300);
			// A timer still ticking from an earlier load is reused instead of creating a second
			// one.
			if (this.dispatcherTimer == null)
			{
				this.dispatcherTimer = new System.Windows.Threading.DispatcherTimer();
				this.dispatcherTimer.Tick += delegate(object local_sender, EventArgs local_e)
				{
					this.dispatcherTimer_Tick(local_sender, local_e);
				};
				this.dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 100);
				this.dispatcherTimer.Start();
			}
			return true;
		}

		private void dispatcherTimer_Tick(object sender, EventArgs e)
		{
			this.LoadFileImage();
		}

		private void ListDirectories(string parentPath)
		{
			string[] directories = Directory.GetDirectories(parentPath);
			this.cbSelectDir.Items.Clear();
			for (int i = 0; i < directories.Length; i++)
			{
				// Keeps only the folder name by dropping the parent path and one separator, e.g.
				// parent "D:\Root" and "D:\Root\Image Capture" give "Image Capture".
				string item = directories[i].Substring(parentPath.Length + 1);
				this.cbSelectDir.Items.Add(item);
			}
			// Reselects the entry equal to _strDirName without its backslash, compared
			// case-sensitively; with no match, the selection stays as Clear left it.
			for (int j = 0; j < this.cbSelectDir.Items.Count; j++)
			{
				if (string.Compare(this._strDirName.Substring(1), this.cbSelectDir.Items[j].ToString()) == 0)
				{
					this.cbSelectDir.SelectedIndex = j;
				}
			}
		}

		private string[] GetFiles(string folderPath, string filter, SearchOption searchOption)
		{
			ArrayList arrayList = new ArrayList();
			string[] array = filter.Split(new char[]
			{
				'|'
			});
			for (int i = 0; i < array.Length; i++)
			{
				arrayList.AddRange((from d in Directory.GetFiles(folderPath, array[i], searchOption)
				orderby new FileInfo(d).CreationTime descending
				select d).ToArray<string>());
			}
			// The merged list is sorted again, so JPG and PNG files interleave by creation time,
			// newest first, rather than being grouped by type.
			return ((string[])arrayList.ToArray(typeof(string))).OrderByDescending(d => new FileInfo(d).CreationTime).ToArray();
		}

		private void LoadFileImage()
		{
			// Does nothing while hidden; the timer keeps ticking until the control is visible and
			// every thumbnail has a bitmap.
			if (this.Visibility == Visibility.Visible)
			{
				try
				{
					bool flag = false;
					if (!base.Dispatcher.CheckAccess())
					{
						base.Dispatcher.BeginInvoke(new UC_PhotoViewer.dele_LoadFileImage(this.LoadFileImage), new object[0]);
					}
					else
					{
						// Loads at most one bitmap per tick: the first thumbnail with a path but
						// no image. Example: 4 files take 4 ticks, and the fifth tick finds none
						// and stops the timer. Every child is cast to UC_ImageThumbnail here.
						foreach (UC_ImageThumbnail uC_ImageThumbnail in this.thumbPanel.Children)
						{
							if (uC_ImageThumbnail.Tag != null && uC_ImageThumbnail.thumbImage.Source == null)
							{
								BitmapSource thumbImage = wpf_lib.ImageAPI.BitmapFromPath(uC_ImageThumbnail.Tag.ToString());
								uC_ImageThumbnail.setThumbImage(thumbImage);
								// When the first (newest) thumbnail gets its bitmap, a synthetic
								// left MouseDown is raised on it. WPF turns this into
								// MouseLeftButtonDown, so imageThumb_MouseLeftButtonDown selects
								// the thumbnail and shows it large.
								if (uC_ImageThumbnail == this.thumbPanel.Children[0])
								{
									this.thumbPanel.Children[0].RaiseEvent(new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left)
									{
										RoutedEvent = Mouse.MouseDownEvent,
										Source = this.thumbPanel.Children[0]
									});
									(this.thumbPanel.Children[0] as UC_ImageThumbnail).BringIntoView();
								}
								flag = true;
								break;
							}
						}
						// The timer is stopped and dropped only after a pass that found nothing to
						// load; an exception in a pass is ignored and the next tick runs as usual.
						if (!flag && this.dispatcherTimer != null && this.dispatcherTimer.IsEnabled)
						{
							this.dispatcherTimer.Stop();
							this.dispatcherTimer = null;
						}
					}
				}
				catch (Exception)
				{
				}
			}
		}

		private void ReadImage()
		{
			// Works only on the UI thread while visible; from any other thread it posts itself to
			// the dispatcher and returns.
			if (!base.Dispatcher.CheckAccess() || this.Visibility == Visibility.Visible)
			{
				try
				{
					if (!base.Dispatcher.CheckAccess())
					{
						base.Dispatcher.BeginInvoke(new UC_PhotoViewer.dele_readImage(this.ReadImage), new object[0]);
					}
					else
					{
						// Rebuilds the panel from empty: one bitmap-less thumbnail per file in
						// GetFiles order, with the full path in Tag, for LoadFileImage to fill
						// later.
						this.clearAll();
						string[] files = this.GetFiles(this._strRootDir + this._strDirName, this._strFileExtension, SearchOption.TopDirectoryOnly);
						for (int i = 0; i < files.Length; i++)
						{
							try
							{
								UC_ImageThumbnail uC_ImageThumbnail = new UC_ImageThumbnail();
								GC.Collect();
								uC_ImageThumbnail.Tag = files[i];
								uC_ImageThumbnail.MouseLeftButtonDown += new MouseButtonEventHandler(this.imageThumb_MouseLeftButtonDown);
								this.thumbPanel.Children.Add(uC_ImageThumbnail);
								this.thumbPanel.InvalidateVisual();
							}
							catch (Exception ex)
							{
								Console.WriteLine(ex.ToString());
							}
						}
					}
				}
				catch (Exception)
				{
				}
			}
		}

		private void imageThumb_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// Single selection: every thumbnail is cleared before the clicked one is marked. The
			// preview reuses the thumbnail's source, so it stays empty until that bitmap is
			// loaded.
			foreach (UC_ImageThumbnail uC_ImageThumbnail in this.thumbPanel.Children)
			{
				uC_ImageThumbnail.IsSelected = false;
			}
			(sender as UC_ImageThumbnail).IsSelected = true;
			this.imgBox.Source = (sender as UC_ImageThumbnail).thumbImage.Source;
			this.fileLabel.Content = ((sender as UC_ImageThumbnail).Tag as string);
		}

		private void cbSelectDir_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			try
			{
				// An index of -1, as after ListDirectories clears the items, is ignored; otherwise
				// the chosen name becomes _strDirName and that folder is reloaded.
				if (this.cbSelectDir.SelectedIndex != -1)
				{
					this._strDirName = "\\" + this.cbSelectDir.Items[this.cbSelectDir.SelectedIndex].ToString();
					this.LoadImages();
				}
			}
			catch (Exception)
			{
			}
		}

		private void nextBtn_Click(object sender, RoutedEventArgs e)
		{
			// Selects the thumbnail after the first selected one through the same synthetic
			// MouseDown; on the last thumbnail, or with none selected, nothing changes.
			for (int i = 0; i < this.thumbPanel.Children.Count; i++)
			{
				if (this.thumbPanel.Children[i] is UC_ImageThumbnail)
				{
					if ((this.thumbPanel.Children[i] as UC_ImageThumbnail).IsSelected)
					{
						if (i != this.thumbPanel.Children.Count - 1)
						{
							(this.thumbPanel.Children[i + 1] as UC_ImageThumbnail).RaiseEvent(new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left)
							{
								RoutedEvent = Mouse.MouseDownEvent,
								Source = this.thumbPanel.Children[i + 1] as UC_ImageThumbnail
							});
							(this.thumbPanel.Children[i + 1] as UC_ImageThumbnail).BringIntoView();
						}
						return;
					}
				}
			}
		}

		/// <summary>
		/// Works like nextBtn_Click in reverse; the first thumbnail has no predecessor, so nothing
		/// happens there.
		/// </summary>
		private void preBtn_Click(object sender, RoutedEventArgs e)
		{
			for (int i = 0; i < this.thumbPanel.Children.Count; i++)
			{
				if (this.thumbPanel.Children[i] is UC_ImageThumbnail)
				{
					if ((this.thumbPanel.Children[i] as UC_ImageThumbnail).IsSelected)
					{
						if (i != 0)
						{
							(this.thumbPanel.Children[i - 1] as UC_ImageThumbnail).RaiseEvent(new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left)
							{
								RoutedEvent = Mouse.MouseDownEvent,
								Source = this.thumbPanel.Children[i - 1] as UC_ImageThumbnail
							});
							(this.thumbPanel.Children[i - 1] as UC_ImageThumbnail).BringIntoView();
						}
						return;
					}
				}
			}
		}

		private void delBtn_Click(object sender, RoutedEventArgs e)
		{
			// Watcher events are paused so the deletion does not trigger a full reload; the
			// thumbnail is removed by hand instead.
			if (this.watcher != null)
				this.watcher.EnableRaisingEvents = false;
			for (int i = 0; i < this.thumbPanel.Children.Count; i++)
			{
				if (this.thumbPanel.Children[i] is UC_ImageThumbnail)
				{
					if ((this.thumbPanel.Children[i] as UC_ImageThumbnail).IsSelected)
					{
						string text = (this.thumbPanel.Children[i] as UC_ImageThumbnail).Tag as string;
						if (!File.Exists(text))
						{
							break;
						}
						// Moves the file to the Recycle Bin, with a dialog only on error.
						Microsoft.VisualBasic.FileIO.FileSystem.DeleteFile(text, Microsoft.VisualBasic.FileIO.UIOption.OnlyErrorDialogs, Microsoft.VisualBasic.FileIO.RecycleOption.SendToRecycleBin);
						this.last_selected_index = i;
						this.thumbPanel.Children.Remove(this.thumbPanel.Children[i]);
						this.imgBox.Source = null;
						if (this.thumbPanel.Children.Count == 0)
						{
							break;
						}
						// The same index now holds the following image, and deleting the last one
						// steps back. Example: with 3 thumbnails, deleting index 2 leaves a count
						// of 2, so index 1 is selected.
						if (this.last_selected_index == this.thumbPanel.Children.Count)
						{
							this.last_selected_index = this.thumbPanel.Children.Count - 1;
						}
						(this.thumbPanel.Children[this.last_selected_index] as UC_ImageThumbnail).RaiseEvent(new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left)
						{
							RoutedEvent = Mouse.MouseDownEvent,
							Source = this.thumbPanel.Children[this.last_selected_index] as UC_ImageThumbnail
						});
						(this.thumbPanel.Children[this.last_selected_index] as UC_ImageThumbnail).BringIntoView();
						break;
					}
				}
			}
			// Waits 100 ms with events still off before the watcher is turned back on.
			Thread.Sleep(100);
			if (this.watcher != null)
				this.watcher.EnableRaisingEvents = true;
		}

		private void RaiseSelectEvent(int i)
		{
			// Clamps an index past the end to the last thumbnail; an empty panel gives -1 and
			// nothing is raised.
			if (i >= this.thumbPanel.Children.Count)
			{
				i = this.thumbPanel.Children.Count - 1;
			}
			if (i >= 0)
			{
				(this.thumbPanel.Children[i] as UC_ImageThumbnail).RaiseEvent(new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left)
				{
					RoutedEvent = Mouse.MouseDownEvent,
					Source = this.thumbPanel.Children[i] as UC_ImageThumbnail
				});
			}
		}

		private void importBtn_Click(object sender, RoutedEventArgs e)
		{
			if (this.importBtn.ContextMenu != null)
			{
				this.importBtn.ContextMenu.PlacementTarget = this.importBtn;
				this.importBtn.ContextMenu.IsOpen = true;
			}
		}

		private void menuImportToWhiteboard_Click(object sender, RoutedEventArgs e)
		{
			string selectedItemPath = this.getSelectedItemPath();
			this.importToWhich(selectedItemPath, BACKGROUND_MODE.WHITEBOARD);
		}

		private void menuImportToDesktop_Click(object sender, RoutedEventArgs e)
		{
			string selectedItemPath = this.getSelectedItemPath();
			this.importToWhich(selectedItemPath, BACKGROUND_MODE.TRANSPARENT);
		}

		private void importToWhich(string filePath, BACKGROUND_MODE toWhichMode)
		{
			// With an existing file, the callback (if set) gets the path and mode, and the viewer
			// hides itself. With no selection the path is "", FileInfo throws ArgumentException,
			// and the catch means no message appears.
			if (filePath != "" && File.Exists(filePath))
			{
				if (this.importImage != null)
				{
					this.importImage(filePath, toWhichMode);
				}
				this.Visibility = Visibility.Hidden;
				return;
			}
			try
			{
				MessageBox.Show(new FileInfo(filePath).Name + " is not existed.");
			}
			catch (Exception)
			{
			}
		}

		private string getSelectedItemPath()
		{
			for (int i = 0; i < this.thumbPanel.Children.Count; i++)
			{
				if (this.thumbPanel.Children[i] is UC_ImageThumbnail && (this.thumbPanel.Children[i] as UC_ImageThumbnail).IsSelected)
				{
					return (this.thumbPanel.Children[i] as UC_ImageThumbnail).Tag.ToString();
				}
			}
			return "";
		}

		private void collapseBtn_Click(object sender, RoutedEventArgs e)
		{
			// Hiding also runs clearAll through the IsVisibleChanged handler.
			this.Visibility = Visibility.Hidden;
		}
	}
}
