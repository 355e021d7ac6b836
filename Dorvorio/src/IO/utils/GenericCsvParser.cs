/*
 * Turns CSV text into a JSON string. Each data row is scanned field by field. A field the WKT
 * parser recognises becomes the row's geometry, and every other field becomes an attribute keyed
 * by its header name. If any row set the geometry flag, the result is a serialized GeoJSON
 * FeatureCollection; otherwise it is a JSON array with one attribute object per row. Parse errors
 * are logged with the row count and rethrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CsvHelper;
using CsvHelper.Configuration;
using GeoJSON.Net.Feature;
using GeoJSON.Net.Geometry;
using Dorvorio.IO.WKT;
using Dorvorio.Shared.Models.GeoJson;
using Newtonsoft.Json;
using UnityEngine;
using Sirenix.Utilities;

namespace Dorvorio.IO.utils
{
    public static class GenericCsvParser
    {
        /// <summary>
        /// Returns a Geojson containing the shapes defined in WKT columns, with the other columns as feature properties.
        /// If no WKT shape is found, returns the rows as a list of column values.
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="delimiter"></param>
        /// <param name="hasHeader"></param>
        /// <returns></returns>
        public static string ParseCsv(TextReader reader, string delimiter = ",", bool hasHeader = true)
        {
            var configuration = new Configuration()
            {
                AllowComments = true, Delimiter = delimiter, HasHeaderRecord = hasHeader,
                TrimOptions = TrimOptions.Trim,
            };
            // Trimming strips surrounding whitespace from fields before they are tested as WKT,
            // and comment lines are skipped.
            var csv = new CsvReader(new CsvParser(reader, configuration));

            var parsedGeojson = false;
            var featureCollection = new FeatureCollection();
            var attributeDict = new List<Dictionary<string, dynamic>>();
            // Counts data rows from 1, starting at the first row after the header, not physical
            // lines of the file. It is used only in the error message.
            var linenumber = 1;
            
            try
            {
                // The first Read followed by ReadHeader loads the header record, which maps field
                // positions to the attribute names used below.
                csv.Read();
                csv.ReadHeader();
                
                var headers = csv.Context.HeaderRecord;
                
                while (csv.Read())
                {
                    IGeometryObject geometry = null;
                    Dictionary<string, dynamic> attributes = new Dictionary<string, dynamic>();
                
                    var record = csv.Context.Record;
                    for (int i = 0; i < record.Length; i++)
                    {
                        var csvEntry = record[i];

                        // Every field is tested, not only a chosen geometry column. If a row holds
                        // several WKT fields, the last one becomes its geometry.
                        var geoType = WktParser.GetShapeTypeFromWkt(csvEntry);

                        if (geoType.Equals("NullShape"))
                        {
                            // A row with more fields than the header throws here. The catch
                            // below logs it and passes it on to the caller.
                            var columnName = headers[i];
                            // Fields under a blank header are dropped. A repeated header name
                            // makes Dictionary.Add throw, which ends the parse through the outer
                            // catch.
                            if (!columnName.IsNullOrWhitespace())
                            {
                                var value = record[i] ?? string.Empty;
                                attributes.Add(columnName, value);
                            }
                            continue;
                        }

                        // All rows share this flag. Once it is set, every later row goes to the
                        // feature collection whether or not it holds a WKT field, and the final
                        // return serializes only the feature collection.
                        parsedGeojson = true;
                        var data = WktParser.ParseData(csvEntry);

                        switch (geoType)
                        {
                            case "Point":
                                geometry = GeoJsonParsingUtils.ParsePoint(data);
                                break;

                            case "MultiPoint":
                                geometry = GeoJsonParsingUtils.ParseMultiPoint(data);
                                break;

                            case "LineString":
                                geometry = GeoJsonParsingUtils.ParseLineString(data);
                                break;

                            case "MultiLineString":
                                geometry = GeoJsonParsingUtils.ParseMultiLineString(data);
                                break;

                            case "Polygon":
                                geometry = GeoJsonParsingUtils.ParsePolygon(data);
                                break;

                            case "MultiPolygon":
                                geometry = GeoJsonParsingUtils.ParseMultiPolygon(data);
                                break;

                            default:
                                // An unsupported shape type fails the whole parse, and the outer
                                // catch logs it with the row count.
                                throw new ArgumentException("Type not found: " + geoType);
                        }
                    }
                
                    if (parsedGeojson)
                    {
                        try
                        {
                            var feature = new Feature(geometry, attributes);
                            featureCollection.Features.Add(feature);
                        }
                        catch (Exception e)
                        {
                            Debug.LogError(e);
                            throw;
                        }
                    }
                    else
                    {
                        // Each row becomes one object of header-to-value pairs in the non-GeoJSON
                        // output.
                        attributeDict.Add(attributes);
                    }
                    
                    linenumber++;
                }
            }
            catch (DirectoryNotFoundException e)
            {
                // Missing-file errors are logged and swallowed, so the method returns whatever was
                // collected before the error.
                Debug.LogError("Error reading CSV file: " + e.Message);
            }
            catch (FileNotFoundException e)
            {
                Debug.LogError("Error reading CSV file: " + e.Message);
                // file on path doesnt exist
            }
            catch (Exception e)
            {
                Debug.LogError($"Error reading CSV file at line {linenumber} : "+ e.Message);
                // Any other error: a partial result is not returned as if it were the whole file
                throw;
            }

            return parsedGeojson ? JsonConvert.SerializeObject(featureCollection) : JsonConvert.SerializeObject(attributeDict);
        }
    }
}
