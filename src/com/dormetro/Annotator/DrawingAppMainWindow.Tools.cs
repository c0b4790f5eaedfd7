/*
 * Adds and removes the main window's overlay tools (magnifier, spotlight, screen shade, virtual
 * keyboard, compass, pasted-image frame), each placed at the top-left or bottom-centre of
 * wpfCanvas. Opening a tool saves the cursor in cursorBeforeTool or hides the toolbars through
 * setToolVisibility, and the tool's close callback or visibility change later undoes that. Pen,
 * text and language settings are written into iwbSetting or the per-user registry key and pushed
 * onto the menus, which get the window's Resources reassigned. Saving, exporting and exit are
 * handled by small helpers that remember the last folder and menu position between runs.
 */
using MF_VideoRecording;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using com.dormetro.windows;
using iwb;
using com.dormetro.wpf_lib;
using Microsoft.Win32;

namespace com.dormetro.annotator
{
    /// <summary>
    /// Interaction logic for DrawingAppMainWindow.xaml
    /// </summary>
    public partial class DrawingAppMainWindow : CustomWindow
    {
        #region Properties

        /// <summary>
        /// Builds a new magnifier when none exists or the previous one was taken off wpfCanvas, so
        /// an instance still on the canvas is left as it is. The control covers the whole window
        /// and reports refresh, zoom-factor and close requests back through the three delegates.
        /// The current cursor is stored so closeMagnifier can put it back.
        /// </summary>
        private void AddMagnifier()
        {
            if (magnifierTool == null || !wpfCanvas.Children.Contains(magnifierTool))
            {
                magnifierTool = new UC_Magnifier();
                magnifierTool.Name = "magnifierTool";
                magnifierTool.Width = this.Width;
                magnifierTool.Height = this.Height;
                magnifierTool.freshSelf = new UC_Magnifier.deleRefreshSelf(refresh_magnifier);
                magnifierTool.changeMagnifierFactor = new UC_Magnifier.deleChangeMagnifierFactor(ChangeMagnifierFactor);
                magnifierTool.closeSelf = new UC_Magnifier.deleCloseSelf(closeMagnifier);
                magnifierTool.reset_init(200, 200);

                wpfCanvas.Children.Add(magnifierTool);
                Canvas.SetTop(magnifierTool, 0);
                Canvas.SetLeft(magnifierTool, 0);
                cursorBeforeTool = this.Cursor;
                this.Cursor = System.Windows.Input.Cursors.Arrow;
            }
        }

        /// <summary>
        /// Unlike the magnifier, the spotlight is built only once and reused. A later call just
        /// re-adds it to the canvas if it was removed, and returns early if it is still there.
        /// </summary>
        private void AddSpotlight()
        {
            if (spotlightTool == null)
            {
                spotlightTool = new UC_Spotlight();
                spotlightTool.Name = "spotlight";
                spotlightTool.Width = this.Width;
                spotlightTool.Height = this.Height;
                spotlightTool.closeSelf = new UC_Spotlight.deleCloseSelf(closeSpotlight);
                spotlightTool.reset_init();

                // Setting Resources to null before assigning the window's dictionary makes the
                // assignment a real change even when the same object is passed again. The same
                // pair of lines is used for every control in SetLanguageDictionary.
                spotlightTool.Resources = null;
                spotlightTool.Resources = Resources;
            }
            if (wpfCanvas.Children.Contains(spotlightTool))
                return;

            wpfCanvas.Children.Add(spotlightTool);
            Canvas.SetTop(spotlightTool, 0);
            Canvas.SetLeft(spotlightTool, 0);
            cursorBeforeTool = this.Cursor;
            this.Cursor = System.Windows.Input.Cursors.Arrow;
        }

        /// <summary>
        /// Restores the cursor saved when the tool opened and raises isClosingToolMouseUp, the flag
        /// this file also raises in closeMagnifier and closeTool.
        /// </summary>
        private void closeSpotlight()
        {
            this.Cursor = cursorBeforeTool;
            isClosingToolMouseUp = true;
        }

        private void closeMagnifier()
        {
            this.Cursor = cursorBeforeTool;
            this.isClosingToolMouseUp = true;
        }

        /// <summary>
        /// Used as the pasted-image frame's close callback, so that frame raises the same flag as
        /// the spotlight and magnifier but leaves the cursor alone.
        /// </summary>
        private void closeTool()
        {
            this.isClosingToolMouseUp = true;
        }

        /// <summary>
        /// The shade is 95% of the window size in each direction, e.g. a 1920x1080 window gives a
        /// 1824x1026 shade. The toolbars are hidden while it is shown.
        /// </summary>
        private void AddScreenShade()
        {
            if (screenShadeTool == null || !wpfCanvas.Children.Contains(screenShadeTool))
            {
                screenShadeTool = new UC_ScreenShade();
                screenShadeTool.Name = "screenShadeTool";
                screenShadeTool.Width = this.Width * 0.95;  // the margin;
                screenShadeTool.Height = this.Height * 0.95;    // the margin;
                screenShadeTool.IsVisibleChanged += new DependencyPropertyChangedEventHandler(screenShadeTool_IsVisibleChanged);

                wpfCanvas.Children.Add(screenShadeTool);
                Canvas.SetTop(screenShadeTool, 0);
                Canvas.SetLeft(screenShadeTool, 0);
                setToolVisibility(false);
            }
        }

        /// <summary>
        /// Only the Hidden state brings the toolbars back; a change to Collapsed or Visible leaves
        /// them as they are.
        /// </summary>
        private void screenShadeTool_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (screenShadeTool.Visibility == Visibility.Hidden)
                setToolVisibility(true);
        }

        /// <summary>
        /// Fixed-size keyboard, centred along the bottom edge of the window. For example, a
        /// 1920x1080 window gives top 1080 - 167.8 = 912.2 and left (1920 - 591) / 2 = 664.5. The
        /// key handler is attached only when the control is newly built, so each instance has one
        /// subscription.
        /// </summary>
        private void AddVirtualKeyboard()
        {
            if (virtualKeyboard == null || !wpfCanvas.Children.Contains(virtualKeyboard))
            {
                virtualKeyboard = new UC_Keyboard();
                virtualKeyboard.Name = "virtualKeyboard";
                virtualKeyboard.Width = 591;
                virtualKeyboard.Height = 167.8;

                wpfCanvas.Children.Add(virtualKeyboard);
                Canvas.SetTop(virtualKeyboard, this.Height - virtualKeyboard.Height);
                Canvas.SetLeft(virtualKeyboard, (this.Width - virtualKeyboard.Width) / 2);

                virtualKeyboard.UserKeyPressed += new UC_Keyboard.KeyboardDelegate(virtualKeyboard_UserKeyPressed);
            }
        }

        /// <summary>
        /// Forwards each on-screen key press to the window's SetVirtualKeyDown.
        /// </summary>
        private void virtualKeyboard_UserKeyPressed(object sender, UC_Keyboard.MyKeyboardEventArgs e)
        {
            this.SetVirtualKeyDown(e.KeyboardKeyPressed);
        }

        /// <summary>
        /// Read by Activate when restoring from minimized. The setter is private, so only this
        /// class can change it.
        /// </summary>
        public System.Windows.WindowState PreviousWindowState { get; private set; }

        /// <summary>
        /// When asked to restore a minimized window, it returns to Normal only if the stored
        /// previous state was Normal; any other stored state, Minimized included, gives Maximized.
        /// Activation then runs in every case.
        /// </summary>
        public bool Activate(bool restoreIfMinimized)
        {
            if (restoreIfMinimized
                         && this.WindowState == System.Windows.WindowState.Minimized)
            {
                WindowState = PreviousWindowState == System.Windows.WindowState.Normal ? System.Windows.WindowState.Normal : System.Windows.WindowState.Maximized;
            }
            return base.Activate();
        }

        /// <summary>
        /// Acts only on an array of exactly two entries and opens the second as an annotator file;
        /// null, empty and every other length are ignored.
        /// </summary>
        public void AppendArgs(string[] args)
        {
            if (args == null || args.Length != 2)
                return;
            Open_IWA_File(args[1]);
        }

        /// <summary>
        /// Merges the compass stroke into the drawing layer first, then sends the whiteboard a
        /// WinForms left-button mouse-up at curPoint[0]. The coordinates are cast to int, so for
        /// example 10.7 becomes 10.
        /// </summary>
        private void compassTool_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            combineDrawingLayer(null, true);
            whiteBoardForm.WhiteBoard_MouseUp(sender, new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 0, (int)curPoint[0].X, (int)curPoint[0].Y, 0));
        }

        /// <summary>
        /// Cancels a cut by running the normal undo tool, then clears the selection mask.
        /// </summary>
        private void do_cancelCut()
        {
            this.toolClick(MenuTool.undo, null);
            this.resetMaskCanvas();
        }

        /// <summary>
        /// Opens a resizable paste frame for a GDI+ bitmap. With no bitmap, a blank one is made
        /// from the requested size divided by scaleFactor; at scale 1.25 and 300x300 that is
        /// 240x240 pixels. Width and height are first raised to 1 if either is below 1, so the
        /// bitmap is never zero-sized.
        /// </summary>
        private void OpenRectBoundImageInCanvas(System.Drawing.Bitmap bmp, double left = 20, double top = 20, double width = 300, double height = 300, object openIn = null)
        {
            uc_RectBoundImage = new UC_RectBoundImage();
            uc_RectBoundImage.ButtonType = iwb.SELECT_REGION_STYLE_TYPE.PASTE_TOOL_TYPE;
            uc_RectBoundImage.controlOwner = this;
            if (bmp == null)
            {
                if (width < 1 || height < 1)
                {
                    width = height = 1;
                }
                bmp = new System.Drawing.Bitmap((int)(width / scaleFactor), (int)(height / scaleFactor));
                uc_RectBoundImage.set_imageContent(bmp);
            }
            else
            {
                uc_RectBoundImage.set_imageContent(bmp);
            }

            Canvas targetCanvas;
            if (openIn == null)
                targetCanvas = this.wpfCanvas;
            else
                targetCanvas = openIn as Canvas;

            // The frame is scaled to fit, keeping its aspect ratio, first by width and then by
            // height, with a 50-unit margin. Example: a 1200x600 frame on a 1050x450 canvas
            // becomes 1000x500 after the width step, then 800x400 after the height step.
            if (uc_RectBoundImage.Width > targetCanvas.ActualWidth)
            {
                double origWidth = uc_RectBoundImage.Width;
                double origHeight = uc_RectBoundImage.Height;
                uc_RectBoundImage.Width = targetCanvas.ActualWidth - 50;
                uc_RectBoundImage.Height = origHeight * ((targetCanvas.ActualWidth - 50) / origWidth);
            }
            if (uc_RectBoundImage.Height > targetCanvas.ActualHeight)
            {
                double origWidth = uc_RectBoundImage.Width;
                double origHeight = uc_RectBoundImage.Height;
                uc_RectBoundImage.Height = targetCanvas.ActualHeight - 50;
                uc_RectBoundImage.Width = origWidth * ((targetCanvas.ActualHeight - 50) / origHeight);
            }

            // The finish callback is the same in both branches. Only pastingTarget differs: null
            // means the main canvas, otherwise it is the parent of the canvas that was passed in.
            if (targetCanvas == this.wpfCanvas)
            {
                uc_RectBoundImage.finishPosToPaste = new UC_RectBoundImage.deleFinishPosToPaste(prepare_finishing_selection);
                uc_RectBoundImage.pastingTarget = null;
            }
            else
            {
                uc_RectBoundImage.finishPosToPaste = new UC_RectBoundImage.deleFinishPosToPaste(prepare_finishing_selection);
                uc_RectBoundImage.pastingTarget = targetCanvas.Parent;
            }

            targetCanvas.Children.Add(uc_RectBoundImage);

            // Left and top are divided by scaleFactor just like the bitmap size, so a left of 20
            // at scale 1.25 puts the frame at 16.
            init_selectingRegion();
            Canvas.SetLeft(uc_RectBoundImage, left / scaleFactor);
            Canvas.SetTop(uc_RectBoundImage, top / scaleFactor);
            uc_RectBoundImage.relocate_downCanvas();

            setToolVisibility(false);
        }

        /// <summary>
        /// Works like OpenRectBoundImageInCanvas but takes a WPF BitmapSource and also sets the cut
        /// fields. cutRect keeps the requested left, top, width and height as passed, and cancelCut
        /// runs do_cancelCut to undo the cut.
        /// </summary>
        private void OpenRect_BitmapSource_InCanvas(BitmapSource bmp, double left = 20, double top = 20, double width = 300,
                                                    double height = 300, object openIn = null, bool isFromCutAction = false)
        {
            uc_RectBoundImage = new UC_RectBoundImage();
            uc_RectBoundImage.ButtonType = iwb.SELECT_REGION_STYLE_TYPE.PASTE_TOOL_TYPE;
            uc_RectBoundImage.isFromCut = isFromCutAction;
            uc_RectBoundImage.cutRect = new Rect(new System.Windows.Point(left, top), new System.Windows.Size(width, height));
            uc_RectBoundImage.cancelCut = new UC_RectBoundImage.deleCancelCut(do_cancelCut);
            uc_RectBoundImage.closeSelf = new UC_RectBoundImage.deleCloseSelf(closeTool);

            // With a null source no placeholder bitmap is created here, so the frame keeps
            // whatever content its constructor gives it.
            if (bmp == null)
            {
                if (width < 1 || height < 1)
                {
                    width = height = 1;
                }
            }
            else
            {
                uc_RectBoundImage.set_imageContent(bmp);
            }

            Canvas targetCanvas;
            if (openIn == null)
                targetCanvas = this.wpfCanvas;
            else
                targetCanvas = openIn as Canvas;

            // Same width-then-height fit with a 50-unit margin as in OpenRectBoundImageInCanvas.
            if (uc_RectBoundImage.Width > targetCanvas.ActualWidth)
            {
                double origWidth = uc_RectBoundImage.Width;
                double origHeight = uc_RectBoundImage.Height;
                uc_RectBoundImage.Width = targetCanvas.ActualWidth - 50;
                uc_RectBoundImage.Height = origHeight * ((targetCanvas.ActualWidth - 50) / origWidth);
            }
            if (uc_RectBoundImage.Height > targetCanvas.ActualHeight)
            {
                double origWidth = uc_RectBoundImage.Width;
                double origHeight = uc_RectBoundImage.Height;
                uc_RectBoundImage.Height = targetCanvas.ActualHeight - 50;
                uc_RectBoundImage.Width = origWidth * ((targetCanvas.ActualHeight - 50) / origHeight);
            }

            if (targetCanvas == this.wpfCanvas)
            {
                uc_RectBoundImage.finishPosToPaste = new UC_RectBoundImage.deleFinishPosToPaste(prepare_finishing_selection);
                uc_RectBoundImage.pastingTarget = null;
            }
            else
            {
                uc_RectBoundImage.finishPosToPaste = new UC_RectBoundImage.deleFinishPosToPaste(prepare_finishing_selection);
                uc_RectBoundImage.pastingTarget = targetCanvas.Parent;
            }

            targetCanvas.Children.Add(uc_RectBoundImage);

            // Placement and hiding the toolbars happen in the same order as the GDI+ variant.
            init_selectingRegion();
            Canvas.SetLeft(uc_RectBoundImage, left / scaleFactor);
            Canvas.SetTop(uc_RectBoundImage, top / scaleFactor);
            uc_RectBoundImage.relocate_downCanvas();

            setToolVisibility(false);
        }

        /// <summary>
        /// For a translucent pen style, alpha is forced to 102, which is 40% of 255. Otherwise the
        /// colour's own alpha is kept. The redraw is requested right away so the compass shows the
        /// new pen.
        /// </summary>
        private void SetCompassPen(System.Drawing.Color color)
        {
            System.Windows.Media.Color wpfColor;
            if ((whiteBoardForm.listColor.CurrentBrush.BrushPenStyle & iwb.PEN_TYPE.PEN_TYPE_TRANSLUCENT_COLOR) == iwb.PEN_TYPE.PEN_TYPE_TRANSLUCENT_COLOR)
            {
                wpfColor = System.Windows.Media.Color.FromArgb(102, color.R, color.G, color.B);
            }
            else
            {
                wpfColor = System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
            }

            compassTool.setPen(wpfColor);
            compassTool.InvalidateVisual();
        }

        /// <summary>
        /// Only hides the compass, leaving it on the canvas so it can be shown again.
        /// </summary>
        private void CloseCompass()
        {
            if ((compassTool != null) && (wpfCanvas.Children.Contains(compassTool)))
            {
                compassTool.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Saves the main menu's canvas position as whole-number DWORDs under the per-user registry
        /// key, so positions like 120.6 are stored as 120. It stops any active recording, then
        /// closes the window and ends the process with exit code 0.
        /// </summary>
        private void CloseApplication()
        {
            string path = "HKEY_CURRENT_USER\\Software\\DORMETRO\\" + ProjectInfo.prjName;
            Registry.SetValue(path, "initMenuX", (int)Canvas.GetLeft(mainMenu), RegistryValueKind.DWord);
            Registry.SetValue(path, "initMenuY", (int)Canvas.GetTop(mainMenu), RegistryValueKind.DWord);

            if (mf_vg != null)
                mf_vg.close_recording();

            this.Close();
            System.Environment.Exit(0);
        }

        /// <summary>
        /// Hides, but does not remove, every Image child whose name contains the disappearing-pen
        /// prefix. Other element types are skipped.
        /// </summary>
        private void removeAllDisappearPenLayer()
        {
            foreach (UIElement uie in wpfCanvas.Children)
            {
                if (uie is System.Windows.Controls.Image)
                {
                    if ((uie as System.Windows.Controls.Image).Name.Contains("disappearPenLayer_"))
                    {
                        uie.Visibility = Visibility.Hidden;
                    }
                }
            }
        }

        /// <summary>
        /// Fades a disappearing-pen canvas in equal steps. Its Tag holds the starting opacity as a
        /// boxed double. The step is (start - 0.1) / (10 * (disappearTime - 1)); with start 1.0 and
        /// disappearTime 4 that is 0.9 / 30 = 0.03, so the canvas reaches 0.1 after 30 ticks. At
        /// that point the timer stops and the canvas is removed from its parent Canvas.
        /// </summary>
        private void dispatcherTimer_Tick(object sender, EventArgs e, object disappearCanvas, double disappearTime)
        {
            double stepLittle = ((double)((disappearCanvas as Canvas).Tag) - 0.1) / (10 * (disappearTime - 1));
            (disappearCanvas as Canvas).Opacity -= stepLittle;
            (disappearCanvas as Canvas).InvalidateVisual();

            if ((disappearCanvas as Canvas).Opacity <= 0.1)
            {
                (sender as DispatcherTimer).Stop();
                sender = null;
                ((disappearCanvas as Canvas).Parent as Canvas).Children.Remove(disappearCanvas as Canvas);
            }
        }

        /// <summary>
        /// Shows the custom export dialog, with strings taken from the last merged resource
        /// dictionary. The child control receives the page count through Tag. On OK it remembers
        /// the chosen folder for both this window and the whiteboard's open dialog. It returns the
        /// child's ExportAsInfo dictionary with the chosen path added under "exportAsFileName", or
        /// null if the user cancels.
        /// </summary>
        private object New_ExportAsDialog(int totalNum)
        {
            TargetControl.myResourceDic = Resources.MergedDictionaries[Resources.MergedDictionaries.Count - 1];
            WpfCustomFileDialog.SaveFileDialog<TargetControl> sfd = new WpfCustomFileDialog.SaveFileDialog<TargetControl>();
            sfd.ValidateNames = true;
            sfd.FileDlgStartLocation = WpfCustomFileDialog.AddonWindowLocation.Bottom;
            sfd.Title = Resources.MergedDictionaries[Resources.MergedDictionaries.Count - 1]["lang_Export"].ToString();
            sfd.Filter = "Image files(*.jpg)|*.jpg|PDF files (*.pdf)|*.pdf|Annotator files (*.iwa)|*.iwa";
            sfd.CheckPathExists = true;
            sfd.InitialDirectory = save_as_initial_path;
            sfd.Tag = totalNum;

            // The default name is the current local time, e.g. 2024-03-05_141530, with no
            // extension; the dialog adds one from the selected filter.
            sfd.FileName = DateTime.Now.ToString("yyyy-MM-dd_HHmmss");

            if (sfd.ShowDialog() == true)
            {
                FileInfo fileInfo = new FileInfo(sfd.FileName);
                save_as_initial_path = fileInfo.DirectoryName;
                whiteBoardForm.open_file_initial_folder = save_as_initial_path;

                Dictionary<string, string> ExportAsInfo = new Dictionary<string, string>();
                ExportAsInfo = sfd.ChildWnd.ExportAsInfo;
                ExportAsInfo.Add("exportAsFileName", sfd.FileName);
                return ExportAsInfo;
            }
            return null;
        }

        /// <summary>
        /// Draws a shape's paths into maskBmp with SourceCopy, so the drawn pixels replace the
        /// mask's pixels, alpha included, instead of blending over them. Paths of exactly two
        /// points are stroked as line segments with round caps; all other paths are filled with the
        /// shape's brush. Nothing is drawn when ListGP is null or empty.
        /// </summary>
        private void makeEraserMask(iwb.IWBShape shape, ref System.Drawing.Bitmap maskBmp)
        {
            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(maskBmp))
            {
                g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;

                System.Drawing.Pen shapePen = new System.Drawing.Pen(shape.DrawingPen.Color, shape.DrawingPen.Width);
                shapePen.StartCap = System.Drawing.Drawing2D.LineCap.Round;
                shapePen.EndCap = System.Drawing.Drawing2D.LineCap.Round;

                if (shape.ListGP != null && shape.ListGP.Count > 0)
                {
                    for (int k = 0; k < shape.ListGP.Count; k++)
                    {
                        if (shape.ListGP[k].PointCount == 2)
                        {
                            g.DrawPath(shapePen, shape.ListGP[k]);
                        }
                        else
                        {
                            g.FillPath(shape.DrawingBrush, shape.ListGP[k]);
                        }
                    }
                }
                shapePen.Dispose();
                g.Flush();
            }
        }

        #endregion

        #region method
        /// <summary>
        /// Returns true only when all four multipen frames have no shapes on layer 0 and no final
        /// image set. The first frame that has either one ends the loop with false.
        /// </summary>
        private bool isMultipenFrameClean()
        {
            bool isClean = true;
            for (int i = 0; i < 4; i++)
            {
                if (frameCanvas[i].listGraphics.GetShapeList(0).Count != 0)
                {
                    isClean = false;
                    break;
                }
                if (frameCanvas[i].frameFinalImageLayer.Source != null)
                {
                    isClean = false;
                    break;
                }
            }
            return isClean;
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            return IntPtr.Zero;
        }

        /// <summary>
        /// Keeps the undo and redo buttons on the main menu and on the colour plate in the same
        /// enabled state.
        /// </summary>
        private void SetUndoRedo_isEnable(bool undo_isEnable, bool redo_isEnable)
        {
            this.mainMenu.undoBtn.IsEnabled = undo_isEnable;
            this.mainMenu.redoBtn.IsEnabled = redo_isEnable;

            this.mainColorPlate.undoBtn.IsEnabled = undo_isEnable;
            this.mainColorPlate.redoBtn.IsEnabled = redo_isEnable;
        }

        /// <summary>
        /// Shows the white flash fully opaque, then pushes a synchronous Render-priority layout
        /// pass so it is drawn before the calling thread sleeps for 200 ms. After that it fades to
        /// 0 over 500 ms and is hidden again when the animation completes.
        /// </summary>
        private void make_flash_effect()
        {
            snapshotFlashEffect.Opacity = 1;
            snapshotFlashEffect.Visibility = System.Windows.Visibility.Visible;

            this.Dispatcher.Invoke(DispatcherPriority.Render, new Action(() =>
            {
                this.UpdateLayout();
            }));

            Thread.Sleep(200);

            DoubleAnimation da = new DoubleAnimation();
            da.From = 1.0;
            da.To = 0.0;
            da.Duration = new Duration(TimeSpan.FromMilliseconds(500));
            da.AutoReverse = false;
            da.Completed += (object sender, EventArgs eArgs) =>
            {
                snapshotFlashEffect.Visibility = System.Windows.Visibility.Hidden;
            };

            snapshotFlashEffect.BeginAnimation(Canvas.OpacityProperty, da);
        }

        /// <summary>
        /// Flashes the screen, then offers to save the bitmap as JPEG, BMP or PNG. The starting
        /// folder is the last saved folder from the registry; the desktop is used when no folder is
        /// stored, it no longer exists, or the existence check throws. Any exception in this
        /// process is shown in a message box instead of being thrown on.
        /// </summary>
        private void ShowInDialog_saving(System.Drawing.Bitmap srcBmp)
        {
            make_flash_effect();
            Microsoft.Win32.SaveFileDialog sfd = new Microsoft.Win32.SaveFileDialog();
            sfd.ValidateNames = true;
            sfd.CheckPathExists = true;
            sfd.Filter = "Jpeg Image|*.jpg|Bitmap Image|*.bmp|PNG Image|*.png";
            try
            {
                string regPath = "HKEY_CURRENT_USER\\SOFTWARE\\DORMETRO\\" + ProjectInfo.prjName;
                object userPreviousSelectedFolderPath = Microsoft.Win32.Registry.GetValue(regPath, "userPreviousSelectedFolder", null);
                string backPath = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
                string initialDir;
                if (userPreviousSelectedFolderPath == null)
                {
                    initialDir = backPath;
                }
                else
                {
                    initialDir = userPreviousSelectedFolderPath.ToString();
                    try
                    {
                        if (!Directory.Exists(initialDir))
                            initialDir = backPath;
                    }
                    catch (Exception)
                    {
                        initialDir = backPath;
                    }
                }
                sfd.InitialDirectory = initialDir;
                sfd.FileName = DateTime.Now.ToString("yyyy-MM-dd_HHmmss");
                if (sfd.ShowDialog() == true)
                {
                    // FilterIndex is 1-based and follows the order of the Filter string, so 1 is
                    // JPEG, 2 is BMP and 3 is PNG.
                    switch (sfd.FilterIndex)
                    {
                        case 1:
                            srcBmp.Save(sfd.FileName, System.Drawing.Imaging.ImageFormat.Jpeg);
                            break;
                        case 2:
                            srcBmp.Save(sfd.FileName, System.Drawing.Imaging.ImageFormat.Bmp);
                            break;
                        case 3:
                            srcBmp.Save(sfd.FileName, System.Drawing.Imaging.ImageFormat.Png);
                            break;
                    }

                    // The folder is stored only after a save is confirmed, so cancelling keeps the
                    // previous value.
                    Microsoft.Win32.Registry.SetValue(regPath, "userPreviousSelectedFolder", Path.GetDirectoryName(sfd.FileName));
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(this, ex.Message);
            }
        }

        /// <summary>
        /// Applies a language by loading its pack-URI dictionary and saving the language code in
        /// the registry. Any unknown code falls back to English and is stored as "en", and "en-US"
        /// is also stored as "en". Both Chinese variants switch the window font to PMingLiU, and
        /// every other language uses Tahoma.
        /// </summary>
        public void SetLanguageDictionary(string lang)
        {
            iwbSetting.language.Lang = lang;
            string regKey = "HKEY_CURRENT_USER\\Software\\DORMETRO\\" + ProjectInfo.prjName;
            ResourceDictionary dict = new ResourceDictionary();
            this.FontFamily = new System.Windows.Media.FontFamily("Tahoma");
            switch (lang)
            {
                case "en":
                case "en-US":
                    dict.Source = new System.Uri("pack://application:,,,/com.dormetro.annotator;component/lang2/lang_en.xaml", System.UriKind.Absolute);
                    Registry.SetValue(regKey, "language", "en");
                    break;
                case "zh-tw":
                    this.FontFamily = new System.Windows.Media.FontFamily("PMingLiU");
                    dict.Source = new System.Uri("pack://application:,,,/com.dormetro.annotator;component/lang2/lang_zh-tw.xaml", System.UriKind.Absolute);
                    Registry.SetValue(regKey, "language", "zh-tw");
                    break;
                case "zh-cn":
                    this.FontFamily = new System.Windows.Media.FontFamily("PMingLiU");
                    dict.Source = new System.Uri("pack://application:,,,/com.dormetro.annotator;component/lang2/lang_zh-cn.xaml", System.UriKind.Absolute);
                    Registry.SetValue(regKey, "language", "zh-cn");
                    break;
                case "ja":
                    dict.Source = new System.Uri("pack://application:,,,/com.dormetro.annotator;component/lang2/lang_ja.xaml", System.UriKind.Absolute);
                    Registry.SetValue(regKey, "language", "ja");
                    break;
                case "fr":
                    dict.Source = new System.Uri("pack://application:,,,/com.dormetro.annotator;component/lang2/lang_fr.xaml", System.UriKind.Absolute);
                    Registry.SetValue(regKey, "language", "fr");
                    break;
                case "de":
                    dict.Source = new System.Uri("pack://application:,,,/com.dormetro.annotator;component/lang2/lang_de.xaml", System.UriKind.Absolute);
                    Registry.SetValue(regKey, "language", "de");
                    break;
                case "es":
                    dict.Source = new System.Uri("pack://application:,,,/com.dormetro.annotator;component/lang2/lang_es.xaml", System.UriKind.Absolute);
                    Registry.SetValue(regKey, "language", "es");
                    break;
                case "it":
                    dict.Source = new System.Uri("pack://application:,,,/com.dormetro.annotator;component/lang2/lang_it.xaml", System.UriKind.Absolute);
                    Registry.SetValue(regKey, "language", "it");
                    break;
                default:
                    dict.Source = new System.Uri("pack://application:,,,/com.dormetro.annotator;component/lang2/lang_en.xaml", System.UriKind.Absolute);
                    Registry.SetValue(regKey, "language", "en");
                    break;
            }

            // Old language dictionaries are removed from the nested list of the first merged
            // dictionary, going backwards so each RemoveAt leaves the indexes still to be checked
            // unchanged. The new one is then appended. If the window has no merged dictionaries,
            // the new dictionary is never attached.
            if (this.Resources.MergedDictionaries.Count > 0)
            {
                for (int i = this.Resources.MergedDictionaries[0].MergedDictionaries.Count - 1; i >= 0; i--)
                {
                    if (this.Resources.MergedDictionaries[0].MergedDictionaries[i].Source.OriginalString.Contains(@"lang2/lang_"))
                    {
                        this.Resources.MergedDictionaries[0].MergedDictionaries.RemoveAt(i);
                    }
                }
                this.Resources.MergedDictionaries[0].MergedDictionaries.Add(dict);
            }
            // Each menu and panel gets the updated dictionary through the null-then-assign pair.
            // The paste frame and spotlight are included only when they already exist.
            mainColorPlate.Resources = null;
            mainColorPlate.Resources = this.Resources;

            mainMenu.Resources = null;
            mainMenu.Resources = this.Resources;

            stampPlate.Resources = null;
            stampPlate.Resources = this.Resources;

            mainMenu.snapRecordPlate.Resources = null;
            mainMenu.snapRecordPlate.Resources = this.Resources;

            submenu.Resources = null;
            submenu.Resources = this.Resources;

            photoViewer.Resources = null;
            photoViewer.Resources = this.Resources;

            whiteboardMenu.Resources = null;
            whiteboardMenu.Resources = this.Resources;

            whiteboardMenu.uc_WhiteBoardTypePicker.Resources = null;
            whiteboardMenu.uc_WhiteBoardTypePicker.Resources = this.Resources;

            messagePrompt.Resources = null;
            messagePrompt.Resources = this.Resources;

            recordTimer.Resources = null;
            recordTimer.Resources = this.Resources;

            uc_Settings.Resources = null;
            uc_Settings.Resources = this.Resources;
            trayMenu.Resources = null;
            trayMenu.Resources = this.Resources;

            if (uc_RectBoundImage != null)
            {
                uc_RectBoundImage.Resources = null;
                uc_RectBoundImage.Resources = this.Resources;
            }
            if (spotlightTool != null)
            {
                spotlightTool.Resources = null;
                spotlightTool.Resources = this.Resources;
            }

            recalc_position();
        }

        /// <summary>
        /// Shows the localized DPI warning whenever scaleFactor is anything other than exactly 1.0.
        /// </summary>
        private void check_DPI()
        {
            if (scaleFactor != 1.0)
            {
                System.Windows.MessageBox.Show(this, Resources.MergedDictionaries[Resources.MergedDictionaries.Count - 1]["lang_DPI_alert"].ToString());
            }
        }

        /// <summary>
        /// Maps the colour plate's "undo" and "redo" strings to the matching tools. A value that is
        /// not a string, or any other string, does nothing.
        /// </summary>
        private void ColorPlateBtnClick(object btn)
        {
            if (btn as string == "undo")
            {
                this.toolClick(MenuTool.undo, null);
            }
            else if (btn as string == "redo")
            {
                this.toolClick(MenuTool.redo, null);
            }
        }

        private void SetColor(System.Windows.Media.SolidColorBrush brush)
        {
            this.ColorBrush = brush;
        }

        /// <summary>
        /// Restyles the text tool only when the first child of its container is a UC_TextTool. A
        /// translucent text style sets alpha to 128, about half opacity; otherwise the colour from
        /// settings is used as stored.
        /// </summary>
        private void refreshTextToolEffect()
        {
            if (textToolContentContainerCanvas.Children.Count > 0)
            {
                if (textToolContentContainerCanvas.Children[0] is UC_TextTool)
                {
                    System.Windows.Media.SolidColorBrush sb = new System.Windows.Media.SolidColorBrush(ImageAPI.winFromColor_to_wpfColor(iwbSetting.text.Color));
                    if ((Setting.convertPenTypeStyle(iwbSetting.text.PenTypeStyle) & iwb.PEN_TYPE.PEN_TYPE_TRANSLUCENT_COLOR) == iwb.PEN_TYPE.PEN_TYPE_TRANSLUCENT_COLOR)
                    {
                        sb.Color = System.Windows.Media.Color.FromArgb(128, sb.Color.R, sb.Color.G, sb.Color.B);
                    }

                    (textToolContentContainerCanvas.Children[0] as UC_TextTool).setTextTool(sb, iwbSetting.text.PenWidth);
                }
            }
        }

        /// <summary>
        /// The whiteboard always gets the new effect, but it is stored only for the brush mode
        /// selected on the main menu. In shape mode the text style is changed too and the open text
        /// tool is restyled. Settings are saved on every call, even when no field changed.
        /// </summary>
        private void SetBrushEffect(iwb.PEN_TYPE pt)
        {
            whiteBoardForm.setBrushEffect(pt);
            if (this.mainMenu.currentBrush == iwb.BRUSH_MODE.COLOR1)
            {
                iwbSetting.color1.PenTypeStyle = (int)pt;
            }
            else if (this.mainMenu.currentBrush == iwb.BRUSH_MODE.COLOR2)
            {
                iwbSetting.color2.PenTypeStyle = (int)pt;
            }
            else if (this.mainMenu.currentBrush == iwb.BRUSH_MODE.SHAPE)
            {
                iwbSetting.shape.PenTypeStyle = (int)pt;
                iwbSetting.text.PenTypeStyle = (int)pt;
                refreshTextToolEffect();
            }
            else if (this.mainMenu.currentBrush == iwb.BRUSH_MODE.ERASER_TRANSPARENT)
            {
                iwbSetting.eraser_transparent.PenTypeStyle = (int)pt;
            }
            iwbSetting.Save();
        }

        /// <summary>
        /// Thickness is cut to an int before it is stored, e.g. 2.7 becomes 2, while the whiteboard
        /// gets the exact double. Unlike the effect setter, shape mode here leaves the text width
        /// alone.
        /// </summary>
        private void SetBrushThickness(double thickness)
        {
            whiteBoardForm.setBrushThickness(thickness);
            if (this.mainMenu.currentBrush == iwb.BRUSH_MODE.COLOR1)
            {
                iwbSetting.color1.PenWidth = (int)thickness;
            }
            else if (this.mainMenu.currentBrush == iwb.BRUSH_MODE.COLOR2)
            {
                iwbSetting.color2.PenWidth = (int)thickness;
            }
            else if (this.mainMenu.currentBrush == iwb.BRUSH_MODE.SHAPE)
            {
                iwbSetting.shape.PenWidth = (int)thickness;
            }
            else if (this.mainMenu.currentBrush == iwb.BRUSH_MODE.ERASER_TRANSPARENT)
            {
                iwbSetting.eraser_transparent.PenWidth = (int)thickness;
            }
            iwbSetting.Save();
        }

        /// <summary>
        /// Text size shares the PenWidth field of the text settings and is truncated the same way,
        /// e.g. 14.9 is stored as 14. It is saved before the open text tool is restyled.
        /// </summary>
        private void SetTextSize(double thickness)
        {
            iwbSetting.text.PenWidth = (int)thickness;
            iwbSetting.Save();
            refreshTextToolEffect();
        }

        /// <summary>
        /// Hidden and Collapsed both count as closed. Before the plate opens, hideSomeSubMenu runs
        /// with the plate as its argument, and positions are recalculated after it becomes visible.
        /// </summary>
        private void ToggleColorPlate()
        {
            if (mainColorPlate.Visibility == Visibility.Hidden || mainColorPlate.Visibility == Visibility.Collapsed)
            {
                hideSomeSubMenu(mainColorPlate);
                mainColorPlate.Visibility = Visibility.Visible;
                recalc_position();
            }
            else
            {
                mainColorPlate.Visibility = Visibility.Hidden;
            }
        }
        #endregion
    }
}
