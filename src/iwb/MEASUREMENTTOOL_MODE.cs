/*
 * Three tools plus NONE, which as value 0 is the default.
 */
namespace iwb
{
	public enum MEASUREMENTTOOL_MODE
	{
		NONE,
		RULER,
		PROTRACTOR,
		COMPASSES,
	}
}
