/*
 * Finds the licensee records that reference a map object's content ID and returns them through a
 * callback as AssetLicensees objects. The callback's flag reports success. If the request fails or
 * parsing throws, the callback gets null and false, and the error is logged.
 */
using System;
using BestHTTP;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Models.API.Content;
using Dorvorio.Models.API.Filter;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Shared.Models.API.Content;
using Dorvorio.Shared.Models.Generic.LicensedAssets;
using Dorvorio.Shared.Models.Internal;
using Newtonsoft.Json;
using UnityEngine;
using AssetLicensees = Dorvorio.Shared.Models.Generic.Assets.AssetLicensees;

namespace Dorvorio.Core.Managers.ContentManagers
{
    public class LicenseeManager : ILicenseeManager
    {
        public void GetLicenseesForMapObject(MapObject mapObject, Action<AssetLicensees[], bool> onFinished)
        {
            // Filters on the licensees content type and on a ReferenceContentId equal to the
            // object's content ID.
            var searchFilterRequest = new SearchFilterDto(new[]
            {
                new QueryParameterDto("and", "ContentType", "=", ContentTypeConstants.Licensees),
                new QueryParameterDto("and", 
                    "ReferenceContentId", 
                    "=", 
                    mapObject.ContentId)
            });

            SessionManager.Instance.WebClient.Search(
                searchFilterRequest,
                (req, res) =>
                {
                    if (res.IsNonNullAndSuccess())
                    {
                        // Any exception from deserialising the response or building the wrapped
                        // objects is caught below and reported as a failure.
                        try
                        {
                            var result = JsonConvert.DeserializeObject<GetLicenseesForContentModel>(res.DataAsText);
                            var assetLicenseesDto = result.result;
                            // Each returned record is wrapped one-to-one, keeping the order of the
                            // response.
                            var assetLicensees = new AssetLicensees[assetLicenseesDto.Length];

                            for (int i = 0; i < assetLicenseesDto.Length; i++)
                            {
                                var licensee = new AssetLicensees(assetLicenseesDto[i]);
                                assetLicensees[i] = licensee;
                            }

                            // Success is still reported when the search returns no records, with
                            // an empty array.
                            onFinished?.Invoke(assetLicensees, true);
                        }
                        catch (Exception ex)
                        {
                            Debug.LogError(string.Format("GetLicenseesForMapObject failed parsing. {0}", ex));
                            onFinished?.Invoke(null, false);
                        }
                    }
                    else
                    {
                        Debug.LogError($"GetLicenseesForMapObject failed. {res.FormatMessage()}");
                        onFinished?.Invoke(null, false);
                    }
                }
            );
        }
    }
}
