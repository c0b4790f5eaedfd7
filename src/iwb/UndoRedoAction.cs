/*
 * Three action kinds, DRAW, CLEARALL and IMAGE, valued 0 to 2.
 */
namespace iwb
{
	public enum UndoRedoAction
	{
		DRAW,
		CLEARALL,
		IMAGE,
	}
}
