/*
 * A cropping overlay with four draggable corner handles and four shade polygons that darken the
 * image outside a crop area. The area is held as cropLeft, cropTop, width and height in control
 * coordinates. Each handle's ManipulationDelta handler updates those values, moves its own
 * TranslateTransform and, in rectangle mode, the neighbouring handles, then rewrites the shade
 * points. calibrate must run once the control's Width and Height are set; it places the area at
 * 10%–90% of a given image rectangle and records the aspect ratio. In polygon mode each corner
 * moves alone and the top and bottom shades carry six points, so the area can become a free
 * quadrilateral read through points.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace SkyManager
{
    public partial class cropper : UserControl
    {
        /// <summary>
        /// Any drag that leaves width or height at 120 px or less abandons the drag and resets the
        /// area.
        /// </summary>
        private const int zoom_limit = 120;

        /// <summary>
        /// Offsets of the top-left, top-right, bottom-left and bottom-right handles from their
        /// resting positions. calibrate treats the right handles as resting on the control's right
        /// edge and the bottom handles on its bottom edge, so their offsets are negative.
        /// </summary>
        private TranslateTransform c1_translate, c2_translate, c3_translate, c4_translate;
        /// <summary>
        /// Together with width and height these describe the crop area in control coordinates, as
        /// exposed by CropRect.
        /// </summary>
        private double cropLeft = 0;
        private double cropTop = 0;

        /// <summary>
        /// Backing value for LockAspect; when true, every handler derives the vertical delta from
        /// the horizontal one.
        /// </summary>
        bool bProp;

        /// <summary>
        /// These defaults are overwritten from the control's size at the start of calibrate.
        /// </summary>
        double width = 480, height = 800;
        /// <summary>
        /// Width over height of the area as last calibrated; the locked-aspect drags use it, and
        /// reset uses it to rebuild the image band.
        /// </summary>
        double ratio;

        /// <summary>
        /// Must be set before calibrate; it selects rounded, offset handles and six-point top and
        /// bottom shades.
        /// </summary>
        public bool polygon = false;

        /// <summary>
        /// Each corner handle gets its own transform and drag handler; the handlers alone keep the
        /// shades in step with the handles.
        /// </summary>
        public cropper()
        {
            InitializeComponent();

            c1_translate = new TranslateTransform();
            c2_translate = new TranslateTransform();
            c3_translate = new TranslateTransform();
            c4_translate = new TranslateTransform();

            HandleTopLeft.RenderTransform = c1_translate;
            HandleTopRight.RenderTransform = c2_translate;
            HandleBottomLeft.RenderTransform = c3_translate;
            HandleBottomRight.RenderTransform = c4_translate;

            HandleTopLeft.ManipulationDelta += c1_ManipulationDelta;
            HandleTopRight.ManipulationDelta += c2_ManipulationDelta;
            HandleBottomLeft.ManipulationDelta += c3_ManipulationDelta;
            HandleBottomRight.ManipulationDelta += c4_ManipulationDelta;
        }

        //calibrate the cropper according to the size of the image
        public void calibrate(double initialX, double initialY, double initialW, double initialH)
        {

            // The area starts as the whole control and is trimmed from each side. For a 480×800
            // control and an image at (0,160,480,270), the left trim of 48 and top trim of 187
            // give (48,187,432,613). The right and bottom trims of −48 and −397 then leave
            // (48,187,384,216), which is the inner 80% of the image.
            width = base.Width;
            height = base.Height;
            cropLeft = 0;
            cropTop = 0;

            //set the corner radius
            HandleTopLeft.RadiusX = HandleTopLeft.RadiusY = polygon ? 32 : 0;
            HandleTopRight.RadiusX = HandleTopRight.RadiusY = polygon ? 32 : 0;
            HandleBottomLeft.RadiusY = HandleBottomLeft.RadiusX = polygon ? 32 : 0;
            HandleBottomRight.RadiusX = HandleBottomRight.RadiusY = polygon ? 32 : 0;

            //set the margin
            HandleTopLeft.Margin = new Thickness(polygon ? -32 : 0, polygon ? -32 : 0, 0, 0);
            // In polygon mode each handle extends 32 px beyond the control on its outer sides,
            // matching the 32 px corner radius set above.
            HandleTopRight.Margin = new Thickness(0, polygon ? -32 : 0, polygon ? -32 : 0, 0);
            HandleBottomLeft.Margin = new Thickness(polygon ? -32 : 0, 0, 0, polygon ? -32 : 0);
            HandleBottomRight.Margin = new Thickness(0, 0, polygon ? -32 : 0, polygon ? -32 : 0);


            //initial zoom
            double delta;

            //set the initial width and height and top and left axis(x, y) according
            //to the initial x, y, w, h.
            delta = initialX + initialW*0.1;
                width -= delta;
                cropLeft += delta;
                cropTop += initialY + initialH * 0.1;
                height -= initialY + initialH * 0.1;

                // These += steps add to existing offsets; reset zeroes all transforms before
                // calling calibrate, so the handles land at the computed corners.
                c1_translate.X += delta;
                c1_translate.Y += cropTop;

                c2_translate.Y = cropTop;

                c3_translate.X = cropLeft;

                delta = initialX + initialW * 0.9 - base.Width;
                width += delta;
                height += initialY + initialH * 0.9 - base.Height;

                c4_translate.X += delta;
                c4_translate.Y += initialY + initialH * 0.9 - base.Height;

                c2_translate.X += delta;
                c3_translate.Y += initialY + initialH * 0.9 - base.Height;

            //draw the Polygon shadow...
            if (polygon)
            {
                // Polygon mode needs six points on the top and bottom shades. The count check
                // stops a repeated calibrate from adding more, and the else branch removes index 4
                // twice to return to four points.
                if (ShadeTop.Points.Count == 4)
                {
                    ShadeTop.Points.Add(new Point());
                    ShadeTop.Points.Add(new Point());

                    ShadeBottom.Points.Add(new Point());
                    ShadeBottom.Points.Add(new Point());
                }
            }
            else
            {
                if (ShadeTop.Points.Count > 4)
                {
                    ShadeTop.Points.RemoveAt(4);
                    ShadeTop.Points.RemoveAt(4);
                    ShadeBottom.Points.RemoveAt(4);
                    ShadeBottom.Points.RemoveAt(4);
                }
            }

            // CropHole covers the strip left of the area, ShadeRight the strip to its right, and
            // ShadeTop and ShadeBottom the full width above and below.
            CropHole.Points[0] = new Point(0, cropTop);
            CropHole.Points[1] = new Point(cropLeft, cropTop);
            CropHole.Points[2] = new Point(cropLeft, cropTop + height);
            CropHole.Points[3] = new Point(0, cropTop + height);

            ShadeRight.Points[0] = new Point(width + cropLeft, cropTop);
            ShadeRight.Points[1] = new Point(base.Width, cropTop);
            ShadeRight.Points[2] = new Point(base.Width, cropTop + height);
            ShadeRight.Points[3] = new Point(width + cropLeft, cropTop + height);

            ShadeTop.Points[0] = new Point(0, 0);
            ShadeTop.Points[1] = new Point(base.Width, 0);
            ShadeTop.Points[2] = new Point(base.Width, cropTop);
            ShadeBottom.Points[0] = new Point(0, cropTop + height);

            // In polygon mode the lower edge of the top shade runs through both top corners, and
            // the upper edge of the bottom shade through both bottom corners, so slanted crop
            // edges are shaded correctly.
            if (polygon)
            {
                ShadeTop.Points[3] = new Point(cropLeft + width, cropTop);
                ShadeTop.Points[4] = new Point(cropLeft, cropTop);
                ShadeTop.Points[5] = new Point(0, cropTop);

                ShadeBottom.Points[1] = new Point(cropLeft, cropTop + height);
                ShadeBottom.Points[2] = new Point(cropLeft + width, cropTop + height);
                ShadeBottom.Points[3] = new Point(base.Width, cropTop + height);
                ShadeBottom.Points[4] = new Point(base.Width, base.Height);
                ShadeBottom.Points[5] = new Point(0, base.Height);
            }
            else
            {
                ShadeTop.Points[3] = new Point(0, cropTop);

                ShadeBottom.Points[1] = new Point(base.Width, cropTop + height);
                ShadeBottom.Points[2] = new Point(base.Width, base.Height);
                ShadeBottom.Points[3] = new Point(0, base.Height);
            }

            ratio = width / height;
        }

        //reset the area
        public void reset()
        {
            // Subtracting each value from itself zeroes the offset, so calibrate starts from the
            // handles' resting positions.
            c1_translate.X -= c1_translate.X;
            c1_translate.Y -= c1_translate.Y;
            c2_translate.X -= c2_translate.X;
            c2_translate.Y -= c2_translate.Y;
            c3_translate.X -= c3_translate.X;
            c3_translate.Y -= c3_translate.Y;
            c4_translate.X -= c4_translate.X;
            c4_translate.Y -= c4_translate.Y;

            // Recalibrates for an image band at y=160 spanning the control width with height
            // Width/ratio. With Width 480 and ratio 384/216, the band is 270 high, which
            // reproduces the example area from calibrate.
            calibrate(0, 160, base.Width, Math.Round(base.Width / ratio));
        }

        /// <summary>
        /// Enabling the lock resets the area; disabling it keeps the current area.
        /// </summary>
        public bool LockAspect { get { return bProp; } set { bProp = value; if (value) reset(); } }

        /// <summary>
        /// Bottom-left corner. A locked drag uses deltaY = −deltaX/ratio, because moving left grows
        /// the width; with ratio 1.5 and deltaX −30, deltaY is 20 and width +30 over height +20
        /// keeps 1.5.
        /// </summary>
        private void c3_ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            double deltaX = e.DeltaManipulation.Translation.X, 
                   deltaY = e.DeltaManipulation.Translation.Y;

    		if(bProp)
    		    deltaY = Math.Round(-deltaX / ratio);

            //verify the bounds
            if (CropHole.Points[2].Y + deltaY >= base.Height || CropHole.Points[2].X + deltaX <= 0)
                return;

            //change the cropping area
            width += -deltaX;
            cropLeft += deltaX;
            height += deltaY;

            // When locked, ratio is inverted before reset, so the recalibrated band takes the
            // swapped orientation; 384/216 becomes 0.5625 and the band becomes 853 high.
            if (width <= zoom_limit || height <= zoom_limit)
            {
                if(bProp)
                    ratio = 1 / ratio;
                reset();
                return;
            }

            c3_translate.X += deltaX;
            c3_translate.Y += deltaY;

            // Rectangle mode keeps a rectangle by moving the top-left handle's X and the
            // bottom-right handle's Y with this corner. Polygon mode moves only this corner, using
            // its offset as an absolute X because it rests at x=0.
            if (!polygon)
            {
                c1_translate.X = cropLeft;
                c4_translate.Y += deltaY;

                //change the shadow area
                ShadeBottom.Points[0] = new Point(0, cropTop + height);
                ShadeBottom.Points[1] = new Point(base.Width, cropTop + height);

                ShadeRight.Points[2] = new Point(base.Width, cropTop + height);
                ShadeRight.Points[3] = new Point(width + cropLeft, cropTop + height);

                CropHole.Points[2] = new Point(cropLeft, cropTop + height);
                CropHole.Points[3] = new Point(0, cropTop + height);

                CropHole.Points[1] = new Point(cropLeft, cropTop);
            }
            else
            {
                CropHole.Points[2] = ShadeBottom.Points[1] = new Point(c3_translate.X, base.Height + c3_translate.Y);

                CropHole.Points[3] = ShadeBottom.Points[0] = new Point(0, base.Height + c3_translate.Y);
            }
        }


        /// <summary>
        /// Bottom-right corner; when locked, a positive deltaX grows both sides, so deltaY =
        /// deltaX/ratio. Bounds are checked against ShadeRight point 3, the area's bottom-right
        /// corner.
        /// </summary>
        private void c4_ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            double deltaX = e.DeltaManipulation.Translation.X, 
                   deltaY = e.DeltaManipulation.Translation.Y;

    		if(bProp)
    		    deltaY = Math.Round(deltaX / ratio);

            //verify the bounds
            if (ShadeRight.Points[3].Y + deltaY >= base.Height || ShadeRight.Points[3].X + deltaX >= base.Width)
                return;

            //change the cropping area
            width += deltaX;
            height += deltaY;

            if (width <= zoom_limit || height <= zoom_limit)
            {
                if(bProp)
                    ratio = 1 / ratio;
                reset();
                return;
            }

            c4_translate.X += deltaX;
            c4_translate.Y += deltaY;

            if (!polygon)
            {
                c2_translate.X += deltaX;
                c3_translate.Y += deltaY;

                //change the shadow area
                CropHole.Points[2] = new Point(cropLeft, cropTop + height);
                CropHole.Points[3] = new Point(0, cropTop + height);

                ShadeRight.Points[0] = new Point(width + cropLeft, cropTop);

                ShadeBottom.Points[0] = new Point(0, cropTop + height);
                ShadeBottom.Points[1] = new Point(base.Width, cropTop + height);

                ShadeRight.Points[2] = new Point(base.Width, cropTop + height);
                ShadeRight.Points[3] = new Point(width + cropLeft, cropTop + height);
            }
            else
            {
                // Adding the offset to the control's width and height gives the absolute corner
                // position, because this handle rests at the bottom-right corner.
                ShadeBottom.Points[2] = ShadeRight.Points[3] = new Point(base.Width + c4_translate.X, base.Height + c4_translate.Y);

                ShadeBottom.Points[3] = ShadeRight.Points[2] = new Point(base.Width, base.Height + c4_translate.Y);
            }
        }

        /// <summary>
        /// Top-left corner; dragging up and left grows both sides, so a locked drag uses deltaY =
        /// deltaX/ratio. Bounds are checked against CropHole point 1, the area's top-left corner.
        /// </summary>
        private void c1_ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            double deltaX = e.DeltaManipulation.Translation.X, 
                   deltaY = e.DeltaManipulation.Translation.Y;

    		if(bProp)
    		    deltaY = Math.Round(deltaX / ratio);

            //verify the bounds
            if (CropHole.Points[1].X + deltaX <= 0 || CropHole.Points[1].Y + deltaY <= 0)
                return;

            //change the cropping area
            width -= deltaX;
            cropLeft += deltaX;
            cropTop += deltaY;
            height -= deltaY;

            if (width <= zoom_limit || height <= zoom_limit)
            {
                if(bProp)
                    ratio = 1 / ratio;
                reset();
                return;
            }

            // In polygon mode cropLeft, cropTop, width and height are still updated as if the area
            // were a rectangle, so the size limit is judged on those values rather than on the
            // quadrilateral's real shape.
            c1_translate.X += deltaX;
            c1_translate.Y += deltaY;

            if (!polygon)
            {
                c2_translate.Y = cropTop;

                c3_translate.X = cropLeft;

                CropHole.Points[0] = new Point(0, cropTop);
                CropHole.Points[1] = new Point(cropLeft, cropTop);

                CropHole.Points[2] = new Point(cropLeft, cropTop + height);
                CropHole.Points[3] = new Point(0, cropTop + height);

                ShadeRight.Points[0] = new Point(width + cropLeft, cropTop);
                ShadeRight.Points[1] = new Point(base.Width, cropTop);

                ShadeTop.Points[2] = new Point(base.Width, cropTop);
                ShadeTop.Points[3] = new Point(0, cropTop);
            }
            else
            {
                ShadeTop.Points[4] = CropHole.Points[1] = new Point(c1_translate.X, c1_translate.Y);

                ShadeTop.Points[5] = CropHole.Points[0] = new Point(0, c1_translate.Y);
            }
        }

        /// <summary>
        /// Top-right corner; dragging right and up grows both sides, so a locked drag uses deltaY =
        /// −deltaX/ratio. Bounds are checked against ShadeRight point 0, the area's top-right
        /// corner.
        /// </summary>
        private void c2_ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            double deltaX = e.DeltaManipulation.Translation.X, 
                   deltaY = e.DeltaManipulation.Translation.Y;

    		if(bProp)
    		    deltaY = Math.Round(-deltaX / ratio);

            //verify the bounds
            if (ShadeRight.Points[0].X + deltaX >= base.Width || ShadeRight.Points[0].Y + deltaY <= 0)
                return;

            //change the cropping area
            width += deltaX;
            cropTop += deltaY;
            height += -deltaY;

            if (width <= zoom_limit || height <= zoom_limit)
            {
                if(bProp)
                    ratio = 1 / ratio;
                reset();
                return;
            }

            c2_translate.X += deltaX;
            c2_translate.Y += deltaY;

            if (!polygon)
            {
                c1_translate.Y = cropTop;

                c4_translate.X += deltaX;
                ShadeRight.Points[0] = new Point(width + cropLeft, cropTop);
                ShadeRight.Points[1] = new Point(base.Width, cropTop);

                ShadeRight.Points[2] = new Point(base.Width, cropTop + height);
                ShadeRight.Points[3] = new Point(width + cropLeft, cropTop + height);

                CropHole.Points[0] = new Point(0, cropTop);
                CropHole.Points[1] = new Point(cropLeft, cropTop);

                ShadeTop.Points[3] = new Point(0, cropTop);
                ShadeTop.Points[2] = new Point(base.Width, cropTop);
            }
            else
            {
                ShadeTop.Points[3] = ShadeRight.Points[0] = new Point(base.Width + c2_translate.X, c2_translate.Y);

                ShadeTop.Points[2] = ShadeRight.Points[1] = new Point(base.Width, c2_translate.Y);
            }
        }

        //crop area info
        public Rect CropRect
        {
            get
            {
                return new Rect(cropLeft, cropTop, width, height);
            }

            // Stores the four values only; no handle or shade point moves, and the next calibrate
            // or reset overwrites them.
            set
            {
                this.cropTop = value.Top;
                this.cropLeft = value.Left;
                this.width = value.Width;
                this.height = value.Height;
            }
        }

        //the quad points
        public Point[] points
        {
            // Corners are read back from the shade polygons in the order top-left, top-right,
            // bottom-left, bottom-right, which is not a clockwise path.
            get
            {
                //initialize the point
                Point[] quad = new Point[4];
                //fill in the quad
                quad[0] = CropHole.Points[1];
                quad[1] = ShadeRight.Points[0];
                quad[2] = CropHole.Points[2];
                quad[3] = ShadeRight.Points[3];

                return quad;
            }

            set
            {

            }
        }
    }
}
