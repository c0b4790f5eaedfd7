/*
 * Five controls, FlipX through Exposure, valued 0 to 4 in declaration order.
 */
namespace iwb
{
	public enum WebcamMenuCtrl
	{
		FlipX,
		FlipY,
		Resulotion,
		Zoom,
		Exposure,
	}
}
