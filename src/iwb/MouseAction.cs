/*
 * Three pointer phases, DOWN, MOVE and UP, valued 0 to 2.
 */
namespace iwb
{
	public enum MouseAction
	{
		DOWN,
		MOVE,
		UP,
	}
}
