/*
 * Builds one brush per mode from the application settings and tracks which mode is active, so
 * CurrentBrush returns that mode's brush; it starts on COLOR1.
 */
using System.Collections.Generic;

namespace iwb
{
    public class IWBBrushList
    {
        public IWBBrush CurrentBrush
        {
            // Indexes the list by the numeric value of the mode, which picks the right brush only
            // while ERASE, COLOR1, COLOR2 and SHAPE equal their insertion positions 0 to 3.
            get { return _list[(int)_curBrushMode]; }
        }

        List<IWBBrush> _list
                = new List<IWBBrush>();

        BRUSH_MODE _curBrushMode;

        public IWBBrushList(Setting setting)
        {
            _list.Add(new IWBBrush(BRUSH_MODE.ERASE, setting.eraser_transparent.Color,
                setting.eraser_transparent.PenWidth, Setting.convertPenTypeStyle(setting.eraser_transparent.PenTypeStyle)));
            _list.Add(new IWBBrush(BRUSH_MODE.COLOR1, setting.color1.Color,
                setting.color1.PenWidth, Setting.convertPenTypeStyle(setting.color1.PenTypeStyle)));
            _list.Add(new IWBBrush(BRUSH_MODE.COLOR2, setting.color2.Color,
                setting.color2.PenWidth, Setting.convertPenTypeStyle(setting.color2.PenTypeStyle)));
            // The shape brush takes no pen style from the settings, so it keeps the default.
            _list.Add(new IWBBrush(BRUSH_MODE.SHAPE, setting.shape.Color, 
                setting.shape.PenWidth));

            _curBrushMode = BRUSH_MODE.COLOR1;
        }

        /// <summary>
        /// No range check here; a mode outside the list makes the next CurrentBrush read throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public void SetCurrentBrush(BRUSH_MODE bMode)
        {
            _curBrushMode = bMode;
        }
    }

}
