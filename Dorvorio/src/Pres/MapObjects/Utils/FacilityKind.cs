/*
 * Kinds of facility. Members have no explicit values, so each equals its position from zero;
 * inserting or reordering one shifts the integer of every member after it.
 */
namespace Dorvorio.Pres.MapObjects.Utils
{
    public enum FacilityKind
    {
        ConcreteStructure,
        Condeep3Shafts,
        Condeep4Shafts,
        CondeepMonoshaft,
        Doris,
        Fpso,
        Fsu,
        Jacket4Legs,
        Jacket6Legs,
        Jacket8Legs,
        Jacket12Legs,
        JacketTripod,
        Landfall,
        LoadingSystem,
        Monotower,
        MopuStor,
        MultiWellTemplate,
        OnshoreFacility,
        SemisubConcrete,
        SemisubSteel,
        SingleWellTemplate,
        Spar,
        SubseaStructure,
        TlpConcrete,
        TlpSteel,
        Transformer,
        WindTurbine
    }
}
