/*
 * Lets the user pick a CSV file, turns it into JSON with GenericCsvParser, and writes the result
 * into an output folder on the desktop. FindCsvFile opens the file panel. Its callback,
 * ParseAndSetProspectData, first empties the output folder with DeleteFiles and then parses the
 * file. In the per-item mode, each GeoJSON feature, or each plain row when the JSON text has no
 * "coordinates", is written to its own file. That file is named after the item's first property
 * value, which GetOutputFilePath checks before writing.
 */
using Dorvorio.IO.utils;
using JetBrains.Annotations;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Dorvorio.Scripts.Pres.Temp
{
    public class ProspectCsvParser : MonoBehaviour
    {
        private string outputPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
        private bool _writeToMultipleFiles = true;

        public void Start()
        {
        }

        /// <summary>
        /// Resolves the candidate path and returns null unless it still lies inside the output
        /// folder. A name such as "../x" resolves to the desktop itself, fails the prefix check,
        /// and makes the caller skip that item. The prefix test ignores case.
        /// </summary>
        private string GetOutputFilePath(string name)
        {
            var outputDir = Path.GetFullPath(outputPath + "/output/");
            var fullPath = Path.GetFullPath(outputDir + name + ".json");
            return fullPath.StartsWith(outputDir, StringComparison.OrdinalIgnoreCase) ? fullPath : null;
        }

        private void DeleteFiles()
        {
            // The output folder is made on first use; the rows are written into it.
            Directory.CreateDirectory(outputPath + "/output/");
            // Deletes only the files that sit directly in the folder; subfolders and their
            // contents stay.
            var files = Directory.GetFiles(outputPath + "/output/");

            if (files.Any())
            {
                foreach (var file in files)
                {
                    File.Delete(file);
                }
            }
        }

        [UsedImplicitly]
        public void FindCsvFile()
        {
            var fileExtensions = new[] { "csv" };
            // The panel opens in the Data folder under persistentDataPath and offers only csv
            // files. It passes its cancel flag and the chosen path to ParseAndSetProspectData.
            FileBrowser.OpenFilePanel("Import Prospect Excel file", Application.persistentDataPath + "/Data/", fileExtensions,
                "Import", ParseAndSetProspectData);
        }

        private void ParseAndSetProspectData(bool canceled, string filePath)
        {
            if (!canceled)
            {
                // The old output is removed before parsing, so files from an earlier import are
                // gone even if this parse then fails.
                DeleteFiles();

                StreamReader streamReader = new System.IO.StreamReader(filePath, System.Text.Encoding.UTF8);

                var json = GenericCsvParser.ParseCsv(streamReader, ",", true);

                if (_writeToMultipleFiles)
                {
                    // A plain text test picks the shape: any occurrence of "coordinates", even
                    // inside an ordinary value, sends the JSON down the FeatureCollection branch.
                    if (json.Contains("coordinates"))
                    {
                        var geoFeatures = JsonConvert.DeserializeObject<GeoJSON.Net.Feature.FeatureCollection>(json);
                        foreach (var geoFeature in geoFeatures.Features)
                        {
                            // The file name is the value of the feature's first property. A
                            // feature with no properties makes First throw, a null value makes
                            // ToString throw, and two features with the same value give the same
                            // output path.
                            var pName = geoFeature.Properties.First().Value.ToString();
                            var outputFile = GetOutputFilePath(pName);
                            if (outputFile == null)
                            {
                                Debug.LogWarning("Skipping item with invalid file name: " + pName);
                                continue;
                            }
                            GeoJsonUtils.SerializeAsJson(outputFile, geoFeature);
                        }
                    }
                    else
                    {
                        var geoFeatures = JsonConvert
                            .DeserializeObject<List<Dictionary<string, object>>>(json);
                        foreach (var geoFeature in geoFeatures)
                        {
                            var pName = geoFeature.First().Value.ToString();
                            var outputFile = GetOutputFilePath(pName);
                            if (outputFile == null)
                            {
                                Debug.LogWarning("Skipping item with invalid file name: " + pName);
                                continue;
                            }
                            GeoJsonUtils.SerializeAsJson(outputFile, geoFeature);
                        }
                    }
                }
                else
                {
                    var fileName = Path.GetFileNameWithoutExtension(filePath);
                    File.WriteAllText(outputPath + "/output/" + fileName + ".json", json,
                        System.Text.Encoding.GetEncoding("iso-8859-1"));
                }
            }
        }
    }
}
