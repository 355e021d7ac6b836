/*
 * Holds the fixed file names used for the studio's drawing, raw, filter and info-panel JSON data.
 */
namespace Dorvorio.DataManagerStudio
{
    public static class Constants
    {
        public static string DrawingDataFileName = "DrawingData.json";
        public static string RawDataFileName = "RawData.json";
        public static string FilterDataFileName = "FilterData.json";
        public static string InfoPanelDataFileName = "InfoPanelData.json";


    }
}
