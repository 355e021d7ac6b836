/*
 * Converts spreadsheet cells to a string, int or double, returning an empty string or zero instead
 * of throwing when the cell has no value.
 */
using System.Globalization;
using FlexFramework.Excel;
using Dorvorio.Shared.Models.Internal.Utils;

namespace Dorvorio.IO.utils
{
    public static class FlexReaderUtils
    {
        public static string TryParseString(Cell cell)
        {
            var returnItem = string.Empty;

            if (cell.Value != null)
            {
                // The checks are not exclusive, and each later matching check overwrites the
                // earlier one, so String wins over Single, Double and Integer. Numbers use the
                // invariant culture, which gives '.' as the decimal separator.
                if (cell.IsInteger)
                    returnItem = cell.Integer.ToString();
                if (cell.IsDouble)
                    returnItem = cell.Double.ToString(CultureInfo.InvariantCulture);
                if (cell.IsSingle)
                    returnItem = cell.Single.ToString(CultureInfo.InvariantCulture);
                if (cell.IsString)
                    returnItem = cell.String;
            }
            return returnItem;
        }

        public static int TryParseInt(Cell cell)
        {
            var returnItem = 0;

            if (cell.Value != null)
            {
                if (cell.IsInteger)
                    returnItem = cell.Integer;
                // Convert.ToInt32 rounds to the nearest integer with ties to even (2.5 becomes 2,
                // 3.5 becomes 4), and it throws OverflowException outside the int range.
                if (cell.IsDouble)
                    returnItem = System.Convert.ToInt32(cell.Double);
                if (cell.IsSingle)
                    returnItem = System.Convert.ToInt32(cell.Single);
                if (cell.IsString)
                    returnItem = Conversions.ParseInt(cell.String);
            }

            return returnItem;
        }

        public static double TryParseDouble(Cell cell)
        {
            if (cell.Value != null)
            {
                // Unlike the methods above, this returns as soon as the first type matches.
                if (cell.IsDouble)
                    return cell.Double;
                if (cell.IsSingle)
                    return Conversions.FloatToDouble(cell.Single);
                if (cell.IsInteger)
                    return cell.Integer;
                if (cell.IsString)
                    return Conversions.ParseDouble(cell.String);
            }

            return 0;
        }
    }
}
