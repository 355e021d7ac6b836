/*
 * Keeps one static instance per data manager and creates it on first request with a
 * null-coalescing assignment. Every later call, from anywhere, gets the same object for the life
 * of the process. Nothing here clears the fields, so a manager cannot be swapped or rebuilt once
 * created.
 */
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.Managers.ContentManagers;
using Dorvorio.Pres.Surfaces;

namespace Dorvorio.Core.Managers
{
    /// <summary>
    /// Hands out the one instance of each domain data manager, made on first request.
    /// </summary>
    public static class DataManagerFactory
    {
        /// <summary>
        /// Each field starts null and is filled only by its own getter.
        /// </summary>
        private static IPortfolioManager _portfolioManager;
        private static IProspectManager _prospectManager;
        private static IApplicationManager _applicationManager;
        private static SurfaceManager _surfaceManager;
        /// <summary>
        /// Filled by GetJallatorLicenceManager with a QuanorennDataManager.
        /// </summary>
        private static QuanorennDataManager _jallatorLicenceManager;
        private static ILicenseeManager _licenseeManager;
        private static IWellsManager _wellsManager;
        private static IWellLogManager _wellLogManager;
        private static IWelltopsManager _welltopsManager;
        private static IWellpathManager _wellpathManager;
        private static IFieldManager _fieldManager;

        public static IPortfolioManager GetPortfolioManager() => _portfolioManager ??= new PortfolioManager();
        public static IProspectManager GetProspectManager() => _prospectManager ??= new ProspectManager();
        public static IApplicationManager GetApplicationManager() => _applicationManager ??= new ApplicationManager();
        /// <summary>
        /// SurfaceManager and QuanorennDataManager are handed out as concrete types; the rest are
        /// handed out through their interfaces.
        /// </summary>
        public static SurfaceManager GetSurfaceManager() => _surfaceManager ??= new SurfaceManager();
        public static QuanorennDataManager GetJallatorLicenceManager() => _jallatorLicenceManager ??= new QuanorennDataManager();
        public static ILicenseeManager GetLicenseeManager() => _licenseeManager ??= new LicenseeManager();
        public static IWellsManager GetWellsManager() => _wellsManager ??= new WellManager();
        public static IWellLogManager GetWellLogManager() => _wellLogManager ??= new WellLogManager();
        public static IWelltopsManager GetWelltopsManager() => _welltopsManager ??= new WelltopsManager();
        public static IWellpathManager GetWellpathManager() => _wellpathManager ??= new WellpathManager();

        /// <summary>
        /// No field manager is part of this program, so this is null (its only callers are unused).
        /// </summary>
        public static IFieldManager GetFieldManager() => _fieldManager;
    }
}
