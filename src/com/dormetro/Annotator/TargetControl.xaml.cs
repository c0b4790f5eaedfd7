/*
 * Extra panel inside a custom save dialog for export, exposing its choices through ExportAsInfo.
 * On load it takes the board count from the dialog's Tag and fills the From and To lists with 1 to
 * that count. Filter 1 (jpg) and 3 (iwa) force the current board, 2 (pdf) also allows all or
 * partial ranges, and a single board always forces current. Radio buttons and list selections
 * write SaveRange, SaveRangeFrom and SaveRangeTo, with board numbers as 1-based strings.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using WpfCustomFileDialog;
using Microsoft.Win32;

namespace com.dormetro.annotator
{
    public partial class TargetControl : UserControl, IWindowExt
    {
        
        delegate void deleSetTotal(int totalNum);
        /// <summary>
        /// Keys FileType, SaveRange, SaveRangeFrom and SaveRangeTo, with defaults that match the
        /// jpg filter and current board set on load.
        /// </summary>
        Dictionary<string, string> m_exportAsInfo;
        public TargetControl()
        {
            m_exportAsInfo = new Dictionary<string,string>();
            m_exportAsInfo.Add("FileType", "jpg");
            m_exportAsInfo.Add("SaveRange", "current");
            m_exportAsInfo.Add("SaveRangeFrom", "1");
            m_exportAsInfo.Add("SaveRangeTo", "1");
            
            InitializeComponent();
            
            // Replaces the control's resources with the static shared dictionary, so every
            // instance sees whatever has been put into myResourceDic.
            this.Resources = myResourceDic;
        }

        public static ResourceDictionary myResourceDic = new ResourceDictionary();
        private void Control_Loaded(object sender, RoutedEventArgs e)
        {
            // ParentDlg must be assigned before Loaded, and the dialog's Tag must hold a boxed int
            // board count, or the cast below throws.
            _parentDlg.FileDlgDefaultViewMode = NativeMethods.FolderViewMode.List;
            SaveFileDialog<TargetControl> saveDialog = _parentDlg as SaveFileDialog<TargetControl>;
            _parentDlg.EventFilterChanged += new FilterChangedEventHandler(_parentDlg_EventFilterChanged);

            int updateNum = (int)saveDialog.Tag;

            setTotal(updateNum);
            rangeCurrent.IsChecked = true;
            // Applies the jpg rules as if filter 1 were chosen. It runs after setTotal so the
            // single-board check sees the real count.
            _parentDlg_EventFilterChanged(null, 1);
            
        }

        /// <summary>
        /// Runs again on the UI thread when called from another thread.
        /// </summary>
        void setTotal(int totalNum)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new deleSetTotal(setTotal), totalNum);
                return;
            }
            boardFromIndex.Items.Clear();
            boardToIndex.Items.Clear();
            // For example, totalNum 3 gives items "1", "2", "3", with From at index 0 and To at
            // index 2. A totalNum of 0 leaves both lists empty and To at -1.
            for (int i1 = 1; i1 <= totalNum; i1++)
            {
                boardFromIndex.Items.Add(i1.ToString());
                boardToIndex.Items.Add(i1.ToString());
            }
            boardFromIndex.SelectedIndex = 0;
            boardToIndex.SelectedIndex = totalNum - 1;
            m_total = totalNum;

        }

        /// <param name="sender">null</param>
        /// <param name="index">意義不大</param>
        void _parentDlg_EventFilterChanged(IFileDlgExt sender, int index)
        {
            // index is the 1-based filter position. Any other value keeps the old FileType, and
            // pdf leaves the checked range as it was.
            if (index == 1)  // jpg
            {
                
                m_exportAsInfo["FileType"] = "jpg";
                rangeAll.IsEnabled = false;
                rangePartial.IsEnabled = false;
                rangeCurrent.IsChecked = true;
            }
            else if (index == 2) // pdf
            {
                
                m_exportAsInfo["FileType"] = "pdf";
                rangeAll.IsEnabled = true;
                rangePartial.IsEnabled = true;

            }
            else if (index == 3)  //  iwa
            {
                
                m_exportAsInfo["FileType"] = "iwa";
                rangeAll.IsEnabled = false;
                rangePartial.IsEnabled = false;
                rangeCurrent.IsChecked = true;               
            }

            // With one board, all and partial mean the same as current, so they are disabled
            // whatever the file type.
            if (m_total == 1)
            {
                rangeAll.IsEnabled = false;
                rangePartial.IsEnabled = false;
                rangeCurrent.IsChecked = true;
            }
            
        }

        /// <summary>
        /// Uses the explicit size only when both are set. An unset size is NaN, NaN &gt; 0 is
        /// false, and so the given bounds are kept.
        /// </summary>
        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            if (this.Height > 0 && this.Width > 0)
            {
                arrangeBounds.Height = this.Height;
                arrangeBounds.Width = this.Width;
            }
            return base.ArrangeOverride(arrangeBounds);
        }

        /// <summary>
        /// Only stored by the setter; nothing here reads it.
        /// </summary>
        private HwndSource _source;
        /// <summary>
        /// 取得FileDialog的<see cref="T:System.Windows.Interop.HwndSource"/>實體
        /// </summary>
        public HwndSource Source { set { _source = value; } }

        private IFileDlgExt _parentDlg;
        /// <summary>
        /// 取得FileDialog的實體
        /// </summary>
        public IFileDlgExt ParentDlg { set { _parentDlg = value; } }

        public Dictionary<string,string> ExportAsInfo
        {
            get
            {
                return m_exportAsInfo;
            }
        }

        /// <summary>
        /// Board count from the last setTotal; it is 0 before that call.
        /// </summary>
        int m_total;
        

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            if ((sender as RadioButton).Name == "rangeAll")
            {
                m_exportAsInfo["SaveRange"] = "all";
            }
            else if ((sender as RadioButton).Name == "rangeCurrent")
            {
                m_exportAsInfo["SaveRange"] = "current";
            }
            else if ((sender as RadioButton).Name == "rangePartial")
            {
                m_exportAsInfo["SaveRange"] = "partial";

                // Guards against a Checked event raised during InitializeComponent, before the
                // lists may exist.
                if (boardFromIndex != null && boardToIndex != null)
                {
                    
                    // No selection gives SelectedIndex -1, which is stored as "0".
                    m_exportAsInfo["SaveRangeFrom"] = (boardFromIndex.SelectedIndex + 1).ToString();
                    m_exportAsInfo["SaveRangeTo"] = (boardToIndex.SelectedIndex + 1).ToString();
                }
                
            }
            
        }

        private void boardIndex_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Any selection change, including one made from code, switches to partial. That runs
            // RadioButton_Checked, which writes both ends before the branch below writes the
            // changed one again.
            rangePartial.IsChecked = true;

            if ((sender as ComboBox).Name  == "boardFromIndex")
            {
                m_exportAsInfo["SaveRangeFrom"] = (boardFromIndex.SelectedIndex + 1).ToString();
            }
            else if ((sender as ComboBox).Name == "boardToIndex")
            {
                m_exportAsInfo["SaveRangeTo"] = (boardToIndex.SelectedIndex + 1).ToString();
            }
        }



        
    }
}
