/*
 * Maps the exact, case-sensitive codes "NOK", "MNOK" and "USD" to CurrencyType. Any other text,
 * including lower case or null, returns Nok, so an unknown code cannot be told apart from NOK.
 */
using Dorvorio.Shared.Models.Internal.Common;
using JetBrains.Annotations;

namespace Dorvorio.Shared.Models.Internal.Utils
{
    public class CurrencyConversions
    {
        public static CurrencyType StringToCurrencyType(string currencyType)
        {
            switch (currencyType)
            {
                case "NOK":
                    return CurrencyType.Nok;
                case "MNOK":
                    return CurrencyType.Mnok;
                case "USD":
                    return CurrencyType.Usd;
                default:
                    return CurrencyType.Nok;
            }
        }
    }
}
