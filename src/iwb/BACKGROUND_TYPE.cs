/*
 * Kinds of background, from empty or grid to named colours, numbered from 0.
 */
namespace iwb
{
	public enum BACKGROUND_TYPE
	{
		EMPTY,
		GRID,
		yellow,
		black,
		blue,
		gray,
		red,
		green,
		orange,
		brown,
	}
}
