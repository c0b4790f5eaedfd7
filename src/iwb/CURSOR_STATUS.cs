/*
 * Cursor states, numbered from 0 in the order listed.
 */
namespace iwb
{
	public enum CURSOR_STATUS
	{
		DEFAULT,
		DRAG,
		DRAWING,
		ERASER,
		SELECT,
		SHAPE,
		STAMP,
		SCROLL_DRAG,
		SCROLL_DRAGING,
	}
}
