/*
 * Declares TitleBarLocations, an internal enum of four members visible only inside this assembly.
 */
namespace FlexNA.Framework.Application.Interactive.Controls {
	internal enum TitleBarLocations {
		Top,
		Bottom,
		Left,
		Right
	}
}
