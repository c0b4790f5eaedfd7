/*
 * Thirteen menu buttons valued 0 to 12 in declaration order; inserting a member renumbers those
 * after it.
 */
namespace iwb
{
	public enum MainMenuButton
	{
		Undo,
		Redo,
		SelectPart,
		SelectAll,
		Text,
		Keyboard,
		Hide,
		Presenter,
		Recorder,
		PhotoViewer,
		ClearAll,
		Setting,
		MeasuremenTool,
	}
}
