/*
 * Lookup-failure exception whose Message is composed on read from kind and name; kind "Layer" and
 * name "A" give: Layer named "A" was not found.
 */
namespace Dorvorio.Core.ExceptionHandling
{
    public class CoreObjectNotFoundException : System.Exception
    {
        private readonly string _objectKind;
        private readonly string _objectName;

        public override string Message => _objectKind + " named \"" + _objectName + "\" was not found.";

        public CoreObjectNotFoundException(string objectKind, string objectName)
        {
            _objectKind = objectKind;
            _objectName = objectName;
        }
    }
}
