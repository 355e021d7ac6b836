using System.ComponentModel;
using System.Runtime.Serialization;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;

namespace Dorvorio.Shared.Models.ProductionProfiles
{
    /// <summary>
    /// Written to JSON as the EnumMember text, which matches each member name. The numbers are
    /// spaced so that combined ranges sit between classes, for example FourToFive at 45.
    /// </summary>
    [JsonConverter( typeof( StringEnumConverter ) )]
    public enum ResourceClass
    {

        /// <summary>
        /// Unknown is 0 and is the default value.
        /// </summary>
        [DescriptionAttribute( "Unknown resource class" )]
        [EnumMember( Value = "Unknown" )]
        Unknown,
        /// <summary>
        /// Gets 1 implicitly, since it follows Unknown, which is 0.
        /// </summary>
        [DescriptionAttribute( "0" )]
        [EnumMember( Value = "Zero" )]
        Zero,
        /// <summary>
        /// 5 puts 0+1 between Zero at 1 and One at 10.
        /// </summary>
        [DescriptionAttribute( "0+1" )]
        [EnumMember( Value = "ZeroPlusOne" )]
        ZeroPlusOne = 5,
        /// <summary>
        /// 6 keeps this range ahead of One, so ordering by number still follows the class order.
        /// </summary>
        [DescriptionAttribute( "0-3" )]
        [EnumMember( Value = "ZeroToThree" )]
        ZeroToThree = 6,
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
        /// <summary>
        /// 45 places 4-5 between Four at 40 and Five at 50.
        /// </summary>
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
        [DescriptionAttribute( "Unknown resource class" )] NotSet = Unknown,
        [DescriptionAttribute( "0" )] HighConfidence = Zero,
        [DescriptionAttribute( "0+1" )] MainConfidence = ZeroPlusOne,
        [DescriptionAttribute( "0-3" )] LowConfidence = ZeroToThree,
        [DescriptionAttribute( "1" )] OverNine = One,
        [DescriptionAttribute( "2" )] Class2 = Two,
        [DescriptionAttribute( "3" )] Class3 = Three,
        [DescriptionAttribute( "4" )] Class4 = Four,
        [DescriptionAttribute( "4-5" )] Class45 = FourToFive,
        [DescriptionAttribute( "5" )] Class5 = Five,
        [DescriptionAttribute( "6" )] Class6 = Six,
        [DescriptionAttribute( "7" )] Class7 = Seven,
        [DescriptionAttribute( "8" )] Class8 = Eight,
        [DescriptionAttribute( "9" )] Class9 = Nine,
        [DescriptionAttribute( "1" )] RC1 = One,
        [DescriptionAttribute( "2" )] RC2 = Two,
        [DescriptionAttribute( "3" )] RC3 = Three,
        [DescriptionAttribute( "4" )] RC4 = Four,
        [DescriptionAttribute( "5" )] RC5 = Five,
        [DescriptionAttribute( "6" )] RC6 = Six,
        [DescriptionAttribute( "7" )] RC7 = Seven,
        RC1C = 100,
        RC2C,
        RC4C,
        BasedOnNPDAssumption,
        RCContingentFieldsInPDO,
        TransferredFromNoResource,
        CommittedForSale,
    }
}
