/*
 * Builds a top-most dialog that lists the screen's registered windows and lets the user show,
 * hide, enable, disable or unload the selected one. The constructor subscribes to the screen's
 * registration list, so each window added later, except this dialog, becomes a list item linked to
 * that window. OnLoaded lays out the list, an info label and three buttons. Update then reads the
 * selected window on every call to fill the label and set the button captions, and the click
 * handlers act on those captions. Each list item paints a status icon from its window's visibility
 * and enablement.
 */
using FlexNA.Framework.Application.Interactive;
using FlexNA.Framework.Application.Interactive.Controls;
using FlexNA.Framework.Resources;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Linq;

namespace FlexNA.Framework.Application.Gaming
{
    public class FlexWindowManagerDialog : FlexWindow
    {
        /// <summary>
        /// Holds ControlItem&lt;FlexWindow&gt; entries added by RegisteredFlexWindows_ItemAdded;
        /// its selected item drives the label, the buttons and every click handler.
        /// </summary>
        ListBox lbFlexWindows;
        Label lblWindowInfo;
        /// <summary>
        /// Its caption, set in Update, also decides what the next click does; the enable/disable
        /// button works the same way.
        /// </summary>
        Button btnShowHideWindow;
        Button btnEnableDisableWindow;
        Button btnUnloadWindow;

        /// <summary>
        /// Creates a new FlexWindowManagerDialog
        /// </summary>
        /// <param name="screen">Screen</param>
        public FlexWindowManagerDialog(Screen screen)
            : base(screen)
        {
            // The list box exists before the handler is attached, so windows registered before
            // OnLoaded runs are listed too.
            lbFlexWindows = new ListBox(screen);
            screen.RegisteredFlexWindows.ItemAdded += new EventHandler<NotifierList<FlexWindow>.NotifierListEventArgs>(RegisteredFlexWindows_ItemAdded);
            TopMost = true;
        }

        #region Events

        #region OnLoaded
        protected override void OnLoaded(EventArgs e)
        {
            Width = 500;
            Height = 200;
            Frame = Frames.SimpleDialogFrame;
            TitleText = "Flex Window Manager";
            SetOrigin(Interactive.Controls.Origins.Centered);
            // With a centered origin, putting Position at half the back-buffer size centers the
            // dialog; an 800 x 600 buffer gives (400, 300).
            Position = new Vector2(MyScreen.GraphicsDevice.PresentationParameters.BackBufferWidth / 2,
                                   MyScreen.GraphicsDevice.PresentationParameters.BackBufferHeight / 2);

            lbFlexWindows.Width = 300;
            // The list fills the left 300 pixels for the whole client height.
            lbFlexWindows.Height = ClientHeight;
            lbFlexWindows.Frame = Frames.CreateSimpleFrame(1, 0, 0, Color.DimGray, null, null);
            Controls.Add(lbFlexWindows);

            lblWindowInfo = new Label(MyScreen, "Untitled");
            // The label starts 2 pixels right of the 300-wide list, at x = 302, and its width
            // subtracts 4 more pixels: the 2-pixel gap plus 2 spare on the right.
            lblWindowInfo.Position = new Vector2(lbFlexWindows.Width + 2, 2);
            lblWindowInfo.Width = ClientWidth - lbFlexWindows.Width - 4;
            // Leaves 28 pixels under the label for the 20-pixel buttons, which sit 4 pixels above
            // the bottom edge.
            lblWindowInfo.Height = ClientHeight - 28;
            lblWindowInfo.Frame = Frames.CreateSimpleFrame(1, 0, 0, Color.DimGray);
            Controls.Add(lblWindowInfo);

            btnShowHideWindow = new Button(MyScreen, "Untitled");
            btnShowHideWindow.Width = 50;
            btnShowHideWindow.Height = 20;
            // The buttons form a row at x = 304, 356 and 408, each 50 wide with a 2-pixel gap, all
            // at y = ClientHeight - 24.
            btnShowHideWindow.Position = new Vector2(lblWindowInfo.Position.X + 2, ClientHeight - btnShowHideWindow.Height - 4);
            btnShowHideWindow.ZOrder = 0;
            btnShowHideWindow.Frame = Frames.CreateSimpleFrame(1, 0, 1, new Color(210, 210, 210), null, new Color(150, 150, 150));
            btnShowHideWindow.CaptionLabel.Text = "Show";
            btnShowHideWindow.CaptionLabel.Visible = true;
            btnShowHideWindow.CaptionLabel.TextAlign = ContentAlignment.MiddleCenter;
            btnShowHideWindow.Click += new EventHandler(btnShowHideWindow_Click);
            Controls.Add(btnShowHideWindow);

            btnEnableDisableWindow = new Button(MyScreen, "Untitled");
            btnEnableDisableWindow.Width = 50;
            btnEnableDisableWindow.Height = 20;
            // Uses this button's own Width, so Width must be set before Position; it equals the
            // previous button's width, which gives the 52-pixel step.
            btnEnableDisableWindow.Position = new Vector2(btnShowHideWindow.Position.X + btnEnableDisableWindow.Width + 2, ClientHeight - btnEnableDisableWindow.Height - 4);
            btnEnableDisableWindow.ZOrder = 0;
            btnEnableDisableWindow.Frame = Frames.CreateSimpleFrame(1, 0, 1, new Color(210, 210, 210), null, new Color(150, 150, 150));
            btnEnableDisableWindow.CaptionLabel.Text = "Enable";
            btnEnableDisableWindow.CaptionLabel.Visible = true;
            btnEnableDisableWindow.CaptionLabel.TextAlign = ContentAlignment.MiddleCenter;
            btnEnableDisableWindow.Click += new EventHandler(btnEnableDisableWindow_Click);
            Controls.Add(btnEnableDisableWindow);

            btnUnloadWindow = new Button(MyScreen, "Untitled");
            btnUnloadWindow.Width = 50;
            btnUnloadWindow.Height = 20;
            btnUnloadWindow.Position = new Vector2(btnEnableDisableWindow.Position.X + btnUnloadWindow.Width + 2, ClientHeight - btnUnloadWindow.Height - 4);
            btnUnloadWindow.ZOrder = 0;
            btnUnloadWindow.Frame = Frames.CreateSimpleFrame(1, 0, 1, new Color(210, 210, 210), null, new Color(150, 150, 150));
            btnUnloadWindow.CaptionLabel.Text = "Unload";
            btnUnloadWindow.CaptionLabel.Visible = true;
            btnUnloadWindow.CaptionLabel.TextAlign = ContentAlignment.MiddleCenter;
            btnUnloadWindow.Click += new EventHandler(btnUnloadWindow_Click);
            Controls.Add(btnUnloadWindow);
        }
        #endregion

        #region Update
        /// <summary>
        /// Runs on every update, so the label and captions track the selected window's current
        /// state, even when other code changes that window.
        /// </summary>
        internal override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // A null SelectedItem fails this type test too, so with nothing selected the else
            // branch hides all three buttons.
            if (lbFlexWindows.SelectedItem is ControlItem<FlexWindow>)
            {
                ControlItem<FlexWindow> ci = (ControlItem<FlexWindow>)lbFlexWindows.SelectedItem;
                lblWindowInfo.Text = "Dimensions: " + ci.Associate.Width + " x " + ci.Associate.Height +
                    " \nLoaded: " + ci.Associate.IsLoaded +
                    "\nEnabled: " + ci.Associate.Enabled +
                    "\nVisible: " + ci.Associate.Visible +
                    "\nFocused: " + ci.Associate.Focused + "\n";

                btnShowHideWindow.Visible = true;
                btnEnableDisableWindow.Visible = true;
                btnUnloadWindow.Visible = true;

                // These captions are the exact strings the click handlers compare against;
                // changing one here without the matching handler leaves that button doing nothing.
                if (!ci.Associate.Visible)
                {
                    btnShowHideWindow.CaptionLabel.Text = "Show";
                }
                else
                {
                    btnShowHideWindow.CaptionLabel.Text = "Hide";
                }

                if (!ci.Associate.Enabled)
                {
                    btnEnableDisableWindow.CaptionLabel.Text = "Enable";
                }
                else
                {
                    btnEnableDisableWindow.CaptionLabel.Text = "Disable";
                }
            }
            else
            {
                lblWindowInfo.Text = "Select an item from the list for details";
                btnShowHideWindow.Visible = false;
                btnEnableDisableWindow.Visible = false;
                btnUnloadWindow.Visible = false;
            }
        }
        #endregion

        #endregion

        #region Methods

        #region RegisteredFlexWindows_ItemAdded

        /// <summary>
        /// Only adds items; nothing in this class removes one, including btnUnloadWindow_Click.
        /// </summary>
        private void RegisteredFlexWindows_ItemAdded(object sender, NotifierList<FlexWindow>.NotifierListEventArgs e)
        {
            // Skips the dialog itself, so it cannot hide, disable or unload itself from its own
            // list.
            if (e.Item == this)
                return;

            ControlItem<FlexWindow> ci = new ControlItem<FlexWindow>(MyScreen);
            // The title is copied once here; nothing in this class updates the caption if the
            // window's title changes later.
            ci.CaptionLabel.Text = e.Item.TitleText;
            ci.CaptionLabel.Visible = true;
            ci.CaptionLabel.TextAlign = ContentAlignment.MiddleLeft;
            ci.Associate = e.Item;
            // Each item gets this handler, which recovers the item from sender to read its
            // associated window.
            ci.Paint += new EventHandler<PaintEventArgs>(ci_Paint);
            lbFlexWindows.Items.Add(ci);
        }

        #endregion

        #region ci_Paint

        /// <summary>
        /// Draws one glyph string 50 pixels left of the item's right edge, with a different string
        /// for visible and enabled, visible only, and enabled only. It draws nothing for a window
        /// that is both hidden and disabled. The three conditions exclude each other, so at most
        /// one string is drawn.
        /// </summary>
        private void ci_Paint(object sender, PaintEventArgs e)
        {
            ControlItem<FlexWindow> ci = (ControlItem<FlexWindow>)sender;
            e.Renderer2D.BeginRendering();
            Color iconColor = Color.DimGray;

            // A toggled item draws its icon in the negated ToggledBackColor instead of dim gray.
            if (ci.IsToggled)
            {
                iconColor = -ci.ToggledBackColor;
            }

            if (ci.Associate.Visible && ci.Associate.Enabled)
            {
                e.Renderer2D.RenderString(Fonts.WebdingsRegular24pt, "N~", new Vector2(ci.Width - 50, -2), iconColor, 0f, Vector2.Zero, new Vector2(0.7f), SpriteEffects.None, 1f);
            }
            if (ci.Associate.Visible && !ci.Associate.Enabled)
            {
                e.Renderer2D.RenderString(Fonts.WebdingsRegular24pt, "N", new Vector2(ci.Width - 50, -2), iconColor, 0f, Vector2.Zero, new Vector2(0.7f), SpriteEffects.None, 1f);
            }
            if (!ci.Associate.Visible && ci.Associate.Enabled)
            {
                e.Renderer2D.RenderString(Fonts.WebdingsRegular24pt, "~", new Vector2(ci.Width - 50, -2), iconColor, 0f, Vector2.Zero, new Vector2(0.7f), SpriteEffects.None, 1f);
            }

            e.Renderer2D.End();
        }

        #endregion

        #region btnUnloadWindow_Click

        private void btnUnloadWindow_Click(object sender, EventArgs e)
        {
            if (lbFlexWindows.SelectedItem is ControlItem<FlexWindow>)
            {
                ControlItem<FlexWindow> ci = (ControlItem<FlexWindow>)lbFlexWindows.SelectedItem;
                // The list item stays, so the same window can still be selected after unloading.
                ci.Associate.Unload();
            }
        }

        #endregion

        #region btnEnableDisableWindow_Click

        void btnEnableDisableWindow_Click(object sender, EventArgs e)
        {
            if (lbFlexWindows.SelectedItem is ControlItem<FlexWindow>)
            {
                ControlItem<FlexWindow> ci = (ControlItem<FlexWindow>)lbFlexWindows.SelectedItem;

                // Acts on the caption from the last Update, not on Enabled itself. The second test
                // cannot also fire after the first sets Enabled, because the caption only changes
                // on the next Update.
                if (btnEnableDisableWindow.CaptionLabel.Text == "Enable")
                {
                    ci.Associate.Enabled = true;
                }
                if (btnEnableDisableWindow.CaptionLabel.Text == "Disable")
                {
                    ci.Associate.Enabled = false;
                }
            }
        }

        #endregion

        #region btnShowHideWindow_Click

        void btnShowHideWindow_Click(object sender, EventArgs e)
        {
            if (lbFlexWindows.SelectedItem is ControlItem<FlexWindow>)
            {
                ControlItem<FlexWindow> ci = (ControlItem<FlexWindow>)lbFlexWindows.SelectedItem;

                // As with the enable button, the caption from the last Update decides whether Show
                // or Hide is called.
                if (btnShowHideWindow.CaptionLabel.Text == "Show")
                {
                    ci.Associate.Show();
                }
                if (btnShowHideWindow.CaptionLabel.Text == "Hide")
                {
                    ci.Associate.Hide();
                }
            }
        }

        #endregion

        #endregion
    }
}
