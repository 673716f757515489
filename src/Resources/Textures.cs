/*
 * Holds the framework's built-in textures as static properties and fills them in once. LoadContent
 * builds a one-pixel white texture on the current graphics device and loads the rest by name from
 * an embedded resource set. Later calls return at once while Loaded is true.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using FlexNA.Framework.Application;
using System.Resources;
using FlexNA.Framework.Graphics;

namespace FlexNA.Framework.Resources
{
    /// <summary>
    /// Built in Textures provided by the Framework
    /// </summary>
    public static class Textures
    {
        static bool loaded;

        /// <summary>
        /// Only framework code can set this; clearing it lets the next LoadContent reload every
        /// texture.
        /// </summary>
        public static bool Loaded
        {
            get
            {
                return loaded;
            }
            internal set
            {
                loaded = value;
            }
        }

        /// <summary>
        /// The setters are public, so callers can swap any texture, and LoadContent leaves the
        /// textures alone once Loaded is true.
        /// </summary>
        public static Texture2D WhiteFillTexture
        {
            get;
            set;
        }

        public static Texture2D FlexNA_Icon
        {
            get;
            set;
        }

        public static Texture2D FlexNA_Close_Button_On
        {
            get;
            set;
        }

        public static Texture2D FlexNA_Close_Button_Off
        {
            get;
            set;
        }

        public static Texture2D FlexNA_Maximize_Button_On
        {
            get;
            set;
        }

        public static Texture2D FlexNA_Maximize_Button_Off
        {
            get;
            set;
        }

        public static Texture2D FlexNA_Restore_Button_On
        {
            get;
            set;
        }

        public static Texture2D FlexNA_Restore_Button_Off
        {
            get;
            set;
        }

        public static void LoadContent(GameServiceContainer service)
        {
            if (!Loaded)
            {
                // Content comes from the compiled resource set rather than a content folder, so
                // each name below is a resource key.
                ResourceContentManager resourceContent = new ResourceContentManager(service, BuiltInContent.ResourceManager);

                // FlexApp.CurrentGraphicsDevice must already exist when this runs.
                Textures.WhiteFillTexture = TextureCreationMethods.GetBlankTexture(FlexApp.CurrentGraphicsDevice, Color.White, 1);
                Textures.FlexNA_Icon = resourceContent.Load<Texture2D>("FlexNA_Icon");
                Textures.FlexNA_Close_Button_On = resourceContent.Load<Texture2D>("FlexNA_Close_Button_On");
                Textures.FlexNA_Close_Button_Off = resourceContent.Load<Texture2D>("FlexNA_Close_Button_Off");
                Textures.FlexNA_Maximize_Button_On = resourceContent.Load<Texture2D>("FlexNA_Maximize_Button_On");
                Textures.FlexNA_Maximize_Button_Off = resourceContent.Load<Texture2D>("FlexNA_Maximize_Button_Off");
                Textures.FlexNA_Restore_Button_On = resourceContent.Load<Texture2D>("FlexNA_Restore_Button_On");
                Textures.FlexNA_Restore_Button_Off = resourceContent.Load<Texture2D>("FlexNA_Restore_Button_Off");

                // Loaded is set last, so if any load throws it stays false and a later call starts
                // over, reloading the textures that had already loaded.
                Loaded = true;
            }
        }
    }
}
