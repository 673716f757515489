/*
 * Draws a texture as a 2D screen element inside a Width by Height box, with an optional solid
 * backdrop behind it. The constructor rejects a null texture and takes the size from the texture
 * when none is given. It also builds a 1x1 white texture, which Draw tints and stretches into the
 * backdrop. Each Draw call makes one BeginRendering to End pass: saturation and rotation first,
 * then the backdrop, then the image placed by LayoutMode. Static helpers copy a texture level by
 * level, compute a transformed bounding box, and prune dead elements from a list.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FlexNA.Framework.Graphics;
using System.Collections.Generic;
using FlexNA.Framework.Application._be;
using FlexNA.Framework.Application.Interactive;

namespace FlexNA.Framework.Application
{
    public class ScreenElement2D : FlexNA.Framework.Application._be.DrawableEntity2D, ICloneable
    {
        /// <summary>
        /// Never null after construction, because both the constructor and the Texture setter
        /// reject null.
        /// </summary>
        private Texture2D _texture;
        /// <summary>
        /// Built per element as a 1x1 white texture, so BackColor alone sets the backdrop's color
        /// and Width and Height set its size.
        /// </summary>
        private Texture2D _bgTexture;
        
        public virtual Texture2D Texture { 
            get { return _texture; }
            set
            {
                if (value == null)
                    throw new System.ArgumentNullException("texture", 
                        "Attempt to assign a null Texture2D to a Sprite during property assignment");

                _texture = value;
            }
        }


        /// <summary>
        /// Supplies position, origin, scale and rotation to Draw and to GetWorldRectangle.
        /// </summary>
        public EntityWorld2D World { get; set; }
        public EntityView2D View { get; set; }
        /// <summary>
        /// The layout box in pixels. When not given, it defaults to the texture's size.
        /// </summary>
        public int Width { get; set; }
        public int Height { get; set; }

        /// <summary>
        /// Draw switches on LayoutMode, and it reads ZoomLayoutPosition only in Zoom mode.
        /// </summary>
        public ImageLayoutModes LayoutMode { get; set; }
        public ZoomLayoutPositions ZoomLayoutPosition { get; set; }

        /// <summary>
        /// When its alpha is zero, Draw skips the backdrop entirely.
        /// </summary>
        public FlexColor BackColor { get; set; }

        /// <summary>
        /// Uses a default world: position zero, scale one, rotation zero, origin zero.
        /// </summary>
        public ScreenElement2D(Screen screen, Texture2D texture) :
            this(screen, texture, new EntityWorld2D())
        { }

        /// <summary>
        /// Passes Color.White as the FlexColor tint, so the image is drawn with no tint.
        /// </summary>
        public ScreenElement2D(Screen screen, Texture2D texture, EntityWorld2D world) :
            this(screen, texture, world, Color.White)
        { }

        /// <summary>
        /// A null width or height takes the texture's dimension. A null backColor becomes
        /// transparent, which turns the backdrop off.
        /// </summary>
        public ScreenElement2D(Screen screen, Texture2D texture, EntityWorld2D world, FlexColor tint, 
            int? width = null, int? height = null, FlexColor backColor = null,
            ImageLayoutModes layoutMode = ImageLayoutModes.Stretch,
            ZoomLayoutPositions zoomLayoutPosition=ZoomLayoutPositions.Top)
            : base(screen)
        {
            // Checked before any use of the texture, since its Width and Height fill in missing
            // sizes below.
            if (texture == null)
                throw new System.ArgumentNullException("texture", "Attempt to assign a null Texture2D to a Sprite in the constructor");

            if(backColor == null)
                backColor = Color.Transparent;

            _texture = texture;
            // Needs the screen's GraphicsDevice. The base constructor has already rejected an
            // uninitialized screen.
            _bgTexture = TextureCreationMethods.GetBlankTexture(screen.GraphicsDevice, Color.White, 1);

            if(width == null)
                width = texture.Width;

            if(height == null)
                height = texture.Height;

            this.Width = width.Value;
            this.Height = height.Value;
            this.ZoomLayoutPosition = zoomLayoutPosition;
            this.LayoutMode = layoutMode;

            this.BackColor = backColor;
            this.Opacity = 1.0f;
            this.World = world;
            this.Tint = tint;
            this.Visible = true;
            this.Enabled = true;
            // This replaces the randomizer that the base constructor already created. Each element
            // gets its own seed, also when many are created within the same millisecond.
            this.randomizer = new Randomizer(new Random(Guid.NewGuid().GetHashCode()));
            this.BlendState = BlendState.AlphaBlend;
            this.Saturation = 1.0f;
        }

        /// <summary>
        /// You update a Sprite object by changing its properties, and therefore the 
        /// Sprite.Update method is discouraged from being overridden by deriving classes.
        /// </summary>
        internal override void Update(GameTime gameTime)
        { /* no operation */ }

        internal override void Draw(GameTime gameTime)
        {
            this.renderer2D.BeginRendering();
            this.renderer2D.RenderSetSaturation(this.Saturation);
            // Set once, before both draws, so the backdrop and the image turn by the same
            // World.Rotation.
            this.renderer2D.RenderSetRotation(this.World.Rotation);

            // if the background color isn't meant to be transparent,
            // then draw a backdrop.
            if (this.BackColor.A_Int > 0)
            {
                // The backdrop's 1x1 texture takes Origin as a fraction of Width by Height, so it
                // lines up with the image and rotates about the same point.
                this.renderer2D.RenderSetPosition(this.World.Position);
                this.renderer2D.RenderSetOrigin(this.World.Origin / new Vector2(this.Width, this.Height));
                this.renderer2D.RenderSetTint(this.BackColor);
                // With a World.Scale of (1, 1) and a 100x50 box, the 1x1 texture becomes 100x50.
                this.renderer2D.RenderSetScale(this.World.Scale * new Vector2(this.Width, this.Height));
                // The backdrop's own alpha is multiplied by the element's Opacity: 0.5 times 0.8
                // gives 0.4.
                this.renderer2D.RenderSetOpacity(this.BackColor.A_Float * this.Opacity);
                this.renderer2D.RenderTexture(_bgTexture);
            }
            
            // Set again because the backdrop branch may not have run. Zoom mode overrides this
            // position below.
            this.renderer2D.RenderSetPosition(this.World.Position);
            this.renderer2D.RenderSetTint(this.Tint);
            this.renderer2D.RenderSetOpacity(this.Opacity);

            // A LayoutMode that matches no case draws no image, but rendering is still ended
            // below.
            switch(this.LayoutMode)
            {
                case ImageLayoutModes.None:
                    // Draws at the texture's natural size times World.Scale, ignoring Width and
                    // Height.
                    this.renderer2D.RenderSetOrigin(this.World.Origin);
                    this.renderer2D.RenderSetScale(this.World.Scale);
                    this.renderer2D.RenderTexture(_texture);
                    break;

                case ImageLayoutModes.Stretch:
                    // The box-to-texture ratio: a 200x100 box over a 100x50 texture gives (2, 2).
                    // The origin is divided by this ratio so that it is given in box units; an
                    // origin of (100, 50) becomes (50, 25) in texture pixels.
                    Vector2 textureScale = new Vector2(this.Width / (float)this._texture.Width, this.Height / (float)this._texture.Height);

                    this.renderer2D.RenderSetOrigin(this.World.Origin / textureScale);
                    this.renderer2D.RenderSetScale(this.World.Scale * textureScale);
                    this.renderer2D.RenderTexture(_texture);
                    break;

                case ImageLayoutModes.Zoom:
                    // Only the width ratio is used, so the image keeps its aspect. For a 200x200
                    // box and a 100x80 texture, the zoom is 2 and the image is 160 tall.
                    float textureZoom = (float)this.Width / (float)_texture.Width;
                    Vector2 worldPosition = this.World.Position;

                    // Top, and any unlisted value, leaves the position unchanged.
                    switch (ZoomLayoutPosition)
                    {
                        case ZoomLayoutPositions.Centered:
                            // In the 200-high example, Centered adds 100 - 40*2 = 20 pixels down,
                            // and Bottom adds 200 - 160 = 40.
                            worldPosition += new Vector2(0, this.Height / 2f - this._texture.Height / 2f * textureZoom);
                            break;

                        case ZoomLayoutPositions.Bottom:
                            worldPosition += new Vector2(0, this.Height - this._texture.Height * textureZoom);
                            break;
                    }

                    // The origin is divided by the zoom for the same reason as in Stretch.
                    this.renderer2D.RenderSetOrigin(this.World.Origin / textureZoom);
                    this.renderer2D.RenderSetPosition(worldPosition);
                    this.renderer2D.RenderSetScale(this.World.Scale*textureZoom);
                    this.renderer2D.RenderTexture(_texture);
                    break;

                case ImageLayoutModes.Tile:
                    this.renderer2D.RenderSetOrigin(this.World.Origin);
                    this.renderer2D.RenderSetScale(this.World.Scale);
                    // Wrap addressing on both axes, so a rectangle larger than the texture repeats
                    // it.
                    this.renderer2D.RenderSetHorizontalTileMode(TextureAddressMode.Wrap);
                    this.renderer2D.RenderSetVerticalTileMode(TextureAddressMode.Wrap);
                    
                    this.renderer2D.RenderTexture(this._texture, new Rectangle(0, 0, Width, Height));
                    break;
            }

            

            // Closes the pass opened by BeginRendering at the start of Draw.
            this.renderer2D.End();
        }

        /// <summary>
        /// Returns a new texture that the caller owns. Only the Color format is read and written.
        /// </summary>
        public static Texture2D TextureCopy(Texture2D sourceTexture)
        {
            // The copy has mipmaps only when the source has them, so it has the source's levels.
            Texture2D copy = new Texture2D(sourceTexture.GraphicsDevice,
                sourceTexture.Width, sourceTexture.Height, sourceTexture.LevelCount > 1, sourceTexture.Format);

            int width = sourceTexture.Width;
            int height = sourceTexture.Height;
            int pixelCount = width * height;

            // Each level halves the previous size, down to one pixel. A 256x128 texture copies
            // 256x128, then 128x64, then 64x32, and so on to 2x1 and 1x1.
            for (int i = 0; i < copy.LevelCount; i++)
            {
                Color[] data = new Color[pixelCount];

                // A null rectangle means the whole level; the array is sized to that level's pixel
                // count.
                sourceTexture.GetData(i, null, data, 0, pixelCount);
                copy.SetData(i, null, data, 0, pixelCount);

                width = Math.Max(1, width / 2);
                height = Math.Max(1, height / 2);
                pixelCount = width * height;
            }

            return copy;
        }

        /// <summary>
        /// Creates a Rectangle representing the bounding box of the object based
        /// on its size and world position.
        /// </summary>
        public static Rectangle GetWorldRectangle(EntityWorld2D world, int width, int height)
        {
            // This transform subtracts the origin, then scales, rotates, and translates to
            // Position.
            Matrix m = world.GetTransform();

            Rectangle rect = new Rectangle(0, 0, width, height);

            Vector2 topLeft = new Vector2(rect.Left, rect.Top);
            Vector2 topRight = new Vector2(rect.Right, rect.Top);
            Vector2 bottomLeft = new Vector2(rect.Left, rect.Bottom);
            Vector2 bottomRight = new Vector2(rect.Right, rect.Bottom);

            Vector2.Transform(ref topLeft, ref m, out topLeft);
            Vector2.Transform(ref topRight, ref m, out topRight);
            Vector2.Transform(ref bottomLeft, ref m, out bottomLeft);
            Vector2.Transform(ref bottomRight, ref m, out bottomRight);

            // Gives the axis-aligned box around the four transformed corners. For example, take a
            // 100x50 box at zero position and origin, rotated 90 degrees. Its corners land near
            // (0,0), (0,100), (-50,0) and (-50,100), giving about (-50, 0, 50, 100).
            Vector2 min = Vector2.Min(
                Vector2.Min(topLeft, topRight),
                Vector2.Min(bottomLeft, bottomRight));

            Vector2 max = Vector2.Max(
                Vector2.Max(topLeft, topRight),
                Vector2.Max(bottomLeft, bottomRight));

            // The int casts truncate toward zero, so fractional edges are dropped: a min of -0.5
            // becomes 0.
            return
                new Rectangle(
                    (int)min.X, (int)min.Y,
                    (int)(max.X - min.X), (int)(max.Y - min.Y));
        }

        /// <summary>
        /// Removes any items from the collection that have a Dead value of true.
        /// </summary>
        public static void RemoveDead<T>(List<T> collection) where T : ScreenElement2D
        {
            // Removes in place and keeps order. Decrementing i after RemoveAt rechecks the slot
            // that the next item shifts into.
            for (int i = 0; i < collection.Count; i++)
            {
                T item = collection[i];
                if (item.Dead)
                {
                    collection.RemoveAt(i);
                    i--;
                }
            }
        }

        public object Clone()
        {
            // Shallow: the clone shares _texture, _bgTexture, World and the renderer. Disposing
            // either one disposes the texture the other still draws.
            return this.MemberwiseClone();
        }

        /// <summary>
        /// Performs a shallow copy of the object.
        /// </summary>
        public ScreenElement2D Copy()
        {
            // Same shallow copy as Clone, but returned already typed.
            return (ScreenElement2D)this.MemberwiseClone();
        }

        public override void Dispose()
        {
            // Only the texture is disposed here. The renderer and screen belong to the screen.
            if (this._texture != null)
            {
                this._texture.Dispose();
            }
        }
    }
}
