/*
 * Starts a FlexApp whose Initialize builds the whole demo on one Screen. It creates a window
 * manager dialog and a main window holding a button, label, text box, check box, list box and
 * vertical scroll bar. It also adds a small empty window and a Stage where two actors move toward
 * each other. Each event handler is a lambda that captures its own control and writes that
 * control's current state to the console. The windows are shown only at the end, after all their
 * controls and actors are in place.
 */
using System;
using FlexNA.Framework.Application;
using FlexNA.Framework.Application.Gaming;
using FlexNA.Framework.Application.Interactive;
using FlexNA.Framework.Application.Interactive.Controls;
using FlexNA.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FlexNA.Demo
{
    /// <summary>Starts the demo.</summary>
    public static class Program
    {
        /// <summary>
        /// Runs the main thread in a single-threaded COM apartment, which Windows UI code on that
        /// thread expects.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            // Dispose runs after Run returns, and also if Run throws.
            using (var app = new DemoApp())
            {
                app.Run();
            }
        }
    }

    /// <summary>
    /// A FlexApp with a Screen, the window manager dialog, a window of controls, a smaller
    /// window and a Stage whose two actors meet. Each result is written to the console.
    /// </summary>
    public class DemoApp : FlexApp
    {
        protected override void Initialize()
        {
            // A 1280x720 back buffer leaves room around the centred window manager dialog.
            this.SetDisplayMode(DisplayModePresets.Windowed_1280x720);
            Screen screen = new Screen(this);
            this.Components.Add(screen);
            // The screen is already in Components before this call, and every dialog, window,
            // control and actor below is created afterwards and given this screen.
            base.Initialize();

            // Shown first, so it lists the windows registered after it.
            FlexWindowManagerDialog manager = new FlexWindowManagerDialog(screen);
            manager.Show();

            FlexWindow main = new FlexWindow(screen, 360, 260, "FlexNA Demo");
            main.MaximizeEnabled = true;
            main.Position = new Vector2(20, 20);
            // The handler reads main through the lambda's capture rather than through the sender,
            // so it prints this window's title.
            main.Closed += (s, e) => Console.WriteLine("Window closed: " + main.TitleText);

            Button button = new Button(screen, "Click me");
            button.Width = 100;
            button.Position = new Vector2(10, 10);
            button.Click += (s, e) => Console.WriteLine("Button clicked");
            main.Controls.Add(button);

            Label label = new Label(screen, "A label");
            label.Position = new Vector2(120, 14);
            label.AutoSize = true;
            main.Controls.Add(label);

            TextBox textBox = new TextBox(screen);
            textBox.Position = new Vector2(10, 50);
            textBox.Text = "";
            textBox.TextChanged += (s, e) => Console.WriteLine("TextBox text: " + textBox.Text);
            main.Controls.Add(textBox);

            CheckBox checkBox = new CheckBox(screen, "Check me");
            checkBox.Position = new Vector2(10, 80);
            checkBox.Click += (s, e) => Console.WriteLine("CheckBox checked: " + checkBox.IsChecked);
            main.Controls.Add(checkBox);

            ListBox listBox = new ListBox(screen);
            listBox.Position = new Vector2(10, 110);
            listBox.Width = 150;
            listBox.Items.Add(new ListBoxItem(screen, "First"));
            listBox.Items.Add(new ListBoxItem(screen, "Second"));
            listBox.Items.Add(new ListBoxItem(screen, "Third"));
            // SelectedItem is tested for null first, so an empty selection prints none instead of
            // reading a caption.
            listBox.SelectionChanged += (s, e) => Console.WriteLine("ListBox selection: " + (listBox.SelectedItem == null ? "none" : listBox.SelectedItem.CaptionLabel.Text));
            main.Controls.Add(listBox);

            ScrollBar scrollBar = new ScrollBar(screen, ScrollBarOrientations.Vertical);
            scrollBar.Position = new Vector2(200, 110);
            scrollBar.Height = 100;
            scrollBar.ValueChanged += (s, e) => Console.WriteLine("ScrollBar value: " + scrollBar.Value);
            main.Controls.Add(scrollBar);

            FlexWindow small = new FlexWindow(screen, 200, 120, "Small window");
            small.Position = new Vector2(440, 40);
            small.Closed += (s, e) => Console.WriteLine("Window closed: " + small.TitleText);

            Stage stage = new Stage(screen);
            stage.Width = 300;
            stage.Height = 100;
            stage.Position = new Vector2(700, 40);
            // One 16x16 red ellipse texture, made on the current graphics device, is shared by
            // both actors.
            Texture2D ball = TextureCreationMethods.FromEllipse(FlexApp.CurrentGraphicsDevice, true, new Rectangle(0, 0, 16, 16), Color.Red, null);
            Actor left = new Actor(screen, ball);
            // Both actors start on y 50, at x 20 and x 280, with x velocities of 2 and -2, so they
            // travel along one line toward each other and close the 260 gap from both sides.
            left.World.Position = new Vector2(20, 50);
            left.Physics.Velocity = new Vector2(2, 0);
            Actor right = new Actor(screen, ball);
            right.World.Position = new Vector2(280, 50);
            right.Physics.Velocity = new Vector2(-2, 0);
            stage.Sprites.Add(left);
            stage.Sprites.Add(right);
            // Both actors are removed when they meet, so the collision is reported once.
            stage.CollisionOccurred += (s, e) =>
            {
                Console.WriteLine("Stage collision");
                e.Actor1.CurrentState = Actor.ObjectState.Dead;
                e.Actor2.CurrentState = Actor.ObjectState.Dead;
            };

            stage.Show();
            small.Show();
            main.Show();
        }
    }
}
