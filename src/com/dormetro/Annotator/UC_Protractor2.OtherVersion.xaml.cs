/*
 * Draws a half-circle scale that can be resized and rotated, and measures the angle a draggable
 * red dot makes with the scale's baseline. The constructor takes named parts out of the thumbMove
 * template, and every size change rebuilds the ticks and numbers in degreeCanvas for the new
 * radius. All three thumbs share Thumb_DragDelta, which picks a branch from the thumb's name.
 * Moving shifts the control by pointer deltas kept in prePoint, resizing sets Width to twice the
 * pivot-to-pointer distance and rotates about the pivot, and dragging the red dot calls
 * calculateAngle to update both labels. The pivot is the control's (0,0) origin.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using com.dormetro.wpf_lib;

namespace com.dormetro.Annotator
{
    /// <summary>
    /// UC_Protractor2.xaml 的互動邏輯
    /// </summary>
    public partial class UC_Protractor2 : UserControl
    {
        private bool resizeActivated = false;
        private bool moveActivated = false;
        private bool redDotActivated = false;
        private Point mouseDownPoint;
        private Point thisLocation;
        /// <summary>
        /// Outline of the filled half-disc, taken from the thumbMove template and reshaped on every
        /// resize.
        /// </summary>
        private PathFigure outerArc1;
        private ArcSegment outerArcSeg1;
        /// <summary>
        /// This is a minimum radius, not a width: resizing never lets Width drop below twice this,
        /// 360.
        /// </summary>
        private double min_width = 180;
        private Canvas degreeCanvas;
        private Image closeBtn;
        private Canvas arcCanvas;
        private Point redDotMouseDownOffset;
        /// <summary>
        /// Radius of the scale, which is half the control's ActualWidth, recomputed on every size
        /// change.
        /// </summary>
        private double toolWidth;

        public UC_Protractor2()
        {
            InitializeComponent();
            // Puts the transform origin at the control's top-left corner, which is the pivot, so
            // rotation turns the scale around its center point.
            this.RenderTransformOrigin=new Point(0,0);
            this.SizeChanged += UC_Protractor2_SizeChanged;
            try
            {
                
                // Applies the template now so the FindName calls below can find its parts; until a
                // template is applied FindName finds nothing, and the closeBtn hook would throw.
                thumbMove.ApplyTemplate();
                
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
            
            outerArc1 = (PathFigure)thumbMove.Template.FindName("outerArc1", thumbMove);
            outerArcSeg1 = (ArcSegment)thumbMove.Template.FindName("outerArcSeg1", thumbMove);
            degreeCanvas = (Canvas)thumbMove.Template.FindName("degreeCanvas", thumbMove);
            closeBtn = (Image)thumbMove.Template.FindName("closeBtn", thumbMove);
            closeBtn.MouseLeftButtonDown += closeBtn_MouseLeftButtonDown;
            redDotLine.MouseLeftButtonDown += redDotLine_MouseLeftButtonDown;
        }

        /// <summary>
        /// Measures the angle at the pivot between the baseline point (100,0) and the red dot, then
        /// shows that angle and its supplement. Only results from 0 to 180 are shown; any other
        /// result returns early and leaves the labels as they were.
        /// </summary>
        private void calculateAngle()
        {
            Point ptB = new Point(0,0);
            Point ptC = new Point(100, 0);
            Point ptA = new Point(Canvas.GetLeft(thumbRedDot),Canvas.GetTop(thumbRedDot));
            double angle = MathAPI.angle_from_3_Point(ptC, ptB, ptA);

            if (angle >= 0 && angle <= 180)
            {
                angle1.Content = Math.Round(angle,1).ToString() + "°";
                angle2.Content = Math.Round(180 - angle,1).ToString() + "°";
            }
            else
            {
                return;
            }

            if (angle <= 90)
            {
                // Canvas Y grows downward, so the sine is negated to go up. At 60° the anchor is
                // (50, -86.6): angle1 sits there, and angle2 is moved left and up by its own size.
                Canvas.SetLeft(angle1, 100 * Math.Cos(angle * Math.PI / 180));
                Canvas.SetTop(angle1,-(100 * Math.Sin(angle * Math.PI / 180)));
                Canvas.SetLeft(angle2, 100 * Math.Cos(angle * Math.PI / 180)-angle2.ActualWidth);
                Canvas.SetTop(angle2, -(100 * Math.Sin(angle * Math.PI / 180))-angle2.ActualHeight);
            }
            else
            {
                // Past 90° the labels swap sides, with angle2 left of the anchor and angle1 right
                // of it; their sizes come from the last layout pass.
                Canvas.SetLeft(angle2, 100 * Math.Cos(angle * Math.PI / 180) - angle1.ActualWidth);
                Canvas.SetTop(angle2, -(100 * Math.Sin(angle * Math.PI / 180)) + angle1.ActualHeight-20);
                Canvas.SetLeft(angle1, 100 * Math.Cos(angle * Math.PI / 180) + angle2.ActualWidth);
                Canvas.SetTop(angle1, -(100 * Math.Sin(angle * Math.PI / 180))-angle2.ActualHeight);
            }
        }

        /// <summary>
        /// Removes the whole protractor from its parent, so the parent must be a Canvas.
        /// </summary>
        private void closeBtn_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            (this.Parent as Canvas).Children.Remove(this);
        }

        /// <summary>
        /// Marks the press as handled so it does not bubble on to the elements that contain the
        /// line.
        /// </summary>
        private void redDotLine_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        private void UC_Protractor2_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Ticks are rebuilt from scratch on each size change; without the clear they would
            // pile up on every resize.
            clear_line();
            toolWidth = this.ActualWidth / 2;
            var degreeLineLength = toolWidth;
            for (int i = 0; i <= 180; i++)
            {
                var line = new Line();
                line.Stroke = Brushes.Black;
                line.StrokeThickness = 1;
                // Tick length inward from the rim is 9 every 10°, 7 at other multiples of 5, and 4
                // elsewhere; at radius 180 the 45° tick runs from 173 to 180.
                double n = 9;
                if (i % 10 != 0)
                {
                    if (i % 5 == 0)
                    {
                        n = 7;
                    }
                    else
                    {
                        n = 4;
                    }
                }

                line.X1 = (degreeLineLength - n)*Math.Cos(i * Math.PI/180);
                line.Y1 = -((degreeLineLength - n) * Math.Sin(i * Math.PI / 180));
                line.X2 =degreeLineLength* Math.Cos(i * Math.PI / 180);
                line.Y2 =-( degreeLineLength* Math.Sin(i * Math.PI / 180));
                if (i%10==0)
                {
                    // The outer number reads 180 - i, so the right end shows 180 and the left end
                    // 0. It sits 30 inside the rim, and the 90 at the top is enlarged.
                    TextBlock tbk = new TextBlock();
                    tbk.Text = (180 - i).ToString();
                    double x = (degreeLineLength-30)* Math.Cos(i * Math.PI / 180);
                    double y = -((degreeLineLength-30) * Math.Sin(i * Math.PI / 180));
                    if (i==90)
                    {
                        tbk.FontSize = 20;
                    }
                    // Measuring with unlimited space fills DesiredSize before layout, so the text
                    // can be centered on its point.
                    tbk.Measure(new System.Windows.Size(Double.PositiveInfinity, Double.PositiveInfinity));
                    Canvas.SetLeft(tbk, x - tbk.DesiredSize.Width / 2);
                    Canvas.SetTop(tbk, y - tbk.DesiredSize.Height / 2);
                    degreeCanvas.Children.Add(tbk);

                    // The inner number reads i itself, running the other way, at 0.69 of the
                    // radius.
                    TextBlock tbk2 = new TextBlock();
                    tbk2.Text = i.ToString();
                    double x2 = degreeLineLength*0.69* Math.Cos(i * Math.PI / 180);
                    double y2 = -(degreeLineLength*0.69 * Math.Sin(i * Math.PI / 180));
                    tbk2.Measure(new System.Windows.Size(Double.PositiveInfinity, Double.PositiveInfinity));
                    Canvas.SetLeft(tbk2, x2 - tbk2.DesiredSize.Width / 2);
                    Canvas.SetTop(tbk2, y2 - tbk2.DesiredSize.Height / 2);
                    degreeCanvas.Children.Add(tbk2);
                }
                degreeCanvas.Children.Add(line);

            }
            // Short marks every 10° that straddle 0.76 of the radius by 3 on each side.
            degreeLineLength = toolWidth*0.76;
            for (int j = 0; j <= 180; j+=10)
            {
                var line = new Line();
                line.Stroke = Brushes.Black;
                line.StrokeThickness = 1;

                line.X1 = (degreeLineLength - 3) * Math.Cos(j * Math.PI / 180);
                line.Y1 = -((degreeLineLength - 3) * Math.Sin(j * Math.PI / 180));
                line.X2 = (degreeLineLength+3) * Math.Cos(j * Math.PI / 180);
                line.Y2 = -((degreeLineLength+3) * Math.Sin(j * Math.PI / 180));
                degreeCanvas.Children.Add(line);

            } 
            // Marks every 10° that start at 0.609 of the radius and run 3 outward.
            degreeLineLength = toolWidth*0.609;
            for (int j = 0; j <= 180; j += 10)
            {
                var line = new Line();
                line.Stroke = Brushes.Black;
                line.StrokeThickness = 1;

                line.X1 = (degreeLineLength) * Math.Cos(j * Math.PI / 180);
                line.Y1 = -((degreeLineLength ) * Math.Sin(j * Math.PI / 180));
                line.X2 = (degreeLineLength + 3) * Math.Cos(j * Math.PI / 180);
                line.Y2 = -((degreeLineLength + 3) * Math.Sin(j * Math.PI / 180));
                degreeCanvas.Children.Add(line);

            }
            
        }

        private void clear_line()
        {
            degreeCanvas.Children.Clear();
        }

        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // The branch is chosen by a substring of the thumb's Name, so renaming a thumb in XAML
            // changes which branch runs.
            string targetName = ((Thumb)sender).Name;
            if (targetName.Contains("Resize"))
            {
                // The pointer, in main window coordinates, is compared with the control's Canvas
                // position, which is the pivot; that distance becomes the new radius.
                Point cur_mouse_pos = Mouse.GetPosition(Application.Current.MainWindow);

                double new_width = MathAPI.point_distance(Canvas.GetLeft(this), Canvas.GetTop(this), cur_mouse_pos.X, cur_mouse_pos.Y);
                new_width = new_width > min_width ? new_width : min_width;
                // Setting Width raises SizeChanged, which redraws the scale. A pointer 250 away
                // gives Width 500 and an arc from (250,0) to (-250,0); a pointer 100 away is
                // raised to 180.
                this.Width = new_width * 2;
                outerArc1.StartPoint = new Point(Width / 2, 0);
                outerArcSeg1.Size = new Size(this.Width / 2, this.Width / 2);
                outerArcSeg1.Point = new Point(-this.Width / 2, 0);

                // centerP lies 100 right of the pivot on the unrotated baseline, so the angle is
                // the pointer's direction measured from the horizontal.
                Point centerP = new Point(Canvas.GetLeft(this) + 100, Canvas.GetTop(this));
                double angle = MathAPI.angle_from_3_Point(cur_mouse_pos, new Point(Canvas.GetLeft(this), Canvas.GetTop(this)), centerP);

                Vector v1 = new Vector(Canvas.GetLeft(this) - cur_mouse_pos.X, Canvas.GetTop(this) - cur_mouse_pos.Y);
                Vector v2 = new Vector(centerP.X - Canvas.GetLeft(this), centerP.Y - Canvas.GetTop(this));
                // The sign of the cross product picks which way to turn, and the angle is negated
                // when the cross product is below zero.
                double cross = MathAPI.cross(v1, v2);
                if (cross < 0)
                {
                    angle = -angle;
                }

                this.RenderTransformOrigin = new Point(0, 0);
                // A new transform replaces the old one each time, so the rotation is absolute and
                // does not add up across drag events.
                TransformGroup group1 = new TransformGroup();
                group1.Children.Add(new RotateTransform(angle));
                this.RenderTransform = group1;
                return;
            }
            
            else if (targetName.Contains("thumbMove"))
            {
                double nowTop = 0, nowLeft = 0;
                Point cur_mouse_pos = Mouse.GetPosition(Application.Current.MainWindow);
                double deltaX = 0, deltaY = 0;
                // Moves by the pointer change since the last event, then stores the pointer so the
                // next delta starts from here; prePoint is first set in thumbMove_DragStarted.
                deltaX = cur_mouse_pos.X - prePoint.X;
                deltaY = cur_mouse_pos.Y - prePoint.Y;
                nowTop = Canvas.GetTop(this) + deltaY;//要設定的y坐標
                nowLeft = Canvas.GetLeft(this) + deltaX;//要設定的x坐標
                Canvas.SetTop(this, nowTop);
                Canvas.SetLeft(this, nowLeft);
                prePoint = cur_mouse_pos;
                return;
            }
            else if (targetName.Contains("thumbRedDot"))
            {
                // Pointer in the control's own coordinates, with the pivot at (0,0) and the
                // baseline at Y = 0.
                Point cur_mouse_pos = Mouse.GetPosition(this);
                // Points below the baseline are ignored, which keeps the dot on the upper half.
                if (cur_mouse_pos.Y>0)
                {
                    return;
                }
                // Within 10 above the baseline the dot snaps onto it, so Y = -6 becomes 0 and 0°
                // or 180° is easy to hit.
                if (cur_mouse_pos.Y <= 0 && cur_mouse_pos.Y >= -10)
                {
                    cur_mouse_pos.Y = 0;
                }
                // redDotLine binds its end to these Canvas values, so the line follows the dot.
                Canvas.SetLeft(thumbRedDot, cur_mouse_pos.X);
                Canvas.SetTop(thumbRedDot, cur_mouse_pos.Y);
                calculateAngle();
                return;
            }
        }
        /// <summary>
        /// Pointer position from the previous move event, in main window coordinates.
        /// </summary>
        Point prePoint;

        private void thumbMove_DragStarted(object sender, DragStartedEventArgs e)
        {
            Point cur_mouse_pos = Mouse.GetPosition(Application.Current.MainWindow);
            prePoint = new Point(cur_mouse_pos.X, cur_mouse_pos.Y);
        }
    }


}
