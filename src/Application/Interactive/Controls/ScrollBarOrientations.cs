using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FlexNA.Framework.Graphics;
using FlexNA.Framework.Application.System;

namespace FlexNA.Framework.Application.Interactive.Controls {
	/// <summary>
	/// Decides which axis the scroll bar travels along.
	/// </summary>
	public enum ScrollBarOrientations {
		Horizontal,
		Vertical
	}
}
