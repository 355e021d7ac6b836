using TMPro;

namespace Dorvorio.Pres.Utils
{
    /// <summary>
    /// Helpers for text input fields.
    /// </summary>
    public static class InputFieldExtensions
    {
        /// <summary>
        /// Moves the caret to the start, so a field that is not being edited shows the beginning
        /// of its text.
        /// </summary>
        public static void ResetHorizontalScroll(this TMP_InputField inputField) => inputField.caretPosition = 0;
    }
}
