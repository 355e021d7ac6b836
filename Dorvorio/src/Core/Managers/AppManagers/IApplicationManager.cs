using System;
using Dorvorio.Core.Managers.ContentManagers;
using Dorvorio.Shared.Models.NPD.Applications;
using GeoJSON.Net.Feature;

namespace Dorvorio.Core.Managers.AppManagers
{
    /// <summary>
    /// Keeps application areas and saves them to, loads them from and deletes them in the cloud.
    /// </summary>
    public interface IApplicationManager : IDeleteManager
    {
        string[] GetApplicationAreaKeys { get; }
        void AddApplication(IApplicationArea area, ApplicationManager.OnSaveToCloudFinishedDelegate callback);
        void UpdateApplication(Guid idToReplace, IApplicationArea area, ApplicationManager.OnSaveToCloudFinishedDelegate callback);
        void GetApplicationAreaRawFromCloud(Guid id, Action<IApplicationArea, bool> onLoaded);
        Feature GetDrawingData(IApplicationArea area);
    }
}
