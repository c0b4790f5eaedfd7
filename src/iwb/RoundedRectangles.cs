/*
 * Builds closed GraphicsPath outlines of rectangles whose chosen corners are rounded with
 * quarter-circle arcs. The full Create overload does the work. The shorter overloads fill in a
 * Rectangle's fields, all corners, or a radius of 5.
 */
using System;
using System.Linq;
using System.Drawing.Drawing2D;
using System.Drawing;

namespace iwb
{
    internal class RoundedRectangles
    {
        /// <summary>
        /// Values combine with |, so All equals 15 and means every corner.
        /// </summary>
        public enum RectangleCorners
        {
            None = 0,
            TopLeft = 1,
            TopRight = 2,
            BottomLeft = 4,
            BottomRight = 8,
            All = TopLeft | TopRight | BottomLeft | BottomRight
        }

        /// <summary>
        /// Traces the outline clockwise from the top-left corner. A rounded corner is a 90-degree
        /// arc inside a 2*radius square; a square corner is two lines through the exact corner
        /// point, so either way the straight edges start at the same points. For example, x 0, y 0,
        /// width 100, height 50 and radius 10 give xwr 90, ybr 40 and r2 20, and the top-right arc
        /// fills box (80, 0, 20, 20) from 270 to 360 degrees. For a plain outline, keep 2*radius
        /// within width and height.
        /// </summary>
        public static GraphicsPath Create(Int32 x, Int32 y, Int32 width, Int32 height, Int32 radius, RectangleCorners corners)
        {
            Int32 xw = x + width;
            Int32 yh = y + height;
            Int32 xwr = xw - radius;
            Int32 ybr = yh - radius;
            Int32 xr = x + radius;
            Int32 yr = y + radius;
            Int32 r2 = radius * 2;
            Int32 xwr2 = xw - r2;
            Int32 ybr2 = yh - r2;

            GraphicsPath p = new GraphicsPath();
            p.StartFigure();

            if ((RectangleCorners.TopLeft & corners) == RectangleCorners.TopLeft)
                p.AddArc(x, y, r2, r2, 180, 90);
            else
            {
                p.AddLine(x, yr, x, y);
                p.AddLine(x, y, xr, y);
            }

            p.AddLine(xr, y, xwr, y);

            if ((RectangleCorners.TopRight & corners) == RectangleCorners.TopRight)
                p.AddArc(xwr2, y, r2, r2, 270, 90);
            else
            {
                p.AddLine(xwr, y, xw, y);
                p.AddLine(xw, y, xw, yr);
            }

            p.AddLine(xw, yr, xw, ybr);

            if ((RectangleCorners.BottomRight & corners) == RectangleCorners.BottomRight)
                p.AddArc(xwr2, ybr2, r2, r2, 0, 90);
            else
            {
                p.AddLine(xw, ybr, xw, yh);
                p.AddLine(xw, yh, xwr, yh);
            }

            p.AddLine(xwr, yh, xr, yh);

            if ((RectangleCorners.BottomLeft & corners) == RectangleCorners.BottomLeft)
                p.AddArc(x, ybr2, r2, r2, 90, 90);
            else
            {
                p.AddLine(xr, yh, x, yh);
                p.AddLine(x, yh, x, ybr);
            }

            p.AddLine(x, ybr, x, yr);

            // Joins the end of the left edge back to where the top-left corner began, so the path
            // fills as one closed shape.
            p.CloseFigure();

            return p;
        }

        public static GraphicsPath Create(Rectangle rect, Int32 radius, RectangleCorners c)
        {
            return Create(rect.X, rect.Y, rect.Width, rect.Height, radius, c);
        }

        public static GraphicsPath Create(Int32 x, Int32 y, Int32 width, Int32 height, Int32 radius)
        {
            return Create(x, y, width, height, radius, RectangleCorners.All);
        }

        public static GraphicsPath Create(Rectangle rect, Int32 radius)
        {
            return Create(rect.X, rect.Y, rect.Width, rect.Height, radius);
        }

        public static GraphicsPath Create(Int32 x, Int32 y, Int32 width, Int32 height)
        {
            return Create(x, y, width, height, 5);
        }

        public static GraphicsPath Create(Rectangle rect)
        {
            return Create(rect.X, rect.Y, rect.Width, rect.Height);
        }
    }
}
