/*
 * Parses a ZMAP+ grid text file into a header object and a flat list of depth values. Init reads
 * the whole file and finds the header block between the first two lines that contain '@'.
 * ParseHeader reads the first three header lines, then every line after the second '@' line goes
 * to ParseData. ParseData appends each grid value to DepthValue and turns null markers into NaN.
 * It stores the observed minimum and maximum on ZmapPlusMetaData, so the header must be assigned
 * before it runs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

using Debug = UnityEngine.Debug;
using System.Linq;
using System.Threading;
using Object = UnityEngine.Object;
using Thread = System.Threading.Thread;
namespace Dorvorio.Pres.Surfaces
{
    public class ZMapPlusReader
    {
        /// <summary>
        /// Filled in file order and never cleared here, so a second Init call appends to the values
        /// of the first.
        /// </summary>
        public List<double> DepthValue = new List<double>();
        public ZMapPlusHeaderDTO ZmapPlusMetaData;

        public void Init(string path)
        {
            ReadZMapPlusFile(path);
        }

        private void ReadZMapPlusFile(string path)
        {
            // Initialize reader
            var reader = new BinaryReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read));

            // Read all lines
            var lines = new StreamReader(reader.BaseStream).ReadToEnd().Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None);

            int? headerStart = null;
            int? dataStart = null;

            // Identify section boundaries
            for (int i = 0; i < lines.Length; i++)
            {
                // The first line with '@' starts the header and the second ends it; lines before
                // the first are ignored.
                if (lines[i].Contains("@"))
                {
                    if (headerStart == null)
                        headerStart = i;
                    else
                    {
                        dataStart = i;
                        break;
                    }
                }
            }

            if (headerStart == null || dataStart == null)
            {
                reader.Close();
                // Files with fewer than two '@' lines are rejected after the stream is closed.
                throw new Exception("Invalid file format: Could not find header and data sections.");
            }

            // Separate header and data sections
            var headerLines = lines.Skip(headerStart.Value).Take(dataStart.Value - headerStart.Value - 1).ToArray();
            var dataLines = lines.Skip(dataStart.Value + 1).ToArray();

            // Parse header
            ZmapPlusMetaData = ParseHeader(headerLines);

            // Parse data
            ParseData(dataLines, ZmapPlusMetaData);

            // Close reader
            reader.Close();
        }


        private ZMapPlusHeaderDTO ParseHeader(string[] lines)
        {
            // Line 1: GHDR, FileType, FileCategory
            var headerParts = lines[0].Split(',');
            var fileType = headerParts[0];

            var fileCategory = headerParts[1];
            int.TryParse(headerParts[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out var dataVariables);

            // Line 2: Version
            var versionParts = lines[1].Split(',');

            int.TryParse(versionParts[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out var versionID);
            var versionDescriptor = 0.0;
            if (versionParts.Length > 1)
                double.TryParse(versionParts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out versionDescriptor);

            var version2Descriptor = versionParts.Length > 2 ? versionParts[2] : null;
            // Missing optional fields fall back to parsing "0", or null for the second descriptor.
            int.TryParse(versionParts.Length > 3 ? versionParts[3] : "0", NumberStyles.Integer, CultureInfo.InvariantCulture, out var numBitsInAnInt);
            int.TryParse(versionParts.Length > 4 ? versionParts[4] : "0", NumberStyles.Integer, CultureInfo.InvariantCulture, out var orderNumBytesFourBytePattern);

            // Line 3: Rows and Columns
            var rowParts = lines[2].Split(',');
            int.TryParse(rowParts[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out var numRows);
            int.TryParse(rowParts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out var numColumns);
            float.TryParse(rowParts[2], NumberStyles.Number, CultureInfo.InvariantCulture, out var minX);
            float.TryParse(rowParts[3], NumberStyles.Number, CultureInfo.InvariantCulture, out var minY);
            float.TryParse(rowParts[4], NumberStyles.Number, CultureInfo.InvariantCulture, out var spacingX);
            float.TryParse(rowParts.Length > 5 ? rowParts[5] : "0", NumberStyles.Number, CultureInfo.InvariantCulture, out var spacingY);

            // Populate header info
            return new ZMapPlusHeaderDTO(
                fileType,
                fileCategory,
                dataVariables,
                versionID,
                versionDescriptor,
                version2Descriptor,
                numBitsInAnInt,
                orderNumBytesFourBytePattern,
                numRows,
                numColumns,
                minX,
                minY,
                spacingX,
                spacingY);
        }

        private void ParseData(string[] lines, ZMapPlusHeaderDTO headerDTO)
        {
            // Iterate through lines and columns, extracting depth values
            float minDepth = float.MaxValue;
            float maxDepth = float.MinValue;
            foreach (var line in lines)
            {
                var splitLine = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                for (int col = 0; col < headerDTO.NodesPerLine; col++)
                {
                    // StartingColumn is 1-based; for example, StartingColumn 1 with NodesPerLine 5
                    // reads tokens 0 to 4 of each line.
                    int dataIndex = col + headerDTO.StartingColumn - 1;
                    // A missing or unparsable token adds nothing, so the values after it shift up
                    // one grid position.
                    if (dataIndex < splitLine.Length &&
                        double.TryParse(splitLine[dataIndex], NumberStyles.Float, CultureInfo.InvariantCulture, out double value))
                    {
                        // Any value within 0.1 of the header's null value becomes NaN; NaN fails
                        // both comparisons below, so it never changes the range.
                        if (Math.Abs(value - headerDTO.NullDataValue) < 0.1f)
                        {
                            value = double.NaN;
                        }
                        DepthValue.Add(value);
                        float floatValue = (float)value; // Convert to float for comparison

                        if (floatValue < minDepth)
                            minDepth = floatValue;
                        if (floatValue > maxDepth)
                            maxDepth = floatValue;
                    }
                }
            }
            // With no parsed values the range stays at float.MaxValue and float.MinValue.
            ZmapPlusMetaData.MinDepth = minDepth;
            ZmapPlusMetaData.MaxDepth = maxDepth;
        }
    }
}
