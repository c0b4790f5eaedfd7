/*
 * Drives the pen toolbar: the palette ellipses and the eraser image send a chosen color to the
 * host through setColor and repaint the current-color ellipse, while the undo, redo and clear
 * images pass clicks on to the host's delegates. The host assigns setColor, undoFrame, redoFrame
 * and frameTrashcan after construction, and calls IconEnable to switch each action icon between
 * its normal and disabled image. The trash icon's current image also serves as its enabled state,
 * so clearing reaches the host only after IconEnable has enabled it. Every click handler marks the
 * mouse event handled so it stops bubbling to elements beneath the toolbar.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using com.dormetro.wpf_lib;

namespace com.dormetro.Annotator
{
    /// <summary>
    /// Interaction logic for UC_multipen_tool.xaml
    /// </summary>
    public partial class UC_multipen_tool : UserControl
    {
        /// <summary>
        /// Palette inks, applied by the constructor to the red, black, blue and green ellipses in
        /// that order; being static, they are shared by every toolbar instance.
        /// </summary>
        public static System.Windows.Media.Color color1 = System.Windows.Media.Color.FromArgb(255, 226, 25, 33);
        public static System.Windows.Media.Color color2 = System.Windows.Media.Color.FromArgb(255, 0, 0, 0);
        public static System.Windows.Media.Color color3 = System.Windows.Media.Color.FromArgb(255, 0, 153, 204);
        public static System.Windows.Media.Color color4 = System.Windows.Media.Color.FromArgb(255, 118, 185, 0);        
        /// <summary>
        /// A static initializer, so the eraser color is read from the setting once, when the class
        /// is first used, and later changes to that setting are not picked up here.
        /// </summary>
        public static System.Windows.Media.Color eraserColor = ImageAPI.winFromColor_to_wpfColor(MainWindow.iwbSetting.eraser_transparent.Color);


        /// <summary>
        /// Icon sources built once per instance; trashcan_MouseLeftButtonDown compares
        /// trashcan.Source against trashcanIcon by reference, so IconEnable must assign these same
        /// objects for that check to match.
        /// </summary>
        System.Windows.Media.ImageSource penIcon = (System.Windows.Media.ImageSource)new System.Windows.Media.ImageSourceConverter().ConvertFromString("pack://application:,,,/image/multipen/drawingtool_menu_pen_mask.png");
        System.Windows.Media.ImageSource eraserIcon = (System.Windows.Media.ImageSource)new System.Windows.Media.ImageSourceConverter().ConvertFromString("pack://application:,,,/image/multipen/drawingtool_menu_eraser.png");
        System.Windows.Media.ImageSource undoIcon = (System.Windows.Media.ImageSource)new System.Windows.Media.ImageSourceConverter().ConvertFromString("pack://application:,,,/image/multipen/drawingtool_menu_undo.png");
        System.Windows.Media.ImageSource redoIcon = (System.Windows.Media.ImageSource)new System.Windows.Media.ImageSourceConverter().ConvertFromString("pack://application:,,,/image/multipen/drawingtool_menu_redo.png");
        System.Windows.Media.ImageSource trashcanIcon = (System.Windows.Media.ImageSource)new System.Windows.Media.ImageSourceConverter().ConvertFromString("pack://application:,,,/image/multipen/drawingtool_menu_clear.png");

        System.Windows.Media.ImageSource undoDisableIcon = (System.Windows.Media.ImageSource)new System.Windows.Media.ImageSourceConverter().ConvertFromString("pack://application:,,,/image/multipen/drawingtool_menu_undo_disable.png");
        System.Windows.Media.ImageSource redoDisableIcon = (System.Windows.Media.ImageSource)new System.Windows.Media.ImageSourceConverter().ConvertFromString("pack://application:,,,/image/multipen/drawingtool_menu_redo_disable.png");
        System.Windows.Media.ImageSource trashcanDisableIcon = (System.Windows.Media.ImageSource)new System.Windows.Media.ImageSourceConverter().ConvertFromString("pack://application:,,,/image/multipen/drawingtool_menu_clear_disable.png");        
        
        /// <summary>
        /// Host callbacks, assigned from outside this control; setColor receives either a palette
        /// color or eraserColor.
        /// </summary>
        public delegate void dele_setColor(System.Windows.Media.Color color);
        public dele_setColor setColor;

        public delegate void dele_undoFrame();
        public dele_undoFrame undoFrame;

        public delegate void dele_redoFrame();
        public dele_redoFrame redoFrame;

        public delegate void dele_frameTrashcan();
        public dele_frameTrashcan frameTrashcan;
        public UC_multipen_tool()
        {
            InitializeComponent();
            redColor.Fill = new System.Windows.Media.SolidColorBrush(color1);
            blackColor.Fill = new System.Windows.Media.SolidColorBrush(color2);
            blueColor.Fill = new System.Windows.Media.SolidColorBrush(color3);
            greenColor.Fill = new System.Windows.Media.SolidColorBrush(color4);
        }
        /// <summary>
        /// 切換現在畫筆的顏色
        /// </summary>
        /// <param name="color">顏色</param>
        public void change_color(System.Windows.Media.Color color)
        {
            // Only repaints the current-color indicator and does not call setColor, so a host can
            // call it to keep the toolbar in step without being notified back.
            useColor.Fill = new System.Windows.Media.SolidColorBrush(color);
        }

        private void color_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The clicked ellipse's own brush supplies the color, so the indicator and the host
            // get exactly the ink shown in the palette; this relies on each palette ellipse having
            // the SolidColorBrush fill set in the constructor.
            change_color(((sender as System.Windows.Shapes.Ellipse).Fill as SolidColorBrush).Color);
            if (setColor != null)
            {
                setColor(((sender as System.Windows.Shapes.Ellipse).Fill as SolidColorBrush).Color);
            }
            // Restores the pen icon in case the eraser was active, then closes the palette.
            penButton.Source = penIcon;
            colorTool.Visibility = System.Windows.Visibility.Collapsed;
            e.Handled = true;
        }

        private void penButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Toggles the palette, which starts collapsed in the markup; the eraser and color
            // handlers also collapse it after a choice.
            if (colorTool.Visibility == System.Windows.Visibility.Visible)
            {
                colorTool.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                colorTool.Visibility = System.Windows.Visibility.Visible;
            }
            e.Handled = true;
        }

        private void eraser_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            change_color(eraserColor);
            if (setColor != null)
            {
                setColor(eraserColor);
            }
            // Shows the eraser icon on the main button so the active tool is visible; picking a
            // color later swaps the pen icon back.
            penButton.Source = eraserIcon;
            penButton.Stretch = Stretch.Fill;
            colorTool.Visibility = System.Windows.Visibility.Collapsed;
            e.Handled = true;
        }

        private void undo_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            undoFrame();
            e.Handled = true;
        }

        private void redo_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            redoFrame();
            e.Handled = true;
        }

        private void trashcan_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Acts only while the icon shows the enabled image, that is after IconEnable(trashcan,
            // true); while the disabled image is shown, the click is swallowed without calling
            // frameTrashcan.
            if (trashcan.Source == trashcanIcon)
            {
                frameTrashcan();
            }
            e.Handled = true;
        }

        /// <summary>
        /// Matches obj by reference against the undo, redo and trashcan images, and ignores any
        /// other object, including non-Image values and null. For example, IconEnable(redo, false)
        /// shows redoDisableIcon, and IconEnable(trashcan, true) both changes the picture and
        /// allows clearing.
        /// </summary>
        public void IconEnable(object obj, bool enable)
        {
            if(obj is Image)
            {
                Image imageObj = obj as Image;
                if (imageObj == undo)
                {
                    if (enable)
                    {
                        undo.Source = undoIcon;                        
                    }
                    else
                    {
                        undo.Source = undoDisableIcon;
                    }
                }
                else if (imageObj == redo)
                {
                    if (enable)
                    {
                        redo.Source = redoIcon;
                    }
                    else
                    {
                        redo.Source = redoDisableIcon;
                    }
                }
                else if (imageObj == trashcan)
                {
                    if (enable)
                    {
                        trashcan.Source = trashcanIcon;
                    }
                    else
                    {
                        trashcan.Source = trashcanDisableIcon;
                    }
                }                
            }
        }
    }
}
