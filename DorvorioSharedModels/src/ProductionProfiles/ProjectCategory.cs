/*
 * Project categories that Newtonsoft serializes as strings through StringEnumConverter, which
 * writes the EnumMember value, so A becomes "A" rather than 1.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;

namespace Dorvorio.Shared.Models.ProductionProfiles
{
    [JsonConverter( typeof( StringEnumConverter ) )]
    public enum ProjectCategory
    {
        [DescriptionAttribute( "Unknown project category" )]
        [EnumMember( Value = "Unknown" )]
        Unknown,
        [DescriptionAttribute( "Additional (measures leading to improved recovery of petroleum from a deposit)" )]
        [EnumMember( Value = "A" )]
        A,
        [DescriptionAttribute( "First (development of new discoveries and deposits)" )]
        [EnumMember( Value = "F" )]
        F,
        /// <summary>
        /// NotSet, LinCommitted and LinFuture are aliases that share the values of Unknown, A and
        /// F, so each compares equal to its partner.
        /// </summary>
        [DescriptionAttribute( "Unknown project category" )] NotSet = Unknown,
        [DescriptionAttribute( "Additional (measures leading to improved recovery of petroleum from a deposit)" )] LinCommitted = A,
        [DescriptionAttribute( "First (development of new discoveries and deposits)" )] LinFuture = F,
    }
}
