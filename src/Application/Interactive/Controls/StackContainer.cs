using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace FlexNA.Framework.Application.Interactive.Controls
{
    /// <summary>
    /// Places its Items end to end along Orientation, grows the inner container to fit them, and
    /// hides items that lie outside the client area.
    /// </summary>
    public class StackContainer : ContainerControl
    {
        #region Properties

        protected override int DefaultWidth
        {
            get
            {
                return 100;
            }
        }

        protected override int DefaultHeight
        {
            get
            {
                return 100;
            }
        }

        private StackOrientations orientation;

        // The Enabled and Visible values of the items that culling hid, restored when they come
        // back into view.
        private Dictionary<Control, bool[]> culledItems = new Dictionary<Control, bool[]>();

        public StackOrientations Orientation
        {
            get
            {
                return this.orientation;
            }
            set
            {
                this.orientation = value;
                // Positions are redone at once so a change of orientation takes effect, but the
                // container size is not recalculated here; call Refresh for that.
                arrangeItems();
            }
        }

        #endregion

        public StackContainer(Screen screen)
            : base(screen)
        {
            this.orientation = StackOrientations.Vertical;

            Items.ItemAdded += new EventHandler<NotifierList<Control>.NotifierListEventArgs>(Items_ItemAdded);
            Items.ItemInserted += new EventHandler<NotifierList<Control>.NotifierListEventArgs>(Items_ItemAdded);
            Items.Cleared += new EventHandler(Items_Cleared);
            SizeChanged += new EventHandler(StackContainer_SizeChanged);
        }

        public virtual void Refresh()
        {
            // Arrange first, since determineContainerSize sums the sizes of the children the
            // arrangement has just set.
            arrangeItems();
            determineContainerSize();
        }

        internal override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Cull controls that are off-screen.
            foreach (Control c in Items)
            {
                if (orientation == StackOrientations.Vertical)
                {
                    // Culling adds the container offset (the scroll position) to the item's own
                    // position. An item exactly touching an edge counts as out of view, which is
                    // why >= and <= are used.
                    if (c.Position.Y + container.Position.Y >= ClientHeight
                        || c.Position.Y + c.Height + container.Position.Y <= 0)
                    {
                        // Out-of-view items are disabled as well as hidden, so they get no input
                        // until they scroll back into view.
                        cull(c);
                    }
                    else
                    {
                        uncull(c);
                    }
                }

                if(orientation == StackOrientations.Horizontal)
                {
                    if (c.Position.X + container.Position.X >= ClientWidth
                        || c.Position.X + c.Width + container.Position.X <= 0)
                    {
                        cull(c);
                    }
                    else
                    {
                        uncull(c);
                    }
                }
            }
        }

        private void cull(Control c)
        {
            if (!culledItems.ContainsKey(c))
            {
                culledItems.Add(c, new[] { c.Enabled, c.Visible });
            }
            c.Enabled = false;
            c.Visible = false;
        }

        // An item in view keeps the state its owner gave it; only an item that culling hid is
        // given its state back.
        private void uncull(Control c)
        {
            bool[] state;
            if (culledItems.TryGetValue(c, out state))
            {
                c.Enabled = state[0];
                c.Visible = state[1];
                culledItems.Remove(c);
            }
        }

        private void Items_Cleared(object sender, EventArgs e)
        {
            determineContainerSize();
        }

        private void StackContainer_SizeChanged(object sender, EventArgs e)
        {
            determineContainerSize();
        }

        private void determineContainerSize()
        {
            // Determine the container area size.
            // This is calculated by summing the individual widths or heights of individual controls,
            // depending on the stack direction.
            if (this.orientation == StackOrientations.Horizontal)
            {
                // The main-axis size is the sum of the children's sizes; the cross-axis size is
                // the container's own size, not the largest child.
                int totalw = 0;

                foreach (Control c in this.container.Controls)
                {
                    totalw += c.Width;
                }

                this.container.Width = totalw;
                this.container.Height = this.ContainerHeight;
            }
            else if (orientation == StackOrientations.Vertical)
            {
                int totalh = 0;

                foreach (Control c in this.container.Controls)
                {
                    totalh += c.Height;
                }

                this.container.Width = this.ContainerWidth;
                this.container.Height = totalh;
            }
        }

        private void Items_ItemAdded(object sender, NotifierList<Control>.NotifierListEventArgs e)
        {
            arrangeItems();
        }

        private void arrangeItems()
        {
            // For each control in the StackContainer, position them in the particular direction
            // based on the Orientation property of the StackContainer.
            for (int c = 0; c < this.Items.Count; c++)
            {
                // For the first control in the list, we don't need to perform
                // any relative arrangement.  We only need to add the height or width of that
                // control to the container, depending on the Orientation of the StackContainer.
                if (c == 0)
                {
                    // The first item starts the running size, so removing the last item leaves the
                    // container size unchanged, since the loop does nothing.
                    this.Items[c].Position = new Vector2(0, 0);
                    this.container.Width = this.Items[c].Width;
                    this.container.Height = this.Items[c].Height;
                }
                else
                {
                    if (this.Orientation == StackOrientations.Vertical)
                    {
                        // Stack the controls directly on top of each other.
                        this.Items[c].Position = new Vector2(0,
                            this.Items[c - 1].Position.Y + this.Items[c - 1].Height);
                        if (this.Items[c].Width > this.container.Width)
                        {
                            this.container.Width = this.Items[c].Width;
                        }
                        this.container.Height += this.Items[c].Height;
                    }


                    if (this.Orientation == StackOrientations.Horizontal)
                    {
                        this.Items[c].Position = new Vector2(this.Items[c - 1].Position.X + this.Items[c - 1].Width, 0);
                        this.container.Width += this.Items[c].Width;
                        if (this.Items[c].Height > this.container.Height)
                        {
                            this.container.Height = this.Items[c].Height;
                        }
                    }
                }
            }

            // When both scrollbars show, each is shortened by the other's thickness so they do not
            // overlap, and the corner piece fills the square between them.
            if (hScrollbar.Visible && vScrollbar.Visible)
            {
                hScrollbar.Width = scrollWidth - vScrollbar.Width;
                vScrollbar.Height = scrollHeight - hScrollbar.Height;
                cornerPiece.Visible = true;
            }
            else
            {
                hScrollbar.Width = scrollWidth;
                vScrollbar.Height = scrollHeight;
                cornerPiece.Visible = false;
            }
        }
    }
}
