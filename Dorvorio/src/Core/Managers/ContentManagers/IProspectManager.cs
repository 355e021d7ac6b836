/*
 * Declares storage for prospects on top of IExportManager and IDeleteManager. Add and update take
 * a delegate type nested in the ProspectManager class, which ties this interface to that class.
 * GetTableDataForProspects returns nothing, and OnGotTableData is the member typed to carry a
 * string-to-object dictionary. Drawing data comes as one GeoJSON Feature per prospect, or as a
 * list for many.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DataType = Dorvorio.Shared.Models.Internal.DataManagement.DataType;
using GeoJSON.Net.Feature;
using Dorvorio.Core.Common;
using Dorvorio.Shared.Models.NPD.Prospect;

/*
Interface for managing a collection of parsed prospects.
*/

namespace Dorvorio.Core.Managers.ContentManagers
{
    public interface IProspectManager : IExportManager, IDeleteManager
    {
        Action<Guid[]> OnProspectAdded { get; set; }
        Action<Dictionary<string, object>> OnGotTableData { get; set; }
        void LoadProspectFromText(string jsonText);
        void ExportAllProspects(string destination, bool singleFile);
        void AddProspect(INpdProspect newProspect, ProspectManager.OnSaveToCloudFinishedDelegate callback);
        void UpdateProspect(Guid idToReplace, INpdProspect newProspect, ProspectManager.OnSaveToCloudFinishedDelegate callback);
        string[] GetProspectKeys { get; }
        void GetNpdProspectRawFromCloud(Guid id, Action<INpdProspect, bool> onLoaded);
        void GetTableDataForProspects(List<Guid> ids);
        Feature GetDrawingData(INpdProspect prospect);
        List<Feature> GetDrawingData(List<INpdProspect> prospects);
        INpdProspect GetNpdProspectById(Guid id);
        IList<INpdProspect> GetAllNpdProspects();
    }
}
