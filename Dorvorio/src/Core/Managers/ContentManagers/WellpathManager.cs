/*
 * Keeps an in-memory list of raw well paths, filled either from cloud content or from a text
 * source holding several paths. Cloud loading fetches the content record by id, downloads each
 * attached file whose name contains the well-path upload name, parses it and raises
 * OnWellpathLoaded once per parsed path. Single parses append to the list, while the multi-path
 * loader replaces the whole list.
 */
using BestHTTP;
using Dorvorio.DataManagerStudio;
using Dorvorio.IO;
using Dorvorio.IO.Wellpath;
using Dorvorio.Models.API.Content;
using Dorvorio.Models.Wellpath;
using Dorvorio.Pres.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Dorvorio.Models.API.Filter;

namespace Dorvorio.Core.Managers.ContentManagers
{
    public class WellpathManager : IWellpathManager
    {
        IWellpathCollectionIo _ioWellpathCollection;
        IList<IWellpathRaw> _wellpathsRaw;

        public Action<IWellpathRaw> OnWellpathLoaded { get; set; }

        public WellpathManager()
        {
            _wellpathsRaw = new List<IWellpathRaw>();
        }

        public void GetWellpathFromCloud(Guid id )
        {
            SessionManager.Instance.WebClient.GetContent(id, (req, res) =>
            {
                if (res != null && res.IsSuccess)
                {
                    var model = JsonConvert.DeserializeObject<GetSingleContentModel>(res.DataAsText);
                    if (model.success)
                    {
                        foreach (var file in model.result.files)
                        {
                            // This is a case-sensitive substring test, so any file name containing
                            // the upload name counts, and each match is downloaded and raised
                            // separately.
                            if (file.fileName.Contains(DataManagerStudioConstants.WellpathUploadName))
                            {
                                SessionManager.Instance.WebClient.GetContentFromUrl(file.url, (req2, res2) =>
                                {
                                    if (res2 != null && res2.IsSuccess)
                                    {
                                        var wellboreWellpath = LoadWellpathRawFromText(res2.DataAsText);

                                        OnWellpathLoaded?.Invoke(wellboreWellpath);
                                    }
                                });
                            }
                        }
                    }
                }
                else
                {
                    Debug.LogError(res.FormatMessage());
                }
            });
        }

        /// <summary>
        /// Processing wellpath-data in string format from cloud
        /// </summary>
       public IWellpathRaw LoadWellpathRawFromText(string source)
        {
            // Each call parses with WellpathIoPetrelDev and appends the result. Loading the same
            // well twice therefore leaves two entries, and GetWellpath returns the earlier one.
            var ioWellpathInfo = new WellpathIoPetrelDev();
            IWellpathRaw wellpathRaw = WellpathRaw.NoneExisting;
            wellpathRaw = ioWellpathInfo.LoadFromStream(source);
            _wellpathsRaw.Add(wellpathRaw);

            return wellpathRaw;
        }

        public void LoadMultipleWellpathsFromFiles(string source)
        {
            _ioWellpathCollection = DataManagerIoFactory.GetWellpathCollectionIo(DataFormat.WellpathPetrelDev);
            // Replaces the list, discarding any paths appended earlier by LoadWellpathRawFromText
            // or cloud loading.
            _wellpathsRaw = _ioWellpathCollection.Load(source);
        }

        public IList<IWellpathRaw> GetAllWellpaths()
        {
            // Returns the live list, not a copy, so changes made by callers affect later lookups.
            return _wellpathsRaw;
        }

        public IWellpathRaw GetWellpath(string name)
        {
            // Returns the first path whose Wellbore equals name exactly, or null when none does.
            return _wellpathsRaw.FirstOrDefault(x => x.Wellbore == name);
        }
    }
}
