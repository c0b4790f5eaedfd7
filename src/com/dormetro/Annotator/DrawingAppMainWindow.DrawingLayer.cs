/*
 * Draws the live preview of the current tool onto one of four drawing-layer canvases, chosen by
 * the int passed as sender, with every coordinate divided by scaleFactor. The pen mode adds line
 * or Bezier pieces that pile up on the canvas. The eraser cursor and the shape tools clear the
 * canvas first and redraw a single element from mouse_down_point to curPoint on each call. Shapes
 * are wrapped in Thumb controls that carry the window's release handlers, and the text tool adds
 * one UC_TextTool to its container. The caller must set curPoint, pointPre and mouse_down_point
 * for that canvas beforehand, and the method ends by copying curPoint into pointPre.
 */
using System;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using iwb;
using com.dormetro.wpf_lib;

namespace com.dormetro.annotator
{
    /// <summary>
    /// DrawingAppMainWindow.xaml 的互動邏輯
    /// </summary>
    public partial class DrawingAppMainWindow : com.dormetro.windows.CustomWindow
    {
        /// <summary>
        /// sender is unboxed only when it is an int; any other object, including null, selects
        /// canvas 0 and index 0 of the per-canvas point arrays.
        /// </summary>
        void DrawOn_DrawingLayerCanvas(object sender)
        {
           
            int canvas_id = 0;
            if (sender is int)
            {
                canvas_id = (int)sender;
            }

            Canvas drawCanvas = this.drawingLayerCanvas;
            // Ids 1, 2 and 3 map to drawingLayerCanvas2 to drawingLayerCanvas4; any other id keeps
            // drawingLayerCanvas.
            if (canvas_id == 1)
                drawCanvas = this.drawingLayerCanvas2;
            else if (canvas_id == 2)
                drawCanvas = this.drawingLayerCanvas3;
            else if (canvas_id == 3)
                drawCanvas = this.drawingLayerCanvas4;

            
            if (whiteBoardForm.curDrawMode == DRAWING_MODE.PEN)
            {
                // An empty point list marks the first call of a stroke: it draws a straight
                // segment from pointPre to curPoint and then seeds the curve list.
                if (bezierPoint[canvas_id].Count() == 0)
                {
                    Line line = new Line();
                    line.StrokeStartLineCap = PenLineCap.Round;
                    line.StrokeEndLineCap = PenLineCap.Round;

                    line.X1 = pointPre[canvas_id].X / scaleFactor;
                    line.Y1 = pointPre[canvas_id].Y / scaleFactor;
                    line.X2 = curPoint[canvas_id].X / scaleFactor;
                    line.Y2 = curPoint[canvas_id].Y / scaleFactor;
                    line.Stroke = new SolidColorBrush(ImageAPI.winFromColor_to_wpfColor(whiteBoardForm.penDraw.Color));
                    line.StrokeThickness = whiteBoardForm.penDraw.Width / scaleFactor;


                    Color pre_color = ImageAPI.winFromColor_to_wpfColor(whiteBoardForm.penDraw.Color);
                    // For a translucent colour the alpha is moved onto the whole canvas as Opacity
                    // and the stroke itself is made opaque, so overlapping segments of one stroke
                    // do not build up darker where they cross.
                    if (whiteBoardForm.penDraw.Color.A != 255)
                    {
                        drawCanvas.Opacity = pre_color.A / opacity_factor;
                        pre_color.A = 255;
                        line.Stroke = new SolidColorBrush(pre_color);
                    }
                    drawCanvas.Children.Add(line);
                    
                    



                    // Three copies of the start point are stored, so the list already holds
                    // several points when the next call appends one and asks AddBezierCurve for a
                    // curve.
                    bezierPoint[canvas_id].Add(new Point(curPoint[canvas_id].X / scaleFactor, curPoint[canvas_id].Y / scaleFactor));
                    bezierPoint[canvas_id].Add(new Point(curPoint[canvas_id].X / scaleFactor, curPoint[canvas_id].Y / scaleFactor));
                    bezierPoint[canvas_id].Add(new Point(curPoint[canvas_id].X / scaleFactor, curPoint[canvas_id].Y / scaleFactor));
                }

                else
                {

                    // Each later call appends one scaled point and redraws through AddBezierCurve
                    // with the whole list, using the same alpha-to-opacity handling as the first
                    // segment.
                    bezierPoint[canvas_id].Add(new Point(curPoint[canvas_id].X / scaleFactor, curPoint[canvas_id].Y / scaleFactor));
                    Color pre_color = ImageAPI.winFromColor_to_wpfColor(whiteBoardForm.penDraw.Color);
                    SolidColorBrush draw_color;
                    if (whiteBoardForm.penDraw.Color.A != 255)
                    {
                        pre_color = ImageAPI.winFromColor_to_wpfColor(whiteBoardForm.penDraw.Color);
                        drawCanvas.Opacity = pre_color.A / opacity_factor;
                        pre_color.A = 255;
                        draw_color = new SolidColorBrush(pre_color);
                    }
                    else
                        draw_color = new SolidColorBrush(pre_color);

                    Pen pen_draw = new Pen(draw_color, whiteBoardForm.penDraw.Width / scaleFactor);
                    pen_draw.StartLineCap = pen_draw.EndLineCap = PenLineCap.Round;

                    Path Spline = null;
                    // Fountain pens pass DRAW_SIZE_TYPE.STROKE and every other pen type passes
                    // NONE; a null result adds nothing to the canvas.
                    if (!whiteBoardForm.is_PEN_TYPE_FOUNTAIN())
                        Spline = AddBezierCurve(pen_draw, bezierPoint[canvas_id].ToArray(), DRAW_SIZE_TYPE.NONE);
                    else if (whiteBoardForm.is_PEN_TYPE_FOUNTAIN())
                        Spline = AddBezierCurve(pen_draw, bezierPoint[canvas_id].ToArray(), DRAW_SIZE_TYPE.STROKE);

                    if (Spline != null)
                    {
                        drawCanvas.Children.Add(Spline);
                        drawCanvas.InvalidateVisual();


                    }
                }
            }
            else if (whiteBoardForm.curDrawMode == DRAWING_MODE.ERASE && canvas_id == 0)
            {
                // Only canvas 0 handles the eraser. Clearing it first leaves just the new cursor
                // circle, so the cursor moves instead of leaving a trail.
                drawCanvas.Children.Clear();

                if (!whiteBoardForm.is_PEN_TYPE_SPEED_SIZED())
                {
                    Ellipse circle_cursor = new Ellipse();
                    // The cursor is centred on the pointer: with X 300, scaleFactor 1.5 and pen
                    // width 30, the circle is 20 wide and its left edge is 300 / 1.5 - 10 = 190.
                    circle_cursor.Width = circle_cursor.Height = (whiteBoardForm.penDraw.Width) / scaleFactor;
                    circle_cursor.Stroke = new SolidColorBrush(Colors.Black);
                    circle_cursor.StrokeThickness = 2;
                    circle_cursor.StrokeStartLineCap = PenLineCap.Round;
                    circle_cursor.StrokeEndLineCap = PenLineCap.Round;
                    Canvas.SetLeft(circle_cursor, curPoint[canvas_id].X / scaleFactor - circle_cursor.Width / 2);
                    Canvas.SetTop(circle_cursor, curPoint[canvas_id].Y / scaleFactor - circle_cursor.Height / 2);

                    drawCanvas.Children.Add(circle_cursor);

                    // The circle sits under the pointer and would be the element hit by a release,
                    // so it carries the window's release handlers.
                    circle_cursor.PreviewMouseLeftButtonUp += MainWindow_MouseLeftButtonUp;
                    circle_cursor.PreviewMouseRightButtonUp += DrawingAppMainWindow_MouseRightButtonUp;
                }
                else
                {
                    // For the speed-sized eraser the list grows by four copies while it holds at
                    // most four points, and by one after that: 0 to 4 on the first call, 4 to 8 on
                    // the second, then 9, 10 and so on.
                    if (bezierPoint[canvas_id].Count() <= 4)
                    {
                        bezierPoint[canvas_id].Add(new Point(curPoint[canvas_id].X / scaleFactor, curPoint[canvas_id].Y / scaleFactor));
                        bezierPoint[canvas_id].Add(new Point(curPoint[canvas_id].X / scaleFactor, curPoint[canvas_id].Y / scaleFactor));
                        bezierPoint[canvas_id].Add(new Point(curPoint[canvas_id].X / scaleFactor, curPoint[canvas_id].Y / scaleFactor));
                        bezierPoint[canvas_id].Add(new Point(curPoint[canvas_id].X / scaleFactor, curPoint[canvas_id].Y / scaleFactor));
                    }
                    else
                    {
                        bezierPoint[canvas_id].Add(new Point(curPoint[canvas_id].X / scaleFactor, curPoint[canvas_id].Y / scaleFactor));
                    }

                    Pen pen_draw = new Pen(new SolidColorBrush(Colors.Black), whiteBoardForm.penDraw.Width / scaleFactor);
                    pen_draw.StartLineCap = pen_draw.EndLineCap = PenLineCap.Round;

                    // The returned path is not added to the canvas; only the cursor is shown.
                    AddBezierCurve(pen_draw, bezierPoint[canvas_id].ToArray(), DRAW_SIZE_TYPE.ERASER_AUTOSIZE);

                    Ellipse circle_cursor = new Ellipse();
                    // The cursor diameter is read from the field stroke_pen after AddBezierCurve
                    // has run, not from the pen width as in the branch above.
                    circle_cursor.Width = circle_cursor.Height = stroke_pen.Thickness;
                    circle_cursor.Stroke = new SolidColorBrush(Colors.Black);
                    circle_cursor.StrokeThickness = 2;
                    circle_cursor.StrokeStartLineCap = PenLineCap.Round;
                    circle_cursor.StrokeEndLineCap = PenLineCap.Round;
                    Canvas.SetLeft(circle_cursor, curPoint[canvas_id].X / scaleFactor - circle_cursor.Width / 2);
                    Canvas.SetTop(circle_cursor, curPoint[canvas_id].Y / scaleFactor - circle_cursor.Height / 2);

                    drawCanvas.Children.Add(circle_cursor);

                    circle_cursor.PreviewMouseLeftButtonUp += MainWindow_MouseLeftButtonUp;
                    circle_cursor.PreviewMouseRightButtonUp += DrawingAppMainWindow_MouseRightButtonUp;
                }
            }
            else if (whiteBoardForm.curDrawMode == DRAWING_MODE.LINE)
            {
                // Clearing first replaces the previous preview, so one drag shows a single line
                // from mouse_down_point to curPoint.
                drawCanvas.Children.Clear();
                // The shape becomes the visual tree of a Thumb's template, so it can be moved
                // through the Thumb's drag events.
                Thumb tmbDragThumb = new Thumb();
                ControlTemplate templateNew = new ControlTemplate();





                FrameworkElementFactory myLine = new FrameworkElementFactory(typeof(Line));
                myLine.SetValue(FrameworkElement.NameProperty, "myline");

                myLine.SetValue(Line.StrokeStartLineCapProperty, PenLineCap.Round);
                myLine.SetValue(Line.StrokeEndLineCapProperty, PenLineCap.Round);


                // The thumb is not positioned on the canvas, so it sits at 0,0 and the line
                // carries absolute scaled coordinates.
                myLine.SetValue(Line.X1Property, mouse_down_point[canvas_id].X / scaleFactor);
                myLine.SetValue(Line.Y1Property, mouse_down_point[canvas_id].Y / scaleFactor);
                myLine.SetValue(Line.X2Property, curPoint[canvas_id].X / scaleFactor);
                myLine.SetValue(Line.Y2Property, curPoint[canvas_id].Y / scaleFactor);
                myLine.SetValue(Line.StrokeProperty, new SolidColorBrush(ImageAPI.winFromColor_to_wpfColor(whiteBoardForm.penDraw.Color)));
                myLine.SetValue(Line.StrokeThicknessProperty, whiteBoardForm.penDraw.Width / scaleFactor);


                // DragDelta Event with EventArgs  
                tmbDragThumb.DragDelta += new DragDeltaEventHandler(this.TmbDragThumb_DragDelta);
                tmbDragThumb.DragStarted += new DragStartedEventHandler(this.TmbDragThumb_DragStarted);

                tmbDragThumb.Tag = "line";
                templateNew.VisualTree = myLine;
                tmbDragThumb.Template = templateNew;
                tmbDragThumb.PreviewMouseLeftButtonUp += MainWindow_MouseLeftButtonUp;
                tmbDragThumb.PreviewMouseRightButtonUp += DrawingAppMainWindow_MouseRightButtonUp;
                drawCanvas.Children.Add(tmbDragThumb);



                this.InvalidateVisual();


                // Invoke at Render priority waits until the layout update has run, so
                // show_shape_unit is called with the new shape laid out.
                this.Dispatcher.Invoke(DispatcherPriority.Render, new Action(delegate ()
                {
                    this.UpdateLayout();
                }));


                show_shape_unit();

            }

            else if (whiteBoardForm.curDrawMode == DRAWING_MODE.CIRCLE || whiteBoardForm.curDrawMode == DRAWING_MODE.FILL_CIRCLE)
            {
                drawCanvas.Children.Clear();
                Thumb tmbDragThumb = new Thumb();
                ControlTemplate templateNew = new ControlTemplate();





                FrameworkElementFactory myCircle = new FrameworkElementFactory(typeof(Ellipse));
                myCircle.SetValue(FrameworkElement.NameProperty, "mycircle");
                // The ellipse spans the drag box in either direction. Down (300,120) and current
                // (150,270) at scaleFactor 1.5 give width |100 - 200| = 100 and height |180 - 80|
                // = 100, and the thumb's top-left is min(200,100) = 100, min(80,180) = 80.
                myCircle.SetValue(Ellipse.WidthProperty, Math.Abs(curPoint[canvas_id].X / scaleFactor - mouse_down_point[canvas_id].X / scaleFactor));
                myCircle.SetValue(Ellipse.HeightProperty, Math.Abs(curPoint[canvas_id].Y / scaleFactor - mouse_down_point[canvas_id].Y / scaleFactor));
                myCircle.SetValue(Ellipse.StrokeThicknessProperty, whiteBoardForm.penDraw.Width / scaleFactor);
                // A filled circle gets Fill and no Stroke, and an outline gets Stroke and no Fill;
                // both keep the StrokeThickness set above.
                if (whiteBoardForm.curDrawMode == DRAWING_MODE.FILL_CIRCLE)
                {
                    myCircle.SetValue(Ellipse.FillProperty, new SolidColorBrush(ImageAPI.winFromColor_to_wpfColor(whiteBoardForm.penDraw.Color)));
                }
                else
                {
                    myCircle.SetValue(Ellipse.StrokeProperty, new SolidColorBrush(ImageAPI.winFromColor_to_wpfColor(whiteBoardForm.penDraw.Color)));
                }

                if (whiteBoardForm.curDrawMode == DRAWING_MODE.FILL_CIRCLE)
                {
                    // The "fillcircle" tag on the ellipse tells a filled circle apart from an
                    // outline one.
                    myCircle.SetValue(Ellipse.TagProperty, "fillcircle");
                }

                templateNew.VisualTree = myCircle;
                tmbDragThumb.Template = templateNew;
                drawCanvas.Children.Add(tmbDragThumb);

                Canvas.SetLeft(tmbDragThumb, Math.Min(mouse_down_point[canvas_id].X / scaleFactor, curPoint[canvas_id].X / scaleFactor));
                Canvas.SetTop(tmbDragThumb, Math.Min(mouse_down_point[canvas_id].Y / scaleFactor, curPoint[canvas_id].Y / scaleFactor));
                this.InvalidateVisual();


                this.Dispatcher.Invoke(DispatcherPriority.Render, new Action(delegate ()
                {
                    this.UpdateLayout();
                }));
                tmbDragThumb.PreviewMouseLeftButtonUp += MainWindow_MouseLeftButtonUp;
                tmbDragThumb.PreviewMouseRightButtonUp += DrawingAppMainWindow_MouseRightButtonUp;
                show_shape_unit();
            }

            else if (whiteBoardForm.curDrawMode == DRAWING_MODE.RECTANGLE || whiteBoardForm.curDrawMode == DRAWING_MODE.FILL_RECTANGLE)
            {
                drawCanvas.Children.Clear();
                Thumb tmbDragThumb = new Thumb();
                ControlTemplate templateNew = new ControlTemplate();


                FrameworkElementFactory myRect = new FrameworkElementFactory(typeof(Rectangle));
                myRect.SetValue(FrameworkElement.NameProperty, "myrect");
                // Width and height are the absolute scaled drag distances, and the thumb is placed
                // at the smaller corner, as for the circle.
                myRect.SetValue(Rectangle.WidthProperty, Math.Abs((curPoint[canvas_id].X - mouse_down_point[canvas_id].X) / scaleFactor));
                myRect.SetValue(Rectangle.HeightProperty, Math.Abs((curPoint[canvas_id].Y - mouse_down_point[canvas_id].Y) / scaleFactor));
                myRect.SetValue(Rectangle.StrokeProperty, new SolidColorBrush(ImageAPI.winFromColor_to_wpfColor(whiteBoardForm.penDraw.Color)));
                // A filled rectangle has both Stroke and Fill in the pen colour but keeps the
                // default StrokeThickness of 1; an outline one uses the scaled pen width.
                if (whiteBoardForm.curDrawMode == DRAWING_MODE.FILL_RECTANGLE)
                {
                    myRect.SetValue(Rectangle.FillProperty, new SolidColorBrush(ImageAPI.winFromColor_to_wpfColor(whiteBoardForm.penDraw.Color)));
                }
                else
                {
                    myRect.SetValue(Rectangle.StrokeThicknessProperty, whiteBoardForm.penDraw.Width / scaleFactor);
                }

                if (whiteBoardForm.curDrawMode == DRAWING_MODE.FILL_RECTANGLE)
                {
                    myRect.SetValue(Rectangle.TagProperty, "fillrect");
                }


                templateNew.VisualTree = myRect;
                tmbDragThumb.Template = templateNew;
                drawCanvas.Children.Add(tmbDragThumb);

                Canvas.SetLeft(tmbDragThumb, Math.Min(mouse_down_point[canvas_id].X / scaleFactor, curPoint[canvas_id].X / scaleFactor));
                Canvas.SetTop(tmbDragThumb, Math.Min(mouse_down_point[canvas_id].Y / scaleFactor, curPoint[canvas_id].Y / scaleFactor));

                tmbDragThumb.PreviewMouseLeftButtonUp += MainWindow_MouseLeftButtonUp;
                tmbDragThumb.PreviewMouseRightButtonUp += DrawingAppMainWindow_MouseRightButtonUp;



                this.InvalidateVisual();


                this.Dispatcher.Invoke(DispatcherPriority.Render, new Action(delegate ()
                {
                    this.UpdateLayout();
                }));
                show_shape_unit();
            }

            else if (whiteBoardForm.curDrawMode == DRAWING_MODE.TRIANGLE || whiteBoardForm.curDrawMode == DRAWING_MODE.FILL_TRIANGLE)
            {
                drawCanvas.Children.Clear();
                Thumb tmbDragThumb = new Thumb();
                ControlTemplate templateNew = new ControlTemplate();


                FrameworkElementFactory myTriangle = new FrameworkElementFactory(typeof(Polygon));
                myTriangle.SetValue(FrameworkElement.NameProperty, "mytriangle");
                myTriangle.SetValue(Polygon.StrokeThicknessProperty, whiteBoardForm.penDraw.Width / scaleFactor);

                PointCollection trianglePoints = new PointCollection();
                // The base runs along curPoint.Y and the apex sits midway across at
                // mouse_down_point.Y. Down (0,0) and current (300,150) at scaleFactor 1.5 give
                // (0,100), (100,0) and (200,100).
                trianglePoints.Add(new Point(mouse_down_point[canvas_id].X / scaleFactor, curPoint[canvas_id].Y / scaleFactor));
                trianglePoints.Add(new Point((mouse_down_point[canvas_id].X + curPoint[canvas_id].X) / 2 / scaleFactor, mouse_down_point[canvas_id].Y / scaleFactor));
                trianglePoints.Add(new Point(curPoint[canvas_id].X / scaleFactor, curPoint[canvas_id].Y / scaleFactor));

                myTriangle.SetValue(Polygon.PointsProperty, trianglePoints);

                if (whiteBoardForm.curDrawMode == DRAWING_MODE.FILL_TRIANGLE)
                {
                    myTriangle.SetValue(Polygon.FillProperty, new SolidColorBrush(ImageAPI.winFromColor_to_wpfColor(whiteBoardForm.penDraw.Color)));
                }
                else
                {
                    // An outline triangle gets a fill of alpha 1, so its inside is still
                    // hit-tested and can be grabbed to drag the thumb; a null fill would let
                    // clicks pass through the interior.
                    myTriangle.SetValue(Polygon.FillProperty, new SolidColorBrush(Color.FromArgb((byte)(1), 0, 0, 0)));
                    myTriangle.SetValue(Polygon.StrokeProperty, new SolidColorBrush(ImageAPI.winFromColor_to_wpfColor(whiteBoardForm.penDraw.Color)));
                }

                tmbDragThumb.DragDelta += new DragDeltaEventHandler(this.TmbDragThumb_DragDelta);
                tmbDragThumb.DragStarted += new DragStartedEventHandler(this.TmbDragThumb_DragStarted);

                tmbDragThumb.Tag = "triangle";
                templateNew.VisualTree = myTriangle;
                tmbDragThumb.Template = templateNew;
                drawCanvas.Children.Add(tmbDragThumb);

                tmbDragThumb.PreviewMouseLeftButtonUp += MainWindow_MouseLeftButtonUp;
                tmbDragThumb.PreviewMouseRightButtonUp += DrawingAppMainWindow_MouseRightButtonUp;

                this.InvalidateVisual();


                this.Dispatcher.Invoke(DispatcherPriority.Render, new Action(delegate ()
                {
                    this.UpdateLayout();
                }));


                show_shape_unit();
            }

            else if (whiteBoardForm.curDrawMode == DRAWING_MODE.TEXT && textToolContentContainerCanvas.Children.Count == 0)
            {
                // This branch runs only while textToolContentContainerCanvas is empty, so at most
                // one text tool is open at a time. The tool is created at 300 by 80 and given the
                // window's resources.
                UC_TextTool uc_textTool = new UC_TextTool();
                uc_textTool.Name = "textTool";
                uc_textTool.controlOwner = this;
                uc_textTool.Width = 300;
                uc_textTool.Height = 80;
                uc_textTool.IsHitTestVisible = true;
                uc_textTool.Resources = null;
                uc_textTool.Resources = this.Resources;

                SolidColorBrush textToolContentContainerColor = new SolidColorBrush(ImageAPI.winFromColor_to_wpfColor(iwbSetting.text.Color));
                // A translucent text pen sets the text colour's alpha to 128 and keeps its RGB.
                if ((Setting.convertPenTypeStyle(iwbSetting.text.PenTypeStyle) & PEN_TYPE.PEN_TYPE_TRANSLUCENT_COLOR) == PEN_TYPE.PEN_TYPE_TRANSLUCENT_COLOR)
                {
                    textToolContentContainerColor.Color = Color.FromArgb(128, textToolContentContainerColor.Color.R, textToolContentContainerColor.Color.G, textToolContentContainerColor.Color.B);
                }
                uc_textTool.setTextTool(textToolContentContainerColor, iwbSetting.text.PenWidth);
                // ConfirmTextTool is handed to the tool as its confirm callback.
                uc_textTool.confirmTextTool = new UC_TextTool.dele_ConfirmClick(ConfirmTextTool);


                textToolContentContainerCanvas.Children.Add(uc_textTool);



                // The container's old offset is read before the container is moved, so the tool's
                // position is the scaled mouse-down point minus that offset.
                double left_distance = Canvas.GetLeft(textToolContentContainerCanvas);
                double top_distance = Canvas.GetTop(textToolContentContainerCanvas);

                Canvas.SetLeft(uc_textTool, mouse_down_point[canvas_id].X / scaleFactor - left_distance);
                Canvas.SetTop(uc_textTool, mouse_down_point[canvas_id].Y / scaleFactor - top_distance);
                // The container is then shifted by the negative scroll offsets of
                // finalImageLayerContainer.
                Canvas.SetLeft(textToolContentContainerCanvas, -this.finalImageLayerContainer.HorizontalOffset);
                Canvas.SetTop(textToolContentContainerCanvas, -this.finalImageLayerContainer.VerticalOffset);

                uc_textTool.InvalidateVisual();
                textToolContentContainerCanvas.InvalidateVisual();
                wpfCanvas.InvalidateVisual();
                this.InvalidateVisual();
                // The window is activated and focus is passed down to the tool's text editor, so
                // typing goes into the new text box at once.
                this.Activate();
                this.Focus();


                this.Dispatcher.Invoke(DispatcherPriority.Render, new Action(delegate ()
                {
                    this.ParentLayoutInvalidated(this);
                    this.InvalidateVisual();
                }));

                textToolContentContainerCanvas.Focus();
                uc_textTool.IsManipulationEnabled = true;

                uc_textTool.Focus();
                uc_textTool.focusToTextContextEditor();


            }
            // This copy happens in every mode, so the next pen call starts its segment where this
            // one ended.
            pointPre[canvas_id] = curPoint[canvas_id];

        }

        /// <summary>
        /// Zeroes pre_H_change and pre_V_change when a shape drag begins, so each drag starts its
        /// offsets from zero.
        /// </summary>
        private void TmbDragThumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            pre_H_change = 0;
            pre_V_change = 0;
        }
    }
}
