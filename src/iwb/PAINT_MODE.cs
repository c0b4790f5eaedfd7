/*
 * Three paint modes valued 0 to 2, plus PATH as an alias.
 */
namespace iwb
{
	public enum PAINT_MODE
	{
		LINE,
		FILL,
		IMAGE,
		/// <summary>
		/// PATH has value 0, the same as LINE, so the two compare equal.
		/// </summary>
		PATH = LINE,
	}
}
