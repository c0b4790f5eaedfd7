/*
 * Maps a bound Point or Size to a Point, keeping its X or width and taking Y from the converter
 * parameter.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace com.dormetro.Annotator
{
	public class lineSegmentConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			Point point = default(Point);
			Size size = default(Size);
			if (value is Point)
			{
				point = (Point)value;
				// For example, Point(5, 9) with parameter "3" gives Point(5, 3).
				double y = System.Convert.ToDouble(parameter);
				return new Point(point.X, y);
			}
			// Any value that is not a Point is unboxed as a Size, so other types throw here.
			size = (Size)value;
			double y2 = System.Convert.ToDouble(parameter);
			return new Point(size.Width, y2);
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return Binding.DoNothing;
		}
	}
}
