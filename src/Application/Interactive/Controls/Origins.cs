/*
 * Declares Origins with six members; Centered, listed first, is the default zero value.
 */
namespace FlexNA.Framework.Application.Interactive.Controls {
	public enum Origins {
		Centered,
		TopLeft,
		TopRight,
		BottomLeft,
		BottomRight,
		Custom
	}
}
