/*
 * Draws a ruler on a Canvas that the user can move, stretch and rotate about its bottom-left
 * corner. Every size change rebuilds the tick marks: clear_line empties the canvas except for the
 * three XAML controls, then the top scale is drawn in 6-unit steps and the bottom scale in
 * fractional steps. Dragging the right thumb sets both the length and the rotation angle from the
 * cursor, which fires SizeChanged and so redraws the ticks. Dragging the move thumb pans the ruler
 * by the cursor's movement since the last drag event.
 */
using com.dormetro.wpf_lib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace com.dormetro.Annotator
{
    /// <summary>
    /// UC_Ruler.xaml 的互動邏輯
    /// </summary>
    public partial class UC_Ruler : UserControl
    {

        
        /// <summary>
        /// The first tick on both scales sits 15 units from the left edge.
        /// </summary>
        int ruler_start_x = 15;
        int inch_height_1 = 10, inch_height_2 = 2, inch_height_3 = 4,inch_height_4 = 6,inch_height_5 = 8;
        int cm_height_1 = 10, cm_height_2 = 4, cm_height_3 = 6;

        private double angle;
        private Point prePoint;
        /// <summary>
        /// The right-thumb drag never makes the ruler shorter than this.
        /// </summary>
        private double min_ruler_width = 300.0;

        public UC_Ruler()
        {
            InitializeComponent();
            this.BorderThickness = new Thickness(0);
            // (0,1) is the bottom-left corner, which is the rotation pivot and the point the
            // right-thumb drag measures from.
            this.RenderTransformOrigin = new Point(0, 1);

            this.SizeChanged += UC_Ruler_SizeChanged;
            closeBtn.Click += closeBtn_Click;
           
        }

        void closeBtn_Click(object sender, RoutedEventArgs e)
        {
            (this.Parent as Canvas).Children.Remove(this);

        }

        void UC_Ruler_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Clearing first stops each resize from stacking new ticks on top of the old ones.
            this.clear_line();
            int x = ruler_start_x;
            int scale_6px = 0;
            // Ticks stop short of the close button's width plus 10.
            while (x < (this.RenderSize.Width - closeBtn.RenderSize.Width-10) )
            {
                Line tempLine = new Line();
                tempLine.Stroke = System.Windows.Media.Brushes.Black;
                tempLine.StrokeThickness = 1;
                tempLine.X1 = x;
                tempLine.Y1 = 0;
                tempLine.X2 = x;
                
                // Larger divisors are tested first, so each tick gets the tallest height that
                // applies; e.g. 144 fails %96 but passes %48, giving height 8; the counter is
                // always a multiple of 6, so the last branch covers every remaining tick.
                if (scale_6px % 96 == 0)
                {
                    tempLine.Y2 = inch_height_1;
                    
                    TextBlock textblock = new TextBlock();
                    // The label is the counter divided by 96, e.g. 192 gives "2".
                    textblock.Text = (scale_6px / 96).ToString();
                    Canvas.SetLeft(textblock, x-3);
                    Canvas.SetTop(textblock, inch_height_1+2);
                    this.rulerCanvas.Children.Add(textblock);

                }
                else if (scale_6px % 48 == 0)
                {
                   tempLine.Y2 = inch_height_5;
                }
                else if (scale_6px % 24 == 0)
                {
                    tempLine.Y2 = inch_height_4;
                }
                else if (scale_6px % 12 == 0)
                {
                    tempLine.Y2 = inch_height_3;
                }
                else if (scale_6px % 6 == 0)
                {
                    tempLine.Y2 = inch_height_2;
                }

                rulerCanvas.Children.Add(tempLine);
                x += 6;
                scale_6px += 6;
            }

            // x2 accumulates a float step, and here the limit uses thumbRightBottom's width
            // instead of closeBtn's.
            float step = 3.7795277f;
            float x2 = ruler_start_x;
            float scale_6px2 = 0;
            while (x2 < (this.RenderSize.Width - thumbRightBottom.RenderSize.Width-10))
            {
                Line tempLine = new Line();
                tempLine.Stroke = System.Windows.Media.Brushes.Black;
                tempLine.StrokeThickness = 1;
                tempLine.X1 = x2;
                tempLine.X2 = x2;
                // Bottom-scale ticks rise from the bottom edge, so Y1 is set below from the tick's
                // length.
                tempLine.Y2 = this.Height;

                // Every 10th tick is long and labelled with count/10, every 5th is medium and the
                // rest are short; e.g. count 25 is medium and count 30 is labelled "3".
                if (scale_6px2 % 10f == 0)
                {
                    tempLine.Y1 = this.Height - cm_height_1;
                    TextBlock textblock = new TextBlock();
                    textblock.Text = ((int)(scale_6px2 / 10f)).ToString();
                    Canvas.SetLeft(textblock, x2 - 3f);
                    Canvas.SetTop(textblock, (this.Height - cm_height_1) - 15);
                    this.rulerCanvas.Children.Add(textblock);

                }
                else if (scale_6px2 % 5f == 0)
                {
                    tempLine.Y1 = this.Height - cm_height_3;
                }
                else
                {
                    tempLine.Y1 = this.Height - cm_height_2 ;
                }

                rulerCanvas.Children.Add(tempLine);
                x2 += step;
                scale_6px2++;
            }
        }

        private void clear_line()
        {
            // Clear also removes the XAML-declared controls, so the next lines put them back.
            rulerCanvas.Children.Clear();
            rulerCanvas.Children.Add(thumbMove);
            rulerCanvas.Children.Add(closeBtn);
            rulerCanvas.Children.Add(thumbRightBottom);
        }

        protected override HitTestResult HitTestCore(PointHitTestParameters hitTestParameters)
        {
            return base.HitTestCore(hitTestParameters);
        }

        private void Thumb_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            string name = ((System.Windows.Controls.Primitives.Thumb)sender).Name;

            
            if (name.Contains("Right"))
            {
                // Measures from the bottom-left corner (Left, Top + Height) to the cursor; that
                // distance, with a floor of 300, becomes the new Width.
                Point cur = Mouse.GetPosition(Application.Current.MainWindow);
                double distance = wpf_lib.MathAPI.point_distance(Canvas.GetLeft(this), Canvas.GetTop(this) + Height, cur.X, cur.Y);
                distance = distance > min_ruler_width ? distance : min_ruler_width;
                this.Width = distance;
                // E.g. cursor 400 right of and 300 below the corner gives distance 500 and
                // asin(300/500) ≈ 36.87°.
                angle = Math.Asin((cur.Y - (Canvas.GetTop(this) + Height)) / Width) * 180 / Math.PI;
                
                // Asin only returns −90°..90°, so a cursor left of the corner is reflected to 180°
                // − angle; e.g. 30° becomes 150°.
                if (cur.X < Canvas.GetLeft(this))
                {
                    double temp = 90.0 -angle;
                    angle = 90.0 + temp;                    
                }
               
                TransformGroup myTransformGroup = new TransformGroup();
                myTransformGroup.Children.Add(new RotateTransform(angle));
                RenderTransform = myTransformGroup;
            }

            if (name.Contains("Move"))
            {
                Point cur = Mouse.GetPosition(Application.Current.MainWindow);
                double moveToY, moveToX;
                double offsetY = 0,offsetX = 0;
                // offsetY holds the X change and offsetX holds the Y change, and each is applied
                // to the matching axis below.
                offsetY = cur.X - prePoint.X;
                offsetX = cur.Y - prePoint.Y;
                moveToY = Canvas.GetTop(this) + offsetX;
                moveToX = Canvas.GetLeft(this) + offsetY;

                Canvas.SetTop(this, moveToY);
                Canvas.SetLeft(this, moveToX);
               
                // Storing the cursor makes each drag event move the ruler only by the step since
                // the previous event.
                prePoint = cur;
            }
        }

        private void thumbMove_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            // Sets the first reference point of a move, so the first DragDelta applies no jump.
            Point cur = Mouse.GetPosition(Application.Current.MainWindow);
            prePoint = new Point(cur.X, cur.Y);
        }
    }
}
