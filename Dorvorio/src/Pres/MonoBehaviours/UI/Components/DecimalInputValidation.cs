namespace Dorvorio.Pres.MonoBehaviours.UI.Components
{
    /// <summary>
    /// Validator for decimal number fields: digits, a leading minus, one decimal point (a comma is
    /// taken as a point) and at most the given number of decimals.
    /// </summary>
    public class DecimalInputValidation
    {
        private readonly int _decimals;

        public DecimalInputValidation(int decimals)
        {
            _decimals = decimals;
        }

        public char ValidateInput(string text, int charIndex, char addedChar)
        {
            if (addedChar == ',') addedChar = '.';
            if (addedChar == '-')
                return charIndex == 0 && !text.Contains("-") ? addedChar : '\0';
            if (addedChar == '.')
                return !text.Contains(".") && text.Length - charIndex <= _decimals ? addedChar : '\0';
            if (!char.IsDigit(addedChar)) return '\0';

            var point = text.IndexOf('.');
            var decimals = point >= 0 && charIndex > point ? text.Length - point : 0;
            return decimals <= _decimals ? addedChar : '\0';
        }
    }
}
