// Stand-in for the XNA framework: the content loader, reading the project's placeholder resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Resources;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Content
{
    /// <summary>Content could not be found or read.</summary>
    public class ContentLoadException : Exception
    {
        public ContentLoadException(string message)
            : base(message)
        {
        }
    }

    /// <summary>Loads content by name, one object per name.</summary>
    public abstract class ContentManager
    {
        private readonly IServiceProvider serviceProvider;
        private readonly Dictionary<string, object> loaded = new Dictionary<string, object>();

        /// <summary>
        /// Internal here, so only ResourceContentManager can be created, while XNA's ContentManager
        /// is a public concrete class with a RootDirectory.
        /// </summary>
        internal ContentManager(IServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider;
        }

        /// <summary>The content of that name, built once and then returned again.</summary>
        public virtual T Load<T>(string assetName)
        {
            object asset;
            if (!this.loaded.TryGetValue(assetName, out asset))
            {
                // Builds from raw PNG bytes or a short text description, where XNA's content
                // manager reads compiled .xnb content.
                asset = this.build(typeof(T), assetName, this.readBytes(assetName));
                this.loaded[assetName] = asset;
            }
            return (T)asset;
        }

        internal abstract byte[] readBytes(string assetName);

        private GraphicsDevice device()
        {
            GraphicsDeviceManager manager = this.serviceProvider.GetService(typeof(GraphicsDeviceManager)) as GraphicsDeviceManager;
            // Without a registered GraphicsDeviceManager the device is null here and assets are
            // built without one, while XNA's content manager throws when it finds no graphics
            // device service.
            return manager == null ? null : manager.GraphicsDevice;
        }

        /// <summary>A Texture2D from PNG bytes, a SpriteFont from "family, points, style", an Effect from its listing.</summary>
        private object build(Type type, string assetName, byte[] bytes)
        {
            if (type == typeof(Texture2D))
            {
                using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(new MemoryStream(bytes)))
                {
                    Texture2D texture = new Texture2D(this.device(), bitmap.Width, bitmap.Height);
                    Color[] pixels = new Color[bitmap.Width * bitmap.Height];
                    for (int y = 0; y < bitmap.Height; y++)
                    {
                        for (int x = 0; x < bitmap.Width; x++)
                        {
                            System.Drawing.Color c = bitmap.GetPixel(x, y);
                            pixels[y * bitmap.Width + x] = new Color(c.R, c.G, c.B, c.A);
                        }
                    }
                    texture.SetData(pixels);
                    return texture;
                }
            }

            string text = System.Text.Encoding.UTF8.GetString(bytes).Trim();
            if (type == typeof(SpriteFont))
            {
                string[] parts = text.Split(',');
                System.Drawing.FontStyle style = (System.Drawing.FontStyle)Enum.Parse(typeof(System.Drawing.FontStyle), parts[2].Trim());
                return new SpriteFont(new System.Drawing.Font(parts[0].Trim(), float.Parse(parts[1].Trim(), System.Globalization.CultureInfo.InvariantCulture), style, System.Drawing.GraphicsUnit.Point));
            }
            if (type == typeof(Effect))
            {
                // Each line is "technique NAME" or "parameter NAME ELEMENTS".
                Effect effect = new Effect(this.device());
                foreach (string line in text.Split('\n'))
                {
                    string[] words = line.Split(new[] { ' ', '\t', '\r' }, StringSplitOptions.RemoveEmptyEntries);
                    if (words.Length == 2 && words[0] == "technique")
                        effect.Techniques.items.Add(new EffectTechnique(words[1]));
                    else if (words.Length == 3 && words[0] == "parameter")
                        effect.Parameters.items.Add(new EffectParameter(words[1], int.Parse(words[2])));
                }
                if (effect.Techniques.items.Count > 0) effect.CurrentTechnique = effect.Techniques.items[0];
                return effect;
            }
            throw new ContentLoadException("Content of type " + type.Name + " cannot be loaded: " + assetName);
        }
    }

    /// <summary>Loads content from the byte[] resources of a ResourceManager.</summary>
    public class ResourceContentManager : ContentManager
    {
        private readonly ResourceManager resourceManager;

        public ResourceContentManager(IServiceProvider serviceProvider, ResourceManager resourceManager)
            : base(serviceProvider)
        {
            if (resourceManager == null) throw new ArgumentNullException("resourceManager");
            this.resourceManager = resourceManager;
        }

        internal override byte[] readBytes(string assetName)
        {
            byte[] bytes = this.resourceManager.GetObject(assetName) as byte[];
            if (bytes == null) throw new ContentLoadException("The resource " + assetName + " was not found.");
            return bytes;
        }
    }
}
