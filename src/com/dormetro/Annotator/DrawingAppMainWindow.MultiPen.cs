/*
 * Routes events from several pens, each identified by its pen_id, into drawing.
 * multiFrame_penData_dispatcher takes each MultiPenData sample and keeps the last one per pen in
 * previous_pen_data. In multipen mode it turns down, move and up into synthetic WinForms mouse
 * events for the frame canvas under the pen. In drawing and whiteboard mode it feeds pens other
 * than 0 to whiteBoardForm and DrawOn_DrawingLayerCanvas. multiPen_DrawingLayerCanvas reads such
 * events by button: Left starts a stroke, None extends it, and any other button ends it by
 * flattening the ink canvas into finalImageLayer.
 */
namespace com.dormetro.annotator {
    using iwb;
    using System;
    using System.Collections.Generic;
    using System.Drawing.Drawing2D;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using windows;
    using System.Windows.Shapes;
    using System.Windows.Interop;
    using System.Windows.Threading;
    using System.Windows.Media.Imaging;
    using Drawing = System.Drawing;

    using com.dormetro.iw_driver;
    using com.dormetro.iw_driver.IPC;
    using System.Drawing.Imaging;
    using com.dormetro.wpf_lib;
    using System.Linq;

    /// <summary>
    ///     Interaction logic for DrawingAppMainWindow.xaml
    /// </summary>
    public partial class DrawingAppMainWindow : CustomWindow {

        #region multipen

        /// <summary>
        /// Inks one pen's strokes on that pen's drawing canvas, with device coordinates divided by
        /// scaleFactor. The brush width comes from the current brush of whiteBoardForm.listColor,
        /// not from penDraw.
        /// </summary>
        public void multiPen_DrawingLayerCanvas(int pen_id,System.Windows.Forms.MouseEventArgs mouseEvent) {
            int width = whiteBoardForm.listColor.CurrentBrush.BrushWidth;

            pen_curPoint[pen_id].X = mouseEvent.X;
            pen_curPoint[pen_id].Y = mouseEvent.Y;

            if (mouseEvent.Button == System.Windows.Forms.MouseButtons.Left) {
                // Left means pen down: the stroke starts at the current point, and a zero-length
                // round-capped line marks a dot of the brush width.
                pen_isDrawing[pen_id] = false;
                pen_pointPre[pen_id] = pen_curPoint[pen_id];
                pen_isDrawing[pen_id] = true;
                int brush_radius = width / 2;
                // The dot is also kept as a GraphicsPath circle. Width 10 gives radius 5 and a 10
                // by 10 box centred on the scaled point; odd widths round down, so 9 gives an 8 by
                // 8 box.
                Drawing.Rectangle rect = new Drawing.Rectangle((int)(pen_curPoint[pen_id].X / scaleFactor - brush_radius), (int)(pen_curPoint[pen_id].Y / scaleFactor - brush_radius), brush_radius * 2, brush_radius * 2);
                GraphicsPath gp_Point = new GraphicsPath();
                gp_Point.AddEllipse(rect);
                multiPenPath.Add(gp_Point);
                
                //draw point
                Line point_line = new Line {
                    StrokeStartLineCap = PenLineCap.Round,
                    StrokeEndLineCap = PenLineCap.Round,
                    X1 = pen_curPoint[pen_id].X / scaleFactor,
                    Y1 = pen_curPoint[pen_id].Y / scaleFactor,
                    X2 = pen_curPoint[pen_id].X / scaleFactor,
                    Y2 = pen_curPoint[pen_id].Y / scaleFactor,
                    StrokeLineJoin = PenLineJoin.Round,
                    Stroke = new SolidColorBrush(ImageAPI.winFromColor_to_wpfColor(whiteBoardForm.penDraw.Color)),
                    StrokeThickness = width / scaleFactor 
                };
                if (pen_id == 0) {
                    drawingLayerCanvas.Children.Add(point_line);
                } else if (pen_id == 1) {
                    drawingLayerCanvas2.Children.Add(point_line);
                } else if (pen_id == 2) {
                    drawingLayerCanvas3.Children.Add(point_line);

                } else if (pen_id == 3) {
                    drawingLayerCanvas4.Children.Add(point_line);
                }
            }
            else if (mouseEvent.Button == System.Windows.Forms.MouseButtons.None && pen_isDrawing[pen_id]) {
                // Button None with a stroke in progress is a move: a segment from the previous
                // point to the current one goes on the canvas, and its GraphicsPath goes into
                // multiPenPath.
                Line line = new Line {
                    StrokeStartLineCap = PenLineCap.Round,
                    StrokeEndLineCap = PenLineCap.Round,
                    X1 = pen_pointPre[pen_id].X / scaleFactor,
                    Y1 = pen_pointPre[pen_id].Y / scaleFactor,
                    X2 = pen_curPoint[pen_id].X / scaleFactor,
                    Y2 = pen_curPoint[pen_id].Y / scaleFactor,
                    StrokeLineJoin = PenLineJoin.Round,
                    Stroke = new SolidColorBrush(ImageAPI.winFromColor_to_wpfColor(whiteBoardForm.penDraw.Color)),
                    StrokeThickness = width / scaleFactor
                };
                System.Windows.Shapes.Path path = null;
                if (pen_id == 0) {
                    if (path != null) {
                        drawingLayerCanvas.Children.Add(path);
                    } else {
                        drawingLayerCanvas.Children.Add(line);
                    }
                } else if (pen_id == 1) {
                    if (path != null) {
                        drawingLayerCanvas2.Children.Add(path);
                    } else {
                        drawingLayerCanvas2.Children.Add(line);
                    }
                } else if (pen_id == 2) {
                    if (path != null) {
                        drawingLayerCanvas3.Children.Add(path);
                    } else {
                        drawingLayerCanvas3.Children.Add(line);
                    }
                } else if (pen_id == 3) {
                    if (path != null) {
                        drawingLayerCanvas4.Children.Add(path);
                    } else {
                        drawingLayerCanvas4.Children.Add(line);
                    }
                }
                GraphicsPath gp = new GraphicsPath();
                gp.AddLine((float)(pen_pointPre[pen_id].X / scaleFactor), (float)(pen_pointPre[pen_id].Y / scaleFactor), (float)(pen_curPoint[pen_id].X / scaleFactor), (float)(pen_curPoint[pen_id].Y / scaleFactor));
                multiPenPath.Add(gp);
            } else {
                // Any other button, such as the XButton1 the dispatcher sends, ends a stroke that
                // is in progress and turns the canvas ink into part of finalImageLayer.
                if (pen_isDrawing[pen_id]) {
                    bezierPoint[pen_id].Clear();
                    Color channelColor = ImageAPI.winFromColor_to_wpfColor(whiteBoardForm.penDraw.Color);
                    System.Windows.Media.Pen drawPen = new System.Windows.Media.Pen(new SolidColorBrush(channelColor), width / scaleFactor);
                    Drawing.SolidBrush winbrush = new Drawing.SolidBrush(ImageAPI.wpfColor_to_winFromColor(channelColor));
                    Drawing.Pen winpen = new Drawing.Pen(winbrush, (float)(width / scaleFactor));
                    // drawShape is built from a new list holding the multiPenPath entries; the
                    // WinForms pen and brush are disposed right after.
                    IWBShape drawShape = new IWBShape(new List<GraphicsPath>(multiPenPath), DRAWING_MODE.PEN, winpen);
                    winpen.Dispose();
                    winbrush.Dispose();
                    Canvas drawingCanvas = new Canvas();
                    if (pen_id == 0) {
                        drawingCanvas = drawingLayerCanvas;
                    } else if (pen_id == 1) {
                        drawingCanvas = drawingLayerCanvas2;
                    } else if (pen_id == 2) {
                        drawingCanvas = drawingLayerCanvas3;
                    } else if (pen_id == 3) {
                        drawingCanvas = drawingLayerCanvas4;
                    }
                    // The bitmap is ActualWidth by ActualHeight pixels at 96 times scaleFactor
                    // DPI, so scaleFactor 1.5 gives 144 DPI.
                    var width_renderSize = (int)drawingCanvas.ActualWidth;
                    var height_renderSize = (int)drawingCanvas.ActualHeight;
                    double dpi = 96d * scaleFactor;
                    var bitmapTarget = new RenderTargetBitmap(width_renderSize, height_renderSize,
                        dpi, dpi, PixelFormats.Pbgra32);
                    RenderOptions.SetBitmapScalingMode(bitmapTarget, BitmapScalingMode.HighQuality);
                    if (pen_id == 0) {
                        bitmapTarget.Render(drawingLayerCanvas);
                    } else if (pen_id == 1) {
                        bitmapTarget.Render(drawingLayerCanvas2);
                    } else if (pen_id == 2) {
                        bitmapTarget.Render(drawingLayerCanvas3);
                    } else if (pen_id == 3) {
                        bitmapTarget.Render(drawingLayerCanvas4);
                    }
                    DrawingVisual drawingVisual = new DrawingVisual();
                    DrawingContext drawingContext = drawingVisual.RenderOpen();
                    if (finalImageLayer.Source != null) {
                        drawingContext.DrawImage(finalImageLayer.Source, new Rect(0, 0, width_renderSize, height_renderSize));//add current image finalImageLayer
                    }
                    drawingContext.DrawImage(bitmapTarget, new Rect(0, 0, bitmapTarget.Width, bitmapTarget.Height));
                    drawingContext.Close();
                    // RenderTargetBitmap.Render draws over what the bitmap already holds. The old
                    // image with the ink on top is painted over the ink rendered above, and the
                    // result becomes the new finalImageLayer source.
                    bitmapTarget.Render(drawingVisual);
                    finalImageLayer.Source = bitmapTarget;
                    // The ink now lives in the image, so the canvas is emptied.
                    drawingCanvas.Children.Clear();
                }
            }
            // Runs for every event, so the next move draws from here.
            pen_pointPre[pen_id] = pen_curPoint[pen_id];
        }

        #region multi pen data from dispatcher
        /// <summary>
        /// Exceptions are written to the console and swallowed, so one bad sample does not stop the
        /// pen stream; previous_pen_data is then not updated.
        /// </summary>
        void multiFrame_penData_dispatcher(MultiPenData penData) {
            try {
                FrameMultiPenData curFrameMultiPenData = new FrameMultiPenData(penData);
                if (mainMenu.mode == AnnotatorMode.MultipenMode) {
                    // A sample outside every frame is dropped without updating previous_pen_data.
                    curFrameMultiPenData.in_frame_id = in_which_frame(penData.X, penData.Y);
                    if (curFrameMultiPenData.in_frame_id == -1) return;
                    if (penData.pen_action == MultiPenData.Pen_Action.PEN_DOWN) {
                        System.Windows.Point down_pt = new System.Windows.Point(penData.X, penData.Y);
                        // Down and move samples are converted to the frame's coordinates and sent
                        // as Left and None events to that frame canvas's
                        // multiPenDrawOn_DrawingLayerCanvas.
                        System.Windows.Point framePt = coordinate_transform_toFrame(curFrameMultiPenData.in_frame_id, down_pt);
                        System.Windows.Forms.MouseEventArgs e = new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 1, (int)framePt.X, (int)framePt.Y, 1);
                        frameCanvas[curFrameMultiPenData.in_frame_id].multiPenDrawOn_DrawingLayerCanvas(penData.pen_id, e);
                    } else if (penData.pen_action == MultiPenData.Pen_Action.PEN_MOVE) {
                        // When a move lands in a different frame from the pen's last sample, the
                        // stroke in the old frame is ended with an XButton1 event at the last
                        // point, and the stored action becomes PEN_UP. The return skips storing
                        // the new sample, so previous_pen_data keeps the old frame, and later
                        // moves in the new frame are ignored until a non-move sample is stored.
                        if (previous_pen_data[penData.pen_id].in_frame_id != curFrameMultiPenData.in_frame_id) {
                            if (previous_pen_data[penData.pen_id].pen_action == MultiPenData.Pen_Action.PEN_MOVE) {
                                System.Windows.Point move_pt = new System.Windows.Point(previous_pen_data[penData.pen_id].X, previous_pen_data[penData.pen_id].Y);
                                System.Windows.Point framePt = coordinate_transform_toFrame(previous_pen_data[penData.pen_id].in_frame_id, move_pt);
                                System.Windows.Forms.MouseEventArgs e = new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.XButton1, 1, (int)framePt.X, (int)framePt.Y, 1);
                                frameCanvas[previous_pen_data[penData.pen_id].in_frame_id].multiPenDrawOn_DrawingLayerCanvas(penData.pen_id, e);
                                previous_pen_data[penData.pen_id].pen_action = MultiPenData.Pen_Action.PEN_UP;
                            }
                            return;
                        }
                        System.Windows.Point move_pt2 = new System.Windows.Point(penData.X, penData.Y);
                        System.Windows.Point framePt2 = coordinate_transform_toFrame(curFrameMultiPenData.in_frame_id, move_pt2);
                        System.Windows.Forms.MouseEventArgs e2 = new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.None, 1, (int)framePt2.X, (int)framePt2.Y, 1);
                        frameCanvas[curFrameMultiPenData.in_frame_id].multiPenDrawOn_DrawingLayerCanvas(penData.pen_id, e2);
                    } else if (previous_pen_data[penData.pen_id].pen_action == MultiPenData.Pen_Action.PEN_MOVE || previous_pen_data[penData.pen_id].pen_action == MultiPenData.Pen_Action.PEN_DOWN) {
                        System.Windows.Point up_pt = new System.Windows.Point(previous_pen_data[penData.pen_id].X, previous_pen_data[penData.pen_id].Y);
                        System.Windows.Point framePt = coordinate_transform_toFrame(previous_pen_data[penData.pen_id].in_frame_id, up_pt);
                        System.Windows.Forms.MouseEventArgs e = new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.XButton1, 1, (int)framePt.X, (int)framePt.Y, 1);
                        frameCanvas[previous_pen_data[penData.pen_id].in_frame_id].multiPenDrawOn_DrawingLayerCanvas(penData.pen_id, e);
                    }
                } else if (mainMenu.mode == AnnotatorMode.DrawingMode || mainMenu.mode == AnnotatorMode.WhiteBoardMode) {
                    if (penData.pen_action == MultiPenData.Pen_Action.PEN_DOWN) {
                        System.Windows.Point down_pt = new System.Windows.Point(penData.X, penData.Y);
                        // Pen 0 is skipped in this mode. Other pens go to whiteBoardForm with
                        // coordinates divided by scaleFactor, and to DrawOn_DrawingLayerCanvas
                        // with the pen id as the canvas id.
                        if (penData.pen_id != 0) {
                            whiteBoardForm.WhiteBoard_MouseDown(penData.pen_id, new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 0, (int)(down_pt.X / scaleFactor), (int)(down_pt.Y / scaleFactor), 0));
                            // All three points are set to the down point, so the first pen segment
                            // has zero length and the shape tools start from here.
                            pointPre[penData.pen_id] = mouse_down_point[penData.pen_id] = curPoint[penData.pen_id] = down_pt;
                            DrawOn_DrawingLayerCanvas(penData.pen_id);
                        }
                    } else if (penData.pen_action == MultiPenData.Pen_Action.PEN_MOVE) {
                        System.Windows.Point move_pt = new System.Windows.Point(penData.X, penData.Y);
                        if (penData.pen_id != 0) {
                            whiteBoardForm.WhiteBoard_MouseMove(penData.pen_id, new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 0, (int)(move_pt.X / scaleFactor), (int)(move_pt.Y / scaleFactor), 0));
                            curPoint[penData.pen_id] = move_pt;
                            DrawOn_DrawingLayerCanvas(penData.pen_id);
                        }
                    } else if (previous_pen_data[penData.pen_id].pen_action == MultiPenData.Pen_Action.PEN_MOVE || previous_pen_data[penData.pen_id].pen_action == MultiPenData.Pen_Action.PEN_DOWN) {
                        System.Windows.Point up_pt = new System.Windows.Point(previous_pen_data[penData.pen_id].X, previous_pen_data[penData.pen_id].Y);
                        if (penData.pen_id != 0) {
                            // Pen ids 1 to 3 pick drawingLayerCanvas2 to drawingLayerCanvas4; any
                            // other id falls back to drawingLayerCanvas.
                            Canvas localDrawingLayerCanvas = drawingLayerCanvas;
                            if (penData.pen_id == 1) {
                                localDrawingLayerCanvas = drawingLayerCanvas2;
                            } else if (penData.pen_id == 2) {
                                localDrawingLayerCanvas = drawingLayerCanvas3;
                            } else if (penData.pen_id == 3) {
                                localDrawingLayerCanvas = drawingLayerCanvas4;
                            }
                            // With the mouse brush nothing is kept; the canvas is only cleared
                            // below.
                            if (mainMenu.currentBrush != BRUSH_MODE.MOUSE) {
                                // Disappearing ink skips WhiteBoard_MouseUp. The canvas children
                                // are copied into an array and removed first, because an element
                                // can have only one parent, and then moved onto a new canvas in
                                // disappearInkLayerCanvas.
                                if ((whiteBoardForm.listColor.CurrentBrush.BrushPenStyle & PEN_TYPE.PEN_TYPE_DISAPPEAR) == PEN_TYPE.PEN_TYPE_DISAPPEAR) {
                                    UIElement[] inkElements = new UIElement[localDrawingLayerCanvas.Children.Count];
                                    localDrawingLayerCanvas.Children.CopyTo(inkElements, 0);
                                    localDrawingLayerCanvas.Children.Clear();
                                    Canvas disappearCanvas = new Canvas();
                                    for (int i = 0; i < inkElements.Length; i++) {
                                        disappearCanvas.Children.Add(inkElements[i]);
                                    }
                                    disappearInkLayerCanvas.Children.Add(disappearCanvas);
                                    if ((whiteBoardForm.listColor.CurrentBrush.BrushPenStyle & PEN_TYPE.PEN_TYPE_TRANSLUCENT_COLOR) == PEN_TYPE.PEN_TYPE_TRANSLUCENT_COLOR) {
                                        disappearCanvas.Opacity = 0.4;
                                    }
                                    // Tag holds the starting opacity, 0.4 for translucent ink and
                                    // otherwise the default 1. dispatcherTimer_Tick is then called
                                    // every 100 ms with that canvas and the fade time from the
                                    // colour plate.
                                    disappearCanvas.Tag = disappearCanvas.Opacity;
                                    double disappearTime = mainColorPlate.getDisappearInkTime();
                                    var dispatcherTimer = new DispatcherTimer(DispatcherPriority.Render);
                                    dispatcherTimer.Tick += (local_sender, local_e) => { dispatcherTimer_Tick(local_sender, local_e, disappearCanvas, disappearTime); };
                                    dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 100);
                                    dispatcherTimer.Start();
                                } else {
                                    // Other ink is ended on whiteBoardForm, and translucent
                                    // non-shape ink is shown at 0.4 opacity before the canvas is
                                    // passed to combineDrawingLayer.
                                    whiteBoardForm.WhiteBoard_MouseUp(penData.pen_id, new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 0, (int)(up_pt.X / scaleFactor), (int)(up_pt.Y / scaleFactor), 0));
                                    curPoint[penData.pen_id] = up_pt;
                                    if ((whiteBoardForm.listColor.CurrentBrush.BrushPenStyle & PEN_TYPE.PEN_TYPE_TRANSLUCENT_COLOR) == PEN_TYPE.PEN_TYPE_TRANSLUCENT_COLOR) {
                                        if (whiteBoardForm.listColor.CurrentBrush.BrushMode != BRUSH_MODE.SHAPE) {
                                            localDrawingLayerCanvas.Opacity = 0.4;
                                        }
                                    }
                                    combineDrawingLayer(localDrawingLayerCanvas, true);
                                }
                            }
                            // Clearing the canvas, resetting its opacity to 1 and emptying the
                            // curve points leave the pen's canvas ready for its next stroke in
                            // every case.
                            localDrawingLayerCanvas.Children.Clear();
                            localDrawingLayerCanvas.Opacity = 1d;
                            bezierPoint[penData.pen_id].Clear();
                        }
                    }
                }
                // Stored only on paths that reach this line, which the frame-change return and the
                // out-of-frame return skip.
                previous_pen_data[penData.pen_id] = curFrameMultiPenData;
            } catch (Exception e) {
                Console.WriteLine("multiFrame_penData_dispatcher exception: " + e.ToString());
            }
        }
        #endregion
        #region helper
        /// <summary>
        /// transform point from original to frame canvas.
        /// </summary>
        System.Windows.Point coordinate_transform_toFrame(int frameId, System.Windows.Point originalPt) {
            // Frame positions are in scaled units and the point is in device units, so the frame
            // offset is multiplied by scaleFactor: with left 100, scaleFactor 1.5 and X 400, the
            // frame X is 400 - 150 = 250.
            return new System.Windows.Point((originalPt.X - Canvas.GetLeft(frameCanvas[frameId])*scaleFactor), (originalPt.Y - Canvas.GetTop(frameCanvas[frameId])*scaleFactor));
        }
        //frameId -1 is not in frames
        int in_which_frame(double mouse_X,double mouse_Y) {//winform coordinate
            // When called off the UI thread, the method re-runs itself there through
            // Dispatcher.Invoke, because the frame canvases can only be read on the thread that
            // owns them.
            if (!this.Dispatcher.CheckAccess()) {
                return (int)this.Dispatcher.Invoke(new dele_in_which_frame(in_which_frame),mouse_X, mouse_Y);
            } else {
                // Only frames 0 and 1 are tested, and only while they are children of
                // frameCanvasAll; the first match wins. The comparisons are strict, so a point on
                // a frame edge gives -1. Device point (300,150) at scaleFactor 1.5 becomes
                // (200,100), which is inside a 100 by 100 frame at (150,50).
                for (int i=0; i<2; i++) {
                    if (frameCanvasAll.Children.Contains(frameCanvas[i])) {
                        double frameXPt = Canvas.GetLeft(frameCanvas[i]);
                        double frameYPt = Canvas.GetTop(frameCanvas[i]);
                        double wpfX = (mouse_X / scaleFactor);
                        double wpfY = (mouse_Y / scaleFactor);
                        if (wpfX > frameXPt && wpfX < frameXPt + frameCanvas[i].Width && wpfY > frameYPt && wpfY < frameYPt + frameCanvas[i].Height) {//I assume doesn't overlap b/t frames
                            return i;//find the match frame
                        }
                    }
                }
                return -1; //pen is out of the boards
            } 
        }

        // setting canvas and tool zone invisible 
        // if isVisible is true, make them visible
        void setVisible_multipen_canvas_and_tool(bool isVisible = false) {
            // Hidden, unlike Collapsed, keeps each frame's layout space; null slots are skipped.
            for (int i = 0; i < frameCanvas.Length; i++) {
                if (frameCanvas[i] != null) {
                    if (!isVisible) {
                        frameCanvas[i].Visibility = Visibility.Hidden;
                    } else {
                        frameCanvas[i].Visibility = Visibility.Visible;
                    }
                }
            }
        }
        #endregion
        #endregion
    }
}
