/*
 * Sets up the annotator window at startup and holds shape dragging, logging, menu placement and
 * the update check. openAnnotatorApplication creates the WhiteBoard, connects its callbacks,
 * places the menus and plates on wpfCanvas, loads settings and links the zoom mover to the
 * scrolling image. TmbDragThumb_DragDelta moves the shape in drawingLayerCanvas.Children[0] and
 * repositions the handles at the child indices set when the handles were built. The update check
 * runs on its own thread: it queries a web API, downloads the newest release, unpacks it into the
 * temp folder and reports each step through uc_Settings.
 */
using iwb;
using Microsoft.Win32;
using Newtonsoft.Json;
using NLog;
using NLog.Config;
using NLog.Targets;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using System;
using System.Windows.Threading;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Reflection;
using System.Runtime;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using com.dormetro.windows;
using System.Windows.Ink;
using System.Windows.Documents;
using System.Windows.Media.Effects;
using System.Windows.Forms;
using System.IO.Compression;
using Google.Apis.Auth.OAuth2;
using System.Windows.Threading;
using System.Management;
using System.Threading;
using MF_VideoRecording;
using CheckUpdateAPI;

namespace com.dormetro.annotator
{
    /// <summary>
    /// MainWindow.xaml 的互動邏輯
    /// </summary>
    public partial class DrawingAppMainWindow : CustomWindow
    {
        #region 滑動
        /// <summary>
        /// Moves the whole current shape during a drag. Which path runs depends on the concrete
        /// type of the shape inside the host Thumb at Children[0].
        /// </summary>
        private void TmbDragThumb_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            // The shape is read again on every event rather than cached, so it always reflects the
            // current host.
            DependencyObject rec = VisualTreeHelper.GetChild((drawingLayerCanvas.Children[0] as System.Windows.Controls.Primitives.Thumb), 0);
            // Lines and polygons are moved by editing their coordinates, while ellipses and
            // rectangles are moved by shifting the dragged Thumb.
            if (rec is System.Windows.Shapes.Line)
            {
                // Only the part of the change not yet applied is used. If the event reports 3 and
                // then 7, the line moves by 3 and then by 4. pre_H_change and pre_V_change must
                // hold the previous event's values within one drag.
                double x_move = e.HorizontalChange - pre_H_change;
                double y_move = e.VerticalChange - pre_V_change;

                // Stored before the endpoints are changed, so the next event computes its step
                // from this one.
                pre_H_change = e.HorizontalChange;
                pre_V_change = e.VerticalChange;

                // Both endpoints get the same step, so the line keeps its length and direction.
                rec.SetValue(System.Windows.Shapes.Line.X1Property, (double)rec.GetValue(System.Windows.Shapes.Line.X1Property) + x_move);
                rec.SetValue(System.Windows.Shapes.Line.Y1Property, (double)rec.GetValue(System.Windows.Shapes.Line.Y1Property) + y_move);
                rec.SetValue(System.Windows.Shapes.Line.X2Property, (double)rec.GetValue(System.Windows.Shapes.Line.X2Property) + x_move);
                rec.SetValue(System.Windows.Shapes.Line.Y2Property, (double)rec.GetValue(System.Windows.Shapes.Line.Y2Property) + y_move);
            }
            else if(rec is System.Windows.Shapes.Ellipse || rec is System.Windows.Shapes.Rectangle)
            {
                
                // The sender is whichever Thumb raised DragDelta, and its Canvas position takes
                // the full reported change.
                System.Windows.Controls.Primitives.Thumb thumb = sender as System.Windows.Controls.Primitives.Thumb;
                try
                {
                    // If the position has never been set, it may not be a double, and the cast
                    // throws. The catch then returns, but the finally block still runs.
                    thumb.SetValue(Canvas.LeftProperty, (double)thumb.GetValue(Canvas.LeftProperty) + e.HorizontalChange);
                    thumb.SetValue(Canvas.TopProperty, (double)thumb.GetValue(Canvas.TopProperty) + e.VerticalChange);
                }
                catch (Exception ex)
                {
                    return;
                }

                finally
                {
                    // The finally block runs on both the normal and the return path, so the
                    // handles are always redrawn from the host's position.
                    UIElement shapeThumb = drawingLayerCanvas.Children[0];
                    // Indices 2 to 9 are the eight resize handles, in the order NW, N, NE, W, E,
                    // SW, S, SE used when they were added. Index 1 is the drag region and is left
                    // alone here.
                    System.Windows.Controls.Primitives.Thumb topLeft = drawingLayerCanvas.Children[2] as System.Windows.Controls.Primitives.Thumb;
                    System.Windows.Controls.Primitives.Thumb top = drawingLayerCanvas.Children[3] as System.Windows.Controls.Primitives.Thumb;
                    System.Windows.Controls.Primitives.Thumb topRight = drawingLayerCanvas.Children[4] as System.Windows.Controls.Primitives.Thumb;
                    System.Windows.Controls.Primitives.Thumb left = drawingLayerCanvas.Children[5] as System.Windows.Controls.Primitives.Thumb;
                    System.Windows.Controls.Primitives.Thumb right = drawingLayerCanvas.Children[6] as System.Windows.Controls.Primitives.Thumb;
                    System.Windows.Controls.Primitives.Thumb bottomLeft = drawingLayerCanvas.Children[7] as System.Windows.Controls.Primitives.Thumb;
                    System.Windows.Controls.Primitives.Thumb bottom = drawingLayerCanvas.Children[8] as System.Windows.Controls.Primitives.Thumb;
                    System.Windows.Controls.Primitives.Thumb bottomRight = drawingLayerCanvas.Children[9] as System.Windows.Controls.Primitives.Thumb;

                    topLeft.SetValue(Canvas.LeftProperty, shapeThumb.GetValue(Canvas.LeftProperty));
                    topLeft.SetValue(Canvas.TopProperty, shapeThumb.GetValue(Canvas.TopProperty));

                    // The offsets match the ones used when the handles were created: half or full
                    // width, and half or full height, from the host's top-left.
                    top.SetValue(Canvas.LeftProperty, (double)shapeThumb.GetValue(Canvas.LeftProperty)
                        + (double)rec.GetValue(System.Windows.FrameworkElement.WidthProperty) / 2);
                    top.SetValue(Canvas.TopProperty, shapeThumb.GetValue(Canvas.TopProperty));

                    topRight.SetValue(Canvas.LeftProperty, (double)shapeThumb.GetValue(Canvas.LeftProperty)
                        + (double)rec.GetValue(System.Windows.FrameworkElement.WidthProperty));
                    topRight.SetValue(Canvas.TopProperty, shapeThumb.GetValue(Canvas.TopProperty));

                    left.SetValue(Canvas.LeftProperty, shapeThumb.GetValue(Canvas.LeftProperty));
                    left.SetValue(Canvas.TopProperty, (double)shapeThumb.GetValue(Canvas.TopProperty)
                        + (double)rec.GetValue(System.Windows.FrameworkElement.HeightProperty) / 2);

                    right.SetValue(Canvas.LeftProperty, (double)shapeThumb.GetValue(Canvas.LeftProperty)
                        + (double)rec.GetValue(System.Windows.FrameworkElement.WidthProperty));
                    right.SetValue(Canvas.TopProperty, (double)shapeThumb.GetValue(Canvas.TopProperty)
                        + (double)rec.GetValue(System.Windows.FrameworkElement.HeightProperty) / 2);

                    bottomLeft.SetValue(Canvas.LeftProperty, shapeThumb.GetValue(Canvas.LeftProperty));
                    bottomLeft.SetValue(Canvas.TopProperty, (double)shapeThumb.GetValue(Canvas.TopProperty)
                        + (double)rec.GetValue(System.Windows.FrameworkElement.HeightProperty));

                    bottom.SetValue(Canvas.LeftProperty, (double)shapeThumb.GetValue(Canvas.LeftProperty)
                        + (double)rec.GetValue(System.Windows.FrameworkElement.WidthProperty) / 2);
                    bottom.SetValue(Canvas.TopProperty, (double)shapeThumb.GetValue(Canvas.TopProperty)
                        + (double)rec.GetValue(System.Windows.FrameworkElement.HeightProperty));

                    bottomRight.SetValue(Canvas.LeftProperty, (double)shapeThumb.GetValue(Canvas.LeftProperty)
                        + (double)rec.GetValue(System.Windows.FrameworkElement.WidthProperty));
                    bottomRight.SetValue(Canvas.TopProperty, (double)shapeThumb.GetValue(Canvas.TopProperty)
                        + (double)rec.GetValue(System.Windows.FrameworkElement.HeightProperty));
                }
            }
            else if (rec is System.Windows.Shapes.Polygon)
            {
                // The polygon path also uses step-wise deltas, sharing pre_H_change and
                // pre_V_change with the line path.
                try
                {
                    double x_move = e.HorizontalChange - pre_H_change;
                    double y_move = e.VerticalChange - pre_V_change;

                    pre_H_change = e.HorizontalChange;
                    pre_V_change = e.VerticalChange;

                    UIElement shapeThumb = drawingLayerCanvas.Children[0];
                    DependencyObject rec2 = VisualTreeHelper.GetChild((drawingLayerCanvas.Children[0] as System.Windows.Controls.Primitives.Thumb), 0);

                    // A new collection is built and assigned, rather than editing points in place,
                    // so all three vertices change in one assignment.
                    PointCollection p = new PointCollection();

                    p.Add(new System.Windows.Point(
                        (rec2 as System.Windows.Shapes.Polygon).Points[0].X + x_move,
                        (rec2 as System.Windows.Shapes.Polygon).Points[0].Y + y_move
                        )
                    );
                    p.Add(new System.Windows.Point(
                        (rec2 as System.Windows.Shapes.Polygon).Points[1].X + x_move,
                        (rec2 as System.Windows.Shapes.Polygon).Points[1].Y + y_move
                        )
                    );
                    p.Add(new System.Windows.Point(
                        (rec2 as System.Windows.Shapes.Polygon).Points[2].X + x_move,
                        (rec2 as System.Windows.Shapes.Polygon).Points[2].Y + y_move
                        )
                    );
                    (rec2 as System.Windows.Shapes.Polygon).Points = p;
                }
                catch(Exception ex){
                    return;
                }
                finally
                {
                    // Moves the vertex handles at indices 1 to 3 onto the polygon's updated
                    // points, even if the move above failed.
                    UIElement shapeThumb = drawingLayerCanvas.Children[0];
                    System.Windows.Controls.Primitives.Thumb top = drawingLayerCanvas.Children[1] as System.Windows.Controls.Primitives.Thumb;
                    System.Windows.Controls.Primitives.Thumb right = drawingLayerCanvas.Children[2] as System.Windows.Controls.Primitives.Thumb;
                    System.Windows.Controls.Primitives.Thumb bottom = drawingLayerCanvas.Children[3] as System.Windows.Controls.Primitives.Thumb;

                    // rec and rec2 are the same Polygon, so these points already include this
                    // event's step.
                    PointCollection p = (rec as System.Windows.Shapes.Polygon).Points;
                    System.Windows.Point pos1 = p[0];
                    System.Windows.Point pos2 = p[1];
                    System.Windows.Point pos3 = p[2];
                    top.SetValue(Canvas.LeftProperty, pos1.X);
                    top.SetValue(Canvas.TopProperty, pos1.Y);
                    right.SetValue(Canvas.LeftProperty, pos2.X);
                    right.SetValue(Canvas.TopProperty, pos2.Y);
                    bottom.SetValue(Canvas.LeftProperty, pos3.X);
                    bottom.SetValue(Canvas.TopProperty, pos3.Y);
                
                }
            }
            
        }
        #endregion       

        #region log
        /// <summary>
        /// Writes the whole current call stack at Debug level, one line per frame with file, line
        /// and method, and only when myNLog exists.
        /// </summary>
        private static void general_log()
        {
            if (myNLog != null)
            {
                // Passing true asks for file and line data; without symbol files these come back
                // empty or zero.
                StackTrace st = new StackTrace(true);
                for (int i = 0; i < st.FrameCount; i++)
                {
                    StackFrame sf = st.GetFrame(i);
                    myNLog.Debug(sf.GetFileName() + " " + sf.GetFileLineNumber() + " "+sf.GetMethod().Name);
                }
            }     
        }
        #endregion
        /// <summary>
        /// Startup sequence for the window covering rect. The order matters: the window's elements
        /// must exist before use, and the window is shown before menus are placed from its actual
        /// size.
        /// </summary>
        private void openAnnotatorApplication(System.Drawing.Rectangle rect)
        {
            general_log();

            // Builds the XAML-declared elements that every later step references.
            InitializeComponent();
            // The WhiteBoard gets the screen rectangle. Its current drawing mode ID and initial
            // whiteboard mode ID are copied to this window and the whiteboard menu.
            whiteBoardForm = new iwb.WhiteBoard(rect);
            now_drawingMode_ID = whiteBoardForm.getDrawingMode_ID();

            whiteboardMenu.now_showWB_ID = whiteBoardForm.getInitialWBMode_ID();
            whiteBoardForm.iwbSetting = iwbSetting;

            whiteBoardForm.ShowInTaskbar = false;

            #region set callback function

            // These delegates let the WhiteBoard call back into this window for the final layer,
            // export dialog, bounded image, cursor, undo/redo state, copy dialog and image
            // retrieval.
            whiteBoardForm.setFinalLayer = new iwb.WhiteBoard.deleSetFinalLayer(SetFinalLayerInWPF);

            whiteBoardForm.openExportAsDialog = new iwb.WhiteBoard.deleOpenExportAsDialog(New_ExportAsDialog);
            whiteBoardForm.open_RectBoundImage = new iwb.WhiteBoard.deleOpen_RectBoundImage(OpenRectBoundImageInCanvas);

            whiteBoardForm.setMainWindowCursor = new iwb.WhiteBoard.deleSetMainWindowCursor(SetMainWindowCursor);

            general_log();
            whiteBoardForm.setUndoRedo_isEnable = new iwb.WhiteBoard.dele_setUndoRedo_isEnable(SetUndoRedo_isEnable);
            whiteBoardForm.showInCopyItemDialog = new iwb.WhiteBoard.dele_showInCopyItemDialog(ShowInDialog_saving);
            whiteBoardForm.getMyImage = new iwb.WhiteBoard.dele_getMyImage(setFormMyImage);

            #endregion set callback function

            #region initialize mask layer

            // The mask canvas starts hidden, with its press, move and release handlers already
            // attached.
            maskCanvas.Visibility = System.Windows.Visibility.Hidden;
            maskCanvas.MouseLeftButtonDown += maskCanvas_MouseLeftButtonDown;
            maskCanvas.MouseMove += maskCanvas_MouseMove;
            maskCanvas.MouseLeftButtonUp += maskCanvas_MouseLeftButtonUp;
            #endregion

            this.Deactivated += new EventHandler(MainWindow_Deactivated);
            this.Activated += new EventHandler(MainWindow_Activated);


            general_log();

            general_log();

            // Each slot gets a frame canvas, named and tagged with its index, and a fresh pen-data
            // record at the same index.
            for (int i = 0; i < frameCanvas.Length; i++)
            {
                frameCanvas[i] = new UC_frameCanvas();
                frameCanvas[i].Name = "frameCanvas_" + i;
                frameCanvas[i].Tag = i;

                previous_pen_data[i] = new FrameMultiPenData();
            }

            // The window is shown before the menu is placed, because the placement below reads
            // ActualWidth and ActualHeight.
            this.Show();

            mainMenu.positionChanged = new UC_SingleCol_MainMenu.dele_positionChanged(recalc_position);
            mainMenu.finishPositionChanged = new UC_SingleCol_MainMenu.dele_finishPositionChanged(finished_moveMenu);
            wpfCanvas.Children.Add(mainMenu);

            // Both values default to 0, and 0 fails the check below, so a missing or unreadable
            // saved position falls back to the default placement.
            int initMenuX = 0, initMenuY = 0;

            // Registry values read as "0" when absent. Any exception, such as a value that is not
            // a number, leaves both coordinates at 0.
            try
            {
                string addr = "HKEY_CURRENT_USER\\Software\\DORMETRO\\" + ProjectInfo.prjName;
                Object menu_x = Microsoft.Win32.Registry.GetValue(addr, "initMenuX", "0");
                Object menu_y = Microsoft.Win32.Registry.GetValue(addr, "initMenuY", "0");

                initMenuX = Convert.ToInt32(menu_x);
                initMenuY = Convert.ToInt32(menu_y);
            }
            catch (Exception ex)
            {
            }

            // The saved position is used only if both coordinates are positive and inside the
            // window. For example, (0, 300) is rejected because X is not greater than 0.
            if (initMenuX > 0 && initMenuY > 0 && initMenuX <= this.ActualWidth && initMenuY <= this.ActualHeight)
            {
                Canvas.SetLeft(mainMenu, initMenuX);
                Canvas.SetTop(mainMenu, initMenuY);
            }
            else
            {
                // With the taskbar on the left or bottom, the menu is shortened by the scaled
                // taskbar width. A left taskbar also pushes the menu's top down by taskBar_width.
                if ((taskBarLocation == TaskBarLocation.LEFT) ||
                    (taskBarLocation == TaskBarLocation.BOTTOM))
                {
                    mainMenu.Height = (this.ActualHeight - taskBar_width / DrawingAppMainWindow.scaleFactor);

                    if (taskBarLocation == TaskBarLocation.LEFT)
                    {
                        System.Windows.Controls.Canvas.SetTop(mainMenu, taskBar_width);
                    }
                    else
                    {
                        Canvas.SetTop(mainMenu, 0f);
                    }
                }
                else
                {
                    mainMenu.Height = (this.ActualHeight);
                    Canvas.SetTop(mainMenu, 0f);
                }

                // Default placement puts the menu's right edge 3 units inside the window. For
                // example, width 1920 and menu width 60 give Left 1857.
                Canvas.SetLeft(mainMenu, this.ActualWidth - (mainMenu.Width + 3));
            }

            mainMenu.modeChange = new UC_SingleCol_MainMenu.dele_modeChange(changeAnnotatorMode);
            mainMenu.menuToolClick = new UC_SingleCol_MainMenu.dele_menuToolClick(toolClick);
            mainMenu.toggleColorPlate = new UC_SingleCol_MainMenu.dele_toggleColorPlate(ToggleColorPlate);
            mainMenu.togglePlate = new UC_SingleCol_MainMenu.dele_togglePlate(TogglePlate);
            mainMenu.setColorPlateVisibility = new UC_SingleCol_MainMenu.dele_SetColorPlateVisibility(SetColorPlateVisibility);
            mainMenu.setMainMenuPosition = new UC_SingleCol_MainMenu.dele_setMainMenuPosition(SetMainMenuPosition);
            mainMenu.snapRecordPlate.snapRecordBtnClick = new UC_SnapRecordPlate.dele_snapRecordBtnClick(useSnapRecordingBtnClick);
            mainMenu.snapRecordPlate.init();
            // Called after the delegates above are assigned, so the menu can use them while it
            // moves.
            SetMainMenuPosition(MainMenuPosition.MainMenu_Left);


            // The color plate sits 26 units below the menu's top and directly right of the menu.
            // The submenu uses the same spot, and the photo viewer sits 135 units down.
            wpfCanvas.Children.Add(mainColorPlate);
            System.Windows.Controls.Canvas.SetTop(mainColorPlate, 26 + Canvas.GetTop(mainMenu));
            System.Windows.Controls.Canvas.SetLeft(mainColorPlate, mainMenu.Width + Canvas.GetLeft(mainMenu));
            mainColorPlate.setColor = new UC_ColorPlate.dele_setColor(SetColor);
            mainColorPlate.brushShapeClick = new UC_ColorPlate.dele_brushShapeClick(brushShapeClick);
            mainColorPlate.setBrushEffect = new UC_ColorPlate.dele_setBrushEffect(SetBrushEffect);
            mainColorPlate.setBrushThickness = new UC_ColorPlate.dele_setBrushThickness(SetBrushThickness);
            mainColorPlate.setTextSize = new UC_ColorPlate.dele_setTextSize(SetTextSize);
            mainColorPlate.setEraserBrushThickness = new UC_ColorPlate.dele_setEraserBrushThickness(SetBrushThickness);
            mainColorPlate.btnClick = new UC_ColorPlate.dele_btnClick(ColorPlateBtnClick);

            
            
            // The stamp plate is added and given its click delegate before init runs.
            wpfCanvas.Children.Add(stampPlate);
            stampPlate.stampBtnClick = new UC_StampPlate.dele_stampBtnClick(useStampObject);
            stampPlate.init();

            wpfCanvas.Children.Add(submenu);
            System.Windows.Controls.Canvas.SetTop(submenu, 26 + Canvas.GetTop(mainMenu));
            System.Windows.Controls.Canvas.SetLeft(submenu, mainMenu.Width + Canvas.GetLeft(mainMenu));
            submenu.Visibility = System.Windows.Visibility.Collapsed;
            submenu.submenuClick = new UC_Submenu2.dele_submenuClick(SubmenuClick);

            wpfCanvas.Children.Add(photoViewer);
            Canvas.SetTop(photoViewer, 135 + Canvas.GetTop(mainMenu));
            Canvas.SetLeft(photoViewer, mainMenu.Width + Canvas.GetLeft(mainMenu));
            photoViewer.Visibility = System.Windows.Visibility.Collapsed;
            photoViewer.importImage = new UC_PhotoViewer.dele_importImage(ImportImage);

            // The whiteboard menu is pinned to the bottom and as wide as the window, so the
            // centring formula gives Left 0.
            wpfCanvas.Children.Add(whiteboardMenu);
            System.Windows.Controls.Canvas.SetBottom(whiteboardMenu, 0);
            whiteboardMenu.Width = (this.Width);
            Canvas.SetLeft(whiteboardMenu, (this.Width - whiteboardMenu.Width) / 2);
            whiteboardMenu.Visibility = System.Windows.Visibility.Collapsed;
            whiteboardMenu.btnClick = new UC_WhiteboardMenu_2.dele_btnClick(WhiteBoardMenu_BtnClick);
            whiteboardMenu.set_wb_background = new UC_WhiteboardMenu_2.dele_set_wb_background(Set_wb_background);
            whiteboardMenu.SetWhiteboardUsing = new UC_WhiteboardMenu_2.dele_setWhiteboardUsing(SetWhiteboardUsing);

            general_log();

            ///載入設定
            loadSetting();

            general_log();

            #region setting mainMenu mode
            // Runs after loadSetting, so the combined layer is built with the loaded settings.
            combineDrawingLayer(null, true);

            // The WhiteBoard gets the same scale factor, converted to float.
            WhiteBoard.scaleFactor = (float)DrawingAppMainWindow.scaleFactor;

            mainMenu.mode = AnnotatorMode.DesktopMode;
            mainMenu.mode = mainMenu.mode;
            #endregion

            // Four empty point lists are created, one per slot of bezierPoint.
            for (int i = 0; i < 4; i++)
                bezierPoint[i] = new List<System.Windows.Point>();

            #region scroll mover ui
            // The mover keeps the screen's aspect ratio. For example, a 1920x1080 rect with width
            // 160 gives height 160 * 1080 / 1920 = 90.
            whiteboardMenu.uc_zoommover.Width = 160;
            whiteboardMenu.uc_zoommover.Height = (whiteboardMenu.uc_zoommover.Width * rect.Height) / (float)rect.Width;
            whiteboardMenu.uc_zoommover.Scaler = screen_canvas_factor;

            whiteboardMenu.uc_zoommover.delegateZoomMover_see_lefttop = new UC_ZoomMover.zoomMover_see_lefttop(scroll_to_left_top);
            // Scrolling the image updates the mover's visible-region marker, and the mover scrolls
            // the image back through scroll_to_left_top.
            finalImageLayerContainer.ScrollChanged += FinalImageLayerContainer_ScrollChanged;
            #endregion
        }

        /// <summary>
        /// Maps the scroll offset to a fraction of the layer size and then onto the mover. For
        /// example, offset 960 on a 3840-wide layer is 0.25, which gives a left margin of 40 in a
        /// 160-wide mover.
        /// </summary>
        private void FinalImageLayerContainer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            System.Windows.Point showPos = new System.Windows.Point(finalImageLayerContainer.HorizontalOffset / finalImageLayer.Width, finalImageLayerContainer.VerticalOffset / finalImageLayer.Height);

            whiteboardMenu.uc_zoommover.visibleRegion.Margin = new Thickness(showPos.X * whiteboardMenu.uc_zoommover.Width, showPos.Y * whiteboardMenu.uc_zoommover.Height, 0, 0);
        }

        /// <summary>
        /// Inverse of the scroll handler: pt is a fraction of the layer size. Both layer containers
        /// scroll to the same offset, so the grid stays aligned with the image.
        /// </summary>
        private void scroll_to_left_top(System.Windows.Point pt)
        {
            finalImageLayerContainer.ScrollToHorizontalOffset(pt.X * finalImageLayer.Width);
            finalImageLayerContainer.ScrollToVerticalOffset(pt.Y * finalImageLayer.Height);
            wb_grid_layerContainer.ScrollToHorizontalOffset(pt.X * finalImageLayer.Width);
            wb_grid_layerContainer.ScrollToVerticalOffset(pt.Y * finalImageLayer.Height);

            // The text-tool canvas is shifted by the negative offset, so text stays over the part
            // of the image it was placed on.
            Canvas.SetLeft(textToolContentContainerCanvas, -pt.X * finalImageLayer.Width);
            Canvas.SetTop(textToolContentContainerCanvas, -pt.Y * finalImageLayer.Height);
        }

        /// <summary>
        /// The window is forced topmost on activation, and on deactivation too, so it stays above
        /// other windows.
        /// </summary>
        private void MainWindow_Activated(object sender, EventArgs e)
        {
            this.Topmost = true;
        }

        #region main menu events

        /// <summary>
        /// The WhiteBoard form is closed before the application shuts down.
        /// </summary>
        void MenuClose(object sender, EventArgs e)
        {
            whiteBoardForm.Close();       
            CloseApplication();
        }

        /// <summary>
        /// The settings delegates are assigned only while uc_Settings is not a child of wpfCanvas.
        /// In either case the dialog is then shown and activated.
        /// </summary>
        void MenuSetting_Click(object sender, EventArgs e)
        {
            if (!wpfCanvas.Children.Contains(uc_Settings))
            {              
                uc_Settings.controlOwner = this;
                uc_Settings.setLanguage = new UC_Settings.deleSetLanguage(SetLanguageDictionary);
                uc_Settings.audio_select_change = new UC_Settings.dele_audio_select_change(SetAudioSelection);
                uc_Settings.updateItem_isSelect = new UC_Settings.dele_updateItem_isSelect(UpdateItem_isSelect);

                uc_Settings.Show();
            }
            uc_Settings.Show();
            uc_Settings.Activate();
        }

        public void SetAudioSelection(string AudioSelectionIndex)
        {         
            iwbSetting.audio_selection_index.MyAudioSelect = AudioSelectionIndex;
        }

        public void UpdateItem_isSelect()
        {
            // The update check runs on a separate STA thread so the network call does not block
            // the UI thread.
            Thread thread=new Thread(appHaveNewerVersion);
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start("Annotator");
        }

        
        /// <summary>
        /// Checks for a newer release and reports the result through uc_Settings. Only the first
        /// release returned is downloaded.
        /// </summary>
        public void appHaveNewerVersion(object appName)
        {
            string addr = "HKEY_CURRENT_USER\\Software\\DORMETRO\\" + ProjectInfo.prjName;
            // A per-install client ID is kept in the registry. A new GUID is created and stored
            // the first time, and the same ID is sent on later checks.
            object clientId = Microsoft.Win32.Registry.GetValue(addr, "guidForUpdate", null);
            if (clientId == null)
            {
                clientId = Guid.NewGuid();
                Microsoft.Win32.Registry.SetValue(addr, "guidForUpdate", Convert.ToString(clientId));
            }

            // The current version is the executing assembly's file version, sent with the request.
            string currentVersion = System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).FileVersion.ToString();
            string type = "msi";

            System.Version os = System.Environment.OSVersion.Version;
            Dictionary<string, string> msg = new Dictionary<string, string>();
            string architecture = string.Empty;

            // The architecture string is built from each processor's AddressWidth, so a width of
            // 64 gives "x64". With several processors, the last one read wins.
            ConnectionOptions options = new ConnectionOptions();
            ManagementScope scope = new ManagementScope("\\\\localhost", options);
            ObjectQuery query = new ObjectQuery("select AddressWidth from Win32_Processor");
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(scope, query))
            using (ManagementObjectCollection results = searcher.Get())
            foreach (ManagementObject mo in results)
            {
                architecture = string.Format("x{0}", mo["AddressWidth"]);
            }

            try
            {
                int productId = 137;
                // The query sends the product ID, current version, package type, platform,
                // architecture, client ID, UI culture name and OS version.
                string url = string.Format(CheckUpdateAPI.Properties.Settings.Default.UpdateApiUrl + "?product_id={0}&version={1}&type={2}&platform={3}&arch={4}&client_id={5}&lang={6}&os_version={7}",
                    productId, currentVersion, type, "windows", architecture, clientId.ToString(), System.Globalization.CultureInfo.CurrentCulture.Name, os.ToString());
                string tmpPath = Path.GetTempPath();

                System.Net.HttpWebRequest httpRequest;
                httpRequest = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(new Uri(url));
                // The request carries an API key header and gives up after 15000 ms. A timeout
                // ends up in the catch below.
                httpRequest.Headers["DORMETRO-API-KEY"] = "YOUR_API_KEY";
                httpRequest.Timeout = 15000;

                using (System.IO.StreamReader sr = new System.IO.StreamReader(((System.Net.HttpWebResponse)httpRequest.GetResponse()).GetResponseStream()))
                {
                    // The response is a JSON array of releases. Each entry is parsed into a string
                    // dictionary that must have "version" and "release_note" keys.
                    List<object> releases = JsonConvert.DeserializeObject<List<object>>(sr.ReadToEnd());

                    // The notes of all returned releases are joined in response order, as version,
                    // a dashed rule, then the note.
                    string releaseNotes = "";
                    for (int i = 0; i < releases.Count; i++)
                    {
                        msg = JsonConvert.DeserializeObject<Dictionary<string, string>>(releases[i].ToString());
                        releaseNotes = releaseNotes + msg["version"] + "\n-----\n" + msg["release_note"] + "\n\n";
                    }

                    // Only the first entry's download_url is fetched, saved into the temp folder
                    // under the URL's file name.
                    if (releases.Count > 0)
                    {
                        msg = JsonConvert.DeserializeObject<Dictionary<string, string>>(releases[0].ToString());

                        using (WebClient client = new WebClient())
                        {
                            string fileURL = msg["download_url"];
                            string fileName = Path.GetFileName(fileURL);

                            client.DownloadFileCompleted += new AsyncCompletedEventHandler(client_DownloadFileCompleted);
                            client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(client_DownloadProgressChanged);

                            Uri fileUri = new Uri(fileURL);
                            // The dictionary is passed as the download's user state, so the
                            // completion handler knows where the file was saved and has the joined
                            // notes.
                            msg["tmpPath"] = tmpPath;
                            msg["fileName2"] = fileName;
                            if (!msg.ContainsKey("total_release_note"))
                                msg.Add("total_release_note", releaseNotes);
                            else
                                msg["total_release_note"] = releaseNotes;

                            client.DownloadFileAsync(fileUri, tmpPath + fileName, msg);
                        }
                    }
                    else
                    {
                        // An empty release list is reported as already up to date.
                        msg["msg"] = "Application is up to date.";
                        SetDownloadComplete(msg);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure in the request, parsing or download start is reported to the
                // settings dialog by its message.
                Console.WriteLine(ex.ToString());
                msg["msg"] = ex.Message;
                SetDownloadComplete(msg);
            }          
        }

        /// <summary>
        /// Unpacks the downloaded package and reports where the extracted file is. isDownloadingNow
        /// is reset on both success and failure.
        /// </summary>
        void client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            ZipStorer zip = null;
            try {
                Dictionary<string, string> msgDIC = e.UserState as Dictionary<string, string>;
                // The temp path and file name come from the user state set before the download
                // started.
                zip = ZipStorer.Open(msgDIC["tmpPath"] + msgDIC["fileName2"], FileAccess.Read);
                List<ZipStorer.ZipFileEntry> dir = zip.ReadCentralDir();

                String itemFileName = "";
                String itemCode = "";
                foreach (ZipStorer.ZipFileEntry entry in dir)
                {
                    // Folder parts of each entry are dropped, so every file is extracted flat into
                    // the temp folder and same-named entries overwrite each other.
                    itemFileName = Path.Combine(msgDIC["tmpPath"], Path.GetFileName(entry.FilenameInZip));

                    itemCode = Path.GetFileName(entry.FilenameInZip);

                    zip.ExtractFile(entry, itemFileName);
                }

                zip.Close();

                // The reported file is the last entry in the archive. For entries
                // "docs/readme.txt" and "setup.msi", it is the temp folder plus "setup.msi".
                msgDIC["exe_filePath"] = msgDIC["tmpPath"] + itemCode;
                msgDIC["msg"] = "download_complete";
                SetDownloadComplete(msgDIC);


                isDownloadingNow = false;
            }
            catch (Exception ec)
            { 
                if (zip != null) zip.Close();
                Console.WriteLine(ec.ToString());
                Dictionary<string, string> info = e.UserState as Dictionary<string, string>;
                // A download error is reported in preference to the exception raised while
                // unpacking.
                info["msg"] = (e.Error ?? ec).Message;
                SetDownloadComplete(info);
                isDownloadingNow = false;
            }
        }

        /// <summary>
        /// Marks a download as running and forwards the percentage to the settings dialog.
        /// </summary>
        void client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            isDownloadingNow = true;
            SetDownloadProgress(e.ProgressPercentage);
        }

        /// <summary>
        /// Both helpers pass their argument straight to the matching uc_Settings method.
        /// </summary>
        private void SetDownloadComplete(object downloadInfo)
        {
            uc_Settings.setDownloadComplete(downloadInfo);
        }

        private void SetDownloadProgress(object downloadInfo)
        {
            uc_Settings.setDownloadProgress(downloadInfo);
        }

        void MenuUpdate_Click(object sender, EventArgs e)
        {
        }
        #endregion
        #region 手寫軟體

        /// <summary>
        /// Applies stored settings to the menu, color plate and settings dialog.
        /// </summary>
        void loadSetting()
        {
            general_log();

            #region 設定記錄器 eraser
            // Each block sets the current brush and the plate mode before applying a stored
            // setting to the plate. The blocks run eraser, text and shape, color 2, then color 1,
            // so COLOR1 is the brush left selected.
            mainMenu.currentBrush = iwb.BRUSH_MODE.ERASE;
            mainColorPlate.colorPlateMode = ColorPlateMode.mode3;
            mainColorPlate.setColorPlate_to_setting(iwbSetting.eraser_transparent);
            mainColorPlate.setColorPlate_to_setting_CustomColor(iwbSetting.custom_color1);
            #endregion

            #region 設定記錄器 shape
            mainMenu.currentBrush = iwb.BRUSH_MODE.SHAPE;
            mainColorPlate.colorPlateMode = ColorPlateMode.textToolMode;
            mainColorPlate.setColorPlate_to_setting(iwbSetting.text);
            mainColorPlate.colorPlateMode = ColorPlateMode.mode2;
            mainColorPlate.setColorPlate_to_setting(iwbSetting.shape);
            #endregion
            #region Color2

            mainColorPlate.colorPlateMode = ColorPlateMode.mode1;
            mainMenu.currentBrush = iwb.BRUSH_MODE.COLOR2;
            mainColorPlate.setColorPlate_to_setting(iwbSetting.color2);
            #endregion

            #region Setting_Color1
            mainColorPlate.colorPlateMode = ColorPlateMode.mode1;
            mainMenu.currentBrush = iwb.BRUSH_MODE.COLOR1;
            mainColorPlate.setColorPlate_to_setting(iwbSetting.color1);
            #endregion

            #region language set
            // The preset language is shown in the settings dialog and also applied to the window.
            uc_Settings.setPresetLang(iwbSetting.language.Lang);
            SetLanguageDictionary(iwbSetting.language.Lang);

            #endregion


            #region audio setting
            // The audio delegate is set before the preset is applied, so choosing the preset can
            // reach SetAudioSelection.
            uc_Settings.audio_select_change = new UC_Settings.dele_audio_select_change(SetAudioSelection);
            uc_Settings.setPresetAudio(iwbSetting.audio_selection_index.MyAudioSelect);

            #endregion


            try
            {
                // broadcastSelect defaults to "broadcastSelect1" when absent. The RTMP address and
                // broadcast resolution are applied only if stored. An exception skips the
                // remaining steps.
                if (settingEX.getSetting("broadcastSelect") == null)
                {
                    settingEX.addSetting("broadcastSelect", "broadcastSelect1");
                }

                if (settingEX.getSetting("rtmpAddrStr") != null)
                {
                    uc_Settings.rtmpAddrStr.Text = settingEX.getSetting("rtmpAddrStr").ToString();
                }

                if (settingEX.getSetting("broadcastResolution") != null)
                {
                    string mBroadcastResolution = settingEX.getSetting("broadcastResolution").ToString();
                    uc_Settings.setBroadcastResolution(mBroadcastResolution);
                }
            }
            catch (Exception ex)
            {
            }
            general_log();
        }

        #endregion

        /// <summary>
        /// Keeps the window topmost even when another window takes focus.
        /// </summary>
        private void MainWindow_Deactivated(object sender, EventArgs e)
        {
            ((Window)sender).Topmost = true;
            

        }

        /// <summary>
        /// Removes every ruler, protractor or compass control from wpfCanvas, matched by its Name.
        /// </summary>
        private void removeTool()
        {
            // The loop runs backwards, so RemoveAt shifts only items that were already checked and
            // none is skipped.
            for (int i = wpfCanvas.Children.Count - 1; i >= 0; i--)
            {
                if (wpfCanvas.Children[i] is System.Windows.Controls.UserControl)
                {
                    if ((wpfCanvas.Children[i] as System.Windows.Controls.UserControl).Name == "ruler" ||
                        (wpfCanvas.Children[i] as System.Windows.Controls.UserControl).Name == "protractor" ||
                        (wpfCanvas.Children[i] as System.Windows.Controls.UserControl).Name == "compass")
                    {
                        wpfCanvas.Children.RemoveAt(i);
                    }
                }
            }
        }
    }
}
