namespace iwb
{
	public enum MainMenuPosition
	{
		MainMenu_Left,
		MainMenu_Right,
		MainMenu_NotShown,
	}
}
