// Stand-in for EGIS ShapeFileLib: the header of a .dbf file (its field descriptions).
namespace EGIS.ShapeFileLib
{
    public class DbfFileHeader
    {
        private readonly DbfFieldDesc[] _fields;

        public DbfFileHeader(DbfFieldDesc[] fields)
        {
            _fields = fields;
        }

        public DbfFieldDesc[] GetFieldDescriptions()
        {
            return _fields;
        }
    }
}
