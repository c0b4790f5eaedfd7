using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace com.dormetro.annotator
{
    /// <summary>
    /// The compass. The control's origin is the compass's centre: drag the centre to move it, the square on
    /// the arm to set the radius, and the pen at the arm's end to draw an arc around the centre.
    /// While the pen turns, drawArcOnDrawingLayer gets the whole arc drawn so far (to show it) and drawPoint
    /// each step (the whiteboard gathers the steps); when the pen is let go drawPoint gets isFinish = true.
    /// Rectangles are the circle's bounds: drawArcOnDrawingLayer's in controlOwner's coordinates, drawPoint's on
    /// the whiteboard's page (plus the owner's scroll offset, as its pen path adds); angles are in degrees, clockwise from
    /// the x axis, as System.Drawing.Graphics.DrawArc takes them.
    /// </summary>
    public partial class UC_Compass : UserControl
    {
        public delegate void deleDrawPoint(System.Drawing.Rectangle rect, float startAngle, float sweepAngle, bool isFinish = false);

        public deleDrawPoint drawPoint;
        public deleDrawPoint drawArcOnDrawingLayer;

        public object controlOwner { get; set; }

        double radius = 100;
        double min_radius = 20;
        double angle = 0;   // of the arm, in degrees, not wrapped to 0-360 while drawing
        double minAngle, maxAngle;
        bool isDrawing = false;
        Point prePoint;

        public UC_Compass()
        {
            InitializeComponent();
            placeArm();
        }

        public void setPen(Color color)
        {
            thumbPen.Background = new SolidColorBrush(color);
        }

        private void placeArm()
        {
            double x = radius * Math.Cos(angle * Math.PI / 180);
            double y = radius * Math.Sin(angle * Math.PI / 180);
            armLine.X2 = x;
            armLine.Y2 = y;
            Canvas.SetLeft(thumbPen, x);
            Canvas.SetTop(thumbPen, y);
            Canvas.SetLeft(thumbRadius, x * 2 / 3);
            Canvas.SetTop(thumbRadius, y * 2 / 3);
        }

        private Point mousePosition()
        {
            return Mouse.GetPosition(controlOwner as IInputElement);
        }

        private Point centre()
        {
            return TranslatePoint(new Point(0, 0), controlOwner as UIElement);
        }

        private System.Drawing.Rectangle circleRect(bool onPage = false)
        {
            Point c = centre();
            if (onPage)
            {
                ScrollViewer page = (controlOwner as DrawingAppMainWindow).finalImageLayerContainer;
                c.Offset(page.HorizontalOffset, page.VerticalOffset);
            }
            return new System.Drawing.Rectangle((int)Math.Round(c.X - radius), (int)Math.Round(c.Y - radius), (int)Math.Round(radius * 2), (int)Math.Round(radius * 2));
        }

        private void thumbCenter_DragStarted(object sender, DragStartedEventArgs e)
        {
            prePoint = mousePosition();
            e.Handled = true;
        }

        private void thumbCenter_DragDelta(object sender, DragDeltaEventArgs e)
        {
            Point mp = mousePosition();
            Canvas.SetLeft(this, Canvas.GetLeft(this) + mp.X - prePoint.X);
            Canvas.SetTop(this, Canvas.GetTop(this) + mp.Y - prePoint.Y);
            prePoint = mp;
            e.Handled = true;
        }

        private void thumbRadius_DragDelta(object sender, DragDeltaEventArgs e)
        {
            Point c = centre();
            Point mp = mousePosition();
            radius = Math.Max(min_radius, Math.Sqrt((mp.X - c.X) * (mp.X - c.X) + (mp.Y - c.Y) * (mp.Y - c.Y)) * 3 / 2);
            angle = Math.Atan2(mp.Y - c.Y, mp.X - c.X) * 180 / Math.PI;
            placeArm();
            e.Handled = true;
        }

        private void thumbPen_DragStarted(object sender, DragStartedEventArgs e)
        {
            minAngle = maxAngle = angle;
            isDrawing = false;
            e.Handled = true;
        }

        private void thumbPen_DragDelta(object sender, DragDeltaEventArgs e)
        {
            Point c = centre();
            Point mp = mousePosition();
            double newAngle = Math.Atan2(mp.Y - c.Y, mp.X - c.X) * 180 / Math.PI;
            // turn by the shortest way, so that the angle goes on past 360 or below 0
            double step = newAngle - angle;
            step -= 360 * Math.Round(step / 360);
            if (step == 0)
            {
                return;
            }

            // drawPoint gets the step's arc; the whiteboard keeps the smallest and largest start angle, so the
            // first step starts at the angle the pen started from and each later one at the angle reached
            System.Drawing.Rectangle rect = circleRect();
            if (drawPoint != null)
            {
                if (isDrawing)
                {
                    drawPoint(circleRect(true), (float)(angle + step), (float)-step);
                }
                else
                {
                    drawPoint(circleRect(true), (float)angle, (float)step);
                }
            }
            angle += step;
            minAngle = Math.Min(minAngle, angle);
            maxAngle = Math.Max(maxAngle, angle);
            isDrawing = true;
            if (drawArcOnDrawingLayer != null)
            {
                drawArcOnDrawingLayer(rect, (float)minAngle, (float)(maxAngle - minAngle));
            }
            placeArm();
            e.Handled = true;
        }

        private void thumbPen_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            if (isDrawing && drawPoint != null)
            {
                drawPoint(circleRect(true), (float)minAngle, (float)(maxAngle - minAngle), true);
            }
            isDrawing = false;
            angle %= 360;
            e.Handled = true;
        }

        private void closeBtn_Click(object sender, RoutedEventArgs e)
        {
            Visibility = Visibility.Hidden;
        }
    }
}
