/*
 * Holds two XNA MouseState snapshots, current and previous, which a handler can compare to tell
 * what changed between them.
 */
using System;
using Microsoft.Xna.Framework.Input;

namespace FlexNA.Framework.Application.Interactive.Controls
{
    public class PollingMouseEventArgs : EventArgs
    {
        public MouseState CurrentMouseState { get; set; }
        public MouseState PreviousMouseState { get; set; }

        public PollingMouseEventArgs(MouseState current, MouseState previous)
        {
            this.CurrentMouseState = current;
            this.PreviousMouseState = previous;
        }
    }
}
