// Stand-in for EGIS ShapeFileLib: the reader of a shapefile's .dbf attributes.
namespace EGIS.ShapeFileLib
{
    public class DbfReader
    {
        public DbfReader(DbfFileHeader header)
        {
            DbfRecordHeader = header;
        }

        public DbfFileHeader DbfRecordHeader { get; }
    }
}
