using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FlexNA.Framework.Application.Interactive.Controls
{
    /// <summary>
    /// A list entry is a button that starts in toggle mode, so a click selects or deselects it.
    /// </summary>
    public class ListBoxItem : Button
    {
        public ListBoxItem(Screen screen, string text = "Untitled Item") : base(screen, text) 
        {
            ToggleMode = true;
        }
    }

    /// <summary>
    /// Associate carries a caller-supplied object of type T; the item uses the default caption.
    /// </summary>
    public class ControlItem<T> : ListBoxItem
    {
        public T Associate
        {
            get;set;
        }

        public ControlItem(Screen screen)
            : base(screen)
        {
        }
    }
}
