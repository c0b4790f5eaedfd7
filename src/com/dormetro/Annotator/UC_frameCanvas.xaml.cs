/*
 * A drawing surface for one frame that takes input from up to four pens, indexed 0 to 3. Each pen
 * has its own live canvas, drawingLayerCanvas1 to 4, and lays down round-capped WPF lines while
 * the button is held. At stroke end the same strokes, kept as GDI+ paths in device pixels, become
 * one history entry, and the live layer is baked into the frameFinalImageLayer bitmap. History is
 * list key 0 of listGraphics, with currStep_doList marking how many entries are applied. Undo and
 * redo replay that prefix onto a fresh bitmap. Every new action, whether stroke, pasted image or
 * clear, first drops the entries past that marker.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using static com.dormetro.annotator.DrawingAppMainWindow;
using Point = System.Windows.Point;
using Rectangle = System.Windows.Shapes.Rectangle;
using Color = System.Windows.Media.Color;
using Pen = System.Windows.Media.Pen;
using Brush = System.Windows.Media.Brush;
using Image = System.Windows.Controls.Image;
using com.dormetro.wpf_lib;

namespace com.dormetro.annotator
{
    /// <summary>
    /// UC_frameCanvas.xaml 的互動邏輯
    /// </summary>
    public partial class UC_frameCanvas : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Starting colour. setColor replaces it, and m_pen is rebuilt from it at that width.
        /// </summary>
        Color m_color = Colors.Red;
        Pen m_pen;
        iwb.IWBGraphicsList m_listGraphics;
        /// <summary>
        /// Stroke width in layout units. It is multiplied by scaleFactor for device-pixel GDI+
        /// paths and divided by scaleFactor for the live WPF lines.
        /// </summary>
        float multiPenWidth = 4;
        /// <summary>
        /// Used instead of multiPenWidth whenever the current colour equals
        /// UC_multipen_tool_2.eraserColor.
        /// </summary>
        float eraserWidth = 20;
        static StreamGeometryContext[] geometryContext = new StreamGeometryContext[4];
        /// <summary>
        /// Raised by openFile_inFrame, which passes the control's Tag as frameID so the handler
        /// knows which frame asked for the import.
        /// </summary>
        public delegate void dele_ImportFileClick(AnnotatorMode target= AnnotatorMode.WhiteBoardMode,object frameID=null);
        public dele_ImportFileClick importFileToFrame;

        /// <summary>
        /// Per-pen state indexed by pen_id. The previous and current pointer positions, in device
        /// pixels, give each new segment its ends, and pen_isDrawing is set on button-down unless
        /// the tool bar took the press.
        /// </summary>
        Point[] pen_pointPre = new Point[4];
        Point[] pen_curPoint = new Point[4];
        bool[] pen_isDrawing = new bool[4];

        DrawingVisual[] drawingVisual_move = new DrawingVisual[4];
        RenderTargetBitmap[] bmpTmp = new RenderTargetBitmap[4];
        /// <summary>
        /// Per-pen GDI+ paths in device pixels, filled by the dot and each segment while a stroke
        /// lasts. They are copied into one IWBShape at stroke end and then cleared.
        /// </summary>
        System.Collections.Generic.List<GraphicsPath>[] multiPenPath = { new List<GraphicsPath>(), new List<GraphicsPath>(), new List<GraphicsPath>(), new List<GraphicsPath>() };

        public delegate void dele_multiPenDrawOn_DrawingLayerCanvas(int pen_id, System.Windows.Forms.MouseEventArgs mouseEvent);
        /// <summary>
        /// A single list shared by all pens. It holds eraser positions in layout units, feeds
        /// AddBezierCurve, and is cleared when any pen ends a stroke.
        /// </summary>
        List<System.Windows.Point> bezierPoint = new List<System.Windows.Point>();
        List<System.Windows.Point>[] penPoint = new List<Point>[4];
        Path[] penPath = new Path[4];
        PathGeometry[] pathGeometry1 = new PathGeometry[4];
        StreamGeometry[] geometry = new StreamGeometry[4];
        /// <summary>
        /// Count of history entries now applied. Entries at this index and beyond can only be
        /// reached by redo, and any new action deletes them.
        /// </summary>
        public int currStep_doList = 0;
        /// <summary>
        /// Frozen brush shared by all live lines. It is created from the current colour at the
        /// first call that needs it and reset to null at stroke end, so a colour change takes
        /// effect only from the next stroke.
        /// </summary>
        Brush currentBrush = null;
        /// <summary>
        /// Carries the last width from AddBezierCurve from one call to the next, so each new eraser
        /// width is blended with the previous one. It is null until AddBezierCurve first runs with
        /// fewer than four points.
        /// </summary>
        Pen stroke_pen = null;
        /// <summary>
        /// Connects the tool bar's colour, undo, redo, clear and import buttons to this control's
        /// methods, then creates the default pen and an empty history.
        /// </summary>
        public UC_frameCanvas()
        {
            InitializeComponent();
            multiPenTool.setColor = new UC_multipen_tool_2.dele_setColor(setColor);
            multiPenTool.undoFrame = new UC_multipen_tool_2.dele_undoFrame(undoFrame);
            multiPenTool.redoFrame = new UC_multipen_tool_2.dele_redoFrame(redoFrame);
            multiPenTool.frameTrashcan = new UC_multipen_tool_2.dele_frameTrashcan(frameTrashcan);
            m_pen = new Pen(new SolidColorBrush(m_color), multiPenWidth);
            m_listGraphics = new iwb.IWBGraphicsList();

            multiPenTool.importFileClick = new UC_multipen_tool_2.dele_importFileClick(openFile_inFrame);
        }
        /// <summary>
        /// Forwards the tool bar's import request together with this control's Tag. It does nothing
        /// when no handler is attached.
        /// </summary>
        public void openFile_inFrame(AnnotatorMode targetMode)
        {
            if (importFileToFrame != null)
            {
                importFileToFrame(targetMode,Tag);
            }
        }
        /// <summary>
        /// Enables each tool-bar icon from the history position. Undo needs at least one applied
        /// entry, redo needs at least one entry past currStep_doList, and clear needs the last
        /// applied entry not to be a CLEARALL already. For example, with 3 entries and
        /// currStep_doList 3 whose last is CLEARALL, undo is on and both redo and clear are off.
        /// </summary>
        public void refreshToolIcon()
        {
            int total_item_count = listGraphics.GetShapeList(0).Count;

            if (currStep_doList > 0)//index有undo可用
                multiPenTool.IconEnable(multiPenTool.undo, true);
            else
                multiPenTool.IconEnable(multiPenTool.undo, false);

            if (currStep_doList < total_item_count)//index有redo可用
                multiPenTool.IconEnable(multiPenTool.redo, true);
            else
                multiPenTool.IconEnable(multiPenTool.redo, false);

            // The && short-circuit keeps index currStep_doList-1 from being read when
            // currStep_doList is 0.
            if (total_item_count > 0 && (currStep_doList > 0) 
                && listGraphics.GetShapeList(0)[currStep_doList-1].MyAction != iwb.UndoRedoAction.CLEARALL)
            {
                multiPenTool.IconEnable(multiPenTool.trashcan, true);
            }
            else
            {
                multiPenTool.IconEnable(multiPenTool.trashcan, false);
            }
        }
        /// <summary>
        /// Rebuilds the frame image from scratch by drawing the first drawDoListToStep history
        /// entries in order onto a bitmap of the control's size in device pixels, then installing
        /// it as the final image.
        /// </summary>
        void redrawUndoRedo(List<iwb.UndoRedo> doList, int drawDoListToStep)
        {
            int saveBmpWidth = (int)(ActualWidth * scaleFactor);
            int saveBmpHeight = (int)(ActualHeight * scaleFactor);
            double Dpi = 96 * scaleFactor;
            RenderTargetBitmap source_rtb = new RenderTargetBitmap(saveBmpWidth, saveBmpHeight, Dpi, Dpi, PixelFormats.Pbgra32);
            RenderOptions.SetBitmapScalingMode(source_rtb, BitmapScalingMode.HighQuality);
            System.Windows.Controls.Canvas totalLayerCanvasTmp = new System.Windows.Controls.Canvas();
            source_rtb.Render(totalLayerCanvasTmp);

            // Copies the prefix so later entries, kept for redo, are not drawn.
            List<iwb.UndoRedo> stepsToDraw = new List<iwb.UndoRedo>();
            for (int listCopyStep = 0; listCopyStep < drawDoListToStep; listCopyStep++)
            {
                stepsToDraw.Add(doList[listCopyStep]);
            }
            if (stepsToDraw.Count > 0)
            {
                using (Bitmap bmp = new Bitmap(saveBmpWidth, saveBmpHeight))
                {
                    Graphics g = Graphics.FromImage(bmp);
                    // DrawIWBGraphicsEX gets every applied entry, so a CLEARALL in the prefix is
                    // replayed in its place in the sequence.
                    iwb.WhiteBoard.DrawIWBGraphicsEX(ref g, stepsToDraw);
                    g.Dispose();
                    setFinalBmp(bmp);
                }
            }
            else
            {
                //backgroundColorBmp
                using (Bitmap bmp_all_white = new Bitmap(saveBmpWidth, saveBmpHeight))
                {
                    // With no steps left, the frame is reset to a new bitmap that nothing has been
                    // drawn on.
                    setFinalBmp(bmp_all_white);
                }
            }
        }
        /// <summary>
        /// Steps back one entry by redrawing one fewer entry from the start. The counter is lowered
        /// only after the redraw, and nothing happens at 0.
        /// </summary>
        void undoFrame()
        {
            List<iwb.UndoRedo> doList = listGraphics.GetShapeList(0);
            if (currStep_doList - 1 >= 0)//若尚有 undo 可用
            {
                redrawUndoRedo(doList, currStep_doList - 1);
                currStep_doList--;
            }
            refreshToolIcon();
        }
        /// <summary>
        /// Steps forward one entry while currStep_doList is below the history count, again by a
        /// full redraw of the longer prefix.
        /// </summary>
        void redoFrame()
        {
            List<iwb.UndoRedo> doList = listGraphics.GetShapeList(0);
            if (currStep_doList + 1 <= doList.Count)//若尚有 redo 可用
            {
                redrawUndoRedo(doList, currStep_doList + 1);
                currStep_doList++;
            }
            refreshToolIcon();
        }
        /// <summary>
        /// Clears the visible frame and records the clear as a CLEARALL entry with no shape, so
        /// undo can bring the earlier drawing back by replaying the entries before it.
        /// </summary>
        void frameTrashcan()
        {
            int saveBmpWidth = (int)(ActualWidth * scaleFactor);
            int saveBmpHeight = (int)(ActualHeight * scaleFactor);
            //backgroundColorBmp
            using (Bitmap bmp_all = new Bitmap(saveBmpWidth, saveBmpHeight))
            {
                setFinalBmp(bmp_all);
            }
            //若當前index已經 < 最大count，目前是執行 undo 但還沒 清除全部物件
            if (listGraphics.GetShapeList(0).Count > currStep_doList)
            {
                int oriCount = listGraphics.GetShapeList(0).Count;
                listGraphics.getRealShapeList(0).RemoveRange(currStep_doList, oriCount - currStep_doList);
            }
            listGraphics.AddItem(0, new iwb.UndoRedo(null, iwb.UndoRedoAction.CLEARALL));
            currStep_doList++;
            refreshToolIcon();
        }
        /// <summary>
        /// Rebuilds m_pen at multiPenWidth. Live strokes keep using currentBrush until it is reset
        /// at stroke end.
        /// </summary>
        public void setColor(System.Windows.Media.Color c)
        {
            m_color = c;
            m_pen = null;
            m_pen = new Pen(new SolidColorBrush(m_color), multiPenWidth);
        }
        public System.Windows.Media.Color getColor() { return m_color; }
        public Pen getPen() { return m_pen; }

        public iwb.IWBGraphicsList listGraphics { get { return m_listGraphics; } set { m_listGraphics = value; } }

        /// <summary>
        /// Passes a left-button release on this control up to its parent as a new MouseUp event
        /// whose source is this control.
        /// </summary>
        private void UC_frameCanvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ((this.Parent as System.Windows.UIElement)).RaiseEvent(new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left)

            {
                RoutedEvent = Mouse.MouseUpEvent,
                Source = this
            });
        }

        /// <summary>
        /// Takes one Windows Forms mouse event for a pen, with coordinates in device pixels. Left
        /// starts a stroke. None while drawing adds a segment. Any other button while drawing ends
        /// the stroke. pen_pointPre is updated last in every case so the next segment starts where
        /// this one ended.
        /// </summary>
        public void multiPenDrawOn_DrawingLayerCanvas(int pen_id, System.Windows.Forms.MouseEventArgs mouseEvent)
        {
            pen_curPoint[pen_id].X = mouseEvent.X;
            pen_curPoint[pen_id].Y = mouseEvent.Y;
            if (mouseEvent.Button == System.Windows.Forms.MouseButtons.Left)
            {
                // A new press cancels any stroke still open for this pen and restarts from here.
                pen_isDrawing[pen_id] = false;
                pen_pointPre[pen_id] = pen_curPoint[pen_id];
                // Only pens 1 to 3 are tested against the tool bar. Pen 0 always draws.
                bool checkPenOnMultiPen = pen_id == 0 ? false : check_multipen_tool_function(pen_curPoint[pen_id]);
                if (!checkPenOnMultiPen)
                {
                    pen_isDrawing[pen_id] = true;

                    // A filled circle with a diameter of the pen width in device pixels, centred
                    // on the pointer. With width 4 and scaleFactor 1.5 the bounds are 6 by 6,
                    // starting 3 pixels up and left of the point.
                    float thick = (float)(multiPenWidth * scaleFactor);
                    float width = thick;
                    RectangleF ellipseBounds = (new RectangleF((float)(pen_curPoint[pen_id].X - width / 2), (float)(pen_curPoint[pen_id].Y - width / 2), width, width));

                    GraphicsPath path = new GraphicsPath();
                    path.AddEllipse(ellipseBounds);

                    multiPenPath[pen_id].Add(path);

                    // A zero-length line with round caps shows as a dot, so a tap without movement
                    // still leaves a mark.
                    Line dot = new Line();
                    dot.StrokeStartLineCap = PenLineCap.Round;
                    dot.StrokeEndLineCap = PenLineCap.Round;

                    dot.X1 = pen_curPoint[pen_id].X / scaleFactor;
                    dot.Y1 = pen_curPoint[pen_id].Y / scaleFactor;
                    dot.X2 = pen_curPoint[pen_id].X / scaleFactor;
                    dot.Y2 = pen_curPoint[pen_id].Y / scaleFactor;
                    dot.StrokeLineJoin = PenLineJoin.Round;

                    Color color = getColor();
                    if (currentBrush == null)
                    {
                        currentBrush = new SolidColorBrush(color);
                        currentBrush.Freeze();
                    }
                    dot.Stroke = currentBrush;

                    dot.StrokeThickness = multiPenWidth / scaleFactor;
                    // The eraser dot uses eraserWidth, also converted to layout units.
                    if (color == UC_multipen_tool_2.eraserColor)
                    {
                        dot.StrokeThickness = eraserWidth / scaleFactor;
                    }
                    // Each pen draws only on its own layer. A pen_id outside 0 to 3 draws nothing
                    // here.
                    if (pen_id == 0)
                    {
                        drawingLayerCanvas1.Children.Add(dot);
                    }
                    else if (pen_id == 1)
                    {
                        drawingLayerCanvas2.Children.Add(dot);
                    }
                    else if (pen_id == 2)
                    {
                        drawingLayerCanvas3.Children.Add(dot);
                    }
                    else if (pen_id == 3)
                    {
                        drawingLayerCanvas4.Children.Add(dot);
                    }
                }
            }
            else if (mouseEvent.Button == System.Windows.Forms.MouseButtons.None && pen_isDrawing[pen_id] == true)
            {
                Line line = new Line();
                line.StrokeStartLineCap = PenLineCap.Round;
                line.StrokeEndLineCap = PenLineCap.Round;

                // Segment from the previous to the current position, converted from device pixels
                // to layout units.
                line.X1 = pen_pointPre[pen_id].X / scaleFactor;
                line.Y1 = pen_pointPre[pen_id].Y / scaleFactor;
                line.X2 = pen_curPoint[pen_id].X / scaleFactor;
                line.Y2 = pen_curPoint[pen_id].Y / scaleFactor;
                line.StrokeLineJoin = PenLineJoin.Round;

                Color color = getColor();
                if (currentBrush == null)
                {
                    currentBrush = new SolidColorBrush(color);
                    currentBrush.Freeze();
                }
                line.Stroke = currentBrush;

                line.StrokeThickness = multiPenWidth / scaleFactor;
                if (color == UC_multipen_tool_2.eraserColor)
                {
                    line.StrokeThickness = eraserWidth;
                }
                if (color == UC_multipen_tool_2.eraserColor)
                {
                    // The eraser cursor of the previous move is removed before the new one is
                    // drawn on tmpLayerCanvas.
                    tmpLayerCanvas.Children.Clear();
                    //橡皮擦作法(向量版)---------------------start
                    bezierPoint.Add(new Point(pen_curPoint[pen_id].X / scaleFactor, pen_curPoint[pen_id].Y / scaleFactor));
                    Pen pen = new Pen(new SolidColorBrush(color), eraserWidth / scaleFactor)
                    {
                        StartLineCap = PenLineCap.Round,
                        EndLineCap = PenLineCap.Round,
                    };
                    // Called for its side effect on stroke_pen: the returned path is not added
                    // anywhere. With fewer than four collected points it only copies this pen into
                    // stroke_pen, so stroke_pen is non-null before the next line reads it.
                    Path path = AddBezierCurve(pen, bezierPoint.ToArray(), iwb.DRAW_SIZE_TYPE.ERASER_AUTOSIZE);

                    line.StrokeThickness = stroke_pen.Thickness / scaleFactor;

                    var ellipse1 = new Ellipse();
                    // Outline ring 5 units larger than the current smoothed eraser width, centred
                    // on the pointer so the user sees the area being erased.
                    ellipse1.Width = ellipse1.Height = 5 + stroke_pen.Thickness;
                    ellipse1.Stroke = new SolidColorBrush(Colors.Black);
                    ellipse1.StrokeThickness = 2;
                    ellipse1.StrokeStartLineCap = PenLineCap.Round;
                    ellipse1.StrokeEndLineCap = PenLineCap.Round;
                    Canvas.SetLeft(ellipse1, pen_curPoint[pen_id].X / scaleFactor - ellipse1.Width / 2);
                    Canvas.SetTop(ellipse1, pen_curPoint[pen_id].Y / scaleFactor - ellipse1.Height / 2);
                    tmpLayerCanvas.Children.Add(ellipse1);
                    //橡皮擦作法(向量版)---------------------end
                }
                if (pen_id == 0)
                {
                    drawingLayerCanvas1.Children.Add(line);
                }
                else if (pen_id == 1)
                {
                    drawingLayerCanvas2.Children.Add(line);
                }
                else if (pen_id == 2)
                {
                    drawingLayerCanvas3.Children.Add(line);
                }
                else if (pen_id == 3)
                {
                    drawingLayerCanvas4.Children.Add(line);
                }

                // The same segment is kept in device pixels for the history shape, so a replay
                // does not depend on the live WPF lines.
                GraphicsPath segmentPath = new GraphicsPath();
                segmentPath.AddLine((float)pen_pointPre[pen_id].X, (float)pen_pointPre[pen_id].Y, (float)pen_curPoint[pen_id].X, (float)pen_curPoint[pen_id].Y);
                multiPenPath[pen_id].Add(segmentPath);
            }
            else if (pen_isDrawing[pen_id] == true)
            {
                // Stroke end. The per-pen temporary state and the shared eraser points are dropped
                // so the next stroke starts fresh and picks up the current colour.
                currentBrush = null;
                if (penPath[pen_id] != null)
                {
                    penPath[pen_id] = null;
                }
                if (penPoint[pen_id] != null)
                {
                    penPoint[pen_id].Clear();
                    penPoint[pen_id] = null;
                }
                if (drawingVisual_move[pen_id] != null)
                {
                    drawingVisual_move[pen_id] = null;//把暫時圖案清掉
                }
                if (bmpTmp[pen_id] != null)
                {
                    bmpTmp[pen_id] = null;
                }
                tmpLayerCanvas.Children.Clear();

                bezierPoint.Clear();

                Pen mpen = getPen(); System.Drawing.Pen shapePen;

                // History pen in device pixels. The WPF colour is converted to its GDI+ form
                // through ImageAPI.
                shapePen = new System.Drawing.Pen(new SolidBrush(ImageAPI.wpfColor_to_winFromColor(getColor())), (float)(multiPenWidth * scaleFactor));

                // Copied because multiPenPath for this pen is cleared below, while the shape must
                // keep its paths.
                List<GraphicsPath> shapePaths = new List<GraphicsPath>(multiPenPath[pen_id]);
                iwb.IWBShape shape = new iwb.IWBShape(shapePaths, iwb.DRAWING_MODE.PEN, shapePen);

                // Eraser strokes are stored with eraserWidth and the ERASER_AUTOSIZE size type,
                // not the plain pen shape.
                if (getColor() == UC_multipen_tool_2.eraserColor)
                {
                    shapePen.Width = (float)(eraserWidth * scaleFactor);
                    shape = new iwb.IWBShape(shapePaths, iwb.DRAWING_MODE.PEN, shapePen, iwb.DRAW_SIZE_TYPE.ERASER_AUTOSIZE);
                }

                //把list墊掉
                if (listGraphics.GetShapeList(0).Count > currStep_doList)
                {
                    // Same redo-tail removal as in frameTrashcan, so the new stroke becomes the
                    // last entry.
                    int oriCount = listGraphics.GetShapeList(0).Count;
                    listGraphics.getRealShapeList(0).RemoveRange(currStep_doList, oriCount - currStep_doList);
                }
                listGraphics.AddItem(0, new iwb.UndoRedo(shape, iwb.UndoRedoAction.DRAW));
                currStep_doList++;

                multiPenPath[pen_id].Clear();

                refreshToolIcon();
                // The new Canvas is only a default. For pen_id 0 to 3 it is replaced by that pen's
                // layer.
                Canvas targetDrawingLayerCanvas = new Canvas();
                if (pen_id == 0)
                {
                    targetDrawingLayerCanvas = drawingLayerCanvas1;
                }
                else if (pen_id == 1)
                {
                    targetDrawingLayerCanvas = drawingLayerCanvas2;
                }
                else if (pen_id == 2)
                {
                    targetDrawingLayerCanvas = drawingLayerCanvas3;
                }
                else if (pen_id == 3)
                {
                    targetDrawingLayerCanvas = drawingLayerCanvas4;
                }
                int saveBmpWidth = (int)(targetDrawingLayerCanvas.ActualWidth * scaleFactor);
                int saveBmpHeight = (int)(targetDrawingLayerCanvas.ActualHeight * scaleFactor);
                // A DPI of 96 times scaleFactor makes the layer's layout size fill the pixel size.
                // Example: ActualWidth 800 at scaleFactor 1.25 gives 1000 pixels at 120 DPI, and
                // the bitmap's Width in layout units is again 800.
                double Dpi = 96 * scaleFactor;
                RenderTargetBitmap source_rtb = new RenderTargetBitmap(saveBmpWidth, saveBmpHeight, Dpi, Dpi, PixelFormats.Pbgra32);
                RenderOptions.SetBitmapScalingMode(source_rtb, BitmapScalingMode.HighQuality);
                if (pen_id == 0)
                {
                    source_rtb.Render(drawingLayerCanvas1);
                }
                else if (pen_id == 1)
                {
                    source_rtb.Render(drawingLayerCanvas2);
                }
                else if (pen_id == 2)
                {
                    source_rtb.Render(drawingLayerCanvas3);
                }
                else if (pen_id == 3)
                {
                    source_rtb.Render(drawingLayerCanvas4);
                }
                //save History------------------------------
                DrawingVisual drawingVisualTemp = new DrawingVisual();
                // The visual draws the existing final image stretched to the layer's layout size,
                // then the layer snapshot on top. That visual is then rendered into the same
                // bitmap, so the old image and the new stroke are combined into one.
                DrawingContext drawingContext = drawingVisualTemp.RenderOpen();
                //畫fnal bmp
                if (frameFinalImageLayer.Source != null)
                {
                    drawingContext.DrawImage(frameFinalImageLayer.Source, new Rect(0, 0, saveBmpWidth / scaleFactor, saveBmpHeight / scaleFactor));
                }
                //畫新的img
                drawingContext.DrawImage(source_rtb, new Rect(0, 0, source_rtb.Width, source_rtb.Height));
                drawingContext.Close();
                source_rtb.Render(drawingVisualTemp);
                // The combined bitmap becomes the frame image, and the live shapes are removed
                // because they are now part of it.
                frameFinalImageLayer.Source = source_rtb;
                targetDrawingLayerCanvas.Children.Clear();
            }

            pen_pointPre[pen_id] = pen_curPoint[pen_id];
        }

        /// <summary>
        /// Removes all drawing from every pen layer, the copy layer and the final image, empties
        /// history key 0, and sets the step counter back to 0.
        /// </summary>
        public void cleanMultiPen()
        {
            drawingLayerCanvas1.Children.Clear();
            drawingLayerCanvas2.Children.Clear();
            drawingLayerCanvas3.Children.Clear();
            drawingLayerCanvas4.Children.Clear();
            copyLayer.Source = null;
            frameFinalImageLayer.Source = null;
            listGraphics.clearAll_at_Key(0);
            currStep_doList = 0;
            refreshToolIcon();
        }
        /// <summary>
        /// Converts a GDI+ bitmap through ImageAPI and shows it as the frame image.
        /// </summary>
        public void setFinalBmp(Bitmap finalBmp)
        {
            frameFinalImageLayer.Source = ImageAPI.BitmapToBitmapImage(finalBmp);
        }
        /// <summary>
        /// Decides whether a pen press belongs to the tool bar. It returns true when the press was
        /// consumed by the tool and false when the pen should draw. A hidden tool bar or a miss
        /// always returns false.
        /// </summary>
        bool check_multipen_tool_function(Point penPos)
        {
            //在這裡hitTest
            var targetTool = multiPenTool;
            if (targetTool.Visibility == Visibility.Visible)
            {
                // The tool is placed by its Canvas bottom offset, so its top edge is Height minus
                // that offset minus its own height. That top is subtracted from the pointer's Y,
                // converted to layout units, to get tool-local coordinates. X is used without an
                // offset.
                var t_bottom = Canvas.GetBottom(targetTool);
                var hitResult = VisualTreeHelper.HitTest(targetTool, new Point(penPos.X / scaleFactor, penPos.Y / scaleFactor - (Height - t_bottom - targetTool.Height)));
                if (hitResult != null)
                {
                    // A colour swatch is pressed by re-raising MouseDown on it, but only while the
                    // colour panel is open. Otherwise the pen draws through it.
                    if (hitResult.VisualHit is Ellipse)
                    {
                        if (targetTool.colorTool.Visibility == Visibility.Visible)
                        {
                            (hitResult.VisualHit as UIElement).RaiseEvent(new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left)
                            {
                                RoutedEvent = Mouse.MouseDownEvent,
                                Source = (hitResult.VisualHit as UIElement)
                            });
                            return true;
                        }
                        else
                            return false;
                    }
                    else if (hitResult.VisualHit is Image)
                    {
                        // Pressing the pen button opens a closed colour panel and consumes the
                        // press.
                        if ((hitResult.VisualHit as Image).Name == "penButton" && targetTool.colorTool.Visibility == Visibility.Hidden)
                        {
                            targetTool.colorTool.Visibility = Visibility.Visible;
                            return true;
                        }
                        else
                        {
                            // While the colour panel is closed, other images do not take the
                            // press. While it is open, the image gets a MouseDown and the press is
                            // consumed.
                            if (targetTool.colorTool.Visibility == Visibility.Hidden)
                                return false;
                            (hitResult.VisualHit as FrameworkElement).RaiseEvent(new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left)
                            {
                                RoutedEvent = Mouse.MouseDownEvent,
                                Source = (hitResult.VisualHit as FrameworkElement)
                            });
                        }
                    }
                    // Any other visual hit inside the tool also consumes the press.
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Pastes a bitmap into a box given in layout units, keeping its aspect ratio and centring
        /// it in the box. It updates the frame image and records the pasted bitmap as a history
        /// entry.
        /// </summary>
        public void addImage(double left, double top, Bitmap bmp, double pasteWidth, double pasteHeight)
        {
            try
            {
                // Converted to device pixels first, so all later sizes and the stored position are
                // in pixels.
                left *= scaleFactor;
                top *= scaleFactor;
                pasteWidth *= scaleFactor;
                pasteHeight *= scaleFactor;
                // A null bitmap returns from inside the try, so the GC.Collect after it is
                // skipped.
                if (bmp == null)
                {
                    return;
                }

                //圖片的寬高比 < 所指定範圍的寬高比 則以高度縮放... 反之以寬度縮放
                //終點x,y即top、left

                double scale, endX, endY, newBmpWidth, newBmpHeight;
                // If the box is wider than the image, the height is fitted and the image is
                // centred horizontally. Example: a 400 by 200 box and a 100 by 100 image give
                // scale 2, a 200 by 200 image, and endX = left + 100.
                if (pasteWidth / pasteHeight > ((float)bmp.Width / (float)bmp.Height))
                {
                    scale = pasteHeight / bmp.Height;
                    endX = left + (pasteWidth - bmp.Width * scale) / 2;
                    endY = top;
                    newBmpWidth = bmp.Width * scale;
                    newBmpHeight = bmp.Height * scale;
                }
                else
                {
                    // Otherwise the width is fitted and the image is centred vertically.
                    scale = pasteWidth / (float)bmp.Width;
                    endX = left;
                    endY = top + (pasteHeight - bmp.Height * scale) / 2;
                    newBmpWidth = bmp.Width * scale;
                    newBmpHeight = bmp.Height * scale;
                }

                // Resized copy kept in the history shape, so replays draw it at its stored
                // position without rescaling.
                Bitmap copiedBmp = new Bitmap((int)newBmpWidth, (int)newBmpHeight);
                using (Graphics graphics = Graphics.FromImage(copiedBmp))
                {
                    graphics.DrawImage(bmp, new RectangleF(0, 0, (float)newBmpWidth, (float)newBmpHeight), new RectangleF(0, 0, bmp.Width, bmp.Height), GraphicsUnit.Pixel);
                    graphics.Flush();
                }
                Bitmap finalBmp;

                //把finalimage 畫到 之前的Bmp裡面
                if (frameFinalImageLayer.Source != null)
                {
                    // Drawing starts from the current frame image, or from a blank bitmap at the
                    // control's size when there is none.
                    finalBmp = ImageAPI.BitmapSourceToBmp(frameFinalImageLayer.Source as BitmapSource);
                }
                else
                {
                    finalBmp = new Bitmap((int)(ActualWidth * scaleFactor), (int)(ActualHeight * scaleFactor));
                }
                using (Graphics graphics = Graphics.FromImage(finalBmp))
                {
                    // The original bitmap is drawn scaled into the fitted rectangle on top of the
                    // existing content.
                    graphics.DrawImage(bmp, new RectangleF((float)endX, (float)endY, (float)newBmpWidth, (float)newBmpHeight), new RectangleF(0, 0, bmp.Width, bmp.Height), GraphicsUnit.Pixel);
                    graphics.Flush();
                }
                frameFinalImageLayer.Source = ImageAPI.BitmapToBitmapImage(finalBmp);
                finalBmp.Dispose();

                // The history position is truncated to whole pixels.
                iwb.UndoRedo item = new iwb.UndoRedo(new iwb.IWBShape(copiedBmp, new System.Drawing.Point((int)endX, (int)endY)), iwb.UndoRedoAction.DRAW);

                //若當前index已經 < 最大count，目前是執行 undo 但還沒 清除全部物件
                if (listGraphics.GetShapeList(0).Count > currStep_doList)
                {
                    // Redo entries are dropped before the paste is appended, as for strokes.
                    int oriCount = listGraphics.GetShapeList(0).Count;
                    listGraphics.getRealShapeList(0).RemoveRange(currStep_doList, oriCount - currStep_doList);
                }
                listGraphics.AddItem(0, item);
                currStep_doList++;
                refreshToolIcon();
                copiedBmp.Dispose();
            }
            catch (Exception ex)
            {
                // Any failure is logged and not rethrown. Steps already done before the failure
                // stay in effect.
                myNLog.Debug("addImage exception: " + ex.ToString());
            }
            System.GC.Collect();
        }
        /// <summary>
        /// Fits a cubic Bezier from the second-last-but-one point to the second-last point, using
        /// the last four points. As a side effect it changes the width of both the given pen and
        /// stroke_pen. With fewer than four points it returns null and resets stroke_pen to a copy
        /// of the pen.
        /// </summary>
        Path AddBezierCurve(System.Windows.Media.Pen pen, Point[] point_array, iwb.DRAW_SIZE_TYPE sizeType)
        {
            int n = point_array.Length;
            if (n >= 4)
            {
                //設定描繪當前曲線的四個控制點
                Point p0 = new Point();
                Point p1 = new Point();
                Point p2 = new Point();
                Point p3 = new Point();

                // The curve runs from p1 to p2, while p0 and p3 only shape its tangents.
                p3 = point_array[n - 1];
                p2 = point_array[n - 2];
                p1 = point_array[n - 3];
                p0 = point_array[n - 4];

                //perform Centripetal spline Catmull-Rom algorithm
                //補點使之從center點變為另一突出點
                double p2_p1_coefficient = (p0.X + p1.X) / 2;
                // Midpoints of the three chords p0-p1, p1-p2 and p2-p3.
                double p2_p1_coefficient_y = (p0.Y + p1.Y) / 2;
                double p2_p2_coefficient = (p1.X + p2.X) / 2;
                double p2_p2_coefficient_y = (p1.Y + p2.Y) / 2;
                double p2_p3_coefficient = (p2.X + p3.X) / 2;
                double p2_p3_coefficient_y = (p2.Y + p3.Y) / 2;

                //p0~p1 .... ~ 前面兩個點的距離
                double ratio_p0_to_p1 = Math.Sqrt(((p1.X - p0.X) * (p1.X - p0.X)) + ((p1.Y - p0.Y) * (p1.Y - p0.Y)));
                // Chord lengths, used to place a point on each line between neighbouring midpoints
                // in proportion to the lengths.
                double ratio_p1_to_p2 = Math.Sqrt(((p2.X - p1.X) * (p2.X - p1.X)) + ((p2.Y - p1.Y) * (p2.Y - p1.Y)));
                double ratio_p2_to_p3 = Math.Sqrt(((p3.X - p2.X) * (p3.X - p2.X)) + ((p3.Y - p2.Y) * (p3.Y - p2.Y)));

                //補點之比例
                double ratio_p1_to_p2_to_p3 = ratio_p0_to_p1 + ratio_p1_to_p2 > 0 ? (ratio_p0_to_p1 / (ratio_p0_to_p1 + ratio_p1_to_p2)) : 0;
                // A zero total length gives a ratio of 0 instead of a division by zero.
                double ratio_p2_to_p3_to_pn = ratio_p1_to_p2 + ratio_p2_to_p3 > 0 ? (ratio_p1_to_p2 / (ratio_p1_to_p2 + ratio_p2_to_p3)) : 0;

                double p2_p1_p2_ratio_tox = (p2_p1_coefficient + (p2_p2_coefficient - p2_p1_coefficient) * ratio_p1_to_p2_to_p3);
                double p2_p1_p2_ratio_toy = (p2_p1_coefficient_y + (p2_p2_coefficient_y - p2_p1_coefficient_y) * ratio_p1_to_p2_to_p3);
                double p2_p2_pn_ratio_tox = (p2_p2_coefficient + (p2_p3_coefficient - p2_p2_coefficient) * ratio_p2_to_p3_to_pn);
                double p2_p2_pn_ratio_toy = (p2_p2_coefficient_y + (p2_p3_coefficient_y - p2_p2_coefficient_y) * ratio_p2_to_p3_to_pn);

                // Scales how far the control points move off p1 and p2. A lower value gives a
                // flatter curve.
                double smooth_value = 0.6f; // smooth catmull-rom spline

                // Each control point is its curve end moved by 0.6 times the offset from the
                // proportional point to the middle chord's midpoint.
                double c1x = (p2_p2_coefficient - p2_p1_p2_ratio_tox) * smooth_value + p1.X;
                double c1y = (p2_p2_coefficient_y - p2_p1_p2_ratio_toy) * smooth_value + p1.Y;

                double c2x = (p2_p2_coefficient - p2_p2_pn_ratio_tox) * smooth_value + p2.X;
                double c2y = (p2_p2_coefficient_y - p2_p2_pn_ratio_toy) * smooth_value + p2.Y;


                double current_width = pen.Thickness;
                // Grows with the length of the newest chord beyond 10 units, relative to two
                // thirds of the width, and is at least 1. Example: width 6 and chord 22 give (22 -
                // 10) / 4 = 3.
                double scorePoints = Math.Max(1.0f, (ratio_p2_to_p3 - 10) / (2 * current_width / 3));

                float scoreRatio = 0.7f;
                float distanceRatio = 0.3f;
                if (sizeType == iwb.DRAW_SIZE_TYPE.STROKE)
                {
                    // Stroke width falls as movement speeds up, blended 70 percent with the
                    // previous width. Example: previous 6, width 6, score 3 gives 4.2 + 0.6 = 4.8,
                    // floored at 33 percent of the width.
                    pen.Thickness = (float)Math.Max(current_width * 0.33, this.stroke_pen.Thickness * scoreRatio + (current_width / scorePoints) * distanceRatio);
                }
                else if (sizeType == iwb.DRAW_SIZE_TYPE.ERASER_AUTOSIZE)
                {
                    // Eraser width rises with movement. With the same numbers it is 4.2 + 6 × 3 ×
                    // 0.3 = 9.6.
                    pen.Thickness = (float)Math.Max(current_width * 0.33, this.stroke_pen.Thickness * scoreRatio + current_width * scorePoints * distanceRatio);
                }

                // Kept so the next call blends from this width.
                this.stroke_pen.Thickness = pen.Thickness;

                Path path = new Path()
                {
                    Stroke = pen.Brush,
                    StrokeThickness = pen.Thickness,
                    StrokeStartLineCap = PenLineCap.Round,
                    StrokeEndLineCap = PenLineCap.Round
                };

                PathGeometry geometry = new PathGeometry();
                PathFigure figure = new PathFigure();

                // Uses the pen's brush and the adjusted width.
                figure.StartPoint = p1;
                BezierSegment bezier = new BezierSegment(new Point(c1x, c1y), new Point(c2x, c2y), p2, true);

                figure.Segments.Add(bezier);
                geometry.Figures.Add(figure);
                path.Data = geometry;

                return path;
            }
            else
            {
                // Too few points for a curve, so the smoothing starts again from this pen's width.
                this.stroke_pen = pen.Clone();
            }
            return null;
        }
    }
}
