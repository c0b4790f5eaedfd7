/*
 * Holds the settings of one drawing brush: the mode it serves, its color, stroke width and pen
 * style. The mode is fixed at construction, while color, width and style can be changed later.
 */
using System.Drawing;

namespace iwb
{
    // IWB Brush class
    public class IWBBrush
    {
        private BRUSH_MODE _mode;

        private Color _color;
        private int _width;
        private PEN_TYPE _penType;

        public BRUSH_MODE BrushMode
        {
            get { return _mode; }
        }
        public Color BrushColor
        {
            get { return _color; }
            set { _color = value; }
        }
        public int BrushWidth
        {
            get { return _width; }
            set { _width = value; }
        }
        public PEN_TYPE BrushPenStyle
        {
            get { return _penType; }
            set { _penType = value; }
        }
        public IWBBrush(BRUSH_MODE mode, Color color, int width, PEN_TYPE penType)
        {
            _mode = mode;
            _color = color;
            _width = width;
            _penType = penType;
        }

        /// <summary>
        /// Leaves the pen style at the default value of PEN_TYPE.
        /// </summary>
        public IWBBrush(BRUSH_MODE mode, Color color, int width)
        {
            _mode = mode;
            _color = color;
            _width = width;
        }
    }

}
