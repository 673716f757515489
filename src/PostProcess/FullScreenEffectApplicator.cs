/*
 * Offers blur, bloom and glow post-process effects through one shared FullScreenBloom. Each method
 * picks a BloomSettings preset, then overrides saturation and other fields, sets Spread and draws
 * one or more passes. The caller must render the scene into SourceTexture before calling one.
 * Negative amounts are made positive first.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FlexNA.Framework;

namespace FlexNA.Framework.PostProcess
{
	public class FullScreenEffectApplicator
	{
		public enum BloomOptions
		{
			Normal,
			Soft,
			Subtle
		}

		FullScreenBloom bloom;
		GraphicsDevice graphicsDevice;

		/// <summary>
		/// The render target that the effects read; render the scene into it before applying one.
		/// </summary>
		public RenderTarget2D SourceTexture
		{
			get { return this.bloom.SourceTexture; }
		}

		public FullScreenEffectApplicator(GraphicsDevice device)
		{
			if (device == null)
			{
				throw new ArgumentNullException("device", "The graphics device cannot be null when passed to the "+this.GetType().Name+" constructor.");
			}

			this.graphicsDevice = device;

			bloom = new FullScreenBloom(device);
		}

		public void GaussianBlur(float amount, float saturation, SpriteBatch spriteBatch, GameTime gameTime)
		{
			// A negative amount is negated, so -2 becomes 2.
			if (amount < 0)
			{
				amount = Math.Abs(amount);
			}

			bloom.Settings = BloomSettings.Blurry;
			bloom.Settings.BaseSaturation = saturation;
			bloom.Settings.BloomSaturation = saturation;
			bloom.Spread = amount;
			bloom.Settings.BlurAmount = amount;
			bloom.Draw(spriteBatch, gameTime);
			// The two later passes use spread 1, so the call draws three times in all and leaves
			// Spread at 1.
			bloom.Spread = 1;
			bloom.Draw(spriteBatch, gameTime);
			bloom.Draw(spriteBatch, gameTime);
		}

		public void FacetedBlur(float amount, float saturation, SpriteBatch spriteBatch, GameTime gameTime)
		{
			if (amount < 0)
			{
				amount = Math.Abs(amount);
			}

			bloom.Settings = BloomSettings.Blurry;
			bloom.Settings.BaseSaturation = saturation;
			bloom.Settings.BloomSaturation = saturation;
			bloom.Settings.BaseIntensity = 0f;

			// Spread stays at amount after this single pass; every other method sets Spread itself
			// before drawing.
			bloom.Spread = amount;

			bloom.Draw(spriteBatch, gameTime);
		}

		public void Bloom(float amount, BloomOptions options, float base_saturation, float bloom_saturation, SpriteBatch spriteBatch, GameTime gameTime)
		{
			if (amount < 0)
			{
				amount = Math.Abs(amount);
			}

			// A value outside the three names matches no case and keeps the previously assigned
			// Settings.
			switch (options)
			{
				case BloomOptions.Normal:
					bloom.Settings = BloomSettings.Default;
					break;
				case BloomOptions.Soft:
					bloom.Settings = BloomSettings.Soft;
					break;
				case BloomOptions.Subtle:
					bloom.Settings = BloomSettings.Subtle;
					break;
			}

			// The chosen preset keeps its threshold, blur and base intensity.
			bloom.Settings.BloomIntensity = amount;
			bloom.Settings.BaseSaturation = base_saturation;
			bloom.Settings.BloomSaturation = bloom_saturation;

			bloom.Spread = 1;
			bloom.Draw(spriteBatch, gameTime);
		}

		/// <summary>
		/// Uses the Default preset with a caller-given threshold in place of a named preset.
		/// </summary>
		public void Bloom(float amount, float threshold, float base_saturation, float bloom_saturation, SpriteBatch spriteBatch, GameTime gameTime)
		{
			if (amount < 0)
			{
				amount = Math.Abs(amount);
			}

			bloom.Settings = BloomSettings.Default;
			bloom.Settings.BaseSaturation = base_saturation;
			bloom.Settings.BloomSaturation = bloom_saturation;
			bloom.Settings.BloomThreshold = threshold;
			bloom.Settings.BloomIntensity = amount;

			bloom.Spread = 1;
			bloom.Draw(spriteBatch, gameTime);
		}

		public void Glow(float spread, bool faceted, float base_saturation, float glow_saturation, SpriteBatch spriteBatch, GameTime gameTime)
		{
			if (spread < 0)
			{
				spread = Math.Abs(spread);
			}

			bloom.Settings = BloomSettings.Soft;
			bloom.Settings.BaseSaturation = base_saturation;
			bloom.Settings.BloomSaturation = glow_saturation;

			// The first pass uses the spread when faceted, otherwise 1.
			bloom.Spread = faceted ? spread : 1;
			// BlurAmount takes the spread whether or not faceted is set; only the first pass's
			// Spread differs. For example, with spread 3 and faceted true, the passes use spreads
			// 3, 1 and 1.
			bloom.Settings.BlurAmount = spread;
			bloom.Draw(spriteBatch, gameTime);
			bloom.Spread = 1;
			bloom.Draw(spriteBatch, gameTime);
			bloom.Draw(spriteBatch, gameTime);
		}
	}
}
