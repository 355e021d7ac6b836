/*
 * Lists the kinds of facility structure. Members have no explicit numbers, so each value is its
 * position in the list, and inserting a member shifts the numbers of those after it.
 */
namespace Dorvorio.Shared.Models.NOD.Facilities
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
		WindTurbine	
		
	}
}
