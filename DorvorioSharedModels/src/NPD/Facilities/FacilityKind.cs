/*
 * Physical kinds of facility. Values follow declaration order from zero, so inserting a member
 * shifts the number of every later member, which matters wherever these values are stored as
 * integers.
 */
namespace Dorvorio.Shared.Models.NPD.Facilities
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
        Jackup3Legs,
        Jackup4Legs,
        Landfall,
        LoadingSystem,
        Monotower,
        MopuStor,
        MultiWellTemplate,
        OffshoreWindTurbine,
        OnshoreFacility,
        SemisubConcrete,
        SemisubSteel,
        SingleWellTemplate,
        Spar,
        SubseaStructure,
        TlpConcrete,
        TlpSteel,
        Transformer,
        Vessel,
        WindTurbine,
        MooredFpso,
        OnshoreTerminal,
        SubSeaFacility,
        MaritimeInstallation,
        Substation,
    }
}
