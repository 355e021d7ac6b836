/*
 * Turns a ZMAP+ surface file into a grayscale height texture and maps a ZMAP+ header onto
 * GDAL-style metadata. LoadZmapPlusSurface reads the file with ZMapPlusReader and wraps its header
 * in coordinate utilities. It passes both to CreateZmapHeightMap, which normalizes each depth
 * between the utilities' minimum and maximum and writes it as a pixel. Cells without data stay
 * fully transparent. The metadata mapping works from a header object alone.
 */
using System;
using System.IO;
using System.Linq;
using Dorvorio.Shared.Models.Surfaces;
using Unity.Collections.LowLevel.Unsafe;
using UnityEngine;

namespace Dorvorio.Pres.Surfaces
{
    public class SurfaceTextureCreation
    {
        public Texture2D LoadZmapPlusSurface(string surfacePath)
        {
            // Splits the file name on dots and uses the part before the first one as a label in
            // log messages; for example, "top.zmap.dat" gives "top".
            var surfaceName = Path.GetFileName(surfacePath).Split('.');
            ZMapPlusReader zMapPlusReader = new ZMapPlusReader();
            zMapPlusReader.Init(surfacePath);
            SurfaceCoordinateUtilities utilities =
                new SurfaceCoordinateUtilitiesClient(zMapPlusReader.ZmapPlusMetaData);
            return CreateZmapHeightMap(zMapPlusReader, surfaceName[0], utilities);
        }

        private Texture2D CreateZmapHeightMap(ZMapPlusReader zMapPlusReader, string fileName, SurfaceCoordinateUtilities surfaceCoordinateUtilities)
        {
            // Both checks only log; the method goes on to build the texture either way.
            if (surfaceCoordinateUtilities == null)
            {
                Debug.LogError("SurfaceCoordinateUtilities is null");
            }
            else if (surfaceCoordinateUtilities.MaxWidth == 0 ||
                surfaceCoordinateUtilities.MaxHeight == 0 ||
                surfaceCoordinateUtilities.MinValueDepth == 0 ||
                surfaceCoordinateUtilities.MaxValueDepth == 0)
            {
                Debug.LogError($"SurfaceCoordinateUtilities is not initialized properly. Surface: {fileName}. \n  Surface coordinate utilities: {surfaceCoordinateUtilities}");
            }
            // Texture size comes from the header's column and row counts, while the loops below
            // run over the utilities' MaxWidth and MaxHeight.
            var texture = new Texture2D(zMapPlusReader.ZmapPlusMetaData.NumColumns,
                zMapPlusReader.ZmapPlusMetaData.NumRows, TextureFormat.RGBA32, false);
            bool DataCorrupted = false;
            int depthRatio = 1;
            int hasData = 0;
            Color color = new Color();
            int valuesCount = 0;
    
            double[] valuesArray = zMapPlusReader.DepthValue.ToArray();
            // clear textures
            float value = 0;
            // The first pass fills every cell with transparent black, so cells the second pass
            // skips for missing or NaN data stay empty.
            for (int x = 0; x < surfaceCoordinateUtilities.MaxWidth; x++)
            {
                for (int y = 0; y < surfaceCoordinateUtilities.MaxHeight; y++)
                {
                    color = new Color(0, 0, 0, 0);
                    // Row y is written at MaxHeight - y - 1, so the first sample of each column
                    // lands on the top row, since Unity textures count y from the bottom.
                    texture.SetPixel(x, surfaceCoordinateUtilities.MaxHeight - y - 1, color);
                }
            }

            // Values are consumed with x outer and y inner, so the sample index is x * MaxHeight +
            // y; valuesCount advances for every cell, including skipped ones.
            for (int x = 0; x < surfaceCoordinateUtilities.MaxWidth; x++)
            {
                for (int y = 0; y < surfaceCoordinateUtilities.MaxHeight; y++)
                {
                    if (valuesCount < valuesArray.Length && !float.IsNaN((float)valuesArray[valuesCount]))
                    {
                        if (!DataCorrupted)
                        {
                            // The flag becomes true after the first valid sample, so this
                            // depth-direction test runs once. If that sample falls outside
                            // [floor(MinValueDepth), ceil(MaxValueDepth)], all samples are
                            // negated; with range 1000 to 2000 and a first value of -1500,
                            // depthRatio becomes -1.
                            int minDepth = (int)Math.Floor(surfaceCoordinateUtilities.MinValueDepth);
                            int maxDepth = (int)Math.Ceiling(surfaceCoordinateUtilities.MaxValueDepth);
                            // IF Depth is Inverted, [CHECK  Yes] OR [2.  RAW DATA IS BAD AND NEED ADJUSTMENET]
                            if ((int)Math.Floor(valuesArray[valuesCount]) < minDepth || (int)Math.Ceiling(valuesArray[valuesCount]) > maxDepth)
                            {
                                depthRatio = -1;
                            }
                            DataCorrupted = true;
                        }
                        // Maps depth linearly to 0..1: with min 1000 and max 2000, a value of 1500
                        // (or -1500 after negation) gives 0.5; values outside the range give
                        // results outside 0..1.
                        value = (float)(((depthRatio * valuesArray[valuesCount]) - surfaceCoordinateUtilities.MinValueDepth) 
                                        / (surfaceCoordinateUtilities.MaxValueDepth - surfaceCoordinateUtilities.MinValueDepth));
                        color = new Color(value, value, value, 1);
                        texture.SetPixel(x, surfaceCoordinateUtilities.MaxHeight - y - 1, color);
                        hasData++;
                    }
                    valuesCount++;
                }
            }

            // Fewer than three valid samples is only logged; the texture is still applied and
            // returned.
            if (hasData < 3)
            {
                Debug.LogError($"There was no data to create the heightmap. Surface: {fileName}. \n  Surface coordinate utilities: {surfaceCoordinateUtilities}");
            }
            texture.Apply();
            return texture;
        }

        public GdalMetaData MapZMapPlusHeaderToGeoTiffMetadata(ZMapPlusHeaderDTO zMapPlusHeader)
        {
            var geoTiffMetaData = new GdalMetaData
            {
                Driver = zMapPlusHeader.FileType,
                Files = zMapPlusHeader.FileCategory,
                Size = $"{zMapPlusHeader.NumColumns},{zMapPlusHeader.NumRows}"
            };
            // Center is the midpoint of the extents; for example, MinX 0 and MaxX 100 give 50.
            float centerX = (zMapPlusHeader.MinX + zMapPlusHeader.MaxX) / 2;
            float centerY = (zMapPlusHeader.MinY + zMapPlusHeader.MaxY) / 2;
            // Corners pair X then Y, formatted with invariant culture so the decimal separator is
            // always a dot.
            geoTiffMetaData.CornerCoordinates = new GdalMetaData.CornerCoordinatesClass
            {
                UpperLeft = $"{zMapPlusHeader.MinX.ToString(System.Globalization.CultureInfo.InvariantCulture)}, {zMapPlusHeader.MaxY.ToString(System.Globalization.CultureInfo.InvariantCulture)}",
                LowerLeft = $"{zMapPlusHeader.MinX.ToString(System.Globalization.CultureInfo.InvariantCulture)}, {zMapPlusHeader.MinY.ToString(System.Globalization.CultureInfo.InvariantCulture)}",
                UpperRight = $"{zMapPlusHeader.MaxX.ToString(System.Globalization.CultureInfo.InvariantCulture)}, {zMapPlusHeader.MaxY.ToString(System.Globalization.CultureInfo.InvariantCulture)}",
                LowerRight = $"{zMapPlusHeader.MaxX.ToString(System.Globalization.CultureInfo.InvariantCulture)}, {zMapPlusHeader.MinY.ToString(System.Globalization.CultureInfo.InvariantCulture)}",
                Center = $"{centerX.ToString(System.Globalization.CultureInfo.InvariantCulture)}, {centerY.ToString(System.Globalization.CultureInfo.InvariantCulture)}",
            };
            geoTiffMetaData.Band1_Statistics_Min = zMapPlusHeader.MinDepth;
            geoTiffMetaData.Band1_Statistics_Max = zMapPlusHeader.MaxDepth;
            return geoTiffMetaData;
        }
    }
}
