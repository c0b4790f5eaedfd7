/*
 * Builds the editing overlay and the measurement labels for the shape currently being drawn.
 * show_shape_adjustment_control_pts reads the shape from the Thumb at
 * drawingLayerCanvas.Children[0]. Depending on whiteBoardForm.curDrawMode, it adds two endpoint
 * handles for a line, a move region plus eight resize handles for a rectangle or ellipse, or three
 * vertex handles for a triangle. show_shape_unit reads the same shape and writes its lengths,
 * sizes or angles, divided by ruler_unit, as labels on drawingLayerCanvas_unit. The drag handlers
 * find the handles by their position in the canvas child list, and finishing a handle drag clears
 * the labels.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using com.dormetro.toolkit.recognize;

namespace com.dormetro.annotator
{
    /// <summary>
    /// DrawingAppMainWindow.xaml 的互動邏輯
    /// </summary>
    public partial class DrawingAppMainWindow : com.dormetro.windows.CustomWindow
    {
        /// <summary>
        /// Adds handles after the shape host Thumb, so the order of the Add calls decides each
        /// handle's index. TmbDragThumb_DragDelta looks up the rectangle handles at indices 2 to 9
        /// and the triangle handles at indices 1 to 3, which is what these Add calls produce when
        /// only the shape host is on the canvas.
        /// </summary>
        private void show_shape_adjustment_control_pts()
        {
            // Old measurement labels are removed first, so none stay on screen while handles are
            // shown.
            drawingLayerCanvas_unit.Children.Clear();

            // With no shape host at index 0 there is nothing to attach handles to, and the
            // Children[0] reads below would throw.
            if (drawingLayerCanvas.Children.Count == 0)
            {   
                return;
            }

            if (whiteBoardForm.curDrawMode == iwb.DRAWING_MODE.LINE)
            {   
                // The first visual child of the host Thumb is the drawn Line itself; this needs
                // the Thumb's template to be applied already.
                DependencyObject shape = VisualTreeHelper.GetChild(drawingLayerCanvas.Children[0] as Thumb, 0);//get line

                Thumb Pt1 = new Thumb();
                Thumb Pt2 = new Thumb();

                Pt1.Template = (ControlTemplate)this.Resources["controlPT"];
                Pt2.Template = (ControlTemplate)this.Resources["controlPT"];

                Pt1.Cursor = Cursors.SizeNS;
                Pt2.Cursor = Cursors.SizeNS;

                Pt1.DragDelta += ControlPt_DragDelta;
                Pt2.DragDelta += ControlPt_DragDelta;

                Pt1.DragCompleted += ControlPt_DragCompleted;
                Pt2.DragCompleted += ControlPt_DragCompleted;

                // TwoWay bindings with the PropertyChanged trigger tie each handle's Canvas
                // position to one line endpoint. Moving the handle rewrites X1/Y1 (or X2/Y2) at
                // once, and changing the line moves the handle.
                Binding binding1 = new Binding();
                binding1.Source = shape;
                binding1.Path = new PropertyPath("X1");
                binding1.Mode = BindingMode.TwoWay;
                binding1.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                BindingOperations.SetBinding(Pt1, Canvas.LeftProperty, binding1);

                Binding binding2 = new Binding();
                binding2.Source = shape;
                binding2.Path = new PropertyPath("Y1");
                binding2.Mode = BindingMode.TwoWay;
                binding2.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                BindingOperations.SetBinding(Pt1, Canvas.TopProperty, binding2);

                // The handle is added only after both of its bindings are in place.
                drawingLayerCanvas.Children.Add(Pt1);

                Binding binding3 = new Binding();
                binding3.Source = shape;
                binding3.Path = new PropertyPath("X2");
                binding3.Mode = BindingMode.TwoWay;
                binding3.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                BindingOperations.SetBinding(Pt2, Canvas.LeftProperty, binding3);

                Binding binding4 = new Binding();
                binding4.Source = shape;
                binding4.Path = new PropertyPath("Y2");
                binding4.Mode = BindingMode.TwoWay;
                binding4.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                BindingOperations.SetBinding(Pt2, Canvas.TopProperty, binding4);

                drawingLayerCanvas.Children.Add(Pt2);

            }
            else if (whiteBoardForm.curDrawMode == iwb.DRAWING_MODE.CIRCLE ||
                whiteBoardForm.curDrawMode == iwb.DRAWING_MODE.FILL_CIRCLE ||
                whiteBoardForm.curDrawMode == iwb.DRAWING_MODE.RECTANGLE ||
                whiteBoardForm.curDrawMode == iwb.DRAWING_MODE.FILL_RECTANGLE)

            {
 
                // Here the host's visual child is an Ellipse or Rectangle, whose Width and Height
                // give the size that every handle offset below uses.
                DependencyObject shape = VisualTreeHelper.GetChild(drawingLayerCanvas.Children[0] as Thumb, 0);//get rec/circle
                Thumb pt_drag_region = new Thumb();
                pt_drag_region.Template = (ControlTemplate)this.Resources["controlDragRegion"];


                pt_drag_region.Cursor = Cursors.ScrollAll;
                pt_drag_region.DragDelta += TmbDragThumb_DragDelta;

                // The drag region takes the shape's Width and Height through TwoWay bindings, so
                // it covers exactly the shape.
                Binding B_width = new Binding();
                B_width.Source = shape;
                B_width.Path = new PropertyPath("Width");
                B_width.Mode = BindingMode.TwoWay;
                B_width.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                BindingOperations.SetBinding(pt_drag_region, Thumb.WidthProperty, B_width);

                Binding B_height = new Binding();
                B_height.Source = shape;
                B_height.Path = new PropertyPath("Height");
                B_height.Mode = BindingMode.TwoWay;
                B_height.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                BindingOperations.SetBinding(pt_drag_region, Thumb.HeightProperty, B_height);


                // The source is the host Thumb, not the inner shape, because Canvas.Left/Top are
                // attached properties set on the host.
                Binding B_left = new Binding();
                B_left.Source = drawingLayerCanvas.Children[0];
                B_left.Path = new PropertyPath("(Canvas.Left)");
                B_left.Mode = BindingMode.TwoWay;
                B_left.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                BindingOperations.SetBinding(pt_drag_region, Window.LeftProperty, B_left);

                Binding B_top = new Binding();
                B_top.Source = drawingLayerCanvas.Children[0];
                B_top.Path = new PropertyPath("(Canvas.Top)");
                B_top.Mode = BindingMode.TwoWay;
                B_top.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                BindingOperations.SetBinding(pt_drag_region, Window.TopProperty, B_top);

                // The drag region is added first and sits at index 1, just after the shape host.
                drawingLayerCanvas.Children.Add(pt_drag_region);

                // The names give the compass direction of each handle, which the resize handler
                // can read from the sender.
                Thumb Pt_NW = new Thumb();
                Pt_NW.Name = "Pt_NW";
                Thumb Pt_N = new Thumb();
                Pt_N.Name = "Pt_N";
                Thumb Pt_NE = new Thumb();
                Pt_NE.Name = "Pt_NE";
                Thumb Pt_W = new Thumb();
                Pt_W.Name = "Pt_W";
                Thumb Pt_E = new Thumb();
                Pt_E.Name = "Pt_E";
                Thumb Pt_SW = new Thumb();
                Pt_SW.Name = "Pt_SW";
                Thumb Pt_S = new Thumb();
                Pt_S.Name = "Pt_S";
                Thumb Pt_SE = new Thumb();
                Pt_SE.Name = "Pt_SE";

                // All eight handles share the same control-point template as the line endpoints.
                Pt_NE.Template = Pt_W.Template = Pt_NW.Template = Pt_N.Template = (ControlTemplate)this.Resources["controlPT"];
                Pt_SE.Template = Pt_E.Template = Pt_SW.Template = Pt_S.Template = (ControlTemplate)this.Resources["controlPT"];

                // Each opposite pair shares a cursor that shows the axis it resizes along: corners
                // diagonal, N/S vertical, W/E horizontal.
                Pt_SE.Cursor = Pt_NW.Cursor = Cursors.SizeNWSE;
                Pt_S.Cursor = Pt_N.Cursor = Cursors.SizeNS;
                Pt_SW.Cursor = Pt_NE.Cursor = Cursors.SizeNESW;
                Pt_W.Cursor = Pt_E.Cursor = Cursors.SizeWE;

                Pt_NW.DragDelta += ControlPt_DragDelta;
                Pt_N.DragDelta += ControlPt_DragDelta;
                Pt_NE.DragDelta += ControlPt_DragDelta;
                Pt_W.DragDelta += ControlPt_DragDelta;
                Pt_E.DragDelta += ControlPt_DragDelta;
                Pt_SE.DragDelta += ControlPt_DragDelta;
                Pt_S.DragDelta += ControlPt_DragDelta;
                Pt_SW.DragDelta += ControlPt_DragDelta;


                Pt_NW.DragCompleted += ControlPt_DragCompleted;
                Pt_N.DragCompleted += ControlPt_DragCompleted;
                Pt_NE.DragCompleted += ControlPt_DragCompleted;
                Pt_W.DragCompleted += ControlPt_DragCompleted;
                Pt_E.DragCompleted += ControlPt_DragCompleted;
                Pt_SE.DragCompleted += ControlPt_DragCompleted;
                Pt_S.DragCompleted += ControlPt_DragCompleted;
                Pt_SW.DragCompleted += ControlPt_DragCompleted;

                // The add order NW, N, NE, W, E, SW, S, SE puts these handles at indices 2 to 9.
                // TmbDragThumb_DragDelta relies on exactly this order.
                drawingLayerCanvas.Children.Add(Pt_NW);
                drawingLayerCanvas.Children.Add(Pt_N);
                drawingLayerCanvas.Children.Add(Pt_NE);
                drawingLayerCanvas.Children.Add(Pt_W);
                drawingLayerCanvas.Children.Add(Pt_E);
                drawingLayerCanvas.Children.Add(Pt_SW);
                drawingLayerCanvas.Children.Add(Pt_S);
                drawingLayerCanvas.Children.Add(Pt_SE);

                // The handles are positioned by one-time SetValue calls, not bindings, from the
                // host's Canvas position plus the shape size.
                DependencyObject ele_rec = drawingLayerCanvas.Children[0] as DependencyObject;

                Pt_NW.SetValue(Canvas.LeftProperty, ele_rec.GetValue(Canvas.LeftProperty));
                Pt_NW.SetValue(Canvas.TopProperty, ele_rec.GetValue(Canvas.TopProperty));

                // Thumb.WidthProperty is the shared FrameworkElement Width property, so this reads
                // the shape's own width. For example, with host Left 100, Top 50, Width 80 and
                // Height 40, N goes to (140, 50), E to (180, 70) and SE to (180, 90).
                Pt_N.SetValue(Canvas.LeftProperty,
                    (double)ele_rec.GetValue(Canvas.LeftProperty) +
                    (double)shape.GetValue(Thumb.WidthProperty) / 2);
                Pt_N.SetValue(Canvas.TopProperty,
                            ele_rec.GetValue(Canvas.TopProperty));

                Pt_NE.SetValue(Canvas.LeftProperty,
                            (double)ele_rec.GetValue(Canvas.LeftProperty) +
                            (double)shape.GetValue(Thumb.WidthProperty));
                Pt_NE.SetValue(Canvas.TopProperty,
                            ele_rec.GetValue(Canvas.TopProperty));

                Pt_W.SetValue(Canvas.LeftProperty,
                            ele_rec.GetValue(Canvas.LeftProperty));
                Pt_W.SetValue(Canvas.TopProperty, (double)ele_rec.GetValue(Canvas.TopProperty) +
                            (double)shape.GetValue(Thumb.HeightProperty) / 2);

                Pt_E.SetValue(Canvas.LeftProperty, (double)ele_rec.GetValue(Canvas.LeftProperty) +
                            (double)shape.GetValue(Thumb.WidthProperty));
                Pt_E.SetValue(Canvas.TopProperty, (double)ele_rec.GetValue(Canvas.TopProperty) +
                            (double)shape.GetValue(Thumb.HeightProperty) / 2);

                Pt_SW.SetValue(Canvas.LeftProperty, ele_rec.GetValue(Canvas.LeftProperty));
                Pt_SW.SetValue(Canvas.TopProperty, (double)ele_rec.GetValue(Canvas.TopProperty) +
                            (double)shape.GetValue(Thumb.HeightProperty));

                Pt_S.SetValue(Canvas.LeftProperty, (double)ele_rec.GetValue(Canvas.LeftProperty) +
                            (double)shape.GetValue(Thumb.WidthProperty) / 2);
                Pt_S.SetValue(Canvas.TopProperty, (double)ele_rec.GetValue(Canvas.TopProperty) +
                            (double)shape.GetValue(Thumb.HeightProperty));

                Pt_SE.SetValue(Canvas.LeftProperty, (double)ele_rec.GetValue(Canvas.LeftProperty) +
                            (double)shape.GetValue(Thumb.WidthProperty));
                Pt_SE.SetValue(Canvas.TopProperty, (double)ele_rec.GetValue(Canvas.TopProperty) +
                            (double)shape.GetValue(Thumb.HeightProperty));
            }
            else if (whiteBoardForm.curDrawMode == iwb.DRAWING_MODE.TRIANGLE ||
                whiteBoardForm.curDrawMode == iwb.DRAWING_MODE.FILL_TRIANGLE)
            {
                // In triangle mode the host's visual child is a Polygon, cast at the Points read
                // below.
                DependencyObject shape = VisualTreeHelper.GetChild(drawingLayerCanvas.Children[0] as Thumb, 0);//get shape
                Thumb pt_ctrl_pt1 = new Thumb(); pt_ctrl_pt1.Name = "tri_ctrl_pt1";
                Thumb pt_ctrl_pt2 = new Thumb(); pt_ctrl_pt2.Name = "tri_ctrl_pt2";
                Thumb pt_ctrl_pt3 = new Thumb(); pt_ctrl_pt3.Name = "tri_ctrl_pt3";

                pt_ctrl_pt3.Template = pt_ctrl_pt2.Template = pt_ctrl_pt1.Template = 
                    (ControlTemplate)this.Resources["controlPT"];

                // Every vertex handle gets the same vertical-resize cursor, whichever way it is
                // dragged.
                pt_ctrl_pt1.Cursor = Cursors.SizeNS;
                pt_ctrl_pt2.Cursor = Cursors.SizeNS;
                pt_ctrl_pt3.Cursor = Cursors.SizeNS;

                // Triangle handles use their own drag handler, but the same completion handler as
                // the other shapes.
                pt_ctrl_pt1.DragDelta += ControlPt_triangle_DragDelta;
                pt_ctrl_pt2.DragDelta += ControlPt_triangle_DragDelta;
                pt_ctrl_pt3.DragDelta += ControlPt_triangle_DragDelta;

                pt_ctrl_pt1.DragCompleted += ControlPt_DragCompleted;
                pt_ctrl_pt2.DragCompleted += ControlPt_DragCompleted;
                pt_ctrl_pt3.DragCompleted += ControlPt_DragCompleted;

                // Everything after the shape host is dropped, so the three new handles always land
                // at indices 1 to 3. When only the host is present, the count is zero and nothing
                // is removed.
                drawingLayerCanvas.Children.RemoveRange(1, drawingLayerCanvas.Children.Count - 1);

                drawingLayerCanvas.Children.Add(pt_ctrl_pt1);
                drawingLayerCanvas.Children.Add(pt_ctrl_pt2);
                drawingLayerCanvas.Children.Add(pt_ctrl_pt3);

                // The polygon must hold at least three points, or the indexer throws.
                PointCollection points = (shape as Polygon).Points;
                Point p1 = points[0];
                Point p2 = points[1];
                Point p3 = points[2];


                // Each handle's Canvas position is set to one vertex, in point order, so index 1
                // matches point 0, index 2 matches point 1 and index 3 matches point 2.
                pt_ctrl_pt1.SetValue(Canvas.LeftProperty, p1.X);
                pt_ctrl_pt1.SetValue(Canvas.TopProperty, p1.Y);
                pt_ctrl_pt2.SetValue(Canvas.LeftProperty, p2.X);
                pt_ctrl_pt2.SetValue(Canvas.TopProperty, p2.Y);
                pt_ctrl_pt3.SetValue(Canvas.LeftProperty, p3.X);
                pt_ctrl_pt3.SetValue(Canvas.TopProperty, p3.Y);

            }
        }

        /// <summary>
        /// Runs when any line, rectangle or triangle handle is released, and removes the
        /// measurement labels shown during the drag.
        /// </summary>
        private void ControlPt_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            drawingLayerCanvas_unit.Children.Clear();
        }

        /// <summary>
        /// Draws the size of the current shape in ruler units on drawingLayerCanvas_unit, clearing
        /// earlier labels first in each branch. Every label gets a white background and sends mouse
        /// button releases to the window's own button-up handlers.
        /// </summary>
        private void show_shape_unit()
        {   
            // Expects a shape host Thumb at Children[0]. Unlike the handle builder, this method
            // does not check for an empty canvas.
            DependencyObject drawnShape = VisualTreeHelper.GetChild(drawingLayerCanvas.Children[0] as Thumb, 0);

            if (whiteBoardForm.curDrawMode == iwb.DRAWING_MODE.LINE)
            {
                Line shape = drawnShape as Line;

                drawingLayerCanvas_unit.Children.Clear();

                Label lineLength = new Label();
                // The length is the endpoint distance divided by ruler_unit. For example, (0,0) to
                // (30,40) with ruler_unit 10 gives 50 / 10, shown as "5.00". The invariant culture
                // always gives a '.' decimal separator.
                double value = MathAPI.point_distance(shape.X1, shape.Y1, shape.X2, shape.Y2) / ruler_unit;
                lineLength.Content = value.ToString("0.00", CultureInfo.InvariantCulture);
                lineLength.Background = new SolidColorBrush(Colors.White);
                drawingLayerCanvas_unit.Children.Add(lineLength);
                // Measuring with unlimited space fills DesiredSize before layout, so the label's
                // own size is known for the offset below.
                lineLength.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                // A negative margin of the label's full size shifts it up and left, so its
                // bottom-right corner sits on the anchor point.
                lineLength.Margin = new Thickness(-lineLength.DesiredSize.Width, -lineLength.DesiredSize.Height, 0, 0);
                // The anchor is the line's midpoint. For example, (0,0) to (30,40) gives (15, 20).
                Canvas.SetLeft(lineLength, (shape.X1 + shape.X2) / 2);
                Canvas.SetTop(lineLength, (shape.Y1 + shape.Y2) / 2);

                lineLength.PreviewMouseLeftButtonUp += MainWindow_MouseLeftButtonUp;
                lineLength.PreviewMouseRightButtonUp += DrawingAppMainWindow_MouseRightButtonUp;
            }
            else if (whiteBoardForm.curDrawMode == iwb.DRAWING_MODE.CIRCLE ||
                whiteBoardForm.curDrawMode == iwb.DRAWING_MODE.FILL_CIRCLE ||
                whiteBoardForm.curDrawMode == iwb.DRAWING_MODE.RECTANGLE ||
                whiteBoardForm.curDrawMode == iwb.DRAWING_MODE.FILL_RECTANGLE)
            {
                drawingLayerCanvas_unit.Children.Clear();

                Label lbnote = new Label();

                // Width and height come from the shape's own size properties, each divided by
                // ruler_unit, and are shown as "(w, h)" with two decimals.
                double widthInUnits = (double)drawnShape.GetValue(Thumb.WidthProperty) / ruler_unit;
                double heightInUnits = (double)drawnShape.GetValue(Thumb.HeightProperty) / ruler_unit;

                lbnote.Content = "(" +
                    widthInUnits.ToString("0.00", CultureInfo.InvariantCulture) + ", " +
                    heightInUnits.ToString("0.00", CultureInfo.InvariantCulture) + ")";
                lbnote.Background = new SolidColorBrush(Colors.White);

                drawingLayerCanvas_unit.Children.Add(lbnote);

                // The label sits 5 units right of and below curPoint[0] after dividing by
                // scaleFactor.
                Canvas.SetLeft(lbnote, curPoint[0].X/ scaleFactor + 5);
                Canvas.SetTop(lbnote, curPoint[0].Y/ scaleFactor + 5);

                lbnote.PreviewMouseLeftButtonUp += MainWindow_MouseLeftButtonUp;
                lbnote.PreviewMouseRightButtonUp += DrawingAppMainWindow_MouseRightButtonUp;
            }
            else if (whiteBoardForm.curDrawMode == iwb.DRAWING_MODE.TRIANGLE ||
                whiteBoardForm.curDrawMode == iwb.DRAWING_MODE.FILL_TRIANGLE)
            { 
                drawingLayerCanvas_unit.Children.Clear();

                PointCollection points = (drawnShape as Polygon).Points;


                Label lbnote1 = new Label();  
                Label lbnote2 = new Label();
                Label lbnote3 = new Label();
                Label lbnote4 = new Label();
                Label lbnote5 = new Label();
                Label lbnote6 = new Label();

                // Each side is named for the vertex it faces. length1 joins points 1 and 2
                // (opposite point 0), length2 joins points 0 and 2, and length3 joins points 0 and
                // 1.
                double length1 = MathAPI.point_distance(points[1], points[2]) / ruler_unit;
                double length2 = MathAPI.point_distance(points[0], points[2]) / ruler_unit;
                double length3 = MathAPI.point_distance(points[1], points[0]) / ruler_unit;

                lbnote4.Content = length1.ToString("0.00", CultureInfo.InvariantCulture);
                lbnote5.Content = length2.ToString("0.00", CultureInfo.InvariantCulture);
                lbnote6.Content = length3.ToString("0.00", CultureInfo.InvariantCulture);

                lbnote4.Background = new SolidColorBrush(Colors.White);
                drawingLayerCanvas_unit.Children.Add(lbnote4);
                // Each side label is placed at that side's midpoint, start plus half the
                // difference. For example, (0,0) and (40,20) give (20,10).
                Canvas.SetLeft(lbnote4, points[1].X + (points[2].X - points[1].X) / 2);
                Canvas.SetTop(lbnote4, points[1].Y + (points[2].Y - points[1].Y) / 2);

                lbnote5.Background = new SolidColorBrush(Colors.White);
                drawingLayerCanvas_unit.Children.Add(lbnote5);
                Canvas.SetLeft(lbnote5, points[0].X + (points[2].X - points[0].X) / 2);
                Canvas.SetTop(lbnote5, points[0].Y + (points[2].Y - points[0].Y) / 2);

                lbnote6.Background = new SolidColorBrush(Colors.White);
                drawingLayerCanvas_unit.Children.Add(lbnote6);
                Canvas.SetLeft(lbnote6, points[0].X + (points[1].X - points[0].X) / 2);
                Canvas.SetTop(lbnote6, points[0].Y + (points[1].Y - points[0].Y) / 2);


                // The middle argument is the vertex each angle label is placed beside: A1 at point
                // 0, A2 at point 1, A3 at point 2. The value is printed with a '°' suffix.
                double A1 = MathAPI.angle_from_3_Point(points[1], points[0], points[2]);
                double A2 = MathAPI.angle_from_3_Point(points[0], points[1], points[2]);
                double A3 = MathAPI.angle_from_3_Point(points[1], points[2], points[0]);

                lbnote1.Content = A1.ToString("0.00", CultureInfo.InvariantCulture)+'°';
                lbnote2.Content = A2.ToString("0.00", CultureInfo.InvariantCulture) + '°';
                lbnote3.Content = A3.ToString("0.00", CultureInfo.InvariantCulture) + '°';

                lbnote1.Background = new SolidColorBrush(Colors.White);
                drawingLayerCanvas_unit.Children.Add(lbnote1);
                // Angle labels sit 5 units right of and below their vertex, so they do not cover
                // the vertex handle.
                Canvas.SetLeft(lbnote1, points[0].X + 5);
                Canvas.SetTop(lbnote1, points[0].Y + 5);

                lbnote2.Background = new SolidColorBrush(Colors.White);
                drawingLayerCanvas_unit.Children.Add(lbnote2);
                Canvas.SetLeft(lbnote2, points[1].X + 5);
                Canvas.SetTop(lbnote2, points[1].Y + 5);

                lbnote3.Background = new SolidColorBrush(Colors.White);
                drawingLayerCanvas_unit.Children.Add(lbnote3);
                Canvas.SetLeft(lbnote3, points[2].X + 5);
                Canvas.SetTop(lbnote3, points[2].Y + 5);

                // All six labels route left and right button releases to the same window handlers
                // as the line and rectangle labels.
                lbnote1.PreviewMouseLeftButtonUp += MainWindow_MouseLeftButtonUp;
                lbnote1.PreviewMouseRightButtonUp += DrawingAppMainWindow_MouseRightButtonUp;
                lbnote2.PreviewMouseLeftButtonUp += MainWindow_MouseLeftButtonUp;
                lbnote2.PreviewMouseRightButtonUp += DrawingAppMainWindow_MouseRightButtonUp;
                lbnote3.PreviewMouseLeftButtonUp += MainWindow_MouseLeftButtonUp;
                lbnote3.PreviewMouseRightButtonUp += DrawingAppMainWindow_MouseRightButtonUp;
                lbnote4.PreviewMouseLeftButtonUp += MainWindow_MouseLeftButtonUp;
                lbnote4.PreviewMouseRightButtonUp += DrawingAppMainWindow_MouseRightButtonUp;
                lbnote5.PreviewMouseLeftButtonUp += MainWindow_MouseLeftButtonUp;
                lbnote5.PreviewMouseRightButtonUp += DrawingAppMainWindow_MouseRightButtonUp;
                lbnote6.PreviewMouseLeftButtonUp += MainWindow_MouseLeftButtonUp;
                lbnote6.PreviewMouseRightButtonUp += DrawingAppMainWindow_MouseRightButtonUp;
            }
        }
    }
}
