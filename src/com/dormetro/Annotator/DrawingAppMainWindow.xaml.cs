/*
 * Lets the user edit a shape on the overlay canvas, commit it, then bake the overlay into the
 * displayed bitmap; it also handles whiteboard panning and stamp preview on mouse move. The handle
 * drag handlers resize or reshape the shape held by the thumb at drawingLayerCanvas.Children[0].
 * MainWindow_ConfirmShape turns that shape into System.Drawing points shifted by the scroll
 * offsets and passes them to whiteBoardForm.WhiteBoard_ShapeConfirm. combineDrawingLayer then
 * renders finalImageLayer and the overlay into a RenderTargetBitmap, shows it, and copies its
 * pixels into a GDI bitmap for whiteBoardForm. Mouse moves are captured into mouseEventQueue, and
 * handle_MainWindow_MouseMove pans and grows the whiteboard, places the stamp preview or forwards
 * strokes. The code relies on a fixed child order in drawingLayerCanvas: index 0 is the thumb
 * holding the shape, index 1 is a drag element, and indexes 2 to 9 are the eight handles.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using System.Collections.Generic;
using System.Windows.Shapes;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Drawing;
using com.dormetro.iw_driver.IPC;
using System.Net.NetworkInformation;
using System.Windows.Interop;
using System.Management;
using System.Linq;
using com.dormetro.windows;

using Microsoft.Win32;



using Application = System.Windows.Application;
using Brush = System.Windows.Media.Brush;
using System.Windows.Input.Manipulations;
using Microsoft.VisualBasic.Devices;
using com.dormetro.wpf_lib;
using System.Windows.Threading;

namespace com.dormetro.annotator
{
    /// <summary>
    /// DrawingAppMainWindow.xaml 的互動邏輯
    /// </summary>
    /// 
    public partial class DrawingAppMainWindow : CustomWindow
    {
        /// <summary>
        /// Resizes the shape being edited when one of its handle thumbs is dragged. In line mode
        /// only the dragged endpoint thumb moves, and the method returns before the try block, so
        /// the finally block's handle layout is skipped. In other modes the letters W, E, N and S
        /// in the thumb's name pick which edges move. The finally block then places all eight
        /// handles again from the shape's position and size. It does this whether or not the resize
        /// was allowed or threw.
        /// </summary>
        void ControlPt_DragDelta(object sender, DragDeltaEventArgs e)
        {

            Thumb t = sender as Thumb;

            if (whiteBoardForm.curDrawMode == iwb.DRAWING_MODE.LINE)
            {

                t.SetValue(Canvas.LeftProperty, (double)t.GetValue(Canvas.LeftProperty) + e.HorizontalChange);
                t.SetValue(Canvas.TopProperty, (double)t.GetValue(Canvas.TopProperty) + e.VerticalChange);

                show_shape_unit();
                return;
            }
            try
            {
                // The thumb at index 0 carries the shape as its first visual child, so the shape's
                // Width and Height are the values being resized.
                Thumb dragAndDropThumb = drawingLayerCanvas.Children[0] as Thumb;
                DependencyObject shape = VisualTreeHelper.GetChild(drawingLayerCanvas.Children[0] as Thumb, 0);
                var canResize = true;
                // The whole drag step is rejected if any edge it touches would leave that
                // dimension below 1. Example: width 10, W handle dragged by +12 gives 10 - 12 =
                // -2, so canResize is false and nothing moves. A name that contains both a
                // horizontal and a vertical letter is checked on both axes.
                if ((t.Name.Contains("W") && (double)shape.GetValue(WidthProperty) - e.HorizontalChange < 1) || 
                    (t.Name.Contains("E") && (double)shape.GetValue(WidthProperty) + e.HorizontalChange < 1))
                {
                    canResize = false;
                }
                if ((t.Name.Contains("N") && (double)shape.GetValue(HeightProperty) - e.VerticalChange < 1) || 
                    (t.Name.Contains("S") && (double)shape.GetValue(HeightProperty) + e.VerticalChange < 1))
                {
                    canResize = false;
                }
                if(canResize == true)
                { 
                    // For the west and north edges, the owning thumb moves by the drag and the
                    // size shrinks by the same amount, so the opposite edge stays fixed. Example:
                    // left 100, width 50, drag -10 gives left 90 and width 60, and the right edge
                    // stays at 150.
                    if (t.Name.Contains("W"))
                    {
                        t.SetValue(Canvas.LeftProperty, (double)t.GetValue(Canvas.LeftProperty) + e.HorizontalChange);
                        shape.SetValue(WidthProperty, (double)shape.GetValue(WidthProperty) - e.HorizontalChange);
                        dragAndDropThumb.SetValue(LeftProperty, (double)dragAndDropThumb.GetValue(LeftProperty) + e.HorizontalChange);
                    }
                    // For the east and south edges only the size changes. The owning thumb keeps
                    // its position, because its left or top is the fixed edge.
                    if (t.Name.Contains("E"))
                    {
                        t.SetValue(Canvas.LeftProperty, (double)t.GetValue(Canvas.LeftProperty) + e.HorizontalChange);
                        shape.SetValue(WidthProperty, (double)shape.GetValue(WidthProperty) + e.HorizontalChange);
                    }

                    if (t.Name.Contains("N"))
                    {
                        t.SetValue(Canvas.TopProperty, (double)t.GetValue(Canvas.TopProperty) + e.VerticalChange);
                        shape.SetValue(HeightProperty, (double)shape.GetValue(HeightProperty) - e.VerticalChange);
                        dragAndDropThumb.SetValue(TopProperty, (double)dragAndDropThumb.GetValue(TopProperty) + e.VerticalChange);
                    }
                    if (t.Name.Contains("S"))
                    {
                        t.SetValue(Canvas.TopProperty, (double)t.GetValue(Canvas.TopProperty) + e.VerticalChange);
                        shape.SetValue(HeightProperty, (double)shape.GetValue(HeightProperty) + e.VerticalChange);
                    }
                }
                
            }
            catch (Exception)
            {
            }
            finally
            {
                // Handles are rebuilt from the drag thumb's left and top plus the shape's size.
                // Corners sit at offset 0 or the full size, and middle handles sit at half the
                // size. Example: left 100, top 50, width 80, height 40 puts TM at (140,50), RM at
                // (180,70) and BR at (180,90). Children 2 to 9 are taken in the order TL, TM, TR,
                // LM, RM, BL, BM, BR.
                UIElement dragAndDropCanvas = drawingLayerCanvas.Children[0] as UIElement;
                DependencyObject shape = VisualTreeHelper.GetChild(drawingLayerCanvas.Children[0] as Thumb, 0);

                UIElement dragAndDropRect = drawingLayerCanvas.Children[1] as UIElement;

                Thumb TL = drawingLayerCanvas.Children[2] as Thumb;
                Thumb TM = drawingLayerCanvas.Children[3] as Thumb;
                Thumb TR = drawingLayerCanvas.Children[4] as Thumb;
                Thumb LM = drawingLayerCanvas.Children[5] as Thumb;
                Thumb RM = drawingLayerCanvas.Children[6] as Thumb;
                Thumb BL = drawingLayerCanvas.Children[7] as Thumb;
                Thumb BM = drawingLayerCanvas.Children[8] as Thumb;
                Thumb BR = drawingLayerCanvas.Children[9] as Thumb;

                TL.SetValue(LeftProperty, dragAndDropCanvas.GetValue(LeftProperty));
                TL.SetValue(TopProperty, dragAndDropCanvas.GetValue(TopProperty));

                TM.SetValue(LeftProperty, (double)dragAndDropCanvas.GetValue(LeftProperty) + (double)shape.GetValue(WidthProperty) / 2);
                TM.SetValue(TopProperty, dragAndDropCanvas.GetValue(TopProperty));

                TR.SetValue(LeftProperty, (double)dragAndDropCanvas.GetValue(LeftProperty) + (double)shape.GetValue(WidthProperty));
                TR.SetValue(TopProperty, dragAndDropCanvas.GetValue(TopProperty));

                LM.SetValue(LeftProperty, dragAndDropCanvas.GetValue(LeftProperty));
                LM.SetValue(TopProperty, (double)dragAndDropCanvas.GetValue(TopProperty) + (double)shape.GetValue(HeightProperty) / 2);

                RM.SetValue(LeftProperty, (double)dragAndDropCanvas.GetValue(LeftProperty) + (double)shape.GetValue(WidthProperty));
                RM.SetValue(TopProperty, (double)dragAndDropCanvas.GetValue(TopProperty) + (double)shape.GetValue(HeightProperty) / 2);

                BL.SetValue(LeftProperty, dragAndDropCanvas.GetValue(LeftProperty));
                BL.SetValue(TopProperty, (double)dragAndDropCanvas.GetValue(TopProperty) + (double)shape.GetValue(HeightProperty));

                BM.SetValue(LeftProperty, (double)dragAndDropCanvas.GetValue(LeftProperty) + (double)shape.GetValue(WidthProperty) / 2);
                BM.SetValue(TopProperty, (double)dragAndDropCanvas.GetValue(TopProperty) + (double)shape.GetValue(HeightProperty));

                BR.SetValue(LeftProperty, (double)dragAndDropCanvas.GetValue(LeftProperty) + (double)shape.GetValue(WidthProperty));
                BR.SetValue(TopProperty, (double)dragAndDropCanvas.GetValue(TopProperty) + (double)shape.GetValue(HeightProperty));
                
                show_shape_unit();
            }
        }

        /// <summary>
        /// Moves one triangle vertex. The dragged thumb is moved first, and its new position then
        /// replaces the matching vertex of the polygon inside the index 0 thumb. The other two
        /// vertices are copied unchanged, and a new PointCollection is assigned so the polygon
        /// picks up the change. Vertex coordinates are truncated to whole numbers.
        /// </summary>
        void ControlPt_triangle_DragDelta(object sender, DragDeltaEventArgs e)
        {
            Thumb t = sender as Thumb;

            try
            {
                t.SetValue(Canvas.LeftProperty, (double)t.GetValue(Canvas.LeftProperty) + e.HorizontalChange);
                t.SetValue(Canvas.TopProperty, (double)t.GetValue(Canvas.TopProperty) + e.VerticalChange);

                Thumb dragAndDropThumb = drawingLayerCanvas.Children[0] as Thumb;
                DependencyObject triangle = VisualTreeHelper.GetChild(drawingLayerCanvas.Children[0] as Thumb, 0);

                PointCollection p = new PointCollection();

                if (t.Name.Contains("tri_ctrl_pt1"))
                {
                    // Window.LeftProperty and Window.TopProperty are registered in WPF as added
                    // owners of Canvas.LeftProperty and Canvas.TopProperty, so these reads return
                    // the thumb position that was just set.
                    p.Add(new System.Windows.Point((int)(double)t.GetValue(Window.LeftProperty), (int)(double)t.GetValue(Window.TopProperty)));
                    p.Add((triangle as Polygon).Points[1]);
                    p.Add((triangle as Polygon).Points[2]);
                }
                else if (t.Name.Contains("tri_ctrl_pt2"))
                {
                    p.Add((triangle as Polygon).Points[0]);
                    p.Add(new System.Windows.Point((int)(double)t.GetValue(Window.LeftProperty), (int)(double)t.GetValue(Window.TopProperty)));
                    p.Add((triangle as Polygon).Points[2]);
                }
                else if (t.Name.Contains("tri_ctrl_pt3"))
                {
                    p.Add((triangle as Polygon).Points[0]);
                    p.Add((triangle as Polygon).Points[1]);
                    p.Add(new System.Windows.Point((int)(double)t.GetValue(Window.LeftProperty), (int)(double)t.GetValue(Window.TopProperty)));
                }
                
                (triangle as Polygon).Points = p;
                
                show_shape_unit();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Commits the shape being edited to whiteBoardForm. If the stamp preview is on the
        /// overlay, the overlay is only cleared and nothing is committed; an empty overlay returns
        /// at once. Otherwise the type of the shape picks the drawing mode passed to
        /// WhiteBoard_ShapeConfirm. Every boundary point adds finalImageLayerContainer's scroll
        /// offsets, which moves it from viewport coordinates into whiteboard bitmap coordinates.
        /// </summary>
        void MainWindow_ConfirmShape()
        {
            if (drawingLayerCanvas.Children.Contains(stampPreview))
            {
                drawingLayerCanvas.Children.Clear();
                return;
            }
            if (drawingLayerCanvas.Children.Count == 0)
            {
                return;
            }
            try
            {
                DependencyObject shape = VisualTreeHelper.GetChild(drawingLayerCanvas.Children[0] as Thumb, 0);
                if (shape is System.Windows.Shapes.Line)
                {
                    System.Windows.Shapes.Line line = shape as System.Windows.Shapes.Line;
                    // Line endpoints are sent as they are plus the scroll offset, truncated to
                    // int. Example: X1 = 20.7 with HorizontalOffset 300 gives 320.
                    System.Drawing.Point[] boundary = new System.Drawing.Point[]
                                            {
                                                new System.Drawing.Point(
                                                    (int)(line.X1 + finalImageLayerContainer.HorizontalOffset),
                                                    (int)(line.Y1 + finalImageLayerContainer.VerticalOffset)),
                                                new System.Drawing.Point(
                                                    (int)(line.X2 + finalImageLayerContainer.HorizontalOffset),
                                                    (int)(line.Y2 + finalImageLayerContainer.VerticalOffset)),
                                            };
                    whiteBoardForm.WhiteBoard_ShapeConfirm(iwb.DRAWING_MODE.LINE, boundary);

                    // The handles are removed first and then the overlay is fully cleared.
                    // combineDrawingLayer then refreshes the shown bitmap and copies it to
                    // whiteBoardForm.
                    drawingLayerCanvas.Children.RemoveRange(1, drawingLayerCanvas.Children.Count - 1);
                    drawingLayerCanvas.Children.Clear();
                    combineDrawingLayer(drawingLayerCanvas);
                }
                else if (shape is System.Windows.Shapes.Ellipse || shape is System.Windows.Shapes.Rectangle)
                {
                    System.Windows.Shapes.Shape ellipseOrRect = shape as System.Windows.Shapes.Shape;

                    if (shape is System.Windows.Shapes.Ellipse)
                    {
                        System.Windows.Shapes.Ellipse tmp_ellipse = shape as System.Windows.Shapes.Ellipse;
                        double strokeWidth = tmp_ellipse.StrokeThickness;
                        // For a shape tagged "fillcircle", the stroke width is taken as 0, so the
                        // boundary is the full box. For an outlined shape, the box is inset by
                        // half the stroke on every side. Example: left 100, width 60, stroke 4, no
                        // scroll gives x from 102 to 158. Width and height are truncated to int
                        // before they are added.
                        if (tmp_ellipse.Tag != null && tmp_ellipse.Tag.ToString() == "fillcircle")
                        {
                            strokeWidth = 0;
                        }
                        System.Drawing.Point[] boundary = new System.Drawing.Point[]
                                                {
                                                new System.Drawing.Point(
                                                    (int)((double)drawingLayerCanvas.Children[0].GetValue(Window.LeftProperty) + strokeWidth / 2 + finalImageLayerContainer.HorizontalOffset),
                                                    (int)((double)drawingLayerCanvas.Children[0].GetValue(Window.TopProperty) + strokeWidth / 2 + finalImageLayerContainer.VerticalOffset)),
                                                new System.Drawing.Point(
                                                    (int)((double)drawingLayerCanvas.Children[0].GetValue(Window.LeftProperty) + (int)(double)ellipseOrRect.GetValue(Window.WidthProperty) - strokeWidth / 2 + finalImageLayerContainer.HorizontalOffset),
                                                    (int)((double)drawingLayerCanvas.Children[0].GetValue(Window.TopProperty) + (int)(double)ellipseOrRect.GetValue(Window.HeightProperty) - strokeWidth / 2 + finalImageLayerContainer.VerticalOffset))
                                                };
                        whiteBoardForm.WhiteBoard_ShapeConfirm(iwb.DRAWING_MODE.CIRCLE, boundary);
                    }
                    else if (shape is System.Windows.Shapes.Rectangle)
                    {
                        System.Windows.Shapes.Rectangle tmp_rect = shape as System.Windows.Shapes.Rectangle;
                        double strokeWidth = tmp_rect.StrokeThickness;
                        // Filled rectangles, tagged "fillrect", get the same zero-stroke treatment
                        // as filled circles; outlined ones are inset by half the stroke width.
                        if (tmp_rect.Tag != null && tmp_rect.Tag.ToString() == "fillrect")
                        {
                            strokeWidth = 0;
                        }
                        System.Drawing.Point[] boundary = new System.Drawing.Point[]
                                                {
                                                new System.Drawing.Point(
                                                    (int)((double)drawingLayerCanvas.Children[0].GetValue(Window.LeftProperty) + strokeWidth / 2 + finalImageLayerContainer.HorizontalOffset),
                                                    (int)((double)drawingLayerCanvas.Children[0].GetValue(Window.TopProperty) + strokeWidth / 2 + finalImageLayerContainer.VerticalOffset)),
                                                new System.Drawing.Point(
                                                    (int)((double)drawingLayerCanvas.Children[0].GetValue(Window.LeftProperty) + (int)(double)ellipseOrRect.GetValue(Window.WidthProperty) - strokeWidth / 2 + finalImageLayerContainer.HorizontalOffset),
                                                    (int)((double)drawingLayerCanvas.Children[0].GetValue(Window.TopProperty) + (int)(double)ellipseOrRect.GetValue(Window.HeightProperty) - strokeWidth / 2 + finalImageLayerContainer.VerticalOffset))
                                                };
                        whiteBoardForm.WhiteBoard_ShapeConfirm(iwb.DRAWING_MODE.RECTANGLE, boundary);
                    }

                    drawingLayerCanvas.Children.RemoveRange(1, drawingLayerCanvas.Children.Count - 1);
                    drawingLayerCanvas.Children.Clear();
                    combineDrawingLayer(drawingLayerCanvas);
                }
                else if (shape is System.Windows.Shapes.Polygon)
                {
                    System.Windows.Shapes.Polygon triangle = shape as System.Windows.Shapes.Polygon;
                    System.Drawing.Point[] boundary = new System.Drawing.Point[]
                                            {
                                                new System.Drawing.Point(
                                                    (int)(triangle.Points[0].X + finalImageLayerContainer.HorizontalOffset),
                                                    (int)(triangle.Points[0].Y + finalImageLayerContainer.VerticalOffset)),
                                                new System.Drawing.Point(
                                                    (int)(triangle.Points[1].X + finalImageLayerContainer.HorizontalOffset),
                                                    (int)(triangle.Points[1].Y + finalImageLayerContainer.VerticalOffset)),
                                                new System.Drawing.Point(
                                                    (int)(triangle.Points[2].X + finalImageLayerContainer.HorizontalOffset),
                                                    (int)(triangle.Points[2].Y + finalImageLayerContainer.VerticalOffset))
                                            };

                    whiteBoardForm.WhiteBoard_ShapeConfirm(iwb.DRAWING_MODE.TRIANGLE, boundary);
                    // Only the handles are removed here, so the polygon's thumb is still on the
                    // overlay when combineDrawingLayer renders it into the bitmap.
                    // combineDrawingLayer then clears the overlay's children itself.
                    drawingLayerCanvas.Children.RemoveRange(1, drawingLayerCanvas.Children.Count - 1);
                    combineDrawingLayer(drawingLayerCanvas);
                }
                // Runs after every branch, including a shape of a type no branch matched. It
                // leaves the overlay empty and fully opaque.
                drawingLayerCanvas.Children.Clear();
                drawingLayerCanvas.Opacity = 1.0;
            }
            catch (Exception)
            {
            }
        }


        //合併 finalImageLayer 及 combineSrc 並存為 targetBmp
        void combineDrawingLayer(System.Windows.Controls.Canvas combineSrc = null, bool calculateCanvasOffset = true)
        {
            // Draws the overlay canvas, drawingLayerCanvas by default, on top of finalImageLayer's
            // image and makes the result the new image. The output size in pixels is the window's
            // actual size times scaleFactor. In whiteboard mode it is also multiplied by
            // screen_canvas_factor, and the source canvas is arranged at the current scroll
            // offset. With calculateCanvasOffset false it is arranged at 0,0 instead. Example:
            // ActualWidth 1280, scaleFactor 1.5 and factor 2 give 3840 pixels.
            if (combineSrc == null)
                combineSrc = drawingLayerCanvas;
            int output_width = (int)(ActualWidth * 1 * scaleFactor);
            int output_height = (int)(ActualHeight * 1 * scaleFactor);
            if (mainMenu.mode == AnnotatorMode.WhiteBoardMode)
            {
                // The current canvas factor is passed to whiteBoardForm and the zoom mover before
                // the bitmap is sized with it, so all three use the same scale.
                whiteBoardForm.whiteboard_bmp_factor = screen_canvas_factor;
                whiteboardMenu.uc_zoommover.Scaler = screen_canvas_factor;
                int canvas_offset_left = 0;
                int canvas_offset_top = 0;
                if (calculateCanvasOffset)
                {
                    canvas_offset_left = (int)finalImageLayerContainer.HorizontalOffset;
                    canvas_offset_top = (int)finalImageLayerContainer.VerticalOffset;
                }
                else
                {
                    canvas_offset_left = 0;
                    canvas_offset_top = 0;
                }
                combineSrc.Measure(combineSrc.RenderSize);
                combineSrc.Arrange(new Rect(canvas_offset_left, canvas_offset_top, combineSrc.Width, combineSrc.Height));

                //whiteboard的寬度要移到視窗出需在裁切區塊
                output_width = (int)(ActualWidth * screen_canvas_factor * scaleFactor);
                output_height = (int)(ActualHeight * screen_canvas_factor * scaleFactor);
            }

            // When either dimension truncates to 0, nothing is rendered, shown or copied.
            if (output_width == 0 || output_height == 0)
            {
                return;
            }

            // The bitmap is rebuilt only when it is missing or the output size changed. The old
            // one is frozen and released, and collection is forced to return its memory. The new
            // DPI is 96 times scaleFactor, so the size in device-independent units equals the
            // window size times screen_canvas_factor. Example: 3840 px at 144 DPI is 2560 units.
            if (targetBmp == null || combine_drawing_width != output_width || combine_drawing_height != output_height)
            {
                //destory targetBmp
                if (targetBmp != null)
                {
                    targetBmp.Freeze();
                    targetBmp = null;
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    GC.Collect();
                }
                double dpi = 96 * scaleFactor;
                targetBmp = new RenderTargetBitmap(output_width, output_height, dpi, dpi, System.Windows.Media.PixelFormats.Pbgra32);
                combine_drawing_width = output_width;
                combine_drawing_height = output_height;
                RenderOptions.SetBitmapScalingMode(targetBmp, BitmapScalingMode.HighQuality);
                finalImageLayer.Measure(finalImageLayer.RenderSize);
                finalImageLayer.Arrange(new Rect(finalImageLayer.RenderSize));
                // A new bitmap starts empty, so the previous finalImageLayer content is rendered
                // first and the overlay second. RenderTargetBitmap.Render draws on top of existing
                // pixels, which is why the reuse branch renders only the overlay.
                targetBmp.Render(finalImageLayer);
                targetBmp.Render(combineSrc);

            }
            else
            {
                RenderOptions.SetBitmapScalingMode(targetBmp, BitmapScalingMode.HighQuality);
                targetBmp.Render(combineSrc);
            }

            drawingLayerCanvas.Measure(combineSrc.RenderSize);
            drawingLayerCanvas.Arrange(new Rect(combineSrc.RenderSize));

            // targetBmp.Width and Height are in device-independent units, so the image is not
            // scaled again by the layout.
            finalImageLayer.Source = targetBmp;
            finalImageLayer.Width = targetBmp.Width;
            finalImageLayer.Height = targetBmp.Height;

            // The horizontal offset is nudged by +1 and -1, with UpdateLayout before it is set
            // back. This makes each scroll viewer run a layout pass against the new content and
            // end at the original offset. The grid viewer gets the same sequence so it stays
            // aligned with the image.
            double hOffset = finalImageLayerContainer.HorizontalOffset;
            finalImageLayerContainer.ScrollToHorizontalOffset(hOffset + 1);
            finalImageLayerContainer.ScrollToHorizontalOffset(hOffset - 1);
            finalImageLayerContainer.UpdateLayout();
            finalImageLayerContainer.ScrollToHorizontalOffset(hOffset);

            wb_grid_layerContainer.ScrollToHorizontalOffset(hOffset + 1);
            wb_grid_layerContainer.ScrollToHorizontalOffset(hOffset - 1);
            wb_grid_layerContainer.UpdateLayout();
            wb_grid_layerContainer.ScrollToHorizontalOffset(hOffset);

            // The text tool container is shifted by the negative scroll offsets, so its content
            // moves with the scrolled image.
            Canvas.SetLeft(textToolContentContainerCanvas, -finalImageLayerContainer.HorizontalOffset);
            Canvas.SetTop(textToolContentContainerCanvas, -finalImageLayerContainer.VerticalOffset);

            // After rendering, the source canvas is emptied, so the overlay only ever holds
            // content that has not yet been committed.
            combineSrc.Children.Clear();

            try
            {
                // The GDI bitmap is kept while its pixel size matches. Format32bppPArgb has the
                // same premultiplied BGRA layout as Pbgra32, so CopyPixels can write rows straight
                // into the locked buffer. An all-zero Int32Rect equals Int32Rect.Empty, which
                // CopyPixels treats as the whole bitmap. The buffer size is Height × Stride.
                if (myImageBmp == null || myImageBmp.Width != targetBmp.PixelWidth || myImageBmp.Height != targetBmp.PixelHeight)
                {
                    myImageBmp = new System.Drawing.Bitmap(targetBmp.PixelWidth, targetBmp.PixelHeight, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
                }

                System.Drawing.Imaging.BitmapData data = myImageBmp.LockBits(new System.Drawing.Rectangle(System.Drawing.Point.Empty, myImageBmp.Size), System.Drawing.Imaging.ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
                targetBmp.CopyPixels(new Int32Rect(0, 0, 0, 0), data.Scan0, data.Height * data.Stride, data.Stride);
                myImageBmp.UnlockBits(data);

                whiteBoardForm.copyToMyImage(myImageBmp);
            }
            catch (Exception e)
            {
            }

            GC.Collect();
        }

        /// <summary>
        /// Sends the image currently shown to whiteBoardForm, after converting it with
        /// ImageAPI.BitmapSourceToBmp. Nothing is rendered again.
        /// </summary>
        void setFormMyImage()
        {
            whiteBoardForm.copyToMyImage(ImageAPI.BitmapSourceToBmp(finalImageLayer.Source as BitmapSource));

        }
        /// <summary>
        /// Ignored while isStylusDown is set. Otherwise the position relative to the window,
        /// truncated to int, and the left button state are copied into a MousePosition. That is
        /// queued on mouseEventQueue as a mouseMove entry, so later processing reads these copied
        /// values and not the live event.
        /// </summary>
        void MainWindow_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (isStylusDown)
            {
                return;
            }

            // process mouseMove without task
            MousePosition mouseP = new MousePosition();
            mouseP.x = (int)e.GetPosition(this).X;
            mouseP.y = (int)e.GetPosition(this).Y;

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                mouseP.leftButtonPressed = true;
            }

            MouseEventAndPoint ep = new MouseEventAndPoint(MouseEvent.mouseMove, e, null, sender, mouseP);
            mouseEventQueue.Enqueue(ep);
        }

        /// <summary>
        /// Handles one queued mouse move. The early exits come first: tool closing, mainMenu in
        /// scroll mode, the stamp preview being removed when over mainMenu, and
        /// tmp_stop_mouse_move. After them, at most one of three paths runs: panning the
        /// whiteboard, placing the stamp preview, or extending a stroke. Any exception is
        /// swallowed, so a failed move has no visible effect.
        /// </summary>
        private void handle_MainWindow_MouseMove(object sender, MousePosition e)
        {
            try
            {
                if (isClosingToolMouseUp)
                {
                    return;
                }

                if (sender == mainMenu && mainMenu.currentBrush == iwb.BRUSH_MODE.MOVESCROLL)
                {
                    return;
                }

                if (sender == mainMenu && drawingLayerCanvas.Children.Contains(stampPreview))
                {
                    drawingLayerCanvas.Children.Remove(stampPreview);
                    return;
                }
                if (tmp_stop_mouse_move)
                {
                    return;
                }

                // Panning needs scroll-brush mode, the left button down, no region selection, and
                // neither the spotlight nor the magnifier on wpfCanvas. A ruler or protractor
                // under the mouse blocks the pan, so dragging those tools does not scroll the
                // board.
                if (whiteBoardForm != null && !isSelectingRegion && mainMenu.currentBrush == iwb.BRUSH_MODE.MOVESCROLL && e.leftButtonPressed
                    && !wpfCanvas.Children.Contains(spotlightTool) && !wpfCanvas.Children.Contains(magnifierTool))
                {
                    whiteboardMenu.uc_zoommover.Visibility = Visibility.Visible;
                    if (ruler != null && ruler.Visibility == Visibility.Visible && ruler.IsMouseOver == true)
                    {
                        return;
                    }
                    if (protractor != null && protractor.Visibility == Visibility.Visible && protractor.IsMouseOver == true)
                    {
                        return;
                    }
                    // move the whiteboard vision !
                    System.Windows.Point cur = new System.Windows.Point(e.x, e.y);
                    // The delta is the previous point minus the current one, so the content
                    // follows the cursor. Example: previous (500,300) and now (480,310) give dx =
                    // 20 and dy = -10, so the view scrolls 20 right and 10 up.
                    double dx = curPoint[0].X - cur.X;
                    double dy = curPoint[0].Y - cur.Y;

                    // The first pan to the right or down at factor 1, with a bitmap at most 2560
                    // pixels wide, sets the factor to 2. The bitmap is then rebuilt at the larger
                    // size and the grid is redrawn. The zoom mover becomes 160 wide, with a height
                    // that keeps the window's aspect ratio. Example: a 1280×720 window gives a
                    // 160×90 mover. The content is detached and reattached after the rebuild.
                    if ((dx > 0 || dy > 0) && screen_canvas_factor == 1 && ((finalImageLayer.Source as BitmapSource).PixelWidth) <= 2560)//當finalImageLayerContainer的WH，比顯示(固定)的WH大時，進入這個判斷
                    {
                        //move to bottom right portion of whiteboard !
                        screen_canvas_factor = whiteBoardForm.whiteboard_bmp_factor = 2;

                        combineDrawingLayer(null, true);
                        reDrawGrid();
                        
                        whiteboardMenu.uc_zoommover.Width = 160;
                        whiteboardMenu.uc_zoommover.Height = whiteboardMenu.uc_zoommover.Width * Height / Width;
                        whiteboardMenu.uc_zoommover.Scaler = screen_canvas_factor;
                        whiteboardMenu.uc_zoommover.delegateZoomMover_see_lefttop = new UC_ZoomMover.zoomMover_see_lefttop(scroll_to_left_top);
                        finalImageLayerContainer.Content = null;
                        finalImageLayerContainer.Content = finalImageLayer;
                    }
                    else if (finalImageLayerContainer.HorizontalOffset >= ((screen_canvas_factor - 1) * finalImageLayerContainer.Width) ||
                        finalImageLayerContainer.VerticalOffset >= ((screen_canvas_factor - 1) * finalImageLayerContainer.Height))//當finalImageLayerContainer拖曳到邊界，且循環到開始處時，進入這個判斷
                    {

                        //move to bottom right portion of whiteboard !
                        if (screen_canvas_factor == 2)
                        {

                            if (((finalImageLayer.Source as BitmapSource).PixelWidth) <= 5120)
                            {
                                myNLog.Debug("WhiteBoard bigger next level, now  " + screen_canvas_factor.ToString() + " " + ((finalImageLayer.Source as BitmapSource).PixelWidth).ToString());
                                screen_canvas_factor++;
                                whiteBoardForm.whiteboard_bmp_factor = screen_canvas_factor;
              
                                combineDrawingLayer(null, true);
                                reDrawGrid();
                                whiteboardMenu.uc_zoommover.Width = 160;
                                whiteboardMenu.uc_zoommover.Height = whiteboardMenu.uc_zoommover.Width * Height / Width;
                                whiteboardMenu.uc_zoommover.Scaler = screen_canvas_factor;
                                whiteboardMenu.uc_zoommover.delegateZoomMover_see_lefttop = new UC_ZoomMover.zoomMover_see_lefttop(scroll_to_left_top);
                                finalImageLayerContainer.Content = null;
                                finalImageLayerContainer.Content = finalImageLayer;
                            }
                        }
                    }
                    
                    // The image and grid viewers get the same new offsets, and ScrollViewer limits
                    // them to its scroll range. The text container is shifted by the requested
                    // offsets, which are not limited.
                    double hOffset = finalImageLayerContainer.HorizontalOffset;
                    double vOffset = finalImageLayerContainer.VerticalOffset;

                    finalImageLayerContainer.ScrollToHorizontalOffset(hOffset + dx);
                    finalImageLayerContainer.ScrollToVerticalOffset(vOffset + dy);
                    //render the grid
                    wb_grid_layerContainer.ScrollToHorizontalOffset(hOffset + dx);
                    wb_grid_layerContainer.ScrollToVerticalOffset(vOffset + dy);

                    //移動textTool的容器，讓textTool的內容跟著移動
                    Canvas.SetLeft(textToolContentContainerCanvas, -(hOffset + dx));
                    Canvas.SetTop(textToolContentContainerCanvas, -(vOffset + dy));

                    // The point is stored in window units, without scaleFactor, for the next pan
                    // delta.
                    curPoint[0] = cur;
                    return;
                }

                if (whiteBoardForm != null && !isSelectingRegion)
                {
                    if (CurrentAnnotatorMode == AnnotatorMode.DrawingMode || CurrentAnnotatorMode == AnnotatorMode.WhiteBoardMode)
                    {
                        // In stamp mode the preview follows the cursor whenever a stamp is
                        // selected and neither spotlight nor magnifier is open. The preview is
                        // added once, at 30% opacity. The right-click handler is removed before it
                        // is added, so it is never attached twice.
                        if (mainMenu.currentBrush == iwb.BRUSH_MODE.STAMP && !wpfCanvas.Children.Contains(spotlightTool) && !wpfCanvas.Children.Contains(magnifierTool) && !tmp_disable_stamp)
                        {
                            curPoint[0] = new System.Windows.Point(e.x, e.y);

                            curPoint[0].X *= scaleFactor;
                            curPoint[0].Y *= scaleFactor;


                            if (!drawingLayerCanvas.Children.Contains(stampPreview) && curr_stamp != null)
                            {
                                stampPreview.Source = curr_stamp;
                                stampPreview.Width = curr_stamp.Width;
                                stampPreview.Height = curr_stamp.Height;

                                drawingLayerCanvas.Children.Add(stampPreview);
                                stampPreview.Opacity = 0.3;
                                //add right click function: cancel the draw stamp
                                stampPreview.PreviewMouseRightButtonUp -= DrawingAppMainWindow_MouseRightButtonUp;
                                stampPreview.PreviewMouseRightButtonUp += DrawingAppMainWindow_MouseRightButtonUp;
                            }

                            // The scaled point is divided back by scaleFactor and the preview is
                            // centered on it. Example: cursor (400,300) with a 64×48 preview gives
                            // left 368 and top 276.
                            Canvas.SetLeft(stampPreview, curPoint[0].X / scaleFactor - stampPreview.ActualWidth / 2 );
                            Canvas.SetTop(stampPreview, curPoint[0].Y /scaleFactor - stampPreview.ActualHeight / 2 );

                            try
                            {
                                // A layout invalidation and a repaint are requested through the
                                // dispatcher at Render priority, so the moved preview is drawn.
                                Dispatcher.Invoke(DispatcherPriority.Render, (System.Windows.Forms.MethodInvoker)delegate ()
                                {
                                    ParentLayoutInvalidated(this);
                                    InvalidateVisual();
                                });
                            }
                            catch (Exception)
                            {
                            }
                            return;
                        }
                    }
                }
                
                // When drawing with the left button down, the point is scaled by scaleFactor
                // before it is used by the multipen and drawing paths.
                if (whiteBoardForm != null && !isSelectingRegion && e.leftButtonPressed) //WhiteBoard mode : mouse move
                {
                    curPoint[0] = new System.Windows.Point(e.x, e.y);

                    curPoint[0].X *= scaleFactor;
                    curPoint[0].Y *= scaleFactor;


                    // In multipen mode, a move is sent only while the previous pen action was down
                    // or move and only a single pen is active. Every second move is dropped: the
                    // count goes 1 (sent), 2 (reset to 0 and skipped), 1 (sent). So moves 1 and 3
                    // of four are dispatched. Multipen mode always returns here and never reaches
                    // the drawing path below.
                    if (mainMenu.mode == AnnotatorMode.MultipenMode)
                    {
                        // pen mode!
                        if (previous_pen_data[0].pen_action == MultiPenData.Pen_Action.PEN_DOWN ||
                            previous_pen_data[0].pen_action == MultiPenData.Pen_Action.PEN_MOVE
                            )
                        {
                            if (!haveMoreThanOnePen)
                            {
                                MultiPenData pen_data = new MultiPenData();
                                pen_data.X = (int)curPoint[0].X;
                                pen_data.Y = (int)curPoint[0].Y;
                                pen_data.have_data = true;
                                pen_data.pen_action = MultiPenData.Pen_Action.PEN_MOVE;
                                pen_data.pen_id = 0;

                                try
                                {
                                    pen1_move_count++;

                                    if (pen1_move_count % 2 == 0)
                                    {
                                        pen1_move_count = 0;
                                        return;
                                    }
                                    Dispatcher.Invoke(new dele_multiFrame_penData_dispatcher(multiFrame_penData_dispatcher), DispatcherPriority.Normal, pen_data);
                                }
                                catch (Exception)
                                {
                                }
                            }

                        }
                        return;
                    }

                    // When pen 0 is actively drawing, the overlay is drawn first. whiteBoardForm
                    // then receives the point converted back to window units plus the scroll
                    // offset. Example: X 600 at scaleFactor 1.5 with offset 1280 gives 400 + 1280
                    // = 1680.
                    if (whiteBoardForm.activeDrawing[0])
                    {
                        //drawOn drawing layer
                        DrawOn_DrawingLayerCanvas(sender);

                        //whiteBoardForm should also draw
                        try
                        {
                            whiteBoardForm.WhiteBoard_MouseMove(sender, new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 0, (int)(curPoint[0].X / scaleFactor + finalImageLayerContainer.HorizontalOffset), (int)(curPoint[0].Y / scaleFactor + finalImageLayerContainer.VerticalOffset), 0));
                        }
                        catch (Exception)
                        {
                            System.Console.WriteLine(" whiteBoardForm.WhiteBoard_MouseMove Exception ");
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Confirms the text tool by calling the confirm handler of the first child with null
        /// arguments. It returns true only if a child existed and the call did not throw; children
        /// after the first are not touched here.
        /// </summary>
        bool finishAllTextTool()
        {
            bool isFinish = false;
            try
            {
                if (textToolContentContainerCanvas.Children.Count > 0)
                {
                    (textToolContentContainerCanvas.Children[0] as UC_TextTool).confirmClickBlock_PreviewMouseLeftButtonDown(null, null);
                    isFinish = true;
                }
            }
            catch (Exception)
            {

            }
            return isFinish;
        }
        /// <summary>
        /// Calls finishConfirm on the bounding-rectangle control when one exists, and does nothing
        /// otherwise.
        /// </summary>
        void finishAllRectBounding()
        {

            if (uc_RectBoundImage != null)
            {
                uc_RectBoundImage.finishConfirm();
            }
        }
    }
}
