/*
 * Handles left mouse-down input for an annotation window and draws in-progress strokes and arcs on
 * an overlay canvas. Mouse-down events are queued rather than handled at once;
 * handle_MainWindow_MouseLeftButtonDown then routes by draw mode and menu mode, either closing a
 * floating plate, starting a scroll drag, sending a pen-down to the multi-pen dispatcher, or
 * forwarding the point to whiteBoardForm with scale and scroll offsets applied. AddBezierCurve
 * turns the last four stroke points into one smoothed cubic segment whose width depends on drawing
 * speed, carrying the previous width in the shared stroke_pen field. DrawArcOn_DrawingLayerCanvas
 * replaces the overlay with an arc or ellipse preview, and MainApp_AddEllipseArc passes the arc on
 * to whiteBoardForm.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Media.Effects;
using System.Windows.Ink;
using System.Xml.Serialization;
using System.Windows.Forms;
using WinForms = System.Windows.Forms;
using WPFColors = System.Windows.Media.Colors;
using System.Windows.Media.Animation;
using com.dormetro.windows;




using com.dormetro.iw_driver.IPC;


using com.dormetro.wpf_lib;




namespace com.dormetro.annotator
{
    /// <summary>
    /// MainWindow.xaml 的互動邏輯
    /// </summary>
    public partial class DrawingAppMainWindow : CustomWindow
    {
        #region main_form members and functions + event handlers ///
        private void MainWindow_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // if touch event, it should be ignore
            if (isStylusDown)
                return;
            // Nothing is drawn here: the window-relative position is truncated to whole pixels
            // (10.7 becomes 10) and queued together with the original args and sender.
            MousePosition point = new MousePosition();
            point.x = (int)(e.GetPosition(this).X);
            point.y = (int)(e.GetPosition(this).Y);
            MouseEventAndPoint mouseDownEvent = new MouseEventAndPoint(MouseEvent.mouseDown, null, e, sender, point);
            mouseEventQueue.Enqueue(mouseDownEvent);
        }

        private void handle_MainWindow_MouseLeftButtonDown(object sender, MousePosition e)
        {
            try {
                // Cleared on every press so that mouse moves following this press are processed
                // again.
                tmp_stop_mouse_move = false;
                // In stamp mode, a click in drawing or whiteboard mode only closes a floating
                // stamp plate and returns; in other menu modes it falls through to the checks
                // below.
                if (whiteBoardForm.curDrawMode == iwb.DRAWING_MODE.STAMP)
                {
                    if (mainMenu.mode == AnnotatorMode.DrawingMode || mainMenu.mode == AnnotatorMode.WhiteBoardMode)
                    {
                        if (stampPlate.Visibility == Visibility.Visible && stampPlate.plateMode == UC_StampPlate.StampPlateMode.float_mode)
                        {
                            stampPlate.Visibility = Visibility.Hidden;
                        }
                        return;
                    }
                }
                if (whiteBoardForm.curDrawMode == iwb.DRAWING_MODE.MOVESCROLL)
                {
                    // The scroll origin is kept in window pixels, unlike the drawing branch, which
                    // multiplies by scaleFactor.
                    SetMainWindowCursor(iwb.CURSOR_STATUS.SCROLL_DRAGING);
                    curPoint[0] = new Point(e.x, e.y);
                }
                else
                {
                   // Any pending shape is finalized before a new press can begin another one.
                   MainWindow_ConfirmShape();


                    if (mainColorPlate.Visibility == Visibility.Visible)
                    {
                        // Only the floating layouts of the color plate are hidden; a docked plate
                        // stays visible.
                        if (mainColorPlate.colorPlateMode == ColorPlateMode.float_mode1 || mainColorPlate.colorPlateMode==ColorPlateMode.float_mode2 ||mainColorPlate.colorPlateMode==ColorPlateMode.float_mode3)
                        {
                            mainColorPlate.Visibility = Visibility.Hidden;
                        }
                    }
                    if (mainMenu.mode == AnnotatorMode.DrawingMode || mainMenu.mode==AnnotatorMode.WhiteBoardMode || mainMenu.mode==AnnotatorMode.MultipenMode)
                    {
                        // No drawing starts while a region selection is in progress.
                        if (whiteBoardForm != null && isSelectingRegion==false)
                        {
                            // curPoint is kept in scaled space: with scaleFactor 1.5, a click at
                            // (100,40) is stored as (150,60).
                            curPoint[0] = new Point(e.x, e.y);
                            curPoint[0].X *= scaleFactor;
                            curPoint[0].Y *= scaleFactor;
                            if (mainMenu.mode == AnnotatorMode.MultipenMode)
                            {
                                // With a single pen, the mouse acts as pen 0 and a PEN_DOWN is
                                // delivered synchronously on the UI thread; when several pens are
                                // active, the mouse press adds nothing here.
                                if (haveMoreThanOnePen == false)
                                {
                                    MultiPenData pen_data = new MultiPenData();
                                    pen_data.X = (int)(curPoint[0].X);
                                    pen_data.Y = (int)(curPoint[0].Y);
                                    pen_data.have_data = true;
                                    pen_data.pen_action = MultiPenData.Pen_Action.PEN_DOWN;
                                    pen_data.pen_id = 0;
                                    this.Dispatcher.Invoke(new dele_multiFrame_penData_dispatcher(multiFrame_penData_dispatcher), System.Windows.Threading.DispatcherPriority.Normal, new object[] { pen_data});
                                }

                            }
                            else
                            {
                                // The press point becomes both the previous point for the stroke
                                // and the recorded origin of the press.
                                pointPre[0] = mouse_down_point[0] = curPoint[0];
                                // The point is divided back by scaleFactor and the scroll offsets
                                // are added, giving whiteboard coordinates: (150,60) at scale 1.5
                                // with offsets (0,200) becomes (100,240).
                                whiteBoardForm.WhiteBoard_MouseDown(sender, new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 0, (int)(curPoint[0].X / scaleFactor + finalImageLayerContainer.HorizontalOffset), (int)(curPoint[0].Y / scaleFactor + finalImageLayerContainer.VerticalOffset), 0));
                                // The overlay is only drawn once the whiteboard reports that
                                // drawing has started for pen index 0.
                                if (whiteBoardForm.activeDrawing[0])
                                {
                                    DrawOn_DrawingLayerCanvas(sender);
                                }
                            }


                        }
                    }

                }
            }
            catch (Exception)
            {
                // Any exception is logged and swallowed, so a failed press leaves no error visible
                // to the user.
                general_log();
            }
        }

        #endregion main_form members and functions + event handlers ///



        /// <summary>
        /// bezier 
        /// </summary>
        /// <param name="pen"></param>
        /// <param name="point_array"></param>
        /// <returns></returns>

        private Path AddBezierCurve(System.Windows.Media.Pen pen, Point[] point_array, iwb.DRAW_SIZE_TYPE sizeType)
        {
            // Fewer than four points yields null; callers get a segment only from the fourth point
            // on.
            int n = point_array.Length;
            // The fourth point marks the first segment of a stroke, so stroke_pen is reset from
            // the incoming pen and later widths blend from it.
            if (n == 4)
                stroke_pen = pen.Clone();
            if (n >= 4)
            {
                Point p1 = new Point();
                Point p2 = new Point();
                Point p3 = new Point();
                Point p4 = new Point();
                p4 = point_array[n - 1];
                p3 = point_array[n - 2];
                p2 = point_array[n - 3];
                p1 = point_array[n - 4];
                // Midpoints of the three chords, then k1 and k2 split the midpoint lines in
                // proportion to adjacent chord lengths; a zero total length gives k = 0 instead of
                // dividing by zero.
                double xc1 = (p1.X + p2.X) / 2.0;
                double yc1 = (p1.Y + p2.Y) / 2.0;
                double xc2 = (p2.X + p3.X) / 2.0;
                double yc2 = (p2.Y + p3.Y) / 2.0;
                double xc3 = (p3.X + p4.X) / 2.0;
                double yc3 = (p3.Y + p4.Y) / 2.0;

                double len1 = Math.Sqrt((p2.X - p1.X) * (p2.X - p1.X) + (p2.Y - p1.Y) * (p2.Y - p1.Y));
                double len2 = Math.Sqrt((p3.X - p2.X) * (p3.X - p2.X) + (p3.Y - p2.Y) * (p3.Y - p2.Y));
                double len3 = Math.Sqrt((p4.X - p3.X) * (p4.X - p3.X) + (p4.Y - p3.Y) * (p4.Y - p3.Y));

                double k1 = len1 + len2 > 0 ? len1 / (len1 + len2) : 0;
                double k2 = len2 + len3 > 0 ? len2 / (len2 + len3) : 0;

                double xm1 = xc1 + (xc2 - xc1) * k1;
                double ym1 = yc1 + (yc2 - yc1) * k1;

                double xm2 = xc2 + (xc3 - xc2) * k2;
                double ym2 = yc2 + (yc3 - yc2) * k2;
                // Resulting control points here
                double smooth_value = 0.6F;
                // Control points shift p2 and p3 along the midpoint line by 60%. For
                // (0,0),(10,0),(20,0),(30,0): midpoints 5,15,25, k = 0.5, m1 = 10, m2 = 20, so
                // ctrl1 = 13 and ctrl2 = 17.
                double ctrl1_x = (xc2 - xm1) * smooth_value + p2.X;
                double ctrl1_y = (yc2 - ym1) * smooth_value + p2.Y;

                double ctrl2_x = (xc2 - xm2) * smooth_value + p3.X;
                double ctrl2_y = (yc2 - ym2) * smooth_value + p3.Y;

                double base_pen_thickness = pen.Thickness;
                // len3 is the newest chord, used as a speed measure; the factor is never below 1.
                // Thickness 6 and len3 30 give (30-10)/4 = 5.
                double speed_factor = Math.Max(1, (len3 - 10) / (2 * base_pen_thickness / 3));
                float remain_factor = 0.7F;
                float current_pen_factor = 0.3F;
                if (sizeType==iwb.DRAW_SIZE_TYPE.STROKE)
                {
                    // A stroke thins with speed: with previous width 6 and factor 5, width =
                    // max(1.98, 4.2 + 0.36) = 4.56. The passed pen's Thickness is overwritten.
                    pen.Thickness = (float)Math.Max(base_pen_thickness* 0.33, ((stroke_pen.Thickness) * (remain_factor)) + (((base_pen_thickness) / (speed_factor) * (current_pen_factor))));
                }
                else if (sizeType==iwb.DRAW_SIZE_TYPE.ERASER_AUTOSIZE)
                {
                    // An auto-sized eraser grows with speed instead: the same numbers give 4.2 + 9
                    // = 13.2.
                    pen.Thickness = (float)Math.Max(base_pen_thickness* 0.33, ((stroke_pen.Thickness) * (remain_factor)) + (((base_pen_thickness) * (speed_factor) * (current_pen_factor))));
                }
                else
                {
                    // nothing need to do 
                }

                // For strokes this method leaves stroke_pen unchanged, so each stroke segment
                // blends from the width cloned at the fourth point; other size types carry the new
                // width forward.
                if (sizeType!=iwb.DRAW_SIZE_TYPE.STROKE)
                {
                    stroke_pen.Thickness = pen.Thickness;
                }

                Path path1 = new Path
                {
                    Stroke = pen.Brush,
                    StrokeThickness = pen.Thickness,
                    StrokeStartLineCap = PenLineCap.Round,
                    StrokeEndLineCap = PenLineCap.Round,
                };

                PathGeometry pGeometry = new PathGeometry();
                PathFigure pFigure = new PathFigure();
                // Only the span from p2 to p3 is drawn; p1 and p4 just shape the tangents, so
                // consecutive calls join end to end.
                pFigure.StartPoint = p2;
                BezierSegment pBezierSegment = new BezierSegment(new Point(ctrl1_x, ctrl1_y), new Point(ctrl2_x, ctrl2_y), p3, true);
                pFigure.Segments.Add(pBezierSegment);
                pGeometry.Figures.Add(pFigure);
                path1.Data = pGeometry;
                return path1;
            }
            else {
                return null;
            }


        }




        private void DrawArcOn_DrawingLayerCanvas(System.Drawing.Rectangle rect, float startAngle, float sweepAngle, bool isFinish = false)
        {


            Path p = new Path();
            p.Stroke = new SolidColorBrush(ImageAPI.winFromColor_to_wpfColor(whiteBoardForm.currentBrushColor));
            // Translucent pens draw with alpha 0x66 over the same RGB.
            if ((whiteBoardForm.listColor.CurrentBrush.BrushPenStyle & iwb.PEN_TYPE.PEN_TYPE_TRANSLUCENT_COLOR) == iwb.PEN_TYPE.PEN_TYPE_TRANSLUCENT_COLOR)
            {
                var brushColor = ImageAPI.winFromColor_to_wpfColor(whiteBoardForm.currentBrushColor);
                p.Stroke = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0x66,brushColor.R,brushColor.G,brushColor.B));
            }
            // The brush width is in whiteboard units, so it is divided by scaleFactor for the
            // overlay.
            p.StrokeThickness = whiteBoardForm.currentBrushWidth / scaleFactor;
            p.StrokeStartLineCap = PenLineCap.Round;
            p.StrokeEndLineCap = PenLineCap.Round;

            PathGeometry pg = new PathGeometry();
            PathFigure pf = new PathFigure();
            Point StartPoint, EndPoint;
            // Angles are in degrees and, because screen Y points down, grow clockwise; 0° is the
            // right end of the ellipse and 90° its bottom.
            StartPoint = new Point((rect.X + rect.Width / 2) + (rect.Width / 2) * Math.Cos(startAngle * Math.PI / 180),
              (rect.Y + rect.Height / 2) + (rect.Height / 2) * Math.Sin(startAngle * Math.PI / 180));
            EndPoint = new Point((rect.X + rect.Width / 2) + (rect.Width / 2) * Math.Cos((startAngle + sweepAngle) * Math.PI / 180),
              (rect.Y + rect.Height / 2) + (rect.Height / 2) * Math.Sin((startAngle + sweepAngle) * Math.PI / 180));

            pf.StartPoint = new Point(StartPoint.X, StartPoint.Y);

            // A sweep of 360 or more ends where it starts, and an arc segment with equal ends
            // renders nothing, so a full ellipse geometry is used instead.
            if (sweepAngle < 360)
            {
                ArcSegment arcSegment = new ArcSegment();
                arcSegment.SweepDirection = SweepDirection.Clockwise;
                // IsLargeArc picks the longer of the two possible arcs: a 90° sweep is small, 270°
                // is large.
                if (sweepAngle % 360 < 180)
                {
                    arcSegment.IsLargeArc = false;
                }
                else
                {
                    arcSegment.IsLargeArc = true;
                }

                arcSegment.Size = new System.Windows.Size(rect.Width / 2, rect.Height / 2);
                arcSegment.Point = new Point(EndPoint.X, EndPoint.Y);

                pf.Segments.Add(arcSegment);
                pg.Figures.Add(pf);
                p.Data = pg;
            }
            else
            {
                EllipseGeometry eg = new EllipseGeometry(new Point(rect.X + rect.Width / 2, rect.Y + rect.Height / 2), rect.Width / 2, rect.Height / 2);
                p.Data = eg;
            }

            // The overlay is cleared first so that only the latest preview is shown.
            drawingLayerCanvas.Children.Clear();
            drawingLayerCanvas.Children.Add(p);
        }

        /// <summary>
        /// add Arc to actual image 
        /// </summary>
        /// <param name="isFinish"></param>
        private void MainApp_AddEllipseArc(System.Drawing.Rectangle rect, float startAngle, float sweepAngle, bool isFinish = false)
        {

            // Both branches make the same call, so isFinish only affects what
            // whiteBoardForm.AddEllipseArc does.
            if (!isFinish)
            {
                whiteBoardForm.AddEllipseArc(rect, startAngle, sweepAngle, isFinish);
            }
            else
            {
                whiteBoardForm.AddEllipseArc(rect, startAngle, sweepAngle, isFinish);
            }
        }



    }
}
