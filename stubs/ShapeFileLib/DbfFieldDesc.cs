// Stand-in for EGIS ShapeFileLib: the description of one .dbf field.
namespace EGIS.ShapeFileLib
{
    public class DbfFieldDesc
    {
        public string FieldName { get; set; }
        public char FieldType { get; set; }
        public int FieldLength { get; set; }
        public int DecimalCount { get; set; }

        public override string ToString()
        {
            return $"{FieldName}, {FieldType}, {FieldLength}, {DecimalCount}";
        }
    }
}
