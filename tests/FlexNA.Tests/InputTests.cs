/*
 * Feeds Windows Forms mouse and key events and gamepad states through TestApp, and checks how the
 * framework delivers them to a control, its window and the Screen. appWithControl builds the
 * shared layout. Each test then attaches handlers that log or count events, drives the app with
 * the TestApp helpers and compares the logs in order. The helpers raise the Form's protected On...
 * methods by reflection and run frames between steps, so counts depend on those frames: Move runs
 * four, Press, Release and Wheel one each, and Type one after the key goes down and one after it
 * comes up.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using FlexNA.Framework.Application.Interactive;
using FlexNA.Framework.Application.Interactive.Controls;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;
using Control = FlexNA.Framework.Application.Interactive.Controls.Control;
using KeyPressEventArgs = FlexNA.Framework.Application.Interactive.Controls.KeyPressEventArgs;
using WinKeys = System.Windows.Forms.Keys;
using XnaKeys = Microsoft.Xna.Framework.Input.Keys;
using Screen = FlexNA.Framework.Application.Interactive.Screen;

namespace FlexNA.Tests
{
    /// <summary>Jobs 9 to 12: mouse, keyboard, screen-level and gamepad input.</summary>
    public class InputTests
    {
        /// <summary>A window at (100, 100) with a 50x50 control whose top left is at (125, 147) on screen.</summary>
        private static TestApp appWithControl(out FlexWindow window, out Control control)
        {
            // These locals are needed because out parameters cannot be used inside a lambda; they
            // are copied out only after Frames has run, by which point the build delegate has
            // filled them.
            FlexWindow w = null;
            Control c = null;
            TestApp app = new TestApp(a =>
            {
                w = new FlexWindow(a.Screen, 200, 100, "Input");
                w.Position = new Vector2(100, 100);
                c = new Control(a.Screen);
                c.Position = new Vector2(20, 20);
                w.Controls.Add(c);
                w.Show();
            });
            app.Frames();
            window = w;
            control = c;
            return app;
        }

        [Fact]
        public void MouseEventsReachTheControlInLocalCoordinates()
        {
            FlexWindow window;
            Control control;
            using (TestApp app = appWithControl(out window, out control))
            {
                List<string> log = new List<string>();
                control.MouseEnter += (s, e) => log.Add("enter");
                control.MouseLeave += (s, e) => log.Add("leave");
                control.MouseHover += (s, e) => log.Add("hover");
                control.MouseDown += (s, e) => log.Add("down " + e.X + "," + e.Y);
                control.MouseUp += (s, e) => log.Add("up");
                control.MouseClick += (s, e) => log.Add("mouseclick");
                control.Click += (s, e) => log.Add("click");
                control.MouseDoubleClick += (s, e) => log.Add("mousedoubleclick");
                control.DoubleClick += (s, e) => log.Add("doubleclick");
                control.MouseWheel += (s, e) => log.Add("wheel " + e.Delta);
                int moves = 0, held = 0;
                Point lastMove = Point.Zero;
                // MouseMove reports the position in the control's own coordinates, taken from
                // CurrentMouseState.
                control.MouseMove += (s, e) => { moves++; lastMove = new Point(e.CurrentMouseState.X, e.CurrentMouseState.Y); };
                control.MouseHeldDown += (s, e) => held++;

                app.Move(150, 170);
                app.Move(152, 171);
                // Screen point (152, 171) minus the control's top left (125, 147) gives (27, 24).
                Assert.Equal(new Point(27, 24), lastMove);
                Assert.True(moves > 0);
                // Press runs one frame and Frames(2) runs two more, so the button is held for
                // three frames and MouseHeldDown fires three times; Release's frame comes after
                // the button is up.
                app.Press(150, 170);
                app.Frames(2);
                app.Release(150, 170);
                Assert.Equal(3, held);
                app.Wheel(150, 170, 120);
                // Moving gives a single enter, and the press at (150, 170) arrives as (25, 23) in
                // local coordinates; MouseClick and Click come before MouseUp because Release
                // raises OnMouseClick before OnMouseUp.
                Assert.Equal(new[] { "enter", "down 25,23", "mouseclick", "click", "up", "wheel 120" }, log.ToArray());

                log.Clear();
                app.DoubleClick(150, 170);
                Assert.Contains("mousedoubleclick", log);
                Assert.Contains("doubleclick", log);
                // DoubleClick's first click and its second press both raise Click, so two are
                // expected alongside the double-click events.
                Assert.Equal(2, log.Count(x => x == "click"));

                log.Clear();
                // Resting 40 frames over the control raises MouseHover just once.
                app.Frames(40);
                Assert.Equal(new[] { "hover" }, log.ToArray());
                app.Move(300, 300);
                // Moving off to (300, 300) raises MouseLeave after the earlier hover.
                Assert.Equal(new[] { "hover", "leave" }, log.ToArray());
            }
        }

        [Fact]
        public void KeysGoToTheFocusedControl()
        {
            FlexWindow window;
            Control control;
            using (TestApp app = appWithControl(out window, out control))
            {
                List<KeyPressEventArgs> presses = new List<KeyPressEventArgs>();
                control.KeyPress += (s, e) => presses.Add(e);
                // Before any click the control has no focus, so this key reaches nothing.
                app.Type(WinKeys.A);
                Assert.Empty(presses);

                // Clicking the control gives it focus for the keys that follow.
                app.Click(150, 170);
                app.Type(WinKeys.A);
                app.Type(WinKeys.A, true);
                app.Type(WinKeys.D1, true);
                app.Type(WinKeys.OemPeriod);
                app.Type(WinKeys.Back);
                app.Type(WinKeys.Left);
                app.Type(WinKeys.Delete);
                // Keys that give no character are dropped by their '\0' or space KeyChar, which
                // leaves A as 'a', Shift+A as 'A', Shift+1 as '!', OemPeriod as '.' and Back as
                // '\b'.
                string chars = new string(presses.Where(p => p.KeyChar != '\0' && p.KeyChar != ' ').Select(p => p.KeyChar).ToArray());
                Assert.Equal("aA!.\b", chars);
                // One press per key; navigation keys carry their key.
                Assert.Equal(7, presses.Count);
                Assert.Contains(presses, p => p.Key == WinKeys.Back);
                Assert.Contains(presses, p => p.Key == WinKeys.Left);
                Assert.Contains(presses, p => p.Key == WinKeys.Delete);

                // A hidden window's focused control takes no more keys.
                window.Hide();
                presses.Clear();
                app.Type(WinKeys.A);
                Assert.Empty(presses);
            }
        }

        [Fact]
        public void PolledKeysReachOnlyControlsThatOptIn()
        {
            FlexWindow window;
            Control control;
            using (TestApp app = appWithControl(out window, out control))
            {
                int down = 0, up = 0;
                control.KeyDown += (s, e) => { if (e.Key == XnaKeys.B) down++; };
                control.KeyUp += (s, e) => { if (e.Key == XnaKeys.B) up++; };
                // holdB keeps B down for two frames and then up for two more; it raises only the
                // Form's KeyDown and KeyUp, with no PreviewKeyDown.
                System.Action holdB = () =>
                {
                    TestApp.Raise("OnKeyDown", new KeyEventArgs(WinKeys.B));
                    app.Frames(2);
                    TestApp.Raise("OnKeyUp", new KeyEventArgs(WinKeys.B));
                    app.Frames(2);
                };
                app.Click(150, 170);
                holdB();
                // With neither the window nor the control opted in to polling, the held key raises
                // nothing, even though the control has focus from the click.
                Assert.Equal(0, down + up);

                // With both the window and the control opted in, the two held frames give two
                // KeyDown events and the release gives one KeyUp.
                window.CanReceivePollingKeyboardInput = true;
                control.CanReceivePollingKeyboardInput = true;
                holdB();
                Assert.Equal(2, down);
                Assert.Equal(1, up);
            }
        }

        [Fact]
        public void TabAndShiftTabMoveTheFocus()
        {
            FlexWindow window;
            Control first;
            using (TestApp app = appWithControl(out window, out first))
            {
                Control second = new Control(app.Screen);
                second.Position = new Vector2(100, 0);
                window.Controls.Add(second);
                // Each Tab link goes one way: first points forward to second and second back to
                // first, and second is made focusable before the first Tab.
                first.TabForwardControl = second;
                second.TabBackControl = first;
                second.CanReceiveFocus = true;
                int firstFocus = 0, secondFocus = 0;
                first.GotFocus += (s, e) => firstFocus++;
                second.GotFocus += (s, e) => secondFocus++;

                app.Click(150, 170);
                Assert.Equal(1, firstFocus);
                app.Type(WinKeys.Tab);
                Assert.Equal(1, secondFocus);
                app.Type(WinKeys.Tab, true);
                // Shift+Tab from second follows its TabBackControl back to first.
                Assert.Equal(2, firstFocus);
                // Shift+Tab never moves forward.
                app.Type(WinKeys.Tab, true);
                // first has no TabBackControl, so a second Shift+Tab leaves second's focus count
                // at 1.
                Assert.Equal(1, secondFocus);
            }
        }

        [Fact]
        public void ScreenRaisesItsOwnEvents()
        {
            FlexWindow window;
            Control control;
            using (TestApp app = appWithControl(out window, out control))
            {
                Screen screen = app.Screen;
                List<string> log = new List<string>();
                screen.Click += (s, e) => log.Add("click");
                screen.DoubleClick += (s, e) => log.Add("doubleclick");
                screen.MouseDown += (s, e) => log.Add("down");
                screen.MouseUp += (s, e) => log.Add("up");
                screen.MouseClick += (s, e) => log.Add("mouseclick");
                screen.MouseWheel += (s, e) => log.Add("wheel");
                screen.GotFocus += (s, e) => log.Add("gotfocus");
                screen.LostFocus += (s, e) => log.Add("lostfocus");
                screen.KeyPress += (s, e) => { if (e.KeyChar != '\0') log.Add("press " + e.KeyChar); };
                screen.KeyDown += (s, e) => { if (e.Key == XnaKeys.C) log.Add("keydown"); };
                screen.KeyUp += (s, e) => { if (e.Key == XnaKeys.C) log.Add("keyup"); };
                int moves = 0, held = 0, updates = 0, paints = 0;
                screen.MouseMove += (s, e) => moves++;
                screen.MouseHeldDown += (s, e) => held++;
                window.Updated += (s, e) => updates++;
                window.Paint += (s, e) => paints++;

                // Raising the Form's OnClick, OnDoubleClick, OnGotFocus and OnLostFocus directly
                // gives the Screen's click, double-click and focus events, in that order.
                TestApp.Raise("OnClick", System.EventArgs.Empty);
                TestApp.Raise("OnDoubleClick", System.EventArgs.Empty);
                TestApp.Raise("OnGotFocus", System.EventArgs.Empty);
                TestApp.Raise("OnLostFocus", System.EventArgs.Empty);
                // (400, 400) lies beyond the 200 by 100 window placed at (100, 100), so these
                // mouse events come to the Screen.
                app.Move(400, 400);
                app.Press(400, 400);
                app.Release(400, 400);
                app.Wheel(400, 400, -120);
                // Type gives "press c" from KeyPress and, within its two frames, the polled
                // KeyDown and KeyUp for C.
                app.Type(WinKeys.C);
                Assert.Equal(new[] { "click", "doubleclick", "gotfocus", "lostfocus", "down", "mouseclick", "up", "wheel", "press c", "keydown", "keyup" }, log.ToArray());
                // Move rests for four frames, yet MouseMove fires only once; Press's single frame
                // gives one MouseHeldDown.
                Assert.Equal(1, moves);
                Assert.Equal(1, held);

                app.Move(400, 400);
                // IgnoreNextInput drops the next press: MouseDown is lost, MouseClick and MouseUp
                // still arrive, and the flag clears itself.
                screen.IgnoreNextInput = true;
                log.Clear();
                app.Press(400, 400);
                app.Release(400, 400);
                Assert.Equal(new[] { "mouseclick", "up" }, log.ToArray());
                Assert.False(screen.IgnoreNextInput);

                // HideAndDisable silences the Screen's events and also stops the window's updates
                // and paints.
                screen.HideAndDisable();
                log.Clear();
                int frozenUpdates = updates, frozenPaints = paints;
                app.Click(400, 400);
                app.Type(WinKeys.C);
                Assert.Empty(log);
                Assert.Equal(frozenUpdates, updates);
                Assert.Equal(frozenPaints, paints);

                screen.ShowAndEnable();
                app.Click(400, 400);
                // The Click helper never raises the Form's OnClick, so only down, mouseclick and
                // up are logged.
                Assert.Equal(new[] { "down", "mouseclick", "up" }, log.ToArray());
                Assert.True(updates > frozenUpdates && paints > frozenPaints);
            }
        }

        [Fact]
        public void GamepadButtonsRaiseActionsOnTheScreenAndWindows()
        {
            FlexWindow window;
            Control control;
            using (TestApp app = appWithControl(out window, out control))
            {
                List<string> screenLog = new List<string>(), windowLog = new List<string>();
                app.Screen.GamepadButtonAction += (s, e) => screenLog.Add(((GamepadButtonEventArgs)e).Button + " " + ((GamepadButtonEventArgs)e).State);
                window.GamepadButtonAction += (s, e) => windowLog.Add(((GamepadButtonEventArgs)e).Button + " " + ((GamepadButtonEventArgs)e).State);
                // GamePad.SetState is a static call whose state outlives this test, so the finally
                // block releases every button even if a frame throws.
                try
                {
                    GamePad.SetState(PlayerIndex.One, new GamePadState(Buttons.A));
                    app.Frames(2);
                    GamePad.SetState(PlayerIndex.One, new GamePadState());
                    app.Frames(2);
                }
                finally
                {
                    GamePad.SetState(PlayerIndex.One, new GamePadState());
                }
                // Two frames with A down give two Pressed, and the frame that sees it released
                // gives one PressAndRelease; the Screen and the window each get the same sequence.
                string[] expected = { "A Pressed", "A Pressed", "A PressAndRelease" };
                Assert.Equal(expected, screenLog.ToArray());
                Assert.Equal(expected, windowLog.ToArray());
            }
        }
    }
}
