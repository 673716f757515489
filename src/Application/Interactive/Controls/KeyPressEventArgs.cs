/*
 * Carries a key press as a character or as a Windows Forms Keys value; each constructor fills only
 * one of them, plus the shift flag.
 */
using System;
using System.Windows.Forms;

namespace FlexNA.Framework.Application.Interactive.Controls
{
    public class KeyPressEventArgs : EventArgs
    {
        public char KeyChar { get; set; }
        public Keys Key { get; set; }
        public bool Shift { get; set; }

        public KeyPressEventArgs(char key, bool shift = false)
        {
            this.KeyChar = key;
            this.Shift = shift;
        }
        
        public KeyPressEventArgs(Keys key, bool shift = false)
        {
            this.Key = key;
            this.Shift = shift;
        }
    }
}
