/*
 * Shows a bitmap region in a floating box on a parent Canvas, lets the user drag it by the image
 * or its thumbs and resize it by its corner thumbs, and keeps the menu canvas below it inside the
 * parent's bounds. The ButtonType setter picks which menu is shown. Each menu click reports the
 * image's inner position and size through one of the public delegates, then removes the control
 * from its parent Canvas. The host must assign the delegates it uses before any click, since
 * invoking a null delegate throws. set_imageContent must run before cancel, cut, duplicate or
 * copy, because those dispose the stored bitmap.
 */
using com.dormetro.wpf_lib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Drawing;

namespace com.dormetro.Annotator
{
    /// <summary>
    /// UC_RectBoundImage.xaml 的互動邏輯
    /// </summary>
    public partial class UC_RectBoundImage : UserControl
    {
        public delegate void deleCancelCut();
        /// <summary>
        /// Confirm passes the real position, bitmap, size and pastingTarget; cancel passes zeros
        /// and a null bitmap to signal that nothing is pasted.
        /// </summary>
        public delegate void deleFinishPosToPaste(double left, double top,Bitmap bmp,double pasteWidth,double pasteHeight,object finishIn = null);
        /// <summary>
        /// isDuplicate is true only when the duplicate button fires it.
        /// </summary>
        public delegate void deleCutRegion(double left, double top, double cutWidth, double cutHeight,bool isDuplicate = false);
        public delegate void deleCopyToWB(double left, double top, double cutWidth, double cutHeight);
        /// <summary>
        /// Both arguments arrive already multiplied by MainWindow.scaleFactor: the main window's
        /// top-left and the inner image rectangle.
        /// </summary>
        public delegate void deleCaptureRegion(System.Drawing.Point offset,System.Drawing.Rectangle cutRect);

        public deleFinishPosToPaste finishPosToPaste;
        public deleCutRegion cutToPaste;
        public deleCopyToWB copyToWB;
        public deleCaptureRegion captureRegion;
        public deleCancelCut cancelCut;
        /// <summary>
        /// The confirm path hands this bitmap to finishPosToPaste without disposing it; every other
        /// menu action disposes it before removing the control.
        /// </summary>
        Bitmap imageContentBmp;
        bool moveActivated, resizeActivated;
        /// <summary>
        /// mouseDownPoint is relative to the main window and thisLocation is Canvas.Left/Top at
        /// press time; a move sets the position to thisLocation plus the total cursor offset, so
        /// small errors don't accumulate.
        /// </summary>
        System.Windows.Point mouseDownPoint, thisLocation;
        int reSizeBaseDownPt;
        System.Windows.Size currentSize;
        public bool isFromCut;
        public System.Windows.Rect cutRect;
        private iwb.SELECT_REGION_STYLE_TYPE m_SELECT_REGION_STYLE_TYPE;
        /// <summary>
        /// FLOW shows the four-button menu and RECT or PASTING shows the two-button menu; any other
        /// value leaves both visibilities as they were.
        /// </summary>
        public iwb.SELECT_REGION_STYLE_TYPE ButtonType
        {
            get { return m_SELECT_REGION_STYLE_TYPE; }
            set 
            {
                m_SELECT_REGION_STYLE_TYPE = value;
                if (value == iwb.SELECT_REGION_STYLE_TYPE.FLOW)
                {
                    fourBtnMenu.Visibility = System.Windows.Visibility.Visible;
                    twoBtnMenu.Visibility = System.Windows.Visibility.Collapsed;
                }
                else if (value == iwb.SELECT_REGION_STYLE_TYPE.RECT || value == iwb.SELECT_REGION_STYLE_TYPE.PASTING)
                {
                    fourBtnMenu.Visibility = System.Windows.Visibility.Collapsed;
                    twoBtnMenu.Visibility = System.Windows.Visibility.Visible;
                }
           }
        }
        /// <summary>
        /// Passed unchanged as the last argument of finishPosToPaste on confirm.
        /// </summary>
        public object pastingTarget;

        /// <summary>
        /// Places downCanvas in control-local coordinates so the menu stays within the parent
        /// Canvas; it only logs when the parent is not a Canvas.
        /// </summary>
        public void relocate_downCanvas()
        {
            double top = Canvas.GetTop(this);
            double left = Canvas.GetLeft(this);
            if ((this.Parent as Canvas) != null)
            {
                // Example: parent height 600, top 500, Height 80, menu height 40 gives 620 ≥ 600,
                // so the menu top becomes 600 − (500 + 40) = 60, and the menu ends at the parent's
                // bottom edge.
                if ((top + this.Height + (this.menuRect.ActualHeight)) >= (this.Parent as Canvas).ActualHeight)
                {
                    Canvas.SetTop((System.Windows.UIElement)downCanvas, (this.Parent as Canvas).ActualHeight - (top + this.menuRect.ActualHeight));
                }  
                else{
                    Canvas.SetTop((System.Windows.UIElement)downCanvas, this.Height);
                }  

                // Example: parent width 1000, left 900, menu width 150 gives 1062 ≥ 1000, so the
                // menu shifts to −62; a negative left shifts it right by −left so it starts at the
                // parent's edge.
                if ((left + this.menuRect.ActualWidth+12) >= (this.Parent as Canvas).ActualWidth)
                {
                    Canvas.SetLeft((System.Windows.UIElement)downCanvas, (this.Parent as Canvas).ActualWidth - (left + this.menuRect.ActualWidth+12));

                }
                else if (left<0)
                {
                    Canvas.SetLeft((System.Windows.UIElement)downCanvas,0 - left);
                }
                else Canvas.SetLeft((System.Windows.UIElement)downCanvas, 0);


            }
            else Console.WriteLine("parent error???");
        }

        public UC_RectBoundImage()
        {
            InitializeComponent();
        }

        ~UC_RectBoundImage()
        {
            if (imageContentBmp != null)
                imageContentBmp.Dispose();
        }

        public System.Windows.Controls.Image ImageContent { get { return imageContent; } }

        private void imageContent_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            moveActivated = false;
            resizeActivated = false;
            e.Handled = true;
        }

        private void imageContent_MouseMove(object sender, MouseEventArgs e)
        {
            // Measured against the main window rather than this control, so the reading does not
            // change as the control moves under the cursor.
            System.Windows.Point now = Mouse.GetPosition(Application.Current.MainWindow);
            if (moveActivated)
            {
                System.Windows.Point newP = new System.Windows.Point(now.X - mouseDownPoint.X, now.Y - mouseDownPoint.Y);
                Canvas.SetLeft(this, thisLocation.X + newP.X);
                Canvas.SetTop(this, thisLocation.Y + newP.Y);
                this.relocate_downCanvas();
                
            }
            e.Handled = true;
        }

        private void imageContent_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            moveActivated = true;
            mouseDownPoint = Mouse.GetPosition(Application.Current.MainWindow);
            thisLocation = new System.Windows.Point(Canvas.GetLeft(this), Canvas.GetTop(this));
            e.Handled = true;
        }

        public void set_imageContent(Bitmap bmp)
        {
            imageContentBmp = bmp;
            this.ImageContent.Source = com.dormetro.wpf_lib.ImageAPI.CreateBitmapSourceFromBitmap(bmp);
            // The pixel size is converted to layout units, plus 12 for the 6-unit border on each
            // side; e.g. 300 px at scaleFactor 1.5 gives 200 + 12 = 212.
            this.Width = bmp.Width / MainWindow.scaleFactor + 12;
            this.Height = bmp.Height / MainWindow.scaleFactor + 12;
        }

        public void set_imageContent(BitmapSource bmpSrc)
        {
            imageContentBmp = com.dormetro.wpf_lib.ImageAPI.BitmapSourceToBmp(bmpSrc);
            this.ImageContent.Source = bmpSrc;
            // BitmapSource.Width is already in device-independent units, so no scale factor is
            // applied here.
            this.Width = bmpSrc.Width + 12;
            this.Height = bmpSrc.Height + 12;
        }

        private void confirmClickBlock_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            /*
             * menu2的確認按鈕點下
             * 資訊包裹回傳到main處理
             */
            System.Windows.Point pos = new System.Windows.Point();
            // Adding 6 skips the border, so pos is the image's top-left on the parent Canvas.
            pos.X = Canvas.GetLeft(this) + 6;
            pos.Y = Canvas.GetTop(this) + 6;
            double width = this.ImageContent.Width;
            double height = this.ImageContent.Height;
            if (m_SELECT_REGION_STYLE_TYPE == iwb.SELECT_REGION_STYLE_TYPE.RECT)
            {
                // The box is hidden and a Render-priority dispatch runs before the 100 ms sleep,
                // so pending rendering is processed and the box is not drawn into the captured
                // screen region.
                this.Visibility = Visibility.Hidden;
                this.InvalidateVisual();
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Render, new Action(() => this.ParentLayoutInvalidated(this)));
                System.Threading.Thread.Sleep(100);
                // Converts layout units to pixels; e.g. pos.X 106 at scaleFactor 1.25 gives 132.
                captureRegion(new System.Drawing.Point((int)(Application.Current.MainWindow.Left * MainWindow.scaleFactor), (int)(Application.Current.MainWindow.Top * MainWindow.scaleFactor)), new System.Drawing.Rectangle((int)(pos.X*MainWindow.scaleFactor),(int)(pos.Y*MainWindow.scaleFactor),(int)(width*MainWindow.scaleFactor),(int)(height*MainWindow.scaleFactor)));
            }
            else
            {
                // Ownership of imageContentBmp passes to the handler here, which is why this path
                // does not dispose it and drops its reference, so the finalizer leaves it alone.
                finishPosToPaste(pos.X, pos.Y, imageContentBmp, width, height,pastingTarget);
                imageContentBmp = null;
            }
            ((this.Parent as Canvas).Children).Remove(this);
            GC.Collect();
            e.Handled = true;
        }

        private void cancelClickBlock_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            /*
             * menu2的取消按鈕點下
            */
            if (isFromCut)
            {
                 // Both branches tell the host that no paste happens; a box that came from a cut
                 // also calls cancelCut when it is assigned.
                 finishPosToPaste(0,0,null,0,0);
                if (cancelCut!=null) cancelCut();
            }
            else
            {
                finishPosToPaste(0, 0, null, 0,0);
            }
            // Disposed only after the callbacks, which receive null and not this bitmap.
            imageContentBmp.Dispose();
            ((this.Parent as Canvas).Children).Remove(this);
            GC.Collect();
            e.Handled = true;

        }

        /// <summary>
        /// Dispatches on the thumb's name: corner names contain both a vertical and a horizontal
        /// word, so a corner thumb resizes on two axes in one event.
        /// </summary>
        private void Thumb_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            string name = ((System.Windows.Controls.Primitives.Thumb)sender).Name;

            // The transparent thumb over the image moves the whole box and skips the resize
            // checks.
            if (name.Contains("thumbImg"))
            {
                this.SetValue(Canvas.LeftProperty, (double)this.GetValue(Canvas.LeftProperty) + e.HorizontalChange);
                this.SetValue(Canvas.TopProperty, (double)this.GetValue(Canvas.TopProperty) + e.VerticalChange);
                this.relocate_downCanvas();
                e.Handled = true;
                return;
            }

            if (name.Contains("Top"))
            {
                // A top or left drag changes the size and moves the origin by the same amount, so
                // the opposite edge stays put; e.g. Height 100 with VerticalChange −10 gives 110
                // and Top moves up 10.
                double tempHeight = this.Height - e.VerticalChange;
                // A change that would leave the 1..int.MaxValue range is dropped entirely, not
                // clamped.
                if (tempHeight >= minHeight && tempHeight <= maxHeight)
                {
                    this.Height = tempHeight;
                    this.SetValue(Canvas.TopProperty,
                    (double)this.GetValue(Canvas.TopProperty) + e.VerticalChange);
                }
            }

            if (name.Contains("Right"))
            {
                double tempWidth = this.Width + e.HorizontalChange;
                if (tempWidth >= minWidth && tempWidth <= maxWidth)
                {
                    this.Width = tempWidth;
                }
            }
            if (name.Contains("Bottom"))
            {
                double tempHeight = this.Height + e.VerticalChange;
                if (tempHeight >= minHeight && tempHeight <= maxHeight)
                {
                    this.Height = tempHeight;
                }
            }
            if (name.Contains("Left"))
            {
                double tempWidth = this.Width - e.HorizontalChange;
                if (tempWidth >= minWidth && tempWidth <= maxWidth)
                {
                    this.Width = tempWidth;
                    this.SetValue(Canvas.LeftProperty,
                    (double)this.GetValue(Canvas.LeftProperty) + e.HorizontalChange);
                }
            }
            // Runs after any resize so the menu follows the new bottom edge.
            this.relocate_downCanvas();
        }

        private int minHeight = 1;
        private int minWidth = 1;
        private int maxHeight = int.MaxValue;
        private int maxWidth = int.MaxValue;

        /// <summary>
        /// Sends only coordinates with isDuplicate true, so the local bitmap is no longer needed
        /// and is disposed.
        /// </summary>
        private void duplicate_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            System.Windows.Point pos = new System.Windows.Point();
            pos.X = Canvas.GetLeft(this) + 6;
            pos.Y = Canvas.GetTop(this) + 6;
            cutToPaste(pos.X, pos.Y, this.ImageContent.Width, this.ImageContent.Height,true);
            imageContentBmp.Dispose();
            ((this.Parent as Canvas).Children).Remove(this);
            GC.Collect();
        }

        /// <summary>
        /// Same as duplicate but with isDuplicate left false.
        /// </summary>
        private void cut_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            System.Windows.Point pos = new System.Windows.Point();
            pos.X = Canvas.GetLeft(this) + 6;
            pos.Y = Canvas.GetTop(this) + 6;
            cutToPaste(pos.X, pos.Y, this.ImageContent.Width, this.ImageContent.Height);
            imageContentBmp.Dispose();
            ((this.Parent as Canvas).Children).Remove(this);
            GC.Collect();
        }
        /// <summary>
        /// Reports the region to copyToWB, then discards the box and its bitmap.
        /// </summary>
        private void copyToWB_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            System.Windows.Point pos = new System.Windows.Point();
            pos.X = Canvas.GetLeft(this) + 6;
            pos.Y = Canvas.GetTop(this) + 6;
            copyToWB(pos.X, pos.Y, this.ImageContent.Width, this.ImageContent.Height);
            imageContentBmp.Dispose();
            ((this.Parent as Canvas).Children).Remove(this);
            GC.Collect();
        }

        
    }
}
