/*
 * Carries the XNA GameTime of an update to event handlers.
 */
using System;
using Microsoft.Xna.Framework;

namespace FlexNA.Framework.Application.Interactive.Controls
{
	public class UpdatedEventArgs : EventArgs
	{
		public GameTime Timing { get; set; }

		public UpdatedEventArgs(GameTime timing)
		{
			this.Timing = timing;
		}
	}
}
