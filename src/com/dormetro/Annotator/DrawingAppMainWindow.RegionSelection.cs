/*
 * Lets the user drag a rectangle on a full-window mask and then act on it: cut, duplicate, copy to
 * a whiteboard, capture the region, or start a screen recording. Start_select_region shows and
 * styles the mask. The mouse handlers share isMaskMouseDown, maskDownPt and rectTransparent to
 * track the drag, and the guide lines' visibility marks whether a drag is still open. On release,
 * a UC_RectBoundImage is placed over the rectangle and given callbacks from this file, which map
 * view units to bitmap pixels through scaleFactor and the scroll offsets. Most callbacks then end
 * with finish_selectingRegion, setToolVisibility(true) and restoreCurrentBrush, in that order. The
 * file also places the ruler, protractor and compass tools and turns a pending text tool into an
 * image.
 */
using com.dormetro.windows;
using iwb;
using com.dormetro.wpf_lib;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace com.dormetro.annotator
{
    public partial class DrawingAppMainWindow : CustomWindow
    {
        #region members
        /// <summary>
        /// Replaced by a new instance on every AddProtractor call.
        /// </summary>
        private UC_Protractor2 protractor;
        public UC_SingleCol_MainMenu mainMenu;
        #endregion

        /// <summary>
        /// Custom cursors are built from embedded resource bytes read through a MemoryStream.
        /// SELECT, SHAPE and DEFAULT use system cursors and leave the stream null, and a status not
        /// listed leaves the cursor as it was. If building the cursor throws, the exception is
        /// caught and the previous cursor stays.
        /// </summary>
        private void SetMainWindowCursor(iwb.CURSOR_STATUS cursor_status)
        {
            try
            {
                System.IO.MemoryStream cursorStream = null;
                switch (cursor_status)
                {
                    case CURSOR_STATUS.DRAG:
                        cursorStream = new System.IO.MemoryStream(Properties.Resources.cursorDrag);
                        break;
                    case CURSOR_STATUS.DRAWING:
                        cursorStream = new System.IO.MemoryStream(Properties.Resources.cursorPen);
                        break;
                    case CURSOR_STATUS.ERASER:
                        cursorStream = new System.IO.MemoryStream(Properties.Resources.cursorEraser);
                        break;
                    case CURSOR_STATUS.SELECT:
                        this.Cursor = System.Windows.Input.Cursors.SizeAll;
                        break;
                    case CURSOR_STATUS.SHAPE:
                        this.Cursor = System.Windows.Input.Cursors.Cross;
                        break;
                    case CURSOR_STATUS.STAMP:
                        cursorStream = new System.IO.MemoryStream(Properties.Resources.stamp_cursor3);
                        break;
                    case CURSOR_STATUS.SCROLL_DRAG:
                        cursorStream = new System.IO.MemoryStream(Properties.Resources.cursor_palm);
                        break;
                    case CURSOR_STATUS.SCROLL_DRAGING:
                        cursorStream = new System.IO.MemoryStream(Properties.Resources.cursor_palm_press);
                        break;
                    case CURSOR_STATUS.DEFAULT:
                        this.Cursor = System.Windows.Input.Cursors.Arrow;
                        break;
                }
                // Only the resource-backed cases reach this point with a stream.
                if (cursorStream != null)
                {
                    this.Cursor = new System.Windows.Input.Cursor(cursorStream);
                }
            }
            catch (Exception)
            {

            }
        }

        private void SetVirtualKeyDown(string keyStr)
        {
            // keyStr uses System.Windows.Forms SendKeys syntax; SendWait blocks until the active
            // window has processed the keys.
            System.Windows.Forms.SendKeys.SendWait(keyStr);
        }

        private void init_selectingRegion()
        {
            // Leaves scroll-drag mode by switching the menu and whiteboard form to COLOR1, so a
            // later restoreCurrentBrush reapplies COLOR1 rather than MOVESCROLL.
            if (mainMenu.currentBrush == BRUSH_MODE.MOVESCROLL)
            {
                mainMenu.currentBrush = iwb.BRUSH_MODE.COLOR1;
                whiteBoardForm.MenuSetBrushMode(mainMenu.currentBrush, 0);
            }
            isSelectingRegion = true;
        }

        private void finish_selectingRegion()
        {
            // Emptying rectTransparent makes the next release with no drag take the 20x20 fallback
            // in maskCanvas_MouseLeftButtonUp.
            isSelectingRegion = false;
            this.maskCanvas.Visibility = Visibility.Collapsed;
            this.rectTransparent.Rect = System.Windows.Rect.Empty;
        }

        private void Start_select_region(SELECT_REGION_STYLE_TYPE selectRegionStyle)
        {
            // The brush is normalised before the style is stored and the mask is shown, so no
            // scroll-drag brush stays active under the mask.
            this.init_selectingRegion();
            this.selectingRegionStyle = selectRegionStyle;

            this.maskCanvas.Visibility = Visibility.Visible;
            this.Activate(); // 點按鍵時，讓自己的視窗浮上最上層
            SetMainWindowCursor(iwb.CURSOR_STATUS.SHAPE);
            // Recording uses an almost invisible fill (alpha 1) with grey dashed lines. Capture
            // darkens the screen to alpha 0xCC (about 80%) black with solid yellow lines.
            if (selectRegionStyle == iwb.SELECT_REGION_STYLE_TYPE.RECORDING_AREA_TYPE)
            {
                maskCanvasPath.Fill = new SolidColorBrush(Color.FromArgb(1, 255, 255, 255));
                this.rectBorder.Stroke = this.horizontalLine.Stroke = this.verticalLine.Stroke = new SolidColorBrush(Color.FromArgb(255, 126, 126, 126));
                this.rectBorder.StrokeDashArray = this.horizontalLine.StrokeDashArray = this.verticalLine.StrokeDashArray = new DoubleCollection() { 3.5, 3.0 };
                this.rectBorder.StrokeThickness = this.horizontalLine.StrokeThickness = this.verticalLine.StrokeThickness = 2;
            }
            else if (selectRegionStyle == iwb.SELECT_REGION_STYLE_TYPE.CAPTURE_TOOL_TYPE)
            {
                maskCanvasPath.Fill = new SolidColorBrush(Color.FromArgb(0xCC, 0x00, 0x00, 0x00));
                this.rectBorder.Stroke = this.horizontalLine.Stroke = this.verticalLine.Stroke = new SolidColorBrush(System.Windows.Media.Colors.Yellow);
                this.rectBorder.StrokeDashArray = this.horizontalLine.StrokeDashArray = this.verticalLine.StrokeDashArray = null;
                this.rectBorder.StrokeThickness = this.horizontalLine.StrokeThickness = this.verticalLine.StrokeThickness = 2;
            }

            // Visible guide lines are the flag that the mouse handlers check to know a selection
            // drag is open.
            this.verticalLine.Visibility = this.horizontalLine.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Turns the dragged rectangle into a UC_RectBoundImage control. Recording gets a control
        /// wired for cancel, start-record and close, and every other style gets paste, cut, copy,
        /// capture and close callbacks.
        /// </summary>
        private void maskCanvas_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            isMaskMouseDown = false;
            // The lines are hidden once a bound control has been placed, so a second release after
            // that does nothing.
            if (this.verticalLine.Visibility != Visibility.Visible || this.horizontalLine.Visibility != Visibility.Visible)//沒有顯示線,就什麼都不做
            {
                return;
            }
            // Example: a click at (300,200) with no drag gives the rectangle (300,200,20,20).
            if (this.rectTransparent.Rect == Rect.Empty || this.rectTransparent.Rect.Width == 0 || this.rectTransparent.Rect.Height == 0)//還沒畫時就掉出了遮罩
            {
                Point current = System.Windows.Input.Mouse.GetPosition(this);
                this.rectTransparent.Rect = new Rect(current, new Size(20.0, 20.0));
            }

            if (selectingRegionStyle == iwb.SELECT_REGION_STYLE_TYPE.RECORDING_AREA_TYPE)//錄影的全域船幕遮罩
            {
                recordingBound = new UC_RectBoundImage();
                recordingBound.Resources = this.Resources;
                recordingBound.ButtonType = selectingRegionStyle;
                recordingBound.controlOwner = this;

                // The bitmap is sized in device pixels, so a 200x100 selection at scaleFactor 1.5
                // becomes 300x150. It is filled with alpha-1 white.
                System.Drawing.Bitmap bmp = new System.Drawing.Bitmap((int)(this.rectTransparent.Rect.Width * scaleFactor), (int)(this.rectTransparent.Rect.Height * scaleFactor));
                using (var g = System.Drawing.Graphics.FromImage(bmp))
                {
                    g.Clear(System.Drawing.Color.FromArgb(1, 255, 255, 255));
                    g.Flush();
                }
                recordingBound.set_imageContent(bmp);
                recordingBound.ImageContent.Stretch = System.Windows.Media.Stretch.UniformToFill;
                recordingBound.cancelRec = new UC_RectBoundImage.deleCancelCut(CancelRecRect);
                recordingBound.finishPosToRecord = new UC_RectBoundImage.deleFinishPosToPaste(finishing_selection_and_start_record);
                recordingBound.closeSelf = new UC_RectBoundImage.deleCloseSelf(closeTool);

                this.wpfCanvas.Children.Add(recordingBound);

                // The control sits 6 units outside the hole on each side, which
                // ChangeWithRectBound undoes with +6 and -12.
                Canvas.SetLeft(recordingBound, this.rectTransparent.Rect.X - 6);
                Canvas.SetTop(recordingBound, this.rectTransparent.Rect.Y - 6);
                this.InvalidateVisual();
                // Runs a layout pass at Render priority, so the newly added control is measured
                // before relocate_downCanvas uses its placement.
                this.Dispatcher.Invoke(DispatcherPriority.Render, new Action(() => { this.UpdateLayout(); }));
                recordingBound.relocate_downCanvas();

                // From here on, moving or resizing the control drags the mask hole with it.
                recordingBound.changePosOrSize = new UC_RectBoundImage.deleChangePosOrSize(ChangeWithRectBound);
                // Hiding the lines closes the drag, so later mouse moves and presses on the mask
                // are ignored.
                this.verticalLine.Visibility = this.horizontalLine.Visibility = this.rectBorder.Visibility = Visibility.Hidden;
                return;//錄影範圍船幕mask不需繼續進行螢幕分割
            }

            rectBoundImage = new UC_RectBoundImage();
            rectBoundImage.ButtonType = selectingRegionStyle;
            rectBoundImage.controlOwner = this;

            System.Drawing.Bitmap imageContent = new System.Drawing.Bitmap((int)(this.rectTransparent.Rect.Width * scaleFactor), (int)(this.rectTransparent.Rect.Height * scaleFactor));
            using (var g = System.Drawing.Graphics.FromImage(imageContent))
            {
                g.Clear(System.Drawing.Color.FromArgb(1, 255, 255, 255));
                g.Flush();
            }
            rectBoundImage.set_imageContent(imageContent);
            rectBoundImage.ImageContent.Stretch = System.Windows.Media.Stretch.UniformToFill;
            // Each button on the control calls back into this window: paste, cut, both copy
            // targets, close and capture.
            rectBoundImage.finishPosToPaste = new UC_RectBoundImage.deleFinishPosToPaste(prepare_finishing_selection);
            rectBoundImage.cutToPaste = new UC_RectBoundImage.deleCutRegion(duplicate_select_click);
            rectBoundImage.copyToWB = new UC_RectBoundImage.deleCopyToWB(CopyToCurrentWhiteboard);
            rectBoundImage.copyToNewWB = new UC_RectBoundImage.deleCopyToWB(CopyToNewWhiteboard);
            rectBoundImage.closeSelf = new UC_RectBoundImage.deleCloseSelf(closeTool);
            rectBoundImage.captureRegion = new UC_RectBoundImage.deleCaptureRegion(prepare_captureRegion_select_click);

            if (annotatorMode == AnnotatorMode.WhiteBoardMode)//whiteBoard要加隱藏
            {
                rectBoundImage.btn3.Visibility = Visibility.Collapsed;
                rectBoundImage.btn3_1.Visibility = Visibility.Visible;
            }

            this.wpfCanvas.Children.Add(rectBoundImage);

            Canvas.SetLeft(rectBoundImage, this.rectTransparent.Rect.X - 6);
            Canvas.SetTop(rectBoundImage, this.rectTransparent.Rect.Y - 6);
            this.InvalidateVisual();
            this.Dispatcher.Invoke(DispatcherPriority.Render, new Action(() => { this.UpdateLayout(); }));
            rectBoundImage.relocate_downCanvas();


            // Same tracking as in the recording branch, keeping rectTransparent aligned with the
            // control.
            rectBoundImage.changePosOrSize = ChangeWithRectBound;

            this.verticalLine.Visibility = this.horizontalLine.Visibility = this.rectBorder.Visibility = Visibility.Hidden;

        }

        /// <summary>
        /// Inverse of the 6-unit placement, with each side clamped to at least 20. Example: a
        /// control at (94,44) sized 212x112 gives (100,50,200,100). A control 30 wide gives 18,
        /// which is raised to 20.
        /// </summary>
        private void ChangeWithRectBound(UserControl region)
        {
            double left = Canvas.GetLeft(region) + 6;
            double top = Canvas.GetTop(region) + 6;
            double width = region.Width - 12;
            double height = region.Height - 12;
            if (width < 20)
            {
                width = 20;
            }
            if (height < 20)
            {
                height = 20;
            }

            this.rectTransparent.Rect = new Rect(new System.Windows.Point(left, top), new Size(width, height));
        }

        /// <summary>
        /// Cuts the region when isDuplicate is false, or copies it when true, reopening the pixels
        /// as a movable image.
        /// </summary>
        private void duplicate_select_click(double left, double top, double cutWidth, double cutHeight, bool isDuplicate = false)
        {
            setToolVisibility(true);

            // The target position skips the scroll offset, while the crop source adds it. Example:
            // left 100, HorizontalOffset 50, scaleFactor 1.5 gives leftToImage 150 and
            // leftOnCanvas 225.
            double leftToImage = left * scaleFactor;
            double topToImage = top * scaleFactor;
            double leftOnCanvas = (left + this.finalImageLayerContainer.HorizontalOffset) * scaleFactor;// get scroll position
            double topOnCanvas = (top + this.finalImageLayerContainer.VerticalOffset) * scaleFactor;// get scroll position

            cutWidth = cutWidth * scaleFactor;
            cutHeight = cutHeight * scaleFactor;

            // The crop is taken before the cut. draw_select_region_empty replaces
            // finalImageLayer.Source with a new bitmap rather than changing the old one, so cb
            // keeps the pre-cut pixels.
            CroppedBitmap cb = new CroppedBitmap(this.finalImageLayer.Source as BitmapSource, new Int32Rect((int)leftOnCanvas, (int)topOnCanvas, (int)cutWidth, (int)cutHeight));
            if (!isDuplicate)
            {
                // For a cut, the area is cleared both in the whiteboard form and in this window's
                // final layer.
                whiteBoardForm.draw_select_region_empty(leftOnCanvas, topOnCanvas, cutWidth, cutHeight);
                draw_select_region_empty(leftOnCanvas, topOnCanvas, cutWidth, cutHeight);
            }
            if (isDuplicate)
            {
                OpenRect_BitmapSource_InCanvas(cb, leftToImage, topToImage, cutWidth, cutHeight);
            }
            else
            {
                OpenRect_BitmapSource_InCanvas(cb, leftToImage, topToImage, cutWidth, cutHeight, null, true);
            }
        }

        /// <summary>
        /// Clears a pixel-space rectangle of the final layer to transparent. It draws the layer
        /// through an opacity mask that is opaque black everywhere except an alpha-0 hole, then
        /// renders the result into a new frozen 96-dpi Pbgra32 bitmap.
        /// </summary>
        private void draw_select_region_empty(double left, double top, double cutWidth, double cutHeight)
        {
            DrawingVisual drawingVisual = new DrawingVisual();
            DrawingContext drawingContext = drawingVisual.RenderOpen();

            //開啟不透明度遮罩
            System.Drawing.Bitmap opacityMaskBmp = new System.Drawing.Bitmap((int)(this.finalImageLayer.Source.Width * scaleFactor), (int)(this.finalImageLayer.Source.Height * scaleFactor));
            using (var g = System.Drawing.Graphics.FromImage(opacityMaskBmp))
            {
                g.Clear(System.Drawing.Color.Black);
                g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                // SourceCopy writes the brush's zero alpha straight into the mask. Under the
                // default SourceOver, a fully transparent fill would leave the black unchanged.
                g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
                using (var brush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(0, System.Drawing.Color.Transparent)))
                    g.FillRectangle(brush, (float)left, (float)top, (float)cutWidth, (float)cutHeight);
                g.Flush();
            }

            // The ImageBrush stretches the mask over the drawn image bounds, so the mask bitmap's
            // pixel size does not have to match the layer's.
            ImageBrush ib = new ImageBrush();
            ib.ImageSource = ImageAPI.BitmapToBitmapImage(opacityMaskBmp);
            drawingContext.PushOpacityMask(ib);

            drawingContext.DrawImage(this.finalImageLayer.Source, new Rect(0, 0, this.finalImageLayer.Source.Width, this.finalImageLayer.Source.Height));
            drawingContext.Pop();
            //消除不透明度遮罩

            drawingContext.Close();
            opacityMaskBmp.Dispose();

            RenderTargetBitmap renderedFinalLayerBmp = new RenderTargetBitmap((int)this.finalImageLayer.Source.Width,
                                                                                    (int)this.finalImageLayer.Source.Height,
                                                                                    96d,   //gdi+ object to bitmapsource object will cause dpi change so set here
                                                                                    96d,
                                                                                    PixelFormats.Pbgra32);
            RenderOptions.SetBitmapScalingMode(renderedFinalLayerBmp, BitmapScalingMode.HighQuality);
            renderedFinalLayerBmp.Render(drawingVisual);
            renderedFinalLayerBmp.Freeze();

            // The layer gets a new frozen source instead of being edited in place.
            this.finalImageLayer.Source = renderedFinalLayerBmp;

            if (targetBmp != null)
            {
                targetBmp = null;
            }
        }

        /// <summary>
        /// Draws crosshair lines through the cursor across the whole window and, during a drag,
        /// updates the selection.
        /// </summary>
        private void maskCanvas_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (this.maskCanvas.Visibility == Visibility.Visible && this.verticalLine.Visibility == Visibility.Visible && this.horizontalLine.Visibility == Visibility.Visible)
            {
                System.Windows.Point point = System.Windows.Input.Mouse.GetPosition(this);
                verticalLine.X1 = point.X;
                verticalLine.X2 = point.X;
                verticalLine.Y1 = 0;
                verticalLine.Y2 = this.Height;

                horizontalLine.X1 = 0;
                horizontalLine.X2 = this.Width;
                horizontalLine.Y1 = point.Y;
                horizontalLine.Y2 = point.Y;

                if (isMaskMouseDown)
                {
                    // Min and Abs normalise the rectangle for any drag direction. Example: down at
                    // (200,150), now at (120,180) gives (120,150,80,30).
                    this.rectTransparent.Rect = new System.Windows.Rect(Math.Min(maskDownPt.X, point.X), Math.Min(maskDownPt.Y, point.Y), Math.Abs(point.X - maskDownPt.X), Math.Abs(point.Y - maskDownPt.Y));
                    Canvas.SetLeft(this.rectBorder, this.rectTransparent.Rect.X);
                    Canvas.SetTop(this.rectBorder, this.rectTransparent.Rect.Y);
                    this.rectBorder.Width = this.rectTransparent.Rect.Width;
                    this.rectBorder.Height = this.rectTransparent.Rect.Height;
                    this.rectBorder.Visibility = Visibility.Visible;
                }
            }
        }

        private void maskCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Presses count only while a selection is open, which matches the guide-line check in
            // the move and release handlers.
            if (this.verticalLine.Visibility == Visibility.Visible && this.horizontalLine.Visibility == Visibility.Visible)
            {
                isMaskMouseDown = true;
                maskDownPt = System.Windows.Input.Mouse.GetPosition(this);
            }
        }

        /// <summary>
        /// Converts the chosen area to a screen rectangle in device pixels and stores it in
        /// rec_rect. It shows a running timer, then closes the selection.
        /// </summary>
        private void finishing_selection_and_start_record(double left, double top, System.Drawing.Bitmap bmp, double pasteWidth, double pasteHeight, object finishIn = null)
        {
            //set record tool icon
            mainMenu.setRecordToolIcon(mainMenu.snapRecordPlate.recordAreaBtn, UC_SingleCol_MainMenu.RecordingToolIcon.recording);

            // Window origin and local offset are truncated separately before adding. Example: Left
            // 10.4, left 100.3, scaleFactor 1.5 gives 15 + 150 = 165.
            System.Drawing.Rectangle wantRecordRect = new System.Drawing.Rectangle((int)(this.Left * scaleFactor) + (int)(left * scaleFactor),
                                                (int)(this.Top * scaleFactor) + (int)(top * scaleFactor),
                                                (int)(pasteWidth * scaleFactor), (int)(pasteHeight * scaleFactor));

            // Odd sizes are raised by one, so 301x199 becomes 302x200.
            if (wantRecordRect.Width % 2 != 0)
            {
                wantRecordRect.Width += 1;
            }
            if (wantRecordRect.Height % 2 != 0)
            {
                wantRecordRect.Height += 1;
            }

            rec_rect = wantRecordRect;

            // A timer already on the canvas is left running. Otherwise a new one is centred at the
            // top, reset to 00:00:00 and started.
            if (!wpfCanvas.Children.Contains(recordTimer))
            {
                recordTimer = new UC_RecordTimer();
                Canvas.SetLeft(recordTimer, (this.Width - recordTimer.Width) / 2d);
                Canvas.SetTop(recordTimer, 0);
                recordTimer.timeLabel.Content = "00:00:00";
                wpfCanvas.Children.Add(recordTimer);
                start_recordTimer();
            }

            finish_selectingRegion();
            setToolVisibility(true);
            restoreCurrentBrush();
        }

        /// <summary>
        /// Keyboard focus ends on the menu's color_1 control after the window is activated.
        /// </summary>
        private void forHotkeyFocus()
        {
            this.Activate();
            this.Focus();
            mainMenu.color_1.Focus();
        }

        /// <summary>
        /// With no finishIn, a non-null bmp is pasted twice: into the whiteboard form at
        /// scroll-adjusted coordinates, and as an Image on drawingLayerCanvas at view coordinates.
        /// It is then merged by combineDrawingLayer and the tool is closed. A UC_frameCanvas target
        /// receives the image instead. A null bmp, or another target type, only ends the selection.
        /// </summary>
        private void prepare_finishing_selection(double left, double top, System.Drawing.Bitmap bmp, double pasteWidth, double pasteHeight, object finishIn = null)
        {
            if (finishIn == null)
            {
                if (bmp != null)
                {
                    whiteBoardForm.AddImage(left + this.finalImageLayerContainer.HorizontalOffset, top + this.finalImageLayerContainer.VerticalOffset, bmp, pasteWidth, pasteHeight);

                    Image img = new Image();
                    img.Source = ImageAPI.BitmapToBitmapImage(bmp);
                    drawingLayerCanvas.Children.Add(img);
                    img.Width = pasteWidth;
                    img.Height = pasteHeight;
                    Canvas.SetLeft(img, left);
                    Canvas.SetTop(img, top);

                    // Invalidates layout and visuals at Render priority before combineDrawingLayer
                    // reads the drawing layer.
                    this.Dispatcher.Invoke(DispatcherPriority.Render, new Action(() => { this.ParentLayoutInvalidated(this); this.InvalidateVisual(); }));
                    combineDrawingLayer();

                    closeTool();
                }
            }
            else if (finishIn is UC_frameCanvas)
            {
                (finishIn as UC_frameCanvas).addImage(left, top, bmp, pasteWidth, pasteHeight);
            }

            // Every path runs these steps, including a null bmp or an unrecognised finishIn.
            finish_selectingRegion();
            setToolVisibility(true);
            restoreCurrentBrush();
            forHotkeyFocus();
        }

        private void prepare_captureRegion_select_click(System.Drawing.Point offset, System.Drawing.Rectangle cutRect)
        {
            // The capture itself is done by the whiteboard form. This window only passes on the
            // offset and cut rectangle and then closes the selection.
            whiteBoardForm.captureRegion_select_click(offset, cutRect);

            finish_selectingRegion();
            setToolVisibility(true);
            restoreCurrentBrush();
        }

        private void restoreCurrentBrush()
        {
            // Reapplies the menu's brush to the whiteboard form. Only COLOR1, COLOR2 and SHAPE
            // switch to the pen cursor; other brushes keep the current cursor, such as the cross
            // set during selection.
            whiteBoardForm.MenuSetBrushMode(mainMenu.currentBrush, 0);
            if (mainMenu.currentBrush == BRUSH_MODE.COLOR1 || mainMenu.currentBrush == BRUSH_MODE.COLOR2 || mainMenu.currentBrush == BRUSH_MODE.SHAPE)
            {
                SetMainWindowCursor(iwb.CURSOR_STATUS.DRAWING);
            }
        }

        /// <summary>
        /// Hiding saves mainMenu's visibility into mainMenu_visibility and hides four panels.
        /// Showing sets only mainMenu to Visible.
        /// </summary>
        private void setToolVisibility(bool isVisible)
        {
            if (isVisible)
            {
                mainMenu.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                mainMenu_visibility = mainMenu.Visibility;
                mainMenu.Visibility = System.Windows.Visibility.Hidden;
                mainColorPlate.Visibility = System.Windows.Visibility.Hidden;
                submenu.Visibility = System.Windows.Visibility.Hidden;
                photoViewer.Visibility = System.Windows.Visibility.Hidden;
            }
            // Runs for both showing and hiding.
            mainMenu.clear_recordBtn_if_SnapRecordPlate_hidden();
        }

        /// <summary>
        /// Can be called from any thread. Off the UI thread it re-invokes itself synchronously
        /// through the Dispatcher and returns.
        /// </summary>
        public void SetFinalLayerInWPF(System.Drawing.Bitmap bmp)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new deleSetFinalLayerInWPF(SetFinalLayerInWPF), new object[] { bmp });
                return;
            }
            // The old source is frozen and detached, then two collections with a finalizer wait
            // between them run before the new bitmap is set.
            if (this.finalImageLayer.Source != null)
            {
                this.finalImageLayer.Source.Freeze();
                this.finalImageLayer.Source = null;
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();
                System.GC.Collect();
            }

            this.finalImageLayer.Source = ImageAPI.BitmapToBitmapImage_no_change_dpi(bmp);
            // The layer is sized to the bitmap's own Width and Height, which WPF gives in DIPs.
            this.finalImageLayer.Width = this.finalImageLayer.Source.Width;
            this.finalImageLayer.Height = this.finalImageLayer.Source.Height;
            if (targetBmp != null)
            {
                targetBmp.Freeze();
                targetBmp = null;
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();
                System.GC.Collect();
            }
        }

        /// <summary>
        /// Uses the same DIP-to-pixel conversion as duplicate_select_click, with the scroll offsets
        /// added before scaling, and pastes the crop into the board now shown.
        /// </summary>
        private void CopyToCurrentWhiteboard(double left, double top, double cutWidth, double cutHeight)
        {
            left = (left + this.finalImageLayerContainer.HorizontalOffset) * scaleFactor;
            top = (top + this.finalImageLayerContainer.VerticalOffset) * scaleFactor;
            cutWidth = cutWidth * scaleFactor;
            cutHeight = cutHeight * scaleFactor;

            CroppedBitmap cb = new CroppedBitmap(this.finalImageLayer.Source as BitmapSource, new Int32Rect((int)left, (int)top, (int)cutWidth, (int)cutHeight));

            pastingToWhiteboard(cb, whiteboardMenu.now_showIndex);
        }

        private void CopyToNewWhiteboard(double left, double top, double cutWidth, double cutHeight)
        {
            left = (left + this.finalImageLayerContainer.HorizontalOffset) * scaleFactor;
            top = (top + this.finalImageLayerContainer.VerticalOffset) * scaleFactor;
            cutWidth = cutWidth * scaleFactor;
            cutHeight = cutHeight * scaleFactor;

            CroppedBitmap cb = new CroppedBitmap(this.finalImageLayer.Source as BitmapSource, new Int32Rect((int)left, (int)top, (int)cutWidth, (int)cutHeight));

            // -1 tells pastingToWhiteboard to add a new board.
            pastingToWhiteboard(cb, -1);
        }

        /// <summary>
        /// Switches the menu to whiteboard mode and picks the target board. -1 adds a board, and
        /// any other value selects that board. The image is then opened at (20,20) in a 300x300
        /// frame.
        /// </summary>
        private void pastingToWhiteboard(ImageSource pastingBmp, int whiteboard_num = -1)
        {
            mainMenu.mode = AnnotatorMode.WhiteBoardMode;
            if (whiteboard_num == -1)
            {
                // The type is read before the ADD click, so the new board copies the background of
                // the board that was current.
                iwb.BACKGROUND_TYPE curBackgroundType = whiteBoardForm.getCurWhiteboardType();

                WhiteBoardMenu_BtnClick(UC_WhiteboardMenu_Btn.ADD);
                Set_wb_background(curBackgroundType);
            }
            else
            {
                SetWhiteboardUsing(whiteboard_num);
            }
            OpenRect_BitmapSource_InCanvas(pastingBmp as BitmapSource, 20, 20, 300, 300);
        }

        /// <summary>
        /// Opens the bitmap in a separate window at this window's top-left corner. The window stays
        /// in listImageWindow until it closes.
        /// </summary>
        private void AddPicture2Desktop(System.Drawing.Bitmap picBmp)
        {
            UC_ImageWindow picWindow = new UC_ImageWindow();
            picWindow.setImgContent(ImageAPI.BitmapToBitmapImage(picBmp));
            picWindow.Left = this.Left;
            picWindow.Top = this.Top;
            picWindow.Show();
            picWindow.Closed += new EventHandler(imageWindow_Closed);
            listImageWindow.Add(picWindow);
            picWindow.Focus();
        }

        private void imageWindow_Closed(object sender, EventArgs e)
        {
            listImageWindow.Remove((sender as UC_ImageWindow));
        }

        // 取得白板片數
        private int mainGetWhiteBoardCount()
        {
            // Counts the entries returned by getPureWhiteboardList.
            return whiteBoardForm.getPureWhiteboardList().Count;
        }

        private void AddRuler()
        {
            // A new ruler is made only when none exists or it was removed from the canvas. An
            // existing ruler keeps its position.
            if (ruler == null || !wpfCanvas.Children.Contains(ruler))
            {
                ruler = new UC_Ruler();
                ruler.Name = "ruler";
                ruler.controlOwner = this;
                wpfCanvas.Children.Add(ruler);
                Canvas.SetTop(ruler, 100d);
                Canvas.SetLeft(ruler, 100d);
            }
        }

        private void AddProtractor()
        {
            // Unlike the ruler, a new protractor is added on every call.
            protractor = new UC_Protractor2();
            protractor.Name = "protractor";
            protractor.controlOwner = this;
            protractor.closeSelf += new UC_Protractor2.deleCloseSelf(closeTool);

            wpfCanvas.Children.Add(protractor);
            Canvas.SetTop(protractor, 250d);
            Canvas.SetLeft(protractor, 250d);
        }

        private void AddCompass()
        {
            bool isCompassLoad = false;
            // Looks for any UC_Compass among the canvas children rather than checking the
            // compassTool field.
            foreach (UIElement item in wpfCanvas.Children)
            {
                if (item is UC_Compass)
                {
                    isCompassLoad = true;
                    break;
                }
            }
            if (!isCompassLoad)
            {
                compassTool = new UC_Compass();
                compassTool.Name = "compass";
                compassTool.controlOwner = this;

                wpfCanvas.Children.Add(compassTool);

                compassTool.drawPoint = new UC_Compass.deleDrawPoint(MainApp_AddEllipseArc);
                compassTool.drawArcOnDrawingLayer = new UC_Compass.deleDrawPoint(DrawArcOn_DrawingLayerCanvas);
                compassTool.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(compassTool_PreviewMouseLeftButtonUp);
                Canvas.SetTop(compassTool, 100d);
                Canvas.SetLeft(compassTool, 100d);
            }
            else
            {
                // When a compass is already loaded, this only makes compassTool visible again.
                compassTool.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Turns a pending text tool into an image on the whiteboard, then merges the container
        /// into the drawing layer and empties it. Nothing happens unless the first child is a
        /// UC_TextTool.
        /// </summary>
        private void ConfirmTextTool()
        {
            if (textToolContentContainerCanvas.Children.Count > 0 && textToolContentContainerCanvas.Children[0] is UC_TextTool)
            {
                // 96 x scaleFactor makes one DIP equal scaleFactor pixels. For example,
                // scaleFactor 1.25 gives 120 dpi and an 800x600 layer renders at 1000x750.
                double dpi = 96 * scaleFactor;

                int renderWidth = (int)(finalImageLayer.Width * 1 * scaleFactor);
                int renderHeight = (int)(finalImageLayer.Height * 1 * scaleFactor);

                RenderTargetBitmap rtb = new RenderTargetBitmap(renderWidth, renderHeight, dpi, dpi, PixelFormats.Pbgra32);
                RenderOptions.SetBitmapScalingMode(rtb, BitmapScalingMode.HighQuality);
                // Measure and Arrange give the container a fresh layout, so it renders at its
                // current size.
                textToolContentContainerCanvas.Measure(textToolContentContainerCanvas.RenderSize);
                textToolContentContainerCanvas.Arrange(new Rect(0, 0, textToolContentContainerCanvas.Width, textToolContentContainerCanvas.Height));
                rtb.Render(textToolContentContainerCanvas);

                //crop
                double left = Canvas.GetLeft(textToolContentContainerCanvas.Children[0]) * scaleFactor;
                // The text tool's bounds are converted to pixels here and clamped below.
                double top = Canvas.GetTop(textToolContentContainerCanvas.Children[0]) * scaleFactor;
                double cropWidth = (textToolContentContainerCanvas.Children[0] as UC_TextTool).Width * scaleFactor;
                double cropHeight = (textToolContentContainerCanvas.Children[0] as UC_TextTool).Height * scaleFactor;
                //check out of bound
                if (left + cropWidth > rtb.PixelWidth)
                { cropWidth = rtb.PixelWidth - left; }
                // Overflow on the right and bottom is trimmed first, then negative origins.
                // Example: left -30 with width 200 becomes width 170 at left 0.
                if (top + cropHeight > rtb.PixelHeight)
                { cropHeight = rtb.PixelHeight - top; }
                if (left < 0)//寬度會多+一個負值，x變為０
                {
                    cropWidth = cropWidth + left;
                    left = 0;
                }
                if (top < 0)//高度會多+一個負值，y變為０
                {
                    cropHeight = cropHeight + top;
                    top = 0;
                }

                System.Drawing.Bitmap finalBmp = ImageAPI.BitmapSourceToBmp(new CroppedBitmap(rtb, new Int32Rect((int)left, (int)top, (int)cropWidth, (int)cropHeight)));

                // Back to DIPs, truncated, for AddImage. The size comes from the cropped bitmap
                // divided by scaleFactor.
                left = (int)(left / scaleFactor);
                top = (int)(top / scaleFactor);
                whiteBoardForm.AddImage(left, top, finalBmp, finalBmp.Width / scaleFactor, finalBmp.Height / scaleFactor);

                rtb = null;

                // The container is merged into the drawing layer before its children are cleared,
                // so the text is not lost.
                combineDrawingLayer(textToolContentContainerCanvas, false);

                textToolContentContainerCanvas.Children.Clear();
            }
        }
    }
}
