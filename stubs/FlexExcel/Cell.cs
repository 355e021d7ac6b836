// Stand-in for FlexFramework.Excel (Unity asset): a cell's value read through NPOI. Whole numbers
// in int range are integers, other numbers doubles, text strings; blank cells have a null Value.
using System;
using NPOI.SS.UserModel;

namespace FlexFramework.Excel
{
    public class Cell
    {
        public Cell(ICell cell)
        {
            Value = Read(cell);
        }

        public object Value { get; }

        public bool IsString => Value is string;
        public bool IsInteger => Value is int;
        public bool IsDouble => Value is double;
        public bool IsSingle => Value is float;

        public string String => (string)Value;
        public int Integer => (int)Value;
        public double Double => (double)Value;
        public float Single => (float)Value;

        public override string ToString()
        {
            return Value?.ToString() ?? string.Empty;
        }

        private static object Read(ICell cell)
        {
            if (cell == null)
            {
                return null;
            }

            var type = cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType;
            switch (type)
            {
                case CellType.String:
                    return cell.StringCellValue;
                case CellType.Numeric:
                    var number = cell.NumericCellValue;
                    if (Math.Floor(number) == number && number >= int.MinValue && number <= int.MaxValue)
                    {
                        return (int)number;
                    }

                    return number;
                case CellType.Boolean:
                    return cell.BooleanCellValue;
                default:
                    return null;
            }
        }
    }
}
