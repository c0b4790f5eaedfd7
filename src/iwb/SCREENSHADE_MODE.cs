/*
 * NONE (0) is the default, followed by SCREEN_SHADE (1) and SPOTLIGHT (2).
 */
namespace iwb
{
	public enum SCREENSHADE_MODE
	{
		NONE,
		SCREEN_SHADE,
		SPOTLIGHT,
	}
}
