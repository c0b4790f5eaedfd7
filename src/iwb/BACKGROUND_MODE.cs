/*
 * Modes of the board. NONE is an alias of DRAWING, so both have the value 0.
 */
namespace iwb
{
    /// <summary>
    /// 主選單狀態
    /// </summary>
    public enum BACKGROUND_MODE : int
    {
        DRAWING = 0x0000,
        DESKTOP = 0x0001,
        WHITEBOARD = 0x0002,
        MULTIPEN = 0x0003,
        MULTI_SINGLE_PEN = 0x0004,
        NONE = DRAWING
    }
}
