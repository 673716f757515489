/*
 * Declares SortDirections with two members, with FrontToBack as zero and the default.
 */
namespace FlexNA.Framework.Application.Interactive.Controls {
	public enum SortDirections {
		FrontToBack,
		BackToFront
	}
}
