namespace Dorvorio.Pres.Surfaces
{
    /// <summary>
    /// The header of a ZMAP+ grid file, in the order ZMapPlusReader reads its fields: line one
    /// (name, category, nodes per line), line two (field width, null value, null text, decimals,
    /// start column) and line three (rows, columns, x min, x max, y min, y max). The depth range is
    /// filled in after the values are read.
    /// </summary>
    public class ZMapPlusHeaderDTO
    {
        public string FileType { get; }
        public string FileCategory { get; }
        public int NodesPerLine { get; }
        public double NullDataValue { get; }
        public int StartingColumn { get; }
        public int NumRows { get; }
        public int NumColumns { get; }
        public float MinX { get; }
        public float MaxX { get; }
        public float MinY { get; }
        public float MaxY { get; }
        public float MinDepth { get; set; }
        public float MaxDepth { get; set; }

        public ZMapPlusHeaderDTO(string fileType, string fileCategory, int nodesPerLine, int fieldWidth,
            double nullDataValue, string nullDataText, int decimals, int startingColumn, int numRows, int numColumns,
            float minX, float maxX, float minY, float maxY)
        {
            FileType = fileType;
            FileCategory = fileCategory;
            NodesPerLine = nodesPerLine;
            NullDataValue = nullDataValue;
            StartingColumn = startingColumn;
            NumRows = numRows;
            NumColumns = numColumns;
            MinX = minX;
            MaxX = maxX;
            MinY = minY;
            MaxY = maxY;
        }
    }
}
