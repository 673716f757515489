using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace FlexNA.Framework.Application.Interactive.Controls
{
    /// <summary>
    /// Describes a control border as three parts (outer border, base, inner border) and reports
    /// each edge's thickness as the sum over all three.
    /// </summary>
    public class Frame
    {
        private ControlFramePart outerBorderPart;
        private ControlFramePart basePart;
        private ControlFramePart innerBorderPart;

        /// <summary>
        /// Gets a non-drawing frame
        /// </summary>
        public static Frame None { get { return new Frame(false); } }

        /// <summary>
        /// Gets or sets the property value of the outer border part of this frame.
        /// </summary>
        public ControlFramePart OuterBorderPart { get { return outerBorderPart; } set { outerBorderPart = value; OnPartChanged(EventArgs.Empty); } }

        /// <summary>
        /// Gets or sets the property value of the base part of this frame.
        /// Typically this part holds the "background color" of the frame
        /// Generally expected to be a non-transparent color part 
        /// </summary>
        public ControlFramePart BasePart { get { return basePart; } set { basePart = value; OnPartChanged(EventArgs.Empty); } }

        /// <summary>
        /// Gets or sets the property value of the inner border part of this frame.
        /// </summary>
        public ControlFramePart InnerBorderPart { get { return innerBorderPart; } set { innerBorderPart = value; OnPartChanged(EventArgs.Empty); } }

        /// <summary>
        /// Raised whenever one of the three part properties is assigned, including from the
        /// constructor and when the same instance is assigned again. Changing a part's own sizes or
        /// textures does not raise it.
        /// </summary>
        public event EventHandler PartChanged;

        protected virtual void OnPartChanged(EventArgs e)
        {
            if (PartChanged != null)
                PartChanged(this, e);
        }



        /// <summary>
        /// Gets or sets whether the left edge of the frame should draw its contents
        /// </summary>
        public bool LeftEdgeEnabled { get; set; }

        /// <summary>
        /// Gets or sets whether the right edge of the frame should draw its contents
        /// </summary>
        public bool RightEdgeEnabled { get; set; }

        /// <summary>
        /// Gets or sets whether the top edge of the frame should draw its contents
        /// </summary>
        public bool TopEdgeEnabled { get; set; }

        /// <summary>
        /// Gets or sets whether the bottom edge of the frame should draw its contents
        /// </summary>
        public bool BottomEdgeEnabled { get; set; }

        /// <summary>
        /// Gets or sets whether to draw the frame or make it invisible
        /// </summary>
        public bool Visible { get; set; }

        /// <summary>
        /// Gets the property value of the thickness of the left edge of this frame.
        /// </summary>
        public int LeftEdgeSize { get { return GetCombinedBorderSizes("LeftEdgeSize"); } }

        /// <summary>
        /// Gets the property value of the thickness of the right edge of this frame.
        /// </summary>
        public int RightEdgeSize { get { return GetCombinedBorderSizes("RightEdgeSize"); } }

        /// <summary>
        /// Gets the property value of the thickness of the top edge of this frame.
        /// </summary>
        public int TopEdgeSize { get { return GetCombinedBorderSizes("TopEdgeSize"); } }


        /// <summary>
        /// Gets the property value of the thickness of the bottom edge of this frame.
        /// </summary>
        public int BottomEdgeSize { get { return GetCombinedBorderSizes("BottomEdgeSize"); } }

        /// <summary>
        /// Every ControlFramePart built here reads the shared white fill texture, so a Frame can
        /// only be created after the application's resources are loaded. Otherwise the part
        /// constructor throws InvalidOperationException. With enable_frame false, as Frame.None
        /// passes, all parts still exist with zero sizes, but the frame and every edge start
        /// hidden. Frame.None builds a new instance on every read, so changes made to it are not
        /// shared.
        /// </summary>
        public Frame(bool enable_frame = true)
        {
            // All parts start at zero thickness, so every edge size reads 0 until SetThickness or
            // a replacement part changes it.
            this.OuterBorderPart = new ControlFramePart(0, 0, 0, 0);
            this.InnerBorderPart = new ControlFramePart(0, 0, 0, 0);
            this.BasePart = new ControlFramePart(0, 0, 0, 0);

            Visible = enable_frame;

            LeftEdgeEnabled = enable_frame;
            RightEdgeEnabled = enable_frame;
            TopEdgeEnabled = enable_frame;
            BottomEdgeEnabled = enable_frame;

        
        }

        /// <summary>
        /// This method handles retrieving property values by reflection for any of the ControlFrameParts.
        /// </summary>
        /// <param name="propName">the name of the property containing the edge size in this frame part</param>
        /// <returns>the sum of the edge size for each part of this frame that exists.</returns>
        /// <exception cref="InvalidOperationException">If the property declarations have changed, or are unavailable.</exception>
        private int GetCombinedBorderSizes(String propName)
        {
            // Sums the named property over base, inner border and outer border; a null part adds
            // nothing. Example: base 4, inner 1 and outer 2 on the left edge give LeftEdgeSize 7.
            int combinedSize = 0;
            // record any errors when performing the reflection that occurr and collect them
            // so that the error message can be more informative.
            InvalidOperationException error = null;

            // base part size
            try
            {
                if (BasePart != null)
                {
                    Type type = BasePart.GetType();
                    // propName must match a property name on ControlFramePart exactly. Renaming
                    // LeftEdgeSize and the like there is not caught by the compiler and only fails
                    // here at runtime. A missing property or getter surfaces as the
                    // NullReferenceException caught below.
                    var propInfo = type.GetProperty(propName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
                    var get = propInfo.GetGetMethod(nonPublic: true); // get the getter method, public or not
                    int getResult = (int)get.Invoke(BasePart, null);
                    combinedSize += getResult;
                }
            }
            catch (NullReferenceException nre)
            {
                // BasePart is non-null here, so GetType cannot throw; the failure came from the
                // lookup. Each part is still tried after an earlier one fails, and only the last
                // failure is kept and thrown.
                error = new InvalidOperationException(GetErrorMsg1(propName, BasePart.GetType().Name), nre);
            }

            // inner border part size
            try
            {
                if (InnerBorderPart != null)
                {
                    Type type = InnerBorderPart.GetType();
                    var propInfo = type.GetProperty(propName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
                    var get = propInfo.GetGetMethod(nonPublic: true); // get the getter method, public or not
                    int getResult = (int)get.Invoke(InnerBorderPart, null);
                    combinedSize += getResult;
                }
            }
            catch (NullReferenceException nre)
            {
                error = new InvalidOperationException(GetErrorMsg1(propName, InnerBorderPart.GetType().Name), nre);
            }




            // outer border part size
            try
            {
                if (OuterBorderPart != null)
                {
                    Type type = OuterBorderPart.GetType();
                    var propInfo = type.GetProperty(propName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
                    var get = propInfo.GetGetMethod(nonPublic: true); // get the getter method, public or not
                    int getResult = (int)get.Invoke(OuterBorderPart, null);
                    combinedSize += getResult;
                }
            }
            catch (NullReferenceException nre)
            {
                error = new InvalidOperationException(GetErrorMsg1(propName, OuterBorderPart.GetType().Name), nre);
            }


            // Thrown only after all three parts were tried. A getter returning a non-int raises
            // InvalidCastException from the cast, which is not caught and escapes at once.
            if (error != null)
                throw error;

            // final result
            return combinedSize;

        }

        /// <summary>
        /// Gets an error message for a reflection exception retrieving property declarations.
        /// </summary>
        /// <param name="propName">the property name that failed to be retrieved.</param>
        /// <param name="typeName">the class name associated with the property</param>
        /// <returns>the error message</returns>
        private string GetErrorMsg1(String propName, String typeName)
        {
            return "Error retrieving property value.  Property '" + propName
                + "' is not defined or does not meet reflection search critera on type '" + typeName
                + "'.";
        }

        #region frame thickness
        /// <summary>
        /// Sets the frame thickness on each edge of the frame to a different size
        /// </summary>
        /// <param name="left">The thickness of the left edge</param>
        /// <param name="top">The thickness of the top edge</param>
        /// <param name="bottom">The thickness of the bottom edge</param>
        /// <param name="right">The thickness of the right edge</param>
        public void SetThickness(int left, int top, int bottom, int right)
        {
            // Only the base part changes. Border parts keep their own sizes, so the edge size
            // properties still add them on top. The parameter order is left, top, bottom, right,
            // which differs from ControlFramePart's constructor order (left, right, top, bottom).
            BasePart.LeftEdgeSize = left;
            BasePart.TopEdgeSize = top;
            BasePart.RightEdgeSize = right;
            BasePart.BottomEdgeSize = bottom;
        }

        /// <summary>
        /// Sets the frame thickness on each edge of the frame to the same size
        /// </summary>
        /// <param name="size">The new size of the frame thickness in pixels</param>
        public void SetThickness(int size)
        {
            // Border parts are untouched here too, so with a 2-pixel outer border SetThickness(5)
            // yields edge sizes of 7.
            BasePart.LeftEdgeSize = size;
            BasePart.TopEdgeSize = size;
            BasePart.RightEdgeSize = size;
            BasePart.BottomEdgeSize = size;
        }
        #endregion
    }
}
