/*
 * Declares MouseButtonEventTypes with six members valued 0 to 5 in declaration order.
 */
namespace FlexNA.Framework.Application.Interactive {
	public enum MouseButtonEventTypes {
		MouseDown,
		MouseUp,
		MouseClick,
		MouseDoubleClick,
		MouseWheel,
		MouseMove
	}
}
