/*
 * Declares StackOrientations with two members; Horizontal is zero and so the default.
 */
namespace FlexNA.Framework.Application.Interactive.Controls {
	public enum StackOrientations {
		Horizontal,
		Vertical
	}
}
