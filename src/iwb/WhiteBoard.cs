/*
 * Implements a drawing surface that records pen strokes, erasing, shapes, arcs and pasted images
 * as undoable shapes for each whiteboard page, and renders them into one shared bitmap, myImage.
 * The mouse handlers collect GraphicsPath segments during a drag and turn them into an IWBShape on
 * mouse-up, which is stored in listGraphics under the current background's BkgndNum. Undo, page
 * switching, loading and export rebuild a bitmap by replaying a page's list through the static
 * DrawIWBGraphicsEX. Each change to myImage reaches the host only through SetMainImage and the
 * setFinalLayer delegate, and button state reaches it through setUndoRedo_isEnable. The host must
 * assign the delegates these paths call before using them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Drawing.Drawing2D;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using System.Collections;
using System.Diagnostics;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.InteropServices;
using System.Threading;

namespace iwb
{
    /// <summary>
    /// A child window: TopLevel is turned off in the constructor and the size comes from the
    /// rectangle passed in. The fields below hold per-drag state shared by the three mouse
    /// handlers, so a stroke needs MouseDown, then any number of MouseMove calls, then MouseUp, in
    /// that order.
    /// </summary>
    public class WhiteBoard : Form
    {
        #region WORKAROUND
        /// <summary>
        /// Serialises the single-shape renderer, which reads and writes the static stroke_pen
        /// through CalculateBezierPointEX, so two replays on different threads cannot interleave
        /// width updates.
        /// </summary>
        private static readonly Object lockObj = new Object();
        /// <summary>
        /// Fully transparent colour that the renderer compares by ARGB value. A pen or brush of
        /// exactly this colour is drawn with SourceCopy, so it replaces pixels with transparency
        /// instead of blending. CLEARALL entries clear to it.
        /// </summary>
        static Color eraser_transparentColor = Color.FromArgb(0, Color.Transparent);
        /// <summary>
        /// Width carried from one bezier piece to the next, so a variable-width stroke changes
        /// width gradually. CalculateBezierPointEX resets it to a clone of the incoming pen
        /// whenever it gets fewer than four points, which happens at the start of every stroke.
        /// </summary>
        static Pen stroke_pen = null;
        #endregion
        #region win32 api
        /// <summary>
        /// user32 imports for reading and changing a window's extended style and for loading a
        /// cursor image from a file. The constants below are the index, flag and option values
        /// passed to them.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int SetWindowLong(IntPtr window, int index, int value);

        [DllImport("user32.dll")]
        public static extern int GetWindowLong(IntPtr window, int index);

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern IntPtr LoadImage(IntPtr hinst, string lpszName, uint uType, int cxDesired, int cyDesired, uint fuLoad);

        /// <summary>
        /// Index of the extended-style value in Get/SetWindowLong. The WS_EX_ flags are bits OR'ed
        /// into that value.
        /// </summary>
        const int GWL_EXSTYLE = -20;
        const int WS_EX_TOOLWINDOW = 0x0080;
        const int WS_EX_APPWINDOW = 0x40000;
        const int WS_EX_LAYERED = 0x00080000;
        const int WS_EX_NOACTIVATE = 0x08000000;
        const int IMAGE_CURSOR = 2;
        const uint LR_LOADFROMFILE = 0x0010;
        public const UInt32 WM_USER = 0x0400;
        public const UInt32 WM_IS02 = 0x1202;
        public const UInt32 WM_IS02_MODE_CHANGE = 0x1603;
        public const UInt32 WM_DEVICECHANGE = 0x0219;

        #endregion

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// The order matters here. The undo and background lists exist before anything can touch
        /// them, and InitSettings builds listColor from iwbSetting before any brush is read.
        /// SetMainImage forwards only when both myImage and setFinalLayer are set, and neither is
        /// assigned in this constructor. So its calls here hand nothing over unless a subclass or
        /// host has already set them.
        /// </summary>
        public WhiteBoard(Rectangle rect)
        {
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            // wbRect is static, so the rectangle of the most recently constructed board is the one
            // ReCalculateBitmap uses for every instance.
            wbRect = rect;
            this.Location = new Point(rect.Left, rect.Top);
            this.Size = rect.Size;
            listGraphics = new IWBGraphicsList();
            listBkgnd = new IWBBackgroundList();

            InitializeComponent();
            
            this.ShowInTaskbar = false;

            // isOSWinXP is set only when the OS major version is 5. Any other major version clears
            // it.
            isOSWinXP = (System.Environment.OSVersion.Version.Major == 5);

            InitSettings();

            Color eraserColor = iwbSetting.eraser.Color;
            this.Width = wbRect.Width;
            this.Height = wbRect.Height;
            this.TopMost = true;
            // With TopLevel off, the form can only be shown once a host adds it to a container's
            // Controls.
            this.TopLevel = false;
            this.DoubleBuffered = true;
            // Graphics bound to the window surface, set to SourceCopy and HighSpeed. The mouse
            // handlers declare a local GraphicsPath with the same name, which hides this field
            // inside them.
            gPath = this.CreateGraphics();
            gPath.CompositingMode = CompositingMode.SourceCopy;
            gPath.CompositingQuality = CompositingQuality.HighSpeed;
            
            SetMainImage();
            
            // Both private events are handled by this class itself. exportWhiteboard raises
            // ctrlWBExport, which lands in WhiteBoard_ctrlWBExport.
            this.ctrlSetBkgndMode += new setBkgndMode(MenuSetBkgndMode);
            this.ctrlWBExport += new wbModeExport(WhiteBoard_ctrlWBExport);
            // SetLanguage also writes the language back into iwbSetting, which is saved when the
            // form closes.
            this.SetLanguage(iwbSetting.language.Lang);
            
            SetMainImage();
            check_isInstallVerstion();
        }

        #region public funcions ******************************************************************************************************************
        /// <summary>
        /// Acts on listColor.CurrentBrush, so it changes whichever brush MenuSetBrushMode selected
        /// last (COLOR1, COLOR2, ERASE or SHAPE).
        /// </summary>
        public void setColor(Color color)
        {
            listColor.CurrentBrush.BrushColor = color;
        }

        public void setBrushEffect(PEN_TYPE pt)
        {
            listColor.CurrentBrush.BrushPenStyle = pt;
        }

        /// <summary>
        /// The cast truncates toward zero, so 2.9 becomes a width of 2.
        /// </summary>
        public void setBrushThickness(double d){
            listColor.CurrentBrush.BrushWidth = (int)d;
        }

        /// <summary>
        /// Returns the stored colour. The 102-alpha variant that translucent pens draw with is
        /// built only at draw time.
        /// </summary>
        public Color currentBrushColor
        {
            get {
                return listColor.CurrentBrush.BrushColor; 
            }
        }

        public double currentBrushWidth
        {
            get
            {
                return listColor.CurrentBrush.BrushWidth;
            }
        }

        /// <summary>
        /// Returns true when an InstallLocation value exists under either the machine-wide key or
        /// the per-user key. Registry.GetValue yields the supplied default, null, when the key or
        /// the value is absent.
        /// </summary>
        private bool check_isInstallVerstion()
        {
            string LOCAL_MACHINE_KEY_STRING = "HKEY_LOCAL_MACHINE\\SOFTWARE\\DORMETRO\\Annotator";
            object local_machine_key = Microsoft.Win32.Registry.GetValue(LOCAL_MACHINE_KEY_STRING, "InstallLocation", null);
            
            string CURRENT_USER_KEY_STRING = "HKEY_CURRENT_USER\\SOFTWARE\\DORMETRO\\Annotator";
            object current_user_key = Microsoft.Win32.Registry.GetValue(CURRENT_USER_KEY_STRING, "InstallLocation", null);


            if (local_machine_key == null && current_user_key == null)
            {//is not install version
                return false;
            }
            return true;
        }
        #endregion
        #region private ******************************************************************************************************************

        //define the member variables* 
        Bitmap myImage;
        /// <summary>
        /// Graphics over myImage. Each painting operation disposes the previous one before creating
        /// a new one, so at most one is kept at a time.
        /// </summary>
        System.Drawing.Graphics gMain;
        System.Drawing.Graphics gPath;
        /// <summary>
        /// Position at the last mouse event. It is the start of the next stroke segment.
        /// </summary>
        Point pointPre = new System.Drawing.Point();
        /// <summary>
        /// Anchor of a shape drag or pen stroke, set on mouse-down.
        /// </summary>
        Point pointStart=new System.Drawing.Point();
        Point pointDrag=new System.Drawing.Point();
        /// <summary>
        /// Undo and redo lists for each page, keyed by BkgndNum.
        /// </summary>
        IWBGraphicsList listGraphics;
        IWBBackgroundList listBkgnd;
        public IWBBrushList listColor;
        public Setting iwbSetting = new Setting();
        bool isOSWinXP = true;
        string strSavingPath = Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\DORMETRO_Annotator";
        string strDefaultDir = "Image Capture";
        /// <summary>
        /// Segments of the stroke in progress. Mouse-down assigns a new list instead of clearing
        /// this one, so a shape built from the previous list keeps its own segments.
        /// </summary>
        List<GraphicsPath> listGP = new List<GraphicsPath>();
        public DRAWING_MODE curDrawMode;
        /// <summary>
        /// Raw points for fountain and speed-sized pens. Mouse-up clears it.
        /// </summary>
        List<PointF> listPoint=new List<PointF>();
        /// <summary>
        /// Written into the archive under the "version" key.
        /// </summary>
        double IWA_VERSION = 1d;
        /// <summary>
        /// Smallest and largest start angle seen during the current arc gesture in AddEllipseArc.
        /// </summary>
        float min_Angle;
        float max_Angle;
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WhiteBoard));

        /// <summary>
        /// A one-element array, so any code holding the array reference sees the flag change.
        /// Mouse-down sets it in every mode but NONE and MOUSE, and mouse-up clears it.
        /// </summary>
        public bool[] activeDrawing = new bool[] { false };
        /// <summary>
        /// Pen rebuilt from the current brush on each mouse-down. Mouse-up resets its colour,
        /// width, caps and alignment, and WhiteBoard_ShapeConfirm copies its colour and width.
        /// </summary>
        public Pen penDraw;
        public double whiteboard_bmp_factor = 1;
        public string recording_screen_full_path_filename;
        GraphicsPath arc_gp = new GraphicsPath();

        public string open_file_initial_folder = Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\DORMETRO_Annotator";
        #endregion
        #region delegate function ******************************************************************************************************************

        /// <summary>
        /// exportWhiteboard passes the page count and reads the result as a string dictionary. A
        /// null result skips the export.
        /// </summary>
        public delegate object deleOpenExportAsDialog(int totalNum);
        public deleOpenExportAsDialog openExportAsDialog;

        /// <summary>
        /// The defaults place a 300x300 box at (0,0). prepare_to_paste_image_file relies on them.
        /// </summary>
        public delegate void deleOpen_RectBoundImage(Bitmap bmp, double left = 0, double top = 0 , double openWidth = 300, double openHeight = 300, object openInCanvas = null );
        public deleOpen_RectBoundImage open_RectBoundImage = null;

        public delegate void deleSetMainWindowCursor(CURSOR_STATUS c);
        public deleSetMainWindowCursor setMainWindowCursor;

        /// <summary>
        /// Receives whether the current page has any undo entries and any redo entries.
        /// </summary>
        public delegate void dele_setUndoRedo_isEnable(bool undo_isEnable, bool redo_isEnable);
        public dele_setUndoRedo_isEnable setUndoRedo_isEnable;

        public delegate void dele_showInCopyItemDialog(Bitmap bmp);
        public dele_showInCopyItemDialog showInCopyItemDialog;

        public delegate void dele_snapFull(Rectangle targetRect);

        /// <summary>
        /// Called before myImage is redrawn in undo and clear-all. copyToMyImage is the public way
        /// to replace myImage.
        /// </summary>
        public delegate void dele_getMyImage();
        public dele_getMyImage getMyImage;

        /// <summary>
        /// Divides pen and eraser widths, so width 10 at factor 2 draws 5 pixels wide. It is
        /// static, so every board and the static renderer share it.
        /// </summary>
        public static float scaleFactor;

        /// <summary>
        /// SetMainImage passes it a new clone on each call, so the receiver owns each bitmap it
        /// gets.
        /// </summary>
        public delegate void deleSetFinalLayer(System.Drawing.Bitmap bmp);
        public deleSetFinalLayer setFinalLayer = null;

        public delegate void deleAddDisappearPenLayer(Bitmap disappearBmp);
        public deleAddDisappearPenLayer addDisappearPenLayer = null;

        public delegate void setBkgndMode(BACKGROUND_MODE mode);
        private event setBkgndMode ctrlSetBkgndMode;

        public static Rectangle wbRect;
        #endregion
        #region private function **********************************************************
        /// <summary>
        /// Persists iwbSetting.
        /// </summary>
        private void IWB_close()
        {
            iwbSetting.Save();
        }
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
                // Settings are saved before base raises FormClosing, so they are written even if a
                // handler then sets Cancel.
                IWB_close();
                base.OnFormClosing(e);
        }

        /// <summary>
        /// Builds listColor from iwbSetting, so the brush accessors work only after this has run.
        /// It also makes sure the saving folder in Documents and its "Image Capture" subfolder
        /// exist.
        /// </summary>
        private void InitSettings()
        {   
            listColor = new IWBBrushList(this.iwbSetting);

            //create save file.
            string strMyDocPath = Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            string strSavingPath = strMyDocPath + "\\DORMETRO_Annotator";
            if (!Directory.Exists(this.strSavingPath)) { Directory.CreateDirectory(strSavingPath); }
            this.strSavingPath = strSavingPath;
            if (!Directory.Exists(this.strSavingPath + "\\" + this.strDefaultDir)) { Directory.CreateDirectory(this.strSavingPath + "\\" + this.strDefaultDir); }

        }

        public bool is_PEN_TYPE_FOUNTAIN()
        {
            // A masked test: true when every bit of the fountain flag is set, whatever other style
            // bits are also set.
            if ((this.listColor.CurrentBrush.BrushPenStyle & PEN_TYPE.PEN_TYPE_FOUNTAIN) == PEN_TYPE.PEN_TYPE_FOUNTAIN)
            { 
                return true;
            }
            return false ;
        }
        public bool is_PEN_TYPE_SPEED_SIZED()
        {
            if ((this.listColor.CurrentBrush.BrushPenStyle & PEN_TYPE.PEN_TYPE_SPEED_SIZED) == PEN_TYPE.PEN_TYPE_SPEED_SIZED)
            {
                return true;
            }
            return false;
        }
        #endregion
        #region event handlers for MOUSE actions on whiteboard *******************************************************
        /// <summary>
        /// Starts a drag with the left button, and does nothing in MOUSE mode. It records pointPre,
        /// rebuilds penDraw from the current brush and starts a new listGP. Shape modes only store
        /// the anchor. ERASE paints a round dot into myImage at once, and PEN stores a dot path as
        /// the first listGP entry. Any other mode returns once these steps are done.
        /// </summary>
        public void WhiteBoard_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left) return;

            if (curDrawMode == DRAWING_MODE.MOUSE)
            {
                return;
            }
            if (e.Button == MouseButtons.Left)
            {
                // NONE mode leaves the flag off, so MouseMove ignores the drag and MouseUp builds
                // no shape.
                if (this.curDrawMode != DRAWING_MODE.NONE)
                {
                    this.activeDrawing[0] = true;
                }
                Point pointNow = e.Location;
                this.pointPre = pointNow;

                Color brushColor = this.listColor.CurrentBrush.BrushColor;
                if ((this.listColor.CurrentBrush.BrushPenStyle & PEN_TYPE.PEN_TYPE_TRANSLUCENT_COLOR) == PEN_TYPE.PEN_TYPE_TRANSLUCENT_COLOR)
                {
                    // Alpha 102 of 255 is 40% opacity, so opaque red (255,0,0) becomes
                    // (102,255,0,0).
                    brushColor = Color.FromArgb(102, (int)brushColor.R, (int)brushColor.G, (int)brushColor.B);
                }

                if (penDraw == null)
                {
                    penDraw = new Pen(brushColor, (float)this.listColor.CurrentBrush.BrushWidth);
                    penDraw.StartCap = System.Drawing.Drawing2D.LineCap.Round;
                    penDraw.EndCap = System.Drawing.Drawing2D.LineCap.Round;
                }
                else
                {
                    // The old pen is disposed before it is replaced. MouseUp sets the caps and
                    // width again before this pen is used for a shape.
                    penDraw.Dispose();
                    penDraw = new Pen(brushColor, (float)this.listColor.CurrentBrush.BrushWidth);
                    penDraw.Width = (float)this.listColor.CurrentBrush.BrushWidth;
                }

                // Local path for the starting dot. It hides the gPath field.
                GraphicsPath gPath = new GraphicsPath();
                this.listGP = new List<GraphicsPath>();
                if (this.curDrawMode == DRAWING_MODE.LINE || this.curDrawMode == DRAWING_MODE.CIRCLE || this.curDrawMode == DRAWING_MODE.RECTANGLE || this.curDrawMode == DRAWING_MODE.TRIANGLE
                    || this.curDrawMode == DRAWING_MODE.FILL_CIRCLE || this.curDrawMode == DRAWING_MODE.FILL_RECTANGLE || this.curDrawMode == DRAWING_MODE.FILL_TRIANGLE)
                {
                    // Nothing is drawn yet. Mouse-up builds the shape from this anchor to the
                    // release point.
                    this.pointStart = pointNow;
                    return;
                }
                else if (this.curDrawMode == DRAWING_MODE.ERASE)
                {
                    if (myImage == null) return;

                        // The eraser dot's radius is half the brush width, scaled down. Width 20
                        // at scaleFactor 2 gives SIZE 5 and a 10x10 box centred on the cursor.
                        float SIZE = (float)(this.listColor.CurrentBrush.BrushWidth/2.0);
                        if (scaleFactor != 1)
                        {
                            SIZE = SIZE / scaleFactor;
                        }

                        RectangleF rec = new RectangleF(pointNow.X - SIZE, pointNow.Y - SIZE, SIZE * 2, SIZE * 2);

                        if (this.gMain!=null) 
                        {
                            this.gMain.Dispose(); 
                            this.gMain = null;
                        }
                        // SourceCopy makes the transparent fill replace pixels. Under SourceOver,
                        // a fully transparent colour would leave them unchanged.
                        this.gMain = Graphics.FromImage(this.myImage);

                        this.gMain.CompositingMode = CompositingMode.SourceCopy;

                        // Background numbers 0 and 2 and any number at or above _baseOffset get
                        // the transparent fill. For any other number no dot is painted, but the
                        // path is still recorded below.
                        if (this.listBkgnd.CurrentBkgnd.BkgndNum == 0)
                        {
                            this.gMain.FillEllipse(new SolidBrush(this.iwbSetting.eraser_transparent.Color), rec);
                        }
                        else if (this.listBkgnd.CurrentBkgnd.BkgndNum == 2) //Blackboard (transparent)
                        {
                            this.gMain.FillEllipse(new SolidBrush(this.iwbSetting.eraser_transparent.Color), rec);
                        }
                        else if (this.listBkgnd.CurrentBkgnd.BkgndNum >= IWBBackgroundList._baseOffset)
                        {
                            this.gMain.FillEllipse(new SolidBrush(this.iwbSetting.eraser_transparent.Color), rec);
                        }

                        this.gMain.Flush();
                        SetMainImage();

                        // The dot is kept as the first entry of the eraser stroke, so replay
                        // paints it again.
                        gPath.AddEllipse(rec);
                        this.listGP.Add(gPath);
                        this.listPoint.Add(pointNow);
                    }
                else if (this.curDrawMode == DRAWING_MODE.PEN)
                {
                    this.pointStart = pointNow;
                    // The same half-width radius as the eraser dot. The renderer fills this
                    // ellipse because its point count is not 2.
                    float SIZE = (float)(this.listColor.CurrentBrush.BrushWidth / 2.0);
                    if (scaleFactor != 1)
                    {
                        SIZE = SIZE / scaleFactor;
                    }
                    RectangleF rec = new RectangleF(pointNow.X - SIZE, pointNow.Y - SIZE, SIZE * 2, SIZE * 2);
                    gPath.AddEllipse(rec);
                    this.listGP.Add(gPath);
                    this.listPoint.Add(pointNow);
                    
                }
                else
                {
                    return;
                }

            }
        }

        /// <summary>
        /// Runs only while a drag is armed. PEN only appends a two-point segment from pointPre to
        /// the cursor and paints nothing itself. ERASE paints the segment into myImage at once and
        /// records it. pointPre then moves to the cursor in every mode.
        /// </summary>
        public void WhiteBoard_MouseMove( object sender, MouseEventArgs e)
        {
            if (this.activeDrawing[0])
            {
                float SIZE = 0;
                Point pointNow = e.Location;

                switch (this.curDrawMode)
                {

                    case DRAWING_MODE.PEN:
                        
                        if ((this.listColor.CurrentBrush.BrushPenStyle & PEN_TYPE.PEN_TYPE_FOUNTAIN) == PEN_TYPE.PEN_TYPE_FOUNTAIN)
                        {
                            // Fountain points are collected only here. Mouse-up clears them.
                            this.listPoint.Add(pointNow);
                        }

                            // Two-point paths are what the renderer treats as stroke segments and
                            // feeds into the bezier smoothing.
                            GraphicsPath add = new GraphicsPath();
                            add.AddLine(pointPre, pointNow);
                            this.listGP.Add(add);
                            break;
                    case DRAWING_MODE.ERASE:
                            if (this.gMain != null) 
                            { 
                                this.gMain.Dispose();
                                this.gMain = null;
                            }
                            if (myImage == null) return;
                            this.gMain = Graphics.FromImage(this.myImage);

                            this.gMain.CompositingQuality = CompositingQuality.HighQuality;
                            this.gMain.SmoothingMode = SmoothingMode.HighQuality;

                            this.gMain.CompositingMode = CompositingMode.SourceCopy;

                            // A clone, so setting the eraser colour and width does not change
                            // penDraw.
                            Pen pERASE = penDraw.Clone() as Pen;
                            pERASE.StartCap = System.Drawing.Drawing2D.LineCap.Round;
                            pERASE.EndCap = System.Drawing.Drawing2D.LineCap.Round;
                            pERASE.Width = (pERASE.Width) / scaleFactor;
                            if (this.listBkgnd.CurrentBkgnd.BkgndNum == 0)
                            {
                                pERASE.Color = this.iwbSetting.eraser_transparent.Color;
                            }
                            else if (this.listBkgnd.CurrentBkgnd.BkgndNum == 2)//Blackboard (transparent)
                            {
                                pERASE.Color = this.iwbSetting.eraser_transparent.Color;
                            }
                            else if (this.listBkgnd.CurrentBkgnd.BkgndNum >= IWBBackgroundList._baseOffset)
                            {
                                pERASE.Color = this.iwbSetting.eraser_transparent.Color;
                            }
                            float JSIZE=0;
                            // Speed-sized erasing draws a bezier through the last four collected
                            // points, with a width that grows with cursor speed (ERASER_AUTOSIZE).
                            // With fewer than four points nothing is drawn and the shared
                            // stroke_pen is reset.
                            if ((this.listColor.CurrentBrush.BrushPenStyle & PEN_TYPE.PEN_TYPE_SPEED_SIZED) == PEN_TYPE.PEN_TYPE_SPEED_SIZED)
                            {
                                this.listPoint.Add(pointNow);
                                Pen pPENTYPESPEEDSIZED = CalculateBezierPointEX(this.gMain, pERASE, this.listPoint.ToArray(), DRAW_SIZE_TYPE.ERASER_AUTOSIZE);

                                JSIZE = (int)(pPENTYPESPEEDSIZED.Width) / 2 / scaleFactor;
                                RectangleF rec_speed_size = new RectangleF(pointNow.X - JSIZE, pointNow.Y - JSIZE, JSIZE*2, JSIZE*2);
                            }
                            else
                            {
                                // Without speed sizing, a straight round-capped segment is erased.
                                this.gMain.DrawLine(pERASE, pointPre, pointNow);

                                JSIZE = this.listColor.CurrentBrush.BrushWidth / 2 / scaleFactor;
                                RectangleF rec_speed_size = new RectangleF(pointNow.X - JSIZE, pointNow.Y - JSIZE, JSIZE * 2, JSIZE * 2);
                            }
                            this.gMain.Flush();
                            this.SetMainImage();
                            pERASE.Dispose();

                            // Recorded even when speed sizing drew the segment, so replay erases
                            // along the same path.
                            GraphicsPath add2 = new GraphicsPath();
                            add2.AddLine(pointPre, pointNow);
                            this.listGP.Add(add2);
                            
                            break;
                }

                this.pointPre = pointNow;
            }
        }

        /// <summary>
        /// Ends a drag and returns the new shape. It returns null for a non-left button, MOUSE
        /// mode, an unarmed drag, a disappearing pen, or a mode with no shape. A stored shape
        /// becomes a DRAW entry on the current page, and the page's redo list is cleared first.
        /// </summary>
        public IWBShape WhiteBoard_MouseUp( object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left) return null;

            if (this.curDrawMode == DRAWING_MODE.MOUSE)
            {
                return null;
            }

            Color brushColor = this.listColor.CurrentBrush.BrushColor;
            if ((this.listColor.CurrentBrush.BrushPenStyle & PEN_TYPE.PEN_TYPE_TRANSLUCENT_COLOR) == PEN_TYPE.PEN_TYPE_TRANSLUCENT_COLOR)
            {
                brushColor = Color.FromArgb(102, (int)brushColor.R, (int)brushColor.G, (int)brushColor.B);
            }

            if (this.penDraw == null)
            {
                this.penDraw = new Pen(brushColor, (float)this.listColor.CurrentBrush.BrushWidth);
            }
            
            // Colour and width are reset even when the pen already exists, so the shape gets the
            // brush state at release time.
            this.penDraw.Color = brushColor;
            this.penDraw.Width = (float)this.listColor.CurrentBrush.BrushWidth;
            this.penDraw.StartCap = System.Drawing.Drawing2D.LineCap.Round;
            this.penDraw.EndCap = System.Drawing.Drawing2D.LineCap.Round;
            // Inset keeps the outline's width inside the shape's bounds. Triangles switch to
            // Center.
            this.penDraw.Alignment = System.Drawing.Drawing2D.PenAlignment.Inset;

            if (this.curDrawMode == DRAWING_MODE.TRIANGLE || this.curDrawMode == DRAWING_MODE.FILL_TRIANGLE)
            {
                this.penDraw.Alignment = System.Drawing.Drawing2D.PenAlignment.Center;
            }

            Point pointNow = e.Location;
            IWBShape newShape = null;

                if (activeDrawing[0])
                {
                    activeDrawing[0] = false;
                    //Mark start positin
                    GraphicsPath gPath = new System.Drawing.Drawing2D.GraphicsPath();
                    // The shape gets its own pen, so later changes to penDraw do not change the
                    // stored shape.
                    Pen pen = new Pen(penDraw.Color, penDraw.Width);
                    pen.StartCap = System.Drawing.Drawing2D.LineCap.Round;
                    pen.EndCap = System.Drawing.Drawing2D.LineCap.Round;
                    pen.Alignment = penDraw.Alignment;

                    switch (this.curDrawMode)
                    {
                        case DRAWING_MODE.LINE:
                            {
                                gPath.AddLine(pointStart, pointNow);
                                break;
                            }
                        case DRAWING_MODE.CIRCLE:
                        case DRAWING_MODE.FILL_CIRCLE:
                            {
                                gPath.AddEllipse(pointStart.X, pointStart.Y, (pointNow.X - pointStart.X), (pointNow.Y - pointStart.Y));
                                break;
                            }
                        case DRAWING_MODE.TRIANGLE:
                        case DRAWING_MODE.FILL_TRIANGLE:
                            {
                                // The base lies on the release Y from the start X to the release
                                // X, with the apex midway at the start Y. Start (0,0) and release
                                // (100,80) give (0,80), (50,0) and (100,80).
                                Point[] points = 
                                {
                                     new Point(pointStart.X,pointNow.Y),
                                     new Point(pointStart.X+(pointNow.X-pointStart.X)/2,pointStart.Y),
                                     new Point(pointNow.X,pointNow.Y)
                                };

                                gPath.AddPolygon(points);
                                break;
                            }
                        case DRAWING_MODE.RECTANGLE:
                        case DRAWING_MODE.FILL_RECTANGLE:
                            {
                                // CalculateRect normalises the corners, so a drag in any direction
                                // gives a positive size.
                                gPath.AddRectangle(CalculateRect(pointStart, pointNow));
                                break;
                            }
                        case DRAWING_MODE.PEN:
                            //Mark end positin
                            
                            if ((this.listColor.CurrentBrush.BrushPenStyle & PEN_TYPE.PEN_TYPE_FOUNTAIN) == PEN_TYPE.PEN_TYPE_FOUNTAIN)
                            {
                                // Fountain strokes are tagged STROKE, so replay narrows them where
                                // the cursor moved fast.
                                newShape = new IWBShape(this.listGP, this.curDrawMode, pen, DRAW_SIZE_TYPE.STROKE);
                            }
                            else
                            {
                                newShape = new IWBShape(this.listGP, this.curDrawMode, pen);
                            }

                            // A disappearing pen builds a shape but returns before storing it.
                            // listPoint is cleared here because this return skips the shared
                            // cleanup below, and pointPre is not updated.
                            if ((this.listColor.CurrentBrush.BrushPenStyle & PEN_TYPE.PEN_TYPE_DISAPPEAR) == PEN_TYPE.PEN_TYPE_DISAPPEAR)
                            {
                                this.listPoint.Clear();
                                return null;
                            }

                            break;
                        // The eraser shape reuses the drag's segments with the transparent colour.
                        // Speed-sized erasing is tagged ERASER_AUTOSIZE so replay widens it the
                        // same way the drag did.
                        case DRAWING_MODE.ERASE:
                            {
                                if (myImage == null) return null;
                                if (gMain != null) gMain.Dispose();
                                gMain = Graphics.FromImage(this.myImage);
                                gMain.CompositingQuality = CompositingQuality.HighQuality;
                                gMain.SmoothingMode = SmoothingMode.HighQuality;
                                if (this.listBkgnd.CurrentBkgnd.BkgndNum == 0)
                                {
                                    pen.Color = this.iwbSetting.eraser_transparent.Color;
                                }
                                else if (this.listBkgnd.CurrentBkgnd.BkgndNum == 2)//Blackboard (transparent)
                                {
                                    pen.Color = this.iwbSetting.eraser_transparent.Color;
                                }
                                else if (this.listBkgnd.CurrentBkgnd.BkgndNum >= IWBBackgroundList._baseOffset)
                                {
                                    pen.Color = this.iwbSetting.eraser_transparent.Color;
                                }

                                if ((this.listColor.CurrentBrush.BrushPenStyle & PEN_TYPE.PEN_TYPE_SPEED_SIZED) == PEN_TYPE.PEN_TYPE_SPEED_SIZED)
                                {
                                    newShape = new IWBShape(this.listGP, this.curDrawMode, pen, DRAW_SIZE_TYPE.ERASER_AUTOSIZE);
                                }
                                else
                                {
                                    newShape = new IWBShape(this.listGP, this.curDrawMode, pen);
                                }

                                gMain.CompositingMode = CompositingMode.SourceOver;
                                break;
                            }
                        default:
                            break;
                    }

                    // Fill modes store the path with a solid brush, and outline modes with the
                    // pen. PEN and ERASE already built their shapes above.
                    if (this.curDrawMode != DRAWING_MODE.ERASE && this.curDrawMode != DRAWING_MODE.PEN)
                    {
                        SolidBrush brush = new SolidBrush(penDraw.Color);
                        SolidBrush brushTmp = brush.Clone() as SolidBrush;

                        Pen penDrawTmp = this.penDraw.Clone() as Pen;
                        if (brush.Color != this.iwbSetting.eraser_transparent.Color && brush.Color.A != 255 || penDraw.Color != this.iwbSetting.eraser_transparent.Color && penDraw.Color.A != 255)
                        {
                            brushTmp.Color = Color.FromArgb(153, (int)brush.Color.R, (int)brush.Color.G, (int)brush.Color.B);
                            penDrawTmp.Color = Color.FromArgb(153, (int)penDraw.Color.R, (int)penDraw.Color.G, (int)penDraw.Color.B);

                        }

                        if (this.curDrawMode == DRAWING_MODE.FILL_RECTANGLE || this.curDrawMode == DRAWING_MODE.FILL_CIRCLE || this.curDrawMode == DRAWING_MODE.FILL_TRIANGLE)
                        {
                            newShape = new IWBShape(gPath, this.curDrawMode, brush);
                        }
                        else if (this.curDrawMode == DRAWING_MODE.LINE || this.curDrawMode == DRAWING_MODE.CIRCLE || this.curDrawMode == DRAWING_MODE.TRIANGLE || this.curDrawMode == DRAWING_MODE.RECTANGLE)
                        {
                            newShape = new IWBShape(gPath, this.curDrawMode, pen);
                        }
                    }

                    int wbNum = this.listBkgnd.CurrentBkgnd.BkgndNum;

                    // ** clear redo ** (only when a shape was drawn)
                    int redo_count = newShape == null ? 0 : this.listGraphics.GetRedoCount(wbNum);
                    if (redo_count > 0)
                    {
                        this.listGraphics.ClearRedoList(wbNum);
                        this.setUndoRedo();
                    }

                    if (newShape != null) this.listGraphics.AddItem(this.listBkgnd.CurrentBkgnd.BkgndNum, new UndoRedo(newShape, UndoRedoAction.DRAW));
                }

                // These steps run whether or not a drag was armed.
                this.pointPre = pointNow;

                this.listPoint.Clear();

                setUndoRedo();
                
            return newShape;
        }

        /// <summary>
        /// Records a shape whose final corners were fixed elsewhere. boundary[0] and boundary[1]
        /// are the corners for a line, circle or rectangle, and a triangle uses the whole array.
        /// Unlike mouse-up, this paints the shape into myImage at once. It uses penDraw's colour
        /// and width, so penDraw must have been created by an earlier mouse-down or mouse-up.
        /// </summary>
        public void WhiteBoard_ShapeConfirm(DRAWING_MODE mode, Point[] boundary)
        {
            GraphicsPath gPath = new System.Drawing.Drawing2D.GraphicsPath();
            switch (mode)
            {
                case DRAWING_MODE.LINE:
                    gPath.AddLine(boundary[0], boundary[1]);
                    break;
                case DRAWING_MODE.CIRCLE:
                    gPath.AddEllipse(CalculateRect(boundary[0], boundary[1]));
                    break;
                case DRAWING_MODE.RECTANGLE:
                    gPath.AddRectangle(CalculateRect(boundary[0], boundary[1]));
                    break;
                case DRAWING_MODE.TRIANGLE:
                    gPath.AddPolygon(boundary);
                    break;
            }

            Pen pen = new Pen(penDraw.Color, penDraw.Width);
            pen.StartCap = System.Drawing.Drawing2D.LineCap.Round;
            pen.EndCap = System.Drawing.Drawing2D.LineCap.Round;

            IWBShape newShape;
            // The fill choice reads curDrawMode, while the outline shape is tagged with the mode
            // argument.
            if (this.curDrawMode == DRAWING_MODE.FILL_RECTANGLE || this.curDrawMode == DRAWING_MODE.FILL_CIRCLE || this.curDrawMode == DRAWING_MODE.FILL_TRIANGLE)
            {
                newShape = new IWBShape(gPath, this.curDrawMode, new SolidBrush(penDraw.Color));
            }
            else
            {
                newShape = new IWBShape(gPath, mode, pen);
            }

            int wbNum = this.listBkgnd.CurrentBkgnd.BkgndNum;
            // Redo is cleared unconditionally here.
            this.listGraphics.ClearRedoList(wbNum);
            this.listGraphics.AddItem(wbNum, new UndoRedo(newShape, UndoRedoAction.DRAW));
            this.setUndoRedo();

            if (this.gMain != null) this.gMain.Dispose();
            this.gMain = Graphics.FromImage(this.myImage);
            this.gMain.SmoothingMode = SmoothingMode.HighQuality;
            DrawIWBGraphicsEX(ref this.gMain, newShape);
            this.SetMainImage();
        }

        #endregion
        #region public dynamic control by other button *******************************************************
        #region draw shape. Line, dot, bezier. And Draw Scratch
        /// <summary>
        /// Called repeatedly with isFinish false while an arc is swept, tracking the smallest and
        /// largest start angle. One call with isFinish true then stores a single arc from the
        /// minimum to the maximum on the rectangle of that call. Start angles 30, 10 and 80 give an
        /// arc starting at 10 and sweeping 70 degrees. Exceptions go to the console, and null is
        /// returned except on the finishing call.
        /// </summary>
        public IWBShape AddEllipseArc(Rectangle rect, float startAngle, float sweepAngle, bool isFinish = false)
        {
            IWBShape newShape = null;
            DRAWING_MODE tmpMode = this.curDrawMode;
            try
            {
                using (Pen pen = new Pen(this.listColor.CurrentBrush.BrushColor, (float)this.listColor.CurrentBrush.BrushWidth))
                {
                    if ((this.listColor.CurrentBrush.BrushPenStyle & PEN_TYPE.PEN_TYPE_TRANSLUCENT_COLOR) == PEN_TYPE.PEN_TYPE_TRANSLUCENT_COLOR)
                    {
                        pen.Color = Color.FromArgb(102, (int)pen.Color.R, (int)pen.Color.G, (int)pen.Color.B);
                    }
                    pen.StartCap = System.Drawing.Drawing2D.LineCap.Round;
                    pen.EndCap = System.Drawing.Drawing2D.LineCap.Round;

                    if (!isFinish)
                    {
                        // An empty arc_gp marks the first call of a gesture, so the angle range
                        // restarts there.
                        if (this.arc_gp.PointCount == 0)
                        {
                            this.min_Angle = startAngle;
                            this.max_Angle = startAngle;
                        }
                        if (startAngle < this.min_Angle)
                        {
                            this.min_Angle = startAngle;
                        }
                        if (startAngle > this.max_Angle)
                        {
                            this.max_Angle = startAngle;
                        }

                        this.arc_gp.StartFigure();
                        this.arc_gp.AddArc(rect, startAngle, sweepAngle);
                    }
                    else
                    {
                        GraphicsPath arcPath = new System.Drawing.Drawing2D.GraphicsPath();
                        arcPath.AddArc(rect, this.min_Angle, this.max_Angle - this.min_Angle);
                        // The pen is cloned because the using block disposes the original on exit.
                        newShape = new IWBShape(arcPath.Clone() as GraphicsPath, this.curDrawMode, pen.Clone() as Pen);

                        this.listGraphics.AddItem(this.listBkgnd.CurrentBkgnd.BkgndNum, new UndoRedo(newShape, UndoRedoAction.DRAW));
                        this.setUndoRedo();

                        // Resets the tracking so the next gesture starts fresh.
                        this.min_Angle = 0.0f;
                        this.max_Angle = 0.0f;
                        this.arc_gp = new GraphicsPath();
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
            GC.Collect();
            this.curDrawMode = tmpMode;
            return newShape;
        }
        #endregion
        #region operate image file
        /// <summary>
        /// Fits bmp into the paste box while keeping its aspect ratio, and centres it along the
        /// slack axis. For a 300x300 box at (10,10) and a 600x300 bitmap, the box ratio 1 is not
        /// above 2, so the scale is 0.5, the size 300x150, the left 10 and the top
        /// 10+(300-150)/2=85. The shape is only recorded, not painted into myImage.
        /// </summary>
        public void AddImage(double left, double top, Bitmap bmp, double pasteWidth, double pasteHeight)
        {
            
            if (bmp == null) return;
            try
            {


                double scale;
                double left_new;
                double top_new;
                double width;
                double height;
                if ((pasteWidth / pasteHeight) > ((double)bmp.Width / (double)bmp.Height))
                {
                    scale = (pasteHeight / bmp.Height);
                    left_new = left + (pasteWidth - bmp.Width * scale) / 2;
                    top_new = top;
                    width = (bmp.Width * scale);
                    height = (bmp.Height * scale);
                }
                else
                {
                    scale = (pasteWidth / bmp.Width);
                    left_new = left;
                    top_new = (top + (pasteHeight - bmp.Height * scale) / 2);
                    width = (bmp.Width * scale);
                    height = (bmp.Height * scale);
                }

                // Coordinates are truncated to whole pixels when the scaled copy is made.
                Bitmap tmpBmp = new Bitmap((int)width, (int)height);
                using (Graphics graphics = Graphics.FromImage(tmpBmp))
                {
                    graphics.DrawImage(bmp, new Rectangle(0, 0, (int)width, (int)height), 0, 0, bmp.Width, bmp.Height, GraphicsUnit.Pixel);
                    graphics.Flush();
                }
                
                IWBShape add = new IWBShape(tmpBmp, new Point((int)(left_new), (int)(top_new)));
                UndoRedo u = new UndoRedo(add, UndoRedoAction.DRAW);
                this.listGraphics.AddItem(this.listBkgnd.CurrentBkgnd.BkgndNum, u);
                tmpBmp.Dispose();
            }
            catch (Exception e)
            {
                Console.WriteLine("AddImage Exception");
            }

            // Runs even when an exception was caught above, so the buttons still refresh.
            this.setUndoRedo();
            GC.Collect();
        }
        #endregion

        #region whiteboard setting 
        /// <summary>
        /// Saves the thumbnail of the page being left, then switches background. For modes other
        /// than WHITEBOARD, the new background's shape list is replayed into a blank bitmap, and
        /// myImage is cleared to transparent and overlaid with it. WHITEBOARD pages are rebuilt by
        /// SetWBPage instead. Exceptions go to DisplayExMsg, which closes the form.
        /// </summary>
        public void MenuSetBkgndMode(BACKGROUND_MODE mode)
        {
            try
            {
                SaveBitmap2Thumbnail();
                IWBBackground iwbBkgnd = this.listBkgnd.CurrentBkgnd;
                this.listBkgnd.SetCurrentBkgnd(mode);
                if (mode != BACKGROUND_MODE.WHITEBOARD)
                {
                    List<UndoRedo> listshape = this.listGraphics.GetShapeList(this.listBkgnd.CurrentBkgnd.BkgndNum);
                    if (myImage != null)
                    {
                        using (Bitmap tmpBmp = new Bitmap(myImage.Width, myImage.Height))
                        {
                            Graphics tmpG = Graphics.FromImage(tmpBmp);
                            #region whiteboard -> others
                            // Replay happens on a separate blank bitmap, so CLEARALL entries and
                            // eraser SourceCopy act on that layer only.
                            if (listshape.Count > 0)
                            {
                                DrawIWBGraphicsEX(ref tmpG,listshape);
                            }
                            tmpG.Dispose();
                            if (this.gMain != null) 
                            { 
                                this.gMain.Dispose();
                                this.gMain = null;
                            }
                            this.gMain = Graphics.FromImage(this.myImage);
                            this.gMain.Clear(this.iwbSetting.eraser_transparent.Color);
                            this.gMain.DrawImage(tmpBmp, new Point(0, 0));

                            #endregion
                        }
                    }
                }
                switch (mode)
                {
                    case BACKGROUND_MODE.WHITEBOARD:
                        SetWBPage(this.listBkgnd.CurrentBkgnd);
                        break;
                }
                SetMainImage();
                setUndoRedo();
            }
            catch (Exception ex)
            {
                this.DisplayExMsg(ex);
            }
        }

        public BACKGROUND_TYPE getCurWhiteboardType()
        {
            return this.listBkgnd.CurrentBkgnd.BkgndType;
        }

        public void setCurWhiteboardType(BACKGROUND_TYPE type)
        {
            this.listBkgnd.CurrentBkgnd.BkgndType = type;
        }
        #endregion


        #region snapfull click. 

        /// <summary>
        /// Grabs the screen area and passes it to the copy dialog. A zero-sized rectangle gives
        /// null, which is passed along as is.
        /// </summary>
        public void snapFull(Rectangle targetRect)
        {
             Bitmap tmpBmp = this.GetSelectBitmap(targetRect);
             this.showInCopyItemDialog(tmpBmp);
        }
        #endregion
        #region record click
        System.Windows.Forms.Timer ready_to_start_recording_timer;

        /// <summary>
        /// Toggles now_recording_screen. Starting arms a 3000 ms timer whose first tick stops it,
        /// so it fires once. Stopping cancels a pending timer and hands the saving folder path to
        /// the shell to open.
        /// </summary>
        public void recordClick()
        {

            if (now_recording_screen == false)
            {

                now_recording_screen = true;

                //** wait before record!!!
                ready_to_start_recording_timer = null;
                ready_to_start_recording_timer = new System.Windows.Forms.Timer();
                ready_to_start_recording_timer.Interval = (3 * 1000);
                ready_to_start_recording_timer.Tick += new EventHandler(ready_to_start_recording_timer_Tick);
                ready_to_start_recording_timer.Start();

            }
            else if (now_recording_screen == true)
            {
                // stop recording.


                try
                {
                    if (ready_to_start_recording_timer != null)
                    {
                        ready_to_start_recording_timer.Stop();
                        ready_to_start_recording_timer = null;
                    }

                }
                catch (System.ArgumentException e)
                {

                }

                now_recording_screen = false;

                
                // Process.Start with a folder path opens that folder through the shell.
                System.Diagnostics.Process.Start(strSavingPath);
                SetMainImage();


            }

        }

        public delegate int dele_get_audio_select();
        public dele_get_audio_select get_audio_select = null;

        /// <summary>
        /// Stops its own timer, so it runs once per start. It refreshes the host image only if
        /// recording is still on.
        /// </summary>
        private void ready_to_start_recording_timer_Tick(object sender, EventArgs e)
        {
            if (now_recording_screen == true)
            {
                SetMainImage();

            }
            ready_to_start_recording_timer.Stop();
        }

        public bool now_recording_screen;
        #endregion

        #region undo redo Arrow Click Method
        /// <summary>
        /// Moves the newest entry of the current page to redo and rebuilds myImage from what
        /// remains. It returns whether more undo entries remain. getMyImage must be assigned and
        /// myImage must exist.
        /// </summary>
        public bool MenuUndoClick()
        {
            getMyImage();
            int wbNum = this.listBkgnd.CurrentBkgnd.BkgndNum;
            this.listGraphics.Undo2Redo(wbNum);
            List<UndoRedo> shape = this.listGraphics.GetShapeList(wbNum);

            if (this.gMain != null) this.gMain.Dispose();
            this.gMain = Graphics.FromImage(this.myImage);
            this.gMain.CompositingQuality = CompositingQuality.HighQuality;
            this.gMain.SmoothingMode = SmoothingMode.HighQuality;

            // Only background numbers 0 and 2 and those at or above _baseOffset are cleared before
            // the replay. Other numbers keep their current pixels underneath.
            if (this.listBkgnd.CurrentBkgnd.BkgndNum == 0)
            {
                this.gMain.Clear(this.iwbSetting.eraser_transparent.Color);
            }
            else if (this.listBkgnd.CurrentBkgnd.BkgndNum == 2)// 2 Blackboard (transparent)
            {
                this.gMain.Clear(this.iwbSetting.eraser_transparent.Color);
            }
            else if (this.listBkgnd.CurrentBkgnd.BkgndNum >= IWBBackgroundList._baseOffset)
            {
                this.gMain.Clear(this.iwbSetting.eraser_transparent.Color);
            }

            this.gMain.CompositingMode = CompositingMode.SourceOver;

            // The remaining entries are replayed onto a blank bitmap and then composited with
            // SourceOver. This keeps CLEARALL entries and eraser SourceCopy confined to that
            // layer.
            using (Bitmap tmpBmp = new Bitmap(this.myImage.Width, this.myImage.Height))
            {
                Graphics tmpG = System.Drawing.Graphics.FromImage(tmpBmp);
                tmpG.CompositingQuality = CompositingQuality.HighQuality;
                tmpG.SmoothingMode = SmoothingMode.HighQuality;
                DrawIWBGraphicsEX(ref tmpG, shape);

                tmpG.Flush();
                tmpG.Dispose();
                this.gMain.DrawImage(tmpBmp, new Point(0, 0));
            }

            this.SetMainImage();
            return this.listGraphics.GetUndoCount(wbNum) > 0 ? true : false;
        }
        /// <summary>
        /// Moves one entry back from redo to undo. A DRAW entry is painted on top of the current
        /// image without a full rebuild, and a CLEARALL entry re-runs the clear without adding
        /// another undo entry. Returns whether more redo entries remain, or false when there was
        /// nothing to redo.
        /// </summary>
        public bool MenuRedoClick()
        {
            int wbNum = this.listBkgnd.CurrentBkgnd.BkgndNum;
            UndoRedo u = this.listGraphics.Redo2Undo(wbNum);
            if (u != null)
            {
                if (u.MyAction == UndoRedoAction.DRAW)
                {
                    if (this.gMain != null) this.gMain.Dispose();
                    this.gMain = Graphics.FromImage(this.myImage);
                    this.gMain.CompositingQuality = CompositingQuality.HighQuality;
                    this.gMain.SmoothingMode = SmoothingMode.HighQuality;
                    DrawIWBGraphicsEX(ref this.gMain, u.DrawingShape);
                }
                else if (u.MyAction == UndoRedoAction.CLEARALL)
                {
                    this.MenuClearAll(false);
                }

                this.SetMainImage();
                return this.listGraphics.GetRedoCount(wbNum) > 0 ? true : false;
            }

            return false;
        }
        /// <summary>
        /// Clears myImage to transparent for background numbers 0, 1 and 2 and any at or above
        /// _baseOffset. With isAdd2Undo set, it stores a CLEARALL entry with no shape. Replay then
        /// wipes everything drawn before that entry, and undoing the entry restores the earlier
        /// shapes.
        /// </summary>
        public void MenuClearAll(bool isAdd2Undo)
        {
            getMyImage();
            if (this.gMain != null) this.gMain.Dispose();
            this.gMain = Graphics.FromImage(this.myImage);
            this.gMain.CompositingMode = CompositingMode.SourceCopy;
            if (this.listBkgnd.CurrentBkgnd.BkgndNum == 0)
            {
                this.gMain.Clear(this.iwbSetting.eraser_transparent.Color);
            }
            else if (this.listBkgnd.CurrentBkgnd.BkgndNum == 1)
            {
                this.gMain.Clear(this.iwbSetting.eraser_transparent.Color);
            }
            else if (this.listBkgnd.CurrentBkgnd.BkgndNum == 2)//Blackboard (transparent)
            {
                this.gMain.Clear(this.iwbSetting.eraser_transparent.Color);
            }
            else if (this.listBkgnd.CurrentBkgnd.BkgndNum >= IWBBackgroundList._baseOffset)
            {
                this.gMain.Clear(this.iwbSetting.eraser_transparent.Color);
            }

            this.gMain.CompositingMode = CompositingMode.SourceOver;
            this.SetMainImage();

            int wbNum = this.listBkgnd.CurrentBkgnd.BkgndNum;
            if (isAdd2Undo)
            {
                this.listGraphics.AddItem(wbNum, new UndoRedo(null, UndoRedoAction.CLEARALL));
            }
        }
        #endregion


        #region capture region 
        /// <summary>
        /// Stores a transparent filled rectangle as a DRAW entry, so cutting a region can be undone
        /// and replays as a cleared area.
        /// </summary>
        public void draw_select_region_empty(double left, double top, double cutWidth, double cutHeight)
        {
            GraphicsPath tmpPath = new GraphicsPath();
            Rectangle rect = new Rectangle((int)left, (int)top, (int)cutWidth, (int)cutHeight);
            tmpPath.AddRectangle(rect);
            SolidBrush tmpBrush=null;
            if (this.listBkgnd.CurrentBkgnd.BkgndNum == 0)
            {
                tmpBrush = new SolidBrush(this.iwbSetting.eraser_transparent.Color);
            }
            else if (this.listBkgnd.CurrentBkgnd.BkgndNum == 2)//Blackboard (transparent)
            {
                tmpBrush = new SolidBrush(this.iwbSetting.eraser_transparent.Color);
            }
            else if (this.listBkgnd.CurrentBkgnd.BkgndNum >= IWBBackgroundList._baseOffset)
            {
                tmpBrush = new SolidBrush(this.iwbSetting.eraser_transparent.Color);
            }

            IWBShape newShape = new IWBShape(tmpPath, DRAWING_MODE.FILL_RECTANGLE, tmpBrush);
            this.listGraphics.AddItem(this.listBkgnd.CurrentBkgnd.BkgndNum, new UndoRedo(newShape, UndoRedoAction.DRAW));
        }

        /// <summary>
        /// Copies the area from myImage, not from the screen. When moving rather than duplicating,
        /// it records the area as cleared. It then opens the copy as a floating image at the same
        /// bounds.
        /// </summary>
        public void duplicate_select_click(double left, double top, double cutWidth, double cutHeight ,bool isDuplicate  = false)
        {
            this.curDrawMode = DRAWING_MODE.LASSO_SELECT_FINISH_TO_MOVE;
            Image tmpBmp = GetSelectFrom_formTransparent(new Rectangle((int)left, (int)top, (int)cutWidth, (int)cutHeight));

            //Filled region with transparent color
            if (!isDuplicate)
            {
                this.draw_select_region_empty(left, top, cutWidth, cutHeight);
                SetMainImage();
            }

            this.open_RectBoundImage((Bitmap)tmpBmp, left, top, cutWidth, cutHeight);
        }

        /// <summary>
        /// The same copy as duplicate_select_click, without changing the mode or the undo list.
        /// </summary>
        public Bitmap copyRegion(double left, double top, double cutWidth, double cutHeight)
        {
            return GetSelectFrom_formTransparent(new Rectangle((int)left, (int)top, (int)cutWidth, (int)cutHeight));

        }


        /// <summary>
        /// cutRect is relative to offset, so offset (50,20) and cutRect (10,10,100,80) capture the
        /// screen area (60,30,100,80).
        /// </summary>
        public void captureRegion_select_click(Point offset, Rectangle cutRect)
        {

            Rectangle cutAddOffsetRect = new Rectangle(offset.X + cutRect.X, offset.Y + cutRect.Y, cutRect.Width, cutRect.Height);

            Bitmap tmpBitmap = this.GetSelectBitmap(cutAddOffsetRect);

            this.showInCopyItemDialog(tmpBitmap);

        }

        #endregion

        #region Brush Font Size Width, and Picture Mode choice

        /// <summary>
        /// SHAPE selects the shape brush but keeps the current drawing mode. MOUSE, STAMP and
        /// MOVESCROLL change the mode but keep the current brush.
        /// </summary>
        public void MenuSetBrushMode(BRUSH_MODE mode, int y = 0)
        {
            if (mode == BRUSH_MODE.ERASE)
            {
                this.curDrawMode = DRAWING_MODE.ERASE;
                this.listColor.SetCurrentBrush(BRUSH_MODE.ERASE);
            }
            else if (mode == BRUSH_MODE.SHAPE)
            {
                this.listColor.SetCurrentBrush(BRUSH_MODE.SHAPE);
            }
            else if (mode == BRUSH_MODE.COLOR1)
            {
                this.curDrawMode = DRAWING_MODE.PEN;
                this.listColor.SetCurrentBrush(BRUSH_MODE.COLOR1);
            }
            else if (mode == BRUSH_MODE.COLOR2)
            {
                this.curDrawMode = DRAWING_MODE.PEN;
                this.listColor.SetCurrentBrush(BRUSH_MODE.COLOR2);
            }
            else if (mode == BRUSH_MODE.MOUSE)
            {
                this.curDrawMode = DRAWING_MODE.MOUSE;
            }
            else if (mode == BRUSH_MODE.STAMP)
            {
                this.curDrawMode = DRAWING_MODE.STAMP;
            }
            else if (mode == BRUSH_MODE.MOVESCROLL)
            {
                this.curDrawMode = DRAWING_MODE.MOVESCROLL;
            }
        }

        /// <summary>
        /// Relies on the delegate's defaults, so the image opens in a 300x300 box at (0,0).
        /// </summary>
        private void prepare_to_paste_image_file(string fileName)
        {
            //** open with the default image size of 300x300.
            Bitmap tmpBmp = new Bitmap(fileName);
            this.open_RectBoundImage(tmpBmp);
        }

        #endregion

        #region export whiteboard,new whiteboard,remove whiteboard,load specific whiteboard

        public delegate void wbModeExport(string fileName, ExportAsFileType fileType, int start, int end);
        private event wbModeExport ctrlWBExport;

        /// <summary>
        /// The dialog result holds "FileType" and "exportAsFileName", and for PDF also "SaveRange"
        /// with optional "SaveRangeFrom" and "SaveRangeTo". A start and end of 0 mean the current
        /// page only. Other ranges are 1-based and inclusive, so "from 2 to 4" exports list indexes
        /// 1 to 3. A FileType not listed here exports nothing.
        /// </summary>
        public void exportWhiteboard()
        {
            List<IWBBackground> whiteBoardList = this.listBkgnd.GetWhiteBoardList();
            Object returnObject = openExportAsDialog(whiteBoardList.Count);
            whiteBoardList.Clear();
            whiteBoardList = null;
            if (returnObject != null)
            {
                Dictionary<String, String> settingOptions = returnObject as Dictionary<String, String>;

                if (settingOptions["FileType"] == "jpg")
                {
                    this.ctrlWBExport(settingOptions["exportAsFileName"], ExportAsFileType.JPG, 0, 0);
                }
                else if (settingOptions["FileType"] == "pdf")
                {
                    if (settingOptions["SaveRange"] == "current")
                    {
                        this.ctrlWBExport(settingOptions["exportAsFileName"], ExportAsFileType.PDF, 0, 0);
                    }
                    else if (settingOptions["SaveRange"] == "all")
                    {
                        List<IWBBackground> list = this.listBkgnd.GetWhiteBoardList();
                        this.ctrlWBExport(settingOptions["exportAsFileName"], ExportAsFileType.PDF, 1, list.Count);
                        list.Clear();
                        list = null;
                    }
                    else
                    {
                        this.ctrlWBExport(settingOptions["exportAsFileName"], ExportAsFileType.PDF, int.Parse(settingOptions["SaveRangeFrom"]), int.Parse(settingOptions["SaveRangeTo"]));
                    }
                }
                else if (settingOptions["FileType"] == "iwa")
                {
                    this.ctrlWBExport(settingOptions["exportAsFileName"], ExportAsFileType.IWA, 0, 0);
                }
            }
        }

        public List<IWBBackground> getPureWhiteboardList()
        {
            return this.listBkgnd.getPureWhiteboardList();
        }

        /// <summary>
        /// The background list is indexed by the numeric value of the mode enum.
        /// </summary>
        public string getDrawingMode_ID()
        {
            return this.listBkgnd._list[(int)BACKGROUND_MODE.DRAWING].ID;
        }

        /// <summary>
        /// The first whiteboard page sits at _baseOffset in the background list.
        /// </summary>
        public string getInitialWBMode_ID()
        {
            return this.listBkgnd._list[IWBBackgroundList._baseOffset].ID;
        }

        /// <summary>
        /// The limit is checked by equality at 99. The thumbnail of the page being left is saved
        /// before the new page becomes current.
        /// </summary>
        public void addNewWhiteboard()
        {
            if (this.listBkgnd.GetWhiteBoardCount() == 99)
            {
                MessageBox.Show("WhiteBoard number can not exceed 99");
                return;
            }

            SaveBitmap2Thumbnail();
            this.listBkgnd.AddWhiteBoard(true);
            this.SetWBPage(listBkgnd.CurrentBkgnd);
        }

        /// <summary>
        /// Drops the current page's shapes, removes the page and shows whichever page becomes
        /// current. Returns that page's whiteboard index.
        /// </summary>
        public int removeWhiteboard()
        {
            this.listGraphics.RemoveShapeList(this.listBkgnd.CurrentBkgnd.BkgndNum);
            this.listBkgnd.RemoveWhiteboard();
            this.SetWBPage(listBkgnd.CurrentBkgnd);
            return this.listBkgnd._indexWB;
        }

        /// <summary>
        /// Acts only for WHITEBOARD pages. It replays the page's shapes into a bitmap the size of
        /// myImage and swaps it in as a clone, since the using block disposes the temporary one.
        /// With myImage null, only the buttons and the host hand-off run.
        /// </summary>
        private void SetWBPage(IWBBackground iwbBkgnd)
        {
            #region if whiteboard -> draw in whiteboard

            if (iwbBkgnd.Mode == BACKGROUND_MODE.WHITEBOARD)
            {
                GC.Collect();
                if (myImage != null)
                {
                    List<UndoRedo> shape = this.listGraphics.GetShapeList(iwbBkgnd.BkgndNum);
                    using (Bitmap tmpBmp = new Bitmap(this.myImage.Width, this.myImage.Height))
                    {
                        Graphics tmp = Graphics.FromImage(tmpBmp);
                        DrawIWBGraphicsEX(ref tmp, shape);
                        tmp.Flush();
                        tmp.Dispose();
                        if (myImage != null)
                        {
                            myImage.Dispose();
                            myImage = null;
                        }
                        myImage = tmpBmp.Clone() as Bitmap;
                    }
                }

                this.setUndoRedo();
                SetMainImage();
            }
            #endregion
        }

        /// <summary>
        /// wb_index indexes the whiteboard-only list, and the same index is passed to SetCurrentWb.
        /// </summary>
        public void setWhiteboardUsing(int wb_index)
        {
            List<IWBBackground> whiteboards = this.getPureWhiteboardList();
            this.listBkgnd.SetCurrentWb(wb_index);
            this.SetWBPage(whiteboards[wb_index]);
        }

        /// <summary>
        /// JPEG and single-page PDF flatten the current myImage onto white, because JPEG has no
        /// alpha channel and the PDF pages are drawn from opaque images. A PDF range re-renders
        /// each selected page from its shape list on white, at myImage's size. IWA serialises the
        /// current page's list with BinaryFormatter. Any exception goes to DisplayExMsg, which logs
        /// it and closes the form.
        /// </summary>
        private void WhiteBoard_ctrlWBExport(string fileName, ExportAsFileType fileType, int start, int end)
        {
            try
            {

                Bitmap bmp2;
                string msg = string.Empty;
                if (fileType == ExportAsFileType.JPG)
                {
                    SaveBitmap2Thumbnail();
                    bmp2 = new Bitmap(myImage.Width, myImage.Height);
                    using (Graphics g = Graphics.FromImage(bmp2))
                    {
                        g.Clear(Color.White);
                        g.CompositingMode = CompositingMode.SourceOver;
                        g.CompositingQuality = CompositingQuality.HighQuality;
                        g.DrawImage(myImage, new Point(0, 0));
                        g.Flush();
                    }
                    bmp2.Save(fileName, System.Drawing.Imaging.ImageFormat.Jpeg);
                    bmp2.Dispose();
                }
                else if (fileType == ExportAsFileType.PDF)
                {
                     SaveBitmap2Thumbnail();
                     Bitmap tmp;
                     Image[] tmparr; 

                    if (start == 0 && end == 0)
                    {
                        tmp = new Bitmap(myImage.Width, myImage.Height);
                        using (Graphics g = Graphics.FromImage(tmp))
                        {
                            g.Clear(Color.White);
                            g.CompositingMode = CompositingMode.SourceOver;
                            g.CompositingQuality = CompositingQuality.HighQuality;
                            g.DrawImage(myImage, new Point(0, 0));
                            g.Flush();
                        }

                        tmparr = new Image[] { tmp };
                        // This goes through SaveBitmap2PDF, which returns before the file is
                        // written.
                        SaveBitmap2PDF(tmparr, fileName);
                    }
                    else
                    {



                        PdfSharp.Pdf.PdfDocument document = new PdfSharp.Pdf.PdfDocument();
                        document.PageLayout = PdfPageLayout.SinglePage;
                        List<IWBBackground> list = this.listBkgnd.GetWhiteBoardList();

                        for (int i = 0; i < list.Count; i++)
                        {
                            // start and end are 1-based and inclusive, so i runs from start-1 to
                            // end-1.
                            if (i >= start - 1 && i <= end - 1)
                            {
                                tmp = new Bitmap(myImage.Width, myImage.Height);
                                List<UndoRedo> shape = this.listGraphics.GetShapeList(list[i].BkgndNum);
                                Graphics g = Graphics.FromImage(tmp);
                                g.Clear(Color.White);
                                DrawIWBGraphicsEX(ref g, shape);
                                g.Flush();
                                g.Dispose();

                                PdfSharp.Pdf.PdfPage page = document.AddPage();
                                page.Orientation = PdfSharp.PageOrientation.Landscape;
                                // Converts pixels at 96 DPI to PDF points at 72 per inch. The
                                // product is computed in integers, so 1280 px gives 960 pt and
                                // 1001 px gives 750 rather than 750.75.
                                double pdfWidth = tmp.Width * 72 / 96;
                                page.Width = new PdfSharp.Drawing.XUnit(pdfWidth);
                                double pdfHeight = tmp.Height * 72 / 96;
                                page.Height = new PdfSharp.Drawing.XUnit(pdfHeight);

                                MemoryStream ms = new MemoryStream();
                                tmp.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                                PdfSharp.Drawing.XImage pageImage = PdfSharp.Drawing.XImage.FromStream(ms);
                                PdfSharp.Drawing.XGraphics gfx = PdfSharp.Drawing.XGraphics.FromPdfPage(page);
                                gfx.DrawImage(pageImage, 0.0, 0.0, page.Width.Value, page.Height.Value);
                                tmp.Dispose();
                            }
                        }

                        document.Save(fileName);



                    }
                }
                else if (fileType == ExportAsFileType.IWA)
                {
                    // Only the current page is archived. Each entry pairs a serialisable copy of
                    // its shape with its action, so CLEARALL entries are kept too.
                    List<UndoRedo> shape = this.listGraphics.GetShapeList(this.listBkgnd.CurrentBkgnd.BkgndNum);
                    //GraphicsItemWhiteBoard
                    Hashtable dataSet = new Hashtable();
                    DrawActionSet pDrawActionSet = new DrawActionSet();
                    pDrawActionSet.DrawActionList = new List<DrawAction>();
                    for (int ii = 0; ii < shape.Count; ii++)
                    {
                        pDrawActionSet.DrawActionList.Add(new DrawAction { Property1 = IWBShape_Serializable.convert_IWBShape_to_IWBShape_Serializable(shape[ii].DrawingShape), Property2 = shape[ii].MyAction });
                    }
                    dataSet.Add("version", IWA_VERSION);
                    dataSet.Add("drawActionSet", pDrawActionSet);
                    

                    IFormatter formatter = new BinaryFormatter();
                    // FileMode.Create overwrites an existing file.
                    using (Stream stream = File.Open(fileName, FileMode.Create))
                    {
                        formatter.Serialize(stream, dataSet);
                    }
                }
            }
            catch (Exception e)
            {
                DisplayExMsg(e);
            }

        }

        /// <summary>
        /// Replaces the current page's list with the loaded one and rebuilds myImage from it. An
        /// empty or null list leaves the bitmap and buttons as they were.
        /// </summary>
        public void load_UndoRedoList_to_Program(List<UndoRedo> loaded_UndoRedo)
        {
            if (loaded_UndoRedo != null)
            {
                this.listGraphics.SetShapeList(this.listBkgnd.CurrentBkgnd.BkgndNum, loaded_UndoRedo);
                List<UndoRedo> shape = this.listGraphics.GetShapeList(this.listBkgnd.CurrentBkgnd.BkgndNum);
                if (shape.Count > 0)
                {
                    using (Bitmap tmpBmp = new Bitmap(this.myImage.Width, this.myImage.Height))
                    {
                        Graphics tmp = Graphics.FromImage(tmpBmp);
                        WhiteBoard.DrawIWBGraphicsEX(ref tmp, shape);
                        tmp.Dispose();
                        this.myImage = tmpBmp.Clone() as Bitmap;
                        SetMainImage();
                        this.setUndoRedo();
                    }
                }
            }
        }

        /// <summary>
        /// Enables each button when the current page has at least one entry of that kind. The
        /// delegate must be assigned.
        /// </summary>
        public void setUndoRedo()
        {
            setUndoRedo_isEnable((this.listGraphics.GetUndoCount(this.listBkgnd.CurrentBkgnd.BkgndNum) > 0 ? true : false), (this.listGraphics.GetRedoCount(this.listBkgnd.CurrentBkgnd.BkgndNum) > 0 ? true : false));
        }
        #endregion
        #endregion

        #region Delegate functions ****************************************
        /// <summary>
        /// Stores a clone, so the caller keeps ownership of img.
        /// </summary>
        public void copyToMyImage(System.Drawing.Bitmap img)
        {
            this.myImage = img.Clone() as Bitmap;
        }
        #endregion

        #region DrawIWBGraphicsEX

        /// <summary>
        /// Replays entries in order. A CLEARALL entry clears everything drawn so far to
        /// transparent, so only later entries stay visible, and any other action is skipped. It
        /// starts in SourceOver so a caller's SourceCopy setting does not leak into the replay.
        /// </summary>
        public static void DrawIWBGraphicsEX(ref Graphics draw, List<UndoRedo> shapeList)
        {
            draw.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
            for (int i = 0; i < shapeList.Count; i++)
            {
                if (shapeList[i].MyAction == UndoRedoAction.DRAW)
                {
                    WhiteBoard.DrawIWBGraphicsEX(ref draw, shapeList[i].DrawingShape);
                }
                else if (shapeList[i].MyAction == UndoRedoAction.CLEARALL)
                {
                    draw.Clear(eraser_transparentColor);
                }
            }
        }

        /// <summary>
        /// Paints one shape under lockObj. A null shape paints nothing, but the mode is still reset
        /// to SourceOver at the end.
        /// </summary>
        private static void DrawIWBGraphicsEX(ref Graphics draw, IWBShape shape)
        {
            lock (lockObj)
            {
                if (shape != null)
                {

                    Graphics realdraw = draw;
                    Bitmap tmpbmp=null;
                    Graphics invisibleDraw=null;

                    if (shape.PaintMode == PAINT_MODE.PATH)
                    {
                        if (shape.DrawingPen != null)
                        {
                            // The stored width is truncated to an int before scaling: 7.6 at
                            // scaleFactor 2 gives 3.5.
                            Pen mypen = new Pen(shape.DrawingPen.Color, (int)shape.DrawingPen.Width / scaleFactor);
                            mypen.StartCap = System.Drawing.Drawing2D.LineCap.Round;
                            mypen.EndCap = System.Drawing.Drawing2D.LineCap.Round;
                            if (shape.DrawingMode == DRAWING_MODE.CIRCLE || shape.DrawingMode == DRAWING_MODE.RECTANGLE)
                            {
                                mypen.Alignment = System.Drawing.Drawing2D.PenAlignment.Inset;
                            }

                            // A translucent, non-eraser pen is forced to alpha 102 and drawn with
                            // SourceCopy onto a separate transparent layer the size of the clip.
                            // The layer is then blended once. Overlapping segment ends replace
                            // rather than stack alpha, so joints do not turn darker.
                            if (shape.DrawingPen.Color.A != 255 && (shape.DrawingPen.Color.ToArgb() != eraser_transparentColor.ToArgb()))
                            {
                                mypen.Color = Color.FromArgb(102, (int)shape.DrawingPen.Color.R, (int)shape.DrawingPen.Color.G, (int)shape.DrawingPen.Color.B);

                                tmpbmp = new Bitmap((int)draw.VisibleClipBounds.Width, (int)draw.VisibleClipBounds.Height);
                                invisibleDraw = Graphics.FromImage(tmpbmp);
                                invisibleDraw.CompositingMode = CompositingMode.SourceOver;
                                invisibleDraw.CompositingQuality = CompositingQuality.HighSpeed;
                                realdraw = invisibleDraw;
                                realdraw.CompositingMode = CompositingMode.SourceCopy;
                                realdraw.CompositingQuality = CompositingQuality.HighSpeed;
                            }
                            else
                            {
                                realdraw = draw;
                                realdraw.CompositingMode = CompositingMode.SourceOver;
                            }


                            // High-quality smoothing is used only for opaque pens.
                            if (shape.DrawingPen.Color.A == 255)
                            {
                                realdraw.CompositingQuality = CompositingQuality.HighQuality;
                                realdraw.SmoothingMode = SmoothingMode.HighQuality;
                            }

                            try
                            {

                                if (shape.DrawingPen != null)
                                {

                                    // The transparent eraser colour must replace pixels, so
                                    // SourceCopy is needed here.
                                    if (shape.DrawingPen.Color.ToArgb() == eraser_transparentColor.ToArgb())
                                    {
                                        realdraw.CompositingMode = CompositingMode.SourceCopy;
                                    }

                                }
                            }
                            catch (System.Exception pEx)
                            {
                            }

                            // A path whose point count is not 2, such as the starting dot, is
                            // filled. Two-point segments feed bezier smoothing, with the first
                            // start point entered twice. For segments A-B, B-C and C-D, the list
                            // grows [A,A], then [A,A,B], then [A,A,B,C], which draws A to B. The
                            // end point D added twice then draws B to C and C to D.
                            if (shape.ListGP != null && shape.ListGP.Count > 0)
                            {
                                List<PointF> listpoint = new List<PointF>();
                                PointF endPoint = PointF.Empty;
                                for (int i = 0; i < shape.ListGP.Count; i++)
                                {
                                    if (shape.ListGP[i].PointCount != 2)
                                    {
                                        //the dot put down where the stroke starts
                                        realdraw.FillPath(new SolidBrush(mypen.Color), shape.ListGP[i]);
                                        continue;
                                    }
                                    if (listpoint.Count == 0) listpoint.Add(shape.ListGP[i].PathPoints[0]);
                                    listpoint.Add(shape.ListGP[i].PathPoints[0]);
                                    endPoint = shape.ListGP[i].PathPoints[1];
                                    CalculateBezierPointEX(realdraw, mypen, listpoint.ToArray(), shape.Draw_size_type);
                                }
                                //a bezier ends at the last point but one: the end point twice draws the last two pieces
                                for (int i = 0; i < 2 && listpoint.Count > 0; i++)
                                {
                                    listpoint.Add(endPoint);
                                    CalculateBezierPointEX(realdraw, mypen, listpoint.ToArray(), shape.Draw_size_type);
                                }
                                listpoint.Clear();
                                listpoint = null;
                            }
                            else if (shape.DrawingPath != null)
                            {
                                // Shapes other than strokes are drawn directly from their single
                                // path.
                                realdraw.DrawPath(mypen, shape.DrawingPath);
                            }

                            // The translucent layer is blended onto the target once, after the
                            // whole stroke has been painted into it.
                            if (shape.DrawingPen != null)
                            {
                                if (shape.DrawingPen.Color.A != 255)
                                {
                                    if (shape.DrawingPen.Color.ToArgb() != eraser_transparentColor.ToArgb()
                                        && tmpbmp != null)
                                    {
                                        //draw用adding 的方式將2 graphics layer碰在一起
                                        draw.CompositingQuality = CompositingQuality.HighSpeed;
                                        draw.CompositingMode = CompositingMode.SourceOver;
                                        draw.DrawImage(tmpbmp, 0, 0);
                                    }
                                }
                            }

                            mypen.Dispose();
                        }
                    }
                    else
                    {

                        if (shape.PaintMode == PAINT_MODE.IMAGE)
                        {
                            try
                            {
                                // Draws from a copy of the stored image at the stored location.
                                // Failures only reach the console.
                                using (Bitmap img = new Bitmap(shape.DrawingImage))
                                    realdraw.DrawImage(img, shape.ImgLocation);
                            }
                            catch (Exception e)
                            {
                                Console.WriteLine(e.ToString());
                            }
                        }
                        else if (shape.PaintMode == PAINT_MODE.FILL)
                        {
                            try
                            {
                                // A fill in the transparent eraser colour uses SourceCopy, so it
                                // clears the area.
                                if (shape.DrawingBrush.Color.ToArgb() == eraser_transparentColor.ToArgb())
                                {
                                    realdraw.CompositingMode = CompositingMode.SourceCopy;
                                }
                                realdraw.FillPath(shape.DrawingBrush, shape.DrawingPath);

                                // After the fill, the path is also outlined with a 1-pixel pen of
                                // the same colour, so the edge pixels get that colour too.
                                Pen tmpPen = new Pen(shape.DrawingBrush.Color, 1);

                                tmpPen.StartCap = System.Drawing.Drawing2D.LineCap.Round;
                                tmpPen.EndCap = System.Drawing.Drawing2D.LineCap.Round;
                                realdraw.DrawPath(tmpPen, shape.DrawingPath);
                            }
                            catch (Exception e)
                            {
                                Console.WriteLine(e.ToString());
                            }

                        }
                    }

                    if (invisibleDraw != null) invisibleDraw.Dispose();
                    if (tmpbmp != null) tmpbmp.Dispose();

                }

                // Resetting the mode means callers never get the Graphics back in SourceCopy.
                draw.CompositingMode = CompositingMode.SourceOver;
            }
        }

        #endregion
        #region save bitmap, 1. save canvas. 2. save page thumbnail. 4. save pdf 5.
        /// <summary>
        /// Hands over a new clone each time, so later painting on myImage never alters what the
        /// host received.
        /// </summary>
        private void SetMainImage()
        {
            if ((myImage != null) && (setFinalLayer != null))
            {
                setFinalLayer(myImage.Clone() as Bitmap);
            }
        }

        /// <summary>
        /// Copies an area of myImage rather than of the screen. A zero width or height is raised to
        /// 1. The target is first filled with white at alpha 1, so fully transparent source pixels
        /// come out with alpha 1 instead of 0.
        /// </summary>
        private Bitmap GetSelectFrom_formTransparent(Rectangle selArea)
        {
            if (selArea.Width == 0) selArea.Width = 1;
            if (selArea.Height == 0) selArea.Height = 1;
            Bitmap bitmap = new Bitmap(selArea.Width, selArea.Height);
            System.Drawing.Graphics graphics = Graphics.FromImage(bitmap);
            Rectangle r = new Rectangle(new Point(0, 0), selArea.Size);

            using (Bitmap tmp = myImage.Clone() as Bitmap)
            {

                graphics.Clear(Color.FromArgb(1, 255, 255, 255));
                graphics.DrawImage(tmp, r, selArea, GraphicsUnit.Pixel);
                graphics.Flush();
            }

            graphics.Dispose();
            return bitmap;
        }

        /// <summary>
        /// Captures screen pixels, so selArea is in screen coordinates, and a zero size returns
        /// null. WHITEBOARD and MULTIPEN pages are pre-filled with white. DESKTOP, NONE and
        /// MULTI_SINGLE_PEN are captured as they are. Any other mode returns a blank transparent
        /// bitmap.
        /// </summary>
        public Bitmap GetSelectBitmap(Rectangle selArea)
        {
            if ((selArea.Width == 0) || (selArea.Height == 0))
            {
                return null;
            }
            Bitmap bitmap = new Bitmap(selArea.Width, selArea.Height);
            Graphics graphics = Graphics.FromImage(bitmap);
            graphics.CompositingQuality = CompositingQuality.HighQuality;
            graphics.SmoothingMode = SmoothingMode.HighQuality;
            Rectangle rect = new Rectangle(new Point(0, 0), selArea.Size);
            using (Bitmap src = new Bitmap(selArea.Width, selArea.Height))
            {
                using (Graphics srcGraphics = Graphics.FromImage(src))
                {
                    if ((this.listBkgnd.CurrentBkgnd.Mode == BACKGROUND_MODE.WHITEBOARD) || (this.listBkgnd.CurrentBkgnd.Mode == BACKGROUND_MODE.MULTIPEN))
                    {
                        srcGraphics.Clear(Color.White);
                        srcGraphics.CopyFromScreen(selArea.Left, selArea.Top, 0, 0, new Size(selArea.Width, selArea.Height));
                    }
                    else if ((this.listBkgnd.CurrentBkgnd.Mode == BACKGROUND_MODE.DESKTOP) || (this.listBkgnd.CurrentBkgnd.Mode == BACKGROUND_MODE.NONE) || 
						(this.listBkgnd.CurrentBkgnd.Mode == BACKGROUND_MODE.MULTI_SINGLE_PEN))
                    {
                        srcGraphics.CopyFromScreen(selArea.Left, selArea.Top, 0, 0, new Size(selArea.Width, selArea.Height));
                    }
                    srcGraphics.Flush();
                }
                graphics.DrawImage(src, new Point(0, 0));
            }
            return bitmap;
        }

        /// <summary>
        /// Builds a 100-pixel-wide thumbnail whose height is scaled in integers, so 1920x1080 gives
        /// 100x56. The previous thumbnail is disposed first. Exceptions only reach the console.
        /// </summary>
        public void SaveBitmap2Thumbnail()
        {
            try
            {
                if (myImage != null)
                {
                    if (listBkgnd._list[listBkgnd.CurrentBkgnd.BkgndNum].Thumbnail != null)
                    {
                        listBkgnd._list[listBkgnd.CurrentBkgnd.BkgndNum].Thumbnail.Dispose();
                    }
                    Bitmap tmpBmp = new Bitmap(100, (myImage.Height * 100 / myImage.Width));
                    using (Graphics graphics = Graphics.FromImage(tmpBmp))
                    {
                        graphics.DrawImage(myImage, new Rectangle(0, 0, 100, (myImage.Height * 100 / myImage.Width)), new Rectangle(0, 0, myImage.Width, myImage.Height), GraphicsUnit.Pixel);
                        graphics.Flush();
                    }
                    listBkgnd._list[listBkgnd.CurrentBkgnd.BkgndNum].Thumbnail = tmpBmp;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Normalises two corners into a rectangle. (100,50) and (40,90) give X 40, Y 50, width 60
        /// and height 40.
        /// </summary>
        private Rectangle CalculateRect(Point point1, Point point2)
        {
            return new Rectangle(
                new Point
                {
                    X = (point1.X > point2.X) ? point2.X : point1.X,
                    Y = (point1.Y > point2.Y) ? point2.Y : point1.Y
                },
                new Size(
                    Math.Abs(point1.X - point2.X),
                    Math.Abs(point1.Y - point2.Y)
                )
            );
        }

        /// <summary>
        /// Names files from the current year, month and day plus a four-digit counter one above the
        /// highest existing counter for that day. If counters 0003 and 0007 exist, the result ends
        /// in 0008. The path is returned without an extension.
        /// </summary>
        private string GetSavingFileName(string savingDir)
        {
            string name = DateTime.Now.Year.ToString() + "-" + DateTime.Now.Month.ToString("d2") + "-" + DateTime.Now.Day.ToString("d2") + "_";
            string[] files = Directory.GetFiles(savingDir, name + "*");
            int pickNum = 0;
            for (int i = 0; i < files.Length; i++)
            {
                string tmpStr = files[i].Substring(savingDir.Length + 1 + name.Length, 4);
                int tmpInt = int.Parse(tmpStr);
                if (tmpInt > pickNum) pickNum = tmpInt;
            }
            pickNum += 1;
            int lenDiff = 4 - (pickNum.ToString()).Length;
            for (int i = 0; i < lenDiff; i++)
            {
                name += "0";
            }
            name += pickNum;
            return savingDir + "\\" + name;
        }

        /// <summary>
        /// Uses a log folder next to the executable and the same counter rule, giving names of the
        /// form log_YYYYMMDD_NNNN.txt. The folder is created if missing.
        /// </summary>
        private string GetLogFileName()
        {
            string strPath = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;
            string dirPath = Path.GetDirectoryName(strPath) + "\\log\\";
            if (!Directory.Exists(dirPath)) Directory.CreateDirectory(dirPath);
            string fileName = "log_" + DateTime.Now.Year.ToString() + DateTime.Now.Month.ToString("d2") + DateTime.Now.Day.ToString("d2") + "_";
            DirectoryInfo di = new DirectoryInfo(dirPath);
            FileInfo[] fi = di.GetFiles(fileName + "*.txt");
            int pickNum = 0;
            for (int i = 0; i < fi.Length; i++)
            {
                string tmpStr = fi[i].Name.Substring(fileName.Length, 4);
                int tmpInt = int.Parse(tmpStr);
                if (tmpInt > pickNum) pickNum = tmpInt;
            }
            pickNum += 1;
            int lenDiff = 4 - (pickNum.ToString()).Length;
            for (int i = 0; i < lenDiff; i++)
            {
                fileName += "0";
            }
            fileName += pickNum.ToString();
            return dirPath + fileName + ".txt";
        }

        /// <summary>
        /// Shrinks an image only along its longer side, and only when that side exceeds wbRect. A
        /// 2000x1000 image with a wbRect width of 1600 becomes 1600x800. Square images are never
        /// rescaled because neither branch matches. The result is centred in the form.
        /// </summary>
        public void ReCalculateBitmap(String filePath, out Bitmap scaledBitmap, out Point imgLocation)
        {
            Bitmap inputBitmap = new Bitmap(ImageFromFile.LoadImageNoLock(filePath));
            int width = inputBitmap.Width;
            int height = inputBitmap.Height;
            if (inputBitmap.Width > inputBitmap.Height)
            {
                if (inputBitmap.Width > wbRect.Width)
                {
                    width = wbRect.Width;
                    height = inputBitmap.Height * wbRect.Width / inputBitmap.Width;
                }
            }
            else if (inputBitmap.Height > inputBitmap.Width)
            {
                if (inputBitmap.Height > wbRect.Height)
                {
                    width = inputBitmap.Width * wbRect.Height / inputBitmap.Height;
                    height = wbRect.Height;
                }
            }
            scaledBitmap = new Bitmap(inputBitmap, new Size(width, height));
            imgLocation = new Point((this.Width - scaledBitmap.Width) / 2, (this.Height - scaledBitmap.Height) / 2);
            inputBitmap.Dispose();
        }

        /// <summary>
        /// Like addNewWhiteboard, but without the 99-page check or saving the thumbnail.
        /// </summary>
        public void Add2WhiteBoard()

        {
            this.listBkgnd.AddWhiteBoard(true);
            this.SetWBPage(listBkgnd.CurrentBkgnd);
        }

        /// <summary>
        /// Returns at once. The worker thread immediately marshals back to the UI thread, where the
        /// PDF is built and saved.
        /// </summary>
        public void SaveBitmap2PDF(Image[] images, String savingName)
        {

            Thread th = new Thread(new ParameterizedThreadStart(ThreadSavePDF));
            Hashtable obj_pack = new Hashtable();

            obj_pack.Add("images", images);
            obj_pack.Add("saveName", savingName);
            th.Start(obj_pack);


        }

        delegate void dele_ThreadSavePDF(object obj);
        private void ThreadSavePDF(object obj)
        {

            // Invoke re-enters this method on the UI thread and blocks the worker until it
            // finishes.
            if (this.InvokeRequired)
            {
                Invoke(new dele_ThreadSavePDF(ThreadSavePDF), new object[] { obj });
                return;
            }

            Hashtable obj_pack = obj as Hashtable;
            Image[] img = obj_pack["images"] as Image[];
            String savingName = obj_pack["saveName"] as String;
            PdfSharp.Pdf.PdfDocument document = new PdfSharp.Pdf.PdfDocument();
            document.PageLayout = PdfPageLayout.SinglePage;
            for (int i = 0; i < img.Length; i++)
            {
                PdfSharp.Pdf.PdfPage page = document.AddPage();
                page.Orientation = PdfSharp.PageOrientation.Landscape;
                double pdfWidth = img[i].Width * 72 / 96;
                page.Width = new PdfSharp.Drawing.XUnit(pdfWidth);
                double pdfHeight = img[i].Height * 72 / 96;
                page.Height = new PdfSharp.Drawing.XUnit(pdfHeight);
                MemoryStream ms = new MemoryStream();
                img[i].Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                PdfSharp.Drawing.XImage pageImage = PdfSharp.Drawing.XImage.FromStream(ms);
                PdfSharp.Drawing.XGraphics gfx = PdfSharp.Drawing.XGraphics.FromPdfPage(page);
                gfx.DrawImage(pageImage, 0.0, 0.0, page.Width.Value, page.Height.Value);
                // Each image is disposed once its page is drawn, so the caller must not use the
                // array afterwards.
                img[i].Dispose();
            }
            document.Save(savingName);
        }

        /// <summary>
        /// Draws the middle span of the last four points as a smooth bezier. Control points come
        /// from segment midpoints weighted by segment length and a tension of 0.6. With fewer than
        /// four points, it only resets stroke_pen to the incoming pen. It returns the shared
        /// stroke_pen, which callers read but must not dispose. Exceptions are swallowed and the
        /// current stroke_pen is returned.
        /// </summary>
        private static Pen CalculateBezierPointEX(Graphics graph, Pen pen, PointF[] point_array, DRAW_SIZE_TYPE sizeType)
        {
            try
            {
                int pointCount = point_array.Length;

                if (pointCount < 4)
                {
                    if (stroke_pen != null) stroke_pen.Dispose();
                    stroke_pen = pen.Clone() as Pen;
                }
                else
                {
                    PointF point0 = new PointF();
                    PointF point1 = new PointF();
                    PointF point2 = new PointF();
                    PointF point3 = new PointF();
                    point3 = point_array[pointCount - 1];
                    point2 = point_array[pointCount - 2];
                    point1 = point_array[pointCount - 3];
                    point0 = point_array[pointCount - 4];
                    float m1x = (point0.X + point1.X) / 2;
                    float m1y = (point0.Y + point1.Y) / 2;
                    float m2x = (point1.X + point2.X) / 2;
                    float m2y = (point1.Y + point2.Y) / 2;
                    float m3x = (point2.X + point3.X) / 2;
                    float m3y = (point2.Y + point3.Y) / 2;
                    float distance1 = (float)Math.Sqrt((point1.X - point0.X) * (point1.X - point0.X) + (point1.Y - point0.Y) * (point1.Y - point0.Y));
                    float distance2 = (float)Math.Sqrt((point2.X - point1.X) * (point2.X - point1.X) + (point2.Y - point1.Y) * (point2.Y - point1.Y));
                    float distance3 = (float)Math.Sqrt((point3.X - point2.X) * (point3.X - point2.X) + (point3.Y - point2.Y) * (point3.Y - point2.Y));
                    // sd1 and sd2 give where the midpoint lines are split by relative segment
                    // length. Equal segments give 0.5.
                    float sd1 = distance1 / (distance1 + distance2);
                    float sd2 = distance2 / (distance2 + distance3);
                    float m1x1 = m1x + (m2x - m1x) * sd1;
                    float m1y1 = m1y + (m2y - m1y) * sd1;
                    float m2x2 = m2x + (m3x - m2x) * sd2;
                    float m2y2 = m2y + (m3y - m2y) * sd2;
                    float tension = 0.6f;
                    float c1x = (m2x - m1x1) * tension + point1.X;
                    float c1y = (m2y - m1y1) * tension + point1.Y;
                    float c2x = (m2x - m2x2) * tension + point2.X;
                    float c2y = (m2y - m2y2) * tension + point2.Y;
                    Pen bezierPen = pen.Clone() as Pen;

                    float stroke_width = bezierPen.Width;
                    // size_ratio grows with the latest step length d3. For width 9, 2w/3 is 6, so
                    // d3 = 40 gives (40-10)/6 = 5, and any step up to 16 gives the floor of 1.
                    float size_ratio = Math.Max(1, (distance3 - 10f) / ((2f * stroke_width) / 3f));

                    float size_base = 0.7f;
                    float size_ratio_plus = 0.3f;

                    if (sizeType == DRAW_SIZE_TYPE.STROKE)
                    {
                        // STROKE narrows with speed. With the previous width 9, ratio 5 and width
                        // 9, this gives max(2.97, 6.3 + 0.54) = 6.84. At ratio 1 it eases back
                        // toward the pen width.
                        bezierPen.Width = (float)Math.Max(stroke_width * 0.33, stroke_pen.Width * size_base + (stroke_width / size_ratio) * size_ratio_plus);
                    }
                    else if (sizeType == DRAW_SIZE_TYPE.ERASER_AUTOSIZE)
                    {
                        // ERASER_AUTOSIZE widens with speed. The same numbers give 6.3 + 13.5 =
                        // 19.8.
                        bezierPen.Width = (float)Math.Max(stroke_width * 0.33, stroke_pen.Width * size_base + (stroke_width * size_ratio) * size_ratio_plus);
                    }
                    // Stored so the next piece starts from this width.
                    stroke_pen.Width = bezierPen.Width;

                    graph.DrawBezier(bezierPen, point1.X, point1.Y, c1x, c1y, c2x, c2y, point2.X, point2.Y);
                    bezierPen.Dispose();
                }
            }
            catch (Exception e)
            {
            }
            return stroke_pen;
        }

        #endregion


        #region Error handler
        /// <summary>
        /// Shows a generic message, writes the exception message and each stack frame's file,
        /// method, line and column to a new UTF-16 log file, then closes the form. Any failure
        /// while logging is swallowed, and the form closes regardless. File and line details appear
        /// only when debug symbols are present.
        /// </summary>
        private void DisplayExMsg(Exception ex)
        {
            StackTrace trace = new StackTrace(ex, true);
            try
            {

                string msgStr = "DORMETRO IWB Error";

                string msgBody = "Whoops! Sorry, we got an error.";
                MessageBox.Show(msgBody, msgStr, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                FileStream fileStream = new FileStream(GetLogFileName(), FileMode.Create, FileAccess.ReadWrite, System.IO.FileShare.ReadWrite);
                string msgContent = ex.Message;
                for (int i = 0; i < trace.FrameCount; i++)
                {
                    StackFrame frame = trace.GetFrame(i);
                    msgContent += "\n\nFile Name : " + frame.GetFileName()
                        + "\nMethod : " + frame.GetMethod()
                        + "\nLine : " + frame.GetFileLineNumber()
                        + "\tColumn : " + frame.GetFileColumnNumber();
                }
                byte[] writeData = Encoding.Unicode.GetBytes(msgContent);
                fileStream.Write(writeData, 0, writeData.Length);
                fileStream.Flush();
                fileStream.Close();
                fileStream.Dispose();
            }
            catch { }
            this.Close();
        }
        #endregion

        #region designer
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WhiteBoard));
            this.SuspendLayout();
            resources.ApplyResources(this, "$this");
            this.Name = "WhiteBoard";
            this.ResumeLayout(false);
        }
        #endregion

        #region setLanguage
        /// <summary>
        /// Switches the current thread's UI culture and re-applies localised resources to this form
        /// and its child controls.
        /// </summary>
        public void SetLanguage(String lang)
        {

            this.iwbSetting.language.Lang = lang;

            System.Globalization.CultureInfo _lang = new System.Globalization.CultureInfo(lang);
            System.Threading.Thread.CurrentThread.CurrentUICulture = _lang;

            ApplyResourceToControl(this.resources, this, _lang);

            Control[] controlArray = { };
            for (int i = 0; i < controlArray.Length; i++)
            {
                System.ComponentModel.ComponentResourceManager res = new System.ComponentModel.ComponentResourceManager(controlArray[i].GetType());
                ApplyResourceToControl(res, controlArray[i], _lang);
            }
        }

        /// <summary>
        /// Recurses through child controls before applying resources to the control itself. A
        /// MenuStrip also gets its items and their drop-downs applied.
        /// </summary>
        public static void ApplyResourceToControl(System.ComponentModel.ComponentResourceManager res, Control control, System.Globalization.CultureInfo lang)
        {

            if (control.GetType() == typeof(MenuStrip))
            {
                MenuStrip t = (MenuStrip)control;
                ApplyResourceToToolStripItemCollection(t.Items, res, lang);
            }

            foreach (Control t in control.Controls)
            {
                ApplyResourceToControl(res, t, lang);
                res.ApplyResources(t, t.Name, lang);
            }
            res.ApplyResources(control, control.Name, lang);
        }

        /// <summary>
        /// Recurses into the drop-down items of each menu item before applying resources to the
        /// item itself.
        /// </summary>
        private static void ApplyResourceToToolStripItemCollection(System.Windows.Forms.ToolStripItemCollection col, System.ComponentModel.ComponentResourceManager res,
            System.Globalization.CultureInfo lang)
        {
            for (int i = 0; i < col.Count; i++)
            {
                ToolStripItem item = (ToolStripMenuItem)col[i];
                if (item.GetType() == typeof(ToolStripMenuItem))
                {
                    ToolStripMenuItem t = (ToolStripMenuItem)item;
                    ApplyResourceToToolStripItemCollection(t.DropDownItems, res, lang);
                }
                res.ApplyResources(item, item.Name, lang);
            }
        }
        #endregion

    }
}
