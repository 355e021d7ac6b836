/*
 * Strips a configured list of substrings from numeric text so that Utils.ParseInt and ParseDouble
 * can retry parsing.
 */
using System;

namespace Dorvorio.Shared.Models.NPD.Prospect
{
    public class StandardStringNumberCleaner : IStringNumberCleaner
    {
        private string[] _tokensToRemove;

        public StandardStringNumberCleaner(string[] tokensToRemove)
        {
            _tokensToRemove = tokensToRemove;
        }

        public String CleanString(String clutteredStringNumber)
        {
            var cleaned = clutteredStringNumber;
            // Tokens are removed in array order. With tokens {" ", "m"}, the text "1 500 m"
            // becomes "1500".
            foreach (var token in _tokensToRemove)
            {
                cleaned = cleaned.Replace(token, "");
            }

            return cleaned;
        }
    }
}
