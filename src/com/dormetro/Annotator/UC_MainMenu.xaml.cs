/*
 * Keeps the side menu's state (annotation mode, single or multi pen, current tool, pen colour,
 * docking side) and restyles the XAML elements whenever one of these changes. Each property setter
 * first changes the visuals: highlight fills, icon images, which toolsets are visible and the
 * control's Height. It then reports the change to the host through a public delegate field,
 * skipping the call while that field is null. Tool buttons only forward a MenuTool value through
 * menuToolClick. The colour, shape and eraser buttons also open, close or hide the colour plate.
 * Colour changes repaint the current button's icon through render_button.
 */
namespace com.dormetro.Annotator
{
    using com.dormetro.wpf_lib;
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Drawing.Imaging;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Markup;
    using System.Windows.Media;

    public partial class UC_MainMenu : UserControl, IComponentConnector
    {
        /// <summary>
        /// 500 + 78 = 578, the same as the Height in the XAML; the mode setter later replaces
        /// Height with a value for each mode.
        /// </summary>
        public const int totalDefaultHeight = 500 + 78;

        /// <summary>
        /// Backing field for mode; it is only written by the mode setter, which also rebuilds the
        /// layout.
        /// </summary>
        private AnnotatorMode annotatorMode;

        /// <summary>
        /// Called last in the mode setter with the new mode, after the menu has already been laid
        /// out for it; it fires even when the same mode is assigned again.
        /// </summary>
        public UC_MainMenu.dele_modeChange modeChange;

        /// <summary>
        /// Receives the clicked tool; the measure, shade, snap and import-image buttons also pass
        /// their own button as sender, the others leave it null.
        /// </summary>
        public UC_MainMenu.dele_menuToolClick menuToolClick;

        /// <summary>
        /// Called when the colour, shape or eraser button that is already current is clicked again;
        /// the click handlers call it without a null check, so it must be assigned before those
        /// buttons can be used.
        /// </summary>
        public UC_MainMenu.dele_toggleColorPlate toggleColorPlate;

        /// <summary>
        /// Called with Hidden when a different one of the colour, shape or eraser buttons is
        /// clicked; it is also called without a null check, including when the mode setter switches
        /// the single-pen menu to color_2.
        /// </summary>
        public UC_MainMenu.dele_SetColorPlateVisibility setColorPlateVisibility;

        /// <summary>
        /// Called at the end of the SingleMultiPen_Mode setter, after the switcher image and the
        /// toolset_2 background have been updated.
        /// </summary>
        public UC_MainMenu.dele_setSingleMultiPenMode setSingleMultiPenMode;

        //複筆的多支或單支筆的變換模式(預設複筆)
        private UC_MainMenu.SingleMultiPenMode singleMultiPenMode = UC_MainMenu.SingleMultiPenMode.MultiPen;

        /// <summary>
        /// Decides which tool button is highlighted, which icon the ColorBrush setter repaints, and
        /// whether render_button draws the pen icon or a shape icon.
        /// </summary>
        private iwb.BRUSH_MODE m_currentBrush;

        /// <summary>
        /// Used by render_button to choose the shape icon whenever the current brush is neither of
        /// the two pen colours.
        /// </summary>
        private BrushShape m_brushShape;

        /// <summary>
        /// Colour last given to the ColorBrush setter; the constructor also writes it directly.
        /// </summary>
        private SolidColorBrush m_ColorBrush;

        /// <summary>
        /// The four mode colours are static and shared by all menus; each instance wraps them in
        /// its own brushes below.
        /// </summary>
        private static System.Windows.Media.Color modeDrawingRectColor = System.Windows.Media.Color.FromArgb(255, 0, 153, 204);

        private static System.Windows.Media.Color modeDesktopRectColor = System.Windows.Media.Color.FromArgb(255, 118, 185, 0);

        private static System.Windows.Media.Color modeWhiteboardRectColor = System.Windows.Media.Color.FromArgb(255, 23, 115, 182);

        private static System.Windows.Media.Color modeMultipenRectColor = System.Windows.Media.Color.FromArgb(255, 255, 168, 38);

        //模式選擇框底色
        private SolidColorBrush modeDrawingRectBgColor = new SolidColorBrush(modeDrawingRectColor);

        /// <summary>
        /// Fill for the mode's highlight rectangle; the mode setter puts exactly one of these four
        /// brushes on a rectangle and sets the other three to null.
        /// </summary>
        private SolidColorBrush modeDesktopRectBgColor = new SolidColorBrush(modeDesktopRectColor);

        private SolidColorBrush modeWhiteboardRectBgColor = new SolidColorBrush(modeWhiteboardRectColor);

        private SolidColorBrush modeMultipenRectBgColor = new SolidColorBrush(modeMultipenRectColor);

        //選中的工具高亮顯示顏色
        private SolidColorBrush selected_toolBackgroundColor = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 169, 169, 169));

        //模式按鈕圖示
        private ImageSource modeDrawingImg = (ImageSource)new ImageSourceConverter().ConvertFromString("pack://application:,,,/image/mainMenu/mode_drawing.png");

        private ImageSource modeDesktopImg = (ImageSource)new ImageSourceConverter().ConvertFromString("pack://application:,,,/image/mainMenu/mode_dekstop.png");

        private ImageSource modeWhiteboardImg = (ImageSource)new ImageSourceConverter().ConvertFromString("pack://application:,,,/image/mainMenu/mode_whiteboard.png");

        private ImageSource modeMultipenImg = (ImageSource)new ImageSourceConverter().ConvertFromString("pack://application:,,,/image/mainMenu/mode_multipen.png");

        //高亮狀態模式按鈕圖示
        private ImageSource modeDrawingImg_On = (ImageSource)new ImageSourceConverter().ConvertFromString("pack://application:,,,/image/mainMenu/mode_drawing_on.png");

        private ImageSource modeDesktopImg_On = (ImageSource)new ImageSourceConverter().ConvertFromString("pack://application:,,,/image/mainMenu/mode_desktop_on.png");

        private ImageSource modeWhiteboardImg_On = (ImageSource)new ImageSourceConverter().ConvertFromString("pack://application:,,,/image/mainMenu/mode_whiteboard_on.png");

        private ImageSource modeMultipenImg_On = (ImageSource)new ImageSourceConverter().ConvertFromString("pack://application:,,,/image/mainMenu/mode_multipen_on.png");

        //錄影按鈕圖標
        private ImageSource recordingIcon1 = (ImageSource)new ImageSourceConverter().ConvertFromString("pack://application:,,,/image/mainMenu/func_record_start.png");

        /// <summary>
        /// Shown while recording is running; recordingIcon1 is the same image the XAML sets at
        /// start-up.
        /// </summary>
        private ImageSource recordingIcon2 = (ImageSource)new ImageSourceConverter().ConvertFromString("pack://application:,,,/image/mainMenu/btn_record_stop.png");

        /// <summary>
        /// Last value given to MainMenuPosition, stored even when the setter changes no visuals.
        /// </summary>
        private iwb.MainMenuPosition m_mmpos;

        /// <summary>
        /// Called by the collapse button with SplitOut; the menu does not apply that value itself.
        /// </summary>
        public UC_MainMenu.dele_setMainMenuPosition setMainMenuPosition;

        /// <summary>
        /// The delegate fields are still null here, so none of the setters called below notify the
        /// host.
        /// </summary>
        public UC_MainMenu()
        {
            // Must run first because every setter below writes to named XAML elements, which are
            // null until it has run.
            this.InitializeComponent();
            mode = AnnotatorMode.DesktopMode;
            singleMultiPenMode = UC_MainMenu.SingleMultiPenMode.MultiPen;
            // The ColorBrush setter repaints the button that matches currentBrush, and at this
            // point currentBrush still holds the field's default value because it has not been set
            // yet.
            ColorBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb((byte)255, (byte)0, (byte)102, (byte)255));
            // Writes the field directly, so no icon is redrawn.
            m_ColorBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb((byte)255, (byte)0, (byte)102, (byte)255));
            // Only moves the highlight to color_1; the currentBrush setter does not repaint icons.
            currentBrush = iwb.BRUSH_MODE.BRUSH_COLOR_1;
            currentBrushShape = BrushShape.line;
            SingleMultiPen_Mode = UC_MainMenu.SingleMultiPenMode.MultiPen;
            // With MultiPen chosen, this takes the short branch: both toolsets are collapsed,
            // Height becomes 300, and color_2_Click is not called even though currentBrush is
            // BRUSH_COLOR_1.
            mode = AnnotatorMode.MultipenMode;
        }

        private void modeDrawing_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            mode = AnnotatorMode.DrawingMode;
            // Marking the press as handled stops it from bubbling on to menuCanvas and to the
            // elements that host the control.
            e.Handled = true;
        }

        private void modeDesktop_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            mode = AnnotatorMode.DesktopMode;
            e.Handled = true;
        }

        private void modeMultipen_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            mode = AnnotatorMode.MultipenMode;
            e.Handled = true;
        }

        private void modeWhiteboard_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            mode = AnnotatorMode.WhiteBoardMode;
            e.Handled = true;
        }

        /// <summary>
        /// The setter swaps the switcher image and the toolset_2 background and then notifies the
        /// host, but leaves visibility and Height alone; callers assign mode afterwards to lay the
        /// menu out again.
        /// </summary>
        public UC_MainMenu.SingleMultiPenMode SingleMultiPen_Mode
        {
            get
            {
                return this.singleMultiPenMode;
            }
            set
            {
                this.singleMultiPenMode = value;
                if (this.singleMultiPenMode == UC_MainMenu.SingleMultiPenMode.SinglePen)
                {
                    this.multipenSwitcher.Source = (ImageSource)new ImageSourceConverter().ConvertFromString("pack://application:,,,/image/multipen/drawingtool_menu_upper_layer_active.png");
                    // The dark grey (89, 87, 88) marks toolset_2 as the pen set in single-pen use;
                    // the mode setter applies the same colour in its SinglePen branch.
                    this.toolset_2.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 89, 87, 88));
                }
                else
                {
                    this.multipenSwitcher.Source = (ImageSource)new ImageSourceConverter().ConvertFromString("pack://application:,,,/image/multipen/drawingtool_menu_upper_layer.png");
                    this.toolset_2.Background = (System.Windows.Media.Brush)null;
                }
                if (this.setSingleMultiPenMode != null)
                {
                    this.setSingleMultiPenMode(value);
                }
            }
        }

        //多模式選擇
        public AnnotatorMode mode
        {
            get
            {
                return this.annotatorMode;
            }
            set
            {
                this.annotatorMode = value;
                //設定單模式按鈕圖示
                this.modeDrawing.Source = this.modeDrawingImg;
                this.modeDesktop.Source = this.modeDesktopImg;
                this.modeWhiteboard.Source = this.modeWhiteboardImg;
                this.modeMultipen.Source = this.modeMultipenImg;
                // Each case turns on one "_On" icon and one highlight fill. Any other value leaves
                // every icon off and the toolsets as they were, but the value is still stored and
                // reported.
                switch (value)
                {
                    case AnnotatorMode.DesktopMode:
                        //設定高亮模式按鈕圖示
                        this.modeDesktop.Source = this.modeDesktopImg_On;
                        this.modeDrawingRect.Fill = null;
                        this.modeDesktopRect.Fill = this.modeDesktopRectBgColor;
                        this.modeMultipenRect.Fill = null;
                        this.modeWhiteboardRect.Fill = null;

                        //控制主畫面toolbar按鈕顯示
                        this.multipenSwitcher.Visibility = Visibility.Collapsed;
                        this.toolset_1.Visibility = Visibility.Collapsed;
                        this.toolset_2.Visibility = Visibility.Collapsed;
                        this.toolset_3.Visibility = Visibility.Visible;
                        // The mouse tool is enabled only in desktop and drawing modes; the
                        // whiteboard and multipen cases disable it.
                        this.mouseTool.IsEnabled = true;

                        this.modeName.SetResourceReference(Label.ContentProperty, "lang_Desktop_Mode");
                        // 311 = 70 for the logo with its margins + 30 label + 84 mode grid + 82
                        // bottom canvas + 45 for toolset_3, the only toolset visible in this mode.
                        this.Height = 311;
                        break;
                    case AnnotatorMode.DrawingMode:
                        //設定高亮模式按鈕圖示
                        this.modeDrawing.Source = this.modeDrawingImg_On;
                        this.modeDrawingRect.Fill = this.modeDrawingRectBgColor;
                        this.modeDesktopRect.Fill = null;
                        this.modeMultipenRect.Fill = null;
                        this.modeWhiteboardRect.Fill = null;

                        //控制主畫面toolbar按鈕顯示
                        this.multipenSwitcher.Visibility = Visibility.Collapsed;
                        this.toolset_1.Visibility = Visibility.Visible;
                        this.toolset_2.Visibility = Visibility.Visible;
                        // Clears the grey background the SinglePen setter may have left on
                        // toolset_2.
                        this.toolset_2.Background = (System.Windows.Media.Brush)null;
                        this.toolset_3.Visibility = Visibility.Visible;
                        this.mouseTool.IsEnabled = true;

                        this.modeName.SetResourceReference(Label.ContentProperty, "lang_Drawing_Mode");
                        // 266 for the fixed parts + 42 (toolset_1) + 185 (toolset_2) + 45
                        // (toolset_3) = 538.
                        this.Height = 538;
                        break;
                    case AnnotatorMode.WhiteBoardMode:
                        //設定高亮模式按鈕圖示
                        this.modeWhiteboard.Source = this.modeWhiteboardImg_On;
                        this.modeDrawingRect.Fill = null;
                        this.modeDesktopRect.Fill = null;
                        this.modeMultipenRect.Fill = null;
                        this.modeWhiteboardRect.Fill = this.modeWhiteboardRectBgColor;

                        //控制主畫面toolbar按鈕顯示
                        this.multipenSwitcher.Visibility = Visibility.Collapsed;
                        this.toolset_1.Visibility = Visibility.Visible;
                        this.toolset_2.Visibility = Visibility.Visible;
                        this.toolset_2.Background = (System.Windows.Media.Brush)null;
                        this.toolset_3.Visibility = Visibility.Collapsed;
                        this.mouseTool.IsEnabled = false;

                        this.modeName.SetResourceReference(Label.ContentProperty, "lang_whiteboard_mode");
                        // 266 + 42 + 185 = 493, because toolset_3 is collapsed here.
                        this.Height = 493;
                        break;
                    case AnnotatorMode.MultipenMode:
                        //設定高亮模式按鈕圖示
                        this.modeMultipen.Source = this.modeMultipenImg_On;
                        this.modeDrawingRect.Fill = null;
                        this.modeDesktopRect.Fill = null;
                        this.modeMultipenRect.Fill = this.modeMultipenRectBgColor;
                        this.modeWhiteboardRect.Fill = null;

                        //控制主畫面toolbar按鈕顯示
                        this.multipenSwitcher.Visibility = Visibility.Visible;
                        this.toolset_3.Visibility = Visibility.Collapsed;
                        this.mouseTool.IsEnabled = false;

                        // Reads the sub-mode at the time of the call, so a change of single or
                        // multi pen must be stored before mode is assigned, as the switcher
                        // handlers do.
                        if (SingleMultiPen_Mode == SingleMultiPenMode.SinglePen)
                        {
                            this.toolset_1.Visibility = Visibility.Collapsed;
                            this.toolset_2.Visibility = Visibility.Visible;
                            this.toolset_2.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 89, 87, 88));
                            // 266 + 34 (switcher) + 185 (toolset_2) = 485.
                            this.Height = 485;
                            // color_1 sits in toolset_1, which is collapsed here, so a selected
                            // color_1 is moved to color_2. This hides the colour plate, clears
                            // every triangle and reports color_2 to the host before modeChange
                            // fires.
                            if (currentBrush == iwb.BRUSH_MODE.BRUSH_COLOR_1)
                            {
                                color_2_Click(null, null);
                            }
                        }
                        else
                        { //MultiPen
                            this.toolset_1.Visibility = Visibility.Collapsed;
                            this.toolset_2.Visibility = Visibility.Collapsed;
                            this.toolset_2.Background = (System.Windows.Media.Brush)null;
                            // 266 + 34 for the switcher alone = 300.
                            this.Height = 300;
                        }

                        this.modeName.SetResourceReference(Label.ContentProperty, "lang_multipen_mode");
                        break;
                }
                // Fires after any color_2_Click above, so the host hears about the tool change
                // first.
                if (this.modeChange != null)
                {
                    this.modeChange(value);
                }
            }
        }

        private void singlePen_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The sub-mode is set before the mode so that the SinglePen branch of the mode setter
            // applies; as a result setSingleMultiPenMode is reported before modeChange.
            this.SingleMultiPen_Mode = UC_MainMenu.SingleMultiPenMode.SinglePen;
            this.mode = AnnotatorMode.MultipenMode;
            e.Handled = true;
        }

        private void multiPen_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.SingleMultiPen_Mode = UC_MainMenu.SingleMultiPenMode.MultiPen;
            this.mode = AnnotatorMode.MultipenMode;
            e.Handled = true;
        }

        /// <summary>
        /// The setter clears all five tool highlights and then marks the one that matches; any
        /// other value leaves no button highlighted. It neither repaints icons nor notifies the
        /// host.
        /// </summary>
        public iwb.BRUSH_MODE currentBrush
        {
            get
            {
                return this.m_currentBrush;
            }
            set
            {
                this.m_currentBrush = value;
                this.color_1.Background = (System.Windows.Media.Brush)null;
                this.color_2.Background = (System.Windows.Media.Brush)null;
                this.eraser.Background = (System.Windows.Media.Brush)null;
                this.shape_1.Background = (System.Windows.Media.Brush)null;
                this.mouseTool.Background = (System.Windows.Media.Brush)null;
                switch (value)
                {
                    case iwb.BRUSH_MODE.BRUSH_COLOR_1:
                        this.color_1.Background = this.selected_toolBackgroundColor;
                        break;
                    case iwb.BRUSH_MODE.BRUSH_COLOR_2:
                        this.color_2.Background = this.selected_toolBackgroundColor;
                        break;
                    case iwb.BRUSH_MODE.BRUSH_COLOR_ERASE:
                        this.eraser.Background = this.selected_toolBackgroundColor;
                        break;
                    case iwb.BRUSH_MODE.BRUSH_COLOR_SHAPE:
                        this.shape_1.Background = this.selected_toolBackgroundColor;
                        break;
                    case iwb.BRUSH_MODE.BRUSH_PEN_MOUSE:
                        this.mouseTool.Background = this.selected_toolBackgroundColor;
                        break;
                }
            }
        }

        public BrushShape currentBrushShape
        {
            get
            {
                return this.m_brushShape;
            }
            // Only stores the shape; shape_1 keeps its old picture until refreshShapeIcon is
            // called or the ColorBrush setter runs while the shape tool is current.
            set
            {
                this.m_brushShape = value;
            }
        }

        public SolidColorBrush ColorBrush
        {
            get
            {
                return this.m_ColorBrush;
            }
            // Only the button that matches currentBrush is repainted, so each pen button keeps the
            // tint it last received. For example, choosing red while BRUSH_COLOR_2 is current
            // makes only color_2 red. The eraser, mouse and other tools get no repaint.
            set
            {
                this.m_ColorBrush = value;
                if (this.currentBrush == iwb.BRUSH_MODE.BRUSH_COLOR_1)
                {
                    this.color_1.Image = ImageAPI.BitmapToBitmapImage((Bitmap)this.render_button(ImageAPI.wpfColor_to_winFromColor(this.m_ColorBrush.Color)));
                }
                else if (this.currentBrush == iwb.BRUSH_MODE.BRUSH_COLOR_2)
                {
                    this.color_2.Image = ImageAPI.BitmapToBitmapImage((Bitmap)this.render_button(ImageAPI.wpfColor_to_winFromColor(this.m_ColorBrush.Color)));
                }
                else
                {
                    if (this.currentBrush == iwb.BRUSH_MODE.BRUSH_COLOR_ERASE)
                    {
                        return;
                    }
                    if (this.currentBrush == iwb.BRUSH_MODE.BRUSH_COLOR_SHAPE)
                    {
                        this.shape_1.Image = ImageAPI.BitmapToBitmapImage((Bitmap)this.render_button(ImageAPI.wpfColor_to_winFromColor(this.m_ColorBrush.Color)));
                    }
                }
            }
        }

        //將選框底顏色替換，畫筆icon顯示
        private System.Drawing.Image render_button(System.Drawing.Color color)
        {
            // The "BK" bitmap is a mask that gets filled with the colour, and the second bitmap is
            // the outline icon drawn on top of it. The pen pair is used for either pen colour; any
            // other brush uses the pair chosen by currentBrushShape.
            Bitmap bitmap1 = (Bitmap)null;
            Bitmap bitmap2 = (Bitmap)null;

            if (this.currentBrush == iwb.BRUSH_MODE.BRUSH_COLOR_1 || this.currentBrush == iwb.BRUSH_MODE.BRUSH_COLOR_2)
            {
                bitmap1 = Annotator.Properties.Resources.penBK;
                bitmap2 = Annotator.Properties.Resources.pen;
            }
            else if (this.currentBrushShape == BrushShape.line)
            {
                bitmap1 = Annotator.Properties.Resources.lineBK;
                bitmap2 = Annotator.Properties.Resources.line;
            }
            else if (this.currentBrushShape == BrushShape.oval)
            {
                bitmap1 = Annotator.Properties.Resources.circleBK;
                bitmap2 = Annotator.Properties.Resources.circle;
            }
            else if (this.currentBrushShape == BrushShape.rect)
            {
                bitmap1 = Annotator.Properties.Resources.rectangleBK;
                bitmap2 = Annotator.Properties.Resources.rectangle;
            }
            else if (this.currentBrushShape == BrushShape.triangle)
            {
                bitmap1 = Annotator.Properties.Resources.triangleBK;
                bitmap2 = Annotator.Properties.Resources.triangle;
            }
            else if (this.currentBrushShape == BrushShape.drawCompass)
            {
                bitmap1 = Annotator.Properties.Resources.compassesBK;
                bitmap2 = Annotator.Properties.Resources.compasses;
            }
            else if (this.currentBrushShape == BrushShape.fillOval)
            {
                bitmap1 = Annotator.Properties.Resources.circlefillBK;
                bitmap2 = Annotator.Properties.Resources.circlefill;
            }
            else if (this.currentBrushShape == BrushShape.fillRect)
            {
                bitmap1 = Annotator.Properties.Resources.rectanglefillBK;
                bitmap2 = Annotator.Properties.Resources.rectanglefill;
            }
            else if (this.currentBrushShape == BrushShape.fillTriangle)
            {
                bitmap1 = Annotator.Properties.Resources.trianglefillBK;
                bitmap2 = Annotator.Properties.Resources.trianglefill;
            }
            // The clone is the drawing surface returned to the caller, so the icon can be disposed
            // at the end without affecting the result.
            Bitmap bitmap3 = (Bitmap)bitmap2.Clone();
            using (Graphics graphics = Graphics.FromImage((System.Drawing.Image)bitmap3))
            {
                graphics.CompositingQuality = CompositingQuality.HighQuality;
                graphics.CompositingMode = CompositingMode.SourceOver;
                graphics.SmoothingMode = SmoothingMode.HighQuality;
                ColorMap[] colormap = new ColorMap[]{
          new ColorMap()
          {
            OldColor = System.Drawing.Color.White,
            NewColor = color
          }
        };
                ImageAttributes imageAttributes = new ImageAttributes();
                imageAttributes.SetRemapTable(colormap);
                // Every pixel of the mask with alpha above 0 is replaced by the colour together
                // with the colour's own alpha. For example, an edge pixel with A = 128 becomes
                // fully opaque when the colour's alpha is 255; only fully transparent pixels keep
                // the icon's shape.
                for (int i = 0; i < bitmap1.Height; i++)
                {
                    for (int j = 0; j < bitmap1.Width; j++)
                    {
                        System.Drawing.Color pixel = bitmap1.GetPixel(j, i);
                        if ((int)pixel.A != 0)
                        {
                            bitmap1.SetPixel(j, i, color);
                        }
                    }
                }
                // The tinted mask is drawn over the clone, and the icon is then drawn again on top
                // so that its outline stays visible over the colour.
                graphics.DrawImage((System.Drawing.Image)bitmap1, 0, 0);
                System.Drawing.Image image = (System.Drawing.Image)bitmap2;
                graphics.DrawImage(image, 0, 0, image.Width, image.Height);
                // Disposing the icon, the attributes and the mask leaves only the returned clone
                // alive, and the caller takes ownership of it.
                image.Dispose();
                imageAttributes.Dispose();
            }
            bitmap1.Dispose();
            return (System.Drawing.Image)bitmap3;
        }

        //隱藏所有按鈕的三角形圖示,再顯示傳入按鈕的三角形圖示
        private void hideAndShowMenuBtnTriangle(object sender = null)
        {
            // Only these four buttons have triangles; passing null, as mouseTool_Click and the
            // call from the mode setter do, leaves all of them hidden.
            this.color_1.HasTriangleIcon = false;
            this.color_2.HasTriangleIcon = false;
            this.shape_1.HasTriangleIcon = false;
            this.eraser.HasTriangleIcon = false;
            if (sender != null && sender is MenuButton)
            {
                (sender as MenuButton).HasTriangleIcon = true;
            }
        }

        private void color_1_Click(object sender, RoutedEventArgs e)
        {
            hideAndShowMenuBtnTriangle(sender);//將所有按鈕三角形全隱藏再打開自己的三角形
            // The check must come before currentBrush is reassigned. A second click on the current
            // pen toggles the plate, while a click that moves to this pen from another tool only
            // hides it.
            if (this.currentBrush == iwb.BRUSH_MODE.BRUSH_COLOR_1)
            {
                this.toggleColorPlate();//顏色面板開關
            }
            else
            {
                this.setColorPlateVisibility(Visibility.Hidden);//隱藏顏色面板
            }
            this.currentBrush = iwb.BRUSH_MODE.BRUSH_COLOR_1;
            if (this.menuToolClick != null)
            {
                this.menuToolClick(MenuTool.color_1);
            }
            e.Handled = true;
        }

        private void color_2_Click(object sender, RoutedEventArgs e)
        {
            hideAndShowMenuBtnTriangle(sender);
            if (this.currentBrush == iwb.BRUSH_MODE.BRUSH_COLOR_2)
            {
                this.toggleColorPlate();
            }
            else
            {
                this.setColorPlateVisibility(Visibility.Hidden);
            }
            this.currentBrush = iwb.BRUSH_MODE.BRUSH_COLOR_2;
            if (this.menuToolClick != null)
            {
                this.menuToolClick(MenuTool.color_2);
            }
            // e is null when the mode setter calls this method to move off color_1.
            if (e != null)
            {
                e.Handled = true;
            }
        }

        private void shape_1_Click(object sender, RoutedEventArgs e)
        {
            hideAndShowMenuBtnTriangle(sender);
            if (this.currentBrush == iwb.BRUSH_MODE.BRUSH_COLOR_SHAPE)
            {
                this.toggleColorPlate();
            }
            else
            {
                this.setColorPlateVisibility(Visibility.Hidden);
            }
            this.currentBrush = iwb.BRUSH_MODE.BRUSH_COLOR_SHAPE;
            if (this.menuToolClick != null)
            {
                this.menuToolClick(MenuTool.shape_1);
            }
            e.Handled = true;
        }

        /// <summary>
        /// render_button draws a shape picture only while the current brush is not one of the two
        /// pen colours; while a pen is current, the pen icon is drawn into shape_1 in the given
        /// colour.
        /// </summary>
        public void refreshShapeIcon(System.Windows.Media.Color cc)
        {
            this.shape_1.Image = ImageAPI.BitmapToBitmapImage((Bitmap)this.render_button(ImageAPI.wpfColor_to_winFromColor(cc)));
        }

        private void eraser_Click(object sender, RoutedEventArgs e)
        {
            hideAndShowMenuBtnTriangle(sender);
            if (this.currentBrush == iwb.BRUSH_MODE.BRUSH_COLOR_ERASE)
            {
                this.toggleColorPlate();
            }
            else
            {
                this.setColorPlateVisibility(Visibility.Hidden);
            }
            this.currentBrush = iwb.BRUSH_MODE.BRUSH_COLOR_ERASE;
            if (this.menuToolClick != null)
            {
                this.menuToolClick(MenuTool.eraser);
            }
            e.Handled = true;
        }

        private void mouseTool_Click(object sender, RoutedEventArgs e)
        {
            // The mouse tool has no colour plate, so every triangle is hidden and the plate is not
            // touched.
            hideAndShowMenuBtnTriangle(null);
            this.currentBrush = iwb.BRUSH_MODE.BRUSH_PEN_MOUSE;
            if (this.menuToolClick != null)
            {
                this.menuToolClick(MenuTool.mouse);
            }
            e.Handled = true;
        }

        private void trashCan_Click(object sender, RoutedEventArgs e)
        {
            // These buttons only forward their tool and change neither currentBrush nor the
            // highlights; the host decides what each one does.
            if (this.menuToolClick != null)
            {
                this.menuToolClick(MenuTool.trashcan);
            }
            e.Handled = true;
        }

        private void lassoTool_Click(object sender, RoutedEventArgs e)
        {
            if (this.menuToolClick != null)
            {
                this.menuToolClick(MenuTool.lassoTool);
            }
            e.Handled = true;
        }

        private void measureTool_Click(object sender, RoutedEventArgs e)
        {
            if (this.menuToolClick != null)
            {
                this.menuToolClick(MenuTool.measureTool, sender);
            }
            e.Handled = true;
        }

        private void undoBtn_Click(object sender, RoutedEventArgs e)
        {
            if (this.menuToolClick != null)
            {
                this.menuToolClick(MenuTool.undo);
            }
            e.Handled = true;
        }

        private void redoBtn_Click(object sender, RoutedEventArgs e)
        {
            if (this.menuToolClick != null)
            {
                this.menuToolClick(MenuTool.redo);
            }
            e.Handled = true;
        }

        private void shadeTool_Click(object sender, RoutedEventArgs e)
        {
            if (this.menuToolClick != null)
            {
                this.menuToolClick(MenuTool.shade, sender);
            }
            e.Handled = true;
        }

        private void snapTool_Click(object sender, RoutedEventArgs e)
        {
            if (this.menuToolClick != null)
            {
                this.menuToolClick(MenuTool.snap, sender);
            }
            e.Handled = true;
        }

        private void recordTool_Click(object sender, RoutedEventArgs e)
        {
            if (this.menuToolClick != null)
            {
                // The button's icon does not change here; the host switches it through
                // setRecordToolIcon.
                this.menuToolClick(MenuTool.record);
            }
            e.Handled = true;
        }

        private void importImgTool_Click(object sender, RoutedEventArgs e)
        {
            if (this.menuToolClick != null)
            {
                this.menuToolClick(MenuTool.importImg, sender);
            }
            e.Handled = true;
        }

        private void presenterTool_Click(object sender, RoutedEventArgs e)
        {
            if (this.menuToolClick != null)
            {
                this.menuToolClick(MenuTool.presenterTool);
            }
            e.Handled = true;
        }

        private void keyboardTool_Click(object sender, RoutedEventArgs e)
        {
            if (this.menuToolClick != null)
            {
                this.menuToolClick(MenuTool.keyboard);
            }
            e.Handled = true;
        }

        //設置錄影按鈕圖標
        public void setRecordToolIcon(UC_MainMenu.RecordingToolIcon rti)
        {
            // recording shows the stop icon and not_recording the start icon; any other value
            // leaves the icon as it is.
            if (rti == UC_MainMenu.RecordingToolIcon.recording)
            {
                this.recordTool.Image = this.recordingIcon2;
            }
            else
            {
                if (rti != UC_MainMenu.RecordingToolIcon.not_recording)
                {
                    return;
                }
                this.recordTool.Image = this.recordingIcon1;
            }
        }

        //多模式下將主畫面toolbar重置到兩側
        public iwb.MainMenuPosition MainMenuPosition
        {
            get
            {
                return this.m_mmpos;
            }
            // Left and Right dock the menu and flip its rounded corners, border line and arrow;
            // any other value, such as SplitOut, is only stored.
            set
            {
                this.m_mmpos = value;
                if (value == iwb.MainMenuPosition.Left)
                {
                    // Canvas uses Left over Right when both are set, so Left must be cleared for
                    // Right to take effect. The offset of minus the 2-pixel StrokeThickness pushes
                    // the right border 2 px past the edge of the parent canvas.
                    this.ClearValue(Canvas.LeftProperty);
                    Canvas.SetRight((System.Windows.UIElement)this, (-this.allCanvasRoundRect.StrokeThickness));
                    this.collapseBtn.Image = (ImageSource)new ImageSourceConverter().ConvertFromString("pack://application:,,,/image/mainMenu/btn_arrowLeft.png");
                    this.allCanvasRoundRect.RoundTopLeft = true;
                    this.allCanvasRoundRect.RoundBottomLeft = true;
                    this.allCanvasRoundRect.RoundTopRight = false;
                    this.allCanvasRoundRect.RoundBottomRight = false;
                    this.allCanvasRoundRect.LeftLine = true;
                    this.allCanvasRoundRect.RightLine = false;
                    // Asks the rectangle to redraw after its six corner and line flags have
                    // changed.
                    this.allCanvasRoundRect.InvalidateVisual();
                }
                else
                {
                    if (value != iwb.MainMenuPosition.Right)
                    {
                        return;
                    }
                    // Mirrors the Left case: Right is cleared so that Canvas.Left = -2 applies and
                    // the left border lies beyond the edge of the parent canvas.
                    this.ClearValue(Canvas.RightProperty);
                    Canvas.SetLeft((System.Windows.UIElement)this, (-this.allCanvasRoundRect.StrokeThickness));
                    this.collapseBtn.Image = (ImageSource)new ImageSourceConverter().ConvertFromString("pack://application:,,,/image/mainMenu/btn_arrowRight.png");
                    this.allCanvasRoundRect.RoundTopLeft = false;
                    this.allCanvasRoundRect.RoundBottomLeft = false;
                    this.allCanvasRoundRect.RoundTopRight = true;
                    this.allCanvasRoundRect.RoundBottomRight = true;
                    this.allCanvasRoundRect.LeftLine = false;
                    this.allCanvasRoundRect.RightLine = true;
                    this.allCanvasRoundRect.InvalidateVisual();
                }
            }
        }

        private void collapseBtn_Click(object sender, RoutedEventArgs e)
        {
            // Only asks the host for SplitOut through the delegate; the menu's own position and
            // visuals stay as they are until the host changes them.
            this.setMainMenuPosition(iwb.MainMenuPosition.SplitOut);
            try
            {
                e.Handled = true;
            }
            catch (Exception)
            {
            }
        }

        private void menuCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Presses on the menu's background are handled here so they never bubble to the
            // elements that host the menu.
            e.Handled = true;
        }

        private void multipenSwitcher_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Toggles the sub-mode: in MultiPen it switches to SinglePen, otherwise back to
            // MultiPen; either handler then lays out multipen mode again.
            if (this.SingleMultiPen_Mode == UC_MainMenu.SingleMultiPenMode.MultiPen)
            {
                this.singlePen_MouseLeftButtonDown((object)null, e);
            }
            else
            {
                this.multiPen_MouseLeftButtonDown((object)null, e);
            }
            e.Handled = true;
        }

        private void Canvas_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The press selects the mode. Handling the tunnelling release here keeps it from
            // reaching the mode images and makes the paired bubbling MouseLeftButtonUp arrive
            // already handled.
            e.Handled = true;
        }

        private void multipenSwitcher_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        //複筆模式切換
        public enum SingleMultiPenMode
        {
            SinglePen,
            MultiPen,
        }

        /// <summary>
        /// Signature of the callback the SingleMultiPen_Mode setter uses to report the new
        /// sub-mode.
        /// </summary>
        public delegate void dele_setSingleMultiPenMode(UC_MainMenu.SingleMultiPenMode mpm);

        //多模式選擇委派
        public delegate void dele_modeChange(AnnotatorMode annotatorMode);

        //主畫面菜單工具委派
        public delegate void dele_menuToolClick(MenuTool m, object sender = null);

        //顏色面板開關委派
        public delegate void dele_toggleColorPlate();

        /// <summary>
        /// Signature of the callback used to hide the colour plate; the click handlers only ever
        /// pass Hidden.
        /// </summary>
        public delegate void dele_SetColorPlateVisibility(System.Windows.Visibility visi);

        //設置是否開啟錄影
        public enum RecordingToolIcon
        {
            /// <summary>
            /// Passed to setRecordToolIcon; recording selects the stop icon.
            /// </summary>
            recording,
            not_recording,
        }

        //設置MainMenu物件在左邊或右邊 位置，多模式下會一分為二
        public delegate void dele_setMainMenuPosition(iwb.MainMenuPosition mmpos);
    }
}
