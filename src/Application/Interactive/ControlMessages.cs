/*
 * Declares ControlMessages, six members numbered 0 to 5, so a default-initialized value equals
 * Empty.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using FlexNA.Framework.Graphics;

namespace FlexNA.Framework.Application.Interactive {
	public enum ControlMessages {
		Empty = 0,
		Hide = 1,
		Show = 2,
		Maximize = 3,
		Minimize = 4,
		Restore = 5
	}

}
