/*
 * A navigator that draws a visibleRegion rectangle inside zoomMoverGrid to stand for the part of
 * the view seen at zoom Scaler. The rectangle's size is the control size divided by Scaler.
 * Dragging it moves its Margin, clamped inside the grid, and reports its top-left corner as a
 * fraction of the grid size through delegateZoomMover_see_lefttop. make_sure_visible_region
 * re-centres the rectangle until the user has dragged it (isMoveEvent). After a drag it keeps the
 * rectangle's centre steady when the size changes, unless ZoomMover_SizeChange has set
 * isSizeChange. ZoomMoverDefault returns the control to centring.
 */
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;

namespace com.dormetro.annotator {
    public partial class UC_ZoomMover : UserControl {
        /// <summary>
        /// Zoom factor; 1 makes the rectangle as large as the control, 2 makes it half as wide and
        /// half as high.
        /// </summary>
        private double m_scaler = 1;

        /// <summary>
        /// Rectangle size at the previous make_sure_visible_region pass, used to detect a resize.
        /// </summary>
        private double lastVisibleRegion_Width;
        private double lastVisibleRegion_Height;
        private bool mouse_down_on_visible_region = false;
        /// <summary>
        /// Despite the name, these hold the rectangle's current margin between passes.
        /// </summary>
        private double visibleRegion_mousedown_top;
        private double visibleRegion_mousedown_left;
        private Point mouseStartPosition;
        /// <summary>
        /// False means the rectangle is re-centred on each pass; true means the user has placed it.
        /// </summary>
        public bool isMoveEvent = false;
        private bool isSizeChange = false;

        /// <summary>
        /// Notifies the host when a drag starts (true) or ends (false).
        /// </summary>
        public delegate void zoomMover_MouseDownEvent(bool isMouseDown);
        public delegate void zoomMover_see_lefttop(Point pt);
        public zoomMover_see_lefttop delegateZoomMover_see_lefttop;
        public zoomMover_MouseDownEvent zoomMover_MouseDownEventDelegate;
        public UC_ZoomMover() {
            InitializeComponent();
        }

        private delegate void dele_make_sure_visible_region();
        public void make_sure_visible_region() {
            // Can be called from any thread; off the UI thread it re-queues itself on the
            // dispatcher and returns.
            if (!this.Dispatcher.CheckAccess()) {
                this.Dispatcher.BeginInvoke(new dele_make_sure_visible_region(make_sure_visible_region));
                return;
            }
            if (this.Visibility == Visibility.Visible) {
                // Before layout the sizes are 0, and positioning or dividing by them would give
                // meaningless results.
                if (zoomMoverGrid.ActualWidth == 0 || zoomMoverGrid.ActualHeight == 0 || visibleRegion.ActualWidth == 0 || visibleRegion.ActualHeight == 0)
                    return;
                if (!isMoveEvent) {
                    // Centres the rectangle, e.g. grid 200x150 and region 100x75 give margin (50,
                    // 37.5).
                    visibleRegion_mousedown_left = (zoomMoverGrid.ActualWidth - visibleRegion.ActualWidth) / 2;
                    visibleRegion_mousedown_top = (zoomMoverGrid.ActualHeight - visibleRegion.ActualHeight) / 2;
                    visibleRegion.Margin = new Thickness(visibleRegion_mousedown_left, visibleRegion_mousedown_top, 0, 0);
                } else {
                    // Only when both width and height changed, the margin shifts by half the
                    // shrink to keep the centre steady, e.g. width 100 to 50 moves left by 25.
                    if (lastVisibleRegion_Width != visibleRegion.ActualWidth && lastVisibleRegion_Height != visibleRegion.ActualHeight && !isSizeChange) {
                        visibleRegion_mousedown_left += (lastVisibleRegion_Width - visibleRegion.ActualWidth) / 2;
                        visibleRegion_mousedown_top += (lastVisibleRegion_Height - visibleRegion.ActualHeight) / 2;
                        visibleRegion.Margin = new Thickness(visibleRegion_mousedown_left, visibleRegion_mousedown_top, 0, 0);
                    }
                }
                // Re-read from the applied margin so the clamping below starts from the real
                // position in both branches.
                visibleRegion_mousedown_left = visibleRegion.Margin.Left;
                visibleRegion_mousedown_top = visibleRegion.Margin.Top;
                lastVisibleRegion_Width = visibleRegion.ActualWidth;
                lastVisibleRegion_Height = visibleRegion.ActualHeight;

                if (visibleRegion_mousedown_left < 0) {
                    visibleRegion_mousedown_left = 0;
                }
                if (visibleRegion_mousedown_top < 0) {
                    visibleRegion_mousedown_top = 0;
                }

                // Keeps the right edge at least 1 unit inside the grid, e.g. grid 200 and region
                // 100 turn left 150 into 99.
                if (visibleRegion_mousedown_left + visibleRegion.Width > zoomMoverGrid.RenderSize.Width - 1)
                    visibleRegion_mousedown_left = zoomMoverGrid.RenderSize.Width - (visibleRegion.Width + 1);

                if (visibleRegion_mousedown_top + visibleRegion.Height > zoomMoverGrid.RenderSize.Height - 1)
                    visibleRegion_mousedown_top = zoomMoverGrid.RenderSize.Height - (visibleRegion.Height + 1);

                visibleRegion.Margin = new Thickness(visibleRegion_mousedown_left, visibleRegion_mousedown_top, 0, 0);

                if (delegateZoomMover_see_lefttop == null)
                    return;
                if (zoomMoverGrid.ActualWidth == 0 || zoomMoverGrid.ActualHeight == 0)
                    delegateZoomMover_see_lefttop(new Point(0, 0));
                else
                    delegateZoomMover_see_lefttop(new Point(visibleRegion_mousedown_left / zoomMoverGrid.ActualWidth, visibleRegion_mousedown_top / zoomMoverGrid.ActualHeight));
            }
        }

        private void ZoomMover_SizeChanged(object sender, SizeChangedEventArgs e) {
            // Truncated to whole units, e.g. 300x200 at Scaler 2 gives a 150x100 rectangle.
            this.visibleRegionWidth = (int)(this.RenderSize.Width / m_scaler);
            this.visibleRegionHeight = (int)(this.RenderSize.Height / m_scaler);
        }
        public double Scaler {
            set {
                this.m_scaler = value;
                // The handler ignores its arguments, so null is passed to recompute the size for
                // the new zoom.
                this.ZoomMover_SizeChanged(null, null);
                make_sure_visible_region();
            }
            get {
                return m_scaler;
            }
        }

        public int visibleRegionWidth {
            set { visibleRegion.Width = value; }
        }
        public int visibleRegionHeight {
            set { visibleRegion.Height = value; }
        }
        #region Zoom Mover mouse event

        private void visibleRegion_MouseDown(object sender, MouseButtonEventArgs e) {
            if (zoomMover_MouseDownEventDelegate != null && sender == visibleRegion)
                zoomMover_MouseDownEventDelegate(true);

            mouse_down_on_visible_region = true;

            // From now on make_sure_visible_region keeps the user's position instead of centring,
            // and a pending size-change flag is cleared.
            this.isMoveEvent = true;
            this.isSizeChange = false;
            // Recorded in grid coordinates, the same space as the margins the drag offsets are
            // added to.
            mouseStartPosition = e.GetPosition(zoomMoverGrid);

            e.Handled = true;
        }
        public void zoomMoverGrid_MouseMove(object sender, MouseEventArgs e) {
            if (mouse_down_on_visible_region && e.LeftButton == MouseButtonState.Pressed) {
                Point pos = e.GetPosition(zoomMoverGrid);
                Point offsetPoint = new Point(pos.X - mouseStartPosition.X, pos.Y - mouseStartPosition.Y);
                // Advanced on each move so each offset is the step since the last event, not the
                // total since mouse down.
                mouseStartPosition = pos;
                refreshViewImagePosition(offsetPoint);
            } else {
                if (zoomMover_MouseDownEventDelegate != null)
                    zoomMover_MouseDownEventDelegate(true);
            }

            e.Handled = true;
        }
        public void visibleRegion_MouseUp(object sender, MouseButtonEventArgs e) {
            if (zoomMover_MouseDownEventDelegate != null)
                zoomMover_MouseDownEventDelegate(false);

            mouse_down_on_visible_region = false;

            e.Handled = true;
        }
        private void zoomMoverGrid_MouseLeave(object sender, MouseEventArgs e) {
            // Leaving the grid ends the drag even if the button is still held.
            mouse_down_on_visible_region = false;
            if (zoomMover_MouseDownEventDelegate != null)
                zoomMover_MouseDownEventDelegate(false);
        }
        #endregion

        public void ZoomMoverDefault() {

            this.isMoveEvent = false;
        }

        public void ZoomMover_SizeChange() {
            // Stops the next make_sure_visible_region pass from shifting a user-placed rectangle
            // to keep it centred; the next mouse down clears it.
            this.isSizeChange = true;
        }

        public void refreshViewImagePosition(Point offset) {
            double newLeft = 0;
            double newTop = 0;
            newLeft = visibleRegion.Margin.Left + offset.X;
            newTop = visibleRegion.Margin.Top + offset.Y;

            if (newLeft < 0) {
                newLeft = 0;
            } else if (newLeft >= zoomMoverGrid.RenderSize.Width - visibleRegion.Width) {
                newLeft = (zoomMoverGrid.RenderSize.Width - visibleRegion.Width - 1);
            }
            if (newTop < 0) {
                newTop = 0;
            } else if (newTop >= zoomMoverGrid.RenderSize.Height - visibleRegion.Height) {
                newTop = (zoomMoverGrid.RenderSize.Height - visibleRegion.Height - 1);
            }
            visibleRegion.Margin = new Thickness(newLeft, newTop, 0, 0);
            if (delegateZoomMover_see_lefttop != null)//如果是主畫面呼叫，delegate就會指到讓主畫面移動的函數。反之則不會呼叫
                delegateZoomMover_see_lefttop(new Point(newLeft / zoomMoverGrid.RenderSize.Width, newTop / zoomMoverGrid.RenderSize.Height));
        }
    }
}
