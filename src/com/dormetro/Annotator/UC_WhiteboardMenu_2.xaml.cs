/*
 * A whiteboard control bar that forwards button presses to its host through the btnClick delegate
 * as UC_WhiteboardMenu_Btn values. It also shows a background-type picker and a thumbnail strip of
 * boards. Choosing a type in the picker first requests ADD and then calls set_wb_background, so
 * the host creates the board before its background is applied. refreshThumb rebuilds the strip
 * from a key-to-bitmap dictionary. Each thumbnail's Tag holds its position and wb_ID holds its
 * key, and checked states are carried across rebuilds by position. The delegates are called
 * without null checks, so the host assigns them before the user can click.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using com.dormetro.wpf_lib;

namespace com.dormetro.annotator {
    public partial class UC_WhiteboardMenu_2 : UserControl {
        /// <summary>
        /// Key of the board selected in the last refreshThumb; it keeps its old value if showIndex
        /// matched no entry.
        /// </summary>
        public string now_showWB_ID = "";
        public delegate void dele_btnClick(UC_WhiteboardMenu_Btn btnType);
        public delegate void dele_setWhiteboardUsing(int wb_index);
        public delegate void dele_set_wb_background(Object wb_bg);
        public dele_btnClick btnClick;
        public dele_set_wb_background set_wb_background;
        public dele_setWhiteboardUsing SetWhiteboardUsing;
        /// <summary>
        /// Position of the shown board as passed to the last refreshThumb call.
        /// </summary>
        public int now_showIndex;
        public UC_WhiteboardMenu_2() {
            InitializeComponent();
            thumbCanvas.Visibility = Visibility.Hidden;
            uc_WhiteBoardTypePicker.Visibility = Visibility.Hidden;

            // Picker selections come back through WB_type_click as the string name of the chosen
            // option.
            uc_WhiteBoardTypePicker.wb_type_Click = WB_type_click;
        }
        private void WB_type_click(Object type) {
            if ("wb_empty_type_select".Equals(type)) {
                uc_WhiteBoardTypePicker.Visibility = Visibility.Hidden;
                btnClick(UC_WhiteboardMenu_Btn.ADD);
                set_wb_background(iwb.BACKGROUND_TYPE.EMPTY);
            } else if ("wb_grid_type_select".Equals(type)) {
                uc_WhiteBoardTypePicker.Visibility = Visibility.Hidden;
                btnClick(UC_WhiteboardMenu_Btn.ADD);
                set_wb_background(iwb.BACKGROUND_TYPE.GRID);
            } else {
                // Any name not matched below still adds a board, but leaves its background unset.
                uc_WhiteBoardTypePicker.Visibility = Visibility.Hidden;
                btnClick(UC_WhiteboardMenu_Btn.ADD);
                switch ((string)type) {
                    case "wb_bg_color_1":
                        set_wb_background(iwb.BACKGROUND_TYPE.yellow);
                        break;
                    case "wb_bg_color_2":
                        set_wb_background(iwb.BACKGROUND_TYPE.black);
                        break;
                    case "wb_bg_color_3":
                        set_wb_background(iwb.BACKGROUND_TYPE.blue);
                        break;
                    case "wb_bg_color_4":
                        set_wb_background(iwb.BACKGROUND_TYPE.gray);
                        break;
                    case "wb_bg_color_5":
                        set_wb_background(iwb.BACKGROUND_TYPE.red);
                        break;
                    case "wb_bg_color_6":
                        set_wb_background(iwb.BACKGROUND_TYPE.green);
                        break;
                    case "wb_bg_color_7":
                        set_wb_background(iwb.BACKGROUND_TYPE.orange);
                        break;
                    case "wb_bg_color_8":
                        set_wb_background(iwb.BACKGROUND_TYPE.brown);
                        break;
                }
            }
        }
        private void add_Click(object sender, RoutedEventArgs e) {
            thumbCanvas.Visibility = Visibility.Hidden;
            if (uc_WhiteBoardTypePicker.Visibility == Visibility.Visible) {
                uc_WhiteBoardTypePicker.Visibility = Visibility.Hidden;
                e.Handled = true;
                return;
            }
            // Top-centre of the add button in allCanvas coordinates, used as the anchor for the
            // picker.
            Point p = add.TranslatePoint(new Point(add.ActualWidth / 2, 0), this.allCanvas);
            // Added only once, because an element can belong to a single panel and adding it again
            // would throw.
            if (!allCanvas.Children.Contains(uc_WhiteBoardTypePicker))
                allCanvas.Children.Add(uc_WhiteBoardTypePicker);

            // Padding places the picker centred on the anchor and 5 units above it, e.g. anchor
            // (200,300), picker 160x120 gives left 120, top 175.
            uc_WhiteBoardTypePicker.Padding = new Thickness(p.X - uc_WhiteBoardTypePicker.Width / 2, p.Y - uc_WhiteBoardTypePicker.Height - 5, 0, 0);
            uc_WhiteBoardTypePicker.Visibility = Visibility.Visible;
            e.Handled = true;
        }
        private void remove_Click(object sender, RoutedEventArgs e) {
            btnClick(UC_WhiteboardMenu_Btn.REMOVE);
            e.Handled = true;
        }
        private void import_Click(object sender, RoutedEventArgs e) {
            btnClick(UC_WhiteboardMenu_Btn.IMPORT);
            e.Handled = true;
        }
        private void export_Click(object sender, RoutedEventArgs e) {
            btnClick(UC_WhiteboardMenu_Btn.EXPORT);
            e.Handled = true;
        }

        private void showListBtn_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            // Collapsed counts as hidden too, so the first click always opens the strip and asks
            // the host for fresh thumbnails.
            if (thumbCanvas.Visibility == Visibility.Hidden || thumbCanvas.Visibility == Visibility.Collapsed) {
                thumbCanvas.Visibility = Visibility.Visible;
                btnClick(UC_WhiteboardMenu_Btn.REFRESH_THUMB);
            } else {
                thumbCanvas.Visibility = Visibility.Hidden;
            }
            e.Handled = true;
        }
        public void refreshThumb(System.Collections.Generic.Dictionary<string, System.Drawing.Bitmap> listBmp, int showIndex) {
            // Read before Clear, because the checked states live in the thumbnails that are about
            // to be removed.
            System.Collections.Generic.List<Object> checkedList = getCheckedList();
            now_showIndex = showIndex;
            thumbPanel.Children.Clear();
            int i = 0;
            // Thumbnails follow the dictionary's enumeration order, and that order sets each Tag
            // index.
            foreach (var item in listBmp) {
                UC_WhiteboardThumbnail uc_WhiteboardThumbnail = new UC_WhiteboardThumbnail();
                uc_WhiteboardThumbnail.setThumbImage(ImageAPI.BitmapToBitmapImage(item.Value));
                uc_WhiteboardThumbnail.MouseLeftButtonDown += imageThumb_MouseLeftButtonDown;
                uc_WhiteboardThumbnail.checkbox_action = refresh_quickTrashBtn;
                uc_WhiteboardThumbnail.Tag = i;
                // Labels are 1-based, e.g. the third entry reads "<lang_Board> 3".
                uc_WhiteboardThumbnail.setLabel(this.FindResource("lang_Board") + " " + (i + 1));
                uc_WhiteboardThumbnail.wb_ID = item.Key;
                // Tags are boxed ints and Contains compares them by value, so the check stays on
                // the position. If board 1 is removed, the board that moves into a checked slot
                // inherits the check.
                if (checkedList.Contains(uc_WhiteboardThumbnail.Tag))
                    uc_WhiteboardThumbnail.set_ThumbnailChecked(true);
                thumbPanel.Children.Add(uc_WhiteboardThumbnail);
                if (showIndex == i) {
                    uc_WhiteboardThumbnail.IsSelected = true;
                    uc_WhiteboardThumbnail.BringIntoView();
                    now_showWB_ID = item.Key;
                } else
                    uc_WhiteboardThumbnail.IsSelected = false;
                i++;
            }
            // Shows a 1-based position over the total, e.g. showIndex 2 with five boards gives "3
            // / 5".
            boardCount.Content = (showIndex + 1) + " / " + listBmp.Count.ToString();
            // Rebuilt thumbnails may carry restored checks, so the trash button state is
            // recomputed.
            refresh_quickTrashBtn();
        }

        private void imageThumb_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            // Tag is the position set in refreshThumb, so the host receives an index, not a board
            // key.
            int indexImg = (int)((sender as UC_WhiteboardThumbnail).Tag);
            SetWhiteboardUsing(indexImg);
            e.Handled = true;
        }

        private void Grid_MouseMove(object sender, MouseEventArgs e) {
            // Marks mouse moves as handled so they do not bubble to ancestor elements.
            e.Handled = true;
        }

        private void quickTrashcanBtn_Click(object sender, RoutedEventArgs e) {
            btnClick(UC_WhiteboardMenu_Btn.QUICK_REMOVE);
            e.Handled = true;
        }
        private void refresh_quickTrashBtn() {
            // Enabled as soon as one checked thumbnail is found; disabled only when none is
            // checked.
            foreach (var item in thumbPanel.Children) {
                if ((item as UC_WhiteboardThumbnail).ThumbnailChecked()) {
                    quickTrashcanBtn.IsEnabled = true;
                    return;
                }
            }
            quickTrashcanBtn.IsEnabled = false;
        }
        /// <summary>
        /// Returns the Tag positions of checked thumbnails in panel order; the list is empty when
        /// nothing is checked.
        /// </summary>
        public System.Collections.Generic.List<Object> getCheckedList() {
            System.Collections.Generic.List<Object> checkedList =
                new System.Collections.Generic.List<object>();
            checkedList.Clear();
            for (int i = 0; i < thumbPanel.Children.Count; i++)
                if ((thumbPanel.Children[i] as UC_WhiteboardThumbnail).ThumbnailChecked())
                    checkedList.Add((thumbPanel.Children[i] as UC_WhiteboardThumbnail).Tag);
            return checkedList;
        }

        /// <summary>
        /// Same as getCheckedList, but returns the whiteboard keys, which stay valid even if
        /// positions shift.
        /// </summary>
        public System.Collections.Generic.List<Object> getCheckedList_ID() {
            System.Collections.Generic.List<Object> checkedList =
                new System.Collections.Generic.List<object>();
            checkedList.Clear();
            for (int i = 0; i < thumbPanel.Children.Count; i++)
                if ((thumbPanel.Children[i] as UC_WhiteboardThumbnail).ThumbnailChecked())
                    checkedList.Add((thumbPanel.Children[i] as UC_WhiteboardThumbnail).wb_ID);
            return checkedList;
        }
    }
}
