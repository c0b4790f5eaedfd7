/*
 * Draws a rectangle that fills its arranged size, with each of the four corners either rounded
 * with a 10-unit radius or left square; four plain bool flags choose this and all default to true.
 * DefiningGeometry builds a fresh closed path on every read from the current size, stroke
 * thickness and flags, and OnRender draws that path. Measure asks only for the stroke thickness,
 * and arrange keeps whatever size the parent gives.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace com.dormetro.wpf_lib
{
    // A menu background: a rectangle whose corners are each rounded or square (a menu docked to a screen
    // side has square corners on that side).
    public class PartiallyRoundedRectangle : Shape
    {
        private const double Radius = 10;

        public bool RoundTopLeft { get; set; } = true;
        public bool RoundTopRight { get; set; } = true;
        public bool RoundBottomLeft { get; set; } = true;
        public bool RoundBottomRight { get; set; } = true;

        protected override Geometry DefiningGeometry
        {
            get
            {
                // The outline is inset by half the stroke thickness so the stroke stays inside
                // RenderSize. Max stops the right and bottom edges from crossing the left and top
                // ones when the size is smaller than the stroke.
                double t = StrokeThickness / 2;
                double l = t, top = t, r = Math.Max(t, RenderSize.Width - t), b = Math.Max(t, RenderSize.Height - t);
                // The radius is capped at half the shorter inner side. For example, 100×16 with
                // thickness 2 gives t = 1, inner sides 98 and 14, and a radius of min(10, 14/2) =
                // 7.
                double rad = Math.Min(Radius, Math.Min(r - l, b - top) / 2);
                double tl = RoundTopLeft ? rad : 0, tr = RoundTopRight ? rad : 0;
                double bl = RoundBottomLeft ? rad : 0, br = RoundBottomRight ? rad : 0;

                // The path runs clockwise from the top edge. A corner whose radius is 0 gets a
                // zero-length arc from a point to itself, which leaves that corner square.
                PathFigure f = new PathFigure { StartPoint = new Point(l + tl, top), IsClosed = true };
                f.Segments.Add(new LineSegment(new Point(r - tr, top), true));
                f.Segments.Add(Arc(new Point(r, top + tr), tr));
                f.Segments.Add(new LineSegment(new Point(r, b - br), true));
                f.Segments.Add(Arc(new Point(r - br, b), br));
                f.Segments.Add(new LineSegment(new Point(l + bl, b), true));
                f.Segments.Add(Arc(new Point(l, b - bl), bl));
                f.Segments.Add(new LineSegment(new Point(l, top + tl), true));
                f.Segments.Add(Arc(new Point(l + tl, top), tl));
                PathGeometry g = new PathGeometry();
                g.Figures.Add(f);
                return g;
            }
        }

        private static ArcSegment Arc(Point to, double radius)
        {
            return new ArcSegment(to, new Size(radius, radius), 0, false, SweepDirection.Clockwise, true);
        }

        protected override Size MeasureOverride(Size constraint)
        {
            return new Size(StrokeThickness, StrokeThickness);
        }

        /// <summary>
        /// Returning finalSize makes RenderSize, and so the drawn outline, take the full space the
        /// parent arranges.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            return finalSize;
        }

        // drawn from the current flags every time, so that setting them and calling InvalidateVisual() redraws it
        protected override void OnRender(DrawingContext dc)
        {
            dc.DrawGeometry(Fill, Stroke == null ? null : new Pen(Stroke, StrokeThickness), DefiningGeometry);
        }
    }
}
