/*
 * Provides the geometry helpers used by the stroke recognizer: Euclidean distance, the angle at
 * the middle of three points by the law of cosines, the acute angle between two lines from their
 * slopes, and a 2D cross product. Distance and the three-point angle each come in a System.Drawing
 * PointF form and a WPF System.Windows.Point form that compute the same way. All angles are
 * returned in degrees.
 */
using System;
using System.Drawing;

namespace com.dormetro.toolkit.recognize
{
    class MathAPI
    {
        public static double point_distance(double X1, double Y1, double X2, double Y2)
        {
            return Math.Sqrt(Math.Pow(X1 - X2, 2) + Math.Pow(Y1 - Y2, 2));
        }
        public static double point_distance(PointF p1, PointF p2)
        {
            return point_distance(p1.X, p1.Y, p2.X, p2.Y);
        }
        /// <summary>
        /// Returns the angle at pt2, 0 to 180 degrees; for (0,0), (1,0), (1,1), x = 1 + 1 - 2 = 0,
        /// y = 2 and acos 0 gives 90. If pt2 coincides with pt1 or pt3, y is 0 and the result is
        /// NaN.
        /// </summary>
        public static double angle_from_3_Point(PointF pt1, PointF pt2, PointF pt3)
        {
            double x = Math.Pow(point_distance(pt2, pt3), 2) + Math.Pow(point_distance(pt1, pt2), 2) - Math.Pow(point_distance(pt1, pt3), 2);
            double y = 2 * point_distance(pt2, pt3) * point_distance(pt1, pt2);
            double theta = Math.Acos(x / y);
            return theta * 180 / Math.PI;
        }
        public static double point_distance(System.Windows.Point p1, System.Windows.Point p2)
        {
            return point_distance(p1.X, p1.Y, p2.X, p2.Y);
        }
        public static double angle_from_3_Point(System.Windows.Point pt1, System.Windows.Point pt2, System.Windows.Point pt3)
        {
            double x = Math.Pow(point_distance(pt2, pt3), 2) + Math.Pow(point_distance(pt1, pt2), 2) - Math.Pow(point_distance(pt1, pt3), 2);
            double y = 2 * point_distance(pt2, pt3) * point_distance(pt1, pt2);
            double theta = Math.Acos(x / y);
            return theta * 180 / Math.PI;
        }
        /// <summary>
        /// Returns v1.X * v2.Y - v1.Y * v2.X, positive when v2 lies counterclockwise of v1 in y-up
        /// axes.
        /// </summary>
        public static double cross(System.Windows.Vector v1, System.Windows.Vector v2)
        {
            return System.Windows.Vector.CrossProduct(v1, v2);
        }
        /// <summary>
        /// A vertical segment gives an infinite slope, which angle_from_two_m handles; a
        /// zero-length segment gives NaN.
        /// </summary>
        public static double angle_from_4_Point(PointF pt1, PointF pt2, PointF pt3, PointF pt4)
        {
            double m1 = (pt2.Y - pt1.Y) / (pt2.X - pt1.X);
            double m2 = (pt4.Y - pt3.Y) / (pt4.X - pt3.X);

            double theta = angle_from_two_m(m1, m2);

            return theta;
        }

        // theta1 is equal to theta2
        //                               y2-y1
        // m = tan(theta) = tan(theta1)= ----- , theta1 = arctan(m)
        //                                x2-x1
        // get absolute angle between 2 lines
        public static double angle_from_two_m(double m1, double m2)
        {
            double theta;
            if (Double.IsInfinity(m1) && Double.IsInfinity(m2))
            {
                theta = 0;
            }
            else if (Double.IsInfinity(m1))
            {
                // Against a vertical line the angle is the complement of the other line's angle,
                // atan(|1/m2|); a horizontal m2 = 0 gives 90.
                theta = Math.Atan(Math.Abs(1 / m2)) * 180 / Math.PI;
            }
            else if (Double.IsInfinity(m2))
            {
                theta = Math.Atan(Math.Abs(1 / m1)) * 180 / Math.PI;
            }
            else
            {
                // Uses tan(a - b) = (m1 - m2) / (1 + m1*m2) and takes its absolute value, so the
                // result lies in 0 to 90; m1 = 1, m2 = 0 gives 45. Perpendicular lines make the
                // denominator 0, the ratio infinite and the result 90.
                theta = Math.Atan(Math.Abs((m1 - m2) / (1 + m1 * m2))) * 180 / Math.PI;
            }
            return theta;
        }
    }
}
