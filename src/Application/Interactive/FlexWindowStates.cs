/*
 * Declares FlexWindowStates with three members; Maximized, not Normal, is the zero default.
 */
namespace FlexNA.Framework.Application.Interactive {
	public enum FlexWindowStates {
		Maximized,
		Minimized,
		Normal
	}
}
