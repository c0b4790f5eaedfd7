/*
 * Draws a horizontal ruler on a canvas and lets the user stretch, rotate, move and close it.
 * Whenever the control's size changes, all tick marks are rebuilt: inch ticks hang from the top
 * edge and centimetre ticks rise from the bottom edge. Thumb drags either rotate and stretch the
 * ruler about its bottom-left corner or shift its canvas position. The move drag needs its start
 * handler to record the mouse point before the delta handler runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Controls.Primitives;
using com.dormetro.toolkit.recognize;

namespace com.dormetro.annotator
{
    /// <summary>
    /// UC_Ruler.xaml 的互動邏輯
    /// </summary>
    public partial class UC_Ruler : UserControl
    {
        public object controlOwner { get; set; }
        /// <summary>
        /// Last mouse position, relative to the owner window, used by the move drag; set on drag
        /// start and after each move step.
        /// </summary>
        Point prePoint;

        /// <summary>
        /// Pixel offset from the left edge where both scales begin at zero.
        /// </summary>
        int ruler_start_x = 15;

        /// <summary>
        /// Tick lengths in pixels for the inch scale, longest for whole inches.
        /// </summary>
        int inch_height_1 = 10;
        int inch_height_2 = 2;
        int inch_height_3 = 4;
        int inch_height_4 = 6;
        int inch_height_5 = 8;

        /// <summary>
        /// Tick lengths for the centimetre scale: whole cm, mm and half cm.
        /// </summary>
        int cm_height_1 = 10;
        int cm_height_2 = 4;
        int cm_height_3 = 6;

        /// <summary>
        /// Lower limit on width while stretching, so the ruler never collapses below this length.
        /// </summary>
        double min_ruler_width = 300;

        public UC_Ruler()
        {
            InitializeComponent();
            BorderThickness = new Thickness(0);
            // Bottom-left corner is the pivot, so rotation in Thumb_DragDelta turns about the
            // point used there as the ruler's anchor.
            RenderTransformOrigin = new Point(0,1);
            this.SizeChanged += new SizeChangedEventHandler(UC_Ruler_SizeChanged);
            closeBtn.Click += new RoutedEventHandler(closeBtn_Click);
        }

        void closeBtn_Click(object sender, RoutedEventArgs e)
        {
            (this.Parent as Canvas).Children.Remove(this);
        }

        void UC_Ruler_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Old ticks and labels are removed first, or each resize would stack a new set over
            // the old one.
            clear_line();

            //inch
            int i = ruler_start_x;
            // j counts pixels from zero at 96 pixels per inch, so its multiples of 96, 48, 24, 12
            // and 6 mark inches, halves, quarters, eighths and sixteenths.
            int j = 0;
            while (i < this.RenderSize.Width - closeBtn.RenderSize.Width - 10) //10 is a buffer
            {
                Line line = new Line();
                line.Stroke = Brushes.Black;
                line.StrokeThickness = 1.0;
                line.X1 = i;
                line.Y1 = 0;
                line.X2 = i;

                // Steps of 6 make every j a multiple of 6, so one branch always sets Y2; for
                // example j=144 fails the 96 test but passes 48, giving a half-inch tick of height
                // 8.
                if (j % 96 == 0)  //1inch=96pt
                {
                    line.Y2 = inch_height_1;

                    TextBlock txt = new TextBlock();
                    txt.Text = (j / 96).ToString();
                    Canvas.SetLeft(txt, i - 3); //TextBlock size adjustment
                    Canvas.SetTop(txt, inch_height_1 + 2); //TextBlock size adjustment
                    ruler_unit_canvas.Children.Add(txt);
                }
                else if (j % 48 == 0)
                {
                    line.Y2 = inch_height_5;
                }
                else if (j % 24 == 0)
                {
                    line.Y2 = inch_height_4;
                }
                else if (j % 12 == 0)
                {
                    line.Y2 = inch_height_3;
                }
                else if (j % 6 == 0)
                {
                    line.Y2 = inch_height_2;
                }

                ruler_unit_canvas.Children.Add(line);

                i += 6;
                j += 6;
            }

            //cm
            float mmPixels = 3.7795277F;          
            // One millimetre is 96/25.4 ≈ 3.78 pixels, so x advances by that float while mm counts
            // whole millimetres.
            float x = (float)(ruler_start_x);
            float mm = 0;

            while (x < this.RenderSize.Width - thumbRightBottom.RenderSize.Width - 10) //10 is a buffer
            {
                Line line = new Line();
                line.Stroke = Brushes.Black;
                line.StrokeThickness = 1.0;
                line.X1 = x;
                line.X2 = x;
                line.Y2 = this.Height;

                //draw cm unit
                if (mm % 10 == 0)
                {
                    line.Y1 = this.Height - cm_height_1;

                    TextBlock txt = new TextBlock();
                    txt.Text = ((int)(mm / 10)).ToString();
                    Canvas.SetLeft(txt, x - 3); //TextBlock size adjustment
                    Canvas.SetTop(txt, this.Height - cm_height_1 - 15); //TextBlock size adjustment
                    ruler_unit_canvas.Children.Add(txt);
                }
                else if (mm % 5 == 0)
                    line.Y1 = this.Height - cm_height_3;
                else
                    line.Y1 = this.Height - cm_height_2;
                ruler_unit_canvas.Children.Add(line);

                x += mmPixels;
                mm++;
            }

            // Marks the size change as handled so it stops here.
            e.Handled = true;
        }

        void clear_line()
        {
            ruler_unit_canvas.Children.Clear();
        }

        protected override HitTestResult HitTestCore(global::System.Windows.Media.PointHitTestParameters hitTestParameters)
        {
            return base.HitTestCore(hitTestParameters);
        }

        double angle = 0;
        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            Thumb mythumb = (Thumb)sender;
            string thumbName = mythumb.Name;

            if (thumbName.Contains("Right"))
            {
                // The distance from the bottom-left pivot to the mouse becomes the new width,
                // never less than min_ruler_width.
                Point mp = Mouse.GetPosition(controlOwner as DrawingAppMainWindow);

                double d = MathAPI.point_distance(Canvas.GetLeft(this), Canvas.GetTop(this) + this.Height, mp.X, mp.Y);
                d = d > min_ruler_width ? d : min_ruler_width;
                this.Width = d;

                // Since |dy| cannot exceed the true distance and width is at least that distance,
                // the ratio stays within the domain of Asin; the result is the angle below the
                // horizontal in degrees.
                angle = Math.Asin((mp.Y - (Canvas.GetTop(this) + this.Height)) / this.Width) * 180 / Math.PI;

                // Asin only yields -90 to 90, so a mouse left of the pivot is mirrored as 180
                // minus the angle; for example 30 becomes 150.
                if (mp.X < Canvas.GetLeft(this))
                {
                    double localAngle = 90 - angle;
                    angle = 90 + localAngle;
                }

                TransformGroup tg = new TransformGroup();
                tg.Children.Add(new RotateTransform(angle));
                this.RenderTransform = tg;
            }

            if (thumbName.Contains("Move"))
            {
                Point mp = Mouse.GetPosition(controlOwner as DrawingAppMainWindow);

                double deltaX = 0, deltaY = 0;
                // The move is the mouse offset since prePoint, added to the current canvas
                // position.
                deltaX = mp.X - prePoint.X;
                deltaY = mp.Y - prePoint.Y;

                double top = Canvas.GetTop(this) + deltaY;
                double left = Canvas.GetLeft(this) + deltaX;

                Canvas.SetTop(this, top);
                Canvas.SetLeft(this, left);

                prePoint = mp;
            }            

            e.Handled = true;
        }

        private void thumbMove_DragStarted(object sender, DragStartedEventArgs e)
        {
            // Records the starting mouse point so the first move delta measures from here.
            Point mp = Mouse.GetPosition(controlOwner as DrawingAppMainWindow);
            prePoint = new Point(mp.X, mp.Y);

            e.Handled = true;
        }
    }
}
