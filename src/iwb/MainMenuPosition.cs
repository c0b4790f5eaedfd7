/*
 * Three menu positions valued 0 to 2, plus two lowercase aliases.
 */
namespace iwb
{
	public enum MainMenuPosition
	{
		MainMenu_Left,
		MainMenu_Right,
		MainMenu_NotShown,
		/// <summary>
		/// left and right share values 0 and 1 with the first two members, so they compare equal
		/// and ToString may return either name.
		/// </summary>
		left = MainMenu_Left,
		right = MainMenu_Right,
	}
}
