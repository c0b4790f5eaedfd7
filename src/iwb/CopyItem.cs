/*
 * Enumerates two copy targets, WhiteBoard (0) and Desktop (1); WhiteBoard is the default value.
 */
namespace iwb
{
	public enum CopyItem
	{
		WhiteBoard,
		Desktop,
	}
}
