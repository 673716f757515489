using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System;

namespace FlexNA.Framework.Application.Interactive
{
    /// <summary>
    /// Turns per-poll mouse messages into title bar dragging and double-click maximize/restore for
    /// a FlexWindow. All timings count calls to ProcessMessage, not elapsed time.
    /// </summary>
    class TitleBarDragger
    {
        Point dragPoint = Point.Zero;
        Point dragDifference = Point.Zero;

        Point firstClickPoint = Point.Zero;
        Point clickPointDiff  = Point.Zero;

        bool dragRegionFirstClick = false;
        bool dragRegionSecondClick = false;
        bool isDragging = false;
        int dragRegionDoubleClickTime = 0;

        FlexWindow dragFlexWindow = null;

        int mouseDownTime = 0;

        public void ProcessMessage(MousePollingInputMessage mpm, FlexWindow flexWindow)
        {
            Point mouse_position = new Point(mpm.CurrentMouseState.X, mpm.CurrentMouseState.Y);

            // Record the mouse button down status for controls (buttons)
            // This will allow us to ignore other mouse downs if the control
            // was down previously (since the control will be in focus).
            if (mpm.CurrentMouseState.LeftButton == ButtonState.Pressed)
                mouseDownTime++;

            // toss out / release any previously save down frames
            if (mpm.CurrentMouseState.LeftButton == ButtonState.Released)
            {
                // Releasing the button ends any drag, including one that isDragging keeps going
                // below.
                mouseDownTime = 0;
                isDragging = false;
            }

            Rectangle absolutePositionClientBounds = new Rectangle(
                (int)flexWindow.client_draw_position_screen_coords.X,
                (int)flexWindow.client_draw_position_screen_coords.Y,
                flexWindow.client_bounds.Width,
                flexWindow.client_bounds.Height
                );

            // The title bar is the strip of TopEdgeSize height directly above the scaled client
            // area. It is widened by both side edges and narrowed by each visible caption button
            // plus 6 pixels. Example at scale 1: client width 200, side edges 4 and 4, and a
            // 20-wide close and maximize button give 200 + 8 - 20 - 20 - 6 = 162.
            Rectangle titleBarRect = FlexMethods.GetScaledRectangle(absolutePositionClientBounds, flexWindow.Scale, flexWindow.Origin);

            titleBarRect.X = (int)(titleBarRect.X - flexWindow.Frame.LeftEdgeSize * flexWindow.Scale.X);

            titleBarRect.Width =
                titleBarRect.Width + (int)((flexWindow.Frame.LeftEdgeSize + flexWindow.Frame.RightEdgeSize -
                ((flexWindow.CloseButton.Visible) ? flexWindow.CloseButton.Width : 0) -
                ((flexWindow.MaximizeEnabled && flexWindow.MaximizeButton.Visible) ? flexWindow.MaximizeButton.Width : 0) -
                ((flexWindow.MaximizeEnabled && flexWindow.RestoreButton.Visible) ? flexWindow.RestoreButton.Width : 0) -
                6) * flexWindow.Scale.X);

            titleBarRect.Y = (int)(titleBarRect.Y - flexWindow.Frame.TopEdgeSize * flexWindow.Scale.Y);

            titleBarRect.Height = (int)((flexWindow.Frame.TopEdgeSize) * flexWindow.Scale.Y);

            titleBarRect = FlexMethods.GetNormalizedRectangle(titleBarRect);

            // if mouse button not down by now and the last state was not down - the drag should not continue
            if (mpm.CurrentMouseState.LeftButton == ButtonState.Released &&
                mpm.PreviousMouseState.LeftButton == ButtonState.Released)
            {
                // Released on this poll and the last one: forget the drag target, so an old grab
                // offset cannot move the window later.
                dragFlexWindow = null;
                dragPoint = Point.Zero;
                dragDifference = Point.Zero;


            }

            // check if there is a drag in progress
            if (flexWindow == dragFlexWindow)
            {

                //Make sure the user is playing around with the mouse and didn't just click near the close button
                Point clickPointDist = new Point(Math.Abs(mouse_position.X - mpm.PreviousMouseState.X), Math.Abs(mouse_position.Y - mpm.PreviousMouseState.Y));
                bool dragMessageProcessed = false;

                // Distance moved since the previous poll, not since the press.
                double totalDist = Math.Sqrt(Math.Pow(clickPointDist.X, 2) + Math.Pow(clickPointDist.Y, 2)); //get the distance the mouse moved.

                //If they have moved more than 1 pixel or they cliked and held for too long, we pop the windows out of maximized state
                //but only if the mouse is in the title
                if (flexWindow.WindowState == FlexWindowStates.Maximized && (totalDist >= 1.0 || mouseDownTime > 30))
                {
                    // Even after a long press, a maximized window is only restored once the mouse
                    // actually moves.
                    if (mouse_position.X != mpm.PreviousMouseState.X ||
                    mouse_position.Y != mpm.PreviousMouseState.Y)
                    {
                        flexWindow._restore();


                        dragPoint = mouse_position;

                        // After restoring, the grab offset becomes half the window width, less the
                        // origin and scaled. The restored window therefore sits horizontally
                        // centered under the cursor.
                        dragDifference = new Point(
                            (int)((flexWindow.Width / 2 - (int)flexWindow.Origin.X) * flexWindow.Scale.X),
                            (int)((dragPoint.Y - flexWindow.Origin.Y) * flexWindow.Scale.Y));

                        dragMessageProcessed = true;
                    }
                }

                //drag the window
                if (flexWindow.WindowState == FlexWindowStates.Normal &&
                    ((totalDist >= 1.0 || mouseDownTime > 30) && (mouse_position.X != mpm.PreviousMouseState.X || mouse_position.Y != mpm.PreviousMouseState.Y)) ||
                    isDragging)
                {
                    // Once isDragging is set, the window follows the cursor on every poll until
                    // release, whatever its state and whether or not the mouse moved, because &&
                    // binds tighter than ||.
                    flexWindow.Position = new Vector2(
                        mouse_position.X - dragDifference.X,
                        mouse_position.Y - dragDifference.Y);

                    isDragging = true;
                }

                if (dragMessageProcessed)
                {
                    mpm.Processed = true;
                    // Restoring from maximized ends this poll and marks the message handled, so
                    // the same press does not also count as a title bar click.
                    return;
                }
            }

            // if the window is in normal state and is allowed to be maximized!
            if (dragRegionFirstClick)
                dragRegionDoubleClickTime++;

            // A double click recorded on an earlier poll is applied here, before the title bar
            // test, so it toggles even if the mouse has left the bar. With MaximizeEnabled false
            // the double click is still consumed without a state change.
            if (dragRegionSecondClick)
            {
                if (flexWindow.WindowState == FlexWindowStates.Normal)
                {
                    if (flexWindow.MaximizeEnabled)
                        flexWindow.Maximize();

                    dragRegionSecondClick = false;
                    dragRegionFirstClick = false;

                    mpm.Processed = true;
                    return;
                }
                else if (flexWindow.WindowState == FlexWindowStates.Maximized)
                {
                    if (flexWindow.MaximizeEnabled)
                        flexWindow.Restore();

                    dragRegionSecondClick = false;
                    dragRegionFirstClick = false;

                    mpm.Processed = true;
                    return;
                }
            }
            if (FlexMethods.IsPointWithin(titleBarRect, mouse_position))
            {
                //If the left button is down then allow the window to be dragged
                //but this must be the first instance of the left button down msg
                if (mpm.CurrentMouseState.LeftButton == ButtonState.Pressed && mpm.PreviousMouseState.LeftButton == ButtonState.Released)
                {
                    //if there was a previous click that happened really soon, than this might be a double-click.
                    if (dragRegionDoubleClickTime < 20 && dragRegionFirstClick == true)
                    {
                        //get the distance between this click and the previous.
                        clickPointDiff = new Point(Math.Abs(mpm.CurrentMouseState.X - firstClickPoint.X), Math.Abs(mpm.CurrentMouseState.Y - firstClickPoint.Y));

                        //make sure the click isn't so far apart that they couldn't have meant it as a double click
                        if (clickPointDiff.X <= 2 && clickPointDiff.Y <= 2)
                        {
                            // The second press counts only within 20 polls of the first and no
                            // more than 2 pixels from it on each axis.
                            dragRegionSecondClick = true;
                        }
                    }

                    // Each new press restarts the double-click count from this press.
                    if (dragRegionFirstClick)
                        dragRegionDoubleClickTime = 0;

                    dragRegionFirstClick = true;
                    firstClickPoint = new Point(mpm.CurrentMouseState.X, mpm.CurrentMouseState.Y); // this is the new first click

                    if (dragRegionSecondClick == false)
                    {
                        // The second press of a double click does not start a drag.
                        dragFlexWindow = flexWindow;
                        dragPoint = mouse_position;

                        dragDifference = new Point(dragPoint.X - (int)flexWindow.Position.X, dragPoint.Y - (int)flexWindow.Position.Y);
                    }

                }
            }
        }
    }
}
