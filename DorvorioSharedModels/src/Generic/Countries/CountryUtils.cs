/*
 * Turns a country string into a Country value. It first tries the string as an enum member name,
 * then checks a table of names and aliases, and falls back to NotSet.
 */
using Dorvorio.Shared.Models.Generic.Countries;
using System;

namespace Dorvorio.Shared.Models.Generic.Countries
{
	public static class CountryUtils
	{
		public static Country TryParseCountryEnum(string countryCode)
		{
			// Enum.TryParse here is case-sensitive and also accepts numeric strings, so "NO"
			// parses directly while lower-case forms go on to the switch.
			if(Enum.TryParse<Country>(countryCode, out Country country))
			{
				return country;
			}
			else
			{
				switch (countryCode)
				{
					//// Norway
					case "Norway":
					case "NOR":
					case "NCS":
						return Country.NO;
					
					
					//// United Kingdom
					case "United Kingdom":
					case "UK":
					case "UKCS":
						return Country.GB;
					

					//// USA
					case "USA":
					case "America":
						return Country.US;


					//// Netherlands
					case "Netherlands":
						return Country.NL;

					//// Germany
					case "Germany":
						return Country.DE;


					//// Denmark
					case "Denmark":
						return Country.DK;


					//// Nigeria
					case "Nigeria":
						return Country.NG;


					//// South Africa
					case "South Africa":
						return Country.ZA;

					
					//// Equatorial Guinea
					case "Equatorial Guinea":
						return Country.GQ;


					//// Namibia
					case "Namibia":
						return Country.NA;


					// Unmatched text ends up here as NotSet instead of throwing; this includes
					// null and any spelling or casing the table does not list.
					default:
						return Country.NotSet;
				}
			}
		}
	}
}
