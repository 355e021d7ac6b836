/*
 * ArgumentException whose Message is built on read from the stored name; for x it reads: Bad
 * attribute name provided: "x".
 */
using System;

namespace Dorvorio.Core.ExceptionHandling
{
    public class BadAttributeNameException : ArgumentException
    {
        private readonly string _attributeName;

        public override string Message => "Bad attribute name provided: \"" + _attributeName + "\"";

        public BadAttributeNameException(string attributeName)
        {
            _attributeName = attributeName;
        }
    }
}
