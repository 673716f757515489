using System;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using FlexNA.Framework.Application;

namespace FlexNA.Framework.Graphics
{
    /// The Renderer2D class is a custom implementation of the XNA SpriteBatch.  This class contains
    /// additional capabilities that are geared towards '2D Rending'.
    public class Renderer2D : SpriteBatch
    {
        #region Effect Parameter Names
        /// <summary>
        /// Names of techniques and parameters looked up on the effect; they must match the shader
        /// exactly, or the lookups in setEffectTechnique and applyEffectParameters fail.
        /// </summary>
        private const string COLOR_SATURATION = "ColorSaturation";
        private const string TEXTURE_SATURATION = "TextureSaturation";
        private const string LEVEL = "level";
        private const string TINT = "tint";
        private const string OPACITY = "opacity";
        #endregion

        /////////////////////////////////////////////////////////////
        //PRIVATE FIELDS
        private Effect effect;
        /// <summary>
        /// Set only by BeginRendering and BeginControlRendering and cleared by End;
        /// checkForBeginRendering reads it so Render* calls throw outside a rendering pass.
        /// </summary>
        private bool renderingBegan;
        private bool controlRenderingBegan;
        /// <summary>
        /// While true, the overridden Draw and DrawString calls push tint, saturation and opacity
        /// to the stored effect; the plain Begin overloads leave it false, so those calls draw like
        /// an ordinary SpriteBatch.
        /// </summary>
        private bool inRenderMode;

        ///////////////////////////////////////////////////////////////

        #region RenderSettings
        //All of the following private fields are used for all of the overloaded Render methods in this class..
        Vector2 _position;
        Vector2 _origin;
        Vector2 _scale;
        float _rotation;
        Rectangle _destRect;
        FlexColor _tint;
        float _saturation;
        float _opacity;
        ImageLayoutModes _layout;
        TextureAddressMode _horizontalTileMode;
        TextureAddressMode _verticalTileMode;
        SpriteEffects _spriteEffect;

        /// <summary>
        /// Holds one snapshot for SaveRenderSettings and RestoreRenderSettings. There is only one
        /// slot, so a second save overwrites the first; saves do not nest.
        /// </summary>
        private class SavedRenderSettings
        {
            public Vector2 Position=Vector2.Zero;
            public Vector2 Origin = Vector2.Zero;
            public Vector2 Scale = Vector2.One;
            public float Rotation=0.0f;
            public Rectangle DestRectangle = Rectangle.Empty;
            public Color Tint = Color.White;
            public float Saturation=1.0f;
            public float Opacity=1.0f;
            /// <summary>
            /// Layout and SpriteEffect keep their enum defaults until the first save.
            /// </summary>
            public ImageLayoutModes Layout;
            public TextureAddressMode HorizontalTileMode = TextureAddressMode.Wrap;
            public TextureAddressMode VerticalTileMode = TextureAddressMode.Wrap;
            public SpriteEffects SpriteEffect;
        }

        public void RenderSetPosition(Vector2 position)
        {
            _position = position;
        }
        public void RenderSetOrigin(Vector2 origin)
        {
            _origin = origin;
        }
        public void RenderSetOrigin(float x, float y)
        {
            _origin = new Vector2(x, y);
        }
        public void RenderSetScale(Vector2 scale)
        {
            _scale = scale;
        }
        public void RenderSetScale(float scale)
        {
            _scale = new Vector2(scale);
        }
        public void RenderSetRotation(float rotation)
        {
            _rotation = rotation;
        }
        /// <summary>
        /// Setting a rectangle switches layout None to Stretch so the rectangle takes effect, but
        /// an explicit Zoom or Tile layout is kept.
        /// </summary>
        public void RenderSetDestinationRectangle(Rectangle rect)
        {
            _destRect = rect;
            if (_layout == ImageLayoutModes.None) _layout = ImageLayoutModes.Stretch;
        }
        public void RenderSetTint(FlexColor color)
        {
            _tint = color;
        }

        public void RenderSetSaturation(float amount)
        {
            _saturation = amount;
        }

        public void RenderSetOpacity(float amount)
        {
            _opacity = amount;
        }

        public void RenderSetLayoutMode(ImageLayoutModes layout)
        {
            _layout = layout;
        }
        public void RenderSetHorizontalTileMode(TextureAddressMode mode)
        {
            _horizontalTileMode = mode;
        }
        public void RenderSetVerticalTileMode(TextureAddressMode mode)
        {
            _verticalTileMode = mode;
        }
        public void RenderSetSpriteEffect(SpriteEffects spriteEffect)
        {
            _spriteEffect = spriteEffect;
        }

        /// <summary>
        /// A single instance is reused by every save; restoring before any save yields the defaults
        /// set in SavedRenderSettings.
        /// </summary>
        SavedRenderSettings savedRenderSettings = new SavedRenderSettings();
        
        #endregion


        #region Constructors
        /// <summary>
        /// This constructor takes in an XNA GraphicsDevice object and creates a new instance of a Renderer2D class.
        /// </summary>
        /// <param name="device">The XNA GraphicsDevice object that will be used for rendering.</param>
        public Renderer2D(GraphicsDevice device)
            : base(device)
        {
        }
        #endregion

        #region Overridden Methods
        /// <summary>
        /// This method begins a sprite batch operation using the default sort mode and render states.
        /// </summary>
        public new void Begin()
        {
            base.Begin();
        }

        /// <summary>
        /// This method prepares the graphics device for drawing and sets 
        /// the render state using the specified blend state.
        /// </summary>
        /// <param name="blendState">Blend state. Use BlendState.AlphaBlend for default blending.</param>
        public new void Begin(SpriteSortMode sortMode, BlendState blendState)
        {
            base.Begin(sortMode, blendState);
        }

        /// <summary>
        /// This method prepares the graphics device for drawing and sets the blend, depth stencil,
        /// rasterizer, and sampler states to the specified values.
        /// </summary>
        /// <param name="blendState">Blend state. Use BlendState.AlphaBlend for default blending.</param>
        /// <param name="depthStencilState">Depth stencil state. Use DepthStencilState.None for default mode.</param>
        /// <param name="rasterizerState">Rasterizer state. Use RasterizerState.CullCounterClockwise for default mode.</param>
        /// <param name="samplerState">Sampler state. Use SamplerState.LinearClamp for default mode.</param>
        public new void Begin(SpriteSortMode sortMode,
                             BlendState blendState,
                             SamplerState samplerState,
                             DepthStencilState depthStencilState,
                             RasterizerState rasterizerState)
        {
            base.Begin(sortMode, blendState, samplerState, depthStencilState, rasterizerState);
        }

        /// <summary>
        /// This method prepares the graphics device for drawing and sets the blend, depth stencil,
        /// rasterizer, and sampler states to the specified values.  This overload of the Begin method also allows
        /// the caller to specify an Effect object to be applied during the rendering process.
        /// </summary>
        /// <param name="blendState">Blend state. Use BlendState.AlphaBlend for default blending.</param>
        /// <param name="depthStencilState">Depth stencil state. Use DepthStencilState.None for default mode.</param>
        /// <param name="rasterizerState">Rasterizer state. Use RasterizerState.CullCounterClockwise for default mode.</param>
        /// <param name="samplerState">Sampler state. Use SamplerState.LinearClamp for default mode.</param>
        public new void Begin(SpriteSortMode sortMode,
                                 BlendState blendState,
                                 SamplerState samplerState,
                                 DepthStencilState depthStencilState,
                                 RasterizerState rasterizerState,
                                 Effect effect)
        {

            base.Begin(sortMode, blendState, samplerState, depthStencilState, rasterizerState, effect);
            // Kept so setEffectTechnique and applyEffectParameters have an effect to change. The
            // overloads without an effect leave this field as it was.
            this.effect = effect;


        }

        /// <summary>
        /// This method prepares the graphics device for drawing and sets the blend, depth stencil,
        /// rasterizer, and sampler states to the specified values.  This overload of the Begin method also allows
        /// the caller to specify an Effect object to be applied during the rendering process.  Additionally, this overload
        /// takes in a transform Matrix that is applied to the rendering.
        /// </summary>
        /// <param name="blendState">Blend state. Use BlendState.AlphaBlend for default blending.</param>
        /// <param name="depthStencilState">Depth stencil state. Use DepthStencilState.None for default mode.</param>
        /// <param name="rasterizerState">Rasterizer state. Use RasterizerState.CullCounterClockwise for default mode.</param>
        /// <param name="samplerState">Sampler state. Use SamplerState.LinearClamp for default mode.</param>
        /// <param name="transformMatrix">World View Projection matrix. Matrix.Identity produces the default.</param>
        public new void Begin(SpriteSortMode sortMode,
                                 BlendState blendState,
                                 SamplerState samplerState,
                                 DepthStencilState depthStencilState,
                                 RasterizerState rasterizerState,
                                 Effect effect,
                                 Matrix transformMatrix)
        {
            base.Begin(sortMode, blendState, samplerState, depthStencilState, rasterizerState, effect, transformMatrix);
            // Same as above; BeginRendering and BeginControlRendering go through this overload
            // with the saturate effect.
            this.effect = effect;
        }



        /// <summary>
        /// Called after all objects in the sortMode queue are drawn and exits deferred mode.
        /// </summary>
        public new void End()
        {
            // The flags are cleared after the batch is flushed, so any Render* call after End
            // throws until the next BeginRendering.
            base.End();
            renderingBegan = false;
            controlRenderingBegan = false;
            inRenderMode = false;

        }
        /// <summary>
        /// This method overrides the default Draw method of an XNA SpriteBatch.  In addition to the default drawing capability,
        /// the overriden Draw method also applies a Saturation level and Tint for the rendering of the texture, 
        /// </summary>
        /// <param name="texture">Texture to be drawn.</param>
        /// <param name="destinationRectangle">Rectangle in screen space to cover with the texture.  If this rectangle has a different size than the 
        /// source texture, scaling will occur.</param>
        /// <param name="color">The Tint to apply to the specified texture.</param>
        public new void Draw(Texture2D texture, Rectangle destinationRectangle, Color color)
        {
            // Only in render mode is the stored effect known to be the saturate effect; otherwise
            // the effect may be null or a different shader without these parameters.
            if (inRenderMode)
            {
                setEffectTechnique(RenderingEffectTechniques.TextureSaturation);
                // The draw color is also sent as the shader tint, while saturation and opacity
                // come from the current render settings.
                applyEffectParameters(color, _saturation, _opacity);
            }
            base.Draw(texture, destinationRectangle, color);
        }

        /// <summary>
        /// This method overrides the default Draw method of an XNA SpriteBatch.  In addition to the default drawing capability,
        /// the overriden Draw method also applies a Saturation level and Tint for the rendering of the texture, 
        /// </summary>
        /// <param name="texture">Texture to be drawn.</param>
        /// <param name="position">Center location of the sprite.</param>
        /// <param name="color">The Tint to apply to the specified texture.</param>
        public new void Draw(Texture2D texture, Vector2 position, Color color)
        {
            if (inRenderMode)
            {
                setEffectTechnique(RenderingEffectTechniques.TextureSaturation);
                applyEffectParameters(color, _saturation, _opacity);
            }
            base.Draw(texture, position, color);
        }

        /// <summary>
        /// This method overrides the default Draw method of an XNA SpriteBatch.  In addition to the default drawing capability,
        /// the overriden Draw method also applies a Saturation level and Tint for the rendering of the texture, 
        /// </summary>
        /// <param name="texture">Texture to be drawn.</param>
        /// <param name="destinationRectangle">Rectangle in screen space to cover with the texture.  If this rectangle has a different size than the 
        /// source texture, scaling will occur.</param>
        /// <param name="sourceRectangle">Optional region on the texture that will be rendered. If null - draws full texture.</param>
        /// <param name="color">The Tint to apply to the specified texture.</param>
        public new void Draw(Texture2D texture, Rectangle destinationRectangle, Rectangle? sourceRectangle, Color color)
        {
            if (inRenderMode)
            {
                setEffectTechnique(RenderingEffectTechniques.TextureSaturation);
                applyEffectParameters(color, _saturation, _opacity);
            }
            base.Draw(texture, destinationRectangle, sourceRectangle, color);
        }

        /// <summary>
        /// This method overrides the default Draw method of an XNA SpriteBatch.  In addition to the default drawing capability,
        /// the overriden Draw method also applies a Saturation level and Tint for the rendering of the texture, 
        /// </summary>
        /// <param name="texture">Texture to be drawn.</param>
        /// <param name="position">Center location of the sprite.</param>
        /// <param name="sourceRectangle">Optional region on the texture that will be rendered. If null - draws full texture.</param>
        /// <param name="color">The Tint to apply to the specified texture.</param>
        public new void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color)
        {
            if (inRenderMode)
            {
                setEffectTechnique(RenderingEffectTechniques.TextureSaturation);
                applyEffectParameters(color, _saturation, _opacity);
            }
            base.Draw(texture, position, sourceRectangle, color);
        }

        /// <summary>
        /// This method overrides the default Draw method of an XNA SpriteBatch.  In addition to the default drawing capability,
        /// the overriden Draw method also applies a Saturation level and Tint for the rendering of the texture, 
        /// </summary>
        /// <param name="texture">Texture to be drawn.</param>
        /// <param name="destinationRectangle">Rectangle in screen space to cover with the texture.  If this rectangle has a different size than the 
        /// source texture, scaling will occur.</param>
        /// <param name="sourceRectangle">Optional region on the texture that will be rendered. If null - draws full texture.</param>
        /// <param name="color">The Tint to apply to the specified texture.</param>
        /// <param name="rotation">Rotation specified in radians.</param>
        /// <param name="origin">Center of the rotation. (0,0) default.</param>
        /// <param name="effects">SpriteEffects.FlipVertically and SpriteEffects.FlipHorizontal can be used here.</param>
        /// <param name="layerDepth">Z-axis layer depth. (In 2D?).</param>
        public new void Draw(Texture2D texture, Rectangle destinationRectangle, Rectangle? sourceRectangle, Color color, float rotation, Vector2 origin,
                            SpriteEffects effects, float layerDepth)
        {
            if (inRenderMode)
            {
                setEffectTechnique(RenderingEffectTechniques.TextureSaturation);
                applyEffectParameters(color, _saturation, _opacity);
            }
            base.Draw(texture, destinationRectangle, sourceRectangle, color, rotation, origin, effects, layerDepth);
        }

        /// <summary>
        /// This method overrides the default Draw method of an XNA SpriteBatch.  In addition to the default drawing capability,
        /// the overriden Draw method also applies a Saturation level and Tint for the rendering of the texture, 
        /// </summary>
        /// <param name="texture">Texture to be drawn.</param>
        /// <param name="position">Center location of the sprite.</param>
        /// <param name="sourceRectangle">Optional region on the texture that will be rendered. If null - draws full texture.</param>
        /// <param name="color">The Tint to apply to the specified texture.</param>
        /// <param name="rotation">Rotation specified in radians.</param>
        /// <param name="origin">Center of the rotation. (0,0) default.</param>
        /// <param name="scale">Scale of the sprite.</param>
        /// <param name="effects">SpriteEffects.FlipVertically and SpriteEffects.FlipHorizontal can be used here.</param>
        /// <param name="layerDepth">Z-axis layer depth. (In 2D?).</param>
        public new void Draw(Texture2D texture,
                              Vector2 position,
                              Rectangle? sourceRectangle,
                              Color color,
                              float rotation,
                              Vector2 origin,
                              float scale,
                              SpriteEffects effects,
                              float layerDepth)
        {
            if (inRenderMode)
            {
                setEffectTechnique(RenderingEffectTechniques.TextureSaturation);
                applyEffectParameters(color, _saturation, _opacity);
            }
            base.Draw(texture, position, sourceRectangle, color, rotation, origin, scale, effects, layerDepth);
        }

        /// <summary>
        /// This method overrides the default Draw method of an XNA SpriteBatch.  In addition to the default drawing capability,
        /// the overriden Draw method also applies a Saturation level and Tint for the rendering of the texture, 
        /// </summary>
        /// <param name="texture">Texture to be drawn.</param>
        /// <param name="position">Center location of the sprite.</param>
        /// <param name="sourceRectangle">Optional region on the texture that will be rendered. If null - draws full texture.</param>
        /// <param name="color">The Tint to apply to the specified texture.</param>
        /// <param name="rotation">Rotation specified in radians.</param>
        /// <param name="origin">Center of the rotation. (0,0) default.</param>
        /// <param name="scale">Scale of the sprite.</param>
        /// <param name="effects">SpriteEffects.FlipVertically and SpriteEffects.FlipHorizontal can be used here.</param>
        /// <param name="layerDepth">Z-axis layer depth. (In 2D?).</param>
        public new void Draw(Texture2D texture,
                              Vector2 position,
                              Rectangle? sourceRectangle,
                              Color color,
                              float rotation,
                              Vector2 origin,
                              Vector2 scale,
                              SpriteEffects effects,
                              float layerDepth)
        {
            if (inRenderMode)
            {
                setEffectTechnique(RenderingEffectTechniques.TextureSaturation);
                applyEffectParameters(color, _saturation, _opacity);
            }
            base.Draw(texture, position, sourceRectangle, color, rotation, origin, scale, effects, layerDepth);
        }


        public new void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color)
        {
            if (inRenderMode)
            {
                setEffectTechnique(RenderingEffectTechniques.TextureSaturation);
                applyEffectParameters(color, _saturation, _opacity);
            }
            base.DrawString(spriteFont, text, position, color);
        }
        public new void DrawString(SpriteFont spriteFont, StringBuilder text, Vector2 position, Color color)
        {
            if (inRenderMode)
            {
                setEffectTechnique(RenderingEffectTechniques.TextureSaturation);
                applyEffectParameters(color, _saturation, _opacity);
            }
            base.DrawString(spriteFont, text, position, color);
        }
        public new void DrawString(SpriteFont spriteFont,
                               string text,
                               Vector2 position,
                               Color color,
                               float rotation,
                               Vector2 origin,
                               float scale,
                               SpriteEffects effects,
                               float layerDepth)
        {
            if (inRenderMode)
            {
                setEffectTechnique(RenderingEffectTechniques.TextureSaturation);
                applyEffectParameters(color, _saturation, _opacity);
            }
            base.DrawString(spriteFont, text, position, color, rotation, origin, scale, effects, layerDepth);
        }

        public new void DrawString(SpriteFont spriteFont,
                                    string text,
                                    Vector2 position,
                                    Color color,
                                    float rotation,
                                    Vector2 origin,
                                    Vector2 scale,
                                    SpriteEffects effects,
                                    float layerDepth)
        {
            if (inRenderMode)
            {
                setEffectTechnique(RenderingEffectTechniques.TextureSaturation);
                applyEffectParameters(color, _saturation, _opacity);
            }
            base.DrawString(spriteFont, text, position, color, rotation, origin, scale, effects, layerDepth);
        }

        public new void DrawString(SpriteFont spriteFont, 
                                StringBuilder text, 
                                Vector2 position, 
                                Color color,
                                float rotation,
                                Vector2 origin, 
                                float scale, 
                                SpriteEffects effects,
                                float layerDepth)
        {
            if (inRenderMode)
            {
                setEffectTechnique(RenderingEffectTechniques.TextureSaturation);
                applyEffectParameters(color, _saturation, _opacity);
            }
            base.DrawString(spriteFont, text, position, color, rotation, origin, scale, effects, layerDepth);
        }

        public new void DrawString(SpriteFont spriteFont, 
                        StringBuilder text, 
                        Vector2 position, 
                        Color color,
                        float rotation,
                        Vector2 origin, 
                        Vector2 scale, 
                        SpriteEffects effects,
                        float layerDepth)
        {
            if (inRenderMode)
            {
                setEffectTechnique(RenderingEffectTechniques.TextureSaturation);
                applyEffectParameters(color, _saturation, _opacity);
            }
            base.DrawString(spriteFont, text, position, color, rotation, origin, scale, effects, layerDepth);
        }


        #endregion
        #region Render Methods
        public void BeginRendering(BlendState blendState = null,
                                    SamplerState samplerState = null,
                                    DepthStencilState depthStencilState = null,
                                    RasterizerState rasterizerState = null, Matrix? transform = null)
        {
            // Both flags are set before Begin so the Render* methods and overridden draws accept
            // calls during this pass.
            renderingBegan = true;
            inRenderMode = true;

            // Each pass starts from default settings, so values set during an earlier pass never
            // carry over.
            ResetRenderSettings();

            if (blendState == null) blendState = BlendState.AlphaBlend;
            // A new RasterizerState has default values, with scissor testing off.
            if (rasterizerState == null) rasterizerState = new RasterizerState();
            if (transform == null) transform = Matrix.Identity;
            // Immediate mode draws each Render* call as it is made, in call order, with the saturate
            // effect's technique, parameters and sampler state of that call.
            Begin(SpriteSortMode.Immediate, blendState, samplerState, depthStencilState, rasterizerState, Resources.Effects.Saturate, transform.Value);

            
        }

        /// <summary>
        /// Variant for drawing controls. Scissor testing is enabled, so output is clipped to the
        /// device's scissor rectangle, which the caller must set.
        /// </summary>
        public void BeginControlRendering(BlendState blendState = null,
                                      Matrix? transform = null)
        {
            renderingBegan = true;
            controlRenderingBegan = true;
            inRenderMode = true;
            // A new rasterizer state is built on each call because ScissorTestEnable must be on,
            // and that differs from the stock states.
            RasterizerState rasterizerState = new RasterizerState();
            rasterizerState.ScissorTestEnable = true;

            if (transform == null) transform = Matrix.Identity;
            ResetRenderSettings();
            // A null blend state is passed through, and XNA SpriteBatch then uses alpha blending.
            // The sampler and depth states are null and use SpriteBatch defaults.
            Begin(SpriteSortMode.Immediate, blendState, null, null, rasterizerState, Resources.Effects.Saturate, transform.Value);

        }


        /// <summary>
        /// Draws text with its own saturation argument instead of the stored _saturation; opacity
        /// still comes from the render settings. Layer depth is always 0.
        /// </summary>
        public void RenderString(SpriteFont spriteFont,
                                        string text,
                                        Vector2 position,
                                        Color color,
                                        float rotation,
                                        Vector2 origin,
                                        Vector2 scale,
                                        SpriteEffects effects,
                                        float saturation=1.0f)
        {
            checkForBeginRendering();
            setEffectTechnique(RenderingEffectTechniques.TextureSaturation);
            // The text color is sent both as the shader tint and as the vertex color.
            applyEffectParameters(color, saturation,_opacity);
            base.DrawString(spriteFont, text, position, color, rotation, origin, scale, effects, 0);
        }

        public void RenderString(SpriteFont spriteFont,
                        StringBuilder text,
                        Vector2 position,
                        Color color,
                        float rotation,
                        Vector2 origin,
                        Vector2 scale,
                        SpriteEffects effects,
                        float saturation=1.0f)
        {
            checkForBeginRendering();
            setEffectTechnique(RenderingEffectTechniques.TextureSaturation);
            applyEffectParameters(color, saturation, _opacity);
            base.DrawString(spriteFont, text, position, color, rotation, origin, scale, effects, 0);
        }

        /// <summary>
        /// Fills a rectangle. With no texture, a white texture and the ColorSaturation technique
        /// are used so the tint alone sets the color; with a texture, the texture is tinted
        /// instead.
        /// </summary>
        public void RenderFillRectangle(Rectangle rectToFill,
                                        Texture2D fillTexture = null,
                                        FlexColor color = null,
                                        FlexColor tint = null,
                                        float saturation=1.0f)
        {
            checkForBeginRendering();
            // Null arguments fall back to white, which leaves the fill texture or texture colors
            // unchanged by color or tint.
            if (color == null) color = Color.White;
            if (tint == null) tint = Color.White;

            if (fillTexture == null)
            {
                fillTexture = Resources.Textures.WhiteFillTexture;
                setEffectTechnique(RenderingEffectTechniques.ColorSaturation);
                applyEffectParameters(tint, saturation, _opacity);
            }
            else
            {
                setEffectTechnique(RenderingEffectTechniques.TextureSaturation);
                applyEffectParameters(tint, saturation, _opacity);
            }

            
             
            //The following is due to the fact that when using RenderingEffectTechnique.ColorSaturation - 
            //we are using a allwhite texture.  This allows us to perform other color operations against the rectangle being filled.
            //In the case of ColorSaturation, the Tint color will be applied to the allwhite texture.
            base.Draw(fillTexture, rectToFill, color);
        }


        /// <summary>
        /// Draws a texture using the current render settings and layout. Throws
        /// InvalidOperationException outside BeginRendering or BeginControlRendering.
        /// </summary>
        public void RenderTexture(Texture2D texture, Rectangle? sourceRectangle = null)
        {
            checkForBeginRendering();
            setEffectTechnique(RenderingEffectTechniques.TextureSaturation);
            applyEffectParameters(_tint, _saturation, _opacity);
            int adjustedImageWidth;
            int adjustedImageHeight;
            // The zoom size is computed for every layout but only used by the Zoom case.
            prepareZoomLayout(texture.Width, texture.Height, _destRect, _scale, out adjustedImageWidth, out adjustedImageHeight);
            
            switch (_layout)
            {
                // Any layout value not listed below draws nothing.
                default:
                    break;
                case ImageLayoutModes.None:
                    // None uses position, scale and origin; the destination rectangle is ignored.
                    base.Draw(texture, _position, sourceRectangle, _tint, _rotation, _origin, _scale, _spriteEffect, 0);
                    break;
                case ImageLayoutModes.Stretch:
                    // Stretch fills the destination rectangle exactly, so _scale and aspect ratio
                    // are ignored.
                    base.Draw(texture,
                        new Rectangle(_destRect.X,
                                        _destRect.Y,
                                        _destRect.Width,
                                        _destRect.Height), sourceRectangle, _tint, _rotation, _origin,_spriteEffect, 0);
                    break;
                case ImageLayoutModes.Zoom:
                    // Zoom centers the fitted image in the rectangle. Example: rectangle
                    // 0,0,400,400 and image 400x200 gives Y += 200 - 100, so the image is drawn at
                    // 0,100. The shift is applied to a copy, so the settings stay as they were.
                    Rectangle zoomRect = _destRect;
                    zoomRect.X += _destRect.Width / 2 - adjustedImageWidth / 2;
                    zoomRect.Y += _destRect.Height / 2 - adjustedImageHeight / 2;
                    base.Draw(texture, new Rectangle(zoomRect.X, zoomRect.Y, adjustedImageWidth, adjustedImageHeight), sourceRectangle, _tint, _rotation, _origin, _spriteEffect, 0);
                    break;
                case ImageLayoutModes.Tile:
                    // Tile draws a source rectangle larger than the texture; the sampler address
                    // modes decide what fills the area outside it, and with Wrap the texture
                    // repeats.
                    SamplerState newState = new SamplerState();
                    newState.AddressU = _horizontalTileMode;
                    newState.AddressV = _verticalTileMode;
                    // Set directly on device sampler slot 0 and not restored, so it stays in
                    // effect for later draws on this device.
                    GraphicsDevice.SamplerStates[0] = newState;
                    // The source size is the destination size divided by scale, so once scaled it
                    // covers the rectangle. Example: width 300 at scale 2 uses a source width of
                    // 150, drawn at 300.
                    base.Draw(texture,
                        _position,
                        new Rectangle(0, 0, (int)(_destRect.Width * (1.0f / _scale.X)), (int)(_destRect.Height * (1.0f / _scale.Y))), _tint, _rotation, _origin,_scale,_spriteEffect, 0);
                    break;
            }
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// This method is used internally to set the effect technique.
        /// </summary>
        /// <param name="technique"></param>
        private void setEffectTechnique(RenderingEffectTechniques technique)
        {
            // Any other technique value leaves the current technique unchanged.
            if(technique == RenderingEffectTechniques.ColorSaturation)
                effect.CurrentTechnique = effect.Techniques[COLOR_SATURATION];
            if (technique == RenderingEffectTechniques.TextureSaturation)
                effect.CurrentTechnique = effect.Techniques[TEXTURE_SATURATION];
            
        }

        /// <summary>
        /// This method is used internally to apply effect parameters.
        /// </summary>
        /// <param name="tint"></param>
        /// <param name="saturation"></param>
        private void applyEffectParameters(FlexColor tint, float saturation, float opacity)
        {
            // Sets the shader's level, tint and opacity parameters; saturation is sent as level.
            effect.Parameters[LEVEL].SetValue(saturation);
            effect.Parameters[TINT].SetValue(tint.Vector4);
            effect.Parameters[OPACITY].SetValue(opacity);
        }

        private void checkForBeginRendering()
        {
            if (!renderingBegan)
                throw new InvalidOperationException("BeginRendering must be called before using any basic rendering methods.");
        }

        /// <summary>
        /// Guard for control drawing; BeginControlRendering sets the flag and End clears it.
        /// </summary>
        private void checkForBeginControlRendering()
        {
            if (!controlRenderingBegan)
                throw new InvalidOperationException("BeginControlRendering must be called before using any control rendering methods.");
        }

        /// <summary>
        /// Prepares a zoom image for rendering.
        /// </summary>
        /// <param name="imageWidth"></param>
        /// <param name="imageHeight"></param>
        /// <param name="scaledDrawBounds"></param>
        /// <param name="adjustedBGImageWidth"></param>
        /// <param name="adjustedBGImageHeight"></param>
        private void prepareZoomLayout(int imageWidth, int imageHeight, Rectangle scaledDrawBounds, Vector2 scale, out int adjustedBGImageWidth, out int adjustedBGImageHeight)
        {
            int scaledImageWidth = (int)(imageWidth * scale.X);
            int scaledImageHeight = (int)(imageHeight * scale.Y);

            // An empty bounds rectangle (the default) gives a ratio of 0, so the adjusted size is
            // 0x0.
            float xScale = (float)scaledDrawBounds.Width / (float)scaledImageWidth;
            float yScale = (float)scaledDrawBounds.Height / (float)scaledImageHeight;

            // Only when the width already matches exactly is the height ratio used instead; exact
            // matches in both directions keep the scaled size.
            if (xScale != 1.0)
            {
                adjustedBGImageWidth = (int)(scaledImageWidth * xScale);
                adjustedBGImageHeight = (int)(scaledImageHeight * xScale);
                // Scaling to full width can overflow the height, so the height is clamped and the
                // width reduced by the same factor.
                if (adjustedBGImageHeight > scaledDrawBounds.Height)
                {
                    float finalScale = (float)scaledDrawBounds.Height / (float)adjustedBGImageHeight;
                    adjustedBGImageHeight = scaledDrawBounds.Height;
                    adjustedBGImageWidth = (int)(adjustedBGImageWidth * finalScale);
                }
            }
            else if (yScale != 1.0)
            {
                adjustedBGImageHeight = (int)(scaledImageHeight * yScale);
                adjustedBGImageWidth = (int)(scaledImageWidth * yScale);
                // Same clamp for the other direction, so the result always fits inside the bounds.
                if (adjustedBGImageWidth > scaledDrawBounds.Width)
                {
                    float finalScale = (float)scaledDrawBounds.Width / (float)adjustedBGImageWidth;
                    adjustedBGImageWidth = scaledDrawBounds.Width;
                    adjustedBGImageHeight = (int)(adjustedBGImageHeight * finalScale);
                }
            }
            else
            {
                adjustedBGImageWidth = scaledImageWidth;
                adjustedBGImageHeight = scaledImageHeight;
            }

        }

        /// <summary>
        /// Draws four copies of a parallax layer, at its position and offset by one texture size on
        /// each axis opposite the sign of its world position, so the wrapping layer leaves no gaps.
        /// When a position component is 0, its sign is 0 and the copies on that axis overlap.
        /// </summary>
        internal void renderParallax(ScreenElement2D sprite, Vector2 startPosition, Vector2 origin)
        {
            // The layer's world offset is relative to startPosition, and the given origin is taken
            // away.
            Vector2 spritePos = startPosition + sprite.World.Position - origin;

            RenderSetPosition(spritePos);
            RenderSetTint(sprite.Tint);
            RenderSetOrigin(sprite.World.Origin);
            RenderSetScale(sprite.World.Scale);

            // Each RenderTexture call uses the current layout and destination settings, so the
            // caller's layout controls how each copy is drawn.
            RenderTexture(sprite.Texture);
            // Copy shifted one texture width horizontally. Example: X = 30 with width 256 draws a
            // second copy at spritePos.X - 256.
            RenderSetPosition(spritePos - new Vector2(Math.Sign(sprite.World.Position.X) * sprite.Texture.Width, 0));
            RenderTexture(sprite.Texture);
            RenderSetPosition(spritePos - new Vector2(0, Math.Sign(sprite.World.Position.Y) * sprite.Texture.Height));
            RenderTexture(sprite.Texture);
            RenderSetPosition(spritePos - new Vector2(Math.Sign(sprite.World.Position.X) * sprite.Texture.Width, Math.Sign(sprite.World.Position.Y) * sprite.Texture.Height));
            RenderTexture(sprite.Texture);
        }
        /// <summary>
        /// Saves the current render settings - for use in other rendering operations.
        /// </summary>
        public void SaveRenderSettings()
        {
            // Copies every render setting; all are value types, so later changes do not affect the
            // snapshot.
            savedRenderSettings.Position = _position;
            savedRenderSettings.Origin = _origin;
            savedRenderSettings.Scale = _scale;
            savedRenderSettings.Rotation = _rotation;
            savedRenderSettings.DestRectangle = _destRect;
            savedRenderSettings.Tint = _tint;
            savedRenderSettings.Saturation = _saturation;
            savedRenderSettings.Opacity = _opacity;
            savedRenderSettings.Layout = _layout;
            savedRenderSettings.HorizontalTileMode = _horizontalTileMode;
            savedRenderSettings.VerticalTileMode = _verticalTileMode;
            savedRenderSettings.SpriteEffect = _spriteEffect;
        }

        /// <summary>
        /// Restores a previously saved set of render settings - for use in other rendering operations.
        /// </summary>
        public void RestoreRenderSettings()
        {
            // Restores all settings together; the snapshot itself is kept and can be restored
            // again.
            _position = savedRenderSettings.Position;
            _origin = savedRenderSettings.Origin;
            _scale = savedRenderSettings.Scale;
            _rotation = savedRenderSettings.Rotation;
            _destRect = savedRenderSettings.DestRectangle;
            _tint = savedRenderSettings.Tint;
            _saturation = savedRenderSettings.Saturation;
            _opacity = savedRenderSettings.Opacity;
            _layout = savedRenderSettings.Layout;
            _horizontalTileMode = savedRenderSettings.HorizontalTileMode;
            _verticalTileMode = savedRenderSettings.VerticalTileMode;
            _spriteEffect = savedRenderSettings.SpriteEffect;
        }
        /// <summary>
        /// Resets the render settings to defaults.
        /// </summary>
        public void ResetRenderSettings()
        {
            // These defaults must match the ones in SavedRenderSettings, so restoring without an
            // earlier save gives the same result as a reset.
            _position = Vector2.Zero;
            _origin = Vector2.Zero;
            _scale = Vector2.One;
            _rotation = 0;
            _destRect = Rectangle.Empty;
            _tint = Color.White;
            _saturation = 1.0f;
            _opacity = 1.0f;
            // With None, RenderTexture draws at _position until a destination rectangle or another
            // layout is set.
            _layout = ImageLayoutModes.None;
            _horizontalTileMode = TextureAddressMode.Wrap;
            _verticalTileMode = TextureAddressMode.Wrap;
            _spriteEffect = SpriteEffects.None;
        }
        #endregion
    }
}
