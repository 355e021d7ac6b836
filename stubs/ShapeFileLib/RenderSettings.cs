// Stand-in for EGIS ShapeFileLib: a shapefile's render settings; only the .dbf reader is kept (no rendering).
namespace EGIS.ShapeFileLib
{
    public class RenderSettings
    {
        public RenderSettings(DbfReader dbfReader)
        {
            DbfReader = dbfReader;
        }

        public DbfReader DbfReader { get; }
    }
}
