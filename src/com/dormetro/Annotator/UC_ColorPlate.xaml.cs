/*
 * Implements a drawing-tool palette control whose mode decides which panels (shapes, pen effects,
 * colors, thickness, eraser size, undo/redo, text size) are shown. Clicks on its buttons,
 * checkboxes and sliders update local highlight or flag state and are then forwarded through
 * public delegate fields that the owner assigns. setColorPlate_to_setting runs the reverse path,
 * loading a stored pen setting into the controls by simulating a tool click, matching the color
 * against the palette buttons and checking the effect boxes. pen_Type accumulates effect bits
 * across the checkbox handlers, and a separately created custom color picker floats over
 * colorPlateCanvas and is toggled from the custom color button.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using com.dormetro.wpf_lib;

namespace com.dormetro.annotator
{
    /// <summary>
    /// ColorPlate.xaml 的互動邏輯
    /// </summary>
    public partial class UC_ColorPlate : UserControl
    {
        #region Member Variables & Methods

        #region Member Variables

        public static int totalDefaultHeight = 633;
        private UC_CustomColorPicker2 customColorPicker;
        public dele_setColor setColor;
        public dele_brushShapeClick brushShapeClick;
        public dele_setBrushEffect setBrushEffect;
        public dele_setBrushThickness setBrushThickness;
        public dele_setTextSize setTextSize;
        public dele_setEraserBrushThickness setEraserBrushThickness;
        private ColorPlateMode m_ColorPlateMode;
        public dele_btnClick btnClick;
        /// <summary>
        /// Opaque gray used as the Background that marks the selected shape button;
        /// clearAllShapeBtnSelected resets backgrounds to null to remove the mark.
        /// </summary>
        private SolidColorBrush selected_toolBackgroundColor = new SolidColorBrush(Color.FromArgb(255, 169, 169, 169));
        /// <summary>
        /// Bit set of pen effects built up by the four checkbox handlers; it starts with only the
        /// plain pen value and the whole set is passed to setBrushEffect on every change.
        /// </summary>
        private iwb.PEN_TYPE pen_Type = iwb.PEN_TYPE.PEN_TYPE_PEN;
        private int DEFAULT_PEN_THICKNESS = 8;
        public object use_for_defaultColor;
        /// <summary>
        /// Amount the eraser slider moves for each click on the small or large eraser buttons.
        /// </summary>
        private int eraser_step = 20;
        private iwb.MainMenuPosition m_mmpos;

        public delegate void dele_brushShapeClick(BrushShape bs);
        public delegate void dele_btnClick(Object btn);
        public delegate void dele_setBrushEffect(iwb.PEN_TYPE effect);
        public delegate void dele_setBrushThickness(double thickness);
        public delegate void dele_setColor(SolidColorBrush b);
        public delegate void dele_setEraserBrushThickness(double thickness);
        public delegate void dele_setTextSize(double thickness);
        #endregion 

        #region Constructor
        /// <summary>
        /// The mode is assigned only after InitializeComponent because its setter changes the
        /// visibility of named elements that exist only once the markup is loaded.
        /// </summary>
        public UC_ColorPlate()
        {
            InitializeComponent();
            this.colorPlateMode = ColorPlateMode.mode1;

            #region Custom Color Picker
            // The picker is created in code and added to colorPlateCanvas so that Canvas.SetLeft
            // and SetTop can place it under the custom color button later.
            customColorPicker = new UC_CustomColorPicker2();
            colorPlateCanvas.Children.Add(customColorPicker);
            // Hidden rather than Collapsed keeps the picker measured by layout, so its ActualWidth
            // is already known when customColorBtn_Click centers it.
            customColorPicker.Visibility = Visibility.Hidden;
            customColorPicker.customColorClick = new UC_CustomColorPicker2.dele_customColorClick(this.CustomColorClick);
            #endregion 

            // Hiding the plate also hides the picker so it does not stay open on its own.
            this.IsVisibleChanged += UC_ColorPlate_IsVisibleChanged;
            this.use_for_defaultColor = this.defaultColor1;
        }
        #endregion 
        #endregion

        private void UC_ColorPlate_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only this control's own Visibility is checked, so if an ancestor hides the plate
            // while this value stays Visible, the picker keeps its current state.
            if(this.Visibility != Visibility.Visible)
            {
                customColorPicker.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Each mode shows a fixed combination of panels; for example mode2 adds the shape panel
        /// and drops the effect panel compared to mode1, while the float modes swap the bottom bar
        /// for undo/redo and a close button.
        /// </summary>
        public ColorPlateMode colorPlateMode
        {
            get
            {
                return m_ColorPlateMode;
            }

            set
            {
                m_ColorPlateMode = value;
                // An unlisted mode value is stored but changes no panel; mode3 and float_mode3
                // also leave colorBtnContainer3 as the previous mode set it.
                if (value == ColorPlateMode.mode1)
                {
                    shapeCanvas.Visibility = Visibility.Collapsed;
                    effectCanvas.Visibility = Visibility.Visible;
                    colorCanvas.Visibility = Visibility.Visible;
                    colorBtnContainer3.Visibility = Visibility.Visible;
                    thicknessCanvas.Visibility = Visibility.Visible;
                    eraserThicknessCanvas.Visibility = Visibility.Collapsed;
                    undoRedoCanvas.Visibility = Visibility.Collapsed;
                    bottomCanvas.Visibility = Visibility.Visible;
                    closeBtn.Visibility = Visibility.Collapsed;
                    textToolThicknessCanvas.Visibility = Visibility.Collapsed;
                }
                else if (value == ColorPlateMode.mode2)
                {
                    shapeCanvas.Visibility = Visibility.Visible;
                    effectCanvas.Visibility = Visibility.Collapsed;
                    colorCanvas.Visibility = Visibility.Visible;
                    colorBtnContainer3.Visibility = Visibility.Visible;
                    thicknessCanvas.Visibility = Visibility.Visible;
                    eraserThicknessCanvas.Visibility = Visibility.Collapsed;
                    undoRedoCanvas.Visibility = Visibility.Collapsed;
                    bottomCanvas.Visibility = Visibility.Visible;
                    closeBtn.Visibility = Visibility.Collapsed;
                    textToolThicknessCanvas.Visibility = Visibility.Collapsed;
                }
                else if (value == ColorPlateMode.mode3)
                {
                    shapeCanvas.Visibility = Visibility.Collapsed;
                    effectCanvas.Visibility = Visibility.Collapsed;
                    colorCanvas.Visibility = Visibility.Collapsed;
                    thicknessCanvas.Visibility = Visibility.Collapsed;
                    eraserThicknessCanvas.Visibility = Visibility.Visible;
                    undoRedoCanvas.Visibility = Visibility.Collapsed;
                    bottomCanvas.Visibility = Visibility.Visible;
                    closeBtn.Visibility = Visibility.Collapsed;
                    textToolThicknessCanvas.Visibility = Visibility.Collapsed;
                }
                else if (value == ColorPlateMode.float_mode1)
                {
                    shapeCanvas.Visibility = Visibility.Collapsed;
                    effectCanvas.Visibility = Visibility.Collapsed;
                    colorCanvas.Visibility = Visibility.Visible;
                    colorBtnContainer3.Visibility = Visibility.Collapsed;
                    thicknessCanvas.Visibility = Visibility.Visible;
                    eraserThicknessCanvas.Visibility = Visibility.Collapsed;
                    undoRedoCanvas.Visibility = Visibility.Visible;
                    bottomCanvas.Visibility = Visibility.Collapsed;
                    closeBtn.Visibility = Visibility.Visible;
                    textToolThicknessCanvas.Visibility = Visibility.Collapsed;

                    // Float modes round all four corners; non-float modes do not reset this, so
                    // the radius keeps whatever the last float mode or RelativePosition set.
                    allCanvasRoundRect2.CornerRadius = new CornerRadius(5, 5, 5, 5);
                }
                else if (value == ColorPlateMode.float_mode2)
                {
                    shapeCanvas.Visibility = Visibility.Visible;
                    effectCanvas.Visibility = Visibility.Collapsed;
                    colorCanvas.Visibility = Visibility.Visible;
                    colorBtnContainer3.Visibility = Visibility.Collapsed;
                    thicknessCanvas.Visibility = Visibility.Visible;
                    eraserThicknessCanvas.Visibility = Visibility.Collapsed;
                    undoRedoCanvas.Visibility = Visibility.Visible;
                    bottomCanvas.Visibility = Visibility.Collapsed;
                    closeBtn.Visibility = Visibility.Visible;
                    textToolThicknessCanvas.Visibility = Visibility.Collapsed;

                    allCanvasRoundRect2.CornerRadius = new CornerRadius(5, 5, 5, 5);
                }
                else if (value == ColorPlateMode.float_mode3)
                {
                    shapeCanvas.Visibility = Visibility.Collapsed;
                    effectCanvas.Visibility = Visibility.Collapsed;
                    colorCanvas.Visibility = Visibility.Collapsed;
                    thicknessCanvas.Visibility = Visibility.Collapsed;
                    eraserThicknessCanvas.Visibility = Visibility.Visible;
                    undoRedoCanvas.Visibility = Visibility.Collapsed;
                    bottomCanvas.Visibility = Visibility.Collapsed;
                    closeBtn.Visibility = Visibility.Visible;
                    textToolThicknessCanvas.Visibility = Visibility.Collapsed;

                    allCanvasRoundRect2.CornerRadius = new CornerRadius(5, 5, 5, 5);
                }
                else if (value == ColorPlateMode.textToolMode)
                {
                    shapeCanvas.Visibility = Visibility.Visible;
                    effectCanvas.Visibility = Visibility.Collapsed;
                    colorCanvas.Visibility = Visibility.Visible;
                    colorBtnContainer3.Visibility = Visibility.Visible; 
                    thicknessCanvas.Visibility = Visibility.Collapsed;
                    eraserThicknessCanvas.Visibility = Visibility.Collapsed;
                    undoRedoCanvas.Visibility = Visibility.Collapsed;
                    bottomCanvas.Visibility = Visibility.Visible;
                    closeBtn.Visibility = Visibility.Collapsed;
                    textToolThicknessCanvas.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        ///  Custom Color Picker Auxiliary functions
        ///    
        /// </summary>
        private void CustomColorClick(Object color)
        {
            // The picker's color is first applied to the custom button, then handled as a click on
            // that button so selection, settings and callbacks follow the same path; because that
            // handler toggles the picker, an open picker is hidden again.
            this.customColorBtn.Background = new SolidColorBrush((Color)color);
            this.customColorBtn_Click(this.customColorBtn, null);
        }
        
        /// <summary>
        /// Selects the custom color button, stores its color into the shared settings object,
        /// forwards it through setColor and toggles the picker's visibility.
        /// </summary>
        private void customColorBtn_Click(object sender, RoutedEventArgs e)
        {
            clearAllColorBtnSelected();
            ((CustomColorButton)sender).IsSelected = true;
            SolidColorBrush brushColor = ((CustomColorButton)sender).Background as SolidColorBrush;
            // The settings keep a color of the other toolkit's type, so the WPF color is converted
            // before storing.
            DrawingAppMainWindow.iwbSetting.custom_color1.Color = ImageAPI.wpfColor_to_winFromColor(brushColor.Color);

            if (setColor != null)
            {
                setColor(brushColor);
            }
            thicknessIcon.InnerColor = brushColor;
            setThicknessColor(brushColor);
            
            // First click opens the picker, the next closes it; a click on any regular ColorButton
            // also closes it.
            if (customColorPicker.Visibility == Visibility.Hidden)
            {
                customColorPicker.Visibility = Visibility.Visible;
                Button btn = sender as Button;
                System.Windows.Point btnPoint = btn.TranslatePoint(new System.Windows.Point(0, 0), colorPlateCanvas);
                // Centers the picker horizontally under the button: with the button at X 100 and
                // 40 wide and the picker 200 wide, Left is 100 - (200 - 40) / 2 = 20, and Top is
                // the button's bottom edge.
                Canvas.SetLeft(customColorPicker, btnPoint.X - (customColorPicker.ActualWidth - btn.ActualWidth) / 2);
                Canvas.SetTop(customColorPicker, btnPoint.Y + btn.ActualHeight);
                // Raising both the picker and colorCanvas keeps the picker drawn above sibling
                // panels of the canvas.
                Panel.SetZIndex(customColorPicker, 100);
                Panel.SetZIndex(colorCanvas, 100);
            }
            else
            {
                customColorPicker.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        ///  Shape Button Auxiliary functions
        ///    
        /// </summary>
        private void clearAllShapeBtnSelected()
        {
            // The three shape containers are scanned the same way; children that are not
            // MenuButton are left untouched.
            foreach(UIElement obj in shapeBtnContainer1.Children)
            {
                if(obj is MenuButton)
                {
                    (obj as MenuButton).Background = null;
                }
            }
            foreach (UIElement obj in shapeBtnContainer2.Children)
            {
                if (obj is MenuButton)
                {
                    (obj as MenuButton).Background = null;
                }
            }
            foreach (UIElement obj in shapeBtnContainer3.Children)
            {
                if (obj is MenuButton)
                {
                    (obj as MenuButton).Background = null;
                }
            }
        }

        /// <summary>
        ///  Color Button Auxiliary functions
        ///    
        /// </summary>
        private void clearAllColorBtnSelected()
        {
            // Clears selection in all three color containers so only the button chosen next is
            // marked; both the plain and the custom button types are reset.
            foreach (UIElement obj in colorBtnContainer1.Children)
            {
                if (obj is ColorButton)
                { (obj as ColorButton).IsSelected = false; }
                if (obj is CustomColorButton)
                { (obj as CustomColorButton).IsSelected = false; }
            }
            foreach (UIElement obj in colorBtnContainer2.Children)
            {
                if (obj is ColorButton)
                { (obj as ColorButton).IsSelected = false; }
                if (obj is CustomColorButton)
                { (obj as CustomColorButton).IsSelected = false; }
            }
            foreach (UIElement obj in colorBtnContainer3.Children)
            {
                if (obj is ColorButton)
                { (obj as ColorButton).IsSelected = false; }
                if (obj is CustomColorButton)
                { (obj as CustomColorButton).IsSelected = false; }
            }
        }

        
        private void setThicknessColor(SolidColorBrush brushColor)
        {

        }

        /// <summary>
        /// Marks the clicked palette button as the only selected one, forwards its brush and
        /// updates the thickness preview icon to that color.
        /// </summary>
        private void ColorButton_Click(object sender, RoutedEventArgs e)
        {
            clearAllColorBtnSelected();
            ((ColorButton)sender).IsSelected = true;
            SolidColorBrush brushColor = ((ColorButton)sender).Background as SolidColorBrush;

            if (setColor != null)
            {
                setColor(brushColor);
            }
            thicknessIcon.InnerColor = brushColor;
            setThicknessColor(brushColor);
            // Choosing a fixed color always closes the custom picker, unlike the custom button
            // which toggles it.
            customColorPicker.Visibility = Visibility.Hidden;
        }
         
        #region Supply Functions
        // Change to Plate Mode 2 unless color plate is in Float Mode 2.
        private void changeToMode2()
        {
            // Keeps the floating shape layout when already in float_mode2; from any other mode,
            // such as float_mode1 or textToolMode, choosing a shape switches to mode2.
            if(this.colorPlateMode != ColorPlateMode.float_mode2)
            this.colorPlateMode = ColorPlateMode.mode2;
        }
        #endregion

        #region Mouse EventHandler
        /// <summary>
        /// Highlights the clicked shape button, then maps its element Name to a BrushShape and
        /// reports it; with no brushShapeClick assigned only the highlight changes and the mode
        /// stays as it is.
        /// </summary>
        private void shapeBtn_Click(object sender, RoutedEventArgs e)
        {
            this.clearAllShapeBtnSelected();
            (sender as MenuButton).Background = selected_toolBackgroundColor;
            // A Name matching none of the branches keeps the new highlight but reports nothing and
            // leaves the mode unchanged.
            if (brushShapeClick != null)
                if ((sender as MenuButton).Name == "line")
                {
                    brushShapeClick(BrushShape.line);
                    changeToMode2();
                }
                else if ((sender as MenuButton).Name == "oval")
                {
                    brushShapeClick(BrushShape.oval);
                    changeToMode2();
                }
                else if ((sender as MenuButton).Name == "rect")
                {
                    brushShapeClick(BrushShape.rect);
                    changeToMode2();
                }
                else if ((sender as MenuButton).Name == "triangle")
                {
                    brushShapeClick(BrushShape.triangle);
                    changeToMode2();
                }
                else if ((sender as MenuButton).Name == "drawCompass")
                {
                    brushShapeClick(BrushShape.drawCompass);
                    changeToMode2();
                }
                else if ((sender as MenuButton).Name == "fillOval")
                {
                    brushShapeClick(BrushShape.fillOval);
                    changeToMode2();
                }
                else if ((sender as MenuButton).Name == "fillRect")
                {
                    brushShapeClick(BrushShape.fillRect);
                    changeToMode2();
                }
                else if ((sender as MenuButton).Name == "fillTriangle")
                {
                    brushShapeClick(BrushShape.fillTriangle);
                    changeToMode2();
                }
                else if ((sender as MenuButton).Name == "textToolBtn")
                {
                    brushShapeClick(BrushShape.text);
                    // From a float mode the plate is collapsed first, since textToolMode shows the
                    // docked layout with the text size slider.
                    if (this.colorPlateMode == ColorPlateMode.float_mode1 || 
                        this.colorPlateMode == ColorPlateMode.float_mode2 || 
                        this.colorPlateMode == ColorPlateMode.float_mode3)
                     {
                            this.Visibility = Visibility.Collapsed;
                     }
                     colorPlateMode = ColorPlateMode.textToolMode;
                }
        }
        /// <summary>
        /// Sets or clears the speed-sized bit in pen_Type to match the checkbox, then reports the
        /// full flag set.
        /// </summary>
        private void speedSize_change(object sender, RoutedEventArgs e)
        {
            if (speedSize.IsChecked == true)
            {
                pen_Type |= iwb.PEN_TYPE.PEN_TYPE_SPEED_SIZED;
            }
            else
            {
                // The bit is tested before XOR because XOR toggles: clearing a bit that is not set
                // would switch it on instead.
                if ((pen_Type & iwb.PEN_TYPE.PEN_TYPE_SPEED_SIZED) == iwb.PEN_TYPE.PEN_TYPE_SPEED_SIZED)
                {
                    pen_Type ^= iwb.PEN_TYPE.PEN_TYPE_SPEED_SIZED;
                }
            }
            setBrushEffect(pen_Type);
        }
        /// <summary>
        /// Same pattern for the fountain bit: checked ORs it in, unchecked removes it only when
        /// present, so other effect bits are kept.
        /// </summary>
        private void fountainPen_change(object sender, RoutedEventArgs e)
        {
            if(fountainPen.IsChecked == true)
            {
                pen_Type |= iwb.PEN_TYPE.PEN_TYPE_FOUNTAIN;
            }
            else
            {
                if ((pen_Type & iwb.PEN_TYPE.PEN_TYPE_FOUNTAIN) == iwb.PEN_TYPE.PEN_TYPE_FOUNTAIN)
                {
                    pen_Type ^= iwb.PEN_TYPE.PEN_TYPE_FOUNTAIN;
                }
            }
            setBrushEffect(pen_Type);
        }

        /// <summary>
        /// Besides toggling the disappear bit, shows or hides the grid where the ink lifetime is
        /// chosen; getDisappearInkTime reads those choices.
        /// </summary>
        private void disappearingPen_change(object sender, RoutedEventArgs e)
        {
            if (disappearingPen.IsChecked == true)
            {
                pen_Type |= iwb.PEN_TYPE.PEN_TYPE_DISAPPEAR;
                disappearInkTimeGrid.Visibility = Visibility.Visible;
            }
            else
            {
                if ((pen_Type & iwb.PEN_TYPE.PEN_TYPE_DISAPPEAR) == iwb.PEN_TYPE.PEN_TYPE_DISAPPEAR)
                {
                    pen_Type ^= iwb.PEN_TYPE.PEN_TYPE_DISAPPEAR;
                }
                disappearInkTimeGrid.Visibility = Visibility.Collapsed;
            }
            setBrushEffect(pen_Type);
        }

        /// <summary>
        /// Translucent flag follows the same set-or-clear pattern before the combined flags are
        /// reported.
        /// </summary>
        private void translucentPen_change(object sender, RoutedEventArgs e)
        {
            if (translucentPen.IsChecked == true)
            {
                pen_Type |= iwb.PEN_TYPE.PEN_TYPE_TRANSLUCENT_COLOR;
            }
            else
            {
                if ((pen_Type & iwb.PEN_TYPE.PEN_TYPE_TRANSLUCENT_COLOR) == iwb.PEN_TYPE.PEN_TYPE_TRANSLUCENT_COLOR)
                {
                    pen_Type ^= iwb.PEN_TYPE.PEN_TYPE_TRANSLUCENT_COLOR;
                }
            }
            setBrushEffect(pen_Type);
        }
        private void collapseBtn_Click(object sender, RoutedEventArgs e)
        {
            // Hidden keeps the plate's layout space, unlike closeBtn which collapses it; both
            // still fire IsVisibleChanged and close the picker.
            this.Visibility = Visibility.Hidden;
        }

        #endregion

        private void thicknessSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The null check skips forwarding if the slider changes before the owner assigns the
            // callback.
            if (setBrushThickness != null)
            {
                setBrushThickness(thicknessSlider.Value);
            }
        }

        /// <summary>
        /// read value from setting and set to the ColorPlate.
        /// </summary>
        /// <param name="setting">set by File>>Setting>>Pen Tab</param>
        /// 
        public void setColorPlate_to_setting(iwb.ColorSizeSection setting)
        {
            // Loads a stored pen setting into the plate: tool button first, then color, then the
            // slider that matches the resulting mode, then the effect checkboxes.
            UIElement activeToolBtn = null;
            if (setting.DrawShape == iwb.DRAWING_MODE.LINE)
            {
                activeToolBtn = this.line;
            }
            else if (setting.DrawShape == iwb.DRAWING_MODE.CIRCLE)
            {
                activeToolBtn = this.oval;
            }
            else if (setting.DrawShape == iwb.DRAWING_MODE.RECTANGLE)
            {
                activeToolBtn = this.rect;
            }
            else if (setting.DrawShape == iwb.DRAWING_MODE.TRIANGLE)
            {
                activeToolBtn = this.triangle;
            }
            else if (setting.DrawShape == iwb.DRAWING_MODE.FILL_CIRCLE)
            {
                activeToolBtn = this.fillOval;
            }
            else if (setting.DrawShape == iwb.DRAWING_MODE.FILL_RECTANGLE)
            {
                activeToolBtn = this.fillRect;
            }
            else if (setting.DrawShape == iwb.DRAWING_MODE.FILL_TRIANGLE)
            {
                activeToolBtn = this.fillTriangle;
            }
            else if (setting.DrawShape == iwb.DRAWING_MODE.TEXT)
            {
                activeToolBtn = this.textToolBtn;
            }

            // A drawing mode without a button here, such as a plain pen, leaves the current tool
            // and mode as they are.
            if (activeToolBtn != null)
            {
                // Raising Button.ClickEvent runs the button's Click handlers as a real click
                // would, so the highlight, brushShapeClick and any mode change, such as to
                // textToolMode for TEXT, happen before the slider branch below reads
                // colorPlateMode.
                activeToolBtn.RaiseEvent(new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left) { RoutedEvent = Button.ClickEvent, Source = activeToolBtn });
            }
            var penColor = setting.Color;
            // The stored color uses the other toolkit's type and is converted to a WPF color
            // before being applied.
            SolidColorBrush brushColor = new SolidColorBrush(ImageAPI.winFromColor_to_wpfColor(penColor));
            setColor(brushColor);

            thicknessIcon.InnerColor = brushColor;
            setThicknessColor(brushColor);
            clearAllColorBtnSelected();

            bool isColorSet = false;
            // Looks for a palette button with exactly the same ARGB; break leaves only the current
            // container's loop, so an identical color in more than one container would select one
            // button in each.
            foreach (UIElement obj in colorBtnContainer1.Children)
            {
                if (obj is ColorButton)
                {
                    if (((obj as ColorButton).Background as SolidColorBrush).Color == brushColor.Color)
                    {
                        (obj as ColorButton).IsSelected = true;
                        isColorSet = true;
                        break;
                    }
                }
            }

            foreach (UIElement obj in colorBtnContainer2.Children)
            {
                if (obj is ColorButton)
                {
                    if (((obj as ColorButton).Background as SolidColorBrush).Color == brushColor.Color)
                    {
                        (obj as ColorButton).IsSelected = true;
                        isColorSet = true;
                        break;
                    }
                }
            }
            foreach (UIElement obj in colorBtnContainer3.Children)
            {
                if (obj is ColorButton)
                {
                    if (((obj as ColorButton).Background as SolidColorBrush).Color == brushColor.Color)
                    {
                        (obj as ColorButton).IsSelected = true;
                        isColorSet = true;
                        break;
                    }
                }
            }
            // A color matching no palette button is shown on the custom button instead; a
            // transparent color leaves every button unselected.
            if (isColorSet == false && brushColor.Color != Colors.Transparent)
            {
                this.customColorBtn.Background = brushColor;
                this.customColorBtn.IsSelected = true;
            }

            // The same PenWidth goes to whichever slider the current mode shows; mode3 feeds the
            // eraser slider, textToolMode the text size slider, and any other mode the pen
            // thickness slider.
            if (this.colorPlateMode == ColorPlateMode.mode3)
            {
                try
                {
                    // If assigning the stored width throws, the eraser slider falls back to 5.
                    eraserThicknessSlider.Value = setting.PenWidth;
                }
                catch (Exception e)
                {
                    eraserThicknessSlider.Value = 5;
                }
            }
            else if (this.colorPlateMode == ColorPlateMode.textToolMode)
            {
                try
                {
                    // If assigning the stored width throws, the text size slider falls back to 25.
                    textToolThicknessSlider.Value = setting.PenWidth;
                }
                catch (Exception e)
                {
                    textToolThicknessSlider.Value = 25;
                }

            }
            else
            {
                this.thicknessSlider.Value = setting.PenWidth;
            }

            
            
            // The stored style is an integer; each check converts it to the flag type and tests
            // one bit, setting its checkbox to match whether the bit is on or off.
            int ptype = setting.PenTypeStyle;
            if ((iwb.Setting.convertPenTypeStyle(ptype) & iwb.PEN_TYPE.PEN_TYPE_DISAPPEAR) == iwb.PEN_TYPE.PEN_TYPE_DISAPPEAR)
            {
                this.disappearingPen.IsChecked = true;
            }
            else
            {
                this.disappearingPen.IsChecked = false;
            }
            if ((iwb.Setting.convertPenTypeStyle(ptype) & iwb.PEN_TYPE.PEN_TYPE_FOUNTAIN) == iwb.PEN_TYPE.PEN_TYPE_FOUNTAIN)
            {
                this.fountainPen.IsChecked = true;
            }
            else
            {
                this.fountainPen.IsChecked = false;
            }
            if ((iwb.Setting.convertPenTypeStyle(ptype) & iwb.PEN_TYPE.PEN_TYPE_TRANSLUCENT_COLOR) == iwb.PEN_TYPE.PEN_TYPE_TRANSLUCENT_COLOR)
            {
                this.translucentPen.IsChecked = true;
            }
            else
            {
                this.translucentPen.IsChecked = false;
            }
            if ((iwb.Setting.convertPenTypeStyle(ptype) & iwb.PEN_TYPE.PEN_TYPE_SPEED_SIZED) ==
                iwb.PEN_TYPE.PEN_TYPE_SPEED_SIZED)
            {
                this.speedSize.IsChecked = true;
            }
            else
            {
                this.speedSize.IsChecked = false;
            }
        }

        /// <summary>
        /// read value from setting and set to the custom_ColorPlate.
        /// </summary>
        /// <param name="setting">set by File>>Setting>>Pen Tab>>Custom Color</param>
        /// 
        public void setColorPlate_to_setting_CustomColor(iwb.CustomColorSection setting)
        {
            // Only the custom button's background is updated; its selection, the shared settings
            // and setColor are not touched.
            var penColor = setting.Color;
            SolidColorBrush brushColor = new SolidColorBrush(ImageAPI.winFromColor_to_wpfColor(penColor));
            this.customColorBtn.Background = brushColor;
        }

        /// <summary>
        /// Chooses the collapse arrow image and which side is rounded based on the main menu's
        /// side; CornerRadius lists top-left, top-right, bottom-right, bottom-left.
        /// </summary>
        public iwb.MainMenuPosition RelativePosition
        {
            get
            {
                return m_mmpos;
            }
            set
            {
                m_mmpos = value;
                // Menu on the right gives a left arrow and rounds the left corners; menu on the
                // left mirrors both, and other positions keep the previous image and radius.
                if (value == iwb.MainMenuPosition.MainMenu_Right)
                {
                    this.collapseBtn.Image = (ImageSource)new ImageSourceConverter().ConvertFromString("pack://application:,,,/com.dormetro.annotator;component/image/mainMenu/btn_arrowLeft.png");
                    this.allCanvasRoundRect2.CornerRadius = new CornerRadius(5, 0, 0, 5);
                }
                else if (value == iwb.MainMenuPosition.MainMenu_Left)
                {
                    this.collapseBtn.Image = (ImageSource)new ImageSourceConverter().ConvertFromString("pack://application:,,,/com.dormetro.annotator;component/image/mainMenu/btn_arrowRight.png");
                    this.allCanvasRoundRect2.CornerRadius = new CornerRadius(0, 5, 5, 0);
                }
            }
        }

        /// <summary>
        /// Marking the event handled stops the bubbling left-button press at the plate, so
        /// ancestors do not also receive clicks made on it.
        /// </summary>
        private void colorPlateCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //Block Mouse Event;
            e.Handled = true;
        }

        private void eraserThicknessSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (setEraserBrushThickness != null)
            {
                setEraserBrushThickness(eraserThicknessSlider.Value);
            }
        }

        /// <summary>
        /// Undo and redo are reported by passing a fixed string as the button argument, so the
        /// receiver tells them apart by that string.
        /// </summary>
        private void undoBtn_Click(object sender, RoutedEventArgs e)
        {
            if (btnClick != null)
            {
                btnClick("undo");
            }
        }

        private void redoBtn_Click(object sender, RoutedEventArgs e)
        {
            if (btnClick != null)
            {
                btnClick("redo");
            }
        }
        private void closeBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Returns the value of the first checked lifetime option in order 3, 6, 10, 20, and 3 when
        /// none is checked.
        /// </summary>
        public double getDisappearInkTime()
        {
            if (inkTime_3s.IsChecked == true)
            {
                return 3;
            }
            else if (inkTime_6s.IsChecked == true)
            {
                return 6;
            }
            else if (inkTime_10s.IsChecked == true)
            {
                return 10;
            }
            else if (inkTime_20s.IsChecked == true)
            {
                return 20;
            }
            else
            {
                return 3;
            }
        }

        /// <summary>
        /// Steps the eraser size down from the truncated current value: 37.6 becomes 37 - 20 = 17,
        /// and a result below the slider's Minimum is clamped to Minimum.
        /// </summary>
        private void erase_s_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if ((int)eraserThicknessSlider.Value - eraser_step < eraserThicknessSlider.Minimum)
            {
                eraserThicknessSlider.Value = eraserThicknessSlider.Minimum;
            }
            else
            {
                eraserThicknessSlider.Value = (int)eraserThicknessSlider.Value - eraser_step;
            }
        }

        /// <summary>
        /// Steps the eraser size up the same way: 37.6 becomes 37 + 20 = 57, and a result above
        /// Maximum is clamped to Maximum.
        /// </summary>
        private void erase_l_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if ((int)eraserThicknessSlider.Value + eraser_step > eraserThicknessSlider.Maximum)
            {
                eraserThicknessSlider.Value = eraserThicknessSlider.Maximum;
            }
            else
            {
                eraserThicknessSlider.Value = (int)eraserThicknessSlider.Value + eraser_step;
            }
        }

        /// <summary>
        /// Forwards the text size slider value when a receiver is assigned.
        /// </summary>
        private void TextToolThicknessSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (setTextSize != null)
            {
                setTextSize(textToolThicknessSlider.Value);
            }
        }



    }
}
