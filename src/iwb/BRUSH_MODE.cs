/*
 * Brush modes. ERASER_TRANSPARENT shares 0 with ERASE, and MOUSE continues at 4.
 */
namespace iwb
{
	public enum BRUSH_MODE
	{
		ERASE = 0,
		COLOR1 = 1,
		COLOR2 = 2,
		SHAPE = 3,
		MOUSE,
		MOVESCROLL,
		STAMP,
		ERASER_TRANSPARENT = ERASE,
	}
}
