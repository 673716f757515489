// Stand-in for the XNA framework: graphics resources that keep their data; nothing is rendered.
using System;
using System.Collections.Generic;
using System.Text;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum SurfaceFormat
    {
        Color
    }

    public enum DepthFormat
    {
        Depth24
    }

    public enum RenderTargetUsage
    {
        PreserveContents
    }

    public enum SpriteSortMode
    {
        Deferred,
        Immediate,
        BackToFront
    }

    [Flags]
    public enum SpriteEffects
    {
        None = 0,
        FlipHorizontally = 1,
        FlipVertically = 2
    }

    public enum TextureAddressMode
    {
        Wrap
    }

    /// <summary>How colours are blended; only the two named states exist.</summary>
    public class BlendState
    {
        public static readonly BlendState AlphaBlend = new BlendState();
        public static readonly BlendState Opaque = new BlendState();
    }

    /// <summary>How a texture is sampled outside 0..1.</summary>
    public class SamplerState
    {
        public TextureAddressMode AddressU { get; set; }
        public TextureAddressMode AddressV { get; set; }
    }

    /// <summary>Rasterizer settings; only the scissor test is kept.</summary>
    public class RasterizerState
    {
        public bool ScissorTestEnable { get; set; }
    }

    /// <summary>Depth and stencil settings; holds nothing.</summary>
    public class DepthStencilState
    {
    }

    /// <summary>Something owned by a graphics device.</summary>
    public abstract class GraphicsResource : IDisposable
    {
        public GraphicsDevice GraphicsDevice { get; internal set; }

        /// <summary>Nothing is held outside managed memory, so there is nothing to release.</summary>
        public void Dispose()
        {
        }
    }

    /// <summary>A texture of one or more mip levels.</summary>
    public abstract class Texture : GraphicsResource
    {
        public SurfaceFormat Format { get; internal set; }
        public int LevelCount { get; internal set; }
    }

    /// <summary>A 2D texture that keeps its pixels, rows top to bottom, for every mip level.</summary>
    public class Texture2D : Texture
    {
        private readonly Color[][] levels;

        public Texture2D(GraphicsDevice graphicsDevice, int width, int height)
            : this(graphicsDevice, width, height, false, SurfaceFormat.Color)
        {
        }

        public Texture2D(GraphicsDevice graphicsDevice, int width, int height, bool mipMap, SurfaceFormat format)
        {
            if (width <= 0 || height <= 0)
            {
                throw new ArgumentOutOfRangeException(width <= 0 ? "width" : "height");
            }
            // A null device is accepted here, where XNA's Texture2D throws ArgumentNullException;
            // ContentManager in this stub passes null when no GraphicsDeviceManager is registered.
            this.GraphicsDevice = graphicsDevice;
            this.Width = width;
            this.Height = height;
            this.Format = format;
            int count = 1;
            if (mipMap)
            {
                while ((Math.Max(width, height) >> count) > 0) count++;
            }
            this.LevelCount = count;
            this.levels = new Color[count][];
            for (int i = 0; i < count; i++)
            {
                this.levels[i] = new Color[levelWidth(i) * levelHeight(i)];
            }
        }

        public int Width { get; private set; }
        public int Height { get; private set; }

        private int levelWidth(int level) { return Math.Max(1, this.Width >> level); }
        private int levelHeight(int level) { return Math.Max(1, this.Height >> level); }

        public void GetData<T>(T[] data) where T : struct
        {
            this.GetData(0, null, data, 0, data.Length);
        }

        public void SetData<T>(T[] data) where T : struct
        {
            this.SetData(0, null, data, 0, data.Length);
        }

        public void GetData<T>(int level, Rectangle? rect, T[] data, int startIndex, int elementCount) where T : struct
        {
            this.copy(level, rect, pixels(data), startIndex, elementCount, false);
        }

        public void SetData<T>(int level, Rectangle? rect, T[] data, int startIndex, int elementCount) where T : struct
        {
            this.copy(level, rect, pixels(data), startIndex, elementCount, true);
        }

        private static Color[] pixels<T>(T[] data)
        {
            Color[] colors = data as Color[];
            if (colors == null)
            {
                // Only Color arrays work here, while XNA also accepts other struct types whose
                // size matches the format, such as uint for Color.
                throw new NotSupportedException("Only Color data is held by this texture.");
            }
            return colors;
        }

        /// <summary>Copies the rectangle of a level to or from data, row by row.</summary>
        private void copy(int level, Rectangle? rect, Color[] data, int startIndex, int elementCount, bool toTexture)
        {
            if (level < 0 || level >= this.LevelCount) throw new ArgumentOutOfRangeException("level");
            int w = levelWidth(level);
            int h = levelHeight(level);
            Rectangle r = rect ?? new Rectangle(0, 0, w, h);
            if (r.X < 0 || r.Y < 0 || r.Right > w || r.Bottom > h || r.Width <= 0 || r.Height <= 0)
            {
                throw new ArgumentException("The rectangle lies outside the texture.", "rect");
            }
            if (elementCount != r.Width * r.Height || startIndex < 0 || startIndex + elementCount > data.Length)
            {
                throw new ArgumentException("The element count does not match the rectangle or the array.", "elementCount");
            }
            Color[] target = this.levels[level];
            for (int row = 0; row < r.Height; row++)
            {
                int texIndex = (r.Y + row) * w + r.X;
                int dataIndex = startIndex + row * r.Width;
                if (toTexture) Array.Copy(data, dataIndex, target, texIndex, r.Width);
                else Array.Copy(target, texIndex, data, dataIndex, r.Width);
            }
        }
    }

    /// <summary>A texture that can be drawn into.</summary>
    public class RenderTarget2D : Texture2D
    {
        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height)
            : base(graphicsDevice, width, height)
        {
        }

        /// <summary>
        /// The multisample count and usage are ignored here, while XNA's RenderTarget2D reports
        /// them as MultiSampleCount and RenderTargetUsage.
        /// </summary>
        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, bool mipMap, SurfaceFormat preferredFormat,
            DepthFormat preferredDepthFormat, int preferredMultiSampleCount, RenderTargetUsage usage)
            : base(graphicsDevice, width, height, mipMap, preferredFormat)
        {
            this.DepthStencilFormat = preferredDepthFormat;
        }

        public DepthFormat DepthStencilFormat { get; private set; }
    }

    /// <summary>The back buffer's settings.</summary>
    public class PresentationParameters
    {
        public int BackBufferWidth { get; internal set; }
        public int BackBufferHeight { get; internal set; }
        public SurfaceFormat BackBufferFormat { get; internal set; }
        public DepthFormat DepthStencilFormat { get; internal set; }
        public RenderTargetUsage RenderTargetUsage { get; set; }
    }

    /// <summary>The area drawn into.</summary>
    public struct Viewport
    {
        public int Width { get; internal set; }
        public int Height { get; internal set; }
    }

    /// <summary>A display's size.</summary>
    public class DisplayMode
    {
        public int Width { get; internal set; }
        public int Height { get; internal set; }
    }

    /// <summary>The device's sampler slots.</summary>
    public sealed class SamplerStateCollection
    {
        private readonly SamplerState[] states = new SamplerState[16];

        public SamplerState this[int index]
        {
            // Write-only here, while XNA's collection also returns the state in a slot.
            set { this.states[index] = value; }
        }
    }

    /// <summary>The device's texture slots.</summary>
    public sealed class TextureCollection
    {
        private readonly Texture[] textures = new Texture[16];

        public Texture this[int index]
        {
            // Write-only here, unlike XNA, where a texture slot can also be read.
            set { this.textures[index] = value; }
        }
    }

    /// <summary>The graphics device: keeps the back buffer size, render target, viewport and scissor; draws nothing.</summary>
    public class GraphicsDevice : IDisposable
    {
        private readonly SamplerStateCollection samplerStates = new SamplerStateCollection();
        private readonly TextureCollection textures = new TextureCollection();

        /// <summary>
        /// Internal here, while XNA's GraphicsDevice has public constructors taking an adapter, a
        /// profile and presentation parameters.
        /// </summary>
        internal GraphicsDevice(int backBufferWidth, int backBufferHeight)
        {
            this.PresentationParameters = new PresentationParameters
            {
                BackBufferFormat = SurfaceFormat.Color,
                DepthStencilFormat = DepthFormat.Depth24
            };
            this.ResizeBackBuffer(backBufferWidth, backBufferHeight);
        }

        /// <summary>Sets the back buffer size and draws into it again.</summary>
        internal void ResizeBackBuffer(int width, int height)
        {
            this.PresentationParameters.BackBufferWidth = width;
            this.PresentationParameters.BackBufferHeight = height;
            this.SetRenderTarget(null);
        }

        public PresentationParameters PresentationParameters { get; private set; }
        public Viewport Viewport { get; private set; }
        public Rectangle ScissorRectangle { get; set; }
        public SamplerStateCollection SamplerStates { get { return this.samplerStates; } }
        public TextureCollection Textures { get { return this.textures; } }
        public bool IsDisposed { get; private set; }

        /// <summary>The primary screen's size.</summary>
        public DisplayMode DisplayMode
        {
            get
            {
                System.Drawing.Rectangle bounds = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
                return new DisplayMode { Width = bounds.Width, Height = bounds.Height };
            }
        }

        /// <summary>Draws into the target, or into the back buffer for null; the viewport and scissor take its size.</summary>
        public void SetRenderTarget(RenderTarget2D renderTarget)
        {
            int w = renderTarget == null ? this.PresentationParameters.BackBufferWidth : renderTarget.Width;
            int h = renderTarget == null ? this.PresentationParameters.BackBufferHeight : renderTarget.Height;
            this.Viewport = new Viewport { Width = w, Height = h };
            this.ScissorRectangle = new Rectangle(0, 0, w, h);
        }

        /// <summary>
        /// Does nothing here, while XNA fills the current render target with the colour.
        /// </summary>
        public void Clear(Color color)
        {
        }

        public void Dispose()
        {
            this.IsDisposed = true;
        }
    }

    /// <summary>Batches sprites between Begin and End with XNA's rules; draws nothing.</summary>
    public class SpriteBatch : GraphicsResource
    {
        private bool inBeginEnd;

        public SpriteBatch(GraphicsDevice graphicsDevice)
        {
            if (graphicsDevice == null) throw new ArgumentNullException("graphicsDevice");
            this.GraphicsDevice = graphicsDevice;
        }

        public void Begin()
        {
            this.Begin(SpriteSortMode.Deferred, null, null, null, null, null, Matrix.Identity);
        }

        public void Begin(SpriteSortMode sortMode, BlendState blendState)
        {
            this.Begin(sortMode, blendState, null, null, null, null, Matrix.Identity);
        }

        public void Begin(SpriteSortMode sortMode, BlendState blendState, SamplerState samplerState,
            DepthStencilState depthStencilState, RasterizerState rasterizerState)
        {
            this.Begin(sortMode, blendState, samplerState, depthStencilState, rasterizerState, null, Matrix.Identity);
        }

        public void Begin(SpriteSortMode sortMode, BlendState blendState, SamplerState samplerState,
            DepthStencilState depthStencilState, RasterizerState rasterizerState, Effect effect)
        {
            this.Begin(sortMode, blendState, samplerState, depthStencilState, rasterizerState, effect, Matrix.Identity);
        }

        public void Begin(SpriteSortMode sortMode, BlendState blendState, SamplerState samplerState,
            DepthStencilState depthStencilState, RasterizerState rasterizerState, Effect effect, Matrix transformMatrix)
        {
            if (this.inBeginEnd) throw new InvalidOperationException("End must be called before Begin can be called again.");
            this.inBeginEnd = true;
        }

        public void End()
        {
            if (!this.inBeginEnd) throw new InvalidOperationException("Begin must be called before End can be called.");
            this.inBeginEnd = false;
        }

        private void checkDraw()
        {
            if (!this.inBeginEnd) throw new InvalidOperationException("Begin must be called successfully before a Draw can be called.");
        }

        /// <summary>
        /// Only the Begin/End state is checked and nothing is queued; a null texture passes here,
        /// while XNA throws ArgumentNullException.
        /// </summary>
        public void Draw(Texture2D texture, Rectangle destinationRectangle, Color color) { checkDraw(); }
        public void Draw(Texture2D texture, Rectangle destinationRectangle, Rectangle? sourceRectangle, Color color) { checkDraw(); }
        public void Draw(Texture2D texture, Rectangle destinationRectangle, Rectangle? sourceRectangle, Color color,
            float rotation, Vector2 origin, SpriteEffects effects, float layerDepth) { checkDraw(); }
        public void Draw(Texture2D texture, Vector2 position, Color color) { checkDraw(); }
        public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color) { checkDraw(); }
        public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color,
            float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth) { checkDraw(); }
        public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color,
            float rotation, Vector2 origin, Vector2 scale, SpriteEffects effects, float layerDepth) { checkDraw(); }

        /// <summary>
        /// A null font or text is not rejected here, unlike XNA, which throws
        /// ArgumentNullException.
        /// </summary>
        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color) { checkDraw(); }
        public void DrawString(SpriteFont spriteFont, StringBuilder text, Vector2 position, Color color) { checkDraw(); }
        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color,
            float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth) { checkDraw(); }
        public void DrawString(SpriteFont spriteFont, StringBuilder text, Vector2 position, Color color,
            float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth) { checkDraw(); }
        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color,
            float rotation, Vector2 origin, Vector2 scale, SpriteEffects effects, float layerDepth) { checkDraw(); }
        public void DrawString(SpriteFont spriteFont, StringBuilder text, Vector2 position, Color color,
            float rotation, Vector2 origin, Vector2 scale, SpriteEffects effects, float layerDepth) { checkDraw(); }
    }

    /// <summary>A font measured with System.Drawing: each character's whole-pixel advance, summed.</summary>
    public class SpriteFont
    {
        private readonly System.Drawing.Font font;
        private readonly int lineSpacing;
        private readonly Dictionary<char, int> advances = new Dictionary<char, int>();

        internal SpriteFont(System.Drawing.Font font)
        {
            this.font = font;
            this.lineSpacing = font.Height;
        }

        public Vector2 MeasureString(string text)
        {
            if (text == null) throw new ArgumentNullException("text");
            if (text.Length == 0) return Vector2.Zero;
            string[] lines = text.Split('\n');
            int width = 0;
            foreach (string line in lines)
            {
                int lineWidth = 0;
                // Every character is measured here, while XNA throws ArgumentException for a
                // character the font lacks when no DefaultCharacter is set; XNA also adds the
                // font's Spacing between characters, which this stub does not have.
                foreach (char c in line) lineWidth += this.advance(c);
                width = Math.Max(width, lineWidth);
            }
            return new Vector2(width, this.lineSpacing * lines.Length);
        }

        public Vector2 MeasureString(StringBuilder text)
        {
            if (text == null) throw new ArgumentNullException("text");
            return this.MeasureString(text.ToString());
        }

        private int advance(char c)
        {
            int width;
            if (!this.advances.TryGetValue(c, out width))
            {
                using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(1, 1))
                using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bitmap))
                using (System.Drawing.StringFormat format = new System.Drawing.StringFormat(System.Drawing.StringFormat.GenericTypographic))
                {
                    format.FormatFlags |= System.Drawing.StringFormatFlags.MeasureTrailingSpaces;
                    width = Math.Max(1, (int)Math.Ceiling(g.MeasureString(c.ToString(), this.font, System.Drawing.PointF.Empty, format).Width));
                }
                this.advances[c] = width;
            }
            return width;
        }
    }

    /// <summary>One technique of an effect.</summary>
    public class EffectTechnique
    {
        internal EffectTechnique(string name) { this.Name = name; }

        public string Name { get; private set; }
    }

    /// <summary>An effect's techniques by name; null for a name it lacks.</summary>
    public class EffectTechniqueCollection
    {
        internal readonly List<EffectTechnique> items = new List<EffectTechnique>();

        public EffectTechnique this[string name]
        {
            get { return this.items.Find(t => t.Name == name); }
        }
    }

    /// <summary>One parameter of an effect; holds the last value set.</summary>
    public class EffectParameter
    {
        private object value;

        internal EffectParameter(string name, int elementCount)
        {
            this.Name = name;
            this.Elements = new EffectParameterCollection();
            for (int i = 0; i < elementCount; i++) this.Elements.items.Add(new EffectParameter(null, 0));
        }

        /// <summary>
        /// Internal here, while EffectParameter.Name is public in XNA.
        /// </summary>
        internal string Name { get; private set; }

        public EffectParameterCollection Elements { get; private set; }

        public void SetValue(float value) { this.value = value; }
        public void SetValue(float[] value) { this.value = (float[])value.Clone(); }
        public void SetValue(Vector2[] value) { this.value = (Vector2[])value.Clone(); }
        public void SetValue(Vector4 value) { this.value = value; }

        public float GetValueSingle() { return (float)this.value; }
        public float[] GetValueSingleArray() { return (float[])((float[])this.value).Clone(); }
        public Vector4 GetValueVector4() { return (Vector4)this.value; }
    }

    /// <summary>An effect's parameters by name; null for a name it lacks.</summary>
    public class EffectParameterCollection
    {
        internal readonly List<EffectParameter> items = new List<EffectParameter>();

        public EffectParameter this[string name]
        {
            get { return this.items.Find(p => p.Name == name); }
        }

        public int Count { get { return this.items.Count; } }
    }

    /// <summary>A shader: holds its parameter values and current technique; applies nothing.</summary>
    public class Effect : GraphicsResource
    {
        /// <summary>
        /// Internal here, so effects come only from the content listing, while XNA also offers a
        /// public constructor that takes compiled effect bytecode.
        /// </summary>
        internal Effect(GraphicsDevice graphicsDevice)
        {
            this.GraphicsDevice = graphicsDevice;
            this.Parameters = new EffectParameterCollection();
            this.Techniques = new EffectTechniqueCollection();
        }

        public EffectParameterCollection Parameters { get; private set; }
        public EffectTechniqueCollection Techniques { get; private set; }
        public EffectTechnique CurrentTechnique { get; set; }
    }
}
