/*
 * A Texture2D with tint and saturation settings; the constructor makes a texture matching the
 * given one's device and size.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace FlexNA.Framework.Graphics
{
    public class Image : Texture2D
    {
        public FlexColor Tint { get; set; }
        public float Saturation { get; set; }

        public Image(Texture2D texture) : base(texture.GraphicsDevice, texture.Width, texture.Height)
        {

        }
    }
}
