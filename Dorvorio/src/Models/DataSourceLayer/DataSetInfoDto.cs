/*
 * Describes where a data set came from (source name, file name, description and owner) in a form
 * Newtonsoft.Json can build through the constructor marked JsonConstructor, and converts it to and
 * from the core DataSetInfo type. OwnerData is the serializable owner record embedded in it. A
 * DataSetInfoDto compares source name, file name and owner, while an owner compares by ContentId
 * alone. So two DTOs with the same file and owner id are equal even if their Description or
 * OwnerName differ.
 */
using System;
using Dorvorio.Core.DataLayer;
using Dorvorio.Pres.MonoBehaviours.Map.Content;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Newtonsoft.Json;

namespace Dorvorio.Models.DataSourceLayer
{
    public class DataSetInfoDto : IEquatable<DataSetInfoDto>
    {
        public string SourceName;

        public string FileName;

        public string Description; 
        
        public OwnerData Owner;

        public string OwnerName;
        
        [JsonConstructor]
        public DataSetInfoDto(string sourceName, string fileName, OwnerData ownerDataData, string description)
        {
            this.SourceName = sourceName;
            this.FileName = fileName;
            Owner = ownerDataData;
            Description = description;
        }

        /// <summary>
        /// Copies all five values from the core object, including OwnerName, which the JSON
        /// constructor does not take.
        /// </summary>
        public DataSetInfoDto(DataSetInfo info)
        {
            SourceName = info.SourceName;
            FileName = info.FileName;
            Description = info.Description;
            Owner = info.Owner;
            OwnerName = info.OwnerName;
        }

        /// <summary>
        /// OwnerName is assigned through an object initializer because the DataSetInfo constructor
        /// used here takes only source, file, owner and description.
        /// </summary>
        public DataSetInfo ToObject()
        {
            return new DataSetInfo(SourceName, FileName, Owner, Description) {OwnerName = OwnerName};
        }

        public bool Equals(DataSetInfoDto other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            return SourceName == other.SourceName && FileName == other.FileName && Equals(Owner, other.Owner);
        }

        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((DataSetInfoDto) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Hashes the same three members that Equals compares, with null contributing 0, so
                // equal objects get equal hashes. For example, with FileName and Owner null the
                // result is SourceName's hash times 397 times 397, wrapping on overflow under
                // unchecked.
                var hashCode = (SourceName != null ? SourceName.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (FileName != null ? FileName.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Owner != null ? Owner.GetHashCode() : 0);
                return hashCode;
            }
        }
    }

    [Serializable]
    public class OwnerData : IEquatable<OwnerData>
    {
        /// <summary>
        /// Defaults to "DataProvider", the same content type that DataProviderDto reports.
        /// </summary>
        public string ContentType = "DataProvider";
        public Guid ContentId;
        public string Name;
        public string ShortName;
        public string HomepageUrl;
        public string LogoUrl;

        public bool Equals(OwnerData other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            // Only ContentId decides equality, which is why GetHashCode below hashes only
            // ContentId.
            return ContentId.Equals(other.ContentId);
        }

        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((OwnerData) obj);
        }

        public override int GetHashCode()
        {
            return ContentId.GetHashCode();
        }
    }
}
