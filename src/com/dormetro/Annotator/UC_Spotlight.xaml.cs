/*
 * Shows a spotlight circle that can be dragged, resized and closed inside a Canvas-based control.
 * The spotlightCircle thumb carries the circle's position, and XOR_Circle.Center is kept at that
 * thumb's centre. resizeBtn always sits at the bottom-right corner of the circle's bounding box.
 * Resizing keeps the centre fixed, so it relies on center_x/center_y, which are refreshed when the
 * circle is dragged and when a resize drag starts. Closing removes the control and then fires the
 * closeSelf callback.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace com.dormetro.annotator
{
    public partial class UC_Spotlight : UserControl
    {
        /// <summary>
        /// Optional callback fired after the control has removed itself.
        /// </summary>
        public deleCloseSelf closeSelf;
        Point pointStart;
        double previous_spotlight_radius;
        /// <summary>
        /// Circle centre used as the fixed point while resizing.
        /// </summary>
        double center_x;
        double center_y;
        public UC_Spotlight()
        {
            InitializeComponent();
        }
        public void reset_init()
        {
            // Resets to a 150-pixel circle centred in the control; in a 600x400 control it lands
            // at (225, 125) with centre (300, 200).
            spotlightCircle.Width = 150;
            spotlightCircle.Height = 150;
            Canvas.SetLeft(this.spotlightCircle, (this.Width - spotlightCircle.Width) / 2);
            Canvas.SetTop(this.spotlightCircle, (this.Height - spotlightCircle.Height) / 2);
            XOR_Circle.Center = new Point(Canvas.GetLeft(this.spotlightCircle) + spotlightCircle.Width / 2, Canvas.GetTop(this.spotlightCircle) + spotlightCircle.Height / 2);
            reposition_resizeBtn();
        }

        private void spotlightCircle_DragDelta(object sender, DragDeltaEventArgs e)
        {
            double top = Canvas.GetTop(this.spotlightCircle) + e.VerticalChange;
            double left = Canvas.GetLeft(this.spotlightCircle) + e.HorizontalChange;
            Canvas.SetLeft(this.spotlightCircle, left);
            Canvas.SetTop(this.spotlightCircle, top);
            // The circle's centre follows the thumb, and the cached centre is updated so a later
            // resize pivots about the new spot.
            XOR_Circle.Center = new Point(left + spotlightCircle.Width / 2, top + spotlightCircle.Height / 2);
            center_x = XOR_Circle.Center.X;
            center_y = XOR_Circle.Center.Y;
            reposition_resizeBtn();
        }

        private void reposition_resizeBtn()
        {
            // Places the button at the bounding box's bottom-right, that is (centre + radius,
            // centre + radius).
            Canvas.SetLeft(this.resizeBtn, Canvas.GetLeft(this.spotlightCircle) + spotlightCircle.Width);
            Canvas.SetTop(this.resizeBtn, Canvas.GetTop(this.spotlightCircle) + spotlightCircle.Height);
        }

        private void closeBtn_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            (this.Parent as Canvas).Children.Remove(this);
            if (closeSelf != null)
            {
                // Runs only after removal and only if a callback was assigned.
                closeSelf();
            }
        }

        private void resizeBtn_DragStarted(object sender, DragStartedEventArgs e)
        {
            pointStart = new Point(Canvas.GetLeft(this.resizeBtn), Canvas.GetTop(this.resizeBtn));
            previous_spotlight_radius = spotlightCircle.Width / 2;
            // Captures the current centre before any resize step uses it, since reset_init does
            // not set these fields.
            center_x = XOR_Circle.Center.X;
            center_y = XOR_Circle.Center.Y;
        }

        private void resizeBtn_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // The radius comes only from the horizontal distance between the button's new Left and
            // the centre; vertical movement is ignored. With the centre at x=200 and the button at
            // 275, a +25 drag gives radius 100 and diameter 200. Math.Abs means a drag past the
            // centre still yields a positive radius, and the button is then redrawn on the right
            // side.
            double newTop = Canvas.GetTop(this.resizeBtn) + e.VerticalChange;
            double newLeft = Canvas.GetLeft(this.resizeBtn) + e.HorizontalChange;
            Point newPoint = new Point(newLeft, newTop);
            double deltaX = newPoint.X - center_x;
            double radius = Math.Abs(deltaX);//radius = half of diameter

            double new_spotlight_diameter = radius * 2;
            spotlightCircle.Width = new_spotlight_diameter;
            spotlightCircle.Height = new_spotlight_diameter;

            Canvas.SetLeft(this.spotlightCircle, center_x - radius);
            Canvas.SetTop(this.spotlightCircle, center_y - radius);
            reposition_resizeBtn();
        }

        /// <summary>
        /// Parameterless callback type used by closeSelf.
        /// </summary>
        public delegate void deleCloseSelf();
    }
}
