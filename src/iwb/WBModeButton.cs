/*
 * Nine buttons valued 0 to 8 in declaration order; inserting a member renumbers those after it.
 */
namespace iwb
{
	public enum WBModeButton
	{
		Left,
		Right,
		Add,
		Remove,
		Photo,
		Export,
		Selector,
		HandMove,
		Zoom,
	}
}
