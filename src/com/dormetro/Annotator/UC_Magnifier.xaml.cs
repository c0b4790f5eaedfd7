/*
 * A WPF control that shows a circular magnifier the user can move and resize on a canvas. The
 * circle's bounding box, the center of XOR_Circle and a resize handle at the circle's lower-right
 * bounding corner are kept in step after every move or resize. After each move or resize the
 * freshSelf callback lets the host redraw. The host supplies the magnified picture through
 * setImage. It is told through closeSelf when the control removes itself and through
 * changeMagnifierFactor on a double-click.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace com.dormetro.annotator
{
    /// <summary>
    /// Interaction logic for UC_Magnifier.xaml
    /// </summary>
    public partial class UC_Magnifier : UserControl
    {
        public delegate void deleChangeMagnifierFactor();
        public delegate void deleCloseSelf();
        public delegate void deleRefreshSelf();

        /// <summary>
        /// Each callback is checked for null before it is invoked, so leaving one unset just skips
        /// that notification.
        /// </summary>
        public deleCloseSelf closeSelf;
        public deleRefreshSelf freshSelf;
        public deleChangeMagnifierFactor changeMagnifierFactor;

        public UC_Magnifier()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Centers a circle of the given size in the control, e.g. a 400x300 control with a 100x100
        /// circle gives left 150, top 100 and center (200,150). center_x/center_y are not updated
        /// here; resizeBtn_DragStarted reads them from XOR_Circle.Center.
        /// </summary>
        public void reset_init(int circle_W, int circle_H)
        {
            spotlightCircle.Width = circle_W;
            spotlightCircle.Height = circle_H;

            Canvas.SetLeft(spotlightCircle, (this.Width - spotlightCircle.Width) / 2);
            Canvas.SetTop(spotlightCircle, (this.Height - spotlightCircle.Height) / 2);

            XOR_Circle.Center = new Point(Canvas.GetLeft(spotlightCircle) + spotlightCircle.Width / 2, Canvas.GetTop(spotlightCircle) + spotlightCircle.Height / 2);
            reposition_resizeBtn();

        }

        /// <summary>
        /// Shifts the circle by the drag change and moves XOR_Circle's center and the cached center
        /// with it.
        /// </summary>
        private void spotlightCircle_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            double top = Canvas.GetTop(spotlightCircle) + e.VerticalChange;
            double left = Canvas.GetLeft(spotlightCircle) + e.HorizontalChange;

            Canvas.SetLeft(spotlightCircle, left);
            Canvas.SetTop(spotlightCircle, top);
            XOR_Circle.Center = new Point(left + spotlightCircle.Width / 2, top + spotlightCircle.Height / 2);
            center_x = XOR_Circle.Center.X;
            center_y = XOR_Circle.Center.Y;

            reposition_resizeBtn();
            if (freshSelf != null)
                freshSelf();

        }

        /// <summary>
        /// Puts the handle at the bottom-right corner of the circle's bounding box.
        /// </summary>
        void reposition_resizeBtn()
        {
            Canvas.SetLeft(resizeBtn, Canvas.GetLeft(spotlightCircle) + spotlightCircle.Width);
            Canvas.SetTop(resizeBtn, Canvas.GetTop(spotlightCircle) + spotlightCircle.Height);
        }

        /// <summary>
        /// Removes the control from its parent canvas before notifying the host, then marks the
        /// press handled so it is not routed any further.
        /// </summary>
        private void closeBtn_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            (this.Parent as Canvas).Children.Remove(this);

            if (closeSelf != null)
                closeSelf();

            e.Handled = true;
        }

        System.Windows.Point pointStart = new Point();
        double previous_spotlight_radius;

        double center_x = 0;
        double center_y = 0;

        const int magnifier_circle_min_radius = 10;
        /// <summary>
        /// Caches the current center so the resize below keeps the circle centered on it.
        /// </summary>
        private void resizeBtn_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            pointStart = new System.Windows.Point(Canvas.GetLeft(resizeBtn), Canvas.GetTop(resizeBtn));
            previous_spotlight_radius = spotlightCircle.Width / 2;
            center_x = XOR_Circle.Center.X;
            center_y = XOR_Circle.Center.Y;

        }

        /// <summary>
        /// The new radius is only the horizontal distance from the center to where the handle would
        /// move. With center_x 200 and the handle dragged to 260, the radius is 60, the circle 120
        /// wide and its left edge 140. Radii at or below 10 are clamped to 10, so the diameter
        /// never drops below 20.
        /// </summary>
        private void resizeBtn_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            double top = Canvas.GetTop(resizeBtn) + e.VerticalChange;
            double left = Canvas.GetLeft(resizeBtn) + e.HorizontalChange;


            Point nowPoint = new System.Windows.Point(left, top);


            double distance = Math.Abs(nowPoint.X - center_x);

            if (distance <= magnifier_circle_min_radius)
                distance = magnifier_circle_min_radius;
            spotlightCircle.Width = distance * 2;
            spotlightCircle.Height = distance * 2;

            // Placing the box at center minus radius keeps the center fixed, so XOR_Circle needs
            // no update.
            Canvas.SetLeft(spotlightCircle, center_x - distance);
            Canvas.SetTop(spotlightCircle, center_y - distance);

            if (freshSelf != null)
                freshSelf();


            reposition_resizeBtn();


        }


        /// <summary>
        /// Needs the circle's template to be applied and to contain an ImageBrush named
        /// magnifierImage.
        /// </summary>
        public void setImage(ImageSource img)
        {
            System.Windows.Media.ImageBrush MyBrush = spotlightCircle.Template.FindName("magnifierImage", spotlightCircle) as System.Windows.Media.ImageBrush;
            MyBrush.ImageSource = img;
        }

        /// <summary>
        /// Centers the circle on the pointer. GetPosition(null) is measured against the root
        /// element, not this canvas.
        /// </summary>
        private void spotlightCanvas_MouseDown(object sender, MouseButtonEventArgs e)
        {

            var left = e.GetPosition(null).X - (spotlightCircle.Width / 2);
            var top = e.GetPosition(null).Y - (spotlightCircle.Height / 2);
            Canvas.SetLeft(spotlightCircle, left);
            Canvas.SetTop(spotlightCircle, top);
            XOR_Circle.Center = new Point(left + spotlightCircle.Width / 2, top + spotlightCircle.Height / 2);

            center_x = XOR_Circle.Center.X;
            center_y = XOR_Circle.Center.Y;

            reposition_resizeBtn();

            if (freshSelf != null)
                freshSelf();

            e.Handled = true;
        }


        private void spotlightCircle_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (changeMagnifierFactor != null)
                changeMagnifierFactor();

        }


        /// <summary>
        /// Marks the right-button release handled so ancestors do not receive it.
        /// </summary>
        private void spotlightCanvas_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }
    }
}
