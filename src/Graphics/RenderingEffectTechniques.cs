/*
 * Declares the internal RenderingEffectTechniques enum with two members, ColorSaturation being
 * zero.
 */
namespace FlexNA.Framework.Graphics {
	internal enum RenderingEffectTechniques {
		ColorSaturation,
		TextureSaturation,
	}
}
