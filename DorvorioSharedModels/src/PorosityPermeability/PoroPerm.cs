namespace Dorvorio.Shared.Models.PorosityPermeability {
	/// <summary>
	/// Class representing a porosity permeability estimation
	/// that has been associated with a specific Well object.
	/// </summary>
	public class PoroPerm {
		/// <summary>
		/// Every reading is nullable, so a well sample can leave out any measurement and null means
		/// not measured, not zero.
		/// </summary>
		public decimal? Depth { get; set; }
		public decimal? HeliumPorosity {get; set; }
		public decimal? SummationPorosity { get; set; }
        public decimal? BestHorizontalPermeability { get; set; }
        public string PermeabilityMethod { get; set; }

		/// <summary>
		/// Values are stored as given, with no check on range or units.
		/// </summary>
		public  PoroPerm(decimal? depth, decimal? heliumPorosity, decimal? summationPorosity, decimal? bestHorizontalPermeability, string permeabilityMethod) {
			Depth = depth;
			HeliumPorosity = heliumPorosity;
			SummationPorosity = summationPorosity;
			BestHorizontalPermeability = bestHorizontalPermeability;
            PermeabilityMethod = permeabilityMethod;
		}
	}
}
