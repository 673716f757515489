/*
 * Declares FrameDisplayModes with eight members; Full, listed first, is the default zero value.
 */
namespace FlexNA.Framework.Application.Interactive.Controls {
	public enum FrameDisplayModes {
		Full,
		TopOnly,
		BottomOnly,
		LeftOnly,
		RightOnly,
		TopBottomOnly,
		LeftRightOnly,
		NoFrame
	}
}
