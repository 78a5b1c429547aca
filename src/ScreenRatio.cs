/*
 * Device classes for a screen; NONE, first, is the default.
 */
namespace DOF2
{
	public enum ScreenRatio
	{
		NONE,
		SMARTPHONE,
		PHABLET,
		TABLET
	}
}
