namespace FlexNA.Framework.PostProcess
{
    /// <summary>
    /// The settings of one bloom pass. Each preset returns a new instance, so a caller may change
    /// the one it was given without changing the preset.
    /// </summary>
    public class BloomSettings
    {
        /// <summary>Brightness from 0 to 1 below which a pixel does not bloom.</summary>
        public float BloomThreshold;

        /// <summary>Standard deviation of the gaussian blur.</summary>
        public float BlurAmount;

        /// <summary>How strongly the blurred image is added.</summary>
        public float BloomIntensity;

        /// <summary>How strongly the original image is kept.</summary>
        public float BaseIntensity;

        /// <summary>Colour saturation of the blurred image.</summary>
        public float BloomSaturation;

        /// <summary>Colour saturation of the original image.</summary>
        public float BaseSaturation;

        private BloomSettings(float bloomThreshold, float blurAmount, float bloomIntensity, float baseIntensity)
        {
            this.BloomThreshold = bloomThreshold;
            this.BlurAmount = blurAmount;
            this.BloomIntensity = bloomIntensity;
            this.BaseIntensity = baseIntensity;
            this.BloomSaturation = 1f;
            this.BaseSaturation = 1f;
        }

        /// <summary>Blooms the brighter parts of the image.</summary>
        public static BloomSettings Default
        {
            get { return new BloomSettings(0.25f, 4f, 1.25f, 1f); }
        }

        /// <summary>Blooms the whole image softly.</summary>
        public static BloomSettings Soft
        {
            get { return new BloomSettings(0f, 3f, 1f, 1f); }
        }

        /// <summary>Blooms only the brightest parts, lightly.</summary>
        public static BloomSettings Subtle
        {
            get { return new BloomSettings(0.5f, 2f, 1f, 1f); }
        }

        /// <summary>Blurs the whole image, keeping little of the original.</summary>
        public static BloomSettings Blurry
        {
            get { return new BloomSettings(0f, 2f, 1f, 0.1f); }
        }
    }
}
