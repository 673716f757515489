/*
 * Static helpers: a single-slot save and restore of the graphics device's scissor rectangle around
 * a viewport-clipped replacement, rectangle scaling, transforming, normalizing and hit testing,
 * and translation of keyboard messages into KeyPressEventArgs. SetValidScissorRectangle records
 * the device's current rectangle in static fields that RestorePreviousScissorRectangle puts back,
 * so a Set followed by a Restore returns the device to where it was. The rectangle helpers work on
 * XNA's value-type Rectangle and return new values. DecodeAndDispatchKeyPress maps a key plus
 * Shift and Caps Lock state to a character, or to a Keys value for keys without one, and makes one
 * OnKeyPress call per message.
 */
using System;
using System.Windows.Forms;
using FlexNA.Framework.Application.Interactive;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FlexNA.Framework
{
    public static class FlexMethods
    {
        /// <summary>
        /// One static slot shared by every caller and every device, holding the scissor rectangle
        /// that was on the device when SetValidScissorRectangle last ran; a second Set before a
        /// Restore replaces it with whatever the device has at that point.
        /// </summary>
        private static Rectangle savedScissorRect = Rectangle.Empty;
        /// <summary>
        /// Tells RestorePreviousScissorRectangle whether savedScissorRect holds a value it has not
        /// yet put back.
        /// </summary>
        private static bool isSavedRectSet = false;
        
        public static void SetValidScissorRectangle(GraphicsDevice device, Microsoft.Xna.Framework.Rectangle inputRect)
        {
            // Saving happens before any early return, so a Restore is armed even when the device
            // rectangle ends up unchanged.
            savedScissorRect = device.ScissorRectangle;
            isSavedRectSet = true;
            
            int checkedX = inputRect.Left;
            int checkedY = inputRect.Top;
            
            // Negative sizes become their absolute value while X and Y stay at Left and Top, so
            // width -50 at X 100 is treated as 100 to 150, not 50 to 100.
            int checkedWidth = Math.Abs(inputRect.Width);
            int checkedHeight = Math.Abs(inputRect.Height);
            
            // A rectangle starting past the right or bottom edge leaves the scissor as it was
            // instead of setting an empty one; a start exactly on the edge passes and is clamped
            // to zero size below.
            if (checkedX > device.Viewport.Width)
                return;
            
            if (checkedY > device.Viewport.Height)
                return;
            
            // Pulls an off-screen left edge back to 0 and shrinks the width by the overhang: X -10
            // with width 50 becomes X 0 with width 40.
            if (checkedX < 0)
            {
                checkedWidth += checkedX;
                checkedX = 0;
            }
            
            if (checkedY < 0)
            {
                checkedHeight += checkedY;
                checkedY = 0;
            }
            
            // If the overhang exceeded the size, as with X -80 and width 50, the width would be
            // -30 at this point and is floored to 0.
            if (checkedWidth < 0)
                checkedWidth = 0;
                
            if (checkedHeight < 0)
                checkedHeight = 0;
                
            // Trims the far edge to the viewport: X 700 with width 200 in an 800-wide viewport
            // gives width 100.
            if (checkedX + checkedWidth > device.Viewport.Width)
                checkedWidth = device.Viewport.Width - checkedX;
                
            if (checkedY + checkedHeight > device.Viewport.Height)
                checkedHeight = device.Viewport.Height - checkedY;
            
            Rectangle outputRect = new Rectangle(checkedX, checkedY, checkedWidth, checkedHeight);

            // Only the viewport's Width and Height are compared above, not its X and Y offset.
            device.ScissorRectangle = outputRect;
        }
        
        /// <summary>
        /// Puts back the rectangle saved by the last SetValidScissorRectangle and clears the flag,
        /// so a second call without a new save does nothing.
        /// </summary>
        public static void RestorePreviousScissorRectangle(GraphicsDevice device)
        {
            if (isSavedRectSet)
            {
                device.ScissorRectangle = savedScissorRect;
                isSavedRectSet = false;
            }
        }
        
        public static Rectangle GetScaledRectangle(Rectangle source, Vector2 scale, Vector2 origin)
        {
            // Uses the rectangle's top-left corner as the position and delegates to the float
            // overload.
            return GetScaledRectangle(new Vector2(source.X, source.Y), source.Width, source.Height, scale, origin);
        }
        
        /// <summary>
        /// Shifts the position back by the origin scaled by scale, then scales the size; the
        /// position itself is not scaled. Position (100,50), origin (10,10), scale (2,2) and size
        /// 20x30 give X 80, Y 30, 40x60.
        /// </summary>
        public static Rectangle GetScaledRectangle(Vector2 position, float width, float height, Vector2 scale, Vector2 origin)
        {
            Rectangle result;
            
            // The int casts truncate toward zero, so 12.9 becomes 12 and -0.5 becomes 0.
            result.X = (int)(position.X - origin.X * scale.X);
            result.Y = (int)(position.Y - origin.Y * scale.Y);
            // A negative scale yields a negative width or height, which this method leaves as is.
            result.Width = (int)(width * scale.X);
            result.Height = (int)(height * scale.Y);
            
            return result;
        }
        
        /// <summary>
        /// Moves the top-left corner through the whole matrix but sizes the result by the diagonal
        /// terms M11 and M22 alone, so translation and scale carry over while rotation or skew only
        /// move the corner.
        /// </summary>
        public static Rectangle GetTransformedRectangle(Rectangle source, Matrix transform, bool normalize = true)
        {
            Rectangle result = source;
            // A matrix that scales by 2 and then translates by (5,0) maps rectangle (10,10,20,20)
            // to corner (25,20) with size 40x40.
            Vector2 points = Vector2.Transform(new Vector2(result.X, result.Y), transform);
            
            result.X = (int)points.X;
            result.Y = (int)points.Y;
            result.Width = (int)(result.Width * transform.M11);
            result.Height = (int)(result.Height * transform.M22);
            
            // A mirroring matrix with negative M11 or M22 yields negative sizes; normalizing flips
            // them so X and Y name the top-left again.
            if (normalize)
                result = GetNormalizedRectangle(result);
            
            return result;
        }
        
        /// <summary>
        /// Rectangle is a value type, so the parameter is a copy and the caller's rectangle is not
        /// changed.
        /// </summary>
        public static Rectangle GetNormalizedRectangle(Rectangle inputRect)
        {
            if (inputRect.Width < 0)
            {
                // Moves the origin to the far corner before taking the absolute size: X 30 with
                // width -10 becomes X 20 with width 10, covering the same span.
                inputRect.X = inputRect.X + inputRect.Width;
                inputRect.Width = Math.Abs(inputRect.Width);
            }
            if (inputRect.Height < 0)
            {
                inputRect.Y = inputRect.Y + inputRect.Height;
                inputRect.Height = Math.Abs(inputRect.Height);
            }
            return inputRect;
        }
        
        /// <summary>
        /// A zero or negative size makes Right no greater than Left, or Bottom no greater than Top,
        /// so no point lies within.
        /// </summary>
        public static Boolean IsPointWithin(Rectangle rect, Point point)
        {
            // Right and Bottom are exclusive, as in Rectangle.Contains.
            if (
                (point.X >= rect.Left && point.X < rect.Right)
                &&
                (point.Y >= rect.Top && point.Y < rect.Bottom)
                )
            {
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Turns one Windows Forms key message into one OnKeyPress call on eventObject: printable
        /// keys carry KeyChar, cursor and editing keys carry a placeholder KeyChar plus Key, and
        /// any other key carries only Key.
        /// </summary>
        internal static void DecodeAndDispatchKeyPress(WindowsKeyboardEventMessage message, IFlexAppEvents eventObject)
        {
            char keyChar;
            // The Windows Forms Keys values A to Z and Space equal the character codes of 'A' to
            // 'Z' and ' ', so converting the value gives the character directly.
            if (message.Key >= Keys.A && message.Key <= Keys.Z || message.Key == Keys.Space)
            {

                // Keys.A gives 'A', lowered to 'a'; ToLower and ToUpper leave the space unchanged.
                keyChar = char.ToLower(Convert.ToChar(message.Key));
                // Shift or Caps Lock gives an uppercase letter, and both together also give
                // uppercase; IsKeyLocked(Keys.Capital) reads the Caps Lock toggle.
                if (message.Shift || Control.IsKeyLocked(Keys.Capital))
                    keyChar = char.ToUpper(keyChar);
                
                // The one-argument constructor leaves Shift false in the event even when Shift was
                // held, so the letter's case is the only trace of it.
                var e = new Application.Interactive.Controls.KeyPressEventArgs(keyChar);
                eventObject.OnKeyPress(e);
                return;
            }

            // Digit-row and punctuation cases pick the shifted symbol of a US keyboard layout and
            // pass Shift on; numeric keypad cases ignore Shift.
            switch (message.Key)
            {
                // Shift+0 gives ')' and 0 alone gives '0'; D1 to D9 below follow the same pattern,
                // shifted to '!', '@', '#', '$', '%', '^', '&', '*' and '('.
                case Keys.D0:
                    if (message.Shift)
                    {
                        var e = new Application.Interactive.Controls.KeyPressEventArgs(')', message.Shift);
                        eventObject.OnKeyPress(e);
                        return;
                    }
                    else
                    {
                        var e = new Application.Interactive.Controls.KeyPressEventArgs('0', message.Shift);
                        eventObject.OnKeyPress(e);
                        return;
                    }
                case Keys.D1:
                    if (message.Shift)
                    {
                        var e = new Application.Interactive.Controls.KeyPressEventArgs('!', message.Shift);
                        eventObject.OnKeyPress(e);
                        return;
                    }
                    else
                    {
                        var e = new Application.Interactive.Controls.KeyPressEventArgs('1', message.Shift);
                        eventObject.OnKeyPress(e);
                        return;
                    }
                case Keys.D2:
                    if (message.Shift)
                    {
                        var e = new Application.Interactive.Controls.KeyPressEventArgs('@', message.Shift);
                        eventObject.OnKeyPress(e);
                        return;
                    }
                    else
                    {
                        var e = new Application.Interactive.Controls.KeyPressEventArgs('2', message.Shift);
                        eventObject.OnKeyPress(e);
                        return;
                    }
                case Keys.D3:
                    if (message.Shift)
                    {
                        var e = new Application.Interactive.Controls.KeyPressEventArgs('#', message.Shift);
                        eventObject.OnKeyPress(e);
                        return;
                    }
                    else
                    {
                        var e = new Application.Interactive.Controls.KeyPressEventArgs('3', message.Shift);
                        eventObject.OnKeyPress(e);
                        return;
                    }
                case Keys.D4:
                    if (message.Shift)
                    {
                        var e = new Application.Interactive.Controls.KeyPressEventArgs('$', message.Shift);
                        eventObject.OnKeyPress(e);
                        return;
                    }
                    else
                    {
                        var e = new Application.Interactive.Controls.KeyPressEventArgs('4', message.Shift);
                        eventObject.OnKeyPress(e);
                        return;
                    }
                case Keys.D5:
                    if (message.Shift)
                    {
                        var e = new Application.Interactive.Controls.KeyPressEventArgs('%', message.Shift);
                        eventObject.OnKeyPress(e);
                        return;
                    }
                    else
                    {
                        var e = new Application.Interactive.Controls.KeyPressEventArgs('5', message.Shift);
                        eventObject.OnKeyPress(e);
                        return;
                    }
                case Keys.D6:
                    if (message.Shift)
                    {
                        var e = new Application.Interactive.Controls.KeyPressEventArgs('^', message.Shift);
                        eventObject.OnKeyPress(e);
                        return;
                    }
                    else
                    {
                        var e = new Application.Interactive.Controls.KeyPressEventArgs('6', message.Shift);
                        eventObject.OnKeyPress(e);
                        return;
                    }
                case Keys.D7:
                    if (message.Shift)
                    {
                        var e = new Application.Interactive.Controls.KeyPressEventArgs('&', message.Shift);
                        eventObject.OnKeyPress(e);
                        return;
                    }
                    else
                    {
                        var e = new Application.Interactive.Controls.KeyPressEventArgs('7', message.Shift);
                        eventObject.OnKeyPress(e);
                        return;
                    }
                case Keys.D8:
                    if (message.Shift)
                    {
                        var e = new Application.Interactive.Controls.KeyPressEventArgs('*', message.Shift);
                        eventObject.OnKeyPress(e);
                        return;
                    }
                    else
                    {
                        var e = new Application.Interactive.Controls.KeyPressEventArgs('8', message.Shift);
                        eventObject.OnKeyPress(e);
                        return;
                    }
                case Keys.D9:
                    if (message.Shift)
                    {
                        var e = new Application.Interactive.Controls.KeyPressEventArgs('(', message.Shift);
                        eventObject.OnKeyPress(e);
                        return ;
                    }
                    else
                    {
                        var e = new Application.Interactive.Controls.KeyPressEventArgs('9', message.Shift);
                        eventObject.OnKeyPress(e);
                        return;
                    }
                // Keypad operator keys map to one fixed character whatever the Shift state, and
                // the event's Shift stays false.
                case Keys.Add:
                    
                    {
                        var e = new Application.Interactive.Controls.KeyPressEventArgs('+');
                        eventObject.OnKeyPress(e);
                        return ;
                    }
                case Keys.Multiply:
                    
                    {
                        var e = new Application.Interactive.Controls.KeyPressEventArgs('*');
                        eventObject.OnKeyPress(e);
                        return ;
                    }
                case Keys.Divide:
                    
                    {
                        var e = new Application.Interactive.Controls.KeyPressEventArgs('/');
                        eventObject.OnKeyPress(e);
                        return;
                    }
                case Keys.Subtract:
                    
                    {
                        var e = new Application.Interactive.Controls.KeyPressEventArgs('-');
                        eventObject.OnKeyPress(e);
                        return ;
                    }
                case Keys.Decimal:
                    
                    {
                        var e = new Application.Interactive.Controls.KeyPressEventArgs('.');
                        eventObject.OnKeyPress(e);
                        return ;
                    }
                case Keys.NumPad0:
                case Keys.NumPad1:
                case Keys.NumPad2:
                case Keys.NumPad3:
                case Keys.NumPad4:
                case Keys.NumPad5:
                case Keys.NumPad6:
                case Keys.NumPad7:
                case Keys.NumPad8:
                case Keys.NumPad9:
                    {
                        // The character is the last letter of the enum name, so NumPad7, named
                        // "NumPad7", gives '7'.
                        char numChar = (message.Key.ToString())[(message.Key.ToString().Length) - 1];
                        var e = new Application.Interactive.Controls.KeyPressEventArgs(numChar);
                        eventObject.OnKeyPress(e);
                        return;
                    }
                // The Oem cases pair an unshifted and a shifted character the same way the digit
                // row does, and pass Shift on.
                case Keys.OemCloseBrackets:
                    if (message.Shift)
                    {
                        var e = new Application.Interactive.Controls.KeyPressEventArgs('}', message.Shift);
                        eventObject.OnKeyPress(e);
                        return;
                    }
                    else
                    {

                        var e = new Application.Interactive.Controls.KeyPressEventArgs(']', message.Shift);
                        eventObject.OnKeyPress(e);
                        return;
                    }
                case Keys.Oemcomma:
                    if (message.Shift)
                    {
                        var e = new Application.Interactive.Controls.KeyPressEventArgs('<', message.Shift);
                        eventObject.OnKeyPress(e);
                        return;
                    }
                    else
                    {
                        var e = new Application.Interactive.Controls.KeyPressEventArgs(',', message.Shift);
                        eventObject.OnKeyPress(e);
                        return;
                    }
                // OemMinus gives '-' just as Keys.Subtract does, but with Shift it gives '_' and
                // its event carries the Shift state.
                case Keys.OemMinus:
                    if (message.Shift)
                    {
                        var e = new Application.Interactive.Controls.KeyPressEventArgs('_', message.Shift);
                        eventObject.OnKeyPress(e);
                        return;
                    }
                    else
                    {
                        var e = new Application.Interactive.Controls.KeyPressEventArgs('-', message.Shift);
                        eventObject.OnKeyPress(e);
                        return;
                    }
                case Keys.OemOpenBrackets:
                    if (message.Shift)
                    {
                        var e = new Application.Interactive.Controls.KeyPressEventArgs('{', message.Shift);
                        eventObject.OnKeyPress(e);
                        return;
                    }
                    else
                    {
                        var e = new Application.Interactive.Controls.KeyPressEventArgs('[', message.Shift);
                        eventObject.OnKeyPress(e);
                        return;
                    }
                case Keys.OemPeriod:
                    if (message.Shift)
                    {
                        var e = new Application.Interactive.Controls.KeyPressEventArgs('>', message.Shift);
                        eventObject.OnKeyPress(e);
                        return;
                    }
                    else
                    {
                        var e = new Application.Interactive.Controls.KeyPressEventArgs('.', message.Shift);
                        eventObject.OnKeyPress(e);
                        return;
                    }
                // OemPipe is the backslash key: a backslash unshifted, '|' shifted.
                case Keys.OemPipe:
                    if (message.Shift)
                    {
                        var e = new Application.Interactive.Controls.KeyPressEventArgs('|', message.Shift);
                        eventObject.OnKeyPress(e);
                        return;
                    }
                    else
                    {
                        var e = new Application.Interactive.Controls.KeyPressEventArgs('\\', message.Shift);
                        eventObject.OnKeyPress(e);
                        return;
                    }
                // The plus key types '=' unshifted; '+' needs Shift.
                case Keys.Oemplus:
                    if (message.Shift)
                    {
                        var e = new Application.Interactive.Controls.KeyPressEventArgs('+', message.Shift);
                        eventObject.OnKeyPress(e);
                        return;
                    }
                    else
                    {
                        var e = new Application.Interactive.Controls.KeyPressEventArgs('=', message.Shift);
                        eventObject.OnKeyPress(e);
                        return ;
                    }
                case Keys.OemQuestion:
                    if (message.Shift)
                    {
                        var e = new Application.Interactive.Controls.KeyPressEventArgs('?', message.Shift);
                        eventObject.OnKeyPress(e);
                        return ;
                    }
                    else
                    {
                        var e = new Application.Interactive.Controls.KeyPressEventArgs('/', message.Shift);
                        eventObject.OnKeyPress(e);
                        return ;
                    }
                case Keys.OemQuotes:
                    if (message.Shift)
                    {
                        var e = new Application.Interactive.Controls.KeyPressEventArgs('"', message.Shift);
                        eventObject.OnKeyPress(e);
                        return;
                    }
                    else
                    {
                        var e = new Application.Interactive.Controls.KeyPressEventArgs('\'', message.Shift);
                        eventObject.OnKeyPress(e);
                        return;
                    }
                case Keys.OemSemicolon:
                    if (message.Shift)
                    {
                        var e = new Application.Interactive.Controls.KeyPressEventArgs(':', message.Shift);
                        eventObject.OnKeyPress(e);
                        return ;
                    }
                    else
                    {
                        var e = new Application.Interactive.Controls.KeyPressEventArgs(';', message.Shift);
                        eventObject.OnKeyPress(e);
                        return;
                    }
                case Keys.Oemtilde:
                    if (message.Shift)
                    {
                        var e = new Application.Interactive.Controls.KeyPressEventArgs('~', message.Shift);
                        eventObject.OnKeyPress(e);
                        return;
                    }
                    else
                    {
                        var e = new Application.Interactive.Controls.KeyPressEventArgs('`', message.Shift);
                        eventObject.OnKeyPress(e);
                        return ;
                    }
                // Backspace sends '\b' with Key also set to Keys.Back, and leaves Shift false.
                case Keys.Back:
                    var backspaceMessage = new Application.Interactive.Controls.KeyPressEventArgs('\b');
                    backspaceMessage.Key = Keys.Back;
                    eventObject.OnKeyPress(backspaceMessage);
                    break;
                // Cursor and editing keys send a space as KeyChar along with the real Key, so a
                // handler must check Key to tell them from the space bar, whose event leaves Key
                // at Keys.None.
                case Keys.Left:
                    var leftMessage = new Application.Interactive.Controls.KeyPressEventArgs(' ', message.Shift);
                    leftMessage.Key = Keys.Left;
                    eventObject.OnKeyPress(leftMessage);
                    break;
                case Keys.Right:
                    var rightMessage = new Application.Interactive.Controls.KeyPressEventArgs(' ', message.Shift);
                    rightMessage.Key = Keys.Right;
                    eventObject.OnKeyPress(rightMessage);
                    break;
                case Keys.Up:
                    var upMessage = new Application.Interactive.Controls.KeyPressEventArgs(' ', message.Shift);
                    upMessage.Key = Keys.Up;
                    eventObject.OnKeyPress(upMessage);
                    break;
                case Keys.Down:
                    var downMessage = new Application.Interactive.Controls.KeyPressEventArgs(' ', message.Shift);
                    downMessage.Key = Keys.Down;
                    eventObject.OnKeyPress(downMessage);
                    break;
                case Keys.Delete:
                    var deleteMessage = new Application.Interactive.Controls.KeyPressEventArgs(' ', message.Shift);
                    deleteMessage.Key = Keys.Delete;
                    eventObject.OnKeyPress(deleteMessage);
                    break;
                case Keys.Home:
                    var homeMessage = new Application.Interactive.Controls.KeyPressEventArgs(' ', message.Shift);
                    homeMessage.Key = Keys.Home;
                    eventObject.OnKeyPress(homeMessage);
                    break;
                case Keys.End:
                    var endMessage = new Application.Interactive.Controls.KeyPressEventArgs(' ', message.Shift);
                    endMessage.Key = Keys.End;
                    eventObject.OnKeyPress(endMessage);
                    break;
                // Any other key, such as a function key, is passed with only Key set, leaving
                // KeyChar at '\0'.
                default:
                    var defaultMessage = new Application.Interactive.Controls.KeyPressEventArgs(message.Key, message.Shift);
                    eventObject.OnKeyPress(defaultMessage);
                    return;
            }
        }
    }
}
