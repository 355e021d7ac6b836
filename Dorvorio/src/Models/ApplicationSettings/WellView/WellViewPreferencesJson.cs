/*
 * Mirrors WellViewPreferences field for field, so it can be written as JSON and read back. Only
 * the wellbore identifiers are converted, each through MapObjectIdentifierJson in both directions.
 * A null identifier array stays null both ways rather than becoming empty. Every other field, the
 * Guid array included, is assigned as it is.
 */
using System;
using System.Linq;
using Dorvorio.IO.Serialization;
using Dorvorio.Models.Tags;

namespace Dorvorio.Models.ApplicationSettings.WellView
{
    /// <summary>
    /// JSON form of the well view settings. The wells are stored as references; the other parts
    /// are plain serializable records and are stored as they are.
    /// </summary>
    public class WellViewPreferencesJson : ISerializable<WellViewPreferences>
    {
        public MapObjectIdentifierJson[] WellboreIdentifiers;
        public bool FullViewBuild;
        public bool SidePanelOpen;
        public bool HideFilters;
        public bool HideMinimap;
        public FlatOnPreferences FlatOn;
        public bool ShowContentDrawerOpen;
        public bool CpiDrawerOpen;
        public bool RelativeGraphsDrawerOpen;
        public RenderContent Formations;
        public RenderContent Members;
        public RenderContent Groups;
        public bool CuttingsPhotoOn;
        public CpiPreferences Cpi;
        public LogPrefs Logs;
        public Guid[] LogDependantWellboreIds;

        public WellViewPreferencesJson()
        {
        }

        /// <summary>
        /// source must not be null. LogDependantWellboreIds is assigned by reference, so this
        /// object and source hold the same array.
        /// </summary>
        public WellViewPreferencesJson(WellViewPreferences source)
        {
            // Select with ToArray builds a new array, so later changes to the source list do not
            // reach this record; ?. keeps a null list null instead of throwing.
            WellboreIdentifiers = source.WellboreIdentifiers?.Select(m => new MapObjectIdentifierJson(m)).ToArray();
            FullViewBuild = source.FullViewBuild;
            SidePanelOpen = source.SidePanelOpen;
            HideFilters = source.HideFilters;
            HideMinimap = source.HideMinimap;
            FlatOn = source.FlatOn;
            ShowContentDrawerOpen = source.ShowContentDrawerOpen;
            CpiDrawerOpen = source.CpiDrawerOpen;
            RelativeGraphsDrawerOpen = source.RelativeGraphsDrawerOpen;
            Formations = source.Formations;
            Members = source.Members;
            Groups = source.Groups;
            CuttingsPhotoOn = source.CuttingsPhotoOn;
            Cpi = source.Cpi;
            Logs = source.Logs;
            LogDependantWellboreIds = source.LogDependantWellboreIds;
        }

        /// <summary>
        /// Builds a new WellViewPreferences each call; the identifiers are converted into a fresh
        /// array, while LogDependantWellboreIds again shares its array with this object.
        /// </summary>
        public WellViewPreferences ToNiceObject()
        {
            return new WellViewPreferences
            {
                WellboreIdentifiers = WellboreIdentifiers?.Select(m => m.ToNiceObject()).ToArray(),
                FullViewBuild = FullViewBuild,
                SidePanelOpen = SidePanelOpen,
                HideFilters = HideFilters,
                HideMinimap = HideMinimap,
                FlatOn = FlatOn,
                ShowContentDrawerOpen = ShowContentDrawerOpen,
                CpiDrawerOpen = CpiDrawerOpen,
                RelativeGraphsDrawerOpen = RelativeGraphsDrawerOpen,
                Formations = Formations,
                Members = Members,
                Groups = Groups,
                CuttingsPhotoOn = CuttingsPhotoOn,
                Cpi = Cpi,
                Logs = Logs,
                LogDependantWellboreIds = LogDependantWellboreIds
            };
        }
    }
}
