/*
 * WPF value converter that shows the wait cursor while a bound flag is true; false, null or any
 * non-boolean value falls into the catch and gives the arrow.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Input;

namespace Welsavio.FatturaElettronica
{
	class BoolToBusyCursorConverter : IValueConverter
    {
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			try
			{
				if ((bool)value)
				{
					return Cursors.Wait;
				}
				else
				{
					return Cursors.Arrow;
				}
			}
			catch
			{
				return Cursors.Arrow;
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var cur = value as System.Windows.Input.Cursor;
			if (cur != null)
			{
				// Any cursor other than the arrow, not only the wait cursor, converts back to
				// true; null or non-cursor input gives false.
				return cur != Cursors.Arrow;
			}
			else
			{
				return false;
			}
		}
	}
}
