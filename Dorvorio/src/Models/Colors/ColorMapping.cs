/*
 * Models a color map that assigns a color to each value of one data attribute, keyed by value
 * name, along with the kinds of mapped color and the serializable forms. The full constructor sets
 * the map's id, name, data type and attribute, creates and refreshes its permission loader, and
 * starts an empty map. AddUpdateMapping then fills the map. A ColorFromLibrary holds only a
 * content id, with no RGB until one is set, while a ColorFromColorPicker carries its RGB.
 * ColorMappingDto and MappedColorDto mirror the map with settable members.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.PermissionHandling;
using Dorvorio.Pres.Utils.Collections;
using Dorvorio.Shared.Models.Internal.Colors;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Sirenix.Serialization;

namespace Dorvorio.Models.Colors
{
    public class ColorMapping : IContentModel, IPermissionObject
    {
        
        public string ContentType => "ColorMap";
        
        public Guid ContentId { get; }
        public string Name { get; set; }


        public string DataType { get; }
        

        public string DataAttributeName { get; }
        
       
        public Dictionary<string, IMappedColor> MappedValues { get; set; }
        [Newtonsoft.Json.JsonIgnore] public PermissionLoader PermissionLoader { get; }

        /// <summary>
        /// Leaves MappedValues and PermissionLoader unset, so MappedValues must be assigned before
        /// AddUpdateMapping is called.
        /// </summary>
        public ColorMapping()
        {
        }
        
        public ColorMapping(Guid contentId, string name, string dataType, string dataAttributeName)
        {
            ContentId = contentId;
            Name = name;
            DataAttributeName = dataAttributeName;
            DataType = dataType;
            // The loader is built from the id and name passed in, so the three-argument
            // constructor gives it an empty name.
            PermissionLoader = new PermissionLoader( ContentId, name);
            PermissionLoader.Refresh();
            MappedValues = new Dictionary<string, IMappedColor>();
        }
        
        public ColorMapping(Guid contentId, string dataType, string dataAttributeName): this (contentId,"", dataType, dataAttributeName)
        {
            
        }
        public void AddUpdateMapping(string attributeValueName, IMappedColor mappedColor)
        {
            // Dictionary.Add throws on a key already present, so an existing value name has its
            // color replaced instead; mapping "Oil" twice keeps one entry holding the second
            // color.
            if (MappedValues.Keys.Contains(attributeValueName, StringComparer.OrdinalIgnoreCase))
            {
                MappedValues[attributeValueName] = mappedColor;
                return;
            }
            MappedValues.Add(attributeValueName,mappedColor);
        }
    }

    public class ColorFromLibrary : IMappedColor
    {
        public Guid ContentId { get; set; }
        public RGB? Color{ get; set; }

        public ColorFromLibrary(Guid contentId)
        {
            ContentId = contentId;
            // The color is known only by ContentId until Color is set.
            Color = null;
        }
    }
    
    public class ColorFromColorPicker : IMappedColor
    {
        public Guid ContentId { get; set; }
        public RGB? Color{ get; set; }

        public ColorFromColorPicker(Guid contentId, RGB color)
        {
            ContentId = contentId;
            Color = color;
        }
    }
    
    public class ColorRGB: IContentModel
    {
        public string ContentType => "ColorRGB";
        public Guid ContentId { get; set; }
        public string Type { get; set; }
        public string Name { get; set; }
        public RGB Color { get; set; }
        public bool IsCustom { get; set; }

        public ColorRGB(Guid contentId, string type, string name, RGB color)
        {
            ContentId = contentId;
            Type = type;
            Name = name;
            Color = color;
            // Entries made by this constructor start as not custom.
            IsCustom = false;
        }
        
        public ColorRGB()
        {
        }
    }
    
    public class ColorMappingDto : IContentModel
    {
        /// <summary>
        /// Uses the same content type as ColorMapping, so both report "ColorMap".
        /// </summary>
        public string ContentType => "ColorMap";
        public Guid ContentId { get; set; }
        public string Name { get; set; }
        public string DataType { get; set; }
        public string DataAttributeName { get; set; }
        public Dictionary<string, MappedColorDto> MappedValues { get; set; }

        public ColorMappingDto()
        {
        }
    }

    public class MappedColorDto
    {
        public Guid ContentId { get; set; }
        public RGB? Color{ get; set; }

        public MappedColorDto(Guid contentId, RGB? color)
        {
            ContentId = contentId;
            Color = color;
        }
    }
}
