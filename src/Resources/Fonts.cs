/*
 * Holds the built-in sprite fonts as static fields, loaded once from embedded resources.
 * LoadContent builds a ResourceContentManager over BuiltInContent.ResourceManager, loads each font
 * by its resource name and then sets Loaded. The fields stay null until that call has finished.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace FlexNA.Framework.Resources {
	public static class Fonts {

        public static SpriteFont TahomaRegular8pt;
        public static SpriteFont TahomaBold8pt;
        public static SpriteFont TahomaRegular18pt;
        public static SpriteFont TahomaRegular16pt;
		public static SpriteFont TahomaRegular10pt;
		public static SpriteFont TahomaRegular12pt;
        public static SpriteFont WebdingsRegular24pt;
        public static SpriteFont SegoeUISymbolRegular24pt;

        public static SpriteFont MarlettRegular24pt;

        /// <summary>
        /// Only code inside this assembly can set the flag, and LoadContent checks it to skip a
        /// second load.
        /// </summary>
        public static bool Loaded { get; internal set; }

		#region Initialization / Content Procedures

		internal static void LoadContent(GameServiceContainer service) {
			
			// Repeated calls return at once and leave the fonts already loaded in place.
			if (Fonts.Loaded) return;

			var content = new ResourceContentManager(service, BuiltInContent.ResourceManager);

            Fonts.TahomaRegular8pt = content.Load<SpriteFont>("TahomaRegular_8pt");
			Fonts.TahomaRegular18pt = content.Load<SpriteFont>("TahomaRegular_18pt");
            Fonts.TahomaRegular16pt = content.Load<SpriteFont>("TahomaRegular_16pt");
            Fonts.TahomaRegular12pt = content.Load<SpriteFont>("TahomaRegular_12pt");
			Fonts.TahomaRegular10pt = content.Load<SpriteFont>("TahomaRegular_10pt");
			Fonts.TahomaBold8pt = content.Load<SpriteFont>("TahomaBold_8pt");
			Fonts.WebdingsRegular24pt = content.Load<SpriteFont>("WebdingsRegular_24pt");
			Fonts.SegoeUISymbolRegular24pt = content.Load<SpriteFont>("SegoeUISymbolRegular_24pt");
			Fonts.MarlettRegular24pt = content.Load<SpriteFont>("MarlettRegular_24pt");

            // The flag is set only after every font has loaded, so if one load throws, a later
            // call loads the full set again.
            Loaded = true;

		}

		#endregion

	}
}
