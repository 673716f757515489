/*
 * Builds Frame objects from three ControlFramePart layers (base, inner border and outer border),
 * each with its own edge sizes and tint. CreateSimpleFrame gives each layer one uniform thickness
 * and falls back to gray tints for missing colors. SimpleDialogFrame uses fixed sizes with a
 * deeper top edge, and CreateBeveledFrame instead gives the base layer solid-color textures. Each
 * call, and each read of SimpleDialogFrame, constructs a new Frame, so a caller can modify the
 * result without affecting other frames.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FlexNA.Framework.Graphics;

namespace FlexNA.Framework.Application.Interactive.Controls
{
    public static class Frames
    {
        // Create a frame with 3 layout elements (base, inner border, outer border).
        public static Frame CreateSimpleFrame(int baseThickness, int innerThickness, int outerThickness, Color? baseColor = null, Color? innerColor = null, Color? outerColor = null)
        {
            int left = 0;
            int top = 0;
            int bottom = 0;
            int right = 0;

            // All four base edges share one thickness; baseThickness 4 gives 4 on every side.
            left = baseThickness;
            top = baseThickness;
            bottom = baseThickness;
            right = baseThickness;

            ControlFramePart baseElement =
                new ControlFramePart(left, top, bottom, right);

            // Only a missing color falls back to the default; any supplied value is used as is.
            if (baseColor == null)
            {
                baseElement.Tint = Color.DarkGray;
            }
            else
            {
                baseElement.Tint = baseColor.Value;
            }

            ControlFramePart innerBorderElement =
                new ControlFramePart(innerThickness, innerThickness, innerThickness, innerThickness);
            if (innerColor == null)
            {
                innerBorderElement.Tint = Color.DimGray;
            }
            else
            {
                innerBorderElement.Tint = innerColor.Value;
            }

            ControlFramePart outerBorderElement =
                new ControlFramePart(outerThickness, outerThickness, outerThickness, outerThickness);
            if (outerColor == null)
            {
                outerBorderElement.Tint = Color.Gray;
            }
            else
            {
                outerBorderElement.Tint = outerColor.Value;
            }

            Frame frame = new Frame(true);
            frame.BasePart = baseElement;
            frame.InnerBorderPart = innerBorderElement;
            frame.OuterBorderPart = outerBorderElement;

            return frame;
        }

        /// <summary>
        /// A property that builds a fresh frame on every read, so two reads return two separate
        /// objects.
        /// </summary>
        public static Frame SimpleDialogFrame
        {
            get
            {
                ControlFramePart baseElement =
                    new ControlFramePart(0, 0, 0, 0);

                baseElement.LeftEdgeSize = 3;
                // The top edge is 25 while the other sides are 3, giving a deeper band along the
                // top.
                baseElement.TopEdgeSize = 25;
                baseElement.BottomEdgeSize = 3;
                baseElement.RightEdgeSize = 3;

                baseElement.Tint = Color.DarkGray;

                ControlFramePart innerBorderElement =
                    new ControlFramePart(0, 0, 0, 0);

                innerBorderElement.LeftEdgeSize = 1;
                innerBorderElement.TopEdgeSize = 1;
                innerBorderElement.BottomEdgeSize = 1;
                innerBorderElement.RightEdgeSize = 1;

                innerBorderElement.Tint = Color.Gray;

                ControlFramePart outerBorderElement =
                    new ControlFramePart(0, 0, 0, 0);

                outerBorderElement.LeftEdgeSize = 1;
                outerBorderElement.TopEdgeSize = 1;
                outerBorderElement.BottomEdgeSize = 1;
                outerBorderElement.RightEdgeSize = 1;

                // The outer border is darker than the Gray inner border, with 50 on all three
                // channels.
                outerBorderElement.Tint = new Color(50, 50, 50);

                Frame frame = new Frame(true);
                frame.BasePart = baseElement;
                frame.InnerBorderPart = innerBorderElement;
                frame.OuterBorderPart = outerBorderElement;

                return frame;

            }
        }

        public static Frame CreateBeveledFrame(GraphicsDevice graphicsDevice, int thickness, Color highlightColor, Color shadowColor)
        {
            Frame result = new Frame(true);
            // Relies on Frame(true) having created a BasePart; only that part is configured here,
            // and its thickness applies to all four edges.
            result.BasePart.BottomEdgeSize = thickness;
            result.BasePart.TopEdgeSize = thickness;
            result.BasePart.LeftEdgeSize = thickness;
            result.BasePart.RightEdgeSize = thickness;
            // The top and left edges plus the top-left, top-right and bottom-left corners get the
            // highlight color. The right and bottom edges and the bottom-right corner get the
            // shadow, which lights the frame from the top-left. Each slot receives the result of
            // its own GetBlankTexture call.
            result.BasePart.LeftTopTexture = TextureCreationMethods.GetBlankTexture(graphicsDevice, highlightColor, 1);
            result.BasePart.TopTexture = TextureCreationMethods.GetBlankTexture(graphicsDevice, highlightColor, 1);
            result.BasePart.LeftTexture = TextureCreationMethods.GetBlankTexture(graphicsDevice, highlightColor, 1);   
            result.BasePart.RightTopTexture = TextureCreationMethods.GetBlankTexture(graphicsDevice, highlightColor, 1);
            result.BasePart.LeftBottomTexture = TextureCreationMethods.GetBlankTexture(graphicsDevice, highlightColor, 1);
            result.BasePart.RightTexture = TextureCreationMethods.GetBlankTexture(graphicsDevice, shadowColor, 1);
            result.BasePart.BottomTexture = TextureCreationMethods.GetBlankTexture(graphicsDevice, shadowColor, 1);
            result.BasePart.RightBottomTexture = TextureCreationMethods.GetBlankTexture(graphicsDevice, shadowColor, 1);
            
            return result;
        }
        
    }
}
