/*
 * Lets a rectangular shade placed on a Canvas be moved, resized from any of its four edges and
 * closed. Each drag handler reads the control's Canvas.Left/Top and Width/Height and writes them
 * straight back, so nothing is carried between drag events apart from the control's own layout
 * values.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace com.dormetro.Annotator
{
    public partial class UC_ScreenShade : UserControl
    {
        /// <summary>
        /// Minimum size in pixels, applied to height as well as width; a drag step that would go
        /// below it is dropped whole rather than clamped.
        /// </summary>
        int MIN_WIDTH = 100;
        public UC_ScreenShade()
        {
            InitializeComponent();
        }

        private void closeBtn_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The control is hidden, then detached from its parent, which is expected to be a
            // Canvas.
            this.Visibility = Visibility.Hidden;
            (this.Parent as Canvas).Children.Remove(this);
        }
        /// <summary>
        /// Left-edge resize: the control shifts right by the delta and narrows by the same amount,
        /// so its right edge stays put. With width 300 and a +50 drag, Left grows by 50 and width
        /// becomes 250; a +210 drag (width 90) is ignored.
        /// </summary>
        private void resizeBtn_DragDelta(object sender, DragDeltaEventArgs e)
        {
            Thumb t = (Thumb)sender;
            if (this.Width - e.HorizontalChange >= MIN_WIDTH)
            {
                double left = Canvas.GetLeft(this) + e.HorizontalChange;
                Canvas.SetLeft(this, left);
                this.Width -= e.HorizontalChange;
            }
        }
        /// <summary>
        /// Right-edge resize: only the width changes, so Left is left alone.
        /// </summary>
        private void resizeBtn_DragDelta2(object sender, DragDeltaEventArgs e)
        {
            Thumb t = (Thumb)sender;

            if (this.Width + e.HorizontalChange >= MIN_WIDTH)
            {
                this.Width += e.HorizontalChange;
            }
        }

        /// <summary>
        /// Top-edge resize, the vertical counterpart of the left-edge handler: Top moves by the
        /// delta and the height shrinks by it, keeping the bottom edge fixed.
        /// </summary>
        private void resizeBtn_DragDelta3(object sender, DragDeltaEventArgs e)
        {
            Thumb t = (Thumb)sender;

            if (this.Height - e.VerticalChange >= MIN_WIDTH)
            {
                double left = Canvas.GetTop(this) + e.VerticalChange;
                Canvas.SetTop(this, left);
                this.Height -= e.VerticalChange;
            }
        }

        private void resizeBtn_DragDelta4(object sender, DragDeltaEventArgs e)
        {
            Thumb t = (Thumb)sender;

            if (this.Height + e.VerticalChange >= MIN_WIDTH)
            {
                this.Height += e.VerticalChange;
            }
        }

        private void resizeBtn_DragStarted(object sender, DragStartedEventArgs e)
        {

        }

        /// <summary>
        /// Moves the whole control by the drag delta without changing its size.
        /// </summary>
        private void all_DragDelta(object sender, DragDeltaEventArgs e)
        {
            double left = Canvas.GetLeft(this) + e.HorizontalChange;
            Canvas.SetLeft(this, left);

            double top = Canvas.GetTop(this) + e.VerticalChange;
            Canvas.SetTop(this, top);
        }


    }
}
