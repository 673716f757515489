/*
 * Loads five shared shader effects from built-in resources into public static fields, once per
 * Loaded state.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace FlexNA.Framework.Resources
{
	public static class Effects
	{
		public static Effect Default;
		public static Effect BloomExtract;
		public static Effect BloomCombine;
		public static Effect GaussianBlur;
		public static Effect Saturate;

		#region Loaded

		private static bool loaded;

		public static bool Loaded
		{
			get { return loaded; }
			internal set { loaded = value; }
		}

		#endregion

		public static void LoadContent(GameServiceContainer service)
		{
			// The Loaded guard makes repeat calls do nothing, and the fields stay null until the
			// first call. Its setter is internal, so code in this assembly can reset it to force a
			// reload.
			if (!Loaded)
			{
				ContentManager content = new ResourceContentManager(service, BuiltInContent.ResourceManager);

				Default = content.Load<Effect>("DefaultSpriteEffect");
				BloomExtract = content.Load<Effect>("BloomExtract");
				BloomCombine = content.Load<Effect>("BloomCombine");
				GaussianBlur = content.Load<Effect>("GaussianBlur");
				Saturate = content.Load<Effect>("Saturate");

				Loaded = true;
			}
		}
	}
}
