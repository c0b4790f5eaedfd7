/*
 * Turns a bound Point or Size into a Point whose X comes from that value and whose Y comes from
 * the converter parameter.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace com.dormetro.annotator
{
    public class lineSegmentConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Point point = new Point();
            Size size = new Size();

            if (value is Point)
            {
                point = (Point)value;
                double y = System.Convert.ToDouble(parameter);
                return new Point(point.X, y);
            }
            else
            {
                // Any value that is not a Point is unboxed as a Size, so Size(200, 50) with
                // parameter "10" gives Point(200, 10).
                size = (Size)value;
                double y = System.Convert.ToDouble(parameter);
                return new Point(size.Width, y);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The converter works only from source to target.
            throw new NotSupportedException();
        }

        #endregion
        

    }
}
