namespace Dorvorio.Pres.MonoBehaviours.UI.Components
{
    /// <summary>
    /// Character validators for input fields with a Custom content type. A validator returns the
    /// character to insert, or '\0' to drop it.
    /// </summary>
    public static class InputValidation
    {
        /// <summary>
        /// Drops tab characters, so Tab can move between fields instead of being typed.
        /// </summary>
        public static char IgnoreTab(string text, int charIndex, char addedChar) => addedChar == '\t' ? '\0' : addedChar;
    }
}
