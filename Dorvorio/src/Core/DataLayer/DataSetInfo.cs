/*
 * Describes one data set by source, file, description and owner, and gives it value equality.
 * Equals and GetHashCode read the same four strings (SourceName, FileName, OwnerName and
 * Description), so equal instances hash alike; the Owner object itself plays no part in equality.
 * The constructor fills Owner but not OwnerName, and GetOwnerName prefers Owner's short name over
 * OwnerName.
 */
using System;
using Dorvorio.Models.DataSourceLayer;
using Sirenix.Serialization;
using Sirenix.Utilities;

namespace Dorvorio.Core.DataLayer
{
    [Serializable]
    public class DataSetInfo : IEquatable<DataSetInfo>
    {
        [NonSerialized]
        public string SourceName;
        [NonSerialized]
        public string FileName;
        [NonSerialized]
        public string Description;
        [NonSerialized]
        public OwnerData Owner;
        /// <summary>
        /// The one field without [NonSerialized], so it is the one kept by serializers that honour
        /// that attribute; the constructor leaves it null.
        /// </summary>
        public string OwnerName;

        public DataSetInfo(string sourceName, string fileName, OwnerData ownerData, string description)
        {
            // Null arguments become empty strings, so instances built from null and from ""
            // compare equal.
            SourceName = sourceName ?? string.Empty;
            FileName = fileName ?? string.Empty;
            Owner = ownerData;
            Description = description ?? string.Empty;
        }

        public string GetOwnerName()
        {
            var ownerName = Owner?.ShortName ?? OwnerName;
            // A blank or missing name is shown as "Not set".
            if (ownerName.IsNullOrWhitespace()) ownerName = "Not set";
            return ownerName;
        }
        
        public bool Equals(DataSetInfo other)
        {
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            return string.Equals(SourceName, other.SourceName) && string.Equals(FileName, other.FileName) && string.Equals(OwnerName, other.OwnerName) && string.Equals(Description, other.Description);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            if (obj.GetType() != GetType())
            {
                return false;
            }
            return Equals((DataSetInfo)obj);
        }

        public override int GetHashCode()
        {
            // unchecked lets the multiply-by-397 steps wrap on overflow instead of throwing.
            unchecked
            {
                int hashCode = (SourceName != null ? SourceName.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (FileName != null ? FileName.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (OwnerName != null ? OwnerName.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Description != null ? Description.GetHashCode() : 0);
                return hashCode;
            }
        }
    }
}
