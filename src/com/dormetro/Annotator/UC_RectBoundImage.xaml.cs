/*
 * Shows a bitmap region in a floating, bordered box on a parent Canvas. The user drags the box by
 * the image or by thumbs and resizes it by corner thumbs, and relocate_downCanvas keeps the action
 * menu below it inside the parent. ButtonType picks which of four menus is visible: default cut,
 * capture, paste or recording area. Each menu action reports the inner image rectangle (the Canvas
 * position plus 6 for the border) through a public delegate and then takes the box off its Canvas
 * or asks the host to close it. The host assigns the delegates; some are null-checked here and
 * others are invoked unconditionally.
 */
using com.dormetro.wpf_lib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using iwb;

namespace com.dormetro.annotator
{
    /// <summary>
    /// UC_RectBoundImage.xaml 的互動邏輯
    /// </summary>
    public partial class UC_RectBoundImage : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Confirm in paste mode passes the inner position, the stored bitmap, its size and
        /// pastingTarget; cancel passes zeros and a null bitmap to mean that nothing is pasted.
        /// </summary>
        public delegate void deleFinishPosToPaste(double left, double top, System.Drawing.Bitmap bmp, double pasteWidth, double pasteHeight, Object finishIn = null);
        public deleFinishPosToPaste finishPosToPaste;

        /// <summary>
        /// isDuplicate is true only when the duplicate button fires it; cut passes false
        /// explicitly.
        /// </summary>
        public delegate void deleCutRegion(double left, double top, double cutWidth, double cutHeight, bool isDuplicate = false);
        public deleCutRegion cutToPaste;

        /// <summary>
        /// Shares the paste signature; startRec sends the recording rectangle through it, and that
        /// step is skipped when it is unassigned.
        /// </summary>
        public deleFinishPosToPaste finishPosToRecord;

        public delegate void deleCopyToWB(double left, double top, double cutWidth, double cutHeight);
        /// <summary>
        /// Each is invoked without a null check by its own menu button, with the same inner
        /// rectangle.
        /// </summary>
        public deleCopyToWB copyToWB, copyToNewWB;

        /// <summary>
        /// Both arguments arrive already multiplied by DrawingAppMainWindow.scaleFactor: the owner
        /// window's top-left and the capture rectangle.
        /// </summary>
        public delegate void deleCaptureRegion(System.Drawing.Point offset, System.Drawing.Rectangle cutRect);
        public deleCaptureRegion captureRegion;

        public delegate void deleCancelCut();
        /// <summary>
        /// cancelCut runs on cancel only for a box created from a cut; cancelRec runs from the
        /// recording menu's cancel button, and only when assigned.
        /// </summary>
        public deleCancelCut cancelCut, cancelRec;

        public delegate void deleCloseSelf();
        /// <summary>
        /// Called, when assigned, after cancel, after recording cancel and after a recording has
        /// started.
        /// </summary>
        public deleCloseSelf closeSelf;

        public delegate void deleChangePosOrSize(System.Windows.Controls.UserControl obj);
        /// <summary>
        /// Receives this control after every thumb drag, whether the drag moved the box or resized
        /// it.
        /// </summary>
        public deleChangePosOrSize changePosOrSize;

        /// <summary>
        /// Confirm in paste mode hands this bitmap to finishPosToPaste without disposing it;
        /// cancel, duplicate, cut and both copy actions dispose it, so set_imageContent must run
        /// before any of them.
        /// </summary>
        private System.Drawing.Bitmap imageContentBmp;

        /// <summary>
        /// Checked against the whole control size, border included; a drag that would leave the
        /// range is dropped, not clamped, e.g. Height 20 with a Bottom change of −10 gives 10 &lt;
        /// 14, so Height stays 20.
        /// </summary>
        private int minHeight = 14, minWidth = 14, maxHeight = int.MaxValue, maxWidth = int.MaxValue;//minLimit => each side
        private int reSizeBaseDownPt;
        private System.Windows.Size currentSize;

        public bool isFromCut;
        public System.Windows.Rect cutRect;

        private SELECT_REGION_STYLE_TYPE m_SELECT_REGION_STYLE_TYPE;
        /// <summary>
        /// Each listed value shows exactly one of the four menus and hides the other three; any
        /// other value leaves all visibilities as they were. Hidden, unlike Collapsed, keeps a
        /// menu's layout space.
        /// </summary>
        public SELECT_REGION_STYLE_TYPE ButtonType
        {
            get { return m_SELECT_REGION_STYLE_TYPE; }
            set
            {
                m_SELECT_REGION_STYLE_TYPE = value;
                if (value == SELECT_REGION_STYLE_TYPE.DEFAULT_TYPE)//default cut style
                {
                    this.fourBtnMenu.Visibility = Visibility.Visible;
                    this.twoBtnMenu.Visibility = Visibility.Hidden;
                    this.twoBtnMenu_record.Visibility = Visibility.Hidden;
                    this.twoBtnMenu_capture.Visibility = Visibility.Hidden;
                }
                else if (value == SELECT_REGION_STYLE_TYPE.CAPTURE_TOOL_TYPE)
                {
                    this.fourBtnMenu.Visibility = Visibility.Hidden;
                    this.twoBtnMenu.Visibility = Visibility.Hidden;
                    this.twoBtnMenu_record.Visibility = Visibility.Hidden;
                    this.twoBtnMenu_capture.Visibility = Visibility.Visible;
                }
                else if (value == SELECT_REGION_STYLE_TYPE.PASTE_TOOL_TYPE)
                {
                    this.fourBtnMenu.Visibility = Visibility.Hidden;
                    this.twoBtnMenu.Visibility = Visibility.Visible;
                    this.twoBtnMenu_record.Visibility = Visibility.Hidden;
                    this.twoBtnMenu_capture.Visibility = Visibility.Hidden;
                }
                else if (value == SELECT_REGION_STYLE_TYPE.RECORDING_AREA_TYPE)
                {
                    this.fourBtnMenu.Visibility = Visibility.Hidden;
                    this.twoBtnMenu.Visibility = Visibility.Hidden;
                    this.twoBtnMenu_record.Visibility = Visibility.Visible;
                    this.twoBtnMenu_capture.Visibility = Visibility.Hidden;
                }
                
            }
        }

        public System.Windows.Controls.Image ImageContent { get { return imageContent; } }
        /// <summary>
        /// The capture and recording paths cast this directly to DrawingAppMainWindow for its size
        /// and position, so it must be that window for them to work.
        /// </summary>
        public Object controlOwner { get; set; }
        /// <summary>
        /// Passed unchanged as the last argument of finishPosToPaste and finishPosToRecord.
        /// </summary>
        public Object pastingTarget;

        public UC_RectBoundImage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Releases the GDI bitmap if the field still references one when the control is collected.
        /// </summary>
        ~UC_RectBoundImage()
        {
            if (imageContentBmp != null)
            {
                imageContentBmp.Dispose();
            }
        }

        /// <summary>
        /// Ends the drag started in imageContent_MouseLeftButtonDown.
        /// </summary>
        private void imageContent_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            moveActivated = false;
            resizeActivated = false;

            e.Handled = true;
        }
        private void imageContent_MouseMove(object sender, MouseEventArgs e)
        {
            // Measured against the owner window rather than this control, so the reading does not
            // shift as the control moves under the cursor.
            var position = Mouse.GetPosition(controlOwner as DrawingAppMainWindow);

            if (moveActivated == true)
            {
                // The new position is the press-time location plus the total cursor offset, so
                // small errors don't accumulate; e.g. box at (40,60), press at (100,100), cursor
                // now at (130,90) places the box at (70,50).
                Point deltaMovement = new Point(position.X - mouseDownPoint.X, position.Y - mouseDownPoint.Y);
                System.Windows.Controls.Canvas.SetLeft(this, thisLocation.X + deltaMovement.X);
                System.Windows.Controls.Canvas.SetTop(this, thisLocation.Y + deltaMovement.Y);
                relocate_downCanvas();
            }

            e.Handled = true;
        }
        private void imageContent_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            moveActivated = true;
            // The cursor point and the box's Canvas position at press time are the base for every
            // later move.
            mouseDownPoint = Mouse.GetPosition(this.controlOwner as DrawingAppMainWindow);
            thisLocation = new System.Windows.Point(System.Windows.Controls.Canvas.GetLeft(this), System.Windows.Controls.Canvas.GetTop(this));
            e.Handled = true;
        }

        private bool moveActivated;


        private bool resizeActivated;
        private System.Windows.Point mouseDownPoint, thisLocation;

        public void set_imageContent(System.Drawing.Bitmap bmp)
        {
            imageContentBmp = bmp;
            ImageContent.Source = ImageAPI.CreateBitmapSourceFromBitmap(bmp);
            // The pixel size is converted to layout units, plus 12 for the 6-unit border on each
            // side; e.g. 300 px at scaleFactor 1.5 gives 200 + 12 = 212.
            this.Width = bmp.Width / DrawingAppMainWindow.scaleFactor + 12;
            this.Height = bmp.Height / DrawingAppMainWindow.scaleFactor + 12;
        }

        public void set_imageContent(System.Windows.Media.Imaging.BitmapSource bmpSrc)
        {
            // Keeps a System.Drawing copy for the callbacks; BitmapSource.Width and Height are
            // already device-independent, so no scale factor is applied.
            imageContentBmp = ImageAPI.BitmapSourceToBmp(bmpSrc);
            ImageContent.Source = bmpSrc;
            this.Width = bmpSrc.Width + 12;
            this.Height = bmpSrc.Height + 12;
        }

        /// <summary>
        /// Runs the confirm path from code only while the box is still a child of its parent
        /// Canvas, so a box that was already removed is not confirmed again.
        /// </summary>
        public void finishConfirm()
        {
            if ((this.Parent != null) && (this.Parent as System.Windows.Controls.Canvas).Children.Contains(this))
            {
                confirmClickBlock_PreviewMouseLeftButtonDown(null, null);
            }
        }

        private void confirmClickBlock_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Point pos = new Point();
            // Adding 6 skips the border, so pos is the image's top-left on the parent Canvas.
            pos.X = System.Windows.Controls.Canvas.GetLeft(this) + 6;
            pos.Y = System.Windows.Controls.Canvas.GetTop(this) + 6;
            var img_width = this.ImageContent.Width;
            var img_height = this.ImageContent.Height;
            (this.Parent as System.Windows.Controls.Canvas).Children.Remove(this);
            // The box is already off its Canvas here, but Canvas.Left and Top are attached values
            // stored on the control and can still be read.
            if (ButtonType == SELECT_REGION_STYLE_TYPE.CAPTURE_TOOL_TYPE)
            {
                // Made transparent and collapsed so the box itself is not drawn into the captured
                // screen area.
                this.Opacity = 0;
                this.Visibility = Visibility.Collapsed;
                this.InvalidateVisual();
                var left = System.Windows.Controls.Canvas.GetLeft(this) + 6;
                var top = System.Windows.Controls.Canvas.GetTop(this) + 6;
                var width = this.ImageContent.Width;
                var height = this.ImageContent.Height;
                // Clips the rectangle to the owner window: a negative left or top shrinks the size
                // by the overhang and starts at 0; e.g. left −20 with width 200 gives left 0 and
                // width 180.
                if (left < 0)
                {
                    width += left;
                    left = 0;
                }

                if (top < 0)
                {
                    height += top;
                    top = 0;
                }

                // Example: owner width 1000, left 900 and width 200 exceed the edge, so width
                // becomes 100.
                if (left + width > ((DrawingAppMainWindow)controlOwner).Width)
                {
                    width = ((DrawingAppMainWindow)controlOwner).Width - left;
                }

                if (top + height > ((DrawingAppMainWindow)controlOwner).Height)
                {
                    height = ((DrawingAppMainWindow)controlOwner).Height - top;
                }

                // Setting the control 9 units before the clipped point and then adding 6 + 3 makes
                // pos equal to the clipped left and top.
                System.Windows.Controls.Canvas.SetLeft(this, left - 9);
                System.Windows.Controls.Canvas.SetTop(this, top - 9);
                this.Width = width;
                this.Height = height;

                // set rect value
                pos.X = System.Windows.Controls.Canvas.GetLeft(this) + 6 + 3;
                pos.Y = System.Windows.Controls.Canvas.GetTop(this) + 6 + 3;
                img_width = width;
                img_height = height;

                // The Render-priority dispatch processes pending rendering before the 200 ms
                // sleep, so the box is gone from the screen when captureRegion grabs the region.
                System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Render, new Action(() =>
                {
                    this.Visibility = Visibility.Collapsed;
                    this.Visibility = Visibility.Hidden;
                    (controlOwner as DrawingAppMainWindow).InvalidateVisual();
                    this.InvalidateVisual();
                }));
                System.Threading.Thread.Sleep(200);
                // Layout units are converted to pixels and truncated; e.g. pos.X 106 at
                // scaleFactor 1.25 gives 132.5, so 132.
                captureRegion(new System.Drawing.Point(
                    (int)((controlOwner as DrawingAppMainWindow).Left * DrawingAppMainWindow.scaleFactor),
                    (int)((controlOwner as DrawingAppMainWindow).Top * DrawingAppMainWindow.scaleFactor)),
                    new System.Drawing.Rectangle(
                        (int)(pos.X * DrawingAppMainWindow.scaleFactor),
                        (int)(pos.Y * DrawingAppMainWindow.scaleFactor),
                        (int)(img_width * DrawingAppMainWindow.scaleFactor),
                        (int)(img_height * DrawingAppMainWindow.scaleFactor)));
            }
            else
            {
                // The bitmap goes to the handler as is and is not disposed on this path.
                finishPosToPaste(pos.X, pos.Y, imageContentBmp, img_width, img_height,pastingTarget);
            }
            GC.Collect();
            // When finishConfirm calls this, e is null; the empty catch absorbs the exception from
            // setting Handled.
            try
            {
                e.Handled = true;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Public, so it can be called from code as well as from the button; e may then be null,
        /// which is why it is checked before Handled is set.
        /// </summary>
        public void cancelClickBlock_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.Parent != null)
            {
                (this.Parent as System.Windows.Controls.Canvas).Children.Remove(this);
            }
            if (isFromCut)
            {
                if (cutRect != null)
                {
                    finishPosToPaste(0, 0, null, 0, 0);
                }

                if (cancelCut != null)
                {
                    cancelCut();
                }
            }
            else
            {
                // Both branches tell the host that nothing is pasted; a box from a cut also
                // triggers cancelCut when it is assigned.
                finishPosToPaste(0, 0, null, 0, 0);
            }
            // Disposed only after the callbacks, which receive null rather than this bitmap.
            imageContentBmp.Dispose();
            if (closeSelf != null)
            {
                closeSelf();
            }
            GC.Collect();

            if (e != null)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Dispatches on the thumb's name: corner names contain both a vertical and a horizontal
        /// word, so a corner thumb resizes on two axes in one event.
        /// </summary>
        private void Thumb_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            string name = ((System.Windows.Controls.Primitives.Thumb)sender).Name;

            // The transparent thumb over the image moves the whole box and skips the resize
            // checks, but still reports the change.
            if (name.Contains("thumbImg"))
            {
                SetValue(System.Windows.Controls.Canvas.LeftProperty, (double)GetValue(System.Windows.Controls.Canvas.LeftProperty) + e.HorizontalChange);
                SetValue(System.Windows.Controls.Canvas.TopProperty, (double)GetValue(System.Windows.Controls.Canvas.TopProperty) + e.VerticalChange);
                relocate_downCanvas();

                if (changePosOrSize != null)
                {
                    this.changePosOrSize(this);
                }
                e.Handled = true;
                return;
            }

            // A top or left drag changes the size and moves the origin by the same amount, so the
            // opposite edge stays put; e.g. Height 100 with VerticalChange −10 gives 110 and Top
            // moves up 10.
            if (name.Contains("Top"))
            {
                double height = this.Height - e.VerticalChange;
                if (height >= minHeight && height <= maxHeight)
                {
                    Height = height;
                    SetValue(System.Windows.Controls.Canvas.TopProperty, (double)GetValue(System.Windows.Controls.Canvas.TopProperty) + e.VerticalChange);
                }
            }
            if (name.Contains("Right"))
            {
                double width = Width + e.HorizontalChange;
                if (width >= minWidth && width <= maxWidth)
                {
                    Width = width;
                }
            }
            if (name.Contains("Bottom"))
            {
                double height = this.Height + e.VerticalChange;
                if (height >= minHeight && height <= maxHeight)
                {
                    Height = height;
                }
            }
            if (name.Contains("Left"))
            {
                double width = this.Width - e.HorizontalChange;
                if (width >= minWidth && width <= maxWidth)
                {
                    Width = width;
                    SetValue(System.Windows.Controls.Canvas.LeftProperty, (double)GetValue(System.Windows.Controls.Canvas.LeftProperty) + e.HorizontalChange);
                }
            }
            // Runs after any resize so the menu follows the new bottom edge.
            relocate_downCanvas();

            if (changePosOrSize != null)
            {
                this.changePosOrSize(this);
            }
        }

        private void duplicate_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Point pos = new Point();
            pos.X = System.Windows.Controls.Canvas.GetLeft(this) + 6;
            pos.Y = System.Windows.Controls.Canvas.GetTop(this) + 6;
            cutToPaste(pos.X, pos.Y, ImageContent.Width, ImageContent.Height, true);
            imageContentBmp.Dispose();
            (this.Parent as System.Windows.Controls.Canvas).Children.Remove(this);
            GC.Collect();
        }

        /// <summary>
        /// Neither removes the box nor disposes its bitmap; closing is left to closeSelf.
        /// </summary>
        private void cancelRec_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.cancelRec != null)
            {
                this.cancelRec();
            }
            if(this.closeSelf != null)
            {
                this.closeSelf();
            }
            e.Handled = true;
        }

        private void startRec_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Adding 6 + 3 gives the recording area's origin; negative values are clipped to 0 and
            // the overhang is taken from the size.
            var left = System.Windows.Controls.Canvas.GetLeft(this)+ 6 +3;
            var top = System.Windows.Controls.Canvas.GetTop(this) + 6 + 3;
            var width = this.Width;
            var height = this.Height;
            if (left < 0)
            {
                width += left;
                left = 0;
            }

            if (top < 0)
            {
                height += top;
                top = 0;
            }

            // An area past the owner's right edge gets the remaining width plus 12; e.g. owner
            // width 1000 and left 900 give 112.
            if (left + width > ((DrawingAppMainWindow)controlOwner).Width)
            {
                width = ((DrawingAppMainWindow)controlOwner).Width - left +12;
            }

            if (top + height > ((DrawingAppMainWindow)controlOwner).Height)
            {
                height = ((DrawingAppMainWindow)controlOwner).Height - top + 12;
            }

            // The control sits 9 units before the clipped point, so pos below reads that point
            // back.
            System.Windows.Controls.Canvas.SetLeft(this, left-9);
            System.Windows.Controls.Canvas.SetTop(this, top-9);
            this.Width = width;
            this.Height = height;
            // Flushes the new position and size at Render priority before pos and the cut size are
            // read.
            this.Dispatcher.Invoke(DispatcherPriority.Render, new Action(() =>
            {
                this.ParentLayoutInvalidated(this);
                this.InvalidateVisual();
            }));

            Point pos = new Point();
            pos.X = System.Windows.Controls.Canvas.GetLeft(this) + 6 + 3;
            pos.Y = System.Windows.Controls.Canvas.GetTop(this) + 6 + 3;
            // The image element's own size minus 6, not the control's size.
            var cutWidth = this.ImageContent.Width -6;
            var cutHeight = this.ImageContent.Height-6;
            // Menus and thumbs are hidden first, and the second Render dispatch lets that change
            // be drawn before recording starts.
            hide_when_recording();
            GC.Collect();
            this.Dispatcher.Invoke(DispatcherPriority.Render, new Action(() =>
            {
                this.ParentLayoutInvalidated(this);
                this.InvalidateVisual();
            }));
            (this.thumbImg.Template.FindName("imageRect", this.thumbImg) as System.Windows.Shapes.Rectangle).Fill = null;
    
            this.ImageContent.Source = null;
            upCanvas.Children.Remove(imageContent);
            // The recording rectangle, and the closeSelf that follows it, are reported only when a
            // handler is assigned.
            if (finishPosToRecord != null)//max width & height
            {
                finishPosToRecord(pos.X, pos.Y, imageContentBmp, cutWidth, cutHeight,pastingTarget);
                if (closeSelf != null)
                {
                    closeSelf();
                }
            }
            
            e.Handled = true;
        }

        /// <summary>
        /// Collapses the info text, recording buttons, downCanvas and corner thumbs and detaches
        /// the image thumb's drag handler, so the area can no longer be moved or resized.
        /// </summary>
        private void hide_when_recording()
        {//for no action menu on recording area
            info3.Visibility = Visibility.Collapsed;
            this.areaRecordButtons.Visibility = Visibility.Collapsed;
            this.thumbLeftTop.Visibility = Visibility.Collapsed;
            this.thumbLeftBottom.Visibility = Visibility.Collapsed;
            this.thumbRightTop.Visibility = Visibility.Collapsed;
            this.thumbRightBottom.Visibility = Visibility.Collapsed;
            this.thumbImg.DragDelta -= new System.Windows.Controls.Primitives.DragDeltaEventHandler(Thumb_DragDelta);
            this.downCanvas.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Only coordinates go to the host, so the local bitmap is disposed before the box is
        /// removed.
        /// </summary>
        private void cut_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Point pos = new Point();
            pos.X = System.Windows.Controls.Canvas.GetLeft(this) + 6;
            pos.Y = System.Windows.Controls.Canvas.GetTop(this) + 6;
            cutToPaste(pos.X, pos.Y, ImageContent.Width, ImageContent.Height, false);
            imageContentBmp.Dispose();
            (this.Parent as System.Windows.Controls.Canvas).Children.Remove(this);
            GC.Collect();
        }

        /// <summary>
        /// Reports the same inner rectangle as copyToWB, but to copyToNewWB.
        /// </summary>
        private void copyToNewWB_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Point pos = new Point();
            pos.X = System.Windows.Controls.Canvas.GetLeft(this) + 6;
            pos.Y = System.Windows.Controls.Canvas.GetTop(this) + 6;
            copyToNewWB(pos.X, pos.Y, ImageContent.Width, ImageContent.Height);
            imageContentBmp.Dispose();
            (this.Parent as System.Windows.Controls.Canvas).Children.Remove(this);
            GC.Collect();
        }
        private void copyToWB_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            Point pos = new Point();
            pos.X = System.Windows.Controls.Canvas.GetLeft(this) + 6;
            pos.Y = System.Windows.Controls.Canvas.GetTop(this) + 6;
            copyToWB(pos.X, pos.Y, ImageContent.Width, ImageContent.Height);
            imageContentBmp.Dispose();
            (this.Parent as System.Windows.Controls.Canvas).Children.Remove(this);
            GC.Collect();
        }

        /// <summary>
        /// Places downCanvas in control-local coordinates so the menu stays within the parent
        /// Canvas; when the parent is not a Canvas it only logs.
        /// </summary>
        public void relocate_downCanvas()
        {
            double top = System.Windows.Controls.Canvas.GetTop(this);
            double left = System.Windows.Controls.Canvas.GetLeft(this);
            if (this.Parent is System.Windows.Controls.Canvas)
            {
                // Example: parent height 600, top 500, Height 80 and menu height 40 give 620 ≥
                // 600, so the menu top becomes 600 − (500 + 40) = 60 and the menu ends at the
                // parent's bottom edge.
                if (top + this.Height + this.menuRect.ActualHeight >= (this.Parent as System.Windows.Controls.Canvas).ActualHeight)//Height includeding drag points
                {
                    System.Windows.Controls.Canvas.SetTop(this.downCanvas, (this.Parent as System.Windows.Controls.Canvas).ActualHeight - (top + menuRect.ActualHeight));
                }
                else
                {
                    System.Windows.Controls.Canvas.SetTop(this.downCanvas, this.Height);
                }
                //handle if left > parent width
                if ((left + menuRect.ActualWidth + 12) >= (this.Parent as System.Windows.Controls.Canvas).ActualWidth)
                {
                    // Example: parent width 1000, left 900 and menu width 150 give 1062 ≥ 1000, so
                    // the menu shifts to −62.
                    System.Windows.Controls.Canvas.SetLeft(this.downCanvas, (this.Parent as System.Windows.Controls.Canvas).ActualWidth - (left + menuRect.ActualWidth + 12));
                }
                else
                {
                    // A negative left shifts the menu right by −left so it starts at the parent's
                    // left edge.
                    if (left < 0)
                        System.Windows.Controls.Canvas.SetLeft(this.downCanvas, -left);
                    else
                        System.Windows.Controls.Canvas.SetLeft(this.downCanvas, 0);
                }
            }
            else
            {
                System.Console.WriteLine("parent error???");
            }
        }

    }
}
