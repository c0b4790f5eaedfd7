/*
 * A WPF single-column main menu that turns clicks on mode, pen, shape, eraser and action buttons
 * into calls on public delegate fields and keeps its own button highlights and icons in step. The
 * mode, SingleMultiPen_Mode, currentBrush and ColorBrush properties are shared state: their
 * setters redraw the matching buttons, and some also raise a callback. Click handlers read
 * currentBrush before changing it, so a second click on the active tool toggles the colour plate
 * while a click on another tool hides it. Tool icons are built at run time by render_button, which
 * tints a mask bitmap and draws the tool picture over it.
 */
namespace com.dormetro.Annotator
{
	using iwb;
	using System;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;
	using System.Windows.Media;
	public partial class UC_SingleCol_MainMenu : System.Windows.Controls.UserControl
	{
		public const int totalDefaultHeight = 578;
		public enum SingleMultiPenMode
		{
			SinglePen,
			MultiPen
		}
		public enum RecordingToolIcon
		{
			recording,
			not_recording
		}
		public delegate void dele_SetColorPlateVisibility(System.Windows.Visibility visi);
		public delegate void dele_menuToolClick(MenuTool m, object sender = null);
		public delegate void dele_modeChange(AnnotatorMode annotatorMode);
		public delegate void dele_setMainMenuPosition(iwb.MainMenuPosition mmpos);
		public delegate void dele_setSingleMultiPenMode(UC_SingleCol_MainMenu.SingleMultiPenMode mpm);
		public delegate void dele_toggleColorPlate();
		private AnnotatorMode annotatorMode;
		private UC_SingleCol_MainMenu.SingleMultiPenMode singleMultiPenMode = UC_SingleCol_MainMenu.SingleMultiPenMode.MultiPen;
		/// <summary>
		/// Fixed ARGB colours for the mode highlight rectangles; the brush fields below wrap them
		/// once per instance.
		/// </summary>
		private static System.Windows.Media.Color modeDrawingRectColor = System.Windows.Media.Color.FromArgb(255, 0, 153, 204);
		private static System.Windows.Media.Color modeDesktopRectColor = System.Windows.Media.Color.FromArgb(255, 118, 185, 0);
		private static System.Windows.Media.Color modeWhiteboardRectColor = System.Windows.Media.Color.FromArgb(255, 23, 115, 182);
		private static System.Windows.Media.Color modeMultipenRectColor = System.Windows.Media.Color.FromArgb(255, 255, 168, 38);
		private System.Windows.Media.SolidColorBrush modeDrawingRectBgColor = new System.Windows.Media.SolidColorBrush(UC_SingleCol_MainMenu.modeDrawingRectColor);
		private System.Windows.Media.SolidColorBrush modeDesktopRectBgColor = new System.Windows.Media.SolidColorBrush(UC_SingleCol_MainMenu.modeDesktopRectColor);
		private System.Windows.Media.SolidColorBrush modeWhiteboardRectBgColor = new System.Windows.Media.SolidColorBrush(UC_SingleCol_MainMenu.modeWhiteboardRectColor);
		private System.Windows.Media.SolidColorBrush modeMultipenRectBgColor = new System.Windows.Media.SolidColorBrush(UC_SingleCol_MainMenu.modeMultipenRectColor);
		/// <summary>
		/// Mid-grey background placed behind whichever tool button currentBrush selects.
		/// </summary>
		private System.Windows.Media.SolidColorBrush selected_toolBackgroundColor = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 169, 169, 169));
		/// <summary>
		/// Mode and record icons are loaded from the assembly's pack resources when each instance
		/// is built; the plain and _On pairs are swapped by the mode setter.
		/// </summary>
		private System.Windows.Media.ImageSource modeDrawingImg = new ImageSourceConverter().ConvertFromString("pack://application:,,,/com.dormetro.Annotator;component/image/mainMenu/mode_drawing.png") as ImageSource;
		private System.Windows.Media.ImageSource modeDesktopImg = new ImageSourceConverter().ConvertFromString("pack://application:,,,/com.dormetro.Annotator;component/image/mainMenu/mode_dekstop.png") as ImageSource;
		private System.Windows.Media.ImageSource modeWhiteboardImg = new ImageSourceConverter().ConvertFromString("pack://application:,,,/com.dormetro.Annotator;component/image/mainMenu/mode_whiteboard.png") as ImageSource;
		private System.Windows.Media.ImageSource modeMultipenImg = new ImageSourceConverter().ConvertFromString("pack://application:,,,/com.dormetro.Annotator;component/image/mainMenu/mode_multipen.png") as ImageSource;
		private System.Windows.Media.ImageSource modeDrawingImg_On = new ImageSourceConverter().ConvertFromString("pack://application:,,,/com.dormetro.Annotator;component/image/mainMenu/mode_drawing_on.png") as ImageSource;
		private System.Windows.Media.ImageSource modeDesktopImg_On = new ImageSourceConverter().ConvertFromString("pack://application:,,,/com.dormetro.Annotator;component/image/mainMenu/mode_desktop_on.png") as ImageSource;
		private System.Windows.Media.ImageSource modeWhiteboardImg_On = new ImageSourceConverter().ConvertFromString("pack://application:,,,/com.dormetro.Annotator;component/image/mainMenu/mode_whiteboard_on.png") as ImageSource;
		private System.Windows.Media.ImageSource modeMultipenImg_On = new ImageSourceConverter().ConvertFromString("pack://application:,,,/com.dormetro.Annotator;component/image/mainMenu/mode_multipen_on.png") as ImageSource;
		private System.Windows.Media.ImageSource recordingIcon1 = new ImageSourceConverter().ConvertFromString("pack://application:,,,/com.dormetro.Annotator;component/image/mainMenu/func_record_start.png") as ImageSource;
		private System.Windows.Media.ImageSource recordingIcon2 = new ImageSourceConverter().ConvertFromString("pack://application:,,,/com.dormetro.Annotator;component/image/mainMenu/btn_record_stop.png") as ImageSource;
		/// <summary>
		/// Callback fields are null until the host assigns them, so nothing is raised during
		/// construction.
		/// </summary>
		public UC_SingleCol_MainMenu.dele_modeChange modeChange;
		public UC_SingleCol_MainMenu.dele_menuToolClick menuToolClick;
		public UC_SingleCol_MainMenu.dele_toggleColorPlate toggleColorPlate;
		public UC_SingleCol_MainMenu.dele_SetColorPlateVisibility setColorPlateVisibility;
		public UC_SingleCol_MainMenu.dele_setSingleMultiPenMode setSingleMultiPenMode;
		/// <summary>
		/// Backing fields for the properties below; render_button reads currentBrush and
		/// currentBrushShape to pick which pictures to draw.
		/// </summary>
		private iwb.BRUSH_MODE m_currentBrush;
		private BrushShape m_brushShape;
		private System.Windows.Media.SolidColorBrush m_ColorBrush;
		private iwb.MainMenuPosition m_mmpos;
		public UC_SingleCol_MainMenu.dele_setMainMenuPosition setMainMenuPosition;
		/// <summary>
		/// Setting the mode redraws the mode buttons and then notifies modeChange with the new
		/// value.
		/// </summary>
		public AnnotatorMode mode
		{
			get
			{
				return this.annotatorMode;
			}
			set
			{
				this.annotatorMode = value;
				// Both images are reset to their off pictures first, so only the branch below
				// decides which one is lit.
				this.modeDrawing.Source = this.modeDrawingImg;
				this.modeWhiteboard.Source = this.modeWhiteboardImg;
				switch (value)
				{
				case AnnotatorMode.DrawingMode:
				{
					this.modeDrawing.Source = this.modeDrawingImg_On;
					this.modeDrawingRect.Fill = this.modeDrawingRectBgColor;
					this.modeWhiteboardRect.Fill = null;
					// The mouse tool is disabled only in whiteboard mode and enabled in every
					// other mode handled here.
					this.mouseTool.IsEnabled = true;
					break;
				}
				case AnnotatorMode.WhiteBoardMode:
				{
					this.modeWhiteboard.Source = this.modeWhiteboardImg_On;
					this.modeDrawingRect.Fill = null;
					this.modeWhiteboardRect.Fill = this.modeWhiteboardRectBgColor;
					this.mouseTool.IsEnabled = false;
					break;
				}
				// Desktop and multipen modes clear both highlight rectangles and leave the drawing
				// and whiteboard images off.
				case AnnotatorMode.DesktopMode:
				case AnnotatorMode.MultipenMode:
				{
					this.modeDrawingRect.Fill = null;
					this.modeWhiteboardRect.Fill = null;
					this.mouseTool.IsEnabled = true;
					break;
				}
				}
				// The callback runs after the visuals are updated, so a listener reading this
				// control sees the new state.
				if (this.modeChange != null)
				{
					this.modeChange(value);
				}
			}
		}
		public UC_SingleCol_MainMenu.SingleMultiPenMode SingleMultiPen_Mode
		{
			get
			{
				return this.singleMultiPenMode;
			}
			// SinglePen gives toolset_2 a dark grey background (89, 87, 88) and MultiPen clears
			// it; setSingleMultiPenMode is then raised with the value.
			set
			{
				this.singleMultiPenMode = value;
				if (this.singleMultiPenMode == UC_SingleCol_MainMenu.SingleMultiPenMode.SinglePen)
				{
					this.toolset_2.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 89, 87, 88));
				}
				else
				{
					this.toolset_2.Background = null;
				}
				if (this.setSingleMultiPenMode != null)
				{
					this.setSingleMultiPenMode(value);
				}
			}
		}
		public iwb.BRUSH_MODE currentBrush
		{
			get
			{
				return this.m_currentBrush;
			}
			// Clears the backgrounds of all five tool buttons, then highlights the one matching
			// the new value. Any other BRUSH_MODE leaves no button highlighted. This setter raises
			// no callback.
			set
			{
				this.m_currentBrush = value;
				this.color_1.Background = null;
				this.color_2.Background = null;
				this.eraser.Background = null;
				this.shape_1.Background = null;
				this.mouseTool.Background = null;
				switch (value)
				{
				case iwb.BRUSH_MODE.MOUSE:
					this.mouseTool.Background = this.selected_toolBackgroundColor;
					return;
				case iwb.BRUSH_MODE.COLOR1:
					this.color_1.Background = this.selected_toolBackgroundColor;
					return;
				case iwb.BRUSH_MODE.COLOR2:
					this.color_2.Background = this.selected_toolBackgroundColor;
					return;
				case iwb.BRUSH_MODE.ERASE:
					this.eraser.Background = this.selected_toolBackgroundColor;
					return;
				case iwb.BRUSH_MODE.SHAPE:
					this.shape_1.Background = this.selected_toolBackgroundColor;
					return;
				default:
					return;
				}
			}
		}
		public BrushShape currentBrushShape
		{
			get
			{
				return this.m_brushShape;
			}
			// Only stores the shape; the shape button's icon is not redrawn until ColorBrush is
			// set while SHAPE is active or refreshShapeIcon is called.
			set
			{
				this.m_brushShape = value;
			}
		}
		public System.Windows.Media.SolidColorBrush ColorBrush
		{
			get
			{
				return this.m_ColorBrush;
			}
			// Stores the brush and re-renders the icon of the active tool only, tinted with the
			// brush colour. COLOR1 and COLOR2 redraw the pen buttons, SHAPE redraws shape_1, and
			// ERASE or MOUSE change no icon. The temporary GDI bitmap is disposed once it has been
			// converted for WPF.
			set
			{
				this.m_ColorBrush = value;
				if (this.currentBrush == iwb.BRUSH_MODE.COLOR1)
				{
					Bitmap bitmap = (Bitmap)this.render_button(com.dormetro.wpf_lib.ImageAPI.wpfColor_to_winFromColor(this.m_ColorBrush.Color));
					this.color_1.Image = com.dormetro.wpf_lib.ImageAPI.BitmapToBitmapImage(bitmap);
					bitmap.Dispose();
					return;
				}
				if (this.currentBrush == iwb.BRUSH_MODE.COLOR2)
				{
					Bitmap bitmap2 = (Bitmap)this.render_button(com.dormetro.wpf_lib.ImageAPI.wpfColor_to_winFromColor(this.m_ColorBrush.Color));
					this.color_2.Image = com.dormetro.wpf_lib.ImageAPI.BitmapToBitmapImage(bitmap2);
					bitmap2.Dispose();
					return;
				}
				if (this.currentBrush == iwb.BRUSH_MODE.ERASE)
				{
					return;
				}
				if (this.currentBrush == iwb.BRUSH_MODE.SHAPE)
				{
					Bitmap bitmap3 = (Bitmap)this.render_button(com.dormetro.wpf_lib.ImageAPI.wpfColor_to_winFromColor(this.m_ColorBrush.Color));
					this.shape_1.Image = com.dormetro.wpf_lib.ImageAPI.BitmapToBitmapImage(bitmap3);
					bitmap3.Dispose();
				}
			}
		}
		public iwb.MainMenuPosition MainMenuPosition
		{
			get
			{
				return this.m_mmpos;
			}
			// Only stores the position; no layout change is made here for any value.
			set
			{
				this.m_mmpos = value;
				if (value == iwb.MainMenuPosition.MainMenu_Right)
				{
					return;
				}
			}
		}
		/// <summary>
		/// The delegate fields are still null here, so these property sets update only the visuals
		/// and raise no callbacks.
		/// </summary>
		public UC_SingleCol_MainMenu()
		{
			this.InitializeComponent();
			// The mode is first set to DesktopMode, then set again to MultipenMode at the end,
			// after the brush and pen settings are applied.
			this.mode = AnnotatorMode.DesktopMode;
			this.singleMultiPenMode = UC_SingleCol_MainMenu.SingleMultiPenMode.MultiPen;
			// ColorBrush is set before currentBrush is assigned, so its icon re-render depends on
			// the default currentBrush value. The next line then replaces the stored brush
			// directly, without re-rendering.
			this.ColorBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 0, 102, 255));
			this.m_ColorBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 0, 102, 255));
			this.currentBrush = iwb.BRUSH_MODE.COLOR1;
			this.currentBrushShape = BrushShape.line;
			this.SingleMultiPen_Mode = UC_SingleCol_MainMenu.SingleMultiPenMode.MultiPen;
			this.mode = AnnotatorMode.MultipenMode;
		}
		private void modeDrawing_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			this.mode = AnnotatorMode.DrawingMode;
			e.Handled = true;
		}
		private void modeDesktop_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			this.mode = AnnotatorMode.DesktopMode;
			e.Handled = true;
		}
		private void modeMultipen_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			this.mode = AnnotatorMode.MultipenMode;
			e.Handled = true;
		}
		private void modeWhiteboard_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			this.mode = AnnotatorMode.WhiteBoardMode;
			e.Handled = true;
		}
		/// <summary>
		/// SingleMultiPen_Mode is set before mode, so setSingleMultiPenMode fires before
		/// modeChange; both pen handlers then switch to multipen mode.
		/// </summary>
		private void singlePen_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			this.SingleMultiPen_Mode = UC_SingleCol_MainMenu.SingleMultiPenMode.SinglePen;
			this.mode = AnnotatorMode.MultipenMode;
			e.Handled = true;
		}
		private void multiPen_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			this.SingleMultiPen_Mode = UC_SingleCol_MainMenu.SingleMultiPenMode.MultiPen;
			this.mode = AnnotatorMode.MultipenMode;
			e.Handled = true;
		}
		/// <summary>
		/// Builds a tool icon from two resource bitmaps: a mask (the BK picture) and the tool
		/// picture. The pen pair is chosen when currentBrush is COLOR1 or COLOR2. Otherwise
		/// currentBrushShape picks the pair from eight shapes. The tool picture is cloned as the
		/// canvas, the mask is tinted and drawn onto it, and the original tool picture is drawn on
		/// top. The caller owns and disposes the returned clone.
		/// </summary>
		private System.Drawing.Image render_button(System.Drawing.Color color)
		{
			Bitmap bitmap = null;
			Bitmap bitmap2 = null;
			if (this.currentBrush == iwb.BRUSH_MODE.COLOR1 || this.currentBrush == iwb.BRUSH_MODE.COLOR2)
			{
				bitmap = global::com.dormetro.Annotator.Properties.Resources.penBK;
				bitmap2 = global::com.dormetro.Annotator.Properties.Resources.pen;
			}
			else
			{
				if (this.currentBrushShape == BrushShape.line)
				{
					bitmap = global::com.dormetro.Annotator.Properties.Resources.lineBK;
					bitmap2 = global::com.dormetro.Annotator.Properties.Resources.line;
				}
				else
				{
					if (this.currentBrushShape == BrushShape.oval)
					{
						bitmap = global::com.dormetro.Annotator.Properties.Resources.circleBK;
						bitmap2 = global::com.dormetro.Annotator.Properties.Resources.circle;
					}
					else
					{
						if (this.currentBrushShape == BrushShape.rect)
						{
							bitmap = global::com.dormetro.Annotator.Properties.Resources.rectangleBK;
							bitmap2 = global::com.dormetro.Annotator.Properties.Resources.rectangle;
						}
						else
						{
							if (this.currentBrushShape == BrushShape.triangle)
							{
								bitmap = global::com.dormetro.Annotator.Properties.Resources.triangleBK;
								bitmap2 = global::com.dormetro.Annotator.Properties.Resources.triangle;
							}
							else
							{
								if (this.currentBrushShape == BrushShape.drawCompass)
								{
									bitmap = global::com.dormetro.Annotator.Properties.Resources.compassesBK;
									bitmap2 = global::com.dormetro.Annotator.Properties.Resources.compasses;
								}
								else
								{
									if (this.currentBrushShape == BrushShape.fillOval)
									{
										bitmap = global::com.dormetro.Annotator.Properties.Resources.circlefillBK;
										bitmap2 = global::com.dormetro.Annotator.Properties.Resources.circlefill;
									}
									else
									{
										if (this.currentBrushShape == BrushShape.fillRect)
										{
											bitmap = global::com.dormetro.Annotator.Properties.Resources.rectanglefillBK;
											bitmap2 = global::com.dormetro.Annotator.Properties.Resources.rectanglefill;
										}
										else
										{
											if (this.currentBrushShape == BrushShape.fillTriangle)
											{
												bitmap = global::com.dormetro.Annotator.Properties.Resources.trianglefillBK;
												bitmap2 = global::com.dormetro.Annotator.Properties.Resources.trianglefill;
											}
										}
									}
								}
							}
						}
					}
				}
			}
			// The clone is the drawing surface, so the resource picture itself is not drawn on.
			Bitmap bitmap3 = (Bitmap)bitmap2.Clone();
			using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bitmap3))
			{
				graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
				graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
				graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
				ColorMap[] map = new ColorMap[]
				{
					new ColorMap
					{
						OldColor = System.Drawing.Color.White,
						NewColor = color
					}
				};
				System.Drawing.Imaging.ImageAttributes imageAttributes = new System.Drawing.Imaging.ImageAttributes();
				imageAttributes.SetRemapTable(map);
				// Every pixel of the mask whose alpha is not 0 is replaced with the given colour,
				// alpha included. For example, a mask pixel at alpha 40 becomes fully opaque blue
				// (255, 0, 102, 255) with the default colour. Fully transparent pixels stay
				// transparent.
				for (int i = 0; i < bitmap.Height; i++)
				{
					for (int j = 0; j < bitmap.Width; j++)
					{
						System.Drawing.Color pixel = bitmap.GetPixel(j, i);
						if (pixel.A != 0)
						{
							bitmap.SetPixel(j, i, color);
						}
					}
				}
				// The tinted mask goes down first and the tool picture is drawn over it at its own
				// size, so the tool outline stays visible above the colour.
				graphics.DrawImage(bitmap, 0, 0);
				System.Drawing.Image image = bitmap2;
				graphics.DrawImage(image, 0, 0, image.Width, image.Height);
				image.Dispose();
				imageAttributes.Dispose();
			}
			bitmap.Dispose();
			return bitmap3;
		}
		/// <summary>
		/// Re-renders shape_1 with the given colour. The pictures used still follow currentBrush:
		/// pen pictures when it is COLOR1 or COLOR2, otherwise those for currentBrushShape.
		/// </summary>
		public void refreshShapeIcon(System.Windows.Media.Color cc)
		{
			Bitmap bitmap = (Bitmap)this.render_button(com.dormetro.wpf_lib.ImageAPI.wpfColor_to_winFromColor(cc));
			this.shape_1.Image = com.dormetro.wpf_lib.ImageAPI.BitmapToBitmapImage(bitmap);
			bitmap.Dispose();
		}
		/// <summary>
		/// Hides the triangle marker on the four tool buttons, then shows it on sender when sender
		/// is a MenuButton. Passing null, as mouseTool_Click does, leaves every marker hidden.
		/// </summary>
		private void hideAndShowMenuBtnTriangle(object sender = null)
		{
			this.color_1.HasTriangleIcon = false;
			this.color_2.HasTriangleIcon = false;
			this.shape_1.HasTriangleIcon = false;
			this.eraser.HasTriangleIcon = false;
			if (sender != null && sender is com.dormetro.wpf_lib.MenuButton)
			{
				(sender as com.dormetro.wpf_lib.MenuButton).HasTriangleIcon = true;
			}
		}
		/// <summary>
		/// currentBrush is compared before it is reassigned. A click on the already active colour
		/// toggles the colour plate, and a click that switches tools hides the plate. Assigning
		/// first would make every click a toggle.
		/// </summary>
		private void color_1_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			this.hideAndShowMenuBtnTriangle(sender);
			if (this.currentBrush == iwb.BRUSH_MODE.COLOR1)
			{
				this.toggleColorPlate();
			}
			else
			{
				this.setColorPlateVisibility(System.Windows.Visibility.Hidden);
			}
			this.currentBrush = iwb.BRUSH_MODE.COLOR1;
			if (this.menuToolClick != null)
			{
				// The tool event is raised after currentBrush is updated, so the listener sees
				// this button highlighted.
				this.menuToolClick(MenuTool.color_1, null);
			}
			e.Handled = true;
		}
		private void color_2_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			this.hideAndShowMenuBtnTriangle(sender);
			if (this.currentBrush == iwb.BRUSH_MODE.COLOR2)
			{
				this.toggleColorPlate();
			}
			else
			{
				this.setColorPlateVisibility(System.Windows.Visibility.Hidden);
			}
			this.currentBrush = iwb.BRUSH_MODE.COLOR2;
			if (this.menuToolClick != null)
			{
				this.menuToolClick(MenuTool.color_2, null);
			}
			// Handled is set only when an event object is supplied, so this handler also works
			// when called with a null e.
			if (e != null)
			{
				e.Handled = true;
			}
		}
		/// <summary>
		/// Same toggle-or-hide rule as the colour buttons, applied to the shape tool.
		/// </summary>
		private void shape_1_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			this.hideAndShowMenuBtnTriangle(sender);
			if (this.currentBrush == iwb.BRUSH_MODE.SHAPE)
			{
				this.toggleColorPlate();
			}
			else
			{
				this.setColorPlateVisibility(System.Windows.Visibility.Hidden);
			}
			this.currentBrush = iwb.BRUSH_MODE.SHAPE;
			if (this.menuToolClick != null)
			{
				this.menuToolClick(MenuTool.shape_1, null);
			}
			e.Handled = true;
		}
		/// <summary>
		/// Same toggle-or-hide rule for the eraser; the eraser icon is never re-tinted by
		/// ColorBrush.
		/// </summary>
		private void eraser_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			this.hideAndShowMenuBtnTriangle(sender);
			if (this.currentBrush == iwb.BRUSH_MODE.ERASE)
			{
				this.toggleColorPlate();
			}
			else
			{
				this.setColorPlateVisibility(System.Windows.Visibility.Hidden);
			}
			this.currentBrush = iwb.BRUSH_MODE.ERASE;
			if (this.menuToolClick != null)
			{
				this.menuToolClick(MenuTool.eraser, null);
			}
			e.Handled = true;
		}
		/// <summary>
		/// The mouse tool neither touches the colour plate nor shows a triangle marker. It only
		/// selects MOUSE and raises the tool event.
		/// </summary>
		private void mouseTool_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			this.hideAndShowMenuBtnTriangle(null);
			this.currentBrush = iwb.BRUSH_MODE.MOUSE;
			if (this.menuToolClick != null)
			{
				this.menuToolClick(MenuTool.mouse, null);
			}
			e.Handled = true;
		}
		/// <summary>
		/// Action buttons from here on leave currentBrush and the highlights unchanged and only
		/// forward a MenuTool value.
		/// </summary>
		private void trashCan_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			if (this.menuToolClick != null)
			{
				this.menuToolClick(MenuTool.trashcan, null);
			}
			e.Handled = true;
		}
		private void lassoTool_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			if (this.menuToolClick != null)
			{
				this.menuToolClick(MenuTool.lassoTool, null);
			}
			e.Handled = true;
		}
		/// <summary>
		/// measureTool, shadeTool, snapTool and importImgTool pass their button as sender, so the
		/// listener can use it; the other actions pass null.
		/// </summary>
		private void measureTool_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			if (this.menuToolClick != null)
			{
				this.menuToolClick(MenuTool.measureTool, sender);
			}
			e.Handled = true;
		}
		private void undoBtn_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			if (this.menuToolClick != null)
			{
				this.menuToolClick(MenuTool.undo, null);
			}
			e.Handled = true;
		}
		private void redoBtn_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			if (this.menuToolClick != null)
			{
				this.menuToolClick(MenuTool.redo, null);
			}
			e.Handled = true;
		}
		private void shadeTool_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			if (this.menuToolClick != null)
			{
				this.menuToolClick(MenuTool.shade, sender);
			}
			e.Handled = true;
		}
		private void snapTool_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			if (this.menuToolClick != null)
			{
				this.menuToolClick(MenuTool.snap, sender);
			}
			e.Handled = true;
		}
		private void recordTool_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			if (this.menuToolClick != null)
			{
				this.menuToolClick(MenuTool.record, null);
			}
			e.Handled = true;
		}
		private void importImgTool_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			if (this.menuToolClick != null)
			{
				this.menuToolClick(MenuTool.importImg, sender);
			}
			e.Handled = true;
		}
		private void presenterTool_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			if (this.menuToolClick != null)
			{
				this.menuToolClick(MenuTool.presenterTool, null);
			}
			e.Handled = true;
		}
		private void keyboardTool_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			if (this.menuToolClick != null)
			{
				this.menuToolClick(MenuTool.keyboard, null);
			}
			e.Handled = true;
		}
		/// <summary>
		/// The recording state shows the stop picture and the not_recording state shows the start
		/// picture. No other value changes the icon.
		/// </summary>
		public void setRecordToolIcon(UC_SingleCol_MainMenu.RecordingToolIcon rti)
		{
			if (rti == UC_SingleCol_MainMenu.RecordingToolIcon.recording)
			{
				this.recordTool.Image = this.recordingIcon2;
				return;
			}
			if (rti == UC_SingleCol_MainMenu.RecordingToolIcon.not_recording)
			{
				this.recordTool.Image = this.recordingIcon1;
			}
		}
		/// <summary>
		/// Asks the host to hide the menu through setMainMenuPosition, then marks the click
		/// handled; any exception from setting Handled is ignored.
		/// </summary>
		private void collapseBtn_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			this.setMainMenuPosition(iwb.MainMenuPosition.MainMenu_NotShown);
			try
			{
				e.Handled = true;
			}
			catch (System.Exception)
			{
			}
		}
		/// <summary>
		/// Marks left-button presses on the menu background as handled so they stop routing on to
		/// the elements that would otherwise receive them.
		/// </summary>
		private void menuCanvas_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			e.Handled = true;
		}
		/// <summary>
		/// Switches to whichever pen mode is not active by reusing the pen handlers with a null
		/// sender. Because e is passed along, those handlers also mark it handled.
		/// </summary>
		private void multipenSwitcher_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			if (this.SingleMultiPen_Mode == UC_SingleCol_MainMenu.SingleMultiPenMode.MultiPen)
			{
				this.singlePen_MouseLeftButtonDown(null, e);
			}
			else
			{
				this.multiPen_MouseLeftButtonDown(null, e);
			}
			e.Handled = true;
		}
		/// <summary>
		/// Marking the preview (tunnelling) button-up as handled stops further preview handlers and
		/// the bubbling MouseLeftButtonUp unless a listener registered for handled events.
		/// </summary>
		private void Canvas_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			e.Handled = true;
		}
		private void multipenSwitcher_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			e.Handled = true;
		}
		/// <summary>
		/// Toggles toolsets 1, 2 and 4 together, using toolset_4's visibility as the current state.
		/// Hidden keeps their layout space, unlike Collapsed, so the menu does not change size.
		/// </summary>
		private void menuCollapse_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			if (this.toolset_4.Visibility == System.Windows.Visibility.Visible)
			{
				this.toolset_4.Visibility = (this.toolset_1.Visibility = (this.toolset_2.Visibility = System.Windows.Visibility.Hidden));
				return;
			}
			this.toolset_4.Visibility = (this.toolset_1.Visibility = (this.toolset_2.Visibility = System.Windows.Visibility.Visible));
		}
	}
}
