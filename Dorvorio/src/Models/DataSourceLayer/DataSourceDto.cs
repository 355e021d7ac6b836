/*
 * Carries a data source and its sub layers as plain DTOs. DataTypeInfoDto stores a data type, kind
 * and content type as strings, so they serialize as names rather than numbers. DataSourceDto
 * equality rests only on ContentId, ignoring name, description, update time and sub layers.
 * DataTypeInfoDto turns the enum values into their names on the way in and parses them back
 * through extension methods in ToObject.
 */
using System;
using System.Collections.Generic;
using Dorvorio.Core.DataLayer;
using Dorvorio.Pres.MonoBehaviours.Map.Content;
using Dorvorio.Pres.MonoBehaviours.Map.MapLayers;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Newtonsoft.Json;

namespace Dorvorio.Models.DataSourceLayer
{
    public class DataSourceDto : IEquatable<DataSourceDto>
    {
        public Guid ContentId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public DateTime UpdatedOn { get; set; }
        public List<SubLayerDto> SubLayers { get; }

        public DataSourceDto(Guid contentId, string name, string description, DateTime updatedOn, List<SubLayerDto> subLayers)
        {
            ContentId = contentId;
            Name = name;
            Description = description;
            UpdatedOn = updatedOn;
            // The list reference is stored as given, so later changes the caller makes to that
            // list show through SubLayers.
            SubLayers = subLayers;
        }

        public bool Equals(DataSourceDto other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            return ContentId.Equals(other.ContentId);
        }

        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((DataSourceDto) obj);
        }

        public override int GetHashCode()
        {
            return ContentId.GetHashCode();
        }
    }

    public class DataTypeInfoDto
    {
        public string Type;

        public string Kind;

        public string ContentType;

        [JsonConstructor]
        public DataTypeInfoDto(string type, string kind, string contentType)
        {
            Type = type;
            Kind = kind;
            ContentType = contentType;
        }
        
        public DataTypeInfoDto(DataType type, DataKind kind, string contentType)
        {
            // ToString gives each enum member's name rather than its number; ToObject later parses
            // that name back.
            Type = type.ToString();
            Kind = kind.ToString();
            ContentType = contentType;
        }

        public DataTypeInfoDto(DataTypeInfo info)
        {
            Type = info.Type.ToString();
            Kind = info.Kind.ToString();
            ContentType = info.ContentType;
        }

        public DataTypeInfo ToObject()
        {
            // Type and Kind must hold text those parsing extensions accept; ContentType passes
            // through unchanged.
            return new DataTypeInfo(Type.Parse(), Kind.ParseKind(), ContentType);
        }
    }
}
