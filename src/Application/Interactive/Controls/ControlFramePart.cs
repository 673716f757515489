/*
 * Describes one layer of a frame: eight textures for the four edges and four corners, four edge
 * thicknesses, a tint and a visibility flag. The constructor points every texture at the shared
 * white fill texture from Textures, so that texture must be reachable before any part is built.
 * Frame holds three of these parts and computes each side's thickness by summing the matching edge
 * size of each part.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FlexNA.Framework.Resources;

namespace FlexNA.Framework.Application.Interactive.Controls
{
    public class ControlFramePart
    {
        /// <summary>
        /// Frame finds the four edge size properties of this class by name through reflection, so
        /// renaming any of them breaks Frame's thickness getters at run time, not at compile time.
        /// </summary>
        public Texture2D LeftTexture { get; set; }
        public Texture2D RightTexture { get; set; }
        public Texture2D TopTexture { get; set; }
        public Texture2D BottomTexture { get; set; }
        public Texture2D LeftTopTexture { get; set; }
        public Texture2D RightTopTexture { get; set; }
        public Texture2D LeftBottomTexture { get; set; }
        public Texture2D RightBottomTexture { get; set; }

        /// <summary>
        /// Get/Set the left edge size
        /// </summary>
        public int LeftEdgeSize { get; set; }


        /// <summary>
        /// Get/Set the right edge size
        /// </summary>
        public int RightEdgeSize { get; set; }


        /// <summary>
        /// Get/Set the top edge size
        /// </summary>
        public int TopEdgeSize { get; set; }


        /// <summary>
        /// Get/Set the bottom edge size
        /// </summary>
        public int BottomEdgeSize { get; set; }


        public Color Tint { get; set; }

        public bool Visible { get; set; }

        /// <summary>
        /// Edge sizes default to 0, so a part built with no arguments adds nothing to a frame's
        /// summed thickness.
        /// </summary>
        public ControlFramePart(int leftEdgeSize = 0, int rightEdgeSize = 0, int topEdgeSize = 0, int bottomEdgeSize = 0)
        {
            Texture2D WhiteFill;

            try
            {
                WhiteFill = Textures.WhiteFillTexture;
            }
            catch (NullReferenceException nre)
            {
                // The caught exception is kept as the inner exception so the original failure is
                // still reported.
                throw new InvalidOperationException("Unable to create frame texture.  The application's resources have not been initialized.", nre);
            }

            // All eight slots get the same texture object; assigning a new texture to one slot
            // later leaves the others unchanged.
            LeftTexture = WhiteFill;
            RightTexture = WhiteFill;
            TopTexture = WhiteFill;
            BottomTexture = WhiteFill;
            LeftTopTexture = WhiteFill;
            RightTopTexture = WhiteFill;
            LeftBottomTexture = WhiteFill;
            RightBottomTexture = WhiteFill;

            Tint = Color.White;
            Visible = true;
            LeftEdgeSize = leftEdgeSize;
            RightEdgeSize = rightEdgeSize;
            TopEdgeSize = topEdgeSize;
            BottomEdgeSize = bottomEdgeSize;
        }

    }
}
