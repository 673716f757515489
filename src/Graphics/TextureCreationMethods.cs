using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using System.Drawing;
using System.Drawing.Drawing2D;
using Bitmap = System.Drawing.Bitmap;
using Color = Microsoft.Xna.Framework.Color;
using Rectangle = Microsoft.Xna.Framework.Rectangle;
using FlexNA.Framework.Graphics;

namespace FlexNA.Framework.Graphics
{
    public abstract class TextureCreationMethods
    {
        /// <summary>
        /// Creates a texture of the specified size by drawing a rectangle onto an image, then 
        /// using that image to generate a Texture2D.  This method is not ideal for drawing 
        /// small shapes such as circles.
        /// </summary>
        /// <param name="graphicsDevice">The GraphicsDevice used to set the color data of the Texture2D.</param>
        /// <param name="color">The color of the texture.</param>
        /// <param name="size">The size of the texture.</param>
        /// <returns>
        /// A Texture2D containing the specified color.
        /// </returns>
        public static Texture2D GetBlankTexture(GraphicsDevice graphicsDevice, Color color, int size)
        {
            // Passing a null source makes FromRectangle start from an empty bitmap of the given
            // size.
            return TextureCreationMethods.FromRectangle(
                graphicsDevice,
                true,
                new Rectangle(0, 0, size, size),
                color,
                null);
        }

        /// <summary>
        /// Creates a texture of the specified size by drawing a rectangle onto an image, then 
        /// using that image to generate a Texture2D.  This method is not ideal for drawing 
        /// small shapes such as circles.
        /// </summary>
        /// <param name="graphicsDevice">The GraphicsDevice used to set the color data of the Texture2D.</param>
        /// <param name="color">The color of the texture.</param>
        /// <param name="width">The width of the texture.</param>
        /// <param name="height">The height of the texture.</param>
        /// <returns>
        /// A Texture2D containing the specified color.
        /// </returns>
        public static Texture2D GetBlankTexture(GraphicsDevice graphicsDevice, Color color, int width, int height)
        {
            return TextureCreationMethods.FromRectangle(
                graphicsDevice,
                true,
                new Rectangle(0, 0, width, height),
                color,
                null);
        }


        /// <summary>
        /// Creates a texture by drawing a rectangle onto an image, then using that image to 
        /// generate a Texture2D.  This method is not ideal for drawing small shapes such as 
        /// circles.
        /// </summary>
        /// <param name="graphicsDevice">The GraphicsDevice used to set the color data of the Texture2D.</param>
        /// <param name="filled">true if the shape should be filled with color, or false if it should 
        /// be drawn as an outline.</param>
        /// <param name="rectangle">The shape of the new Texture2D.</param>
        /// <param name="color">The color of the new Texture2D.</param>
        /// <param name="source">An optional source Texture2D used as a starting point when creating the 
        /// new texture.  This should be specified as null when a new Texture2D is created from scratch.</param>
        /// <returns>
        /// Returns a Texture2D of the specified rectangle size.  Drawing within the Texture2D must 
        /// occur outside the GraphicsDevice.SpriteBatch.Begin/End tags.
        /// </returns>
        public static Texture2D FromRectangle(GraphicsDevice graphicsDevice, bool filled,
                                              Rectangle rectangle, Color color, Texture2D source, float lineThickness=1.0f)
        {
            RectangleF rect;
            Bitmap bitmap;
            System.Drawing.Graphics gfx;
            Pen pen;
            System.Drawing.Brush brush;

            // The helper returns rect already shrunk by one pixel in width and height. The bitmap
            // keeps the full size.
            TextureCreationMethods.setDrawingProperties(ref rectangle, ref color, out rect, out bitmap,
                out gfx, out pen, out brush, source, lineThickness);

            if (filled)
            {
                // Adding one pixel back to each side makes the fill cover the whole bitmap,
                // including the last row and column.
                gfx.FillRectangle(brush, new RectangleF(rect.X, rect.Y, rect.Width + 1, rect.Height + 1));
            }
            else
            {
                // This uses the shrunk rect so the outline's right and bottom edges fall inside
                // the bitmap. With a 10x10 rectangle, the outline spans 0 to 9.
                gfx.DrawRectangle(pen, rect.X, rect.Y, rect.Width, rect.Height);
            }

            // The drawing is complete, so the GDI+ objects are released.
            gfx.Dispose();
            pen.Dispose();
            brush.Dispose();

            Texture2D retTex = createTexture2D(graphicsDevice, ref rect, bitmap);

            return retTex;
        }

        /// <summary>
        /// Creates a texture by drawing an ellipse onto an image, then using that image to 
        /// generate a Texture2D.
        /// </summary>
        /// <param name="graphicsDevice">The GraphicsDevice used to set the color data of the Texture2D.</param>
        /// <param name="filled">true if the shape should be filled with color, or false if it should 
        /// be drawn as an outline.</param>
        /// <param name="rectangle">The rectangle borders used to draw the Texture2D.</param>
        /// <param name="color">The color of the new Texture2D.</param>
        /// <param name="source">An optional source Texture2D used as a starting point when creating the 
        /// new texture.  This should be specified as null when a new Texture2D is created from scratch.</param>
        /// <returns>
        /// Returns a Texture2D of the specified rectangle size.  Drawing within the Texture2D must 
        /// occur outside the GraphicsDevice.SpriteBatch.Begin/End tags.
        /// </returns>
        public static Texture2D FromEllipse(GraphicsDevice graphicsDevice, bool filled,
                                              Rectangle rectangle, Color color, Texture2D source, float outlineThickness=1.0f)
        {
            RectangleF rect;
            Bitmap bitmap;
            System.Drawing.Graphics gfx;
            Pen pen;
            System.Drawing.Brush brush;

            TextureCreationMethods.setDrawingProperties(ref rectangle, ref color, out rect, out bitmap,
                                            out gfx, out pen, out brush, source, outlineThickness);

            if (filled)
            {
                // The ellipse uses the shrunk rect, so a 10x10 fill fits within pixels 0 to 9.
                gfx.FillEllipse(brush, rect);
            }
            else
            {
                gfx.DrawEllipse(pen, rect);
            }

            // The drawing is complete, so the GDI+ objects are released.
            gfx.Dispose();
            pen.Dispose();
            brush.Dispose();

            Texture2D retTex = createTexture2D(graphicsDevice, ref rect, bitmap);

            return retTex;
        }

        private static void setDrawingProperties(ref Rectangle rectangle, ref Color color, out RectangleF rect,
                                                out Bitmap bitmap, out System.Drawing.Graphics gfx, out Pen pen,
                                                out System.Drawing.Brush brush, Texture2D source, float penThickness)
        {
            if (source == null)
            {
                rect = new System.Drawing.Rectangle(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
                // The bitmap starts at (0,0) and is sized by width and height only, so a non-zero
                // X or Y shifts the shape out toward the bitmap edge.
                bitmap = new Bitmap((int)rect.Width, (int)rect.Height);
            }
            else
            {
                rect = new System.Drawing.Rectangle(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
                // GetData fills the array in row-major order, so index w + h * Width is column w
                // of row h.
                Microsoft.Xna.Framework.Color[] c = new Microsoft.Xna.Framework.Color[source.Width * source.Height];
                source.GetData<Microsoft.Xna.Framework.Color>(c);

                // When a source is given, the bitmap takes the source's size and not the
                // rectangle's size.
                bitmap = new Bitmap(source.Width, source.Height);

                for (int w = 0; w < source.Width; w++)
                {
                    for (int h = 0; h < source.Height; h++)
                    {
                        bitmap.SetPixel(w, h, System.Drawing.Color.FromArgb(
                            c[w + h * source.Width].A,
                            c[w + h * source.Width].R,
                            c[w + h * source.Width].G,
                            c[w + h * source.Width].B));
                    }
                }
            }

            // The shrink is applied on both paths, and every caller relies on it.
            rect.Width -= 1;
            rect.Height -= 1;

            gfx = System.Drawing.Graphics.FromImage(bitmap);
            pen = new Pen(System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B), penThickness);
            // The brush comes from the pen, so fills and outlines share one colour.
            brush = pen.Brush;
        }

        private static Texture2D createTexture2D(GraphicsDevice graphicsDevice, ref RectangleF rect, Bitmap bitmap)
        {
            Texture2D texture = new Texture2D(graphicsDevice, bitmap.Width, bitmap.Height);


            Microsoft.Xna.Framework.Color[] c = new Microsoft.Xna.Framework.Color[bitmap.Width * bitmap.Height];
            // Here h walks columns and w walks rows. The index h + w * Width still matches the
            // row-major layout that SetData expects.
            for (int h = 0; h < bitmap.Width; h++)
            {
                for (int w = 0; w < bitmap.Height; w++)
                {
                    // Every GetPixel call reads the bitmap again, so large textures are slow to
                    // build.
                    c[h + w * bitmap.Width].A = bitmap.GetPixel(h, w).A;
                    c[h + w * bitmap.Width].R = bitmap.GetPixel(h, w).R;
                    c[h + w * bitmap.Width].G = bitmap.GetPixel(h, w).G;
                    c[h + w * bitmap.Width].B = bitmap.GetPixel(h, w).B;
                }
            }

            texture.SetData<Microsoft.Xna.Framework.Color>(c);
            bitmap.Dispose();

            return texture;
        }


    }
}
