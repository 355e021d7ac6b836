/*
 * Strips every configured token from a string, in array order, before it is parsed as a number.
 */
using Dorvorio.Shared.Models.NPD.Prospect;
namespace Dorvorio.Shared.Models.NOD.Prospect
{
    public class StandardStringNumberCleaner: IStringNumberCleaner
    {
        private string[] _tokensToRemove;

        public StandardStringNumberCleaner(string[] tokensToRemove)
        {
            _tokensToRemove = tokensToRemove;
        }

        /// <summary>
        /// Each token is removed wherever it occurs. With tokens {" ", "m"}, "1 200 m" becomes
        /// "1200m" and then "1200".
        /// </summary>
        public string CleanString(string clutteredStringNumber)
        {
            var valueToClean = clutteredStringNumber;

            foreach (var tokenToRemove in _tokensToRemove)
            {
                valueToClean = valueToClean.Replace(tokenToRemove, "");
            }

            return valueToClean;
        }
    }
}
