/*
 * Evaluation categories, with NotEvaluated and Unknown as separate members.
 */
namespace Dorvorio.Pres.MapObjects.Utils
{
    public enum Evaluation
    {
        Apa,
        Round,
        Dataroom,
        Digitized,
        LicenceWork,
        NotEvaluated,
        Unknown
    }
}
