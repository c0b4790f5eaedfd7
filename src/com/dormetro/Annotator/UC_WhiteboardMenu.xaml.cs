/*
 * A whiteboard toolbar that passes its button clicks to the host through the btnClick delegate and
 * shows a thumbnail list of boards, hidden at first. Opening the list sends REFRESH_THUMB to the
 * host. refreshThumb rebuilds the list with one tile per bitmap the caller passes, and clicking a
 * tile sends its index back through SetWhiteboardUsing. Both delegates start null and must be set
 * before the user can click.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace com.dormetro.Annotator
{
    /// <summary>
    /// Interaction logic for UC_WhiteboardMenu.xaml
    /// </summary>
    public partial class UC_WhiteboardMenu : UserControl
    {

        public dele_btnClick btnClick = null;
        public delegate void dele_btnClick(UC_WhiteboardMenu_Btn btnType);

        public dele_setWhiteboardUsing SetWhiteboardUsing = null;
        public delegate void dele_setWhiteboardUsing(int wb_index);

        /// <summary>
        /// The index marked selected, as last passed to refreshThumb; clicking a thumbnail does not
        /// change it here.
        /// </summary>
        public int now_showIndex = 0;

        public UC_WhiteboardMenu()
        {
            this.InitializeComponent();

            thumbCanvas.Visibility = System.Windows.Visibility.Hidden;
        }

        private void add_Click(object sender, RoutedEventArgs e)
        {
            // Closes the thumbnail list before asking for a new board; the other buttons leave the
            // list as it is.
            thumbCanvas.Visibility = System.Windows.Visibility.Hidden;
            btnClick(UC_WhiteboardMenu_Btn.ADD);
            e.Handled = true;
        }


        private void remove_Click(object sender, RoutedEventArgs e)
        {
            btnClick(UC_WhiteboardMenu_Btn.REMOVE);
            e.Handled = true;
        }

        private void import_Click(object sender, RoutedEventArgs e)
        {
            btnClick(UC_WhiteboardMenu_Btn.IMPORT);
            e.Handled = true;
        }

        private void export_Click(object sender, RoutedEventArgs e)
        {
            btnClick(UC_WhiteboardMenu_Btn.EXPORT);
            e.Handled = true;
        }

        private void showListBtn_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Toggles the list: Hidden or Collapsed opens it, and Visible closes it.
            if (thumbCanvas.Visibility == System.Windows.Visibility.Hidden ||
                thumbCanvas.Visibility == System.Windows.Visibility.Collapsed)
            {
                thumbCanvas.Visibility = Visibility.Visible;
                btnClick(UC_WhiteboardMenu_Btn.REFRESH_THUMB);      //popup the page list before the page list have already refreshed.
            }
            else
            {
                thumbCanvas.Visibility = System.Windows.Visibility.Hidden;
            }
            e.Handled = true;
        }

        public void refreshThumb(List<System.Drawing.Bitmap> listBmp, int showIndex)
        {
            now_showIndex = showIndex;

            // Old tiles are dropped on each refresh, and Tag records each new tile's position so
            // that a click can report which board it shows.
            thumbPanel.Children.Clear();
            for (int i = 0; i < listBmp.Count; i++)
            {
                UC_WhiteboardThumbnail thumb = new UC_WhiteboardThumbnail();
                thumb.setThumbImage(wpf_lib.ImageAPI.BitmapToBitmapImage(listBmp[i]));
                thumb.MouseLeftButtonDown += new MouseButtonEventHandler(imageThumb_MouseLeftButtonDown);
                thumb.Tag = i;
                thumb.setLabel(this.FindResource("lang_Board").ToString() + " " + (i + 1).ToString());
                thumbPanel.Children.Add(thumb);

                // Example: with five bitmaps and showIndex 2, the third tile is selected and
                // scrolled into view and the counter reads "3 / 5". A showIndex outside 0..count-1
                // selects no tile but still shows in the counter.
                if (showIndex == i)
                {
                    thumb.IsSelected = true;
                    thumb.BringIntoView();
                }
                else
                {
                    thumb.IsSelected = false;
                }
            }


            boardCount.Content = (showIndex + 1).ToString() + " / " + listBmp.Count.ToString();
        }
        private void imageThumb_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The sender is the tile itself, so its Tag holds the board index set in refreshThumb.
            int wb_index = (int)((sender as UC_WhiteboardThumbnail).Tag);
            SetWhiteboardUsing(wb_index);
            e.Handled = true;
        }
    }
}
