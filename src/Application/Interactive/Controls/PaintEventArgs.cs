/*
 * Bundles what a paint handler receives: a 2D renderer, frame timing, a client rectangle and a
 * render target, all set by the constructor and writable afterwards.
 */
using System;
using FlexNA.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FlexNA.Framework.Application.Interactive.Controls
{
	public class PaintEventArgs : EventArgs
	{
		public Renderer2D Renderer2D { get; set; }
		public GameTime Timing { get; set; }
		public Rectangle ClientRectangle { get; set; }
		public RenderTarget2D ControlRenderTarget2D { get; set; }

		public PaintEventArgs(Renderer2D renderer, GameTime timing, Rectangle clientRectangle, RenderTarget2D controlRenderTarget)
		{
			this.Renderer2D = renderer;
			this.Timing = timing;
			this.ClientRectangle = clientRectangle;
			this.ControlRenderTarget2D = controlRenderTarget;
		}
	}
}
