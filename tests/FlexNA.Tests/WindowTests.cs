/*
 * Scenario tests for FlexWindow, run through TestApp, which owns a Screen, advances frames and
 * feeds mouse moves, presses, releases and clicks at screen points. Each test creates windows with
 * the helpers below, changes their state and usually runs app.Frames() before asserting, because
 * several effects only show up after the Screen updates. Stacking is checked through ZOrder, where
 * a lower value lies nearer the front. Button positions are looked up with TestApp.Centre instead
 * of being computed.
 */
using System.Linq;
using FlexNA.Framework.Application.Gaming;
using FlexNA.Framework.Application.Interactive;
using FlexNA.Framework.Application.Interactive.Controls;
using Microsoft.Xna.Framework;
using Xunit;

namespace FlexNA.Tests
{
    /// <summary>Jobs 3 to 8: windows shown, dragged, maximized, stacked, modal and managed.</summary>
    public class WindowTests
    {
        /// <summary>A 200x100 window at (x, y); its client area starts 5 right and 27 down.</summary>
        private static FlexWindow window(TestApp app, int x, int y, string title = "Window")
        {
            // A new window is not visible until Show or ShowModal is called.
            FlexWindow w = new FlexWindow(app.Screen, 200, 100, title);
            w.Position = new Vector2(x, y);
            return w;
        }

        private static Button button(TestApp app, FlexWindow owner, int x, int y)
        {
            Button b = new Button(app.Screen, "Button");
            b.Position = new Vector2(x, y);
            // The button belongs to the owner's Controls, so it moves with the window and is
            // hidden under windows stacked above it.
            owner.Controls.Add(b);
            return b;
        }

        [Fact]
        public void ShowHideCloseAndUnload()
        {
            using (TestApp app = new TestApp())
            {
                app.Frames();
                FlexWindow w = window(app, 100, 100);
                int loaded = 0, shown = 0, closed = 0;
                w.Loaded += (s, e) => loaded++;
                w.Shown += (s, e) => shown++;
                w.Closed += (s, e) => closed++;
                Assert.False(w.Visible);

                // Hiding a loaded window that was never shown neither shows nor enables it.
                w.Load();
                w.Hide();
                Assert.Equal(0, shown);
                Assert.False(w.Enabled);

                w.Show();
                app.Frames();
                // After a shown frame the window is both managed and registered by the Screen.
                Assert.True(w.IsLoaded && w.Visible && w.Enabled);
                Assert.Contains(w, app.Screen.ManagedFlexWindows);
                Assert.Contains(w, app.Screen.RegisteredFlexWindows);

                w.Hide();
                Assert.False(w.Visible);
                w.Show();
                Assert.Equal(1, loaded);
                // Showing again raises Shown a second time but does not load the window again.
                Assert.Equal(2, shown);

                w.Close();
                app.Frames();
                Assert.False(w.Visible || w.Enabled);
                // Close hides and disables the window and raises Closed exactly once.
                Assert.Equal(1, closed);

                w.Unload();
                app.Frames();
                Assert.False(w.IsLoaded);
                Assert.DoesNotContain(w, app.Screen.ManagedFlexWindows);
                // Unload takes the window out of the managed list but leaves it registered, so it
                // can be shown again later.
                Assert.Contains(w, app.Screen.RegisteredFlexWindows);
                // A second Unload on a window that is already unloaded is expected not to throw.
                w.Unload();

                // Unloading in the frame of the Show, before the Screen took the window in.
                w.Show();
                w.Unload();
                app.Frames();
                Assert.False(w.IsLoaded);
            }
        }

        [Fact]
        public void TitleBarDragsAndDoubleClickMaximizes()
        {
            using (TestApp app = new TestApp())
            {
                app.Frames();
                FlexWindow w = window(app, 100, 100);
                w.MaximizeEnabled = true;
                w.Show();
                // (150, 110) is 10 pixels below the window top at 100, inside the title bar, whose
                // client area begins 27 down.
                app.Move(150, 110);
                app.Press(150, 110);
                app.Move(170, 140, 2);
                app.Release(170, 140);
                // The drag moved the mouse by (20, 30), so the window moves from (100, 100) to
                // (120, 130).
                Assert.Equal(new Vector2(120, 130), w.Position);

                // A click below the title bar does not drag.
                app.Move(150, 200);
                // The window top is now at 130, so y 200 falls in the client area.
                app.Press(150, 200);
                app.Move(160, 210, 2);
                app.Release(160, 210);
                Assert.Equal(new Vector2(120, 130), w.Position);

                // 140 is 10 below the new top of 130, back in the title bar; two press and release
                // pairs there form a double click.
                app.Move(150, 140);
                app.Press(150, 140);
                app.Release(150, 140);
                app.Press(150, 140);
                app.Release(150, 140);
                app.Frames(2);
                Assert.Equal(FlexWindowStates.Maximized, w.WindowState);
                Assert.Equal(Vector2.Zero, w.Position);

                // A maximized window sits at the origin, so its title bar is at y 10. A double
                // click there restores it.
                app.Press(150, 10);
                app.Release(150, 10);
                app.Press(150, 10);
                app.Release(150, 10);
                app.Frames(2);
                Assert.Equal(FlexWindowStates.Normal, w.WindowState);
                // Restore returns the window to where it was before maximizing, not to the origin.
                Assert.Equal(new Vector2(120, 130), w.Position);
            }
        }

        [Fact]
        public void MaximizeRestoreAndTitleBarButtons()
        {
            using (TestApp app = new TestApp())
            {
                app.Frames();
                FlexWindow w = window(app, 100, 100);
                w.MaximizeEnabled = true;
                int closed = 0;
                w.Closed += (s, e) => closed++;
                // Each load keeps one set of title bar buttons and handlers. The title bar is
                // hidden for a frame, and its buttons work again once it is shown.
                w.ShowTitleBar = false;
                w.Show();
                app.Frames();
                w.ShowTitleBar = true;
                w.Unload();
                app.Frames();
                w.Show();
                app.Frames();
                // Three frame controls remain after the title bar toggle, the unload and the
                // reshow, so no duplicate buttons were added.
                Assert.Equal(3, w.FrameControls.Count);

                w.Maximize();
                app.Frames();
                Assert.Equal(FlexWindowStates.Maximized, w.WindowState);
                Assert.Equal(Vector2.Zero, w.Position);
                // Maximized, the window fills at least 800 by 480 from the origin.
                Assert.True(w.Width >= 800 && w.Height >= 480);

                w.Restore();
                app.Frames();
                Assert.Equal(FlexWindowStates.Normal, w.WindowState);
                Assert.Equal(new Point(200, 100), new Point(w.Width, w.Height));
                // Restore brings back both the 200 by 100 size and the (100, 100) position.
                Assert.Equal(new Vector2(100, 100), w.Position);

                // The title bar holds the close, maximize and restore buttons, in that order.
                Point maximize = TestApp.Centre(w.FrameControls[1]);
                app.Click(maximize.X, maximize.Y);
                app.Frames();
                Assert.Equal(FlexWindowStates.Maximized, w.WindowState);
                // While the window is maximized its maximize button is hidden, leaving room for
                // restore.
                Assert.False(w.FrameControls[1].Visible);

                Point restore = TestApp.Centre(w.FrameControls[2]);
                app.Click(restore.X, restore.Y);
                app.Frames();
                Assert.Equal(FlexWindowStates.Normal, w.WindowState);

                Point close = TestApp.Centre(w.FrameControls[0]);
                app.Click(close.X, close.Y);
                // Clicking close takes effect with no extra frame.
                Assert.Equal(1, closed);
                Assert.False(w.Visible);
            }
        }

        [Fact]
        public void ClickedWindowComesToFrontAndTopMostStaysThere()
        {
            using (TestApp app = new TestApp())
            {
                app.Frames();
                FlexWindow gone = window(app, 500, 300, "Gone");
                FlexWindow back = window(app, 100, 100, "Back");
                FlexWindow front = window(app, 150, 150, "Front");
                Button backButton = button(app, back, 60, 40);
                int backClicks = 0, backFocus = 0;
                backButton.Click += (s, e) => backClicks++;
                back.GotFocus += (s, e) => backFocus++;
                gone.Show();
                back.Show();
                front.Show();
                app.Frames();
                // The window shown last is frontmost, so it has the lower ZOrder.
                Assert.True(front.ZOrder < back.ZOrder);
                // Stacking still works after a window behind them is unloaded.
                gone.Unload();

                // The back window's button lies under the front window, so the front one takes the click.
                Point under = TestApp.Centre(backButton);
                app.Click(under.X, under.Y);
                Assert.Equal(0, backClicks);

                // (110, 140) lies inside Back (y 100..200) but above Front's top edge at 150, so
                // only Back receives the click. The click brings Back forward and gives it focus.
                app.Click(110, 140);
                app.Frames();
                Assert.True(back.ZOrder < front.ZOrder);
                Assert.True(backFocus > 0);
                app.Click(under.X, under.Y);
                Assert.Equal(1, backClicks);

                // TopMost at (160, 150) covers the same button point that Front covered.
                FlexWindow topMost = window(app, 160, 150, "TopMost");
                topMost.TopMost = true;
                int topClicks = 0;
                topMost.Click += (s, e) => topClicks++;
                topMost.Show();
                // Even after Back is clicked to the front, TopMost stays above it and takes the
                // second click. The first click at y 140 is outside TopMost, so TopMost counts
                // only one.
                app.Click(110, 140);
                app.Click(under.X, under.Y);
                Assert.Equal(1, backClicks);
                Assert.Equal(1, topClicks);
            }
        }

        [Fact]
        public void ClosingAWindowFocusesTheNextOne()
        {
            using (TestApp app = new TestApp())
            {
                app.Frames();
                FlexWindow first = window(app, 100, 100, "First");
                FlexWindow second = window(app, 400, 100, "Second");
                FlexWindow third = window(app, 300, 300, "Third");
                FlexWindow topMost = window(app, 500, 300, "TopMost");
                topMost.TopMost = true;
                first.Show();
                second.Show();
                third.Show();
                topMost.Show();
                app.Frames();
                int firstFocus = 0, secondFocus = 0, topMostFocus = 0;
                first.GotFocus += (s, e) => firstFocus++;
                second.GotFocus += (s, e) => secondFocus++;
                topMost.GotFocus += (s, e) => topMostFocus++;

                // A closed window is passed over when the next one is chosen.
                topMost.Close();
                third.Close();
                app.Frames();
                Assert.Equal(1, secondFocus);
                Assert.Equal(0, topMostFocus);

                second.Close();
                app.Frames();
                Assert.Equal(1, firstFocus);
                Assert.Equal(1, secondFocus);
                // After closing, Second drops behind First.
                Assert.True(first.ZOrder < second.ZOrder);
            }
        }

        [Fact]
        public void ModalWindowTakesTheMouseUntilItCloses()
        {
            using (TestApp app = new TestApp())
            {
                app.Frames();
                FlexWindow main = window(app, 100, 100, "Main");
                Button mainButton = button(app, main, 10, 10);
                int mainClicks = 0, modalClicks = 0;
                mainButton.Click += (s, e) => mainClicks++;
                main.Show();

                FlexWindow modal = window(app, 400, 100, "Modal");
                Button modalButton = button(app, modal, 10, 10);
                modalButton.Click += (s, e) => modalClicks++;
                modal.ShowModal();
                // ShowModal registers the window as the Screen's modal window right away.
                Assert.Same(modal, app.Screen.ModalFlexWindow);

                FlexWindow other = window(app, 400, 300, "Other");
                other.Show();
                // Showing another window while a modal one is open leaves it hidden.
                Assert.False(other.Visible);

                Point mainPoint = TestApp.Centre(mainButton);
                app.Click(mainPoint.X, mainPoint.Y);
                // Clicks on the main window's button are blocked; only the modal window's button
                // responds.
                Assert.Equal(0, mainClicks);
                Point modalPoint = TestApp.Centre(modalButton);
                app.Click(modalPoint.X, modalPoint.Y);
                Assert.Equal(1, modalClicks);

                modal.Close();
                // Closing the modal window clears the Screen's modal slot at once, and the main
                // button responds again with no frame in between.
                Assert.Null(app.Screen.ModalFlexWindow);
                app.Click(mainPoint.X, mainPoint.Y);
                Assert.Equal(1, mainClicks);
            }
        }

        [Fact]
        public void WindowManagerDialogListsAndActsOnWindows()
        {
            using (TestApp app = new TestApp())
            {
                app.Frames();
                FlexWindowManagerDialog dialog = new FlexWindowManagerDialog(app.Screen);
                // Registered before the dialog itself is loaded.
                FlexWindow w = window(app, 20, 20, "Managed");
                w.Show();
                dialog.Show();
                app.Frames();

                // The dialog has one list, one label and its action buttons, in the order
                // hide/show, disable and unload.
                ListBox list = dialog.Controls.OfType<ListBox>().Single();
                Label info = dialog.Controls.OfType<Label>().Single();
                Button[] buttons = dialog.Controls.OfType<Button>().ToArray();
                Assert.Single(list.Items);
                Assert.Equal("Select an item from the list for details", info.Text);
                // Before any row is selected, the label shows a prompt and the first action button
                // is hidden.
                Assert.False(buttons[0].Visible);

                Point row = TestApp.Centre(list.Items[0]);
                app.Click(row.X, row.Y);
                app.Frames();
                // Each row is a ControlItem whose Associate is the listed window.
                Assert.Same(w, ((ControlItem<FlexWindow>)list.SelectedItem).Associate);
                Assert.StartsWith("Dimensions: 200 x 100", info.Text);
                Assert.Equal("Hide", buttons[0].CaptionLabel.Text);

                Point hide = TestApp.Centre(buttons[0]);
                app.Click(hide.X, hide.Y);
                Assert.False(w.Visible);
                app.Frames();
                // The first button's caption switches from Hide to Show only after a frame.
                Assert.Equal("Show", buttons[0].CaptionLabel.Text);

                Point disable = TestApp.Centre(buttons[1]);
                app.Click(disable.X, disable.Y);
                Assert.False(w.Enabled);

                Point unload = TestApp.Centre(buttons[2]);
                app.Click(unload.X, unload.Y);
                Assert.False(w.IsLoaded);
                // After unloading, the window stays in the dialog's list.
                Assert.Single(list.Items);
            }
        }
    }
}
