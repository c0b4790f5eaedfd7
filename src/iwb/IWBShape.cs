/*
 * Represents one drawn item in one of several forms: a path stroked with a pen, a path filled with
 * a brush, a bitmap placed at a point, or a list of paths drawn with a pen. Each constructor sets
 * PaintMode to match, LINE, FILL or IMAGE, and the single-path and image constructors null the
 * drawing objects their form does not use.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Drawing;

namespace iwb
{
    // shape class
    [Serializable]
    public class IWBShape
    {
        public DRAWING_MODE DrawingMode { get; set; }

        public GraphicsPath DrawingPath { get; set; }

        public PAINT_MODE PaintMode { get; set; }

        public Pen DrawingPen { get; set; }

        public SolidBrush DrawingBrush { get; set; }

        public Bitmap DrawingImage { get; set; }

        public Point ImgLocation { get; set; }


        //using for algo line
        public List<GraphicsPath> ListGP { get; set; }

        public DRAW_SIZE_TYPE Draw_size_type { get; set; }

        public IWBShape()
        {

        }

        public IWBShape(GraphicsPath gPath, DRAWING_MODE mode, Pen pen)
        {
            DrawingMode = mode;
            DrawingPath = gPath;
            PaintMode = PAINT_MODE.LINE;
            DrawingPen = pen;
            DrawingBrush = null;
        }

        public IWBShape(GraphicsPath gPath, DRAWING_MODE mode, SolidBrush brush)
        {
            DrawingMode = mode;
            DrawingPath = gPath;
            PaintMode = PAINT_MODE.FILL;
            DrawingBrush = brush;
            DrawingPen = null;
        }

        public IWBShape(Bitmap bitmap, Point point)
        {
            PaintMode = PAINT_MODE.IMAGE;
            DrawingMode = DRAWING_MODE.IMAGE;

            DrawingPen = null;
            DrawingBrush = null;
            DrawingPath = null;

            ImgLocation = point;
            // Copies the bitmap, so the caller may dispose its own afterwards.
            DrawingImage = new Bitmap(bitmap);
        }

        public IWBShape(List<GraphicsPath> listGP, DRAWING_MODE mode, Pen pen)
        {
            DrawingMode = mode;
            ListGP = listGP;
            PaintMode = PAINT_MODE.LINE;
            // Builds a fresh pen from only the color and width, so other settings of the given
            // pen, such as dash style, are not carried over; the fill brush takes the same color.
            DrawingPen = new Pen(pen.Color, pen.Width);
            DrawingBrush = new SolidBrush((pen.Clone() as Pen).Color);

        }

        public IWBShape(List<GraphicsPath> listGP, DRAWING_MODE mode, Pen pen, DRAW_SIZE_TYPE draw_size_type)
        {
            DrawingMode = mode;
            ListGP = listGP;
            PaintMode = PAINT_MODE.LINE;
            // Unlike the three-argument form, keeps the caller's pen object itself, so later
            // changes to it show here.
            DrawingPen = pen;
            DrawingBrush = new SolidBrush(pen.Color);
            Draw_size_type = draw_size_type;
        }

    }
}
