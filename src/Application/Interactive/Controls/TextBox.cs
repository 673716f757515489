/*
 * Implements a single-line editable text field that keeps its text and font in a child label and
 * draws its own caret and selection highlight over it. Keyboard and mouse handlers move a
 * character-index caret and selection. After each change, updateDrawDependencies turns those
 * indices into pixel positions by measuring the label's text with its font. When the caret passes
 * the visible edge, checkRightExceeded and checkLeftExceeded scroll the label's FontOffset and
 * record the same pixel shift for the caret, selection and hit testing. Update toggles the caret
 * blink, and the paint overrides draw the highlight and caret from the stored pixel positions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using FlexNA.Framework.Graphics;
using FlexNA.Framework.Resources;
using Microsoft.Xna.Framework.Graphics;

namespace FlexNA.Framework.Application.Interactive.Controls
{
    /// <summary>
    /// A text box.
    /// </summary>
    public class TextBox : Control
    {
        #region Fields

        /// <summary>
        /// Child label that owns the text and font; every text edit goes through its Text property,
        /// so its TextChanged event is where widths and draw positions get refreshed.
        /// </summary>
        private Label inputTextLabel;
        /// <summary>
        /// Tracks whether a shift key is held, from KeyDown and KeyUp; when true, caret moves
        /// extend the selection instead of collapsing it.
        /// </summary>
        private bool shift;
        /// <summary>
        /// Set by a mouse press on the control and cleared on release; while true, the screen-wide
        /// held-down event drag-selects.
        /// </summary>
        private bool mouseDown;
        /// <summary>
        /// Pixel width of the text before the caret, before any scrolling is applied.
        /// </summary>
        private int caretDisplacementX;
        private int selectionDisplacementX;
        private int selectionWidth;
        private int selectionVisualWidth;
        /// <summary>
        /// Pixels the text is scrolled left, subtracted from the selection's draw X; kept equal to
        /// caretRightExceededOffsetX wherever either is set.
        /// </summary>
        private int selectionRightExceededOffsetX;
        /// <summary>
        /// Pixel width of each character, one entry per character of the current text; recreated on
        /// every text change and filled in updateDrawDependencies.
        /// </summary>
        private int[] charWidths;
        /// <summary>
        /// Pixels the text is scrolled left, subtracted from the caret's draw X and added to the
        /// mouse X during hit testing, so clicks map to scrolled text.
        /// </summary>
        private int caretRightExceededOffsetX;
        private int currentCaretBlink;
        private bool caretBlinkOn;
        /// <summary>
        /// Caret position in control space, already shifted by the scroll offset; TextOffset and
        /// CaretYOffset are added only when painting.
        /// </summary>
        private Point caretDrawPoint;
        private Point selectionDrawPoint;
        /// <summary>
        /// X shift added to mouse positions before hit testing, set from the I-beam cursor's size
        /// and hot spot while the mouse is over the control.
        /// </summary>
        private Point insertionPointHotspotOffset = Point.Zero;
        /// <summary>
        /// Caret position as a character index in X, from 0 to Text.Length; Y stays 0 because the
        /// field is single line.
        /// </summary>
        private Point textInsertionPoint = Point.Zero;
        /// <summary>
        /// Top-left of the client area, rebuilt from client_bounds on each updateDrawDependencies
        /// call; caret and selection positions are measured from it.
        /// </summary>
        private Point caretStartPoint;
        private Point selectionVisualPoint = Point.Zero;
        private int caretWidth;
        private int caretHeight;
        /// <summary>
        /// Pixel inset of the caret and text from the client area's left edge; hit testing
        /// subtracts it too.
        /// </summary>
        private int caretOffsetX = 2;
        private int caretOffsetY = 1;
        /// <summary>
        /// Number of Update calls per blink phase minus one; with 10, the caret flips every 11th
        /// update.
        /// </summary>
        private int caretBlinkDelay = 10;
        /// <summary>
        /// Selection anchor and moving end as character indices in X. Navigation and mouse handlers
        /// keep the caret equal to selectionPointEnd, and the clear methods rely on that.
        /// </summary>
        private Point selectionPointStart = Point.Zero;
        private Point selectionPointEnd = Point.Zero;
        private Point selectionVisualPointStart = Point.Zero;
        private Point selectionVisualPointEnd = Point.Zero;

        #endregion

        #region Constructor

        public TextBox(Screen screen)
            : base(screen)
        {
            // Default size is 200 by 17 pixels with a one-pixel simple frame.
            this.Width = 200;
            this.Height = 17;
            this.Frame = Frames.CreateSimpleFrame(1,1, 0,Color.DimGray,Color.LightGray,null);
            this.BackColor = new FlexColor(245, 245, 245);

            inputTextLabel = new Label(screen);
            // The label fills the client area so its text starts where caret measurements start;
            // TextBox_SizeChanged keeps this true after resizing.
            inputTextLabel.Width = ClientWidth;
            inputTextLabel.Height = ClientHeight;
            inputTextLabel.BackColor = Color.Transparent;
            // The label is marked to pass input through so mouse handling stays with the text box.
            inputTextLabel.PassThroughInput = true;

            inputTextLabel.TextChanged += inputTextLabel_TextChanged;

            this.Controls.Add(inputTextLabel);

            // charWidths must be sized before updateDrawDependencies, which writes one entry per
            // character of the text.
            initCharWidths();
            updateDrawDependencies();

            MouseDown += TextBox_MouseDown;
            MouseUp += TextBox_MouseUp;
            MouseMove += TextBox_MouseMove;
            MouseLeave += TextBox_MouseLeave;
            KeyPress += TextBox_KeyPress;
            KeyUp += TextBox_KeyUp;
            KeyDown += TextBox_KeyDown;
            DoubleClick += TextBox_DoubleClick;
            SizeChanged += TextBox_SizeChanged;
            GotFocus += TextBox_GotFocus;

            // Subscribes to the screen rather than the control, so drag selection keeps tracking
            // while the mouse is held, even outside the text box.
            screen.MouseHeldDown += screen_MouseHeldDown;
        }

        /// <summary>
        /// Runs when a text box gets focus.
        /// </summary>
        private void TextBox_GotFocus(object sender, EventArgs e)
        {
            if (SelectAllOnFocus == true)
            {
                SelectAll();
            }
        }

        /// <summary>
        /// Runs when the text box gets double clicked.
        /// </summary>
        private void TextBox_DoubleClick(object sender, EventArgs e)
        {
            SelectAll();
        }

        /// <summary>
        /// Selects the entirety of the text in a text box.
        /// </summary>
        public void SelectAll()
        {
            // Home with shift off collapses the selection at index 0, then End with shift on moves
            // only the selection end to Text.Length. The result is a selection from 0 to the end.
            // Shift is left false afterwards whatever the physical key state.
            shift = false;
            moveInsertionPointHome();
            shift = true;
            moveInsertionPointEnd();
            shift = false;
        }

        /// <summary>
        /// Gets or sets the font of the text box.
        /// </summary>
        public SpriteFont Font
        {
            get
            {
                return inputTextLabel.Font;
            }
            set
            {
                // A new font changes every measured width, so caret and selection pixel positions
                // are recomputed at once.
                inputTextLabel.Font = value;
                updateDrawDependencies();
            }
        }

        /// <summary>
        /// Gets or sets the text of the text box.
        /// </summary>
        public string Text
        {
            get
            {
                return inputTextLabel.Text;
            }
            set
            {
                // Assigning the label's text reaches inputTextLabel_TextChanged when the label
                // raises its event, which rebuilds widths, positions and raises this control's
                // TextChanged.
                inputTextLabel.Text = value;
            }
        }

        /// <summary>
        /// If true, selects all of the text in the text box when the text box gains focus.
        /// </summary>
        public bool SelectAllOnFocus
        {
            get;
            set;
        }

        /// <summary>
        /// Runs when the text box is resized.
        /// </summary>
        private void TextBox_SizeChanged(object sender, EventArgs e)
        {
            inputTextLabel.Width = ClientWidth;
            inputTextLabel.Height = ClientHeight;
        }

        /// <summary>
        /// Runs when a key is pressed.
        /// </summary>
        private void TextBox_KeyDown(object sender, PollingKeyboardEventArgs e)
        {
            if (e.Key == Microsoft.Xna.Framework.Input.Keys.LeftShift || e.Key == Microsoft.Xna.Framework.Input.Keys.RightShift)
            {
                // KeyPress arguments are only matched by key here, so shift state for selection is
                // tracked separately through KeyDown and KeyUp.
                shift = true;
            }
        }
    
        /// <summary>
        /// Runs when a key is released.
        /// </summary>
        private void TextBox_KeyUp(object sender, PollingKeyboardEventArgs e)
        {
            if (e.Key == Microsoft.Xna.Framework.Input.Keys.LeftShift || e.Key == Microsoft.Xna.Framework.Input.Keys.RightShift)
            {
                shift = false;
            }
        }
    
        /// <summary>
        /// Runs when the mouse is released.
        /// </summary>
        private void TextBox_MouseUp(object sender, MouseEventArgs e)
        {
            mouseDown = false;
        }

        /// <summary>
        /// Runs when the mouse is held down.
        /// </summary>
        private void screen_MouseHeldDown(object sender, PollingMouseEventArgs e)
        {
            if (mouseDown)
            {
                // The polling event gives screen coordinates, so the control's absolute position
                // is subtracted to match the control-relative coordinates MouseDown receives.
                int mouseRelX= e.CurrentMouseState.X - (int)GetAbsolutePosition().X;

                int mouseRelY = e.CurrentMouseState.Y - (int)GetAbsolutePosition().Y;

                Point adjMouse = getAdjMouse(new Point(mouseRelX, mouseRelY));

                Point displacedIndex = getDispacedIndex(adjMouse);

                // Only the caret and the selection end move during a drag; the anchor set on
                // MouseDown stays, so the selection grows or shrinks toward the mouse.
                textInsertionPoint = new Point(displacedIndex.X, 0);
                selectionPointEnd = textInsertionPoint;

                // Positions are refreshed before both edge checks, because those checks read
                // caretDisplacementX for the new caret; false tells checkRightExceeded not to add
                // a character width.
                updateDrawDependencies();
                checkLeftExceeded(textInsertionPoint);
                checkRightExceeded(false);
            }
        }

        /// <summary>
        /// Runs when the mouse is pressed.
        /// </summary>
        private void TextBox_MouseDown(object sender, MouseEventArgs e)
        {
            mouseDown = true;
            Point adjMouse = getAdjMouse(new Point(e.X, e.Y));
            Point displacedIndex = getDispacedIndex(adjMouse);
            textInsertionPoint = new Point(displacedIndex.X, 0);
            // A press starts a new empty selection at the clicked index, and it becomes the anchor
            // for dragging.
            selectionPointStart = selectionPointEnd = textInsertionPoint;
            updateDrawDependencies();
        }

        /// <summary>
        /// Gets the text box mouse position without anything messing with it.
        /// </summary>
        private Point getAdjMouse(Point mousePos)
        {
            Point pos = mousePos;
            pos.X += insertionPointHotspotOffset.X;
            // Moves the origin to where text starts: the client area's left edge plus the caret
            // inset. Y is not offset because only X picks the character.
            pos.X += (-client_bounds.X - caretOffsetX);

            // Divides by the control's scale so on-screen pixels map back to unscaled font
            // measurements.
            pos = new Point((int)(pos.X / Scale.X), (int)(pos.Y / Scale.Y));

            return pos;
        }

        /// <summary>
        /// Gets the character index under the given adjusted mouse position.
        /// </summary>
        private Point getDispacedIndex(Point adjMouse)
        {
            Point cur = Point.Zero;

            int stringSoFar = 0;
            int sizeOfStringSoFar = 0;

            string text = inputTextLabel.Text;
            SpriteFont font = inputTextLabel.Font;

            // Walks the characters left to right, and cur.X counts those whose midpoint lies left
            // of the mouse. With 10-pixel characters and an adjusted X of 14, index 0 ends at 10
            // with midpoint 5 and is passed. Index 1 ends at 20 with midpoint 15 and stops the
            // loop, so the caret goes at 1. A click past every midpoint returns Text.Length.
            for (int i = 0; i < charWidths.Length; i++)
            {
                stringSoFar++;
                sizeOfStringSoFar = (int)font.MeasureString(text.Substring(0, stringSoFar)).X;

                // The scroll offset is added so the mouse X is compared in unscrolled text
                // coordinates.
                if (adjMouse.X + caretRightExceededOffsetX <= sizeOfStringSoFar - charWidths[i] / 2)
                {
                    break;
                }

                cur.X++;
            }

            return cur;
        }

        /// <summary>
        /// Runs when a key is pressed.
        /// </summary>
        private void TextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.Key == System.Windows.Forms.Keys.Left)
            {
                decrementInsertionPoint();
            }
            else if (e.Key == System.Windows.Forms.Keys.Right)
            {
                incrementInsertionPoint();
            }
            else if (e.Key == System.Windows.Forms.Keys.Home)
            {
                moveInsertionPointHome();
            }
            else if (e.Key == System.Windows.Forms.Keys.End)
            {
                moveInsertionPointEnd();
            }
            else if (e.Key == System.Windows.Forms.Keys.Back)
            {
                // Backspace removes the selection or the character before the caret. If the text
                // is not scrolled, the label's offset is zeroed, and the left edge check may
                // scroll the text back.
                clearCharsBehind();

                if (caretRightExceededOffsetX <= 0)
                {
                    inputTextLabel.FontOffset = new Vector2(0, 0);
                }

                // Before checkLeftExceeded the index is kept from going below 0; the upper bound
                // is enforced later when updateDrawDependencies clamps the caret.
                int x = textInsertionPoint.X;
                if (x < 0)
                {
                    x = 0;
                }

                checkLeftExceeded(new Point(x, 0));
            }
            else if (e.Key == System.Windows.Forms.Keys.Delete)
            {
                clearCharsAhead();
            }
            else if (char.IsLetterOrDigit(e.KeyChar) || char.IsSeparator(e.KeyChar) || char.IsPunctuation(e.KeyChar) || char.IsSymbol(e.KeyChar))
            {
                int startX = selectionPointStart.X;
                int endX = selectionPointEnd.X;
                int diff = Math.Abs(startX - endX);

                // Typing over a selection first deletes it; clearCharsBehind leaves the caret
                // where the selection started, which is where the new character goes.
                if (diff > 0)
                {
                    clearCharsBehind();
                }

                // This assignment fires the label's TextChanged before the caret advances.
                // charWidths then has the new length and caretDisplacementX still measures the old
                // caret, which is what checkRightExceeded(true) expects.
                inputTextLabel.Text = inputTextLabel.Text.Insert(textInsertionPoint.X, e.KeyChar.ToString());
                textInsertionPoint.X++;
                selectionPointStart.X = selectionPointEnd.X = textInsertionPoint.X;
                checkRightExceeded(true);
            }

            // Every key press ends by refreshing caret and selection pixel positions, including
            // paths whose helpers do not do it themselves.
            updateDrawDependencies();
        }

        /// <summary>
        /// Moves the insertion point (caret) to the end of the field.
        /// </summary>
        private void moveInsertionPointEnd()
        {
            // With shift the anchor stays put and only the moving end jumps, which gives a
            // shift+End selection; without shift the selection collapses at the end.
            textInsertionPoint.X = inputTextLabel.Text.Length;

            if (shift == true)
            {
                selectionPointEnd.X = inputTextLabel.Text.Length;
            }
            else
            {
                selectionPointStart.X = selectionPointEnd.X = textInsertionPoint.X;
            }

            updateDrawDependencies();
            // Positions are refreshed first, so the caret's pixel position already includes every
            // character and no extra width is added.
            checkRightExceeded(false);
        }

        /// <summary>
        /// Moves the insertion point (caret) to the home position (begin) of the field.
        /// </summary>
        private void moveInsertionPointHome()
        {
            // Home mirrors End: shift extends the selection end to 0, otherwise the selection
            // collapses at 0.
            textInsertionPoint.X = 0;

            if (shift == true)
            {
                selectionPointEnd.X = 0;
            }
            else
            {
                selectionPointStart.X = selectionPointEnd.X = textInsertionPoint.X;
            }

            checkLeftExceeded(textInsertionPoint);
        }

        /// <summary>
        /// Increments the insertion point.
        /// </summary>
        private void incrementInsertionPoint()
        {
            // At the end of the text Right does nothing, so the selection cannot be extended past
            // the last character.
            if (textInsertionPoint.X < inputTextLabel.Text.Length)
            {
                textInsertionPoint.X++;

                if (textInsertionPoint.X > inputTextLabel.Text.Length)
                {
                    textInsertionPoint.X = inputTextLabel.Text.Length;
                }

                if (shift == true)
                {
                    selectionPointEnd.X++;

                    if (selectionPointEnd.X > inputTextLabel.Text.Length)
                    {
                        selectionPointEnd.X = inputTextLabel.Text.Length;
                    }
                }
                else
                {
                    selectionPointStart.X = selectionPointEnd.X = textInsertionPoint.X;
                }

                // Passing true adds the width of the character just stepped over, because
                // caretDisplacementX still measures the caret's previous position here.
                checkRightExceeded(true);
            }
        }

        /// <summary>
        /// Decrements the insertion point.
        /// </summary>
        private void decrementInsertionPoint()
        {
            // At index 0 Left does nothing; otherwise the caret steps back one character and the
            // selection either extends or collapses.
            if (textInsertionPoint.X > 0)
            {
                textInsertionPoint.X--;

                if (textInsertionPoint.X < 0)
                {
                    textInsertionPoint.X = 0;
                }

                if (shift == true)
                {
                    selectionPointEnd.X--;
                    if (selectionPointEnd.X < 0)
                    {
                        selectionPointEnd.X = 0;
                    }
                }
                else
                {
                    selectionPointStart.X = selectionPointEnd.X = textInsertionPoint.X;
                }

                // The caret's pixel position is recomputed first, so the left check sees the new
                // caret.
                updateDrawDependencies();
                checkLeftExceeded(textInsertionPoint);
            }
        }

        /// <summary>
        /// Checks if the left side of the text box has triggered and passes the check off to the necessary method.
        /// </summary>
        private void checkLeftExceeded(Point textInsertionPoint)
        {
            // The caret's pixel position relative to where text starts.
            int caretPosX = caretDisplacementX - caretStartPoint.X - caretOffsetX;
            int textLeftX = (int)inputTextLabel.Font.MeasureString(inputTextLabel.Text).X;
            // Combines the client width with the caret start and inset into a threshold that
            // decides, with the full text width, when scrolling left applies.
            int offsetX = ClientWidth - (caretStartPoint.X + caretOffsetX) * 2 - 2 - caretStartPoint.X - caretOffsetX - 1;

            // Scrolls only when the caret sits left of the region already scrolled past, which is
            // compared to the label's current FontOffset.
            if (caretPosX < textLeftX - offsetX && caretPosX < Math.Abs(inputTextLabel.FontOffset.X - 1))
            {
                int offsetXWithDrag = -(caretDisplacementX - caretStartPoint.X - caretOffsetX);
                int prevCharWidth = 0;
                int charWidthCount = charWidths.Length;

                if (textInsertionPoint.X - 1 >= charWidthCount)
                {
                    prevCharWidth = charWidths[textInsertionPoint.X];
                }

                offsetXWithDrag = -caretDisplacementX;

                // Scrolls the text so the caret lands at the left edge, and records the same
                // amount for caret drawing, selection drawing and hit testing.
                inputTextLabel.FontOffset = new Vector2(offsetXWithDrag + prevCharWidth, 0);

                caretRightExceededOffsetX = caretDisplacementX - prevCharWidth;
                selectionRightExceededOffsetX = caretDisplacementX - prevCharWidth;
            }

            // Compares the caret's character index to a tenth of the scaled width. At width 200
            // and scale 1 the limit is 20, so a caret at index 20 or less removes all scrolling.
            if (textInsertionPoint.X <= Width * Scale.X / 10.0f)
            {
                inputTextLabel.FontOffset = new Vector2(0, 0);
                caretRightExceededOffsetX = 0;
                selectionRightExceededOffsetX = 0;
            }
        }

        /// <summary>
        /// Checks if the right side of the text box has triggered and passes the check off to the necessary method.
        /// </summary>
        private void checkRightExceeded(bool incremental)
        {
            // At index 0 the caret is at the text's start and never needs a right scroll, and
            // charWidths[X - 1] would not exist.
            if (textInsertionPoint.X > 0)
            {
                int rightSideOffsetX = 0;

                if (incremental == true)
                {
                    // How far the caret would pass the visible right edge. For example, with a
                    // client width of 198 and 3 for start plus inset, the edge is at 195. A caret
                    // at 190 stepping over an 8-pixel character gives 3, so the text scrolls 3
                    // pixels left.
                    rightSideOffsetX = caretDisplacementX + charWidths[textInsertionPoint.X - 1] - (ClientWidth - (caretStartPoint.X + caretOffsetX));
                }
                else
                {
                    rightSideOffsetX = caretDisplacementX - (ClientWidth - (caretStartPoint.X + caretOffsetX));
                }

                // Applies the scroll only when the overflow is positive and the label is not
                // already scrolled to within 10 pixels of that point.
                if (rightSideOffsetX > 0 && inputTextLabel.FontOffset.X > -rightSideOffsetX - 10)
                {
                    inputTextLabel.FontOffset = new Vector2(-rightSideOffsetX, 0);
                    caretRightExceededOffsetX = rightSideOffsetX;
                    selectionRightExceededOffsetX = rightSideOffsetX;
                }
            }
        }

        /// <summary>
        /// Clears the character ahead of the caret or the selected text, if any.
        /// </summary>
        private void clearCharsAhead()
        {
            // diff gives the selection direction: positive when the anchor is right of the moving
            // end, negative when it is left, 0 when nothing is selected.
            int startX = selectionPointStart.X;
            int endX = selectionPointEnd.X;
            int diff = startX - endX;
            int charCountToRemove = Math.Abs(startX - endX);
            int textLength = inputTextLabel.Text.Length;

            // Delete at the end of the text with no selection does nothing.
            if (textInsertionPoint.X < textLength || diff != 0)
            {
                if (charCountToRemove == 0)
                {
                    inputTextLabel.Text = inputTextLabel.Text.Remove(textInsertionPoint.X, 1);
                }

                if (diff > 0)
                {
                    // When the anchor is on the right, the caret is at the selection's left end,
                    // so the removal starts at the caret.
                    inputTextLabel.Text = inputTextLabel.Text.Remove(textInsertionPoint.X, charCountToRemove);
                }

                if (diff < 0)
                {
                    // When the anchor is on the left, the caret is at the right end, so the start
                    // is caret plus the negative diff. For "hello" with anchor 1 and caret 4, diff
                    // is -3, Remove(1, 3) leaves "ho" and the caret moves to 1.
                    inputTextLabel.Text = inputTextLabel.Text.Remove(diff + textInsertionPoint.X, charCountToRemove);
                }

                if (diff < 0)
                {
                    textInsertionPoint.X = startX;
                }
                else if (diff > 0)
                {
                    textInsertionPoint.X = endX;
                }

                // After deleting, the selection collapses onto the caret, which the lines above
                // put at the lower of the two old selection indices.
                selectionPointStart.X = selectionPointEnd.X = textInsertionPoint.X;
            }
        }

        /// <summary>
        /// Clears the character behind the caret or the selected text, if any.
        /// </summary>
        private void clearCharsBehind()
        {
            int startX = selectionPointStart.X;
            int endX = selectionPointEnd.X;
            int diff = startX - endX;
            int charCountToRemove = Math.Abs(startX - endX);

            if (textInsertionPoint.X > 0 || diff != 0)
            {
                // Computed before removal: when the caret was at the text's end it is not moved
                // here. updateDrawDependencies then clamps it to the shorter text, so "abc" with
                // the caret at 3 becomes "ab" with the caret at 2.
                bool canAdjustInsertionPoint = textInsertionPoint.X != inputTextLabel.Text.Length;

                if (diff > 0)
                {
                    inputTextLabel.Text = inputTextLabel.Text.Remove(textInsertionPoint.X, charCountToRemove);
                }
                else if (diff < 0)
                {
                    inputTextLabel.Text = inputTextLabel.Text.Remove(diff + textInsertionPoint.X, charCountToRemove);
                }
                else
                {
                    // With no selection, Backspace removes the character just before the caret.
                    inputTextLabel.Text = inputTextLabel.Text.Remove(textInsertionPoint.X - 1, 1);
                }

                if (canAdjustInsertionPoint)
                {
                    if (diff < 0)
                    {
                        textInsertionPoint.X = startX;
                    }
                    else if (diff > 0)
                    {
                        textInsertionPoint.X = endX;
                    }
                    else
                    {
                        // Here diff is 0, so this steps the caret back by exactly one.
                        textInsertionPoint.X -= (1 - diff);
                    }
                }

                selectionPointStart.X = selectionPointEnd.X = textInsertionPoint.X;
            }
        }

        /// <summary>
        /// Runs when the mouse leaves the control.
        /// </summary>
        private void TextBox_MouseLeave(object sender, EventArgs e)
        {
            FlexApp.WindowsForm.Cursor = Cursors.Default;
            // Clears the hotspot shift so hit testing outside the hover state uses the raw mouse
            // position.
            insertionPointHotspotOffset = Point.Zero;
        }

        /// <summary>
        /// Runs when the mouse moves around on the control.
        /// </summary>
        private void TextBox_MouseMove(object sender, PollingMouseEventArgs e)
        {
            if (mouseEntered == true)
            {
                FlexApp.WindowsForm.Cursor = Cursors.IBeam;
                // Shifts hit-testing by a fraction of the I-beam cursor so clicks line up with its
                // visual hotspot. The result uses integer division; a hot spot at X 0 gives no shift.
                insertionPointHotspotOffset = new Point(Cursors.IBeam.HotSpot.X == 0 ? 0 : Cursors.IBeam.Size.Width / Cursors.IBeam.HotSpot.X / 2, 0);
            }
        }

        /// <summary>
        /// Runs when text changes on the Label.
        /// </summary>
        private void inputTextLabel_TextChanged(object sender, EventArgs e)
        {
            // The widths array is resized before positions are recomputed, which write one width
            // per character; then this control's TextChanged is raised.
            initCharWidths();
            updateDrawDependencies();
            OnTextChanged(e);
        }

        /// <summary>
        /// Initializes variable widths for characters.
        /// </summary>
        private void initCharWidths()
        {
            charWidths = new int[inputTextLabel.Text.Length];
        }

        /// <summary>
        /// Returns or sets the distance the text should be moved horizontally. Defaults to 0.
        /// </summary>
        public Vector2 TextOffset
        {
            get
            {
                // The label's position is added to the caret and selection X at paint time, so
                // moving it keeps both overlays aligned with the text.
                return inputTextLabel.Position;
            }
            set
            {
                inputTextLabel.Position = value;
            }
        }

        /// <summary>
        /// Updates draw dependencies such as caret/selection positions.
        /// </summary>
        private void updateDrawDependencies()
        {
            // Rebuilds the caret origin from the current client bounds each time, so frame or size
            // changes are picked up.
            caretStartPoint = Point.Zero;
            caretStartPoint.X += client_bounds.X;
            caretStartPoint.Y += client_bounds.Y;
            caretWidth = 1;
            // Caret height follows the font's line height, measured with a capital T, less the top
            // inset and 2 pixels.
            caretHeight = (int)inputTextLabel.Font.MeasureString("T").Y - caretStartPoint.Y - 2;

            string text = inputTextLabel.Text;
            SpriteFont font = inputTextLabel.Font;
            int i;
            for (i = 0; i < text.Length; i++)
            {
                charWidths[i] = (int)font.MeasureString(text[i] + "").X;
            }

            // Clamps the caret into 0..Text.Length, which also fixes values set through
            // TextInsertionPoint or left over after deletions.
            if (textInsertionPoint.X < 0)
            {
                textInsertionPoint.X = 0;
            }

            if (textInsertionPoint.X > text.Length)
            {
                textInsertionPoint.X = text.Length;
            }

            StringBuilder str = new StringBuilder();
            // Collects the characters before the caret, in reverse order, and measures them as the
            // caret's pixel distance from the text start. With three 7-pixel characters and the
            // caret at 2, the result is 14.
            for (i = textInsertionPoint.X - 1; i >= 0; i--)
            {
                str.Append(text[i]);
            }

            caretDisplacementX = (int)inputTextLabel.Font.MeasureString(str.ToString()).X;

            // The selection points are copied and clamped here only for measuring; the stored
            // indices are left unchanged.
            Point startPointCpy = new Point(selectionPointStart.X, selectionPointStart.Y);
            Point endPointCpy = new Point(selectionPointEnd.X, selectionPointEnd.Y);

            if (startPointCpy.X < 0)
            {
                startPointCpy.X = 0;
            }

            if (startPointCpy.X > text.Length)
            {
                startPointCpy.X = text.Length;
            }

            if (endPointCpy.X < 0)
            {
                endPointCpy.X = 0;
            }

            if (endPointCpy.X > text.Length)
            {
                endPointCpy.X = text.Length;
            }

            int tempX;
            // Orders the copies so the measurement runs from the lower index to the higher one,
            // whichever way the selection was made.
            if (endPointCpy.X < startPointCpy.X)
            {
                tempX = startPointCpy.X;
                startPointCpy.X = endPointCpy.X;
                endPointCpy.X = tempX;
            }

            selectionDisplacementX = 0;

            str.Clear();
            for (i = 0; i <= startPointCpy.X - 1; i++)
            {
                str.Append(text[i]);
            }

            // Pixel offset of the selection's left end from the text start.
            selectionDisplacementX = (int)inputTextLabel.Font.MeasureString(str.ToString()).X;

            selectionWidth = 0;

            str.Clear();
            for (i = startPointCpy.X; i <= endPointCpy.X - 1; i++)
            {
                str.Append(text[i]);
            }

            // Pixel width of the selected characters; 0 when nothing is selected.
            selectionWidth = (int)inputTextLabel.Font.MeasureString(str.ToString()).X;

            // Both draw points start at the client origin plus the inset, add the measured offset
            // and subtract the scroll offset, so they follow the scrolled text.
            caretDrawPoint = new Point(caretStartPoint.X + caretOffsetX + caretDisplacementX - caretRightExceededOffsetX,
                                       caretStartPoint.Y + caretOffsetY);

            selectionDrawPoint = new Point(caretStartPoint.X + caretOffsetX + selectionDisplacementX - selectionRightExceededOffsetX,
                                           caretStartPoint.Y + caretOffsetY + selectionPointStart.Y);

            selectionVisualPoint = selectionDrawPoint;
            selectionVisualWidth = selectionWidth;

            // When scrolling pushes the selection's start left of the text area, the highlight is
            // moved right and narrowed by the same amount, so it never draws over the frame.
            if (selectionWidth > 0 && selectionDrawPoint.X < caretStartPoint.X + caretOffsetX)
            {
                int startDiff = caretStartPoint.X + caretOffsetX - selectionDrawPoint.X;
                selectionVisualPoint.X += startDiff;
                selectionVisualWidth -= startDiff;
            }

            int endDiff;
            // For a selection made leftward that runs past the right side, the highlight width is
            // cut by how far its end passes ClientWidth.
            if (selectionWidth > 0 && selectionPointEnd.X < selectionPointStart.X && selectionDrawPoint.X + selectionWidth > ClientWidth - (caretStartPoint.X + caretOffsetX) * 2)
            {
                endDiff = (selectionDrawPoint.X + selectionWidth) - ClientWidth;
                selectionVisualWidth -= endDiff;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the text insertion point (caret) on the field. This property automatically corrects itself during draw time.
        /// </summary>
        public Point TextInsertionPoint
        {
            get
            {
                return textInsertionPoint;
            }
            set
            {
                // The setter stores the value as given; it is clamped and converted to pixels only
                // the next time updateDrawDependencies runs.
                textInsertionPoint = value;
            }
        }

        /// <summary>
        /// Gets or sets the Y offset for the caret.
        /// </summary>
        public int CaretYOffset
        {
            get;
            set;
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Updates the TextBox.
        /// </summary>
        /// <param name="gameTime">An object containing snapshot of timing values.</param>
        internal override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Counts update calls, not elapsed time, so the blink rate depends on how often Update
            // runs.
            currentCaretBlink++;
            if (currentCaretBlink > caretBlinkDelay)
            {
                caretBlinkOn = !caretBlinkOn;
                currentCaretBlink = 0;
            }
        }

        /// <summary>
        /// Draws the background of the TextBox.
        /// </summary>
        /// <param name="e">An object containing draw event arguments.</param>
        protected internal override void OnPaintBackground(PaintEventArgs e)
        {
            // The highlight is drawn only while the control has focus; with no selection its width
            // is 0.
            if (Focused == true)
            {
                e.Renderer2D.BeginRendering();

                // Label position and CaretYOffset are added here, at paint time, on top of the
                // precomputed selection rectangle.
                e.Renderer2D.RenderSetDestinationRectangle(new Rectangle((int)(selectionVisualPoint.X + inputTextLabel.Position.X),
                                                                         selectionVisualPoint.Y + CaretYOffset,
                                                                         selectionVisualWidth,
                                                                         caretHeight));
                e.Renderer2D.RenderSetTint(new FlexColor(200, 200, 255));
                e.Renderer2D.RenderTexture(Textures.WhiteFillTexture);

                e.Renderer2D.End();
            }

            base.OnPaintBackground(e);
        }

        /// <summary>
        /// Draws the TextBox.
        /// </summary>
        /// <param name="e">An object containing draw event arguments.</param>
        protected internal override void OnPaint(PaintEventArgs e)
        {
            // The caret is drawn only in the blink's on phase, and only when this control and its
            // parent are focused and the screen's input focus is this text box.
            if (caretBlinkOn && Focused && Parent.Focused && MyScreen.inputFocusControl == this)
            {
                e.Renderer2D.BeginRendering();

                e.Renderer2D.RenderSetDestinationRectangle(new Rectangle((int)(caretDrawPoint.X + inputTextLabel.Position.X),
                                                                         caretDrawPoint.Y + CaretYOffset,
                                                                         caretWidth,
                                                                         caretHeight));
                e.Renderer2D.RenderSetTint(new FlexColor(50, 50, 50));
                e.Renderer2D.RenderTexture(Textures.WhiteFillTexture);

                e.Renderer2D.End();
            }

            base.OnPaint(e);
        }

        #endregion

        #region Events

        /// <summary>
        /// Occurs when the value of the Text property changes.
        /// </summary>
        public event EventHandler TextChanged;

        /// <summary>
        /// Runs when a text changed event is fired.
        /// </summary>
        protected virtual void OnTextChanged(EventArgs e)
        {
            // Copies the delegate before the null check so that a handler removed between the
            // check and the call cannot leave it null.
            var handler = TextChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        #endregion
    }
}
