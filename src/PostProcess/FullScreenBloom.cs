/*
 * Applies a bloom post-process: Draw reads the scene from SourceTexture, extracts its bright parts
 * into a half-size target, blurs them horizontally and then vertically by passing them between two
 * half-size targets, and combines the blur with the scene onto the back buffer. The scene must
 * already be drawn into SourceTexture before Draw, and Draw ends with the back buffer as the
 * active render target. Thresholds, intensities, saturations and blur amount come from Settings,
 * and Spread widens the blur taps. The shaders are the shared Resources.Effects instances, whose
 * parameters are overwritten on every Draw.
 */
using System;
using FlexNA.Framework.PostProcess;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FlexNA.Framework.PostProcess
{
    public class FullScreenBloom : IDisposable
    {
        public enum BufferTypes
        {
            PreBloom,
            BlurredHorizontally,
            BlurredBothWays,
            FinalResult,
        }
        
        GraphicsDevice graphicsDevice;
        /// <summary>
        /// Full back-buffer size; read in pass 1 as the source and in pass 4 as the base image.
        /// </summary>
        public RenderTarget2D SourceTexture;
        /// <summary>
        /// Half-size targets used in turn: the extract lands in renderTarget1, the horizontal blur
        /// in renderTarget2, the vertical blur back in renderTarget1.
        /// </summary>
        RenderTarget2D renderTarget1;
        RenderTarget2D renderTarget2;
        
        public BloomSettings Settings { get; set; }
        public float Spread { get; set; }
        public BufferTypes VisibleBuffer { get; set; }
        
        /// <summary>
        /// Sizes SourceTexture to the back buffer and both blur targets to half of it, rounding
        /// down, so 1280x721 gives 640x360; the sizes are read only here.
        /// </summary>
        public FullScreenBloom(GraphicsDevice device)
        {
            this.Settings = BloomSettings.Default;
            this.VisibleBuffer = BufferTypes.FinalResult;
            this.Spread = 1;
            if (device == null)
            {
                throw (new ArgumentNullException("device","This method does not accept a graphics device that is null."));
            }
            this.graphicsDevice = device;
            int w = device.PresentationParameters.BackBufferWidth;
            int h = device.PresentationParameters.BackBufferHeight;
            this.SourceTexture = new RenderTarget2D(this.graphicsDevice, w, h);
            w /= 2;
            h /= 2;
            this.renderTarget1 = new RenderTarget2D(this.graphicsDevice, w, h);
            this.renderTarget2 = new RenderTarget2D(this.graphicsDevice, w, h);
        }
        
        ~FullScreenBloom()
        {
            this.Dispose();
        }
        
        public void Dispose()
        {
            if (this.SourceTexture != null)
                this.SourceTexture.Dispose();
            if (this.renderTarget1 != null)
                this.renderTarget1.Dispose();
            if (this.renderTarget2 != null)
                this.renderTarget2.Dispose();
        }
        
        public void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            // Pass 1: draw the scene into rendertarget 1, using a
            // shader that extracts only the brightest parts of the image.
            FlexNA.Framework.Resources.Effects.BloomExtract.Parameters["BloomThreshold"].SetValue(
                Settings.BloomThreshold);
            DrawFullscreenQuad(spriteBatch, SourceTexture, 
                renderTarget1,
                FlexNA.Framework.Resources.Effects.BloomExtract,
                BufferTypes.PreBloom);

            // Pass 2: draw from rendertarget 1 into rendertarget 2,
            // using a shader to apply a horizontal gaussian blur filter.
            SetBlurEffectParameters(1.0f / renderTarget1.Width * Spread, 0);
            // The step set just above is one texel of the half-size target times Spread: width 640
            // and Spread 1 give 1/640 in texture coordinates.
            DrawFullscreenQuad(spriteBatch, renderTarget1, renderTarget2,
                FlexNA.Framework.Resources.Effects.GaussianBlur,
                BufferTypes.BlurredHorizontally);

            // Pass 3: draw from rendertarget 2 back into rendertarget 1,
            // using a shader to apply a vertical gaussian blur filter.
            SetBlurEffectParameters(0, 1.0f / renderTarget1.Height * Spread);
            DrawFullscreenQuad(spriteBatch, renderTarget2, renderTarget1,
                FlexNA.Framework.Resources.Effects.GaussianBlur,
                BufferTypes.BlurredBothWays);

            // Pass 4: draw both rendertarget 1 and the original scene
            // image back into the main backbuffer, using a shader that
            // combines them to produce the final bloomed result.
            graphicsDevice.SetRenderTarget(null);
            var parameters = FlexNA.Framework.Resources.Effects.BloomCombine.Parameters;

            parameters["BloomIntensity"].SetValue(Settings.BloomIntensity);
            parameters["BaseIntensity"].SetValue(Settings.BaseIntensity);
            parameters["BloomSaturation"].SetValue(Settings.BloomSaturation);
            parameters["BaseSaturation"].SetValue(Settings.BaseSaturation);

            // Binds the full-size scene to texture slot 1 for the combine effect while the sprite
            // batch supplies the blurred bloom in slot 0; clearing it afterwards leaves the scene
            // target unbound.
            graphicsDevice.Textures[1] = SourceTexture;
            Viewport viewport = graphicsDevice.Viewport;
            DrawFullscreenQuad(spriteBatch, renderTarget1,
                viewport.Width, viewport.Height,
                FlexNA.Framework.Resources.Effects.BloomCombine,
                BufferTypes.FinalResult);
            graphicsDevice.Textures[1] = null;
        }
        
        /// <summary>
        /// Draws into renderTarget at that target's size and then switches back to the back buffer,
        /// so each pass ends with no target set.
        /// </summary>
        void DrawFullscreenQuad(SpriteBatch spriteBatch, Texture2D texture,
            RenderTarget2D renderTarget, Effect effect,
            BufferTypes currentBuffer)
        {
            graphicsDevice.SetRenderTarget(renderTarget);

            DrawFullscreenQuad(spriteBatch, texture,
                renderTarget.Width, renderTarget.Height,
                effect,
                currentBuffer);
            graphicsDevice.SetRenderTarget(null);
        }
        
        void DrawFullscreenQuad(SpriteBatch spriteBatch, Texture2D texture,
            int width, int height, Effect effect, BufferTypes currentBuffer)
        {
            // The effect passed to Begin shades the quad, and Opaque blending overwrites the
            // destination rather than mixing with it.
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Opaque, null, null, null, effect);
            // Stretches the texture over the whole area, which in pass 4 scales the half-size
            // bloom up to the viewport.
            spriteBatch.Draw(texture, new Rectangle(0, 0, width, height), Color.White);
            spriteBatch.End();
        }

        /// <summary>
        /// Fills the blur effect's weight and offset arrays for one direction; dx and dy are the
        /// texture-coordinate step per texel, and in both calls from Draw one of them is zero.
        /// </summary>
        void SetBlurEffectParameters(float dx, float dy)
        {
            EffectParameter weightsParameter = FlexNA.Framework.Resources.Effects.GaussianBlur.Parameters["SampleWeights"];
            EffectParameter offsetsParameter = FlexNA.Framework.Resources.Effects.GaussianBlur.Parameters["SampleOffsets"];
            
            // The tap count follows the length of the shader's SampleWeights array; tap 0 is the
            // centre and each loop pass fills a mirrored pair.
            int sampleCount = weightsParameter.Elements.Count;
            float[] sampleWeights = new float[sampleCount];
            Vector2[] sampleOffsets = new Vector2[sampleCount];
            sampleWeights[0] = MathHelperEx.ComputeGaussian(0, Settings.BlurAmount);
            sampleOffsets[0] = new Vector2(0);
            float totalWeights = sampleWeights[0];
            
            // With 15 taps this runs 7 times and fills taps 1 to 14.
            for (int i = 0; i < sampleCount / 2; i++)
            {
                float weight = MathHelperEx.ComputeGaussian(i + 1, Settings.BlurAmount);

                sampleWeights[i * 2 + 1] = weight;
                sampleWeights[i * 2 + 2] = weight;

                totalWeights += weight * 2;

                // Pair i sits 1.5, 3.5, 5.5 and so on steps from the centre for i = 0, 1, 2, each
                // used once positive and once negative.
                float sampleOffset = i * 2 + 1.5f;

                Vector2 delta = new Vector2(dx, dy) * sampleOffset;

                sampleOffsets[i * 2 + 1] = delta;
                sampleOffsets[i * 2 + 2] = -delta;
            }
            
            // Dividing by the total makes the weights sum to 1, so the blur spreads brightness
            // without adding or removing any.
            for (int i = 0; i < sampleWeights.Length; i++)
            {
                sampleWeights[i] /= totalWeights;
            }

            weightsParameter.SetValue(sampleWeights);
            offsetsParameter.SetValue(sampleOffsets);            
        }
    }
}
