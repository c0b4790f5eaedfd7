/*
 * Converts images between System.Drawing bitmaps and WPF bitmap sources, mostly by encoding to PNG
 * in a memory stream and decoding that stream on the other side. It also has GDI+ helpers for
 * recolouring, resizing and colour conversion. Most WPF results are frozen so other threads can
 * use them, and decoders use OnLoad caching so the stream can be disposed right after loading.
 * BitmapToBitmapImage also copies the pixels into a new source stamped at 96 DPI.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;

namespace com.dormetro.wpf_lib
{
    class SubMenuButton : GraphicButton
    {

    }

    class ImageAPI
    {
        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);
        /// <summary>
        /// Returns null when there is no dispatcher or when encoding or decoding throws; only a
        /// null bitmap raises an exception. Off the UI thread, decoding goes to the dispatcher
        /// through Invoke, which waits for it to finish, so the stream is still open while it is
        /// read.
        /// </summary>
        public static System.Windows.Media.Imaging.BitmapSource CreateBitmapSourceFromBitmap(System.Drawing.Bitmap bitmap)
        {
            if (bitmap == null)
                throw new ArgumentNullException("bitmap");
            if (System.Windows.Application.Current.Dispatcher == null)
                return null; // Is it possible?
            try
            {
                // You need to specify the image format to fill the stream. 
                // I'm assuming it is PNG
                using (MemoryStream stream = new MemoryStream())
                {
                    bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                    // Rewinds so the decoder starts at the PNG header just written.
                    stream.Seek(0, SeekOrigin.Begin);
                    if (!System.Windows.Application.Current.Dispatcher.CheckAccess())
                        return (BitmapSource)System.Windows.Application.Current.Dispatcher.Invoke(new Func<Stream, BitmapSource>(CreateBitmapSourceFromBitmap), System.Windows.Threading.DispatcherPriority.Normal, stream);
                    return CreateBitmapSourceFromBitmap(stream);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
        static BitmapSource CreateBitmapSourceFromBitmap(Stream stream)
        {
            var decoder = BitmapDecoder.Create(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
            // Single throws unless the stream has exactly one frame, and a PNG written by the
            // caller has one. Copying into a WriteableBitmap and freezing it gives a result that
            // other threads can read.
            var writeable = new System.Windows.Media.Imaging.WriteableBitmap(decoder.Frames.Single());
            writeable.Freeze();
            return writeable;
        }

        public static ImageSource BitmapToBitmapImage(System.Drawing.Bitmap bitmap)
        {
            BitmapImage bitmapImage = new BitmapImage();

            if (bitmap != null)
            {
                RenderOptions.SetBitmapScalingMode(bitmapImage, BitmapScalingMode.HighQuality);
                using (MemoryStream memory = new MemoryStream())
                {
                    bitmap.Save(memory, ImageFormat.Png);

                    bitmapImage.BeginInit();
                    bitmapImage.StreamSource = memory;
                    // OnLoad caching reads the whole stream during EndInit, so the using block can
                    // dispose it afterwards.
                    bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                    bitmapImage.EndInit();
                }

                // Stamping the image at 96 DPI makes WPF show it at its pixel size.
                BitmapSource bitmapSource_96dpi = ConvertBitmapTo96DPI(bitmapImage);

                bitmapImage = null;
                GC.Collect();

                return bitmapSource_96dpi;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// The same PNG round trip as above, but it keeps the DPI stored in the bitmap, so WPF may
        /// show the image larger or smaller than its pixel size; the result is frozen.
        /// </summary>
        public static ImageSource BitmapToBitmapImage_no_change_dpi(System.Drawing.Bitmap bitmap)
        {
            if (bitmap == null)
                return null;

            BitmapImage bitmapImage = new BitmapImage();
            using (MemoryStream memory = new MemoryStream())
            {
                bitmap.Save(memory, ImageFormat.Png);
                memory.Position = 0;

                bitmapImage.BeginInit();
                bitmapImage.StreamSource = memory;
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.EndInit();
            }
            bitmapImage.Freeze();
            return bitmapImage;
        }

        public static BitmapSource ConvertBitmapTo96DPI(BitmapImage bitmapImage)
        {
            // WPF sizes a bitmap by its DPI. A 300×200 image at 192 DPI lays out as 150×100
            // device-independent units, while the same pixels at 96 DPI lay out as 300×200.
            double dpi = 96;
            int width = bitmapImage.PixelWidth;
            int height = bitmapImage.PixelHeight;

            int stride = width * bitmapImage.Format.BitsPerPixel;
            byte[] pixelData = new byte[stride * height];
            bitmapImage.CopyPixels(pixelData, stride, 0);

            // The format is kept and no palette is passed, so only the DPI differs from the
            // decoded image.
            BitmapSource bitmapSource_96dpi = BitmapSource.Create(width, height, dpi, dpi, bitmapImage.Format, null, pixelData, stride);
            RenderOptions.SetBitmapScalingMode(bitmapSource_96dpi, BitmapScalingMode.HighQuality);
            bitmapSource_96dpi.Freeze();

            pixelData = null;
            GC.Collect();
            return bitmapSource_96dpi;
        }

        static public System.Drawing.Bitmap BitmapSourceToBmp(System.Windows.Media.Imaging.BitmapSource bitmapsource)
        {
            // CopyPixels moves raw bytes without converting them, so the source must already use a
            // 32-bit premultiplied layout that matches Format32bppPArgb for the colours to come
            // out right.
            System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(bitmapsource.PixelWidth, bitmapsource.PixelHeight, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
            System.Drawing.Imaging.BitmapData data = bitmap.LockBits(
                new System.Drawing.Rectangle(System.Drawing.Point.Empty, bitmap.Size),
                System.Drawing.Imaging.ImageLockMode.WriteOnly,
                System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
            // Int32Rect.Empty copies the whole source, and the buffer size is the number of locked
            // rows times their stride.
            bitmapsource.CopyPixels(Int32Rect.Empty, data.Scan0, data.Height * data.Stride, data.Stride);
            bitmap.UnlockBits(data);

            return bitmap;
        }

        static public System.Drawing.Bitmap BitmapSourceToBmp2(System.Windows.Media.Imaging.BitmapSource bmpSource)
        {
            MemoryStream outStream = new MemoryStream();
            BitmapEncoder enc = new System.Windows.Media.Imaging.PngBitmapEncoder();
            enc.Frames.Add(BitmapFrame.Create(bmpSource));
            enc.Save(outStream);
            outStream.Seek(0, SeekOrigin.Begin);
            // GDI+ reads from this stream for the life of the bitmap, so the stream is left open
            // here.
            System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(outStream);

            return bitmap;
        }

        public static System.Drawing.Bitmap render_Image_with_mask_color(System.Drawing.Bitmap source, System.Drawing.Bitmap mask, System.Drawing.Color color)
        {
            // The result is a clone, so source is unchanged, but recolor_visible_pixels rewrites
            // the pixels of mask itself.
            System.Drawing.Bitmap result = (System.Drawing.Bitmap)source.Clone();

            System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(result);
            try
            {
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;

                g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
                g.DrawImage(source, new System.Drawing.Rectangle(0, 0, source.Width, source.Height));
                g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
                System.Drawing.Image recolored_mask = recolor_visible_pixels(mask, color);
                // The mask is stretched over the full source size and drawn with SourceOver, so it
                // blends in by its own alpha.
                g.DrawImage(recolored_mask,
                    new System.Drawing.Rectangle(0, 0, source.Width, source.Height),
                    0, 0, recolored_mask.Width, recolored_mask.Height, System.Drawing.GraphicsUnit.Pixel);
                g.Flush();
            }
            finally
            {
                if (g != null)
                    g.Dispose();
            }

            return result;
        }

        private static System.Drawing.Bitmap recolor_visible_pixels(System.Drawing.Bitmap original_img, System.Drawing.Color color)
        {
            for (int i = 0; i < original_img.Height; i++)
            {
                for (int j = 0; j < original_img.Width; j++)
                {
                    System.Drawing.Color c = original_img.GetPixel(j, i);
                    if (c.A != 0)
                    {
                        // Each pixel keeps its alpha and takes only the colour's RGB. A mask pixel
                        // (128, 10, 20, 30) with pure red becomes (128, 255, 0, 0), a
                        // half-transparent red. Fully transparent pixels are left alone.
                        original_img.SetPixel(j, i, System.Drawing.Color.FromArgb(c.A, color.R, color.G, color.B));
                    }
                }
            }
            return original_img;
        }

        public static System.Windows.Media.Color winFromColor_to_wpfColor(System.Drawing.Color c)
        {
            // Copies channel by channel; both types hold 8-bit ARGB, so no value changes.
            return System.Windows.Media.Color.FromArgb(c.A, c.R, c.G, c.B);
        }
        public static System.Drawing.Color wpfColor_to_winFromColor(System.Windows.Media.Color c)
        {
            return System.Drawing.Color.FromArgb(c.A, c.R, c.G, c.B);
        }

        public static System.Drawing.Bitmap resizeBmp(System.Drawing.Bitmap origiBmp, int targetWidth, int targetHeight)
        {
            System.Drawing.Bitmap result = new System.Drawing.Bitmap(targetWidth, targetHeight);
            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(result))
            {
                // The whole source is stretched into the target without keeping its aspect ratio:
                // 400×300 into 200×200 halves the width and shrinks the height by a third.
                g.DrawImage(origiBmp, new System.Drawing.Rectangle(0, 0, targetWidth, targetHeight), new System.Drawing.Rectangle(0, 0, origiBmp.Width, origiBmp.Height), System.Drawing.GraphicsUnit.Pixel);
                g.Flush();
            }

            return result;
        }

        public static BitmapSource BitmapFromUri(Uri source)
        {
            var bitmap = new BitmapImage();

            using (var stream = System.IO.File.OpenRead(source.LocalPath))
            {
                bitmap.BeginInit();
                bitmap.UriSource = source;
                // OnLoad decodes the image during EndInit, and Freeze then makes it usable on any
                // thread.
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.EndInit();
                bitmap.Freeze();
            }

            return bitmap;
        }
        public static BitmapSource BitmapFromPath(string source)
        {
            var bitmap = new BitmapImage();

            using (var stream = System.IO.File.OpenRead(source))
            {
                bitmap.BeginInit();
                // This is set before EndInit reads StreamSource, so the file is fully loaded while
                // the stream is still open.
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.StreamSource = stream;
                bitmap.EndInit();
                bitmap.Freeze();
            }

            return bitmap;
        }
    }
}
