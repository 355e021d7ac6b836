/*
 * Declares operations on production profiles, on the profile sets that group them, and on saved
 * scenarios. Most members report back through onFinished or success callbacks, usually with a bool
 * flag and sometimes a string, rather than returning values. LoadProductionProfileFromPath is the
 * one Task-based member, yielding parsed profiles together with a list of ImportError. Loaded sets
 * are exposed as a dictionary from each ProfileSet to its ProductionProfile array. Loading state
 * is exposed both as an Action<bool> and as a BoolWatchable.
 */
using System;
using System.Collections.Generic;
using Dorvorio.Pres.MapObjects;
using UnityEngine;
using Dorvorio.Shared.Models.ProductionProfiles;
using Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.PortfolioView;
using DataType = Dorvorio.Shared.Models.Internal.DataManagement.DataType;
using System.Threading.Tasks;
using Dorvorio.Core.ExceptionHandling;
using Dorvorio.Core.Portfolio;
using Dorvorio.Core.Watchables;
using System.IO;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.Portfolio.Settings;

/*
Interface for managing production profiles.
*/

namespace Dorvorio.Core.Managers.ContentManagers
{
    public interface IPortfolioManager
    {
        /// <summary>
        /// This is a settable delegate, so assigning with = replaces any earlier handler.
        /// </summary>
        Action<bool> OnProfileAndSetLoading { get; set; }
        Watchables.BoolWatchable IsLoadingProfilesSets { get; }
        Dictionary<ProfileSet, ProductionProfile[]> ProfilesSets { get; }
        Task<(List<IProductionProfile> Profiles, List<ImportError> errors)> LoadProductionProfileFromPath(string filePath);
        void GetProductionProfilesData();

        void GetAvailableProfileSets(Action<ProfileSet[], bool> onFinished);
        IProfileSet CreateNewProfileSet(string setName, string description);
        /// <summary>
        /// Renaming and uploading share one call, and onFinished receives a ProfileSet, a bool and
        /// a string.
        /// </summary>
        void RenameProfileSetAndUpload(IProfileSet profileSet, string newName,
            Action<ProfileSet, bool, string> onFinished);
        
        
        void UploadProfileSet(IProfileSet profileSet, Action<Guid, bool, string> onFinished);
        void DeleteProfileSet(IProfileSet profileSet, Action<bool, string> onFinished);
        void GetProfileSetNameFromId(Guid id, Action<string, bool> onFinished);
        
        void GetProductionProfilesForMapObject(MapObject mapObject, Action<ProductionProfile[], bool> onFinished);
        void GetProductionProfilesInProfileSet(IProfileSet profileSet, Action<ProductionProfile[], bool> onFinished);
        (ProductionProfile[], ProfileSet[]) GetProductionProfileAndSetForMapObject(Guid mapObjectContentId);

        void CheckForExistingProductionProfiles(ProductionProfile newProfile, MapObject mapObject,
            Action<bool> onFinished);

        bool ProfileExistInProfileSet(ProductionProfile profile, ProfileSet set);
        void MoveProfileToNewSetAndUpload(IProductionProfile profileToMove, IProfileSet newSet,
            Action<ProductionProfile, bool> onFinished);
        void RenameProductionProfileAndUpload(IProductionProfile profile, string newName, 
            Action<IProductionProfile, bool, string> onFinished);
        void UploadProductionProfile(IProductionProfile profile, Action<Guid, bool, string> onFinished);
        void DeleteProductionProfile(IProductionProfile profile, Action<bool, string> onFinished);

        void SaveScenario(string name, string description, PortfolioViewSettings settings, Action<bool> success);
        void GetScenarios(Action<Scenario[], bool> onFinished);
        void DeleteScenario(Scenario scenario, Action<bool> success);
        void RenameScenario(Scenario scenario, string newName, Action<bool> success);
        void UpdateDescription(Scenario scenario, string newDescription, Action<bool> success);
        /// <summary>
        /// Takes AssetData per MapObject plus JallatorProperties, and reports back through a bool
        /// and a string.
        /// </summary>
        void ExportScenarioToExcel(Dictionary<MapObject, AssetData> dataToExport, JallatorProperties jallatorProperties,
            Action<bool, string> onFinished);

    }
}
