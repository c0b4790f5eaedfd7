/*
 * Provides the extra panel in the save dialog that records the chosen file type and board range in
 * a string dictionary, which the caller reads through ExportAsInfo. The dialog must set ParentDlg
 * before Loaded, and its Tag must hold the board count. On load the panel fills both board lists,
 * listens for filter changes and starts in current-board jpg mode. After that, the radio buttons
 * and combo boxes keep the dictionary in step with the user's choices.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using WpfCustomFileDialog;
using System.Windows.Interop;

namespace com.dormetro.Annotator
{
    /// <summary>
    /// Interaction logic for TargetControl.xaml
    /// </summary>
    public partial class TargetControl : UserControl, IWindowExt
    {
        /// <summary>
        /// The constructor seeds all four keys, so the handlers only overwrite existing entries and
        /// never add new ones.
        /// </summary>
        private Dictionary<string, string> m_exportAsInfo;
        private delegate void deleSetTotal(int totalNum);
        private int m_total;
        public static ResourceDictionary myResourceDic = new ResourceDictionary();

        private void Control_Loaded(object sender, RoutedEventArgs e)
        {
            _parentDlg.FileDlgDefaultViewMode = (WpfCustomFileDialog.NativeMethods.FolderViewMode)28715;
            SaveFileDialog<TargetControl> dlgStrong = _parentDlg as SaveFileDialog<TargetControl>;

            _parentDlg.EventFilterChanged += new FilterChangedEventHandler(_parentDlg_EventFilterChanged);
            
            // Throws when the dialog is not a SaveFileDialog<TargetControl>, because dlgStrong is
            // then null, or when Tag is not a boxed int.
            int total = (int)dlgStrong.Tag;  
            setTotal(total);

            // Runs after setTotal because its combo selections fire boardIndex_SelectionChanged,
            // which sets SaveRange to partial; checking rangeCurrent sets it back to current.
            rangeCurrent.IsChecked = true;
            _parentDlg_EventFilterChanged(null, 1);

        }

        private void setTotal(int totalNum)
        {
            // When called from another thread, re-invokes itself on the UI thread, since the combo
            // boxes can only be touched there.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new deleSetTotal(setTotal), new object[] { totalNum });
                return;
            }

            boardFromIndex.Items.Clear();
            boardToIndex.Items.Clear();

            for (int i = 1; i <= totalNum; i++)
            {
                boardFromIndex.Items.Add(i.ToString());
                boardToIndex.Items.Add(i.ToString());
            }
            boardFromIndex.SelectedIndex = 0;
            // With 3 boards, both lists hold 1 to 3, From selects 1 and To selects 3; with 0
            // boards, To gets index -1, which means no selection.
            boardToIndex.SelectedIndex = totalNum - 1;

            m_total = totalNum;
        }

        public TargetControl()
        {
            m_exportAsInfo = new Dictionary<string, string>();
            m_exportAsInfo.Add("FileType", "jpg");
            m_exportAsInfo.Add("SaveRange", "current");
            m_exportAsInfo.Add("SaveRangeFrom", "1");
            m_exportAsInfo.Add("SaveRangeTo", "1");

            InitializeComponent();
            this.Resources = myResourceDic;
        }

        private void _parentDlg_EventFilterChanged(IFileDlgExt sender, int index)
        {
            // Filter indexes 1, 2 and 3 map to jpg, pdf and iwa; any other index leaves FileType
            // and the range controls unchanged.
            if (index == 1) //jpg
            {
                m_exportAsInfo["FileType"] = "jpg";
                rangeAll.IsEnabled = false;
                rangePartial.IsEnabled = false;
                rangeCurrent.IsChecked = true;
            }
            else if (index == 2) //pdf
            {
                m_exportAsInfo["FileType"] = "pdf";
                rangeAll.IsEnabled = true;
                rangePartial.IsEnabled = true;
            }
            else if(index == 3) //iwa
            {
                m_exportAsInfo["FileType"] = "iwa";
                rangeAll.IsEnabled = false;
                rangePartial.IsEnabled = false;
                rangeCurrent.IsChecked = true;
            }
            // A single board leaves nothing to choose, so this forces the current range whatever
            // the file type.
            if (m_total == 1)
            {
                rangeAll.IsEnabled = false;
                rangePartial.IsEnabled = false;
                rangeCurrent.IsChecked = true;
            }
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            // An unset Height or Width is NaN and fails the comparison, so only explicit sizes
            // replace the bounds the parent offers.
            if (this.Height > 0 && this.Width > 0)
            {
                arrangeBounds.Height = this.Height;
                arrangeBounds.Width = this.Width;
            }
            return base.ArrangeOverride(arrangeBounds);
        }

        #region IWindowExt Members

        public HwndSource Source
        {
            set 
            {
                this._source = value;
            }
        }

        public IFileDlgExt ParentDlg
        {
            set
            {
                this._parentDlg = value;
            }
        }

        private HwndSource _source;
        private IFileDlgExt _parentDlg;

        #endregion

        public Dictionary<string, string> ExportAsInfo
        {
            get { return this.m_exportAsInfo; }
        }
        
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            if ((sender as RadioButton).Name == "rangeAll")
            {
                this.m_exportAsInfo["SaveRange"] = "all";
            }
            else if ((sender as RadioButton).Name == "rangeCurrent")
            {
                this.m_exportAsInfo["SaveRange"] = "current";
            }
            else if ((sender as RadioButton).Name == "rangePartial")
            {
                this.m_exportAsInfo["SaveRange"] = "partial";
                // Skips the copy if the combo boxes do not exist yet; otherwise it stores their
                // current selections as the partial range.
                if (boardFromIndex != null && boardToIndex != null)
                {
                    this.m_exportAsInfo["SaveRangeFrom"] = (boardFromIndex.SelectedIndex + 1).ToString();
                    this.m_exportAsInfo["SaveRangeTo"] = (boardToIndex.SelectedIndex + 1).ToString();
                }
            }
        }

        private void boardIndex_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Any board pick switches to the partial range; the stored value is the selected index
            // plus one, so index 0 becomes board 1.
            rangePartial.IsChecked = true;
            if ((sender as ComboBox).Name == "boardFromIndex")
            {
                this.m_exportAsInfo["SaveRangeFrom"] = (boardFromIndex.SelectedIndex + 1).ToString();
            }
            else if ((sender as ComboBox).Name == "boardToIndex")
            {
                this.m_exportAsInfo["SaveRangeTo"] = (boardToIndex.SelectedIndex + 1).ToString();
            }
        }
    }
}
