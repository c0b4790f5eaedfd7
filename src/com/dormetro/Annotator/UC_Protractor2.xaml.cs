/*
 * A semicircular protractor control whose local origin (0,0) is the centre of its straight edge,
 * with the arc drawn above it at negative Y. SizeChanged rebuilds the scale ticks and numbers on
 * the template's degreeCanvas from the current width. Thumb_DragDelta routes each drag by thumb
 * name to resizing and rotating the control, moving it, or dragging the red dot that measures an
 * angle. Moving relies on prePoint, which thumbMove_DragStarted must set before the first delta.
 * The close button removes the control from its parent Canvas and then calls closeSelf.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Ink;
using System.Xml.Serialization;
using System.Windows.Input;
using System.Windows.Media.Effects;
using System.Windows.Controls.Primitives;
using com.dormetro.toolkit.recognize;

namespace com.dormetro.annotator
{
    /// <summary>
    /// UC_Protractor2.xaml 的互動邏輯
    /// </summary>
    public partial class UC_Protractor2 : UserControl
    {
        public UC_Protractor2()
        {
            InitializeComponent();


            // Rotations set during a resize turn the control about this origin, which is the
            // protractor centre.
            this.RenderTransformOrigin = new Point(0, 0);
            this.SizeChanged += UC_Protractor2_SizeChanged;

            // Builds the thumb's template now, in the constructor, so the named parts can be
            // looked up before the control is loaded.
            thumbMove.ApplyTemplate();


            //注意：需先 GetTemplateChild 或 FindName 在 template中的元件，否則不會出現。
            outerArc1 = (PathFigure)thumbMove.Template.FindName("outerArc1", thumbMove);
            outerArcSeg1 = (ArcSegment)thumbMove.Template.FindName("outerArcSeg1", thumbMove);
            degreeCanvas = (Canvas)thumbMove.Template.FindName("degreeCanvas", thumbMove);
            closeBtn = (Image)thumbMove.Template.FindName("closeBtn", thumbMove);
            closeBtn.MouseLeftButtonDown += closeBtn_MouseLeftButtonDown;

            redDotLine.MouseLeftButtonDown += redDotLine_MouseLeftButtonDown;

        }
        /// <summary>
        /// Signature of the callback run after the close button has removed the control.
        /// </summary>
        public delegate void deleCloseSelf();
        private PathFigure outerArc1;
        private ArcSegment outerArcSeg1;
        private Canvas degreeCanvas;
        private Image closeBtn;
        public deleCloseSelf closeSelf;

        private Point redDotMouseDownOffset;
        private double toolRadius;
        private Point prePoint;
        /// <summary>
        /// Smallest radius a resize can set, so the width never drops below 360.
        /// </summary>
        private double min_radius = 180;
        /// <summary>
        /// Measures the red dot's angle against the baseline ray from the centre (0,0) towards
        /// (100,0), in the control's own coordinates. Results outside 0–180 leave the labels
        /// unchanged. angle1 shows the angle and angle2 its supplement, both rounded to one
        /// decimal, placed 100 units out along the dot's direction; Y is negated because canvas Y
        /// grows downward. Example: 30° gives "30°" and "150°" near (86.6, -50).
        /// </summary>
        private void calculateAngle()
        {
            Point center = new Point(0, 0);
            Point ruler_end = new Point(100, 0);
            Point thumb_coord = new Point(Canvas.GetLeft(thumbRedDot), Canvas.GetTop(thumbRedDot));
            double angle = MathAPI.angle_from_3_Point(ruler_end, center, thumb_coord);
            if (angle >= 0 && angle <= 180)
            {
                angle1.Content = Math.Round(angle, 1).ToString() + "°";
                angle2.Content = Math.Round(180 - angle, 1).ToString() + "°";

                // Up to 90° the two labels sit on either side of the 100-unit point; past 90° they
                // are swapped, using each other's measured sizes as offsets.
                if (angle <= 90)
                {
                    Canvas.SetLeft(angle1, 100 * Math.Cos(angle * Math.PI / 180));
                    Canvas.SetTop(angle1, -(100 * Math.Sin(angle * Math.PI / 180)));
                    Canvas.SetLeft(angle2, 100 * Math.Cos(angle * Math.PI / 180) - angle2.ActualWidth);
                    Canvas.SetTop(angle2, -(100 * Math.Sin(angle * Math.PI / 180)) - angle2.ActualHeight);
                }
                else
                {
                    Canvas.SetLeft(angle2, 100 * Math.Cos(angle * Math.PI / 180) - angle1.ActualWidth);
                    Canvas.SetTop(angle2, -(100 * Math.Sin(angle * Math.PI / 180)) + angle1.ActualHeight - 20);
                    Canvas.SetLeft(angle1, 100 * Math.Cos(angle * Math.PI / 180) + angle2.ActualWidth);
                    Canvas.SetTop(angle1, -(100 * Math.Sin(angle * Math.PI / 180)) - angle2.ActualHeight);
                }
            }
        }

        /// <summary>
        /// Removes this control from its parent Canvas, marks the click handled, then notifies
        /// closeSelf if one is set.
        /// </summary>
        private void closeBtn_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            (Parent as Canvas).Children.Remove(this);
            e.Handled = true;//暫停白板的事件觸發

            if(closeSelf!=null)
            {
                closeSelf();
            }
        }

        private void redDotLine_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;//暫停白板的事件觸發
        }
        /// <summary>
        /// Expected to be a DrawingAppMainWindow; the drag handlers read mouse positions relative
        /// to it.
        /// </summary>
        public object controlOwner { get; set; }
        /// <summary>
        /// Rebuilds the scale whenever the size changes, including when a resize drag sets Width.
        /// The radius is half the actual width, and angle i is measured counter-clockwise from the
        /// right end of the baseline.
        /// </summary>
        private void UC_Protractor2_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            clear_line();

            toolRadius = this.ActualWidth / 2;
            double radius = toolRadius;
            // One outer tick per degree, 181 including both ends, drawn inward from the rim: 9
            // units long at multiples of 10, 7 at other multiples of 5, 4 otherwise. Example:
            // width 400 gives radius 200, so the 0° tick runs from (191,0) to (200,0).
            for (int i = 0; i <= 180; i++)
            {

                Line l = new Line();
                l.Stroke = Brushes.Black;
                l.StrokeThickness = 1;

                double length = 9;
                if (i % 10 != 0)
                {
                    if (i % 5 == 0)
                    {
                        length = 7;
                    }
                    else
                    {
                        length = 4;
                    }
                }
                l.X1 = (radius - length) * Math.Cos((i * Math.PI / 180));
                l.Y1 = -((radius - length) * Math.Sin((i * Math.PI / 180)));
                l.X2 = radius * Math.Cos((i * Math.PI / 180));
                l.Y2 = -(radius * Math.Sin((i * Math.PI / 180)));




                // Each 10° mark gets two numbers: the outer ring, 30 units in from the rim, shows
                // 180−i, and the inner ring at 0.69 of the radius shows i. With radius 200, i=0
                // centres "180" at (170,0) and "0" at (138,0).
                if (i % 10 == 0) //10
                {

                    TextBlock text = new TextBlock();
                    text.Text = (180 - i).ToString();
                    double text_x = (radius - 30) * Math.Cos((i * Math.PI / 180));
                    double text_y = -((radius - 30) * Math.Sin((i * Math.PI / 180)));

                    if (i == 90)
                    {
                        text.FontSize = 20;

                    }
                    // Measuring before the text is added gives a DesiredSize, used to centre the
                    // number on its point.
                    text.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
                    Canvas.SetLeft(text, text_x - (text.DesiredSize.Width / 2));
                    Canvas.SetTop(text, text_y - (text.DesiredSize.Height / 2));
                    degreeCanvas.Children.Add(text);


                    //另一邊反過來的數字
                    TextBlock text2 = new TextBlock();
                    text2.Text = i.ToString();
                    double text_x2, text_y2;
                    text_x2 = radius * 0.69 * Math.Cos((i * Math.PI / 180));
                    text_y2 = -(radius * 0.69 * Math.Sin((i * Math.PI / 180)));

                    text2.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
                    Canvas.SetLeft(text2, text_x2 - (text2.DesiredSize.Width / 2));
                    Canvas.SetTop(text2, text_y2 - (text2.DesiredSize.Height / 2));
                    degreeCanvas.Children.Add(text2);

                }

                degreeCanvas.Children.Add(l);
            }

            //10度刻度線
            radius = toolRadius * 0.76;
            for (int i = 0; i <= 180; i += 10)
            {

                Line l = new Line();
                l.Stroke = Brushes.Black;
                l.StrokeThickness = 1;


                l.X1 = (radius - 3) * Math.Cos((i * Math.PI / 180));
                l.Y1 = -((radius - 3) * Math.Sin((i * Math.PI / 180)));
                l.X2 = (radius + 3) * Math.Cos((i * Math.PI / 180));
                l.Y2 = -((radius + 3) * Math.Sin((i * Math.PI / 180)));


                degreeCanvas.Children.Add(l);
            }


            //10度刻度線
            radius = toolRadius * 0.609;
            for (int i = 0; i <= 180; i += 10)
            {

                Line l = new Line();
                l.Stroke = Brushes.Black;
                l.StrokeThickness = 1;


                l.X1 = (radius) * Math.Cos((i * Math.PI / 180));
                l.Y1 = -((radius) * Math.Sin((i * Math.PI / 180)));
                l.X2 = (radius + 3) * Math.Cos((i * Math.PI / 180));
                l.Y2 = -((radius + 3) * Math.Sin((i * Math.PI / 180)));


                degreeCanvas.Children.Add(l);
            }
        }
        /// <summary>
        /// Empties degreeCanvas so a rebuild does not stack new ticks on the old ones.
        /// </summary>
        private void clear_line()
        {
            degreeCanvas.Children.Clear();
        }


        /// <summary>
        /// Checks the sending thumb's name for "Resize", then "thumbMove", then "thumbRedDot";
        /// every path except the red dot's early return marks the event handled.
        /// </summary>
        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            string name = (sender as Thumb).Name;

            if (name.Contains("Resize"))
            {
                // The distance from the control's canvas position, the protractor centre, to the
                // mouse becomes the new radius, clamped to min_radius; Width is twice that.
                Point mouse = System.Windows.Input.Mouse.GetPosition(controlOwner as DrawingAppMainWindow);
                double distance = MathAPI.point_distance(Canvas.GetLeft(this), Canvas.GetTop(this), mouse.X, mouse.Y);
                distance = distance > min_radius ? distance : min_radius;
                this.Width = distance * 2;


                //arc
                outerArc1.StartPoint = new Point(this.Width / 2, 0);
                outerArcSeg1.Size = new Size(this.Width / 2, this.Width / 2);
                outerArcSeg1.Point = new Point(-this.Width / 2, 0);

                // The rotation is the angle between the mouse and a point 100 units right of the
                // centre; the sign of the cross product sets its direction, so the rotation
                // follows which side of the horizontal the mouse is on.
                Point ruler_end = new Point(Canvas.GetLeft(this) + 100, Canvas.GetTop(this));
                double angle = MathAPI.angle_from_3_Point(mouse, new Point(Canvas.GetLeft(this), Canvas.GetTop(this)), ruler_end);

                Vector start_thumb = new Vector(Canvas.GetLeft(this) - mouse.X, Canvas.GetTop(this) - mouse.Y);
                Vector start_ruler_end = new Vector(ruler_end.X - Canvas.GetLeft(this), ruler_end.Y - Canvas.GetTop(this));
                if (MathAPI.cross(start_thumb, start_ruler_end) < 0)
                    angle = -angle;

                // Each drag replaces the whole transform rather than adding to the previous
                // rotation.
                RenderTransformOrigin = new Point(0, 0);
                TransformGroup tg = new TransformGroup();
                tg.Children.Add(new RotateTransform(angle));
                RenderTransform = tg;

            }
            else if (name.Contains("thumbMove")) //可拖曳的大圓
            {

                // Moves by the mouse's change since prePoint, then stores the current position so
                // the next delta is measured from it.
                Point currentMouse = System.Windows.Input.Mouse.GetPosition(controlOwner as DrawingAppMainWindow);

                double mouseOffsetX = 0;
                double mouseOffsetY = 0;

                mouseOffsetX = currentMouse.X - prePoint.X;
                mouseOffsetY = currentMouse.Y - prePoint.Y;


                double top = Canvas.GetTop(this) + mouseOffsetY;
                double left = Canvas.GetLeft(this) + mouseOffsetX;

                Canvas.SetTop(this, top);
                Canvas.SetLeft(this, left);
                prePoint = currentMouse;
            }
            else if (name.Contains("thumbRedDot")) //中心紅點
            {

                // In the control's own coordinates the baseline is Y = 0 and the arc side is
                // negative Y.
                Point mousePoint = System.Windows.Input.Mouse.GetPosition(this);

                // A point below the baseline is ignored and the event is left unhandled.
                if (mousePoint.Y > 0)
                {

                    return;
                }


                // Within 10 units above the baseline the dot snaps onto it, giving an angle of
                // exactly 0° or 180°.
                if (mousePoint.Y <= 0 && mousePoint.Y >= -10)
                {

                    mousePoint.Y = 0;
                }

                Canvas.SetLeft(thumbRedDot, mousePoint.X);
                Canvas.SetTop(thumbRedDot, mousePoint.Y);


                // The dot must be placed first, since calculateAngle reads its canvas position.
                calculateAngle();
            }


            e.Handled = true;
        }
        /// <summary>
        /// Records the position, in the owner window's coordinates, from which the thumbMove branch
        /// measures deltas.
        /// </summary>
        private void thumbMove_DragStarted(object sender, DragStartedEventArgs e)
        {
            Point current = System.Windows.Input.Mouse.GetPosition(controlOwner as DrawingAppMainWindow);
            prePoint = new Point(current.X, current.Y);

            e.Handled = true;
        }
    }
}
