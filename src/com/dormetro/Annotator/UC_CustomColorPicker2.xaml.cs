/*
 * Draws a hue-and-lightness spectrum into the picker image when the control is built, then reads
 * the colour back from that bitmap under the mouse. Moving the mouse moves and fills a marker with
 * the colour beneath it. A left click sends that colour to whatever handler is assigned to
 * customColorClick. Both mouse handlers sample through GetPixelColor, which gives white when it
 * cannot read a pixel.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace com.dormetro.annotator
{
    /// <summary>
    /// Interaction logic for UC_CustomColorPicker2.xaml
    /// </summary>
    public partial class UC_CustomColorPicker2 : UserControl
    {
        /// <summary>
        /// Handlers receive the picked Color boxed as an Object, not the control that raised the
        /// click.
        /// </summary>
        public delegate void dele_customColorClick(Object sender);
        public dele_customColorClick customColorClick;

        public UC_CustomColorPicker2()
        {
            InitializeComponent();
            // The bitmap is sized from the image's layout Width and Height, so those must already
            // be set when the control is constructed.
            colorPickerImg.Source = Spectrum((int)colorPickerImg.Width, (int)colorPickerImg.Height);
        }

        /// <summary>
        /// The picture picked from: the hues from left to right, each from white at the top through
        /// the full colour to black at the bottom.
        /// </summary>
        private static BitmapSource Spectrum(int width, int height)
        {
            byte[] pixels = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
            {
                // Lightness runs from 1 at the top row through 0 in the middle to -1 at the
                // bottom; with height 101, row 50 gives 0 and shows the pure hue.
                double light = 1 - 2.0 * y / (height - 1);
                for (int x = 0; x < width; x++)
                {
                    // Hue runs from 0 to just under 6 across the width, one unit per sixth of the
                    // colour wheel.
                    double hue = 6.0 * x / width;
                    // Each channel is a clamped triangle wave of hue: at hue 0 this gives (2, 0,
                    // -2), clamped to pure red, and at hue 2 it gives (0, 2, 0), pure green.
                    double[] rgb = { Math.Abs(hue - 3) - 1, 2 - Math.Abs(hue - 2), 2 - Math.Abs(hue - 4) };
                    for (int c = 0; c < 3; c++)
                    {
                        double v = Math.Max(0, Math.Min(1, rgb[c]));
                        // Positive lightness blends the channel toward 255 (white), and negative
                        // lightness scales it toward 0 (black).
                        v = light > 0 ? v + (1 - v) * light : v * (1 + light);
                        // Bgra32 stores blue first, so red (c = 0) goes to byte offset 2 and blue
                        // (c = 2) to offset 0.
                        pixels[(y * width + x) * 4 + 2 - c] = (byte)(v * 255);
                    }
                    pixels[(y * width + x) * 4 + 3] = 255;
                }
            }
            return BitmapSource.Create(width, height, 96, 96, PixelFormats.Bgra32, null, pixels, width * 4);
        }
        private void colorPickerImg_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Point p = e.GetPosition(colorPickerImg);
            // Clicks outside the image area are swallowed without notifying anyone.
            if (p.X < 0 || p.Y < 0 || p.X >= colorPickerImg.ActualWidth || p.Y >= colorPickerImg.ActualHeight)
            {
                e.Handled = true;
                return;
            }
            Color curColor = GetPixelColor(colorPickerImg.Source as BitmapSource, (int)p.X, (int)p.Y);
            if (this.customColorClick != null)
            {
                this.customColorClick(curColor);
            }
            e.Handled = true;
        }

        /// <summary>
        /// 获取图片上的颜色
        /// </summary>
        private static Color GetPixelColor(BitmapSource source, int x, int y)
        {
            Color color = Colors.White;
            if (source != null)
            {
                try
                {
                    // A 1x1 crop at (x, y) isolates one pixel, whose four bytes come out in blue,
                    // green, red, alpha order; alpha is dropped.
                    CroppedBitmap cb = new CroppedBitmap(source, new Int32Rect(x, y, 1, 1));
                    byte[] pixels = new byte[4];
                    cb.CopyPixels(pixels, 4, 0);
                    color = Color.FromRgb(pixels[2], pixels[1], pixels[0]);
                }
                catch (Exception)
                {
                }
            }


            return color;
        }

        private void colorPickerImg_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            Point p = e.GetPosition(colorPickerImg);
            // These bounds include the right and bottom edges, and there the sampled point can
            // fall outside the bitmap, giving white.
            if (p.X >= 0 && p.X <= colorPickerImg.ActualWidth && p.Y >= 0 && p.Y<=colorPickerImg.ActualHeight)
            {
                // The marker's top-left corner is placed at the cursor.
                Canvas.SetLeft(this.pickCircle, p.X);
                Canvas.SetTop(this.pickCircle, p.Y);
                Color curColor = GetPixelColor(colorPickerImg.Source as BitmapSource, (int)p.X, (int)p.Y);
                pickCircle.Fill = new SolidColorBrush(curColor);
            }
        }
    }
}
