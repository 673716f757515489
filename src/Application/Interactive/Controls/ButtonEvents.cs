/*
 * Declares ButtonEvents, three members valued 0 to 2 in declaration order.
 */
namespace FlexNA.Framework.Application.Interactive.Controls {
	public enum ButtonEvents {
		Pressed,
		Released,
		PressAndRelease
	}
}
