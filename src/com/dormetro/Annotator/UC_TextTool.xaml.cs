/*
 * A text box placed on a parent Canvas that the user can resize, move, edit and then confirm or
 * cancel. The four corner thumbs resize it in Thumb_DragDelta, changing Canvas.Left or Canvas.Top
 * when a left or top edge moves so that the opposite corner stays put. The move thumbs shift the
 * box by the pointer's movement since prePoint, which thumbMove_DragStarted records at the start
 * of each drag. Confirming makes the text read-only, hides the handles and button panel, then
 * calls confirmTextTool. Cancelling removes the control from its Canvas.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
namespace com.dormetro.annotator
{
    public partial class UC_TextTool : UserControl
    {
        public delegate void dele_ConfirmClick();
        public dele_ConfirmClick confirmTextTool;

        private System.Windows.Point prePoint;

        /// <summary>
        /// These are lower bounds on size. A drag that would go below a bound is ignored on that
        /// axis rather than clamped to it.
        /// </summary>
        private double minWidth = 45;
        private double minHeight = 45;

        public object controlOwner { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="UC_TextTool"/> class.
        /// </summary>
        public UC_TextTool()
        {
            InitializeComponent();
            this.BorderThickness = new Thickness(0);

            // With the origin at the bottom-left, any render transform pivots around the
            // lower-left corner.
            this.RenderTransformOrigin = new Point(0, 1);

            this.SizeChanged += UC_SizeChanged;
        }

        private void UC_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // after user resize
            {
                // the textbox can't get all height, maybe it's a bug.
                textContextEditor.Height = uiCanvas.ActualHeight - 4;  
                // when height up to big, textboxt still not auto size.
                textContextEditor.TextWrapping = TextWrapping.Wrap;
            }
            e.Handled = true;
        }

        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            switch ((sender as Thumb).Name)
            {
                case "thumbLeftTop":
                    {
                        // Dragging the top-left corner upward gives a negative VerticalChange,
                        // which grows the height. Top moves by the same amount so the bottom edge
                        // stays fixed. For example, Height 100, Top 50 and VerticalChange -10 give
                        // Height 110 and Top 40.
                        var height = this.Height - e.VerticalChange;
                        var width = this.Width - e.HorizontalChange;

                        // Height and Top change only together. Changing Height without Top would
                        // move the bottom edge instead of the top.
                        if (height >= this.minHeight)
                        {
                            this.Height = height;
                            // The owner must set Canvas.Top and Canvas.Left. These attached
                            // properties default to NaN, and NaN plus any change stays NaN.
                            this.SetValue(Canvas.TopProperty, (double)this.GetValue(Canvas.TopProperty) + e.VerticalChange);
                        }

                        // Each axis is checked separately, so a diagonal drag keeps resizing one
                        // axis after the other has reached its minimum.
                        if (width >= this.minWidth)
                        {
                            this.Width = width;
                            this.SetValue(Canvas.LeftProperty, (double)this.GetValue(Canvas.LeftProperty) + e.HorizontalChange);
                        }
                        break;
                    }

                case "thumbRightTop":
                    {
                        var height = this.Height - e.VerticalChange;
                        // The right edge follows the pointer, so only Width changes on that side.
                        // The top edge still needs Top shifted.
                        var width = this.Width + e.HorizontalChange;

                        if (width >= this.minWidth)
                            this.Width = width;

                        if (height >= this.minHeight)
                        {
                            this.Height = height;
                            this.SetValue(Canvas.TopProperty, (double)this.GetValue(Canvas.TopProperty) + e.VerticalChange);
                        }
                        break;
                    }

                case "thumbLeftBottom":
                    {
                        // This mirrors the top-right case: the left edge moves Left along with
                        // Width, and the bottom edge needs only Height.
                        var height = this.Height + e.VerticalChange;
                        var width = this.Width - e.HorizontalChange;

                        if (width >= this.minWidth)
                        {
                            this.Width = width;
                            this.SetValue(Canvas.LeftProperty, (double)this.GetValue(Canvas.LeftProperty) + e.HorizontalChange);
                        }

                        if (height >= this.minHeight)
                            this.Height = height;
                        break;
                    }

                case "thumbRightBottom":
                    {
                        // The top-left corner is the anchor here, so neither Left nor Top changes.
                        var height = this.Height + e.VerticalChange;
                        var width = this.Width + e.HorizontalChange;

                        if (width >= this.minWidth)
                            this.Width = width;

                        if (height >= this.minHeight)
                            this.Height = height;

                        break;
                    }

                // All three move thumbs share this branch. It depends on prePoint having been set
                // when the drag started; otherwise the first step is measured from an old or
                // default point.
                case "thumbMove2":
                case "thumbMove3":
                case "thumbMove":
                    {
						// The pointer is read in the owner window's coordinates, which don't move
						// with the control, rather than from the thumb's own drag changes.
						Point pos =Mouse.GetPosition(this.controlOwner as DrawingAppMainWindow);
						double topLen = 0, leftLen = 0;

						double currentTop = (double)this.GetValue(Canvas.TopProperty);
						double currentLeft = (double)this.GetValue(Canvas.LeftProperty);
						// For example, prePoint (100,100), pointer (110,95), Top 50 and Left 20
						// give Top 45 and Left 30.
						double offsetX = pos.X - this.prePoint.X;
						double offsetY = pos.Y - this.prePoint.Y;
						topLen = currentTop + offsetY;
						leftLen= currentLeft + offsetX;

						this.SetValue(Canvas.TopProperty, topLen);
						this.SetValue(Canvas.LeftProperty, leftLen);

						// the button area is 30 high; when it would leave the canvas, show it above the tool
						if( topLen + this.Height + 30 > (this.Parent as Canvas).Height )
							this.textTool_panel_canvas.SetValue(Canvas.TopProperty, -30.0 ) ;
						else
							this.textTool_panel_canvas.SetValue(Canvas.TopProperty, this.uiCanvas.ActualHeight);

						// Saving the pointer makes the next offset a step from this event. Without
						// it the offsets would pile up from the drag start and the box would speed
						// away from the pointer.
						this.prePoint = pos;
						break;
                    }
            }
            e.Handled = true;
        }

		private void thumbMove_DragStarted( object sender , DragStartedEventArgs e)
		{
			Point pos =Mouse.GetPosition(this.controlOwner as DrawingAppMainWindow);
			// This is the reference point for the first move step in Thumb_DragDelta.
			this.prePoint = new Point( pos.X , pos.Y );

            e.Handled = true;
		}
        /// <summary>
        /// Focuses to text context.
        /// </summary>
        public void focusToTextContextEditor()
        {
            this.InvalidateVisual();

            textContextEditor.Focus();
            // Setting the focused element of the editor's focus scope, as well as keyboard focus,
            // lets the caret return to the editor when that scope gets focus again.
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(textContextEditor), textContextEditor);
        }

        /// <summary>
        /// Sets the text tool.
        /// </summary>
        /// <param name="colorBrush">The color brush.</param>
        /// <param name="fontSize">The font size.</param>
        public void setTextTool(Brush colorBrush, double fontSize)
        {
            this.textContextEditor.Foreground = colorBrush;
            this.textContextEditor.FontSize = fontSize;
        }

        /// <summary>
        /// Cancelling only takes the control off its parent Canvas; confirmTextTool is not called.
        /// The parent must be a Canvas.
        /// </summary>
        private void cancelClickBlock_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            (this.Parent as Canvas).Children.Remove(this);
            e.Handled = true;
        }

        /// <summary>
        /// This is public and accepts a null e (checked below), so the owner can confirm the text
        /// directly without a mouse event.
        /// </summary>
        public void confirmClickBlock_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Collapsing the selection to the start clears any highlight before the text is
            // locked.
            this.textContextEditor.Select(0, 0);
            this.textContextEditor.IsReadOnly = true;
            // fakeBtn is visible just long enough to take focus, which pulls keyboard focus out of
            // the editor. It is collapsed again right away.
            fakeBtn.Visibility = Visibility.Visible;
            fakeBtn.Focus();
            fakeBtn.Visibility = Visibility.Collapsed;
            textTool_panel_canvas.Visibility = Visibility.Collapsed;
            thumbMove.Visibility = Visibility.Collapsed;
            thumbLeftTop.Visibility = Visibility.Collapsed;
            thumbLeftBottom.Visibility = Visibility.Collapsed;
            thumbRightTop.Visibility = Visibility.Collapsed;
            thumbRightBottom.Visibility = Visibility.Collapsed;
            thumbMove3.Visibility = Visibility.Collapsed;
            if (confirmTextTool != null)
            {
                confirmTextTool();
            }
            if (e != null)
            {
                e.Handled = true;
            }
        }
    }
}
