/*
 * Static helpers that test a string for null, empty or all-whitespace content; they are plain
 * static methods, not extension methods.
 */
using System;
namespace Dorvorio.IO.utils {
    public static class StringExtensions {

        public static bool IsNullOrWhiteSpace(string value) {
            bool returnValue = true;
            bool isWhiteSpace = true;
            if (value != null) {
                returnValue = false;
                for (int i = 0; i < value.Length; i++) {
                    if (!char.IsWhiteSpace(value[i])) {
                        isWhiteSpace = false;
                        break;
                    }
                }
            }
            // An empty string also returns true, because the loop never runs and isWhiteSpace
            // stays true.
            return returnValue || isWhiteSpace;
        }

        /// <inheritdoc cref="System.String.IsNullOrEmpty(string)"/>
        public static bool IsNullOrEmpty(string value) {
            bool returnValue = true;
            bool isEmpty = true;

            if (value != null) {
                returnValue = false;
                if (value.Length > 0) {
                    isEmpty = false;
                }
            }
            return returnValue || isEmpty;
        }
    }
}
