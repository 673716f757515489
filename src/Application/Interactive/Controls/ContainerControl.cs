/*
 * Scrolls a set of child controls inside a fixed viewport. The children live in an inner container
 * control, exposed as Items, while a horizontal bar, a vertical bar and a corner filler sit beside
 * it as direct children. When the inner container's size changes, each bar is shown only if the
 * content is larger than the viewport area. When the outer control's size changes, the bars and
 * corner are re-anchored to the bottom and right edges, and the viewport area shrinks by whichever
 * bars are visible. Moving a bar shifts the inner container by a negative offset proportional to
 * the bar's value.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FlexNA.Framework.Application.Interactive.Controls
{
    public class ContainerControl : Control
    {
        protected Microsoft.Xna.Framework.Matrix CenteredViewTransform;
        protected Control container;
        /// <summary>
        /// The area left for content: the client size minus the thickness of any visible bar.
        /// </summary>
        protected int ContainerWidth;
        protected int ContainerHeight;

        protected ScrollBar hScrollbar;
        protected ScrollBar vScrollbar;
        protected Control cornerPiece;

        protected int scrollWidth;
        protected int scrollHeight;

        private Control selectedItem;
        public Control SelectedItem
        {
            get
            {
                return selectedItem;
            }
            set
            {
                // A null value always clears the selection. Any other value must already be one
                // of the Items.
                bool findItem = value == null;
                foreach(Control item in this.Items)
                {
                    if(item == value)
                    {
                        findItem = true;                        
                    }
                }

                if (!findItem)
                {
                    throw new InvalidOperationException("The control you are assigning to the SelectedItem property does not exist in the Items collection of this container control");
                }
                
                // Assigning here does not raise SelectionChanged; OnSelectionChanged is the only
                // place that raises it.
                selectedItem = value;  
            }                              
        }

        public ScrollBar HorizontalScrollBar
        {
            get
            {
                return hScrollbar;
            }
            set
            {
                this.hScrollbar = value;                
            }
        }

        public ScrollBar VerticalScrollBar
        {
            get
            {
                return vScrollbar;
            }
            set
            {
                this.vScrollbar = value;                
            }
        }
        
        public NotifierList<Control> Items
        {
            get
            {
                // Children added through Items go into the inner container, so they move with it
                // when it scrolls.
                if (this.container != null)
                {
                    return container.Controls;
                }
                else
                {
                    return null;
                }
            }
        }
        
        public ContainerControl(Screen screen)
            : base(screen, null)
        {
            ContainerWidth = this.ClientWidth;
            ContainerHeight = this.ClientHeight;


            // The inner container is what moves when scrolling, and its size, not the outer
            // control's, decides whether the bars show.
            container = new Control(screen, null);
            container.AutoSort = false;
            container.Width = this.ClientWidth;
            container.Height = this.ClientHeight;
            container.PassThroughInput = true;
            container.BackColor = Microsoft.Xna.Framework.Color.Transparent;
            container.SizeChanged += new EventHandler(container_SizeChanged);
            this.Controls.Add(container);            

            //Horizontal Scrollbar
            this.hScrollbar = new ScrollBar(screen, ScrollBarOrientations.Horizontal);
            // At construction the bars span the full Width and Height;
            // ContainerControl_SizeChanged later shortens each one by the other bar when that bar
            // is visible.
            this.scrollWidth = this.Width;
            this.hScrollbar.Width = this.Width;
            this.hScrollbar.Position = new Vector2(0, this.Height - this.hScrollbar.Height);
            this.hScrollbar.ZOrder = 0;
            this.hScrollbar.Tag = "hscroll";
            this.hScrollbar.ValueChanged += new EventHandler(hScrollbar_ValueChanged);
            this.Controls.Add(this.hScrollbar);

            //Vertical Scrollbar
            this.vScrollbar = new ScrollBar(screen, ScrollBarOrientations.Vertical);
            this.scrollHeight = this.Height;
            this.vScrollbar.Height = this.Height;
            this.vScrollbar.Position = new Vector2(this.Width - this.vScrollbar.Width, 0);
            this.vScrollbar.ZOrder = 0;
            this.vScrollbar.SizeChanged += new EventHandler(vScrollbar_SizeChanged);
            this.vScrollbar.ValueChanged += new EventHandler(vScrollbar_ValueChanged);
            this.Controls.Add(this.vScrollbar);

            this.cornerPiece = new Control(screen, null);
            cornerPiece.Width = vScrollbar.Width;
            cornerPiece.Height = hScrollbar.Height;
            cornerPiece.Position = new Vector2(this.Width - cornerPiece.Width, this.Height - cornerPiece.Height);
            cornerPiece.Visible = false;
            cornerPiece.ZOrder = 0;
            this.Controls.Add(cornerPiece);
            
            // The inner container's Width and Height were set before its SizeChanged handler was
            // attached, so visibility is computed here once for that initial size.
            this.setScrollbarVisibility();
            this.SizeChanged += new EventHandler(ContainerControl_SizeChanged);
        }

        private void ContainerControl_SizeChanged(object sender, EventArgs e)
        {
            this.scrollWidth = this.ClientWidth;
            this.hScrollbar.Position = new Vector2(0, this.ClientHeight - this.hScrollbar.Height);
            this.scrollHeight = this.ClientHeight;
            this.vScrollbar.Position = new Vector2(this.ClientWidth - this.vScrollbar.Width, 0);
            cornerPiece.Position = new Vector2(this.ClientWidth - cornerPiece.Width, this.ClientHeight - cornerPiece.Height);

            this.ContainerWidth = this.ClientWidth;
            this.ContainerHeight = this.ClientHeight;

            // This reads the visibility left by the last setScrollbarVisibility call and does not
            // recompute it. For example, a 200×150 client area with both bars visible and 16
            // pixels thick gives a 184×134 viewport.
            if (hScrollbar.Visible)
            {
                this.ContainerHeight -= hScrollbar.Height;
            }
            if (vScrollbar.Visible)
            {
                this.ContainerWidth -= vScrollbar.Width;
            }

            hScrollbar.Width = this.ContainerWidth;
            vScrollbar.Height = this.ContainerHeight;

        }

        private void container_SizeChanged(object sender, EventArgs e)
        {
            this.setScrollbarVisibility();
        }

        void vScrollbar_ValueChanged(object sender, EventArgs e)
        {
            // The scroll range is the content height minus the client height, plus the horizontal
            // bar's height when that bar is shown. With content 400, client 200, bar 16 and Value
            // 0.5, this gives -(400 - 200 + 16) * 0.5 = -108, truncated to an int.
            container.Position = new Vector2(container.Position.X, (int)(-(container.Height - this.ClientHeight + (hScrollbar.Visible ? hScrollbar.Height : 0)) * vScrollbar.Value));
        }

        void hScrollbar_ValueChanged(object sender, EventArgs e)
        {
            // Same rule across: the vertical bar's width is added when that bar is visible.
            container.Position = new Vector2((int)(-(container.Width - this.ClientWidth + (vScrollbar.Visible ? vScrollbar.Width : 0)) * hScrollbar.Value), container.Position.Y);
        }

        void vScrollbar_SizeChanged(object sender, EventArgs e)
        {
            // Keeps the vertical bar flush with the right edge when its width changes.
            vScrollbar.Position = new Vector2(this.ClientWidth - vScrollbar.Width, 0);
        }

        private void setScrollbarVisibility()
        {
            // The comparison is strictly greater, so content exactly the size of the viewport
            // shows no bar.
            if (container.Width > ContainerWidth)
            {
                hScrollbar.Visible = true;
            }
            else
            {
                hScrollbar.Visible = false;
            }

            if (container.Height > ContainerHeight)
            {
                vScrollbar.Visible = true;
            }
            else
            {
                vScrollbar.Visible = false;
            }
        }

        internal override void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {           
            base.Update(gameTime);
        }

        internal override void Draw(Microsoft.Xna.Framework.GameTime gameTime)
        {
            base.Draw(gameTime);
        }

        public event EventHandler SelectionChanged;

        protected virtual void OnSelectionChanged(EventArgs e)
        {
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot cause a call through null.
            EventHandler handler = SelectionChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
