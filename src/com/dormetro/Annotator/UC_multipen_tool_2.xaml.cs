/*
 * A palette control that reports the user's choices through public delegate fields. Clicking a
 * colored ellipse or the eraser outlines that swatch and passes its color to setColor. Undo, redo,
 * clear and open-file presses go to undoFrame, redoFrame, frameTrashcan and importFileClick. The
 * pen button only toggles the color panel. The constructor fills the swatches from the static
 * colors, so reading a swatch's Fill later gives back one of those values.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
namespace com.dormetro.annotator
{
    /// <summary>
    /// Interaction logic for UC_multipen_tool_2.xaml
    /// </summary>
    public partial class UC_multipen_tool_2 : UserControl
    {
        /// <summary>
        /// These are public static values. A swatch's Color is copied when each control is
        /// constructed, so later changes to these fields don't reach swatches that already exist.
        /// </summary>
        public static Color color1 = Color.FromArgb(255, 226, 25, 33);
        public static Color color2 = Color.FromArgb(255, 0, 0, 0);
        public static Color color3 = Color.FromArgb(255, 0, 153, 204);
        public static Color color4 = Color.FromArgb(255, 118, 185, 0);
        /// <summary>
        /// The eraser is simply white sent through setColor. A receiver can't tell it apart from a
        /// white pen.
        /// </summary>
        public static Color eraserColor = Colors.White;
        public delegate void dele_setColor(Color color);
        /// <summary>
        /// Each callback is a plain delegate field, so assigning one replaces the previous handler.
        /// </summary>
        public dele_setColor setColor;
        public delegate void dele_undoFrame();
        public dele_undoFrame undoFrame;
        public delegate void dele_redoFrame();
        public dele_redoFrame redoFrame;
        public delegate void dele_frameTrashcan();
        public dele_frameTrashcan frameTrashcan;
        public delegate void dele_importFileClick(AnnotatorMode targetMode);
        public dele_importFileClick importFileClick;

        private SolidColorBrush transparentBrush = new SolidColorBrush(System.Windows.Media.Colors.Transparent);
        /// <summary>
        /// The grey stroke marks the selected swatch, and transparent clears the others. Only one
        /// swatch is outlined at a time.
        /// </summary>
        private SolidColorBrush nowUsingBrush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 75, 75, 75));

        private System.Windows.Media.ImageSource penIcon = (ImageSource)(new ImageSourceConverter()).ConvertFromString("pack://application:,,,/com.dormetro.annotator;component/image/multipen/drawingtool_menu_pen_mask.png");
        private System.Windows.Media.ImageSource eraserIcon = (ImageSource)(new ImageSourceConverter()).ConvertFromString("pack://application:,,,/com.dormetro.annotator;component/image/multipen/drawingtool_menu_eraser.png");
        private System.Windows.Media.ImageSource undoIcon = (ImageSource)(new ImageSourceConverter()).ConvertFromString("pack://application:,,,/com.dormetro.annotator;component/image/multipen/drawingtool_menu_undo.png");
        private System.Windows.Media.ImageSource redoIcon = (ImageSource)(new ImageSourceConverter()).ConvertFromString("pack://application:,,,/com.dormetro.annotator;component/image/multipen/drawingtool_menu_redo.png");
        private System.Windows.Media.ImageSource trashcanIcon = (ImageSource)(new ImageSourceConverter()).ConvertFromString("pack://application:,,,/com.dormetro.annotator;component/image/multipen/drawingtool_menu_clear.png");

        private System.Windows.Media.ImageSource undoDisableIcon = (ImageSource)(new ImageSourceConverter()).ConvertFromString("pack://application:,,,/com.dormetro.annotator;component/image/multipen/drawingtool_menu_undo_disable.png");
        private System.Windows.Media.ImageSource redoDisableIcon = (ImageSource)(new ImageSourceConverter()).ConvertFromString("pack://application:,,,/com.dormetro.annotator;component/image/multipen/drawingtool_menu_redo_disable.png");
        private System.Windows.Media.ImageSource trashcanDisableIcon = (ImageSource)(new ImageSourceConverter()).ConvertFromString("pack://application:,,,/com.dormetro.annotator;component/image/multipen/drawingtool_menu_clear_disable.png");

        public UC_multipen_tool_2()
        {
            InitializeComponent();
            this.redColor.Fill = new System.Windows.Media.SolidColorBrush(UC_multipen_tool_2.color1);
            this.blackColor.Fill = new System.Windows.Media.SolidColorBrush(UC_multipen_tool_2.color2);
            this.blueColor.Fill = new System.Windows.Media.SolidColorBrush(UC_multipen_tool_2.color3);
            this.greenColor.Fill = new System.Windows.Media.SolidColorBrush(UC_multipen_tool_2.color4);
        }

        public void change_color(System.Windows.Media.Color color)
        {

        }

        /// <summary>
        /// All the color ellipses share this handler. It first clears every stroke, including the
        /// eraser's, then outlines the sender. The sender must be an Ellipse whose Fill is a
        /// SolidColorBrush, since that brush's Color is what setColor receives.
        /// </summary>
        private void color_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            greenColor.Stroke = transparentBrush;
            blueColor.Stroke = transparentBrush;
            blackColor.Stroke = transparentBrush;
            redColor.Stroke = transparentBrush;
            whiteColor.Stroke = transparentBrush;

            (sender as System.Windows.Shapes.Ellipse).Stroke = nowUsingBrush;
            change_color(((sender as System.Windows.Shapes.Ellipse).Fill as SolidColorBrush).Color);

            if (setColor != null)
            {
                setColor.Invoke(((sender as System.Windows.Shapes.Ellipse).Fill as SolidColorBrush).Color);
            }
            e.Handled = true;
        }

        /// <summary>
        /// The panel toggles between Visible and Hidden. Hidden keeps its layout space, so the
        /// surrounding controls don't shift.
        /// </summary>
        private void penButton_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (colorTool.Visibility == Visibility.Visible)
            {
                colorTool.Visibility = Visibility.Hidden;
            }
            else
            {
                colorTool.Visibility = Visibility.Visible;
            }
            e.Handled = true;
        }

        /// <summary>
        /// This mirrors a swatch click, but it outlines whiteColor and sends eraserColor instead of
        /// reading a Fill.
        /// </summary>
        private void eraser_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            greenColor.Stroke = transparentBrush;
            blueColor.Stroke = transparentBrush;
            blackColor.Stroke = transparentBrush;
            redColor.Stroke = transparentBrush;
            whiteColor.Stroke = nowUsingBrush;
            change_color(eraserColor);
            if (setColor != null)
            {
                setColor.Invoke(eraserColor);
            }
            e.Handled = true;
        }

        private void undo_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The owner must assign undoFrame before the user can click undo, because it is called
            // without a null check. redoFrame and frameTrashcan below work the same way.
            undoFrame();
            e.Handled = true;
        }

        private void redo_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            redoFrame();
            e.Handled = true;
        }

        private void trashcan_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            frameTrashcan();
            e.Handled = true;
        }

        public void IconEnable(object obj, bool enable)
        {
        }

        /// <summary>
        /// MultipenMode tells the receiver which mode started the import. Unlike the other
        /// handlers, this one leaves e unhandled, so the press keeps bubbling to parent elements.
        /// </summary>
        private void openFile_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (importFileClick != null)
            {
                importFileClick(AnnotatorMode.MultipenMode);
            }
        }
    }
}
