/*
 * Holds the state of a full-screen annotation window and the handlers its menus, mouse and pen
 * input, and tray icon call into. The constructor sizes the window over one screen and notes which
 * edge the taskbar is on. It creates the menu plates, starts a 10 ms timer that drains queued
 * mouse-down and mouse-move events, hooks the window procedure, points the IPC pen callback at
 * this window and shows a tray icon. Left-button-up drains the queue first and then finishes the
 * stroke according to the whiteboard's drawing mode. Mode changes, plate placement, whiteboard
 * pages, file import, the magnifier and the tray menu all act on the shared whiteBoardForm engine
 * and on mainMenu's mode and brush.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using com.dormetro.iw_driver.IPC;
using com.dormetro.windows;
using com.dormetro.wpf_lib;
using iwb;
using NLog;

namespace com.dormetro.annotator
{
    /// <summary>
    /// Snapshot of the pointer taken by the window's mouse handlers.
    /// </summary>
    public class MousePosition
    {
        /// <summary>
        /// Pointer coordinates recorded by the mouse handlers; drain_mouseEventQueue passes this
        /// object unchanged to the down and move handlers.
        /// </summary>
        public int x;
        public int y;
        public bool leftButtonPressed;
    }

    /// <summary>
    /// Kind of a queued mouse event.
    /// </summary>
    public enum MouseEvent
    {
        /// <summary>
        /// drain_mouseEventQueue sends mouseDown to the button-down handler and clears
        /// isClosingToolMouseUp; it sends every other value to the move handler.
        /// </summary>
        mouseDown,
        mouseMove
    }

    /// <summary>
    /// A mouse event waiting in mouseEventQueue.
    /// </summary>
    public class MouseEventAndPoint
    {
        /// <summary>
        /// Only mouseEvent, sender and point are read when the queue is drained; the two argument
        /// objects travel with the entry as given.
        /// </summary>
        public MouseEvent mouseEvent;
        public MouseEventArgs moveArgs;
        public MouseButtonEventArgs buttonArgs;
        public object sender;
        public MousePosition point;

        /// <summary>
        /// Stores the references it is given; which of moveArgs and buttonArgs is filled in is up
        /// to the caller.
        /// </summary>
        public MouseEventAndPoint(MouseEvent mouseEvent, MouseEventArgs moveArgs, MouseButtonEventArgs buttonArgs, object sender, MousePosition point)
        {
            this.mouseEvent = mouseEvent;
            this.moveArgs = moveArgs;
            this.buttonArgs = buttonArgs;
            this.sender = sender;
            this.point = point;
        }
    }

    /// <summary>
    /// Edge of the screen the taskbar sits on.
    /// </summary>
    public enum TaskBarLocation
    {
        /// <summary>
        /// The constructor tests LEFT, TOP and RIGHT in that order and falls back to BOTTOM, so a
        /// screen with no reserved edge also ends up as BOTTOM with width 0.
        /// </summary>
        TOP,
        BOTTOM,
        LEFT,
        RIGHT
    }

    /// <summary>
    /// Constructor, state and the handlers the other parts of DrawingAppMainWindow hand on to.
    /// </summary>
    public partial class DrawingAppMainWindow : CustomWindow
    {
        #region delegates
        /// <summary>
        /// Callback field taking an index into System.Windows.Forms.Screen.AllScreens, the same
        /// kind of value as the constructor's screenNum.
        /// </summary>
        public delegate void dele_reopenOnScreen(int screenNum);
        public dele_reopenOnScreen reopenOnScreen;
        delegate void deleSetFinalLayerInWPF(System.Drawing.Bitmap bmp);
        delegate int dele_in_which_frame(double mouse_X, double mouse_Y);
        /// <summary>
        /// Delegate type used by drawMultiPenData to run multiFrame_penData_dispatcher on the UI
        /// thread through Dispatcher.Invoke.
        /// </summary>
        delegate void dele_multiFrame_penData_dispatcher(MultiPenData penData);
        #endregion

        #region statics
        /// <summary>
        /// Pixels per device-independent unit, set in the constructor as DpiX / 96, so 144 dpi
        /// gives 1.5. The code divides screen pixels by it to get WPF units and multiplies to go
        /// back. Because it is static, every instance uses the value from the most recent
        /// construction.
        /// </summary>
        public static double scaleFactor = 1;
        /// <summary>
        /// Every constructor call replaces both settings objects, while myNLog and ipcServer are
        /// created only when they are still null and are then shared.
        /// </summary>
        public static iwb.Setting iwbSetting;
        public static SettingEX settingEX;
        public static NLog.Logger myNLog;
        private static IPC_Server ipcServer;
        #endregion

        #region controls created in code
        public UC_StampPlate stampPlate;
        private UC_ColorPlate mainColorPlate;
        private UC_Submenu2 submenu;
        private UC_PhotoViewer photoViewer;
        private UC_WhiteboardMenu_2 whiteboardMenu;
        private UC_MessagePrompt messagePrompt;
        private UC_RecordTimer recordTimer;
        private UC_Settings uc_Settings;
        private UC_TrayMenu trayMenu;
        private System.Windows.Forms.NotifyIcon notifyIcon;
        private Image stampPreview;
        private UC_Ruler ruler;
        private UC_Compass compassTool;
        private UC_Magnifier magnifierTool;
        private UC_Spotlight spotlightTool;
        private UC_ScreenShade screenShadeTool;
        private UC_Keyboard virtualKeyboard;
        private UC_RectBoundImage rectBoundImage;
        private UC_RectBoundImage recordingBound;
        private UC_RectBoundImage uc_RectBoundImage;
        /// <summary>
        /// Four frame slots for the multi-pen mode. The constructor dereferences all four right
        /// after openAnnotatorApplication, so each must be non-null by then.
        /// </summary>
        private UC_frameCanvas[] frameCanvas = new UC_frameCanvas[4];
        private List<UC_ImageWindow> listImageWindow = new List<UC_ImageWindow>();
        #endregion

        #region state
        /// <summary>
        /// Drawing engine behind every mode. Left-button-up returns early when it is null, but most
        /// other handlers here dereference it without a check.
        /// </summary>
        private iwb.WhiteBoard whiteBoardForm;
        private string now_drawingMode_ID;
        private AnnotatorMode annotatorMode;
        /// <summary>
        /// Returns the value changeAnnotatorMode stores, while the mouse and grid code read
        /// mainMenu.mode instead.
        /// </summary>
        private AnnotatorMode CurrentAnnotatorMode { get { return annotatorMode; } }
        private BrushShape currentBrushShape;
        private Visibility mainMenu_visibility;
        private ImageSource curr_stamp;
        private Cursor cursorBeforeTool;

        /// <summary>
        /// Per-pointer arrays of four. Index 0 is the pointer used by ordinary mouse drawing, as in
        /// bezierPoint[0] and activeDrawing[0].
        /// </summary>
        private Point[] curPoint = new Point[4];
        private Point[] pointPre = new Point[4];
        private Point[] mouse_down_point = new Point[4];
        private Point[] pen_curPoint = new Point[4];
        private Point[] pen_pointPre = new Point[4];
        private bool[] pen_isDrawing = new bool[4];
        /// <summary>
        /// Each element starts null, and the button-up handlers call bezierPoint[0].Clear(), so
        /// element 0 must be assigned before the first stroke ends.
        /// </summary>
        private List<Point>[] bezierPoint = new List<Point>[4];
        private List<GraphicsPath> multiPenPath = new List<GraphicsPath>();
        private FrameMultiPenData[] previous_pen_data = new FrameMultiPenData[4];
        private System.Windows.Media.Pen stroke_pen;

        /// <summary>
        /// Mouse-down and mouse-move entries waiting here are processed on the Input-priority timer
        /// tick or at the start of left-button-up, whichever comes first.
        /// </summary>
        private Queue<MouseEventAndPoint> mouseEventQueue = new Queue<MouseEventAndPoint>();
        private DispatcherTimer mouseEventTimer;
        private bool isStylusDown;
        private bool haveMoreThanOnePen;
        private bool tmp_stop_mouse_move;
        /// <summary>
        /// Set by a right-button-up on the stamp preview and cleared when a new stamp is chosen in
        /// useStampObject.
        /// </summary>
        private bool tmp_disable_stamp;
        /// <summary>
        /// When true, the next left-button-up is swallowed. The flag resets there or when a queued
        /// mouse-down is drained.
        /// </summary>
        private bool isClosingToolMouseUp;
        private bool isSelectingRegion;
        private bool isMaskMouseDown;
        private Point maskDownPt;
        private SELECT_REGION_STYLE_TYPE selectingRegionStyle;
        private int pen1_move_count;

        private RenderTargetBitmap targetBmp;
        private System.Drawing.Bitmap myImageBmp;
        private int combine_drawing_width;
        private int combine_drawing_height;
        /// <summary>
        /// reDrawGrid multiplies the window size by this to size the grid layer; at 1 the grid
        /// covers exactly the window.
        /// </summary>
        private double screen_canvas_factor = 1;
        private double opacity_factor = 255;
        private double pre_H_change;
        private double pre_V_change;
        /// <summary>
        /// Device-independent units per centimetre: 96 units per inch divided by 2.54 cm per inch,
        /// about 37.8.
        /// </summary>
        private double ruler_unit = 96 / 2.54;
        /// <summary>
        /// Zoom of the magnifier; ChangeMagnifierFactor cycles it 2, 3, 4, then back to 2.
        /// </summary>
        private int magnifier_factor = 2;
        /// <summary>
        /// NaN until the first recalc_position call, which then treats the menu's vertical move as
        /// 0.
        /// </summary>
        private double lastMenuTop = double.NaN;
        /// <summary>
        /// Starts in the user's Personal (documents) folder.
        /// </summary>
        private string save_as_initial_path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        private bool isDownloadingNow;

        private int curr_openOnScreenNum;
        /// <summary>
        /// Set in the constructor from the difference between the screen's bounds and its working
        /// area, in pixels.
        /// </summary>
        private TaskBarLocation taskBarLocation;
        private int taskBar_width;

        private MF_VideoRecording.VideoGenerator mf_vg;
        private bool IsLiveAction;
        private bool isRecordingFirstFrame = true;
        private System.Drawing.Rectangle rec_rect;
        private System.Drawing.Bitmap write_frame_bitmap;
        private System.Drawing.Bitmap live_render_frame_bitmap;
        private System.Drawing.Imaging.BitmapData bitmapdata;
        private DispatcherTimer write_frame_timer;
        private MF_VideoRecording.VideoGenerator.NewScreenFrameCallback CallBackFun;
        /// <summary>
        /// Native handles kept between capture calls; GDI objects made with CreateCompatibleDC or
        /// CreateCompatibleBitmap have to be released with the GDI delete calls.
        /// </summary>
        private IntPtr hDesk, hSrce, hDest, hBmp, hOldBmp;
        #endregion

        #region Win32 declarations of the capture code
        /// <summary>
        /// Sequential layout keeps the field order and sizes matching the Win32 structures these
        /// calls fill in.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct POINT
        {
            public int x;
            public int y;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct CURSORINFO
        {
            /// <summary>
            /// Win32 requires cbSize to be set to the structure's size before GetCursorInfo is
            /// called.
            /// </summary>
            public int cbSize;
            public int flags;
            public IntPtr hCursor;
            public POINT ptScreenPos;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct ICONINFO
        {
            /// <summary>
            /// GetIconInfo creates the hbmMask and hbmColor bitmaps, and the caller has to free
            /// them with DeleteObject.
            /// </summary>
            public bool fIcon;
            public int xHotspot;
            public int yHotspot;
            public IntPtr hbmMask;
            public IntPtr hbmColor;
        }

        /// <summary>
        /// Bit in CURSORINFO.flags that is set while the cursor is visible.
        /// </summary>
        private const int CURSOR_SHOWING = 0x00000001;

        private enum TernaryRasterOperations : uint
        {
            /// <summary>
            /// SRCCOPY copies source pixels unchanged; CAPTUREBLT also takes in windows layered
            /// over the source.
            /// </summary>
            SRCCOPY = 0x00CC0020,
            CAPTUREBLT = 0x40000000
        }

        [DllImport("user32.dll")]
        private static extern bool GetCursorInfo(out CURSORINFO pci);

        [DllImport("user32.dll")]
        private static extern IntPtr CopyIcon(IntPtr hIcon);

        [DllImport("user32.dll")]
        private static extern bool GetIconInfo(IntPtr hIcon, out ICONINFO piconinfo);

        [DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr hIcon);

        [DllImport("user32.dll")]
        private static extern bool DrawIconEx(IntPtr hdc, int xLeft, int yTop, IntPtr hIcon, int cxWidth, int cyHeight, int istepIfAniCur, IntPtr hbrFlickerFreeDraw, int diFlags);

        [DllImport("user32.dll")]
        private static extern IntPtr GetDesktopWindow();

        [DllImport("user32.dll")]
        private static extern IntPtr GetWindowDC(IntPtr hWnd);

        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        [DllImport("gdi32.dll")]
        private static extern IntPtr CreateCompatibleDC(IntPtr hdc);

        [DllImport("gdi32.dll")]
        private static extern IntPtr CreateCompatibleBitmap(IntPtr hdc, int nWidth, int nHeight);

        [DllImport("gdi32.dll")]
        private static extern IntPtr SelectObject(IntPtr hdc, IntPtr hgdiobj);

        [DllImport("gdi32.dll")]
        private static extern bool BitBlt(IntPtr hdc, int nXDest, int nYDest, int nWidth, int nHeight, IntPtr hdcSrc, int nXSrc, int nYSrc, System.Drawing.CopyPixelOperation dwRop);

        /// <summary>
        /// RtlMoveMemory under the name CopyMemory copies count bytes from src to dest.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "RtlMoveMemory")]
        private static extern void CopyMemory(IntPtr dest, IntPtr src, int count);
        #endregion

        public DrawingAppMainWindow(int screenNum)
        {
            curr_openOnScreenNum = screenNum;
            // Indexes the screen list directly, so a screenNum outside the list throws here before
            // any field is set.
            System.Windows.Forms.Screen screen = System.Windows.Forms.Screen.AllScreens[screenNum];
            System.Drawing.Rectangle rect = screen.Bounds;

            if (myNLog == null)
            {
                myNLog = LogManager.GetLogger("-DrawingAppMainWindow-");
            }
            // A Graphics made from a zero window handle reads the screen's DPI; for example, 120
            // dpi gives scaleFactor 1.25.
            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
            {
                scaleFactor = g.DpiX / 96d;
            }
            iwbSetting = new iwb.Setting();
            settingEX = new SettingEX();

            mainMenu = new UC_SingleCol_MainMenu();
            mainMenu.controlOwner = this;
            whiteboardMenu = new UC_WhiteboardMenu_2();
            mainColorPlate = new UC_ColorPlate();
            stampPlate = new UC_StampPlate();
            submenu = new UC_Submenu2();
            photoViewer = new UC_PhotoViewer();
            messagePrompt = new UC_MessagePrompt();
            recordTimer = new UC_RecordTimer();
            uc_Settings = new UC_Settings();
            trayMenu = new UC_TrayMenu();
            stampPreview = new Image();

            // Worked case: bounds 0..1920 by 0..1080 with a working area of 0..1920 by 0..1040
            // fails the first three tests, giving BOTTOM with width 1080 − 1040 = 40.
            if (screen.WorkingArea.Left > screen.Bounds.Left)
            {
                taskBarLocation = TaskBarLocation.LEFT;
                taskBar_width = screen.WorkingArea.Left - screen.Bounds.Left;
            }
            else if (screen.WorkingArea.Top > screen.Bounds.Top)
            {
                taskBarLocation = TaskBarLocation.TOP;
                taskBar_width = screen.WorkingArea.Top - screen.Bounds.Top;
            }
            else if (screen.WorkingArea.Right < screen.Bounds.Right)
            {
                taskBarLocation = TaskBarLocation.RIGHT;
                taskBar_width = screen.Bounds.Right - screen.WorkingArea.Right;
            }
            else
            {
                taskBarLocation = TaskBarLocation.BOTTOM;
                taskBar_width = screen.Bounds.Bottom - screen.WorkingArea.Bottom;
            }

            // Converts the screen's pixel bounds to WPF units, so a 1920×1080 screen at scale 1.5
            // gives a 1280×720 window.
            this.Left = rect.Left / scaleFactor;
            this.Top = rect.Top / scaleFactor;
            this.Width = rect.Width / scaleFactor;
            this.Height = rect.Height / scaleFactor;

            // Has to run before the loop below, which reads every frameCanvas entry.
            openAnnotatorApplication(rect);
            for (int i = 0; i < frameCanvas.Length; i++)
            {
                frameCanvas[i].importFileToFrame = new UC_frameCanvas.dele_ImportFileClick(ImportFileToFrame);
            }

            // Input priority lets queued mouse moves run close to input handling, and the 10 ms
            // interval batches them between ticks.
            mouseEventTimer = new DispatcherTimer(DispatcherPriority.Input);
            mouseEventTimer.Interval = TimeSpan.FromMilliseconds(10);
            mouseEventTimer.Tick += (s, e) => { drain_mouseEventQueue(); };
            mouseEventTimer.Start();

            // Needs the native window to exist here, since WindowInteropHelper.Handle is zero
            // before it is created.
            HwndSource.FromHwnd(new WindowInteropHelper(this).Handle).AddHook(WndProc);

            // The pen callback is static and is reassigned on each construction, so pen data goes
            // to the latest window, while the IPC server is started only once per process.
            RemoteObject.drawMultiPenData = new RemoteObject.deleDrawMultiPenData(drawMultiPenData);
            if (ipcServer == null)
            {
                ipcServer = new IPC_Server();
            }

            trayMenu.action = new UC_TrayMenu.dele_action(trayMenu_action);
            trayMenu.AutoHideDelay = 3;
            notifyIcon = new System.Windows.Forms.NotifyIcon();
            notifyIcon.Icon = System.Drawing.SystemIcons.Application;
            notifyIcon.Text = "Annotator";
            notifyIcon.MouseClick += (s, e) => { showTrayMenu(); };
            notifyIcon.Visible = true;
            // Disposing the NotifyIcon removes it from the notification area, and stopping the
            // timer ends the drain ticks once the window is gone.
            this.Closed += (s, e) => { notifyIcon.Dispose(); mouseEventTimer.Stop(); };
        }

        #region mouse events
        /// <summary>
        /// Dequeues in arrival order until the queue is empty, so entries added while a handler
        /// runs are handled in the same pass.
        /// </summary>
        private void drain_mouseEventQueue()
        {
            while (mouseEventQueue.Count > 0)
            {
                MouseEventAndPoint ep = mouseEventQueue.Dequeue();
                if (ep.mouseEvent == MouseEvent.mouseDown)
                {
                    isClosingToolMouseUp = false;
                    handle_MainWindow_MouseLeftButtonDown(ep.sender, ep.point);
                }
                else
                {
                    handle_MainWindow_MouseMove(ep.sender, ep.point);
                }
            }
        }

        private void MainWindow_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Runs the pending down and move events first, so the stroke is complete before it is
            // finished below.
            drain_mouseEventQueue();
            if (isClosingToolMouseUp)
            {
                isClosingToolMouseUp = false;
                return;
            }
            // No stroke is finished without an engine, or while a screen region is being selected.
            if (whiteBoardForm == null || isSelectingRegion)
            {
                return;
            }
            if (mainMenu.mode != AnnotatorMode.DrawingMode && mainMenu.mode != AnnotatorMode.WhiteBoardMode && mainMenu.mode != AnnotatorMode.MultipenMode)
            {
                return;
            }
            try
            {
                Point up_pt = e.GetPosition(this);
                // With a single pen, the mouse acts as pen 0. The point is turned into pixels, so
                // 100 units at scale 1.5 becomes X = 150. When drawMultiPenData has seen two or
                // more pens, nothing is sent.
                if (mainMenu.mode == AnnotatorMode.MultipenMode)
                {
                    if (!haveMoreThanOnePen)
                    {
                        MultiPenData source_ = new MultiPenData();
                        source_.X = (int)(up_pt.X * scaleFactor);
                        source_.Y = (int)(up_pt.Y * scaleFactor);
                        source_.have_data = true;
                        source_.pen_action = MultiPenData.Pen_Action.PEN_UP;
                        source_.pen_id = 0;
                        multiFrame_penData_dispatcher(source_);
                    }
                    return;
                }
                // In scroll mode only the drag cursor is restored; nothing is drawn.
                if (mainMenu.currentBrush == iwb.BRUSH_MODE.MOVESCROLL)
                {
                    SetMainWindowCursor(iwb.CURSOR_STATUS.SCROLL_DRAG);
                    return;
                }
                if (mainMenu.currentBrush == iwb.BRUSH_MODE.STAMP)
                {
                    // Commits the stamp preview. Its canvas position plus the scroll offsets gives
                    // whiteboard coordinates, so a preview at left 50 with horizontal offset 200
                    // lands at 250. A plain copy then stays visible at the same screen place, and
                    // layout is forced at Render priority so the copy is in place before
                    // combineDrawingLayer runs.
                    if (curr_stamp != null && drawingLayerCanvas.Children.Contains(stampPreview))
                    {
                        double left = Canvas.GetLeft(stampPreview);
                        double top = Canvas.GetTop(stampPreview);
                        drawingLayerCanvas.Children.Remove(stampPreview);
                        whiteBoardForm.AddImage(left + finalImageLayerContainer.HorizontalOffset, top + finalImageLayerContainer.VerticalOffset, ImageAPI.BitmapSourceToBmp(curr_stamp as BitmapSource), stampPreview.Width, stampPreview.Height);

                        Image img = new Image();
                        img.Source = curr_stamp;
                        img.Width = stampPreview.Width;
                        img.Height = stampPreview.Height;
                        drawingLayerCanvas.Children.Add(img);
                        Canvas.SetLeft(img, left);
                        Canvas.SetTop(img, top);
                        this.Dispatcher.Invoke(DispatcherPriority.Render, new Action(() => { this.UpdateLayout(); }));
                        combineDrawingLayer();
                    }
                    return;
                }
                // False means no stroke is in progress for pointer 0, for example after a
                // right-click cancel.
                if (!whiteBoardForm.activeDrawing[0])
                {
                    return;
                }

                // WinForms arguments in whiteboard coordinates: the scroll offsets are added and
                // the sum is truncated to int.
                System.Windows.Forms.MouseEventArgs upArgs = new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 0, (int)(up_pt.X + finalImageLayerContainer.HorizontalOffset), (int)(up_pt.Y + finalImageLayerContainer.VerticalOffset), 0);
                switch (whiteBoardForm.curDrawMode)
                {
                    case iwb.DRAWING_MODE.PEN:
                        // Disappearing ink skips WhiteBoard_MouseUp, so the stroke never reaches
                        // the engine. Its elements are copied into an array and removed from
                        // drawingLayerCanvas before they are added to a new canvas, because a WPF
                        // element can have only one parent. The canvas's start opacity goes into
                        // Tag, and a 100 ms timer receives it along with the disappear time read
                        // from the colour plate.
                        if ((whiteBoardForm.listColor.CurrentBrush.BrushPenStyle & PEN_TYPE.PEN_TYPE_DISAPPEAR) == PEN_TYPE.PEN_TYPE_DISAPPEAR)
                        {
                            UIElement[] tempUIElement = new UIElement[drawingLayerCanvas.Children.Count];
                            drawingLayerCanvas.Children.CopyTo(tempUIElement, 0);
                            drawingLayerCanvas.Children.Clear();
                            Canvas disappearCanvas = new Canvas();
                            for (int i = 0; i < tempUIElement.Length; i++)
                            {
                                disappearCanvas.Children.Add(tempUIElement[i]);
                            }
                            disappearInkLayerCanvas.Children.Add(disappearCanvas);
                            if ((whiteBoardForm.listColor.CurrentBrush.BrushPenStyle & PEN_TYPE.PEN_TYPE_TRANSLUCENT_COLOR) == PEN_TYPE.PEN_TYPE_TRANSLUCENT_COLOR)
                            {
                                disappearCanvas.Opacity = 0.4;
                            }
                            disappearCanvas.Tag = disappearCanvas.Opacity;
                            double disappearTime = mainColorPlate.getDisappearInkTime();
                            var dispatcherTimer = new DispatcherTimer(DispatcherPriority.Render);
                            dispatcherTimer.Tick += (local_sender, local_e) => { dispatcherTimer_Tick(local_sender, local_e, disappearCanvas, disappearTime); };
                            dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 100);
                            dispatcherTimer.Start();
                            whiteBoardForm.activeDrawing[0] = false;
                        }
                        else
                        {
                            // The engine records the stroke, and then the preview layer is merged
                            // into the final image.
                            whiteBoardForm.WhiteBoard_MouseUp(sender, upArgs);
                            combineDrawingLayer(drawingLayerCanvas, true);
                        }
                        // Resets the preview layer and the curve points for pointer 0 so the next
                        // stroke starts empty.
                        drawingLayerCanvas.Children.Clear();
                        drawingLayerCanvas.Opacity = 1d;
                        bezierPoint[0].Clear();
                        break;
                    case iwb.DRAWING_MODE.ERASE:
                        whiteBoardForm.WhiteBoard_MouseUp(sender, upArgs);
                        drawingLayerCanvas.Children.Clear();
                        bezierPoint[0].Clear();
                        break;
                    case iwb.DRAWING_MODE.LINE:
                    case iwb.DRAWING_MODE.CIRCLE:
                    case iwb.DRAWING_MODE.FILL_CIRCLE:
                    case iwb.DRAWING_MODE.RECTANGLE:
                    case iwb.DRAWING_MODE.FILL_RECTANGLE:
                    case iwb.DRAWING_MODE.TRIANGLE:
                    case iwb.DRAWING_MODE.FILL_TRIANGLE:
                        // Shapes stay on the preview layer with their adjustment handles until
                        // MainWindow_ConfirmShape is called elsewhere.
                        whiteBoardForm.activeDrawing[0] = false;
                        show_shape_adjustment_control_pts();
                        break;
                    default:
                        whiteBoardForm.activeDrawing[0] = false;
                        break;
                }
                e.Handled = true;
            }
            catch (Exception)
            {
                general_log();
            }
        }

        /// <summary>
        /// Right-button-up cancels the current stroke: both preview canvases are cleared and
        /// pointer 0 stops drawing. A right-click on the stamp preview also turns stamping off
        /// until a stamp is picked again.
        /// </summary>
        private void DrawingAppMainWindow_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (sender == stampPreview)
            {
                tmp_disable_stamp = true;
            }
            tmp_stop_mouse_move = true;
            drawingLayerCanvas.Children.Clear();
            drawingLayerCanvas_unit.Children.Clear();
            drawingLayerCanvas.Opacity = 1d;
            bezierPoint[0].Clear();
            if (whiteBoardForm != null)
            {
                whiteBoardForm.activeDrawing[0] = false;
            }
            e.Handled = true;
        }
        #endregion

        #region main menu
        /// <summary>
        /// Stores the mode, confirms any pending shape and text, and hides the plates, the
        /// whiteboard menu and the grid; each case then shows only what its mode needs. When the
        /// current brush cannot draw, the drawing and multi-pen modes switch it to colour 1;
        /// whiteboard mode switches only from MOUSE and keeps MOVESCROLL.
        /// </summary>
        private void changeAnnotatorMode(AnnotatorMode annotatorMode)
        {
            this.annotatorMode = annotatorMode;
            MainWindow_ConfirmShape();
            finishAllTextTool();
            hideSomeSubMenu(null);
            whiteboardMenu.Visibility = Visibility.Collapsed;
            wb_grid_layerContainer.Visibility = Visibility.Hidden;
            setVisible_multipen_canvas_and_tool(annotatorMode == AnnotatorMode.MultipenMode);

            switch (annotatorMode)
            {
                case AnnotatorMode.DesktopMode:
                    scroll_to_left_top(new Point(0, 0));
                    whiteBoardForm.MenuSetBkgndMode(BACKGROUND_MODE.DESKTOP);
                    mainMenu.currentBrush = iwb.BRUSH_MODE.MOUSE;
                    toolClick(MenuTool.mouse);
                    break;
                case AnnotatorMode.DrawingMode:
                    scroll_to_left_top(new Point(0, 0));
                    whiteBoardForm.MenuSetBkgndMode(BACKGROUND_MODE.DRAWING);
                    if (mainMenu.currentBrush == iwb.BRUSH_MODE.MOUSE || mainMenu.currentBrush == iwb.BRUSH_MODE.MOVESCROLL)
                    {
                        mainMenu.color_1_Click(null, null);
                    }
                    break;
                case AnnotatorMode.WhiteBoardMode:
                    whiteBoardForm.MenuSetBkgndMode(BACKGROUND_MODE.WHITEBOARD);
                    whiteboardMenu.Visibility = Visibility.Visible;
                    reDrawGrid();
                    if (mainMenu.currentBrush == iwb.BRUSH_MODE.MOUSE)
                    {
                        mainMenu.color_1_Click(null, null);
                    }
                    WhiteBoardMenu_BtnClick(UC_WhiteboardMenu_Btn.REFRESH_THUMB);
                    break;
                case AnnotatorMode.MultipenMode:
                    scroll_to_left_top(new Point(0, 0));
                    whiteBoardForm.MenuSetBkgndMode(BACKGROUND_MODE.MULTI_SINGLE_PEN);
                    if (mainMenu.currentBrush == iwb.BRUSH_MODE.MOUSE || mainMenu.currentBrush == iwb.BRUSH_MODE.MOVESCROLL)
                    {
                        mainMenu.color_1_Click(null, null);
                    }
                    // Places the first two frames side by side at half width each, so a window
                    // 1280 wide gives two frames 640 wide, the second at left 640. A frame that is
                    // already present is left where it is.
                    for (int i = 0; i < 2; i++)
                    {
                        if (!frameCanvasAll.Children.Contains(frameCanvas[i]))
                        {
                            frameCanvas[i].Width = this.ActualWidth / 2;
                            frameCanvas[i].Height = this.ActualHeight;
                            frameCanvasAll.Children.Add(frameCanvas[i]);
                            Canvas.SetLeft(frameCanvas[i], i * this.ActualWidth / 2);
                            Canvas.SetTop(frameCanvas[i], 0d);
                        }
                    }
                    windowOpacity.Opacity = 0.01;
                    receive_event_layer.Visibility = Visibility.Visible;
                    break;
            }
        }

        /// <summary>
        /// The other plates are hidden only when uc is about to be shown; hiding uc leaves the
        /// others unchanged.
        /// </summary>
        private void TogglePlate(UserControl uc)
        {
            if (uc.Visibility != Visibility.Visible)
            {
                hideSomeSubMenu(uc);
            }
            toggleUI_Visibility(uc);
        }

        private void SetColorPlateVisibility(Visibility visi)
        {
            mainColorPlate.Visibility = visi;
        }

        /// <summary>
        /// Hiding the menu also hides every plate; showing it places the plates beside it again.
        /// </summary>
        private void SetMainMenuPosition(iwb.MainMenuPosition mmpos)
        {
            mainMenu.MainMenuPosition = mmpos;
            if (mmpos == iwb.MainMenuPosition.MainMenu_NotShown)
            {
                hideSomeSubMenu(null);
                mainMenu.Visibility = Visibility.Hidden;
            }
            else
            {
                mainMenu.Visibility = Visibility.Visible;
                recalc_position();
            }
        }

        /// <summary>
        /// Plates go to the left of the menu when the menu's centre is right of the window's
        /// centre. For example, in a window 1280 wide, a menu at left 1100 and 60 wide has centre
        /// 1130 &gt; 640, so a plate 300 wide gets left 800. Plates with a set Top move by the same
        /// amount the menu moved since the last call: a move from 100 to 160 shifts them 60.
        /// </summary>
        private void recalc_position()
        {
            double menuLeft = Canvas.GetLeft(mainMenu);
            double menuTop = Canvas.GetTop(mainMenu);
            bool plateOnLeft = menuLeft + mainMenu.Width / 2 > this.ActualWidth / 2;
            double dy = double.IsNaN(lastMenuTop) ? 0 : menuTop - lastMenuTop;
            lastMenuTop = menuTop;

            // a plate's root is a Canvas (0 wide): its width is that of what it holds, once laid out
            UpdateLayout();
            foreach (UserControl plate in new UserControl[] { mainColorPlate, stampPlate, submenu, photoViewer })
            {
                Rect content = VisualTreeHelper.GetDescendantBounds(plate);
                // Without an explicit Width, the right edge of the laid-out content is used as the
                // width, or 0 when the plate has no content.
                double plateWidth = double.IsNaN(plate.Width) ? (content.IsEmpty ? 0 : content.Right) : plate.Width;
                Canvas.SetLeft(plate, plateOnLeft ? menuLeft - plateWidth : menuLeft + mainMenu.Width);
                double plateTop = Canvas.GetTop(plate);
                if (!double.IsNaN(plateTop))
                {
                    Canvas.SetTop(plate, plateTop + dy);
                }
            }
            mainMenu.recorrect_triangle(plateOnLeft ? "right" : "left");
        }

        /// <summary>
        /// Clamps the menu inside the window, so a left of 1250 for a menu 60 wide in a window 1280
        /// wide becomes 1220, and negative values become 0. If the menu is larger than the window,
        /// the outer Max keeps it at 0.
        /// </summary>
        private void finished_moveMenu()
        {
            double left = Math.Max(0, Math.Min(Canvas.GetLeft(mainMenu), this.ActualWidth - mainMenu.ActualWidth));
            double top = Math.Max(0, Math.Min(Canvas.GetTop(mainMenu), this.ActualHeight - mainMenu.menuPanel.ActualHeight));
            Canvas.SetLeft(mainMenu, left);
            Canvas.SetTop(mainMenu, top);
            recalc_position();
        }

        /// <summary>
        /// Passing null hides all five plates; otherwise every plate except uc is hidden.
        /// </summary>
        private void hideSomeSubMenu(UserControl uc)
        {
            foreach (UserControl plate in new UserControl[] { mainColorPlate, stampPlate, submenu, photoViewer, mainMenu.snapRecordPlate })
            {
                if (plate != uc)
                {
                    plate.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Uses Hidden rather than Collapsed, and it recomputes plate positions only when showing.
        /// </summary>
        private void toggleUI_Visibility(UIElement uie)
        {
            if (uie.Visibility == Visibility.Visible)
            {
                uie.Visibility = Visibility.Hidden;
            }
            else
            {
                uie.Visibility = Visibility.Visible;
                recalc_position();
            }
        }

        /// <summary>
        /// Live and record buttons use the same record tool. IsLiveAction can only change while no
        /// recording is running, so a second click during a recording keeps the mode it started
        /// with. Unknown names only close the plate.
        /// </summary>
        private void useSnapRecordingBtnClick(object btn)
        {
            mainMenu.snapRecordPlate.Visibility = Visibility.Hidden;
            switch (btn as string)
            {
                case "snapFullBtn":
                    toolClick(MenuTool.snap, "snapFull");
                    break;
                case "snapAreaBtn":
                    toolClick(MenuTool.snap, "snapArea");
                    break;
                case "recordFullBtn":
                case "liveFullBtn":
                    if (!whiteBoardForm.now_recording_screen)
                    {
                        IsLiveAction = (btn as string) == "liveFullBtn";
                    }
                    toolClick(MenuTool.record, "recordFull");
                    break;
                case "recordAreaBtn":
                case "liveAreaBtn":
                    if (!whiteBoardForm.now_recording_screen)
                    {
                        IsLiveAction = (btn as string) == "liveAreaBtn";
                    }
                    toolClick(MenuTool.record, "recordArea");
                    break;
            }
        }

        private void showSubmenu(SubmenuToolMode mode, UIElement menuBtn)
        {
            // Clicking the button for the mode already shown closes the submenu.
            if (submenu.Visibility == Visibility.Visible && submenu.getToolMode() == mode)
            {
                hideSomeSubMenu(null);
                return;
            }
            submenu.setToolMode(mode);
            submenu.Visibility = Visibility.Visible;
            hideSomeSubMenu(submenu);
            recalc_position();
            // Aligns the submenu with its button: the screen-pixel distance from the menu's top to
            // the button is turned into units and added to the menu's Top. For example, 300 pixels
            // at scale 1.5 gives 200 more than the menu's Top.
            Canvas.SetTop(submenu, (menuBtn.PointToScreen(new Point(0, 0)).Y - this.mainMenu.PointToScreen(new Point(0, 0)).Y) / scaleFactor + Canvas.GetTop(mainMenu));
        }

        private void SubmenuClick(UC_Submenu2.submenuClickType sct)
        {
            switch (sct)
            {
                case UC_Submenu2.submenuClickType.ruler:
                    AddRuler();
                    break;
                case UC_Submenu2.submenuClickType.protractor:
                    AddProtractor();
                    break;
                case UC_Submenu2.submenuClickType.shade:
                    AddScreenShade();
                    break;
                case UC_Submenu2.submenuClickType.spotlight:
                    AddSpotlight();
                    break;
                case UC_Submenu2.submenuClickType.snapFull:
                    setToolVisibility(false);
                    // Hides the tools and forces a Render-priority layout so they are off screen
                    // before the full-screen capture; they are shown again once it returns.
                    this.Dispatcher.Invoke(DispatcherPriority.Render, new Action(() => { this.UpdateLayout(); }));
                    whiteBoardForm.snapFull(System.Windows.Forms.Screen.AllScreens[curr_openOnScreenNum].Bounds);
                    setToolVisibility(true);
                    break;
                case UC_Submenu2.submenuClickType.snapArea:
                    // The tools stay hidden through the region selection; resetMaskCanvas shows
                    // them again afterwards.
                    setToolVisibility(false);
                    Start_select_region(iwb.SELECT_REGION_STYLE_TYPE.CAPTURE_TOOL_TYPE);
                    break;
            }
        }
        #endregion

        #region colour plate and stamp plate
        /// <summary>
        /// The setter pushes the colour to the menu and the engine, stores it in the setting slot
        /// that matches the current brush, and always saves. The text check comes before the plain
        /// shape check, so text-tool colour changes never touch the shape colour.
        /// </summary>
        private SolidColorBrush ColorBrush
        {
            get { return mainMenu.ColorBrush; }
            set
            {
                mainMenu.ColorBrush = value;
                System.Drawing.Color color = ImageAPI.wpfColor_to_winFromColor(value.Color);
                whiteBoardForm.setColor(color);
                if (mainMenu.currentBrush == iwb.BRUSH_MODE.COLOR1)
                {
                    iwbSetting.color1.Color = color;
                }
                else if (mainMenu.currentBrush == iwb.BRUSH_MODE.COLOR2)
                {
                    iwbSetting.color2.Color = color;
                }
                else if (mainMenu.currentBrush == iwb.BRUSH_MODE.SHAPE && mainColorPlate.colorPlateMode == ColorPlateMode.textToolMode)
                {
                    iwbSetting.text.Color = color;
                    refreshTextToolEffect();
                }
                else if (mainMenu.currentBrush == iwb.BRUSH_MODE.SHAPE)
                {
                    iwbSetting.shape.Color = color;
                    if (compassTool != null && compassTool.Visibility == Visibility.Visible)
                    {
                        SetCompassPen(color);
                    }
                }
                iwbSetting.Save();
            }
        }

        /// <summary>
        /// Any pending shape is confirmed before the draw mode changes. Text and compass are not
        /// saved as the default shape, and the compass sets the engine to draw nothing itself.
        /// </summary>
        private void brushShapeClick(BrushShape bs)
        {
            MainWindow_ConfirmShape();
            currentBrushShape = bs;
            mainMenu.currentBrushShape = bs;
            switch (bs)
            {
                case BrushShape.line:
                    whiteBoardForm.curDrawMode = iwb.DRAWING_MODE.LINE;
                    break;
                case BrushShape.oval:
                    whiteBoardForm.curDrawMode = iwb.DRAWING_MODE.CIRCLE;
                    break;
                case BrushShape.rect:
                    whiteBoardForm.curDrawMode = iwb.DRAWING_MODE.RECTANGLE;
                    break;
                case BrushShape.triangle:
                    whiteBoardForm.curDrawMode = iwb.DRAWING_MODE.TRIANGLE;
                    break;
                case BrushShape.fillOval:
                    whiteBoardForm.curDrawMode = iwb.DRAWING_MODE.FILL_CIRCLE;
                    break;
                case BrushShape.fillRect:
                    whiteBoardForm.curDrawMode = iwb.DRAWING_MODE.FILL_RECTANGLE;
                    break;
                case BrushShape.fillTriangle:
                    whiteBoardForm.curDrawMode = iwb.DRAWING_MODE.FILL_TRIANGLE;
                    break;
                case BrushShape.text:
                    whiteBoardForm.curDrawMode = iwb.DRAWING_MODE.TEXT;
                    break;
                case BrushShape.drawCompass:
                    whiteBoardForm.curDrawMode = iwb.DRAWING_MODE.NONE;
                    AddCompass();
                    SetCompassPen(whiteBoardForm.currentBrushColor);
                    break;
            }
            if (bs != BrushShape.text && bs != BrushShape.drawCompass)
            {
                iwbSetting.shape.DrawShape = whiteBoardForm.curDrawMode;
                iwbSetting.Save();
            }
            if (mainMenu.currentBrush == iwb.BRUSH_MODE.SHAPE)
            {
                mainMenu.refreshShapeIcon(ImageAPI.winFromColor_to_wpfColor(whiteBoardForm.currentBrushColor));
            }
        }

        private void useStampObject(object btn)
        {
            // The chosen stamp image is carried in the clicked button's Tag.
            curr_stamp = (btn as Button).Tag as ImageSource;
            tmp_disable_stamp = false;
            if (stampPlate.plateMode == UC_StampPlate.StampPlateMode.float_mode)
            {
                stampPlate.Visibility = Visibility.Hidden;
            }
        }
        #endregion

        #region whiteboard menu
        /// <summary>
        /// Every button, including REFRESH_THUMB with no case of its own, ends by saving the
        /// current thumbnail and rebuilding the thumbnail list. Each page is keyed by BkgndNum,
        /// which has to be unique for Dictionary.Add, and a missing thumbnail is replaced by a 1×1
        /// bitmap.
        /// </summary>
        private void WhiteBoardMenu_BtnClick(UC_WhiteboardMenu_Btn btnType)
        {
            MainWindow_ConfirmShape();
            finishAllTextTool();
            int showIndex = whiteboardMenu.now_showIndex;
            switch (btnType)
            {
                case UC_WhiteboardMenu_Btn.ADD:
                    whiteBoardForm.addNewWhiteboard();
                    // A new page is appended, so its index is the list count minus one.
                    showIndex = whiteBoardForm.getPureWhiteboardList().Count - 1;
                    scroll_to_left_top(new Point(0, 0));
                    break;
                case UC_WhiteboardMenu_Btn.REMOVE:
                    showIndex = whiteBoardForm.removeWhiteboard();
                    reDrawGrid();
                    break;
                case UC_WhiteboardMenu_Btn.QUICK_REMOVE:
                    // Removes the checked pages from the highest index down, so each removal
                    // leaves the lower indexes still to be removed unchanged; for example, checked
                    // 1 and 3 removes 3 and then 1.
                    foreach (int index in whiteboardMenu.getCheckedList().Cast<int>().OrderByDescending(i => i))
                    {
                        whiteBoardForm.setWhiteboardUsing(index);
                        showIndex = whiteBoardForm.removeWhiteboard();
                    }
                    whiteboardMenu.thumbPanel.Children.Clear();
                    reDrawGrid();
                    break;
                case UC_WhiteboardMenu_Btn.IMPORT:
                    Microsoft.Win32.OpenFileDialog ofd = new Microsoft.Win32.OpenFileDialog();
                    ofd.Filter = "Annotator files (*.iwa)|*.iwa";
                    ofd.InitialDirectory = whiteBoardForm.open_file_initial_folder;
                    if (ofd.ShowDialog() == true)
                    {
                        Open_IWA_File(ofd.FileName);
                    }
                    break;
                case UC_WhiteboardMenu_Btn.EXPORT:
                    whiteBoardForm.exportWhiteboard();
                    break;
            }

            whiteBoardForm.SaveBitmap2Thumbnail();
            Dictionary<string, System.Drawing.Bitmap> listBmp = new Dictionary<string, System.Drawing.Bitmap>();
            foreach (IWBBackground wb in whiteBoardForm.getPureWhiteboardList())
            {
                listBmp.Add(wb.BkgndNum.ToString(), wb.Thumbnail ?? new System.Drawing.Bitmap(1, 1));
            }
            whiteboardMenu.refreshThumb(listBmp, showIndex);
        }

        private void Set_wb_background(object wb_bg)
        {
            // The boxed value has to be an iwb.BACKGROUND_TYPE, or the cast throws.
            whiteBoardForm.setCurWhiteboardType((iwb.BACKGROUND_TYPE)wb_bg);
            reDrawGrid();
        }

        private void SetWhiteboardUsing(int wb_index)
        {
            MainWindow_ConfirmShape();
            finishAllTextTool();
            // Saves the thumbnail of the page being left before switching away from it.
            whiteBoardForm.SaveBitmap2Thumbnail();
            whiteBoardForm.setWhiteboardUsing(wb_index);
            whiteboardMenu.now_showIndex = wb_index;
            reDrawGrid();
            WhiteBoardMenu_BtnClick(UC_WhiteboardMenu_Btn.REFRESH_THUMB);
        }

        private void reDrawGrid()
        {
            wb_grid_layer.Width = this.ActualWidth * screen_canvas_factor;
            wb_grid_layer.Height = this.ActualHeight * screen_canvas_factor;
            Color bgColor = Colors.White;
            // Types with no case here, such as GRID, keep the white background.
            switch (whiteBoardForm.getCurWhiteboardType())
            {
                case iwb.BACKGROUND_TYPE.yellow: bgColor = Color.FromRgb(255, 242, 170); break;
                case iwb.BACKGROUND_TYPE.black: bgColor = Color.FromRgb(34, 34, 34); break;
                case iwb.BACKGROUND_TYPE.blue: bgColor = Color.FromRgb(190, 220, 255); break;
                case iwb.BACKGROUND_TYPE.gray: bgColor = Color.FromRgb(200, 200, 200); break;
                case iwb.BACKGROUND_TYPE.red: bgColor = Color.FromRgb(255, 200, 200); break;
                case iwb.BACKGROUND_TYPE.green: bgColor = Color.FromRgb(30, 80, 50); break;
                case iwb.BACKGROUND_TYPE.orange: bgColor = Color.FromRgb(255, 215, 170); break;
                case iwb.BACKGROUND_TYPE.brown: bgColor = Color.FromRgb(150, 110, 80); break;
            }
            if (whiteBoardForm.getCurWhiteboardType() == iwb.BACKGROUND_TYPE.GRID)
            {
                // Absolute viewport units keep each grid cell 40 by 40 units with a 1-unit light
                // gray border, whatever the layer's size.
                GeometryDrawing cell = new GeometryDrawing(new SolidColorBrush(bgColor), new System.Windows.Media.Pen(new SolidColorBrush(Colors.LightGray), 1), new RectangleGeometry(new Rect(0, 0, 40, 40)));
                wb_grid_layer.Background = new DrawingBrush(cell) { TileMode = TileMode.Tile, Viewport = new Rect(0, 0, 40, 40), ViewportUnits = BrushMappingMode.Absolute };
            }
            else
            {
                wb_grid_layer.Background = new SolidColorBrush(bgColor);
            }
            wb_grid_layerContainer.Visibility = mainMenu.mode == AnnotatorMode.WhiteBoardMode ? Visibility.Visible : Visibility.Hidden;
            // Layout is updated before scrolling so the grid has its new size, and it then takes
            // the drawing layer's offsets to stay aligned with it.
            wb_grid_layerContainer.UpdateLayout();
            wb_grid_layerContainer.ScrollToHorizontalOffset(finalImageLayerContainer.HorizontalOffset);
            wb_grid_layerContainer.ScrollToVerticalOffset(finalImageLayerContainer.VerticalOffset);
        }

        private void ImportImage(string filePath, iwb.BACKGROUND_MODE toWhichMode)
        {
            System.Drawing.Bitmap bmp;
            System.Drawing.Point location;
            whiteBoardForm.ReCalculateBitmap(filePath, out bmp, out location);
            // Whiteboard imports switch to whiteboard mode and open the image as a movable bound
            // image at the position ReCalculateBitmap computed; any other mode places it on the
            // desktop.
            if (toWhichMode == iwb.BACKGROUND_MODE.WHITEBOARD)
            {
                if (mainMenu.mode != AnnotatorMode.WhiteBoardMode)
                {
                    mainMenu.mode = AnnotatorMode.WhiteBoardMode;
                }
                OpenRectBoundImageInCanvas(bmp, location.X, location.Y, bmp.Width, bmp.Height);
            }
            else
            {
                AddPicture2Desktop(bmp);
            }
        }

        private void ImportFileToFrame(AnnotatorMode target = AnnotatorMode.WhiteBoardMode, object frameID = null)
        {
            Microsoft.Win32.OpenFileDialog ofd = new Microsoft.Win32.OpenFileDialog();
            ofd.Filter = "Image files (*.jpg;*.png;*.bmp)|*.jpg;*.jpeg;*.png;*.bmp";
            if (ofd.ShowDialog() == true)
            {
                System.Drawing.Bitmap bmp;
                System.Drawing.Point location;
                whiteBoardForm.ReCalculateBitmap(ofd.FileName, out bmp, out location);
                // frameID has to be a boxed int from 0 to 3; the image is placed 20 units from the
                // frame's top-left corner.
                OpenRectBoundImageInCanvas(bmp, 20, 20, bmp.Width, bmp.Height, frameCanvas[(int)frameID].totalCanvas);
            }
        }

        /// <summary>
        /// Opens an .iwa file: one whiteboard (version 1 and 1.1) into the current whiteboard page,
        /// a multi-pen board (version 2) into the frames of the multi-pen mode.
        /// </summary>
        public void Open_IWA_File(string filePath)
        {
            object boardData = AnnotatorFileIO.open_IWA_File(filePath);
            Dictionary<string, object> dictData = boardData as Dictionary<string, object>;
            // An array of undo lists marks a multi-pen board. Its dictionary also has to hold
            // "bgImage" as an object array with an entry for each frame.
            if (dictData != null && dictData["UndoRedo"] is List<UndoRedo>[])
            {
                List<UndoRedo>[] undoRedoLists = dictData["UndoRedo"] as List<UndoRedo>[];
                mainMenu.mode = AnnotatorMode.MultipenMode;
                // Loads at most as many frames as both the file and frameCanvas hold.
                for (int i = 0; i < undoRedoLists.Length && i < frameCanvas.Length; i++)
                {
                    frameCanvas[i].listGraphics.SetShapeList(0, undoRedoLists[i]);
                    // Puts the undo position at the end of the loaded list.
                    frameCanvas[i].currStep_doList = undoRedoLists[i].Count;
                    // The bitmap is sized in pixels, so a frame 640 units wide at scale 1.5 gives
                    // 960. The background image is stretched over it first, and the frame's shapes
                    // are drawn on top.
                    using (System.Drawing.Bitmap bmp = new System.Drawing.Bitmap((int)(frameCanvas[i].Width * scaleFactor), (int)(frameCanvas[i].Height * scaleFactor)))
                    {
                        System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bmp);
                        if ((dictData["bgImage"] as object[])[i] is System.Drawing.Image)
                        {
                            g.DrawImage((dictData["bgImage"] as object[])[i] as System.Drawing.Image, 0, 0, bmp.Width, bmp.Height);
                        }
                        iwb.WhiteBoard.DrawIWBGraphicsEX(ref g, undoRedoLists[i]);
                        g.Dispose();
                        frameCanvas[i].setFinalBmp(bmp);
                    }
                    frameCanvas[i].refreshToolIcon();
                }
                return;
            }
            // A file that could not be read leaves the current mode and boards untouched.
            if (boardData == null)
            {
                return;
            }
            mainMenu.mode = AnnotatorMode.WhiteBoardMode;
            // The dictionary form can carry a background type, while a plain list carries only the
            // drawing steps.
            if (dictData != null)
            {
                whiteBoardForm.load_UndoRedoList_to_Program(dictData["UndoRedo"] as List<UndoRedo>);
                if (dictData.ContainsKey("whiteboard_bg_type"))
                {
                    Set_wb_background(dictData["whiteboard_bg_type"]);
                }
            }
            else
            {
                whiteBoardForm.load_UndoRedoList_to_Program(boardData as List<UndoRedo>);
            }
        }
        #endregion

        #region tools
        /// <summary>
        /// Ends region selection, hides the guide lines and border, shows the tools again and
        /// restores the brush that was in use before.
        /// </summary>
        private void resetMaskCanvas()
        {
            finish_selectingRegion();
            this.verticalLine.Visibility = this.horizontalLine.Visibility = this.rectBorder.Visibility = Visibility.Hidden;
            setToolVisibility(true);
            restoreCurrentBrush();
        }

        private void CancelRecRect()
        {
            if (recordingBound != null && wpfCanvas.Children.Contains(recordingBound))
            {
                wpfCanvas.Children.Remove(recordingBound);
            }
            if (wpfCanvas.Children.Contains(messagePrompt))
            {
                wpfCanvas.Children.Remove(messagePrompt);
            }
            resetMaskCanvas();
        }

        private void refresh_magnifier()
        {
            System.Windows.Controls.Primitives.Thumb circle = magnifierTool.spotlightCircle;
            // Captures a region factor times smaller, centred in the circle, so a circle 200 wide
            // at factor 2 gives a region 100 wide starting 50 in. Sizes are kept to at least 1
            // pixel because a Bitmap cannot have zero size.
            double width = circle.Width / magnifier_factor;
            double height = circle.Height / magnifier_factor;
            double left = Canvas.GetLeft(circle) + (circle.Width - width) / 2;
            double top = Canvas.GetTop(circle) + (circle.Height - height) / 2;

            int pxWidth = Math.Max(1, (int)(width * scaleFactor));
            int pxHeight = Math.Max(1, (int)(height * scaleFactor));
            using (System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(pxWidth, pxHeight))
            {
                using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bmp))
                {
                    // The screen capture works in pixels, so the window position plus the local
                    // offset is multiplied by scaleFactor.
                    g.CopyFromScreen((int)((this.Left + left) * scaleFactor), (int)((this.Top + top) * scaleFactor), 0, 0, new System.Drawing.Size(pxWidth, pxHeight));
                }
                magnifierTool.setImage(ImageAPI.BitmapToBitmapImage(bmp));
            }
        }

        private void ChangeMagnifierFactor()
        {
            // 2 goes to 3, 3 to 4, and 4 or more back to 2.
            magnifier_factor = magnifier_factor >= 4 ? 2 : magnifier_factor + 1;
            refresh_magnifier();
        }
        #endregion

        #region pen driver and tray menu
        private void drawMultiPenData(MultiPenData[] penData)
        {
            // Counted before any data is dispatched, so the single-pen mouse path in
            // left-button-up can see whether two or more pens are active.
            haveMoreThanOnePen = penData.Count(p => p != null && p.have_data) > 1;
            foreach (MultiPenData pd in penData)
            {
                if (pd != null && pd.have_data)
                {
                    // Dispatcher.Invoke runs each pen's data on the UI thread and waits for it
                    // before moving to the next.
                    this.Dispatcher.Invoke(new dele_multiFrame_penData_dispatcher(multiFrame_penData_dispatcher), DispatcherPriority.Normal, pd);
                }
            }
        }

        private void showTrayMenu()
        {
            // The cursor position is in pixels. Show and UpdateLayout come first so ActualWidth
            // and ActualHeight are valid, and the menu's bottom-right corner is then placed at the
            // cursor.
            System.Drawing.Point pos = System.Windows.Forms.Cursor.Position;
            trayMenu.Show();
            trayMenu.UpdateLayout();
            trayMenu.Left = pos.X / scaleFactor - trayMenu.ActualWidth;
            trayMenu.Top = pos.Y / scaleFactor - trayMenu.ActualHeight;
            trayMenu.Topmost = true;
            trayMenu.Activate();
        }

        private void trayMenu_action(string menuAction)
        {
            // Strings not listed are ignored; show_Toolbar always puts the menu on the left.
            switch (menuAction)
            {
                case "quit":
                    MenuClose(trayMenu, EventArgs.Empty);
                    break;
                case "setting":
                    MenuSetting_Click(trayMenu, EventArgs.Empty);
                    break;
                case "show_Toolbar":
                    SetMainMenuPosition(iwb.MainMenuPosition.MainMenu_Left);
                    break;
                case "hide_Toolbar":
                    SetMainMenuPosition(iwb.MainMenuPosition.MainMenu_NotShown);
                    break;
            }
        }
        #endregion
    }
}
