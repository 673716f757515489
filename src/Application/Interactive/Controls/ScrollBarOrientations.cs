/*
 * Declares ScrollBarOrientations with two members; an uninitialized value holds Horizontal, the
 * zero member.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FlexNA.Framework.Graphics;

namespace FlexNA.Framework.Application.Interactive.Controls {
	public enum ScrollBarOrientations {
		Horizontal,
		Vertical
	}
}
