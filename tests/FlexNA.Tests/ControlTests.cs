/*
 * xUnit checks of the FlexNA controls. Each test builds a fresh TestApp with one shown 400x300
 * FlexWindow through app(), places controls with add(), drives them with simulated mouse moves,
 * presses, clicks and typed keys, and then asserts on their state, colours and layout. Input is
 * given in the app's screen coordinates, so tests find targets with TestApp.Centre or a control's
 * absolute position rather than with its Position inside the window. Each TestApp sits in a using
 * block and is disposed when its test ends. The aliases pick the FlexNA controls over the Windows
 * Forms classes of the same names, which the System.Windows.Forms import would otherwise make
 * ambiguous.
 */
using System.Linq;
using System.Windows.Forms;
using FlexNA.Framework.Application.Interactive;
using FlexNA.Framework.Application.Interactive.Controls;
using FlexNA.Framework.Graphics;
using FlexNA.Framework.Resources;
using Microsoft.Xna.Framework;
using Xunit;
using Control = FlexNA.Framework.Application.Interactive.Controls.Control;
using Label = FlexNA.Framework.Application.Interactive.Controls.Label;
using Button = FlexNA.Framework.Application.Interactive.Controls.Button;
using CheckBox = FlexNA.Framework.Application.Interactive.Controls.CheckBox;
using TextBox = FlexNA.Framework.Application.Interactive.Controls.TextBox;
using ListBox = FlexNA.Framework.Application.Interactive.Controls.ListBox;
using ScrollBar = FlexNA.Framework.Application.Interactive.Controls.ScrollBar;

namespace FlexNA.Tests
{
    /// <summary>Jobs 13 to 19: the controls, used through a window on a running Screen.</summary>
    public class ControlTests
    {
        /// <summary>A 400x300 window at (0, 0); its client area starts at (5, 27) on screen.</summary>
        private static TestApp app(out FlexWindow window)
        {
            // w is assigned inside the callback given to TestApp and read back only after Frames,
            // so the caller gets the window that callback created and showed.
            FlexWindow w = null;
            TestApp a = new TestApp(t =>
            {
                w = new FlexWindow(t.Screen, 400, 300, "Controls");
                w.Show();
            });
            a.Frames();
            window = w;
            return a;
        }

        private static T add<T>(FlexWindow window, T control, int x, int y) where T : Control
        {
            // Position is set before the control joins the window, and the same instance comes
            // back typed as T, so a test can add a control and keep it in one line.
            control.Position = new Vector2(x, y);
            window.Controls.Add(control);
            return control;
        }

        private static void click(TestApp app, Control control)
        {
            // Clicks at the point TestApp.Centre computes, the same point the tests use when they
            // move or press over a control step by step.
            Point p = TestApp.Centre(control);
            app.Click(p.X, p.Y);
        }

        [Fact]
        public void ButtonClicksTogglesAndAnimates()
        {
            FlexWindow window;
            using (TestApp a = app(out window))
            {
                Button button = add(window, new Button(a.Screen, "OK"), 10, 10);
                // The caption fills the button, so it is centred from the start.
                Assert.Equal(new Point(50, 25), new Point(button.CaptionLabel.Width, button.CaptionLabel.Height));
                int clicks = 0, toggles = 0;
                button.Click += (s, e) => clicks++;
                button.Toggled += (s, e) => toggles++;
                // With ToggleMode still off, a click raises Click but leaves the button untoggled
                // and raises no Toggled, as the final count of six shows.
                click(a, button);
                Assert.Equal(1, clicks);
                Assert.False(button.IsToggled);

                button.ToggleMode = true;
                click(a, button);
                Assert.True(button.IsToggled);
                Assert.Equal(button.ToggledBackColor.Color, button.BackColor.Color);
                click(a, button);
                Assert.False(button.IsToggled);
                // Untoggling restores the plain back colour of 200, 200, 200.
                Assert.Equal(new Color(200, 200, 200), button.BackColor.Color);
                // A second Toggle(true) on a button that is already toggled is still counted: the
                // total of six is the two clicks in toggle mode plus these four Toggle calls.
                button.Toggle(true);
                button.Toggle(true);
                button.Toggle(false);
                Assert.Equal(new Color(200, 200, 200), button.BackColor.Color);
                button.Toggle(true);
                Assert.True(button.IsToggled);
                Assert.Equal(6, toggles);

                // Resting over the button runs the highlight tint; holding it down runs the press tint.
                Point p = TestApp.Centre(button);
                // The cursor is moved onto the button with a count of 30 before the tint is read;
                // the highlight tint is expected at 200, 200, 230.
                a.Move(p.X + 1, p.Y, 30);
                Assert.Equal(new Color(200, 200, 230), button.Tint.Color);
                a.Press(p.X + 1, p.Y);
                a.Frames(30);
                // After 30 frames held down, the press tint is expected at 150, 150, 180;
                // releasing and moving well outside the button then brings the tint back to white.
                Assert.Equal(new Color(150, 150, 180), button.Tint.Color);
                a.Release(p.X + 1, p.Y);
                a.Move(300, 250, 30);
                Assert.Equal(Color.White, button.Tint.Color);

                // A button whose effects another control captures leaves once.
                Button captured = add(window, new Button(a.Screen, "Captured"), 10, 100);
                // Any Control can serve as the EffectCapturer; this one is never added to the
                // window.
                captured.EffectCapturer = new Control(a.Screen);
                int leaves = 0;
                captured.MouseLeave += (s, e) => leaves++;
                Point c = TestApp.Centre(captured);
                a.Move(c.X, c.Y);
                a.Move(300, 250);
                // Entering and leaving once must raise exactly one MouseLeave.
                Assert.Equal(1, leaves);

                // Pressed by its capturer and held until the press look settles, it is released
                // with the mouse and keeps only the highlight.
                a.Move(c.X, c.Y);
                // Press is called on the button directly as well as through the mouse; with the
                // cursor still over it after the release and 30 frames, the expected tint is the
                // highlight, not the press tint.
                captured.Press();
                a.Press(c.X, c.Y);
                a.Frames(30);
                a.Release(c.X, c.Y);
                a.Frames(30);
                Assert.Equal(new Color(200, 200, 230), captured.Tint.Color);

                // The capturer can be replaced, and detached.
                captured.EffectCapturer = new Control(a.Screen);
                // Replacing one capturer with another and then setting null must not throw, and it
                // leaves PassThroughInput false.
                captured.EffectCapturer = null;
                Assert.False(captured.PassThroughInput);
            }
        }

        [Fact]
        public void LabelSizesItselfFromTheFontAndPulses()
        {
            FlexWindow window;
            using (TestApp a = app(out window))
            {
                Label label = add(window, new Label(a.Screen, "Hello"), 10, 10);
                int changes = 0;
                label.TextChanged += (s, e) => changes++;
                // Expected size: the measured width truncated plus one pixel, and the height
                // truncated; a measured 52.6 by 13.0, for example, would give 53 by 13.
                Vector2 size = Fonts.TahomaRegular8pt.MeasureString("Hello world");
                label.Text = "Hello world";
                Assert.Equal((int)size.X + 1, label.Width);
                Assert.Equal((int)size.Y, label.Height);
                // Setting the same text again still raises TextChanged: the count of two covers
                // both assignments, because the constructor's text was set before the handler was
                // attached.
                label.Text = "Hello world";
                Assert.Equal(2, changes);

                label.FontScale = new Vector2(2);
                // With FontScale 2, turning AutoSize on resizes the label at once to the doubled
                // width, truncated, plus one.
                label.AutoSize = true;
                Assert.Equal((int)(size.X * 2) + 1, label.Width);
                label.AutoSize = false;
                // Once AutoSize is off, a fixed Width survives a longer text.
                label.Width = 30;
                label.Text = "A much longer text than before";
                Assert.Equal(30, label.Width);

                // The text colour reaches the effect's tint as the label paints.
                Vector4 tint = new Vector4();
                // The handler copies the shader's tint parameter while the label paints, so it
                // holds the value set for this label's draw.
                label.Paint += (s, e) => tint = Effects.Saturate.Parameters["tint"].GetValueVector4();
                label.ForeColor = Color.Red;
                a.Frames();
                Assert.Equal(Color.Red.ToVector4(), tint);
                label.Pulsating = true;
                label.PulseSpeed = 0.1f;
                a.Frames(3);
                // Pulsing at 0.1 for three frames is expected to bring the red channel to 0.7,
                // that is 1 - 3 × 0.1, to two decimal places.
                Assert.Equal(0.7f, tint.X, 2);
            }
        }

        [Fact]
        public void CheckBoxTogglesFromItsCaptionOrItsBox()
        {
            FlexWindow window;
            using (TestApp a = app(out window))
            {
                CheckBox box = add(window, new CheckBox(a.Screen, "Remember me"), 10, 10);
                // While the box is unchecked, the check button's caption, the mark, is hidden.
                Assert.False(box.CheckButton.CaptionLabel.Visible);

                // Resting on the box, which passes input to the CheckBox: one enter, a hover, one leave.
                string log = "";
                box.CheckButton.MouseEnter += (s, e) => log += "enter ";
                box.CheckButton.MouseHover += (s, e) => log += "hover ";
                box.CheckButton.MouseLeave += (s, e) => log += "leave ";
                Point mark = TestApp.Centre(box.CheckButton);
                // Resting on the mark with a count of 40 and then moving away must log each event
                // once and in this order.
                a.Move(mark.X, mark.Y, 40);
                a.Move(300, 250);
                Assert.Equal("enter hover leave ", log);

                // Clicking the caption label checks the box and shows the mark; clicking the mark
                // itself unchecks it.
                click(a, box.CaptionLabel);
                Assert.True(box.IsChecked);
                Assert.True(box.CheckButton.CaptionLabel.Visible);
                click(a, box.CheckButton);
                Assert.False(box.IsChecked);
                // ToggleChecked with no argument flips the state; with false it sets the box
                // unchecked and hides the mark again.
                box.ToggleChecked();
                Assert.True(box.IsChecked);
                box.ToggleChecked(false);
                Assert.False(box.IsChecked);
                Assert.False(box.CheckButton.CaptionLabel.Visible);

                // The box's button has the box as its EffectCapturer; releasing the window returns.
                window.Dispose();
            }
        }

        [Fact]
        public void TextBoxEditsSelectsAndScrolls()
        {
            FlexWindow window;
            using (TestApp a = app(out window))
            {
                TextBox box = add(window, new TextBox(a.Screen), 10, 10);
                // The text is cleared before the handler is attached so that only typed keys are
                // counted; the window and the box are both opened to polled keyboard input, and
                // the click gives the box the keys.
                box.Text = "";
                window.CanReceivePollingKeyboardInput = true;
                box.CanReceivePollingKeyboardInput = true;
                int changes = 0;
                box.TextChanged += (s, e) => changes++;
                click(a, box);
                foreach (Keys key in new[] { Keys.A, Keys.B, Keys.C })
                    a.Type(key);
                Assert.Equal("abc", box.Text);
                // Each typed letter raises one TextChanged.
                Assert.Equal(3, changes);

                // Trace: from the end of abc, two Lefts put the caret after a, and x gives axbc;
                // Home and h give haxbc; End and e give haxbce.
                a.Type(Keys.Left);
                a.Type(Keys.Left);
                a.Type(Keys.X);
                a.Type(Keys.Home);
                a.Type(Keys.H);
                a.Type(Keys.End);
                a.Type(Keys.E);
                Assert.Equal("haxbce", box.Text);
                // Trace: Back removes the final e; Home then Delete removes the h, leaving axbc;
                // two Rights put the caret after ax; and D1 with true gives the shifted '!', for
                // ax!bc.
                a.Type(Keys.Back);
                a.Type(Keys.Home);
                a.Type(Keys.Delete);
                a.Type(Keys.Right);
                a.Type(Keys.Right);
                a.Type(Keys.D1, true);
                Assert.Equal("ax!bc", box.Text);

                // Shift held: the caret movement selects, and typing replaces the selection.
                TestApp.Raise("OnKeyDown", new KeyEventArgs(Keys.ShiftKey | Keys.Shift));
                // The raised KeyDown has ShiftKey as its KeyCode, which the Keyboard stub records
                // as LeftShift; a frame runs before the shifted Lefts and again after the KeyUp.
                a.Frames();
                a.Type(Keys.Left, true);
                a.Type(Keys.Left, true);
                TestApp.Raise("OnKeyUp", new KeyEventArgs(Keys.ShiftKey));
                a.Frames();
                // From the caret after ax!, the two shifted Lefts select x!, and z replaces that
                // selection to give azbc.
                a.Type(Keys.Z);
                Assert.Equal("azbc", box.Text);

                // A click between characters places the caret there and drops the old selection.
                a.Type(Keys.End);
                Vector2 absolute = box.GetAbsolutePosition();
                // The click point lies just past the measured width of az, so the caret moves from
                // the end to between z and b, and 5 is inserted there.
                int x = (int)absolute.X + 2 + 2 + (int)Fonts.TahomaRegular8pt.MeasureString("az").X;
                a.Click(x, (int)absolute.Y + 8);
                a.Type(Keys.D5);
                Assert.Equal("az5bc", box.Text);

                // Dragging from the start to past the end selects everything.
                a.Move((int)absolute.X + 3, (int)absolute.Y + 8);
                a.Press((int)absolute.X + 3, (int)absolute.Y + 8);
                // Pressing near the start of az5bc and dragging 150 pixels to the right selects
                // all of it, so q replaces the whole text.
                a.Move((int)absolute.X + 150, (int)absolute.Y + 8, 2);
                a.Release((int)absolute.X + 150, (int)absolute.Y + 8);
                a.Type(Keys.Q);
                Assert.Equal("q", box.Text);

                box.Text = "first second";
                // A double-click at the box's centre is expected to select all of first second,
                // since w replaces all of it.
                a.DoubleClick(TestApp.Centre(box).X, TestApp.Centre(box).Y);
                a.Type(Keys.W);
                Assert.Equal("w", box.Text);

                // Text longer than the box scrolls sideways, and Home scrolls back.
                Label inner = box.Controls.OfType<Label>().Single();
                // Forty m after the w make 41 characters, more than the box shows, so the inner
                // label's font offset turns negative.
                for (int i = 0; i < 40; i++)
                    a.Type(Keys.M);
                Assert.True(inner.FontOffset.X < 0);
                // Moving left past the left edge scrolls the caret to that edge.
                for (int i = 0; i < 20; i++)
                    a.Type(Keys.Left);
                // Twenty Lefts from the end of 41 characters leave the caret after 21 of them; the
                // caret's x, the width of those 21 plus the offset, must be exactly 0, the left
                // edge.
                Assert.Equal(0f, Fonts.TahomaRegular8pt.MeasureString(box.Text.Substring(0, 21)).X + inner.FontOffset.X);
                a.Type(Keys.Home);
                // Home resets the scroll offset to zero.
                Assert.Equal(Vector2.Zero, inner.FontOffset);
            }
        }

        [Fact]
        public void ListBoxSelectsOneItemAndScrollsOnOverflow()
        {
            FlexWindow window;
            using (TestApp a = app(out window))
            {
                ListBox list = add(window, new ListBox(a.Screen), 10, 10);
                list.Width = 150;
                ListBoxItem first = new ListBoxItem(a.Screen, "First");
                // A ControlItem<int> carries an int in Associate; given no caption, it shows
                // Untitled Item in the change log below.
                ControlItem<int> second = new ControlItem<int>(a.Screen) { Associate = 42 };
                list.Items.Add(first);
                list.Items.Add(second);
                string changes = "";
                list.SelectionChanged += (s, e) => changes += (list.SelectedItem == null ? "none" : list.SelectedItem.CaptionLabel.Text) + " ";
                // Rows stack 20 pixels apart, so the second row sits at y 20, and two rows need no
                // scroll bar.
                Assert.Equal(new Vector2(0, 20), second.Position);
                Assert.False(list.VerticalScrollBar.Visible);

                click(a, first);
                Assert.Same(first, list.SelectedItem);
                click(a, second);
                Assert.Same(second, list.SelectedItem);
                // Selecting the second item untoggles the first: only one item is selected at a
                // time.
                Assert.False(first.IsToggled);
                Assert.Equal(42, ((ControlItem<int>)list.SelectedItem).Associate);
                // Clicking the selected item again clears the selection, which is logged as none.
                click(a, second);
                Assert.Null(list.SelectedItem);
                Assert.Equal("First Untitled Item none ", changes);

                // An inserted row is joined as an added one.
                ListBoxItem third = new ListBoxItem(a.Screen, "Third");
                // Insert at index 0 must give the row the same 20-pixel height and parent that Add
                // does.
                list.Items.Insert(0, third);
                Assert.Equal(20, third.Height);
                Assert.NotNull(third.Parent);
                third.Toggle(true);
                // Toggling first after third untoggles third, so the single-selection rule holds
                // for inserted rows too.
                first.Toggle(true);
                Assert.False(third.IsToggled);
                // The fourth row overflows the list, so the scroll bar appears and each row
                // narrows to the client width less the bar's width.
                list.Items.Add(new ListBoxItem(a.Screen, "Fourth"));
                Assert.True(list.VerticalScrollBar.Visible);
                Assert.Equal(list.ClientWidth - list.VerticalScrollBar.Width, first.Width);
                // Clearing the selection of an empty list that was never added anywhere must not
                // throw.
                new ListBox(a.Screen).SelectedItem = null;
            }
        }

        [Fact]
        public void ScrollBarMovesByArrowsBarClicksAndDragging()
        {
            FlexWindow window;
            using (TestApp a = app(out window))
            {
                ScrollBar bar = add(window, new ScrollBar(a.Screen, ScrollBarOrientations.Vertical), 10, 10);
                int changes = 0;
                bar.ValueChanged += (s, e) => changes++;
                Assert.Equal(0f, bar.Value);

                Point down = TestApp.Centre(bar.IncrementButton);
                a.Move(down.X, down.Y);
                // Holding the increment button for three frames is expected to add four small
                // changes, checked to three decimals.
                a.Press(down.X, down.Y);
                a.Frames(3);
                a.Release(down.X, down.Y);
                Assert.Equal(4 * bar.SmallChange, bar.Value, 3);

                Point up = TestApp.Centre(bar.DecrementButton);
                a.Move(up.X, up.Y);
                a.Press(up.X, up.Y);
                // Ten frames on the decrement button go past the four steps taken, and the value
                // is expected to stop at 0 rather than go below.
                a.Frames(10);
                a.Release(up.X, up.Y);
                Assert.Equal(0f, bar.Value);

                // A click on the bar below the slider pages down.
                Rectangle slider = bar.SliderButton.GetMouseEnterRegion();
                // Twenty pixels below the slider's region is on the bar's track, and the click
                // adds one LargeChange.
                a.Click(slider.X + 5, slider.Bottom + 20);
                Assert.Equal(bar.LargeChange, bar.Value, 3);

                // The slider's region is read again because the page moved the slider.
                slider = bar.SliderButton.GetMouseEnterRegion();
                int grabY = slider.Y + 10;
                a.Move(slider.X + 5, grabY);
                a.Press(slider.X + 5, grabY);
                // The 31-pixel drag is expected to add 31/124 = 0.25, that is 124 pixels of slider
                // travel per unit of Value, checked to two decimals.
                a.Move(slider.X + 5, grabY + 31, 2);
                a.Release(slider.X + 5, grabY + 31);
                Assert.Equal(bar.LargeChange + 31f / 124f, bar.Value, 2);

                // A shorter bar keeps the value and places the slider on it again.
                float value = bar.Value;
                // The slider must still end above the increment button after the bar is shortened.
                bar.Height = 100;
                Assert.Equal(value, bar.Value, 4);
                Assert.True(bar.SliderButton.Position.Y + bar.SliderButton.Height < bar.IncrementButton.Position.Y);

                // The arrow steps, the page and the drag together raised ValueChanged more than
                // five times.
                Assert.True(changes > 5);
            }
        }

        [Fact]
        public void StackContainerLaysOutScrollsAndCulls()
        {
            FlexWindow window;
            using (TestApp a = app(out window))
            {
                StackContainer stack = add(window, new StackContainer(a.Screen), 10, 10);
                // Five controls of 40x30 each.
                Control[] items = Enumerable.Range(0, 5).Select(i =>
                {
                    Control c = new Control(a.Screen);
                    c.Width = 40;
                    c.Height = 30;
                    return c;
                }).ToArray();
                foreach (Control c in items)
                    stack.Items.Add(c);
                // Refresh lays the items out; stacked vertically they sit at y 0, 30, 60, 90 and
                // 120.
                stack.Refresh();
                Assert.Equal(new[] { 0f, 30f, 60f, 90f, 120f }, items.Select(c => c.Position.Y).ToArray());
                Assert.True(stack.VerticalScrollBar.Visible);
                Assert.False(stack.HorizontalScrollBar.Visible);

                // After one frame, item 3 at y 90 stays visible and enabled, while item 4 at y 120
                // is hidden and disabled.
                a.Frames();
                Assert.True(items[3].Visible && items[3].Enabled);
                Assert.False(items[4].Visible || items[4].Enabled);
                // An item in view keeps the state its owner gives it.
                items[1].Enabled = false;
                a.Frames();
                Assert.False(items[1].Enabled);
                items[1].Enabled = true;

                // Scrolling to Value 1 hides and disables item 0 and brings item 4 into view.
                stack.VerticalScrollBar.Value = 1;
                a.Frames();
                Assert.False(items[0].Visible || items[0].Enabled);
                Assert.True(items[4].Visible);

                // Turned horizontal, the items line up at x 0, 40, 80, 120 and 160 from their
                // 40-pixel widths, and the horizontal bar is shown.
                stack.Orientation = StackOrientations.Horizontal;
                stack.Refresh();
                Assert.Equal(new[] { 0f, 40f, 80f, 120f, 160f }, items.Select(c => c.Position.X).ToArray());
                Assert.True(stack.HorizontalScrollBar.Visible);
            }
        }
    }
}
