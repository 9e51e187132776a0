/*
 * Turns an elliptical arc, given by its end point, radii, rotation, size flag and sweep flag, into
 * cubic Bezier curves appended to a GraphicsPath. AddEllipticalArc first resolves the end point
 * through ToAbsolute, then finds the ellipse centre and the start and swept angles, using
 * CalculateVectorAngle to measure angles between unit vectors. The sweep is split into pieces of
 * at most a quarter turn, and each piece becomes one Bezier whose end is the next one's start.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using Microsoft.Win32;

namespace SelbeNo
{
    internal static class GraphicsPathExtensions
    {
        private const double RadiansPerDegree = 0.017453292519943295;
        private const double DoublePI = 6.283185307179586;

        internal static void AddEllipticalArc(this GraphicsPath graphicsPath, PointF start, bool IsRelative, float RadiusX, float RadiusY, float Angle, SvgArcSweep Sweep, SvgArcSize Size, PointF End)
        {
            // A NaN coordinate in End takes the start's coordinate, so only one axis moves; a
            // relative End is an offset from start.
            PointF endpoint = ToAbsolute(End, IsRelative, start);
            // Identical endpoints draw nothing, and a zero radius degrades the arc to a straight
            // line.
            if (start == endpoint) return;
            if (RadiusX == 0 || RadiusY == 0)
            {
                graphicsPath.AddLine(start, endpoint);
                return;
            }
            // convert angle from degrees to radians
            double psi = Angle * RadiansPerDegree;
            double cosPsi = Math.Cos(psi);
            double sinPsi = Math.Sin(psi);
            // step (1) : compute (x1, y1)
            double x1 = cosPsi * (start.X - endpoint.X) / 2.0 + sinPsi * (start.Y - endpoint.Y) / 2.0;
            double y1 = -sinPsi * (start.X - endpoint.X) / 2.0 + cosPsi * (start.Y - endpoint.Y) / 2.0;

            double f;

            // This equals rx²ry²(1 − Λ), where Λ = x1²/rx² + y1²/ry². A negative value means the
            // radii are too small to reach both points.
            double numerator = RadiusX * RadiusX * RadiusY * RadiusY - RadiusX * RadiusX * y1 * y1 - RadiusY * RadiusY * x1 * x1;

            float rxa = RadiusX;
            float rya = RadiusY;

            // ensure radii are large enough
            if (numerator < 0)
            {
                // The factor is √Λ. Example: start (0,0), end (4,0), rx = ry = 1, angle 0 gives x1
                // = −2, y1 = 0, numerator −3, s = 2. That is a semicircle of radius 2.
                float s = (float)Math.Sqrt(1.0 - numerator / (RadiusX * RadiusX * RadiusY * RadiusY));
                rxa *= s;
                rya *= s;
                // With scaled radii the centre is the chord's midpoint, so f is 0.
                f = 0;
            }
            else
            {
                // The sign picks which of the two possible centres is used. Large with Positive,
                // or Small with Negative, takes the negative root.
                f = ((Size == SvgArcSize.Large && Sweep == SvgArcSweep.Positive) || (Size == SvgArcSize.Small && Sweep == SvgArcSweep.Negative) ? -1.0 : 1.0) * Math.Sqrt(numerator / (RadiusX * RadiusX * y1 * y1 + RadiusY * RadiusY * x1 * x1));
            }

            // step (2) : compute (cx1, cy1)
            double cx1 = f * rxa * y1 / rya;
            double cy1 = -f * rya * x1 / rxa;

            // step (3) : compute (cx, cy) from (cx1, cy1)
            double cx = cosPsi * cx1 - sinPsi * cy1 + (start.X + endpoint.X) / 2.0;
            double cy = sinPsi * cx1 + cosPsi * cy1 + (start.Y + endpoint.Y) / 2.0;

            // step (4) : compute θ1 and Δθ
            double t1 = CalculateVectorAngle(1.0, 0.0, (x1 - cx1) / rxa, (y1 - cy1) / rya);
            double dt = CalculateVectorAngle((x1 - cx1) / rxa, (y1 - cy1) / rya, (-x1 - cx1) / rxa, (-y1 - cy1) / rya);
            // A Negative sweep needs a negative dt, so 2π is taken off.
            if (Sweep == SvgArcSweep.Negative && dt > 0)
            {
                dt -= DoublePI;
            }
            else if (Sweep == SvgArcSweep.Positive && dt < 0)
            {
                dt += DoublePI;
            }

            // The arc is split into pieces of at most π/2. Example: dt = 3π/2 gives 3 segments.
            int segments = (int)Math.Ceiling(Math.Abs(dt / (DoublePI / 4.0)));
            double delta = dt / segments;
            // This is the tangent length factor for a cubic approximation of a circular piece. For
            // delta = π/2 it is 8/3 · sin²(π/8) / sin(π/4) ≈ 0.5523.
            double bcp = 8.0 / 3 * Math.Sin(delta / 4) * Math.Sin(delta / 4) / Math.Sin(delta / 2);

            // The first curve starts exactly at start rather than at a computed point on the
            // ellipse.
            float sx = start.X;
            float sy = start.Y;

            for (int i = 0; i < segments; ++i)
            {
                double cosTheta1 = Math.Cos(t1);
                double sinTheta1 = Math.Sin(t1);
                double theta2 = t1 + delta;
                double cosTheta2 = Math.Cos(theta2);
                double sinTheta2 = Math.Sin(theta2);

                // Step (5).
                double nextX = cosPsi * rxa * cosTheta2 - sinPsi * rya * sinTheta2 + cx;
                double nextY = sinPsi * rxa * cosTheta2 + cosPsi * rya * sinTheta2 + cy;

                // Step (6).
                double ep1x = bcp * (-cosPsi * rxa * sinTheta1 - sinPsi * rya * cosTheta1);
                double ep1y = bcp * (-sinPsi * rxa * sinTheta1 + cosPsi * rya * cosTheta1);
                double ep2x = bcp * (cosPsi * rxa * sinTheta2 + sinPsi * rya * cosTheta2);
                double ep2y = bcp * (sinPsi * rxa * sinTheta2 - cosPsi * rya * cosTheta2);

                graphicsPath.AddBezier(sx, sy, (float)(sx + ep1x), (float)(sy + ep1y), (float)(nextX + ep2x), (float)(nextY + ep2y), (float)nextX, (float)nextY);

                // The next piece begins where this one ended, so the path stays continuous.
                t1 = theta2;
                sx = (float)nextX;
                sy = (float)nextY;
            }
        }

        /// <summary>
        /// Returns the angle turned from u to v in [0, 2π). Example: u = (1,0), v = (0,−1) gives 2π
        /// − π/2 = 3π/2.
        /// </summary>
        private static double CalculateVectorAngle(double ux, double uy, double vx, double vy)
        {
            double ta = Math.Atan2(uy, ux);
            double tb = Math.Atan2(vy, vx);
            if (tb >= ta)
            {
                return tb - ta;
            }
            return DoublePI - (ta - tb);
        }

        private static PointF ToAbsolute(PointF point, bool isRelative, PointF start)
        {
            // PointF is a struct, so these changes only alter the local copy that is returned.
            if (float.IsNaN(point.X))
            {
                point.X = start.X;
            }
            else
            {
                if (isRelative)
                    point.X += start.X;
            }
            if (float.IsNaN(point.Y))
            {
                point.Y = start.Y;
            }
            else
            {
                if (isRelative)
                    point.Y += start.Y;
            }
            return point;
        }

        /// <summary>
        /// Large picks the longer of the two arcs that fit the end points.
        /// </summary>
        internal enum SvgArcSize
        {
            Small = 0,
            Large = 1
        }

        /// <summary>
        /// Positive means the angle increases along the arc.
        /// </summary>
        internal enum SvgArcSweep
        {
            Negative = 0,
            Positive = 1
        }
    }
}
