/*
 * Composes a scroll bar control from four child Buttons: a decrement button at the start, an
 * increment button at the end, a background bar between them, and a slider that moves along the
 * bar. The slider's position is the single source of truth: Value is computed from it as a 0 to 1
 * fraction of the free track, and setting Value clamps and moves the slider. The slider's
 * PositionChanged event is forwarded as ValueChanged. Arrow buttons step by SmallChange while
 * held, and clicks on the bar beside the slider step by LargeChange. Dragging is tracked through
 * screen-wide mouse events plus the screen's MouseDownOwner, which keeps one child in control of a
 * press until release. Resizing re-lays out the children and restores the previous Value.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using System.Windows.Forms;
using Microsoft.Xna.Framework.Input;
using FlexNA.Framework.Graphics;

namespace FlexNA.Framework.Application.Interactive.Controls
{
    public class ScrollBar : Control
    {
        /// <summary>
        /// The starting point of the scroll bar drag motion.
        /// </summary>
        Point dragStartPoint;
        /// <summary>
        /// True from a press on the slider until the slider's MouseUp or the screen's next not-held
        /// poll; Screen_MouseHeldDown moves the slider only while it is set.
        /// </summary>
        bool dragEnabled = false;
            
        Button decrementButton;
        public Button DecrementButton { get { return decrementButton; } set { decrementButton = value; } }

        Button incrementButton;
        public Button IncrementButton { get { return incrementButton; } set { incrementButton = value; } }

        Button sliderButton;
        public Button SliderButton { get { return sliderButton; } set { sliderButton = value; } }

        Button backgroundBarButton;
        public Button BackgroundBarButton { get { return backgroundBarButton; } set { backgroundBarButton = value; } }

        /// <summary>
        /// Fixed at construction; every layout and mapping method switches on it, and a value
        /// matching neither case makes getScrollPosition return Vector2.Zero and getScrollPercent
        /// return 0.
        /// </summary>
        ScrollBarOrientations orientation;

        /// <summary>
        /// Gap between the control's edges and its children, set to 1 in the constructor;
        /// restrictPositionToSliderBar also uses it as the distance that triggers snapping at each
        /// end.
        /// </summary>
        int padding;

        /// <summary>
        /// The percentage of ranged scroll values.
        /// </summary>
        public float Value
        {
            // Derived on every read from the slider's position, so anything that moves the slider,
            // a drag included, changes Value without a stored copy.
            get { return getScrollPercent(sliderButton.Position); }
            set
            {
                // Out-of-range input is clamped, not rejected: Value = 1.2 stores 1, so repeated
                // increments at the end stay at 1.
                if (value < 0)
                {
                    value = 0;
                }
                if (value > 1)
                {
                    value = 1;
                }

                sliderButton.Position = getScrollPosition(value);
            }
        }

        /// <summary>
        /// Step sizes are fractions of the whole range; the default 0.05 takes about 20 held-button
        /// steps from 0 to 1, and LargeChange 0.3 is used for clicks on the bar.
        /// </summary>
        public float SmallChange { get; set; }
        public float LargeChange { get; set; }

        // Position of the slider button at a specific percentage along the scrollbar axis.
        private Vector2 getScrollPosition(float percent)
        {
            // The track starts 1 past the decrement button's far edge, and its usable length is
            // the bar length minus the slider length minus 2, leaving a 1-unit gap at each end;
            // the cross-axis coordinate is copied from the decrement button. With horizontal
            // defaults (decrement at X 1 width 15, bar 168, slider 42), percent 0 gives X 17 and
            // percent 1 gives 17 + 124 = 141. That leaves the slider's right edge at 183, one
            // before the increment button at 184.
            switch (orientation)
            {
                case ScrollBarOrientations.Horizontal:
                    {
                        // Calculate the horizontal percentage position.
                        return new Vector2(
                                            decrementButton.Position.X + decrementButton.Width + 1 + ((backgroundBarButton.Width - sliderButton.Width - 2) * percent),
                                            decrementButton.Position.Y);
                    }
                case ScrollBarOrientations.Vertical:
                    {
                        // Calculate the vertical percentage position.
                        return new Vector2(
                                            decrementButton.Position.X,
                                            decrementButton.Position.Y + decrementButton.Height + 1 + ((backgroundBarButton.Height - sliderButton.Height - 2) * percent));
                    }
            }

            return Vector2.Zero;
        }

        // Percentage (0 to 1) of the slider's current 2D position.
        private float getScrollPercent(Vector2 position)
        {
            // Inverts getScrollPosition after passing the position through
            // restrictPositionToSliderBar: with the defaults above, X 79 gives (79 - 17) / 124 =
            // 0.5.
            position = restrictPositionToSliderBar(position);

            switch (orientation)
            {
                case ScrollBarOrientations.Horizontal:
                    {
                        // Calculate the ratio between the position and the background Bar.      
                        return (position.X - (decrementButton.Position.X + decrementButton.Width + 1)) / (backgroundBarButton.Width - sliderButton.Width - 2);

                    }
                case ScrollBarOrientations.Vertical:
                    {
                        // Calculate the ratio between the position and the background Bar.
                        return (position.Y - (decrementButton.Position.Y + decrementButton.Height + 1)) / (backgroundBarButton.Height - sliderButton.Height - 2);
                    }
            }

            return 0;
        }

        /// <summary>
        /// Occurs when the value property has been changed.
        /// </summary>
        public event EventHandler ValueChanged;


        public ScrollBarOrientations GetOrientation()
        {
            return orientation;
        }

        
        public ScrollBar(Screen screen, ScrollBarOrientations orientation)
            : base(screen, null)
        {

            // Create buttons.
            decrementButton = new Button(screen, "Untitled");
            incrementButton = new Button(screen, "Untitled");
            backgroundBarButton = new Button(screen, "Untitled");
            sliderButton = new Button(screen, "Untitled");
            
            // Orientation and padding are stored before the layout switch, which reads both.
            this.orientation = orientation;
         
            // Set some defaults.
            this.BackColor = new FlexColor(100, 100, 100);
            this.SmallChange = 0.05f;
            this.LargeChange = 0.3f;
            this.padding = 1;

            // Initialize buttons based on orientation.
            switch (orientation)
            {
                case ScrollBarOrientations.Horizontal:
                    {
                        // Horizontal layout runs left to right within a 200 by 20 control:
                        // decrement, bar, increment, with the slider lying over the bar.
                        this.Width = 200;
                        this.Height = 20;

                        // Decrement button.
                        decrementButton.Width = 15;
                        decrementButton.Height = this.Height - (padding * 2);
                        decrementButton.CaptionLabel.Font = Resources.Fonts.WebdingsRegular24pt;
                        decrementButton.CaptionLabel.Text = "3";
                        decrementButton.CaptionLabel.FontOffset = new Vector2(7, 9);
                        decrementButton.CaptionLabel.FontScale = new Vector2(0.5f);
                        decrementButton.CaptionLabel.FontSmoothing = true;
                        decrementButton.CaptionLabel.Visible = true;
                        decrementButton.Position = new Vector2(padding, padding);

                        // Increment button.
                        incrementButton.Width = 15;
                        incrementButton.Height = this.Height - (padding * 2);
                        incrementButton.CaptionLabel.Font = Resources.Fonts.WebdingsRegular24pt;
                        incrementButton.CaptionLabel.Text = "4";
                        incrementButton.CaptionLabel.FontOffset = new Vector2(7, 9);
                        incrementButton.CaptionLabel.FontScale = new Vector2(0.5f);
                        incrementButton.CaptionLabel.FontSmoothing = true;
                        incrementButton.CaptionLabel.Visible = true;
                        // Pinned to the right edge: 200 - 15 - 1 = 184.
                        incrementButton.Position = new Vector2(Width - incrementButton.Width - padding, padding);

                        // Background Bar
                        backgroundBarButton.Width = this.Width - decrementButton.Width - incrementButton.Width - (padding * 2);
                        backgroundBarButton.Height = this.Height - (padding * 2);
                        // The bar starts right after the decrement button at X 16; with width 200
                        // - 15 - 15 - 2 = 168 it ends at 184, where the increment button begins.
                        backgroundBarButton.Position = decrementButton.Position + new Vector2(decrementButton.Width, 0);
                        backgroundBarButton.CaptionLabel.Visible = false;

                        // Slider Button
                        sliderButton.Width = (int)(backgroundBarButton.Width * 0.25f);
                        // Together with the width just above, a quarter of the bar truncated (168
                        // * 0.25 = 42), the slider spans the bar's full thickness; its position is
                        // set after the switch.
                        sliderButton.Height = this.Height - (padding * 2);
                        sliderButton.CaptionLabel.Text = "|||";
                        sliderButton.CaptionLabel.FontScale = new Vector2(0.8f);
                        sliderButton.CaptionLabel.FontOffset = new Vector2(1, 1.5f);
                        sliderButton.CaptionLabel.Visible = true;

                        break;
                    }
                case ScrollBarOrientations.Vertical:
                    {
                        // Vertical layout mirrors the horizontal one top to bottom: increment at Y
                        // 184, bar from Y 16 with height 168, slider height 42.
                        this.Width = 20;
                        this.Height = 200;

                        // Decrement button.
                        decrementButton.Width = this.Width - (padding * 2);
                        decrementButton.Height = 15;
                        decrementButton.CaptionLabel.Font = Resources.Fonts.WebdingsRegular24pt;
                        decrementButton.CaptionLabel.Text = "5";
                        decrementButton.CaptionLabel.FontOffset = new Vector2(7, 7);
                        decrementButton.CaptionLabel.FontScale = new Vector2(0.5f);
                        decrementButton.CaptionLabel.FontSmoothing = true;
                        decrementButton.CaptionLabel.Visible = true;
                        decrementButton.Position = new Vector2(padding, padding);

                        // Increment button.
                        incrementButton.Width = this.Width - (padding * 2);
                        incrementButton.Height = 15;
                        incrementButton.CaptionLabel.Font = Resources.Fonts.WebdingsRegular24pt;
                        incrementButton.CaptionLabel.Text = "6";
                        incrementButton.CaptionLabel.FontOffset = new Vector2(7, 9);
                        incrementButton.CaptionLabel.FontScale = new Vector2(0.5f);
                        incrementButton.CaptionLabel.FontSmoothing = true;
                        incrementButton.CaptionLabel.Visible = true;
                        incrementButton.Position = new Vector2(padding, Height - incrementButton.Height - padding);

                        // Background Bar
                        backgroundBarButton.Width = this.Width - (padding * 2);
                        backgroundBarButton.Height = this.Height - decrementButton.Height - incrementButton.Height - (padding * 2);
                        backgroundBarButton.Position = decrementButton.Position + new Vector2(0, decrementButton.Height);
                        backgroundBarButton.CaptionLabel.Visible = false;

                        // Slider Button
                        sliderButton.Width = this.Width - (padding * 2);
                        sliderButton.Height = (int)(backgroundBarButton.Height * 0.25f);
                        sliderButton.CaptionLabel.Font = Resources.Fonts.SegoeUISymbolRegular24pt;
                        sliderButton.CaptionLabel.Text = "≡";
                        sliderButton.CaptionLabel.FontOffset = new Vector2(3.5f, 7);
                        sliderButton.CaptionLabel.FontScale = new Vector2(0.5f);
                        sliderButton.CaptionLabel.FontSmoothing = true;
                        sliderButton.CaptionLabel.Visible = true;

                        break;
                    }
            }

            // Common properties.
            decrementButton.BackColor = new FlexColor(150, 150, 150);
            incrementButton.BackColor = new FlexColor(150, 150, 150);
            backgroundBarButton.BackColor = new FlexColor(170, 170, 170);
            // The bar is itself a button whose press tint shows on the click that triggers
            // sliderBar_MouseUp; its hover highlight is turned off.
            backgroundBarButton.HighlightEffect.Enabled = false;
            backgroundBarButton.PressEffect.TintTransition = new ColorTransition(Color.White, new FlexColor(200, 200, 230), new FlexColor(0.1f, 0.1f, 0.1f));
            sliderButton.BackColor = new FlexColor(150, 150, 150);

            // Arrange buttons.
            decrementButton.ZOrder = 0;
            incrementButton.ZOrder = 0;
            backgroundBarButton.ZOrder = 1;
            sliderButton.ZOrder = 0;

            // Set initial position.
            sliderButton.Position = getScrollPosition(0);

            // Make child controls.
           this.Controls.Add(backgroundBarButton);
           // The bar is added first and the slider, which overlaps it, last.
           this.Controls.Add(decrementButton);
           this.Controls.Add(incrementButton);
           this.Controls.Add(sliderButton);

            // Set events.

            screen.MouseHeldDown += Screen_MouseHeldDown;
            // Dragging listens on the screen rather than on the slider, so the slider keeps
            // following while the cursor is outside it.
            screen.MouseNotHeldDown += Screen_MouseNotHeldDown;
            sliderButton.MouseDown += sliderButton_MouseDown;
            sliderButton.MouseUp += sliderButton_MouseUp;
            sliderButton.PositionChanged += sliderButton_PositionChanged;

            decrementButton.MouseHeldDown += decrementButton_MouseHeldDown;
            incrementButton.MouseHeldDown += incrementButton_MouseHeldDown;
            backgroundBarButton.MouseUp += sliderBar_MouseUp;

            this.SizeChanged += ScrollBar_SizeChanged;
        }

        /// <summary>
        /// Ends any drag on a not-held poll and clears MouseDownOwner for whichever child held it,
        /// which frees the arrow buttons for the next press.
        /// </summary>
        private void Screen_MouseNotHeldDown(object sender, PollingMouseEventArgs e)
        {
            if (dragEnabled)
            {
                sliderButton.Release();
            }
            this.dragEnabled = false;
            MyScreen.MouseDownOwner = null;
        }

        void incrementButton_MouseHeldDown(object sender, PollingMouseEventArgs e)
        {
            // Steps once per held-down poll, so the repeat rate follows how often the event fires.
            // Claiming MouseDownOwner keeps a press that began on another child from stepping when
            // it slides onto this button. From Value 0.98, one step gives 1.03, clamped to 1.
            if (MyScreen.MouseDownOwner == incrementButton || MyScreen.MouseDownOwner == null)
            {
                this.Value += this.SmallChange;
                MyScreen.MouseDownOwner = incrementButton;
            }
        }

        void decrementButton_MouseHeldDown(object sender, PollingMouseEventArgs e)
        {
            // Mirror of the increment handler: from 0.02, one step gives -0.03, clamped to 0.
            if (MyScreen.MouseDownOwner == decrementButton || MyScreen.MouseDownOwner == null)
            {
                this.Value -= this.SmallChange;
                MyScreen.MouseDownOwner = decrementButton;
            }
        }

        void sliderButton_PositionChanged(object sender, EventArgs e)
        {
            // Slider position changes are the only trigger of ValueChanged.
            OnValueChanged(EventArgs.Empty);
        }
 
        // Synchronize the positions and sizes of the bar and buttons when the size of the scrollbar changes.
        void ScrollBar_SizeChanged(object sender, EventArgs e)
        {
            // The value is kept, so the slider is placed again on the resized bar.
            float value = this.Value;
            // Value was read before any child moved because it is derived from the slider's place
            // in the old layout.
            switch (orientation)
            {
                case ScrollBarOrientations.Horizontal:
                    {
                        // Arrow buttons keep their length of 15 and only follow the new thickness;
                        // the bar takes the rest, so Width 300 gives a bar of 268 and a slider of
                        // 67.
                        decrementButton.Height = this.Height - (padding * 2);
                        incrementButton.Height = this.Height - (padding * 2);

                        decrementButton.Position = new Vector2(padding, padding);
                        incrementButton.Position = new Vector2(Width - incrementButton.Width - padding, padding);

                        backgroundBarButton.Width = this.Width - decrementButton.Width - incrementButton.Width - (padding * 2);
                        backgroundBarButton.Height = this.Height - (padding * 2);
                        backgroundBarButton.Position = decrementButton.Position + new Vector2(decrementButton.Width, 0);

                        sliderButton.Width = (int)(backgroundBarButton.Width * 0.25f);
                        sliderButton.Height = this.Height - (padding * 2);

                        break;
                    }
                case ScrollBarOrientations.Vertical:
                    {
                        // Vertical mirror: arrow heights stay 15 and widths follow the new
                        // thickness.
                        decrementButton.Width = this.Width - (padding * 2);
                        incrementButton.Width = this.Width - (padding * 2);
                        decrementButton.Position = new Vector2(padding, padding);
                        incrementButton.Position = new Vector2(padding, Height - incrementButton.Height - padding);
                        backgroundBarButton.Width = this.Width - (padding * 2);
                        backgroundBarButton.Height = this.Height - decrementButton.Height - incrementButton.Height - (padding * 2);
                        backgroundBarButton.Position = decrementButton.Position + new Vector2(0, decrementButton.Height);
                        sliderButton.Width = this.Width - (padding * 2);
                        sliderButton.Height = (int)(backgroundBarButton.Height * 0.25f);
                      
                        break;
                    }
            }
            // The setter recomputes the slider from the new layout; 0.5 at Width 300 places it at
            // 17 + 0.5 * (268 - 67 - 2) = 116.5.
            this.Value = value;
        }

        // Clicking on the scrollbar on either side of the slider button to align to a large scroll value.
        void sliderBar_MouseUp(object sender, MouseEventArgs e)
        {
            // Runs on release over the bar: a cursor before the slider's region steps back by
            // LargeChange, one after it steps forward, and one within it changes nothing.
            Rectangle region = sliderButton.GetMouseEnterRegion();

            switch (orientation)
            {
                case ScrollBarOrientations.Horizontal:
                    {
                        if (MyScreen.CurrentMousePosition.X < region.Left)
                        {
                            this.Value -= this.LargeChange;
                        }
                        if (MyScreen.CurrentMousePosition.X > region.Right)
                        {
                            this.Value += this.LargeChange;
                        }

                        break;
                    }
                case ScrollBarOrientations.Vertical:
                    {
                        if (MyScreen.CurrentMousePosition.Y < region.Top)
                        {
                            this.Value -= this.LargeChange;
                        }
                        if (MyScreen.CurrentMousePosition.Y > region.Bottom)
                        {
                            this.Value += this.LargeChange;
                        }

                        break;
                    }
            }
        }

        void Screen_MouseHeldDown(object sender, PollingMouseEventArgs e)
        {
            // Moves the slider only while a drag started on it and it still owns the mouse.
            if (dragEnabled && MyScreen.MouseDownOwner == sliderButton)
            {
                // The product of Scale along the slider's parent chain converts screen movement to
                // local units; parents scaled 2 and 1.5 give 3, so 30 screen units move the slider
                // 10.
                List<Control> parentChain = new List<Control>();
                GetParentChain(sliderButton, ref parentChain);

                Vector2 scaleFactor = Vector2.One;
                foreach (Control parent in parentChain)
                {
                    scaleFactor *= parent.Scale;
                }

                switch (orientation)
                {
                    case ScrollBarOrientations.Horizontal:
                        {
                            // The cursor minus this control's absolute position minus the press
                            // point in dragStartPoint, divided by the scale, gives the new
                            // coordinate on the moving axis; the other axis stays as it was.
                            sliderButton.Position = new Vector2(
                                    (e.CurrentMouseState.X - GetAbsolutePosition().X - dragStartPoint.X) / scaleFactor.X,  
                                        sliderButton.Position.Y);
                            
                            break;
                        }
                    case ScrollBarOrientations.Vertical:
                        {
                            sliderButton.Position = new Vector2(sliderButton.Position.X,
                                    (e.CurrentMouseState.Y - GetAbsolutePosition().Y - dragStartPoint.Y) / scaleFactor.Y);

                            break;
                        }
                }

                // Clamping follows the assignment because restrictPositionToSliderBar tests the
                // slider's current Position; dragging past either end snaps it to the track ends.
                sliderButton.Position = restrictPositionToSliderBar(sliderButton.Position);
            }
        }

        void sliderButton_MouseDown(object sender, MouseEventArgs e)
        {
            // Both orientations store the whole press point; Screen_MouseHeldDown reads only the
            // component on the scrolling axis.
            switch (orientation)
            {
                case ScrollBarOrientations.Horizontal:
                    {
                        this.dragStartPoint = new Point(e.X, e.Y);
                        break;
                    }
                case ScrollBarOrientations.Vertical:
                    {
                        this.dragStartPoint = new Point(e.X, e.Y);
                        break;
                    }
            }

            dragEnabled = true;
            // Owning the mouse keeps the arrow handlers, which step only when they or nobody own
            // it, idle during a drag.
            MyScreen.MouseDownOwner = sliderButton;
        }

        // Keeps the slider button completely within the slider bar at any point.
        private Vector2 restrictPositionToSliderBar(Vector2 position)
        {
            // Decides from the slider's current Position, and returns the given position unchanged
            // when neither end is crossed. Horizontal example with defaults: a 42-wide slider at X
            // 148 has right edge 190, past 184 - 1 = 183, so it snaps to 184 - 42 - 1 = 141. At X
            // 10, below 1 + 15 + 1 = 17, it snaps to 17.
            switch (orientation)
            {
                case ScrollBarOrientations.Horizontal:
                    {
                        int right = (int)sliderButton.Position.X + sliderButton.Width;

                        if (right > incrementButton.Position.X - padding)
                        {
                            return new Vector2(incrementButton.Position.X - sliderButton.Width - 1, sliderButton.Position.Y);
                        }
                        else if (sliderButton.Position.X < decrementButton.Position.X + decrementButton.Width + padding)
                        {
                            return new Vector2(decrementButton.Position.X + decrementButton.Width + 1, sliderButton.Position.Y);
                        }

                        break;
                    }
                case ScrollBarOrientations.Vertical:
                    {
                        int bottom = (int)sliderButton.Position.Y + sliderButton.Height;

                        // Same rule on the Y axis, with the increment button's top and the
                        // decrement button's bottom as limits.
                        if (bottom > incrementButton.Position.Y - padding)
                        {
                            return new Vector2(sliderButton.Position.X, incrementButton.Position.Y - sliderButton.Height - 1);
                        }
                        else if (sliderButton.Position.Y < decrementButton.Position.Y + decrementButton.Height + padding)
                        {
                            return new Vector2(sliderButton.Position.X, decrementButton.Position.Y + decrementButton.Height + 1);
                        }

                        break;
                    }
            }

            return position;
        }

        void sliderButton_MouseUp(object sender, MouseEventArgs e)
        {
            // Stops dragging but leaves MouseDownOwner set; Screen_MouseNotHeldDown clears it.
            dragEnabled = false;
        }


        // EVENTS
        protected virtual void OnValueChanged(EventArgs e)
        {
            // The local copy keeps a handler removed between the check and the call from causing a
            // null invocation.
            EventHandler handler = ValueChanged;
            if (handler != null)
                handler(this, e);
        }
    }
}
