/*
 * Three size kinds, valued 0 to 2, with NONE as the default value.
 */
namespace iwb
{
	public enum DRAW_SIZE_TYPE
	{
		NONE,
		STROKE,
		ERASER_AUTOSIZE,
	}
}
