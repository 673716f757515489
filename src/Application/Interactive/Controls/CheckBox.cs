/*
 * A composite checkbox that places an auto-sized caption label on the left and a square toggle
 * button 2 pixels to its right, and keeps the checked state only in that button's toggle state.
 * The control forwards its own mouse events to the button: down presses it, up releases it, enter
 * and leave highlight it, and a click toggles it. The button's caption "X" starts hidden and is
 * shown or hidden from the button's Toggled event, which draws the check mark. Width and height
 * are worked out once in the constructor from the label's size.
 */
using System;

using Microsoft.Xna.Framework;


namespace FlexNA.Framework.Application.Interactive.Controls {
    public class CheckBox : Control {
        private Button checkButton;
        private Label captionLabel;
                
        #region Properties
        public Button CheckButton {
            get {
                return this.checkButton;
            }
            set {
                this.checkButton = value;
            }
        }

        public Label CaptionLabel {
            get {
                return this.captionLabel;
            }
            set {
                this.captionLabel = value;
            }
        }

        /// <summary>
        /// No separate flag is kept: the checked state is whatever the current button reports as
        /// toggled.
        /// </summary>
        public bool IsChecked {
            get {
                return this.checkButton.IsToggled;
            }
        }
        #endregion
        #region Constructors
        public CheckBox(Screen screen, String caption = "")
            : base(screen, null) {
            this.captionLabel = new Label(screen, caption);
            this.captionLabel.BackColor = (Framework.Graphics.FlexColor)Color.Transparent;
            this.captionLabel.AutoSize = true;
            // The label is set to pass input through.
            this.captionLabel.PassThroughInput = true;
            this.Controls.Add(this.captionLabel);

            this.checkButton = new Button(screen, "Untitled");
            this.checkButton.CaptionLabel.Text = "X";
            this.checkButton.CaptionLabel.Visible = false;

            this.checkButton.Toggled += checkButton_Toggled;
            this.checkButton.ToggledBackColor = this.BackColor;
            this.checkButton.ToggledForeColor = -this.BackColor;

            // The button sits 2 pixels right of the label and is made square at the label's
            // height. For example, a 60x16 label gives a 16x16 button at x = 62.
            this.checkButton.Position = new Vector2(this.captionLabel.Width + 2, 0);
            this.checkButton.Height = this.captionLabel.Height;
            this.checkButton.Width = this.checkButton.Height;
            this.checkButton.Frame = Frames.CreateSimpleFrame(1, 1, 0, new Color(100, 100, 100), new Color(150, 150, 150));
            this.checkButton.CaptionLabel.TextAlign = ContentAlignment.MiddleCenter;

            this.checkButton.EffectCapturer = this;
            this.Controls.Add(this.checkButton);

            // The width spans the label, the gap and the button, so 62 + 16 = 78 in the example.
            // The height is the larger of the two heights, here 16.
            this.Width = (int)this.checkButton.Position.X + this.checkButton.Width;
            this.Height = this.captionLabel.Height > this.checkButton.Height ? this.captionLabel.Height : this.checkButton.Height;

            this.MouseDown += CheckBox_MouseDown;
            this.MouseUp += CheckBox_MouseUp;
            this.MouseEnter += CheckBox_MouseEnter;
            this.MouseLeave += CheckBox_MouseLeave;

            this.Click += CheckBox_Click;

            this.SizeChanged += CheckBox_SizeChanged;
        }
        #endregion
        #region Methods
        private void CheckBox_SizeChanged(object sender, EventArgs e) {
        }

        /// <summary>
        /// Delegates to the button, so the state read by IsChecked lives only on the button.
        /// </summary>
        public void ToggleChecked(bool? value = null) {
            this.checkButton.Toggle(value);
        }

        private void CheckBox_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e) {
            // The button is put into the Pressed state first, so Release always starts from a
            // pressed button, whatever state it was in before.
            this.checkButton.ButtonState = Button.States.Pressed;
            this.checkButton.Release();
        }

        private void CheckBox_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e) {
            this.checkButton.Press();
        }

        private void CheckBox_Click(object sender, EventArgs e) {
            this.checkButton.Toggle();
        }

        private void CheckBox_MouseLeave(object sender, EventArgs e) {
            this.checkButton.DeHighlight();
        }

        private void CheckBox_MouseEnter(object sender, EventArgs e) {
            this.checkButton.Highlight();
        }

        /// <summary>
        /// Shows the "X" while the button is toggled and hides it otherwise, so the mark follows
        /// the checked state.
        /// </summary>
        private void checkButton_Toggled(object sender, EventArgs e) {
            if (this.checkButton.IsToggled) {
                this.checkButton.CaptionLabel.Visible = true;
            } else {
                this.checkButton.CaptionLabel.Visible = false;
            }
        }
        #endregion
    }
}
