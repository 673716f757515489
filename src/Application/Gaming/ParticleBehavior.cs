/*
 * Groups up to three optional RangeSlider animations (fade, rotate, scale) and an optional
 * ShortTicker expiration for one particle, and advances them together. All four start null and are
 * assigned through the properties. The three kill flags are fixed at construction, and each can be
 * changed later through its property.
 */
namespace FlexNA.Framework.Application.Gaming
{
    public class ParticleBehavior
    {
        #region Fields
        /// <summary>
        /// Any of these four members may be null, and Update skips a null one, so a behavior can
        /// drive any subset of them.
        /// </summary>
        private RangeSlider fade;
        private RangeSlider rotate;
        private RangeSlider scale;
        private ShortTicker expiration;
        private bool killOnFade;
        private bool killOnRotate;
        private bool killOnScale;
        #endregion



        #region Properties

        public RangeSlider Fade
        {
            get { return fade; }
            set { fade = value; }
        }

        public RangeSlider Rotate
        {
            get { return rotate; }
            set { rotate = value; }
        }

        public RangeSlider Scale
        {
            get { return scale; }
            set { scale = value; }
        }

        public ShortTicker Expiration
        {
            get { return expiration; }
            set { expiration = value; }
        }

        public bool KillOnFade
        {
            get { return killOnFade; }
            set { killOnFade = value; }
        }

        public bool KillOnRotate
        {
            get { return killOnRotate; }
            set { killOnRotate = value; }
        }

        public bool KillOnScale
        {
            get { return killOnScale; }
            set { killOnScale = value; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Sets all three kill flags to false.
        /// </summary>
        public ParticleBehavior() : this(false, false, false) { }

        /// <summary>
        /// Only the kill flags come from the arguments. Until the properties assign the sliders and
        /// the ticker, Update has nothing to advance.
        /// </summary>
        public ParticleBehavior(bool killWhenFadeFinishes, bool killWhenRotateFinishes, bool killWhenScaleFinishes)
        {
            this.fade = null;
            this.rotate = null;
            this.scale = null;
            this.expiration = null;
            this.killOnFade = killWhenFadeFinishes;
            this.killOnRotate = killWhenRotateFinishes;
            this.killOnScale = killWhenScaleFinishes;
        }

        #endregion

        /// <summary>
        /// Calls Update once on each assigned member, in the order fade, rotate, expiration, scale.
        /// With none assigned, it does nothing.
        /// </summary>
        public void Update()
        {
            if (fade != null) fade.Update();
            if (rotate != null) rotate.Update();
            if (expiration != null) expiration.Update();
            if (scale != null) scale.Update();
        }
    }
}
