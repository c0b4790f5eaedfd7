/*
 * Shows a movable, resizable shade on a canvas that the user can close. Each side has its own drag
 * handler, and each limits its dimension to MIN_WIDTH; a drag that would go below it is ignored
 * entirely rather than clamped. Dragging the left or top edge shifts the canvas position by the
 * same amount the size shrinks, so the opposite edge stays put.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;

namespace com.dormetro.annotator
{
    /// <summary>
    /// UC_ScreenShade.xaml 的互動邏輯
    /// </summary>
    public partial class UC_ScreenShade : UserControl
    {
        /// <summary>
        /// Minimum for both width and height in pixels.
        /// </summary>
        int MIN_WIDTH = 100;

        public UC_ScreenShade()
        {
            InitializeComponent();
        }

        private void closeBtn_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Visibility = Visibility.Hidden;
            (this.Parent as Canvas).Children.Remove(this);
        }

        private void resizeBtn_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // Left edge: for example width 150 with a change of 60 would leave 90, under 100, so
            // nothing changes.
            if (this.Width - e.HorizontalChange >= MIN_WIDTH)
            {
                double left = Canvas.GetLeft(this) + e.HorizontalChange;
                System.Windows.Controls.Canvas.SetLeft(this, left);
                this.Width = this.Width - e.HorizontalChange;
            }
        }

        private void resizeBtn_DragDelta2(object sender, DragDeltaEventArgs e)
        {
            if (this.Width + e.HorizontalChange >= MIN_WIDTH)
            {
                this.Width = this.Width + e.HorizontalChange;
            }
        }

        private void resizeBtn_DragDelta3(object sender, DragDeltaEventArgs e)
        {
            // Top edge: the same rule as the left edge, applied to height and Canvas.Top.
            if (this.Height - e.VerticalChange >= MIN_WIDTH)
            {
                double top = Canvas.GetTop(this) + e.VerticalChange;
                System.Windows.Controls.Canvas.SetTop(this, top);
                this.Height = this.Height - e.VerticalChange;
            }
        }

        private void resizeBtn_DragDelta4(object sender, DragDeltaEventArgs e)
        {
            if (this.Height + e.VerticalChange >= MIN_WIDTH)
            {
                this.Height = this.Height + e.VerticalChange;
            }
        }

        private void resizeBtn_DragStarted(object sender, DragStartedEventArgs e)
        {
        }

        /// <summary>
        /// Moves the whole shade by the drag offset without changing its size.
        /// </summary>
        private void all_DragDelta(object sender, DragDeltaEventArgs e)
        {
            double left = Canvas.GetLeft(this) + e.HorizontalChange;
            System.Windows.Controls.Canvas.SetLeft(this, left);
            double top = Canvas.GetTop(this) + e.VerticalChange;
            System.Windows.Controls.Canvas.SetTop(this, top);
        }
    }
}
