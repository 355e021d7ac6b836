/*
 * Resource classes that are serialized as strings through StringEnumConverter using the EnumMember
 * names, while DescriptionAttribute holds the short class label, such as "0+1".
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;

namespace Dorvorio.Shared.Models.ProductionProfiles
{
    [JsonConverter( typeof( StringEnumConverter ) )]
    public enum ResourceClass
    {

        /// <summary>
        /// Unknown is zero, the default, so an unset field reads as Unknown, and Zero follows at 1.
        /// </summary>
        [DescriptionAttribute( "Unknown resource class" )]
        [EnumMember( Value = "Unknown" )]
        Unknown,
        [DescriptionAttribute( "0" )]
        [EnumMember( Value = "Zero" )]
        Zero,
        /// <summary>
        /// Combined classes sit between their neighbours: ZeroPlusOne is 5 and ZeroToThree is 6,
        /// between Zero at 1 and One at 10, and FourToFive is 45, between Four at 40 and Five at
        /// 50.
        /// </summary>
        [DescriptionAttribute( "0+1" )]
        [EnumMember( Value = "ZeroPlusOne" )]
        ZeroPlusOne = 5,
        [DescriptionAttribute( "0-3" )]
        [EnumMember( Value = "ZeroToThree" )]
        ZeroToThree = 6,
        /// <summary>
        /// Each single class from One upward is ten times its number, for example Three is 30, so
        /// numeric order follows class order.
        /// </summary>
        [DescriptionAttribute( "1" )]
        [EnumMember( Value = "One" )]
        One = 10,
        [DescriptionAttribute( "2" )]
        [EnumMember( Value = "Two" )]
        Two = 20,
        [DescriptionAttribute( "3" )]
        [EnumMember( Value = "Three" )]
        Three = 30,
        [DescriptionAttribute( "4" )]
        [EnumMember( Value = "Four" )]
        Four = 40,
        [DescriptionAttribute( "4-5" )]
        [EnumMember( Value = "FourToFive" )]
        FourToFive = 45,
        [DescriptionAttribute( "5" )]
        [EnumMember( Value = "Five" )]
        Five = 50,
        [DescriptionAttribute( "6" )]
        [EnumMember( Value = "Six" )]
        Six = 60,
        [DescriptionAttribute( "7" )]
        [EnumMember( Value = "Seven" )]
        Seven = 70,
        [DescriptionAttribute( "8" )]
        [EnumMember( Value = "Eight" )]
        Eight = 80,
        [DescriptionAttribute( "9" )]
        [EnumMember( Value = "Nine" )]
        Nine = 90,
    }
}
