/*
 * Code-behind for a vertical WPF annotation menu. It switches between desktop, drawing, whiteboard
 * and multi-pen modes, highlights the active brush tool, and redraws colour-tinted tool icons. It
 * lets the user drag the menu and keeps a snapshot/record sub-plate docked beside it. The control
 * does not act on tools itself: every click is passed outward through public delegate fields
 * (menuToolClick, modeChange, togglePlate and others), which the owning window assigns. Visual
 * state lives in a few setters (mode, currentBrush, ColorBrush), and each click handler works by
 * assigning them. controlOwner must be a DrawingAppMainWindow for the stamp and drag paths to
 * work.
 */
using com.dormetro.annotator.Properties;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using com.dormetro.wpf_lib;

namespace com.dormetro.annotator
{
    public partial class UC_SingleCol_MainMenu : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Callback signatures for the host. The matching fields below are public and assigned from
        /// outside; some are called without a null check.
        /// </summary>
        public delegate void dele_SetColorPlateVisibility(System.Windows.Visibility visi);
        public delegate void dele_finishPositionChanged();
        /// <summary>
        /// The optional sender is either the clicked button or a string tag such as "snapFull" or
        /// "recordArea", so the host tells sub-actions apart by it.
        /// </summary>
        public delegate void dele_menuToolClick(MenuTool m, object sender = null);
        public delegate void dele_modeChange(AnnotatorMode annotatorMode);
        public delegate void dele_positionChanged();
        public delegate void dele_setMainMenuPosition(iwb.MainMenuPosition mmpos);
        public delegate void dele_setSingleMultiPenMode(SingleMultiPenMode mpm);
        public delegate void dele_toggleColorPlate();
        public delegate void dele_togglePlate(System.Windows.Controls.UserControl uc);

        /// <summary>
        /// Public constant with no reference in the code shown here.
        /// </summary>
        public const int totalDefaultHeight = 578;
        private AnnotatorMode annotatorMode;
        /// <summary>
        /// Invoked at the end of every assignment to mode, including one that repeats the current
        /// mode. Assignments made before the host sets this field raise no callback.
        /// </summary>
        public dele_modeChange modeChange;
        public dele_menuToolClick menuToolClick;
        /// <summary>
        /// toggleColorPlate, togglePlate, setColorPlateVisibility and setMainMenuPosition are
        /// called without null checks in the click handlers, so the host must assign them before
        /// the user can click.
        /// </summary>
        public dele_toggleColorPlate toggleColorPlate;
        public dele_togglePlate togglePlate;
        public dele_SetColorPlateVisibility setColorPlateVisibility;
        public dele_setSingleMultiPenMode setSingleMultiPenMode;
        /// <summary>
        /// Cast with 'as DrawingAppMainWindow' in the stamp and drag handlers; any other type makes
        /// those casts yield null.
        /// </summary>
        public object controlOwner { get; set; }
        public enum SingleMultiPenMode { SinglePen, MultiPen };
        private SingleMultiPenMode singleMultiPenMode = SingleMultiPenMode.MultiPen;
        /// <summary>
        /// Static colours are set up before the instance brush fields below, which wrap them, so
        /// the instance initializers can use them.
        /// </summary>
        private static System.Windows.Media.Color modeDrawingRectColor = System.Windows.Media.Color.FromArgb(255, 21, 153, 201);
        private static System.Windows.Media.Color modeWhiteboardRectColor = System.Windows.Media.Color.FromArgb(255, 247, 147, 30);
        private static System.Windows.Media.Color greenBtn_OnBackColor = System.Windows.Media.Color.FromArgb(255, 57, 181, 74);
        private static System.Windows.Media.Color recordBtn_OnBackColor = System.Windows.Media.Color.FromArgb(255, 51, 51, 51);
        private System.Windows.Media.SolidColorBrush modeDrawingRectBgColor = new System.Windows.Media.SolidColorBrush(modeDrawingRectColor);
        private System.Windows.Media.SolidColorBrush modeWhiteboardRectBgColor = new System.Windows.Media.SolidColorBrush(modeWhiteboardRectColor);
        private System.Windows.Media.SolidColorBrush greenBtn_OnBackColor_Brush = new System.Windows.Media.SolidColorBrush(greenBtn_OnBackColor);
        private System.Windows.Media.SolidColorBrush recordBtn_OnBackColor_Brush = new System.Windows.Media.SolidColorBrush(recordBtn_OnBackColor);
        /// <summary>
        /// Highlight applied by the currentBrush setter to whichever tool button is active.
        /// </summary>
        private System.Windows.Media.SolidColorBrush selected_toolBackgroundColor = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 51, 51, 51));

        // icon for each mode
        private System.Windows.Media.ImageSource modeDrawingImg = (System.Windows.Media.ImageSource)new System.Windows.Media.ImageSourceConverter().ConvertFromString("pack://application:,,,/com.dormetro.annotator;component/image/mainMenu/drewing.png");
        private System.Windows.Media.ImageSource modeWhiteboardImg = (System.Windows.Media.ImageSource)new System.Windows.Media.ImageSourceConverter().ConvertFromString("pack://application:,,,/com.dormetro.annotator;component/image/mainMenu/whiteboard.png");
        private System.Windows.Media.ImageSource modeMultiPenModeImg = (System.Windows.Media.ImageSource)new System.Windows.Media.ImageSourceConverter().ConvertFromString("pack://application:,,,/com.dormetro.annotator;component/image/mainMenu/multiple_pen.png");
        private System.Windows.Media.ImageSource modeDrawingImg_On = (System.Windows.Media.ImageSource)new System.Windows.Media.ImageSourceConverter().ConvertFromString("pack://application:,,,/com.dormetro.annotator;component/image/mainMenu/drewing_on.png");
        private System.Windows.Media.ImageSource modeWhiteboardImg_On = (System.Windows.Media.ImageSource)new System.Windows.Media.ImageSourceConverter().ConvertFromString("pack://application:,,,/com.dormetro.annotator;component/image/mainMenu/whiteboard_on.png");
        private System.Windows.Media.ImageSource modeMultiPenModeImg_On = (System.Windows.Media.ImageSource)new System.Windows.Media.ImageSourceConverter().ConvertFromString("pack://application:,,,/com.dormetro.annotator;component/image/mainMenu/multiple_pen_on.png");
        private System.Windows.Media.ImageSource recordBtn_Img = (System.Windows.Media.ImageSource)new System.Windows.Media.ImageSourceConverter().ConvertFromString("pack://application:,,,/com.dormetro.annotator;component/image/mainMenu/cam.png");
        private System.Windows.Media.ImageSource recordBtn_Img_On = (System.Windows.Media.ImageSource)new System.Windows.Media.ImageSourceConverter().ConvertFromString("pack://application:,,,/com.dormetro.annotator;component/image/mainMenu/cam_on.png");
        private System.Windows.Media.ImageSource foldBtn_Img = (System.Windows.Media.ImageSource)new System.Windows.Media.ImageSourceConverter().ConvertFromString("pack://application:,,,/com.dormetro.annotator;component/image/mainMenu/fold.png");
        private System.Windows.Media.ImageSource unfoldBtn_Img = (System.Windows.Media.ImageSource)new System.Windows.Media.ImageSourceConverter().ConvertFromString("pack://application:,,,/com.dormetro.annotator;component/image/mainMenu/unfold.png");

        /// <summary>
        /// Remembers which side triangle markers are drawn on, so hideAndShowMenuBtnTriangle can
        /// reapply it without the caller passing the side again.
        /// </summary>
        private string curr_left_or_right = "left";

        private System.Windows.Media.ImageSource recordingAllIcon = (System.Windows.Media.ImageSource)new System.Windows.Media.ImageSourceConverter().ConvertFromString("pack://application:,,,/com.dormetro.annotator;component/image/mainMenu/record_all.png");
        private System.Windows.Media.ImageSource recordingAreaIcon = (System.Windows.Media.ImageSource)new System.Windows.Media.ImageSourceConverter().ConvertFromString("pack://application:,,,/com.dormetro.annotator;component/image/mainMenu/record_part.png");
        private System.Windows.Media.ImageSource recordingStopIcon = (System.Windows.Media.ImageSource)new System.Windows.Media.ImageSourceConverter().ConvertFromString("pack://application:,,,/com.dormetro.annotator;component/image/mainMenu/stopbtn.png");

        public UC_SingleCol_MainMenu()
        {
            // The named XAML elements used below exist only after InitializeComponent runs, so
            // this call must come first.
            InitializeComponent();
            snapRecordPlate.Cursor = System.Windows.Input.Cursors.Arrow;
            // Each mode assignment runs the full setter and rebuilds button state. The control
            // therefore passes through DesktopMode and ends in MultipenMode; modeChange is still
            // unassigned here, so the host hears neither change.
            mode = AnnotatorMode.DesktopMode;

            singleMultiPenMode = SingleMultiPenMode.MultiPen;
            // The ColorBrush setter re-renders an icon based on currentBrush, which has not been
            // assigned yet at this point. The next line then overwrites the backing field directly
            // with an equal brush, without rendering.
            this.ColorBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 0, 102, 255));
            this.m_ColorBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 0, 102, 255));
            // Highlights color_1's background only; it does not redraw any icon.
            this.currentBrush = iwb.BRUSH_MODE.COLOR1;
            this.currentBrushShape = BrushShape.line;
            mode = AnnotatorMode.MultipenMode;
            // Docks the sub-plate 4 units left of the menu, paired with MainMenu_Right. This
            // matches the left-side placement that recal_sub_plate_position uses when the menu is
            // on the right half.
            Canvas.SetLeft(snapRecordPlate, -snapRecordPlate.Width - 4);
            this.snapRecordPlate.RelativePosition = iwb.MainMenuPosition.MainMenu_Right;
            menuCollapse.Image = foldBtn_Img;
            recordBtn.Image = recordBtn_Img;
            stopRecordBtn.Image = recordingStopIcon;
            this.toolset_recording.Visibility = Visibility.Collapsed;
            // Any time the plate becomes hidden or collapsed, including via menuCollapse_Click,
            // the record button loses its highlight.
            snapRecordPlate.IsVisibleChanged += SnapRecordPlate_IsVisibleChanged;
        }

        /// <summary>
        /// Clears the record button's background whenever the sub-plate is not Visible, whether
        /// Hidden or Collapsed.
        /// </summary>
        public void clear_recordBtn_if_SnapRecordPlate_hidden()
        {
            if (snapRecordPlate.Visibility != System.Windows.Visibility.Visible)
            {
                recordBtn.Background = null;
            }
        }

        private void SnapRecordPlate_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            clear_recordBtn_if_SnapRecordPlate_hidden();
        }

        /// <summary>
        /// A second press on the active drawing mode returns to DesktopMode; otherwise drawing mode
        /// is entered. The null check lets code call this with no event args.
        /// </summary>
        private void modeDrawing_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (this.mode == AnnotatorMode.DrawingMode)
            {
                this.mode = AnnotatorMode.DesktopMode;
            }
            else
            {
                this.mode = AnnotatorMode.DrawingMode;
            }
            if (e != null)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Marks the event handled only when entering whiteboard mode, not when leaving it. Unlike
        /// the drawing handler, it dereferences e without a null check.
        /// </summary>
        private void modeWhiteboard_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (this.mode == AnnotatorMode.WhiteBoardMode)
            {
                this.mode = AnnotatorMode.DesktopMode;
            }
            else
            {
                this.mode = AnnotatorMode.WhiteBoardMode;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Preview (tunnelling) handler, so it runs before the button's own handling. Toggling
        /// follows the same pattern as the other mode buttons.
        /// </summary>
        private void modeMultipenBtn_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.mode == AnnotatorMode.MultipenMode)
            {
                this.mode = AnnotatorMode.DesktopMode;
            }
            else
            {
                this.mode = AnnotatorMode.MultipenMode;
                e.Handled = true;
            }
        }
        /// <summary>
        /// Called right after the mode setter makes both toolsets visible. If the collapse rotation
        /// is 0, they stay visible. Otherwise, in drawing or whiteboard mode, this overrides them
        /// back to Collapsed.
        /// </summary>
        private void show_correct_tool()
        {
            if(menuCollapseRotate.Angle == 0)
            {
                toolset_1.Visibility = toolset_5.Visibility = System.Windows.Visibility.Visible;
                return;
            }

            if (this.mode == AnnotatorMode.DrawingMode || this.mode == AnnotatorMode.WhiteBoardMode)
            {
                toolset_1.Visibility = toolset_5.Visibility = System.Windows.Visibility.Collapsed;

            }
        }
        /// <summary>
        /// Setting mode drives all mode-dependent UI, and every mode handler works through it. It
        /// resets all three mode icons to "off", then turns one on and re-parents allToolPanel
        /// inside wholeToolStack.
        /// </summary>
        public AnnotatorMode mode
        {
            get
            {
                return this.annotatorMode;

            }
            set
            {
                this.annotatorMode = value;
                //change icon
                this.modeDrawingBtn.Image = this.modeDrawingImg;
                this.modeWhiteboardBtn.Image = this.modeWhiteboardImg;
                this.modeMultipenBtn.Image = this.modeMultiPenModeImg;

                switch (value)
                {
                    case AnnotatorMode.DesktopMode:

                        this.modeDrawingBtn.Background = null;
                        this.modeWhiteboardBtn.Background = null;
                        this.modeMultipenBtn.Background = null;

                        this.toolset_1.Visibility = System.Windows.Visibility.Collapsed;
                        this.toolset_5.Visibility = System.Windows.Visibility.Collapsed;

                        // The panel is removed before any re-insert, because a UIElement can have
                        // only one visual parent; inserting it twice would throw.
                        if (wholeToolStack.Children.Contains(allToolPanel))
                        {
                            wholeToolStack.Children.Remove(allToolPanel);
                        }

                        break;

                    case AnnotatorMode.DrawingMode:
                        this.modeDrawingBtn.Image = this.modeDrawingImg_On;
                        this.modeDrawingBtn.Background = modeDrawingRectBgColor;
                        this.modeWhiteboardBtn.Image = this.modeWhiteboardImg;
                        this.modeWhiteboardBtn.Background = null;
                        this.modeMultipenBtn.Image = this.modeMultiPenModeImg;
                        this.modeMultipenBtn.Background = null;

                        this.toolset_1.Visibility = System.Windows.Visibility.Visible;
                        this.toolset_5.Visibility = System.Windows.Visibility.Visible;
                        this.cursorBtn.Visibility = System.Windows.Visibility.Visible;
                        this.moveScrollBtn.Visibility = System.Windows.Visibility.Collapsed;
                        // Runs after the toolsets are set Visible, so its collapse rule takes
                        // precedence.
                        show_correct_tool();

                        if (wholeToolStack.Children.Contains(allToolPanel))
                        {
                            wholeToolStack.Children.Remove(allToolPanel);
                        }
                        // Index 1 puts the tool panel at position 1 in wholeToolStack. Insert
                        // needs at least one child left after the removal above, or it throws.
                        wholeToolStack.Children.Insert(1, allToolPanel);
                        break;
                    case AnnotatorMode.WhiteBoardMode:

                        this.modeDrawingBtn.Image = this.modeDrawingImg;
                        this.modeDrawingBtn.Background = null;
                        this.modeWhiteboardBtn.Image = this.modeWhiteboardImg_On;
                        this.modeWhiteboardBtn.Background = modeWhiteboardRectBgColor;
                        this.modeMultipenBtn.Image = this.modeMultiPenModeImg;
                        this.modeMultipenBtn.Background = null;

                        this.toolset_1.Visibility = System.Windows.Visibility.Visible;
                        this.toolset_5.Visibility = System.Windows.Visibility.Visible;
                        this.cursorBtn.Visibility = System.Windows.Visibility.Collapsed;
                        this.moveScrollBtn.Visibility = System.Windows.Visibility.Visible;
                        show_correct_tool();

                        if (wholeToolStack.Children.Contains(allToolPanel))
                        {
                            wholeToolStack.Children.Remove(allToolPanel);
                        }
                        // Whiteboard mode inserts the panel one slot lower, at index 2, which
                        // requires at least two remaining children.
                        wholeToolStack.Children.Insert(2, allToolPanel);
                        break;
                    // Multi-pen mode only removes the tool panel. It leaves toolset_1/toolset_5
                    // and the cursor/scroll buttons as the previous mode left them.
                    case AnnotatorMode.MultipenMode:

                        this.modeDrawingBtn.Image = this.modeDrawingImg;
                        this.modeDrawingBtn.Background = null;
                        this.modeWhiteboardBtn.Image = this.modeWhiteboardImg;
                        this.modeWhiteboardBtn.Background = null;
                        this.modeMultipenBtn.Image = this.modeMultiPenModeImg_On;
                        this.modeMultipenBtn.Background = greenBtn_OnBackColor_Brush;
                        if (wholeToolStack.Children.Contains(allToolPanel))
                        {
                            wholeToolStack.Children.Remove(allToolPanel);
                        }
                        break;

                    default:
                        break;
                }

                if (this.modeChange != null)
                {
                    this.modeChange(value);
                }
            }
        }
        private System.Windows.Media.SolidColorBrush transparentBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Transparent);
        private iwb.BRUSH_MODE m_currentBrush;

        /// <summary>
        /// The active tool. The setter only moves the highlight: it clears seven tool backgrounds
        /// and paints one. A BRUSH_MODE not listed leaves none highlighted. Icons are not
        /// re-rendered here.
        /// </summary>
        public iwb.BRUSH_MODE currentBrush
        {

            get
            {
                return m_currentBrush;
            }
            set
            {

                this.m_currentBrush = value;

                this.color_1.Background = null;
                this.color_2.Background = null;
                this.eraser.Background = null;
                this.shape_1.Background = null;
                this.stamp.Background = null;
                this.cursorBtn.Background = null;
                this.moveScrollBtn.Background = null;

                switch (value)
                {
                    case iwb.BRUSH_MODE.COLOR1:
                        this.color_1.Background = selected_toolBackgroundColor;
                        break;
                    case iwb.BRUSH_MODE.COLOR2:
                        this.color_2.Background = selected_toolBackgroundColor;
                        break;
                    case iwb.BRUSH_MODE.ERASE:
                        this.eraser.Background = selected_toolBackgroundColor;
                        break;
                    case iwb.BRUSH_MODE.SHAPE:
                        this.shape_1.Background = selected_toolBackgroundColor;
                        break;
                    case iwb.BRUSH_MODE.STAMP:
                        this.stamp.Background = selected_toolBackgroundColor;
                        break;
                    case iwb.BRUSH_MODE.MOVESCROLL:
                        this.moveScrollBtn.Background = selected_toolBackgroundColor;
                        break;
                    case iwb.BRUSH_MODE.MOUSE:
                        this.cursorBtn.Background = selected_toolBackgroundColor;
                        break;
                    default:
                        break;
                };
            }
        }

        private BrushShape m_brushShape;

        public BrushShape currentBrushShape
        {

            get
            {
                return this.m_brushShape;
            }
            set
            {
                this.m_brushShape = value;
            }
        }

        private System.Windows.Media.SolidColorBrush m_ColorBrush;

        /// <summary>
        /// The setter stores the colour and re-renders only the icon of the active colour-bearing
        /// tool: color_1, color_2 or shape_1. With any other currentBrush (eraser, stamp, mouse…)
        /// it just stores the brush.
        /// </summary>
        public System.Windows.Media.SolidColorBrush ColorBrush
        {
            get
            {

                return this.m_ColorBrush;
            }
            set
            {
                this.m_ColorBrush = value;
                if (this.currentBrush == iwb.BRUSH_MODE.COLOR1)
                {
                    // render_button returns a GDI+ bitmap. It is converted to a WPF image, and the
                    // bitmap is disposed right after the conversion.
                    Bitmap img = (Bitmap)render_button(ImageAPI.wpfColor_to_winFromColor(this.m_ColorBrush.Color));
                    this.color_1.Image =ImageAPI.BitmapToBitmapImage(img);
                    img.Dispose();
                }
                else if (this.currentBrush == iwb.BRUSH_MODE.COLOR2)
                {
                    Bitmap img = (Bitmap)render_button(ImageAPI.wpfColor_to_winFromColor(this.m_ColorBrush.Color));
                    this.color_2.Image = ImageAPI.BitmapToBitmapImage(img);
                    img.Dispose();
                }
                else if (this.currentBrush == iwb.BRUSH_MODE.SHAPE)
                {
                    Bitmap img = (Bitmap)render_button(ImageAPI.wpfColor_to_winFromColor(this.m_ColorBrush.Color));
                    this.shape_1.Image = ImageAPI.BitmapToBitmapImage(img);
                    img.Dispose();
                }
            }
        }
        /// <summary>
        /// Builds a tool icon tinted with the given colour. It picks a background/foreground
        /// resource pair from currentBrush (pen art for COLOR1/COLOR2) or from currentBrushShape.
        /// It clones the foreground as the canvas, recolours every non-transparent background
        /// pixel, and then draws the background and foreground on top.
        /// </summary>
        private System.Drawing.Image render_button(System.Drawing.Color color)
        {
            System.Drawing.Bitmap bkImg = null;
            System.Drawing.Bitmap img = null;

            // The pen pair is used for either colour slot, whatever shape is selected.
            if (this.currentBrush == iwb.BRUSH_MODE.COLOR1 || this.currentBrush == iwb.BRUSH_MODE.COLOR2)
            {
                bkImg = Properties.Resources.penBK;
                img = Properties.Resources.pen;
            }
            else
            {
                switch (this.currentBrushShape)
                {
                    case BrushShape.line:
                        bkImg = Properties.Resources.lineBK;
                        img = Properties.Resources.line;
                        break;
                    case BrushShape.oval:
                        bkImg = Properties.Resources.circleBK;
                        img = Properties.Resources.circle;
                        break;
                    case BrushShape.rect:
                        bkImg = Properties.Resources.rectangleBK;
                        img = Properties.Resources.rectangle;
                        break;
                    case BrushShape.triangle:
                        bkImg = Properties.Resources.triangleBK;
                        img = Properties.Resources.triangle;
                        break;
                    case BrushShape.drawCompass:
                        bkImg = Properties.Resources.compassesBK;
                        img = Properties.Resources.compasses;
                        break;
                    case BrushShape.fillOval:
                        bkImg = Properties.Resources.circlefillBK;
                        img = Properties.Resources.circlefill;
                        break;
                    case BrushShape.fillRect:
                        bkImg = Properties.Resources.rectanglefillBK;
                        img = Properties.Resources.rectanglefill;
                        break;
                    case BrushShape.fillTriangle:
                        bkImg = Properties.Resources.trianglefillBK;
                        img = Properties.Resources.trianglefill;
                        break;
                    case BrushShape.text:
                        bkImg = Properties.Resources.menu1_text_tool_color;
                        img = Properties.Resources.menu1_text_tool;
                        break;
                }
            }

            // The foreground is cloned so the returned bitmap is a separate object from img, which
            // is disposed below.
            Bitmap buffer = (Bitmap)img.Clone();
            using (Graphics g = System.Drawing.Graphics.FromImage(buffer))
            {
                g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;

                System.Drawing.Imaging.ColorMap[] cm = { new System.Drawing.Imaging.ColorMap() { OldColor = System.Drawing.Color.White, NewColor = color } };
                ImageAttributes ia = new ImageAttributes();
                ia.SetRemapTable(cm);

                // Per-pixel pass over the background: any pixel with non-zero alpha is replaced
                // outright with the target colour, including its alpha. For example, a 32×32
                // background costs 1024 GetPixel calls plus a SetPixel for each visible pixel.
                for (int j = 0; j < bkImg.Height; j++)
                {
                    for (int i = 0; i < bkImg.Width; i++)
                    {
                        System.Drawing.Color p = bkImg.GetPixel(i, j);
                        if (p.A != 0)
                        {
                            bkImg.SetPixel(i, j, color);
                        }
                    }
                }
                // The order matters: the tinted background is painted first, and the untinted
                // foreground art is drawn over it at its native size.
                g.DrawImage(bkImg, 0, 0);
                g.DrawImage(img, 0, 0, img.Width, img.Height);
                img.Dispose();
                ia.Dispose();
            }
            // Only buffer survives; the caller owns it and must dispose it.
            bkImg.Dispose();
            return buffer;
        }

        /// <summary>
        /// Clears both triangle flags on all seven menu buttons, then marks the sender if it is a
        /// MenuButton. With a null sender, no button keeps a marker. recorrect_triangle then moves
        /// the marker to the remembered side.
        /// </summary>
        private void hideAndShowMenuBtnTriangle(object sender = null)
        {
            this.color_1.HasTriangleIcon = false;
            this.color_2.HasTriangleIcon = false;
            this.shape_1.HasTriangleIcon = false;
            this.eraser.HasTriangleIcon = false;
            this.stamp.HasTriangleIcon = false;
            this.recordBtn.HasTriangleIcon = false;
            this.measureTool.HasTriangleIcon = false;

            this.color_1.HasTriangleIcon_RB = false;
            this.color_2.HasTriangleIcon_RB = false;
            this.shape_1.HasTriangleIcon_RB = false;
            this.eraser.HasTriangleIcon_RB = false;
            this.stamp.HasTriangleIcon_RB = false;
            this.recordBtn.HasTriangleIcon_RB = false;
            this.measureTool.HasTriangleIcon_RB = false;

            if (sender != null && sender is MenuButton)
            {
                ((MenuButton)sender).HasTriangleIcon = true;
            }
            recorrect_triangle(curr_left_or_right);
        }
        /// <summary>
        /// Moves existing triangle markers to one side without changing which buttons have one.
        /// "left" sets the left flag and "right" sets HasTriangleIcon_RB. Any other string behaves
        /// as "left", but it is still stored as curr_left_or_right.
        /// </summary>
        public void recorrect_triangle(string left_or_right)
        {
            curr_left_or_right = left_or_right;
            bool isTriangleIconLeft = true;
            bool isTriangleIconRIGHT = false;

            if (left_or_right == "left")
            {
                isTriangleIconLeft = true;
                isTriangleIconRIGHT = false;
            }
            else if (left_or_right == "right")
            {
                isTriangleIconLeft = false;
                isTriangleIconRIGHT = true;
            }



            // Only buttons that already show a marker on either side are touched, so unmarked
            // buttons stay unmarked.
            if (this.color_1.HasTriangleIcon || this.color_1.HasTriangleIcon_RB)
            {
                this.color_1.HasTriangleIcon = isTriangleIconLeft;
                this.color_1.HasTriangleIcon_RB = isTriangleIconRIGHT;
            }

            if (this.color_2.HasTriangleIcon || this.color_2.HasTriangleIcon_RB)
            {
                this.color_2.HasTriangleIcon = isTriangleIconLeft;
                this.color_2.HasTriangleIcon_RB = isTriangleIconRIGHT;
            }

            if (this.shape_1.HasTriangleIcon || this.shape_1.HasTriangleIcon_RB)
            {
                this.shape_1.HasTriangleIcon = isTriangleIconLeft;
                this.shape_1.HasTriangleIcon_RB = isTriangleIconRIGHT;
            }

            if (this.eraser.HasTriangleIcon || this.eraser.HasTriangleIcon_RB)
            {
                this.eraser.HasTriangleIcon = isTriangleIconLeft;
                this.eraser.HasTriangleIcon_RB = isTriangleIconRIGHT;
            }

            if (this.stamp.HasTriangleIcon || this.stamp.HasTriangleIcon_RB)
            {
                this.stamp.HasTriangleIcon = isTriangleIconLeft;
                this.stamp.HasTriangleIcon_RB = isTriangleIconRIGHT;
            }

            if (this.recordBtn.HasTriangleIcon || this.recordBtn.HasTriangleIcon_RB)
            {
                this.recordBtn.HasTriangleIcon = isTriangleIconLeft;
                this.recordBtn.HasTriangleIcon_RB = isTriangleIconRIGHT;
            }
            if (this.measureTool.HasTriangleIcon || this.measureTool.HasTriangleIcon_RB)
            {
                this.measureTool.HasTriangleIcon = isTriangleIconLeft;
                this.measureTool.HasTriangleIcon_RB = isTriangleIconRIGHT;
            }
        }
        /// <summary>
        /// A null e means a programmatic call. In that case the colour-plate toggle is skipped, but
        /// the brush is still selected and the host notified. With a real click, a second click on
        /// the already-active tool toggles the colour plate; switching from another tool hides it.
        /// </summary>
        public void color_1_Click(object sender, RoutedEventArgs e)
        {
            this.color_1.Focus();
            this.hideAndShowMenuBtnTriangle(color_1);
            if (e != null)
            {
                // Compared before the currentBrush assignment below. Moving that assignment first
                // would make every click look like a repeat click.
                if (this.currentBrush == iwb.BRUSH_MODE.COLOR1)
                {
                    this.toggleColorPlate();
                }
                else
                {
                    this.setColorPlateVisibility(System.Windows.Visibility.Hidden);
                }
            }

            // Assigning currentBrush updates the highlight; the icon colour is not re-rendered
            // here.
            this.currentBrush = iwb.BRUSH_MODE.COLOR1;
            if (this.menuToolClick != null)
            {
                this.menuToolClick(MenuTool.color_1);

            }
            // When e is null, the try/catch absorbs the resulting NullReferenceException.
            try
            {
                e.Handled = true;
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Same flow as color_1_Click for the second colour slot, but with an explicit null check
        /// instead of a try/catch at the end.
        /// </summary>
        public void color_2_Click(object sender, RoutedEventArgs e)
        {
            this.color_2.Focus();
            this.hideAndShowMenuBtnTriangle(color_2);
            if (e != null)
            {
                if (this.currentBrush == iwb.BRUSH_MODE.COLOR2)
                {
                    this.toggleColorPlate();
                }
                else
                {
                    this.setColorPlateVisibility(System.Windows.Visibility.Hidden);
                }
            }
            this.currentBrush = iwb.BRUSH_MODE.COLOR2;
            if (this.menuToolClick != null)
            {

                this.menuToolClick(MenuTool.color_2);
            }
            if (e != null)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Same flow as the colour buttons: a repeat click toggles the colour plate, while a switch
        /// from another tool hides it.
        /// </summary>
        public void shape_1_Click(object sender, RoutedEventArgs e)
        {
            this.shape_1.Focus();
            this.hideAndShowMenuBtnTriangle(shape_1);
            if (e != null)
            {
                if (this.currentBrush == iwb.BRUSH_MODE.SHAPE)
                {
                    this.toggleColorPlate();
                }
                else
                {
                    this.setColorPlateVisibility(System.Windows.Visibility.Hidden);
                }
            }
            this.currentBrush = iwb.BRUSH_MODE.SHAPE;
            if (this.menuToolClick != null)
            {
                this.menuToolClick(MenuTool.shape_1);
            }
            try
            {
                e.Handled = true;
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Uses Hidden rather than Collapsed, so the element keeps its layout space while
        /// invisible.
        /// </summary>
        private void toggleUI(UIElement uie)
        {
            if (uie.Visibility == System.Windows.Visibility.Visible)
            {
                uie.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                uie.Visibility = System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// Uses the owner window's stamp plate, so controlOwner must be a DrawingAppMainWindow. A
        /// repeat click asks the host to toggle that plate; switching from another tool hides it
        /// directly. The stamp button is passed as sender to menuToolClick.
        /// </summary>
        public void stamp_Click(object sender, RoutedEventArgs e)
        {
            this.stamp.Focus();
            this.hideAndShowMenuBtnTriangle(stamp);
            if (e != null)
            {
                if (this.currentBrush == iwb.BRUSH_MODE.STAMP)
                {
                    this.togglePlate((controlOwner as DrawingAppMainWindow).stampPlate);
                }
                else
                {
                    (controlOwner as DrawingAppMainWindow).stampPlate.Visibility = System.Windows.Visibility.Hidden;
                }
            }

            this.currentBrush = iwb.BRUSH_MODE.STAMP;
            if (this.menuToolClick != null)
            {
                this.menuToolClick(MenuTool.stamp, this.stamp);
            }
            try
            {
                e.Handled = true;
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// render_button chooses art from currentBrush. The shape art is drawn here only while
        /// currentBrush is neither COLOR1 nor COLOR2; otherwise shape_1 receives the pen art in
        /// colour cc.
        /// </summary>
        public void refreshShapeIcon(System.Windows.Media.Color cc)
        {
            Bitmap img = (Bitmap)render_button(ImageAPI.wpfColor_to_winFromColor(cc));
            this.shape_1.Image = ImageAPI.BitmapToBitmapImage(img);
            img.Dispose();
        }

        /// <summary>
        /// Same repeat-click rule as the colour tools; the eraser also uses the colour plate.
        /// </summary>
        public void eraser_Click(object sender, RoutedEventArgs e)
        {
            this.eraser.Focus();
            this.hideAndShowMenuBtnTriangle(eraser);
            if (e != null)
            {
                if (this.currentBrush == iwb.BRUSH_MODE.ERASE)
                {
                    this.toggleColorPlate();
                }
                else
                {
                    this.setColorPlateVisibility(System.Windows.Visibility.Hidden);
                }
            }
            this.currentBrush = iwb.BRUSH_MODE.ERASE;
            if (this.menuToolClick != null)
            {
                this.menuToolClick(MenuTool.eraser);
            }
            try
            {
                e.Handled = true;
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Passing no sender clears every triangle marker, since the mouse tool has none of its
        /// own.
        /// </summary>
        private void mouseTool_Click(object sender, RoutedEventArgs e)
        {
            this.hideAndShowMenuBtnTriangle();
            this.currentBrush = iwb.BRUSH_MODE.MOUSE;
            if (this.menuToolClick != null)
            {
                this.menuToolClick(MenuTool.mouse);
            }
            e.Handled = true;
        }

        public void trashCan_Click(object sender, RoutedEventArgs e)
        {
            if (this.menuToolClick != null)
            {
                this.menuToolClick(MenuTool.trashcan);
            }
            try
            {
                e.Handled = true;
            }
            catch (Exception ex)
            {
            }
        }

        private void lassoTool_Click(object sender, RoutedEventArgs e)
        {
            if (this.menuToolClick != null)
            {
                this.menuToolClick(MenuTool.lassoTool);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Does not change currentBrush or the triangle markers. The host gets the clicked element
        /// as sender.
        /// </summary>
        public void measureTool_Click(object sender, RoutedEventArgs e)
        {
            this.measureTool.Focus();
            if (this.menuToolClick != null)
            {
                this.menuToolClick(MenuTool.measureTool, sender);
            }
            try
            {
                e.Handled = true;
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Undo and redo only notify the host; they leave tool and mode state unchanged.
        /// </summary>
        public void undoBtn_Click(object sender, RoutedEventArgs e)
        {
            if (this.menuToolClick != null)
            {
                this.menuToolClick(MenuTool.undo);
            }
            try
            {
                e.Handled = true;
            }
            catch (Exception ex)
            {
            }
        }

        public void redoBtn_Click(object sender, RoutedEventArgs e)
        {
            if (this.menuToolClick != null)
            {
                this.menuToolClick(MenuTool.redo);
            }
            try
            {
                e.Handled = true;
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// The shade, snap and import tools forward the clicked element as sender; the record,
        /// presenter and keyboard tools forward none.
        /// </summary>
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

        public enum RecordingToolIcon { recording, not_recording };

        /// <summary>
        /// "Recording" swaps the single record button for the recording toolset, which contains the
        /// stop button. "Not recording" swaps them back.
        /// </summary>
        public void setRecordToolIcon(UIElement uie, RecordingToolIcon rti)
        {
            if (rti == RecordingToolIcon.recording)
            {
                this.recordBtn.Visibility = System.Windows.Visibility.Collapsed;
                this.toolset_recording.Visibility = System.Windows.Visibility.Visible;
            }
            else if (rti == RecordingToolIcon.not_recording)
            {

                this.recordBtn.Visibility = System.Windows.Visibility.Visible;
                this.toolset_recording.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        private iwb.MainMenuPosition m_mmpos;

        /// <summary>
        /// Plain storage. Setting it does not move the menu; collapseBtn_Click reports position
        /// changes through setMainMenuPosition instead.
        /// </summary>
        public iwb.MainMenuPosition MainMenuPosition
        {
            get
            {
                return this.m_mmpos;
            }
            set
            {
                this.m_mmpos = value;
            }
        }
        public dele_positionChanged positionChanged;
        public dele_finishPositionChanged finishPositionChanged;
        public dele_setMainMenuPosition setMainMenuPosition;

        /// <summary>
        /// Asks the host to hide the whole menu; this control does not change its own visibility
        /// here.
        /// </summary>
        private void collapseBtn_Click(object sender, RoutedEventArgs e)
        {
            this.setMainMenuPosition(iwb.MainMenuPosition.MainMenu_NotShown);
            try
            {
                e.Handled = true;
            }
            catch (Exception exv)
            {
            }
        }

        /// <summary>
        /// Handling the canvas mouse events stops these routed events at the menu, so elements
        /// above it in the tree do not receive them.
        /// </summary>
        private void menuCanvas_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        private void menuCanvas_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Folding collapses both the tool stack and the sub-plate. Unfolding restores only the
        /// stack, so the plate stays closed until reopened through the record button.
        /// </summary>
        private void menuCollapse_Click(object sender, RoutedEventArgs e)
        {
            if (this.wholeToolStack.Visibility == System.Windows.Visibility.Visible)
            {
                menuCollapse.Image = unfoldBtn_Img;
                this.wholeToolStack.Visibility = System.Windows.Visibility.Collapsed;
                this.snapRecordPlate.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                menuCollapse.Image = foldBtn_Img;
                this.wholeToolStack.Visibility = System.Windows.Visibility.Visible;
            }
        }
        /// <summary>
        /// Last mouse position, relative to the owner window. Thumb_DragStarted seeds it and
        /// Thumb_DragDelta updates it, so each delta is measured from the previous event.
        /// </summary>
        private System.Windows.Point prePoint;
        /// <summary>
        /// Moves the menu by the mouse movement since the last event, measured in the owner
        /// window's coordinates, rather than by the thumb's own change values. For example,
        /// prePoint (100,50) and current (110,45) move the menu 10 right and 5 up.
        /// </summary>
        private void Thumb_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            double yadjust;
            double xadjust;
            System.Windows.Point currentPoint = System.Windows.Input.Mouse.GetPosition(this.controlOwner as DrawingAppMainWindow);
            double diffX = currentPoint.X - prePoint.X;
            double diffY = currentPoint.Y - prePoint.Y;

            yadjust = Canvas.GetTop(this) + diffY;
            xadjust = Canvas.GetLeft(this) + diffX;
            Canvas.SetTop(this, yadjust);
            Canvas.SetLeft(this, xadjust);

            if (positionChanged != null)
            {
                this.positionChanged();
            }
            
            // Runs after the menu moves, so the plate's side is chosen from the new left edge.
            recal_sub_plate_position();
            // Updated last, so the next delta is relative to this event's position.
            prePoint = currentPoint;
            e.Handled = true;
        }

        /// <summary>
        /// Docks the sub-plate on whichever side has more room. The control must sit directly in a
        /// Canvas for Parent to resolve. For example, with a parent 1920 wide and the menu left at
        /// 1200 (&gt; 960), the plate goes to the menu's left at minus its own width; at 400 it
        /// goes to the right, at this.Width.
        /// </summary>
        private void recal_sub_plate_position()
        {
            if (Canvas.GetLeft(this) > ((this.Parent as Canvas).ActualWidth) / 2)
            {
                Canvas.SetLeft(snapRecordPlate, -this.snapRecordPlate.ActualWidth);
                snapRecordPlate.RelativePosition = iwb.MainMenuPosition.MainMenu_Right;
            }
            else
            {
                Canvas.SetLeft(snapRecordPlate, this.Width);
                snapRecordPlate.RelativePosition = iwb.MainMenuPosition.MainMenu_Left;
            }

            // The record button's vertical offset inside the menu is taken in screen pixels,
            // divided by the window's scaleFactor, and shifted up by half the plate's height. For
            // example, an offset of 300 at scaleFactor 1.5 gives 200; with a plate 80 high, top =
            // 160.
            Canvas.SetTop(snapRecordPlate, ((this.recordBtn.PointToScreen(new System.Windows.Point(0, 0)).Y - this.PointToScreen(new System.Windows.Point(0, 0)).Y) / DrawingAppMainWindow.scaleFactor - this.snapRecordPlate.ActualHeight / 2));

        }

        /// <summary>
        /// Records the starting position in the same owner-window coordinates that Thumb_DragDelta
        /// uses.
        /// </summary>
        private void Thumb_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            System.Windows.Point dragStarted = System.Windows.Input.Mouse.GetPosition(this.controlOwner as DrawingAppMainWindow);
            prePoint = new System.Windows.Point(dragStarted.X, dragStarted.Y);
            e.Handled = true;
        }
        /// <summary>
        /// Called once per drag, so the host can persist or settle the position after the
        /// continuous positionChanged calls.
        /// </summary>
        private void moveThumb_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            if (this.finishPositionChanged != null)
            {
                this.finishPositionChanged();
            }
            e.Handled = true;
        }

        /// <summary>
        /// Detects the on/off state by reference equality with the cached ImageSource fields. This
        /// works because the mode setter assigns those same instances. It flips only the drawing or
        /// whiteboard button and allToolPanel's visibility, leaving mode unchanged.
        /// </summary>
        private void toggle_mode_btn_and_tool_panel()
        {
            if (this.mode == AnnotatorMode.DrawingMode&&this.modeDrawingBtn.Image==this.modeDrawingImg_On)
            {
                this.modeDrawingBtn.Image = this.modeDrawingImg;
                this.modeDrawingBtn.Background = null;
                allToolPanel.Visibility = System.Windows.Visibility.Collapsed;
            }
            else if (this.mode == AnnotatorMode.DrawingMode && this.modeDrawingBtn.Image == this.modeDrawingImg)
            {
                this.modeDrawingBtn.Image = this.modeDrawingImg_On;
                this.modeDrawingBtn.Background = modeDrawingRectBgColor;
                allToolPanel.Visibility = System.Windows.Visibility.Visible;
            }

            else if (this.mode == AnnotatorMode.WhiteBoardMode && this.modeWhiteboardBtn.Image == this.modeWhiteboardImg_On)
            {
                this.modeWhiteboardBtn.Image = this.modeWhiteboardImg;
                this.modeWhiteboardBtn.Background = null;
                allToolPanel.Visibility = System.Windows.Visibility.Collapsed;
            }
            else if (this.mode == AnnotatorMode.WhiteBoardMode && this.modeWhiteboardBtn.Image == this.modeWhiteboardImg)
            {
                this.modeWhiteboardBtn.Image = this.modeWhiteboardImg_On;
                this.modeWhiteboardBtn.Background = modeWhiteboardRectBgColor;
                allToolPanel.Visibility = System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// Both branches toggle the sub-plate. The triangle marker is updated only when the record
        /// button lacks the highlight brush, checked by reference against
        /// recordBtn_OnBackColor_Brush. The plate is then docked again beside the record button.
        /// </summary>
        public void recordBtn_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.recordBtn.Background == recordBtn_OnBackColor_Brush)
            {
                this.togglePlate(this.snapRecordPlate);
            }
            else
            {
                this.togglePlate(this.snapRecordPlate);
                this.hideAndShowMenuBtnTriangle(sender);
            }
            recal_sub_plate_position();
        }

        /// <summary>
        /// The sub-plate buttons reuse MenuTool.snap and MenuTool.record and tell sub-actions apart
        /// by the string passed as sender.
        /// </summary>
        private void snapFullBtn_Click(object sender, RoutedEventArgs e)
        {
            if (this.menuToolClick != null)
            {
                this.menuToolClick(MenuTool.snap, "snapFull");
            }
        }

        private void snapAreaBtn_Click(object sender, RoutedEventArgs e)
        {

            if (this.menuToolClick != null)
            {
                this.menuToolClick(MenuTool.snap, "snapArea");
            }
        }

        private void recordFullBtn_Click(object sender, RoutedEventArgs e)
        {
            if (this.menuToolClick != null)
            {
                this.menuToolClick(MenuTool.record, "recordFull");
            }
        }

        private void recordAreaBtn_Click(object sender, RoutedEventArgs e)
        {
            if (this.menuToolClick != null)
            {
                this.menuToolClick(MenuTool.record, "recordArea");
            }
        }

        /// <summary>
        /// Selects the scroll/move tool, which is visible only in whiteboard mode. Triangle markers
        /// are not touched.
        /// </summary>
        private void moveScrollBtn_Click(object sender, RoutedEventArgs e)
        {
            this.currentBrush = iwb.BRUSH_MODE.MOVESCROLL;
            if (this.menuToolClick != null)
            {
                this.menuToolClick(MenuTool.moveScroll);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Preview handler used as a one-press full-screen snapshot, the same host call as
        /// snapFullBtn.
        /// </summary>
        private void snapshotBtn_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.menuToolClick != null)
            {
                this.menuToolClick(MenuTool.snap, "snapFull");
            }
            e.Handled = true;
        }
        /// <summary>
        /// The stop button lives in toolset_recording, which setRecordToolIcon shows while
        /// recording.
        /// </summary>
        private void stopRecordBtn_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.menuToolClick != null)
            {
                this.menuToolClick(MenuTool.record, "stopRecord");
            }
            e.Handled = true;
        }

        private void menuCanvas_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            e.Handled = true;
        }
        /// <summary>
        /// Same effect as mouseTool_Click, except that the existing triangle markers stay in place.
        /// The cursor button is visible only in drawing mode.
        /// </summary>
        private void cursorBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.currentBrush = iwb.BRUSH_MODE.MOUSE;
            if (this.menuToolClick != null)
            {
                this.menuToolClick(MenuTool.mouse);
            }
            e.Handled = true;
        }
    }
}
