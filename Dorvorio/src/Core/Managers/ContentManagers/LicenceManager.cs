/*
 * Collects the distinct company names listed as licensees across licence content in the cloud and
 * returns them to callers through callbacks. Repeat callers get the cached list at once. Every
 * call still sends a new search, and each response rebuilds the cache. Callers that arrive while
 * the cache is empty wait on one shared delegate, which the next response fires once and then
 * clears.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BestHTTP;
using Dorvorio.Core.Animation;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.IO.NPD.Licences;
using Dorvorio.IO.NPD.Licences.Implementations;
using Dorvorio.Models.API.Content;
using Dorvorio.Models.API.Filter;
using Dorvorio.Models.ContentManagers;
using Dorvorio.Models.NPD.Licences;
using Dorvorio.Shared.Models.API.Content;
using Dorvorio.Shared.Models.Internal;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Dorvorio.Shared.Models.Internal.FilterParams;
using Dorvorio.Shared.Models.Internal.Outcomes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Dorvorio.Core.Managers.ContentManagers
{
    public class LicenceManager : ILicenceManager
    {
        private ILicenceIo _licenceIo;
        private ILicenceAreaIo _licenceAreaIo;
        private ILicenceLicenceeIo _licenceLicenceeIo;
        private ILicenceTaskIo _licenceTaskIo;
        private IOfferedLicenceAreaIo _offeredLicenceIo;
        private ILicenceDrillStatusIo _licenceDrillStatusIo;

        public static ILicence INVALID_LICENCE = new Licence();
        public static ILicenceTask INVALID_LICENCE_TASK = new LicenceTask();

        public static readonly string AllCompaniesText = "All Companies";

        /// <summary>
        /// Company names in first-seen order with no duplicates; each search response empties and
        /// refills it.
        /// </summary>
        private readonly List<string> _licenseesList = new List<string>();
        
        /// <summary>
        /// Callbacks waiting for a load. Calls made before any response are combined here, and
        /// whichever response arrives first invokes them all.
        /// </summary>
        private Action<List<string>> _onGotLicensees;

        public LicenceManager()
        {
        }

        public void GetLicenseesFromCloud(Action<List<string>> onLoaded)
        {
            // A caller served from the cache is not queued, but the search below still runs and
            // refreshes the cache.
            if (_licenseesList.Count > 0)
            {
                // Passes a copy so that callers cannot change the cache.
                onLoaded?.Invoke(_licenseesList.ToList());
            }
            else
            {
                _onGotLicensees += onLoaded;
            }

            // Matches NpdLicence content whose file name is the drawing data file, and names
            // properties.Licensees as the field to return.
            var queryParameters = new QueryParameterDto[]
            {
                new QueryParameterDto("AND", "ContentType", "=", "NpdLicence"),
                new QueryParameterDto("AND", "FileName", "=", FileNameConstants.DrawingDataFileName)
            };

            var searchFilterDto = new SearchFilterDto(new List<string>
                {
                    "properties.Licensees"
                },
                queryParameters
            );

            SessionManager.Instance.WebClient.Search(searchFilterDto,
                (_, response) =>
                {
                    // The cache is cleared before the success check, so after a failed request it
                    // is empty and waiting callbacks receive an empty list.
                    _licenseesList.Clear();
                    if (response != null && response.IsSuccess)
                    {
                        var getCosmosItemsAsStringModel = JsonConvert.DeserializeObject<GetCosmosItemsAsStringModel>(response.DataAsText);
                        // The result payload is parsed a second time into an array of JSON
                        // objects, one for each matched item.
                        var jObjectArray = JsonConvert.DeserializeObject<JObject[]>(getCosmosItemsAsStringModel.result.ToString());
                        
                        foreach (var jObject in jObjectArray)
                        {
                            var dictList = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(jObject["Licensees"].ToString());
                            foreach (var dict in dictList)
                            {
                                var companyName = dict["CompanyName"].ToString();
                                    
                                // For example, items listing [A, B] and [B, C] give the cache [A,
                                // B, C].
                                if (!_licenseesList.Contains(companyName))
                                {
                                    _licenseesList.Add(companyName);
                                }
                            }
                        }
                    }
                    else
                    {
                        Debug.LogError($"GetLicenseesFromCloud failed. {response.FormatMessage()}");
                    }

                    // Gives each queued callback its own copy and then drops them all, so a later
                    // response does not call them again.
                    _onGotLicensees?.Invoke(_licenseesList.ToList());
                    _onGotLicensees = null;
                }
            );
        }
    }
}
