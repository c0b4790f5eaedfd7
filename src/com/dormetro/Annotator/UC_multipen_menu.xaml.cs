/*
 * Holds the multipen menu: frame-count blocks, trash, import, export, copy and restore buttons,
 * each of which only reports to callbacks the owning code assigns. Clicks on the 2-, 3- and
 * 4-frame blocks go out through prompt_switchFrame rather than changing state, so the owner
 * decides whether to call switchFrame, which recolors the blocks and then raises changeFrameMode.
 * Enabling or disabling the control shows or hides a mask over it, and the restore button starts
 * disabled and is disabled again on every frame switch.
 */
using com.dormetro.wpf_lib;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace com.dormetro.Annotator
{
    /// <summary>
    /// UC_multipen_menu.xaml 的互動邏輯
    /// </summary>
    public partial class UC_multipen_menu : UserControl
    {
        /// <summary>
        /// Each callback field is optional; every handler that invokes one checks it for null and
        /// does nothing when it is unset.
        /// </summary>
        public dele_changeFrameMode changeFrameMode;
        public dele_trashCanClick trashCanClick;
        public dele_importFileClick importFileClick;
        public dele_exportClick exportClick;
        public dele_copyClick copyClick;
        public dele_restoreClick restoreClick;

        /// <summary>
        /// Receives the requested frame count from a block click; the block highlight only changes
        /// if the owner then calls switchFrame.
        /// </summary>
        public dele_prompt_switchFrame prompt_switchFrame;

        /// <summary>
        /// Opaque black marks unselected frame blocks; the grey below marks the selected one.
        /// </summary>
        private static Color frameBlockBackColor = Color.FromArgb(255, 0, 0, 0);
        private static Color frameBlockSelectedColor = Color.FromArgb(255, 114, 114, 114);

        public UC_multipen_menu()
        {
            InitializeComponent();

            // Keeps the mask overlay in step with IsEnabled whenever the owner toggles it.
            this.IsEnabledChanged += UC_multipen_menu_IsEnabledChanged;
            restore.IsEnabled = false; //false by default

        }

        private void UC_multipen_menu_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.IsEnabled == true)
            {
                disableMask.Visibility = Visibility.Hidden;
                disableMaskRect.Visibility = Visibility.Hidden;
            }
            else
            {
                disableMask.Visibility = Visibility.Visible;
                disableMaskRect.Visibility = Visibility.Visible;
            }
        }



        private void twoFrameBlock_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (prompt_switchFrame != null)
            {
                prompt_switchFrame(2);
            }
        }

        private void threeFrameBlock_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (prompt_switchFrame != null)
            {
                prompt_switchFrame(3);
            }
        }

        private void fourFrameBlock_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (prompt_switchFrame != null)
            {
                prompt_switchFrame(4);
            }
        }


        /// <summary>
        /// Disables restore first, even for out-of-range input; then for 2 to 4 it highlights the
        /// matching block, dims the other two, and reports the count. For example switchFrame(3)
        /// greys threeFrameBlock, blacks the others and calls changeFrameMode(3), while
        /// switchFrame(5) only disables restore.
        /// </summary>
        public void switchFrame(int frameCount)
        {
            restore.IsEnabled = false; //false by default

            if ((frameCount >= 2) && (frameCount <= 4))
            {
                if (frameCount == 2)
                {
                    twoFrameBlock.Fill = new SolidColorBrush(frameBlockSelectedColor);
                    threeFrameBlock.Fill = new SolidColorBrush(frameBlockBackColor);
                    fourFrameBlock.Fill = new SolidColorBrush(frameBlockBackColor);
                }
                else if (frameCount == 3)
                {
                    twoFrameBlock.Fill = new SolidColorBrush(frameBlockBackColor);
                    threeFrameBlock.Fill = new SolidColorBrush(frameBlockSelectedColor);
                    fourFrameBlock.Fill = new SolidColorBrush(frameBlockBackColor);
                }
                else if (frameCount == 4)
                {
                    twoFrameBlock.Fill = new SolidColorBrush(frameBlockBackColor);
                    threeFrameBlock.Fill = new SolidColorBrush(frameBlockBackColor);
                    fourFrameBlock.Fill = new SolidColorBrush(frameBlockSelectedColor);
                }

                if (changeFrameMode != null)
                {
                    changeFrameMode(frameCount);
                }
            }
        }

        /// <summary>
        /// Unlike export, copy and restore, this click is not marked handled, so it keeps bubbling
        /// to ancestors.
        /// </summary>
        private void trashCan_Click(object sender, RoutedEventArgs e)
        {
            if (trashCanClick != null)
            {
                trashCanClick();
            }
        }

        private void import_Click(object sender, RoutedEventArgs e)
        {
            if (importFileClick != null)
            {
                // Tells the import callback that the target is multipen mode.
                importFileClick(AnnotatorMode.MultipenMode);
            }
        }

        private void export_Click(object sender, RoutedEventArgs e)
        {
            if (exportClick != null)
            {
                exportClick();
            }
            // Marking the routed Click handled stops it bubbling to ancestor elements after the
            // callback runs.
            e.Handled = true;
        }

        private void copy_Click(object sender, RoutedEventArgs e)
        {
            if (copyClick != null)
            {
                copyClick();
            }
            e.Handled = true;
        }

        private void restore_Click(object sender, RoutedEventArgs e)
        {
            if (restoreClick != null)
            {
                restoreClick();
            }
            e.Handled = true;
        }

        public delegate void dele_changeFrameMode(int frameCount);
        public delegate void dele_copyClick();
        public delegate void dele_exportClick();
        public delegate void dele_importFileClick(AnnotatorMode targetMode);
        public delegate void dele_prompt_switchFrame(int frameCount);
        public delegate void dele_restoreClick();
        public delegate void dele_trashCanClick();
    }
}
