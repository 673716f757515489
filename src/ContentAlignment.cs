/*
 * Declares ContentAlignment: nine members in three rows of three, with TopLeft as zero.
 */
namespace FlexNA.Framework {
	public enum ContentAlignment {
		TopLeft,
		TopCenter,
		TopRight,
		MiddleLeft,
		MiddleCenter,
		MiddleRight,
		BottomLeft,
		BottomCenter,
		BottomRight
	}
}
