namespace Dorvorio.Shared.Models.NPD.Prospect {
    /// <summary>
    /// In-place: total volume in place of hydrocarbons originally in place.
    /// Recoverable: the potentially recoverable volume.
    /// </summary>
    public class Resources {
        public Phase OilMainPhase { get; set; }
        public Phase OilAssociatedPhase { get; set; }
        public Phase GasMainPhase { get; set; }
        public Phase GasAssociatedPhase { get; set; }

        /// <summary>
        /// All four phases are created up front, so a fresh Resources never has a null phase; the
        /// setters can still replace one with null later.
        /// </summary>
        public Resources() {
            OilMainPhase = new Phase();
            OilAssociatedPhase = new Phase();
            GasMainPhase = new Phase();
            GasAssociatedPhase = new Phase();
        }
    }
}
