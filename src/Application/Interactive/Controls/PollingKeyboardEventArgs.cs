/*
 * Carries a single XNA input Keys value in a public field set by the constructor.
 */
using System;
using Microsoft.Xna.Framework.Input;

namespace FlexNA.Framework.Application.Interactive.Controls
{
    public class PollingKeyboardEventArgs : EventArgs
    {
        public Keys Key;

        public PollingKeyboardEventArgs(Keys key)
        {
            this.Key = key;
        }
    }
}
