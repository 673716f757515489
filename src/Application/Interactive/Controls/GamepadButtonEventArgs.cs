/*
 * Carries the gamepad button involved and the ButtonEvents state reported for it, both set by the
 * constructor and writable afterwards.
 */
using System;
using Microsoft.Xna.Framework.Input;

namespace FlexNA.Framework.Application.Interactive.Controls
{
    public class GamepadButtonEventArgs : EventArgs
    {
        public Buttons Button { get; set; }
        public ButtonEvents State { get; set; }

        public GamepadButtonEventArgs(Buttons button, ButtonEvents state)
        {
            this.Button = button;
            this.State = state;
        }
    }
}
