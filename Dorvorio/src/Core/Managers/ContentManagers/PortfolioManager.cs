/*
 * Keeps an in-memory map from profile sets to their production profiles, filled from and written
 * back to the server through the session web client. It also saves, lists, renames and deletes
 * scenarios, and exports a portfolio to an Excel workbook with NPOI. Server calls use callbacks:
 * each search deserializes the JSON body into a result wrapper and builds model objects from the
 * DTOs. Successful uploads and deletes then update the local map through the private Sync methods,
 * which also call OnProfileAndSetLoading(false) to end the loading state that many public calls
 * start. GetProductionProfilesData sends one request per set and rebuilds the map once every
 * request has answered. The export gathers active profiles into sheet models, then writes an
 * information sheet, a per-year summary and one sheet per profile, with values scaled by ownership
 * share and risking percentage.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using BestHTTP;
using Dorvorio.Core.AuditInfo;
using Dorvorio.Core.ExceptionHandling;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.Portfolio;
using Dorvorio.Core.Util;
using Dorvorio.Core.Watchables;
using Dorvorio.IO.ProductionProfiles;
using Dorvorio.Models.API;
using Dorvorio.Models.API.Content;
using Dorvorio.Models.API.Filter;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Shared.Models.API.Content;
using Dorvorio.Shared.Models.Generic.AuditInfo;
using Dorvorio.Shared.Models.Internal;
using Dorvorio.Shared.Models.ProductionProfiles;
using Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.PortfolioView;
using Dorvorio.Shared.Models;
using Dorvorio.Pres.Utils;
using Newtonsoft.Json;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.Portfolio.Settings;

namespace Dorvorio.Core.Managers.ContentManagers
{
    /// <summary>
    /// One instance owns _profilesSets, so every reader of ProfilesSets sees the same dictionary
    /// that the load, upload and delete callbacks change.
    /// </summary>
    public class PortfolioManager : IPortfolioManager
    {
        /// <summary>
        /// Used only by LoadProductionProfileFromPath, and set once in the constructor.
        /// </summary>
        private readonly IProductionProfileExcelIo _ioProdProfile;
        /// <summary>
        /// Local cache of sets and their profiles. No method here indexes it with a ProfileSet
        /// passed in by a caller. Each lookup first scans Keys for a key with the same ContentId
        /// and then uses that stored key object.
        /// </summary>
        private Dictionary<ProfileSet, ProductionProfile[]> _profilesSets = new();
        /// <summary>
        /// Raised after a scenario is saved and its upload succeeds. Also raised when a scenario
        /// delete reaches its content-delete reply, whether that reply reports success or not.
        /// </summary>
        public Action OnScenariosDeletedOrCreated;
        /// <summary>
        /// Called with true when a profile or set operation starts. The Sync methods call it with
        /// false, as does the failed-lookup branch of DeleteProfileSet.
        /// </summary>
        public Action<bool> OnProfileAndSetLoading { get; set; }

        /// <summary>
        /// Returns the live dictionary rather than a copy, so a caller holding it sees later
        /// changes made by the callbacks.
        /// </summary>
        public Dictionary<ProfileSet, ProductionProfile[]> ProfilesSets => _profilesSets;

        /// <summary>
        /// Set only by a successful GetScenarios; until the first such call it is null.
        /// </summary>
        public Scenario[] LoadedScenarios { get; private set; }
        /// <summary>
        /// Prevents overlapping bulk loads. It is true from the start of GetProductionProfilesData
        /// until the map is rebuilt or the set search fails.
        /// </summary>
        public BoolWatchable IsLoadingProfilesSets { get; } = new();

        #region Constructor

        public PortfolioManager()
        {
            // The reader is fixed here; no constructor accepts another IProductionProfileExcelIo.
            _ioProdProfile = new ProductionProfileExcelIoFlexReader();
        }

        #endregion Constructor

        #region Public

        /// <summary>
        /// Returns the reader's parsed profiles together with its ImportError list; nothing is
        /// added to ProfilesSets and nothing is uploaded. Any exception the reader throws on the
        /// worker thread is rethrown when the task is awaited.
        /// </summary>
        public async Task<(List<IProductionProfile> Profiles, List<ImportError> errors)> LoadProductionProfileFromPath(string filePath)
        {
            // Offload heavy computation to a background thread to protect Main Thread
            return await Task.Run(() => _ioProdProfile.ImportFromPath(filePath));
        }

        /// <summary>
        /// Generates a new profile set and adds needed metadata
        /// </summary>
        /// <param name="setName"></param>
        /// <returns></returns>
        public IProfileSet CreateNewProfileSet(string setName, string description)
        {
            // A fresh random Guid becomes the set's ContentId, and AuditInfoUtils.GetCurrent
            // supplies the audit info. The set exists only locally, and is not in the cache, until
            // UploadProfileSet succeeds.
            return new ProfileSet(
                setName, description,
                Guid.NewGuid(), AuditInfoUtils.GetCurrent());
        }

        /// <summary>
        /// The name changes on the passed object before the upload starts, and the change is not
        /// reverted if the upload fails. On success, UploadProfileSet has already replaced the
        /// cached key with this object.
        /// </summary>
        public void RenameProfileSetAndUpload(IProfileSet profileSet, string newName, Action<ProfileSet, bool, string> onFinished)
        {
            profileSet.UpdateName(newName);
            UploadProfileSet(profileSet, (contentId, success, message) =>
            {
                if (success)
                {
                    // The callback casts profileSet straight to ProfileSet, so the argument must
                    // be that class.
                    onFinished?.Invoke((ProfileSet)profileSet, true, "Profile set renamed and uploaded successfully.");
                    return;
                }

                // The server's message is not passed on; the caller receives only this fixed text.
                onFinished?.Invoke((ProfileSet)profileSet, false, "Rename failed.");
            });
        }

        /// <summary>
        /// Use this to get the stored profiles and profile sets
        /// </summary>
        public void GetProductionProfilesData()
        {
            // The watchable is tested as a bool here. If a load is already running, this call
            // returns at once instead of queuing a second load.
            if (IsLoadingProfilesSets)
                return;

            IsLoadingProfilesSets.Value = true;
            OnProfileAndSetLoading?.Invoke(true);

            // Both collections are filled by the callbacks below and passed to SyncProfileAndSets
            // once every set has answered. They are local to this call, so a later load starts
            // from empty.
            Dictionary<Guid, ProductionProfile[]> profileAndSet = new();
            List<ProfileSet> profileSetList = new();

            GetAvailableProfileSets((profileSetDtos, success) =>
            {
                if (success)
                {
                    // The counter is shared by all per-set callbacks. A set whose profile request
                    // fails still counts toward completion, so one bad set cannot leave the load
                    // running.
                    int totalRequests = profileSetDtos.Length;
                    int completedRequests = 0;
                    // With no sets no per-set callback ends the load, so it ends here.
                    if (totalRequests == 0)
                    {
                        // Because an empty but non-null set list is passed, SyncProfileAndSets
                        // clears the cache and adds nothing, so zero sets on the server leave
                        // ProfilesSets empty.
                        SyncProfileAndSets(profileAndSet, profileSetList);
                        IsLoadingProfilesSets.Value = false;
                    }

                    foreach (var profileSet in profileSetDtos)
                    {
                        // Seeding an empty array means a set whose profile request fails still
                        // appears after the sync, with no profiles. If the server lists a
                        // ContentId twice, TryAdd keeps the first entry, but the list and the
                        // request count include both.
                        profileAndSet.TryAdd(profileSet.ContentId, Array.Empty<ProductionProfile>());
                        profileSetList.Add(profileSet);
                        GetProductionProfilesInProfileSet(profileSet, (productionProfiles, success2) =>
                        {
                            if (success2)
                            {
                                foreach (var productionProfile in productionProfiles)
                                {
                                    // Each profile is appended to whatever the set already holds,
                                    // starting from the empty array seeded above, and the server's
                                    // order is kept.
                                    profileAndSet[profileSet.ContentId] = profileAndSet[profileSet.ContentId].Append(productionProfile).ToArray();
                                }
                            }
                            else
                            {
                                Debug.LogError("Failed to get production profiles in profile set " + profileSet.Name);
                            }

                            // Callbacks may finish in any order. With 3 sets, whichever callback
                            // finishes last sees completedRequests become 3 and runs the sync
                            // exactly once.
                            if (++completedRequests == totalRequests)
                            {
                                // Passing both arguments makes SyncProfileAndSets first rebuild
                                // the keys from profileSetList, carrying over profiles cached
                                // under matching ids. It then overwrites each set's array with the
                                // freshly loaded profiles.
                                SyncProfileAndSets(profileAndSet, profileSetList);
                                IsLoadingProfilesSets.Value = false;
                            }
                        });
                    }
                }
                else
                {
                    // Only the watchable is reset here. ProfilesSets keeps whatever it held before
                    // this load started.
                    Debug.LogError("Failed to get available profile sets ");
                    IsLoadingProfilesSets.Value = false;
                }
            });
        }

        /// <summary>
        /// Looks the set up on the server rather than in the local cache, so it also works for sets
        /// that were never loaded into ProfilesSets.
        /// </summary>
        public void GetProfileSetNameFromId(Guid id, Action<string, bool> onFinished)
        {
            // Both conditions must hold: the content type is a profile set, and the ContentId
            // equals id. The search returns an array, which may hold zero, one or several matches.
            SearchFilterDto filter = new(
            new QueryParameterDto("AND", "ContentType", "=", ContentTypeConstants.ProductionProfileSet),
            new("AND", "ContentId", "=", id));

            SessionManager.Instance.WebClient.Search(filter, (req, res) =>
            {
                if (res.IsNonNullAndSuccess())
                {
                    try
                    {
                        var content = JsonConvert.DeserializeObject<GetProductionProfileSetModel>(res.DataAsText);
                        if (content != null)
                        {
                            var fromDtos = content.result.Select(dto => new ProfileSet(dto)).ToArray();
                            // An empty result is reported with the "Missing" placeholder and
                            // false, the same as a failed request.
                            if (fromDtos.Length == 0)
                            {
                                Debug.LogError("Got no matching profile sets");
                                onFinished?.Invoke("Missing", false);
                            }
                            else
                            {
                                // If several sets match, only the first one's name is reported.
                                onFinished?.Invoke(fromDtos[0].Name, true);
                            }
                        }
                        else
                        {
                            Debug.LogError($"GetProfileSetNameFromId failed. {res.FormatMessage()}");
                            onFinished?.Invoke(null, false);
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogError($"GetProfileSetNameFromId failed parsing. {e}");
                        // Can't allow null value here, because then Asset wont be added to Portfolio. But it can also not be allowed to be ""
                        onFinished?.Invoke("Missing", false);
                    }
                }
                else
                {
                    Debug.LogError($"GetProfileSetNameFromId failed. {res.FormatMessage()}");
                    onFinished?.Invoke("Missing", false);
                }
            });
        }

        /// <summary>
        /// Get ALL production profiles for this MapObject, including all existing sets. Will also add them to stored values.
        /// </summary>
        /// <param name="mapObject"></param>
        /// <param name="onFinished"></param>
        public void GetProductionProfilesForMapObject(MapObject mapObject, Action<ProductionProfile[], bool> onFinished)
        {
            // The profiles are grouped by set id and passed to SyncProfileAndSets without a set
            // list. As a result, only sets already in the cache receive them, and any other set id
            // is logged as not found.
            Dictionary<Guid, ProductionProfile[]> profileAndSet = new();

            OnProfileAndSetLoading?.Invoke(true);

            // Matches every profile attached to this map object, whatever set it belongs to.
            SearchFilterDto filter = new(
            new QueryParameterDto("and", "ContentType", "=", ContentTypeConstants.ProductionProfile),
            new("and", "ReferenceContentId", "=", mapObject.ContentId));

            SessionManager.Instance.WebClient.Search(filter, (_, res) =>
            {
                if (res.IsNonNullAndSuccess())
                {
                    try
                    {
                        var content = JsonConvert.DeserializeObject<GetProductionProfilesModel>(res.DataAsText);
                        if (content != null)
                        {
                            var fromDtos = content.result;
                            var profiles = new ProductionProfile[fromDtos.Length];
                            // The first pass builds the profiles and seeds one empty entry for
                            // each distinct set id they reference.
                            for (var index = 0; index < fromDtos.Length; index++)
                            {
                                var productionProfileDto = fromDtos[index];
                                var profile = new ProductionProfile(productionProfileDto);
                                profiles[index] = profile;
                                profileAndSet.TryAdd(profile.ProfileSet, Array.Empty<ProductionProfile>());
                            }

                            // The second pass groups the profiles by set. For example, A and B in
                            // set S1 and C in set S2 give {S1: [A, B], S2: [C]}, in result order.
                            foreach (var profile in profiles)
                            {
                                profileAndSet[profile.ProfileSet] = profileAndSet[profile.ProfileSet].Append(profile).ToArray();
                            }

                            // For each set found in the cache, the stored array becomes exactly
                            // the profiles returned here for this map object.
                            SyncProfileAndSets(profileAndSet);

                            // The callback runs after the cache update, so a handler that reads
                            // ProfilesSets already sees these profiles.
                            onFinished?.Invoke(profiles, true);
                        }
                        else
                        {
                            Debug.LogError($"GetProductionProfilesForMapObject failed ({mapObject}). {res.FormatMessage()}");
                            onFinished?.Invoke(null, false);
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogError($"GetProductionProfilesForMapObject failed parsing ({mapObject}). {e}");
                        onFinished?.Invoke(null, false);
                    }
                }
                else
                {
                    Debug.LogError($"GetProductionProfilesForMapObject failed ({mapObject}). {res.FormatMessage()}");
                    onFinished?.Invoke(null, false);
                }
            });
        }

        /// <summary>
        /// Queries the server by ParentSet id and leaves the cache untouched. Both the bulk load
        /// and DeleteProfileSet depend on this method; the bulk load writes the cache itself.
        /// </summary>
        public void GetProductionProfilesInProfileSet(IProfileSet profileSet, Action<ProductionProfile[], bool> onFinished)
        {
            SearchFilterDto filter = new(
            new QueryParameterDto("and", "ContentType", "=", ContentTypeConstants.ProductionProfile),
            new("and", "ParentSet", "=", profileSet.ContentId));

            SessionManager.Instance.WebClient.Search(filter, (_, res) =>
            {
                if (res.IsNonNullAndSuccess())
                {
                    try
                    {
                        var content = JsonConvert.DeserializeObject<GetProductionProfilesModel>(res.DataAsText);
                        if (content != null)
                        {
                            var fromDtos = content.result;
                            // The server's order is kept. An empty result gives an empty array
                            // with success true, which callers treat as a set with no profiles.
                            var production = new ProductionProfile[fromDtos.Length];
                            for (var index = 0; index < fromDtos.Length; index++)
                            {
                                var fromDto = fromDtos[index];
                                var fromDto1 = new ProductionProfile(fromDto);
                                production[index] = fromDto1;
                            }
                            onFinished?.Invoke(production, true);
                        }
                        else
                        {
                            Debug.LogError($"GetProductionProfilesInProfileSet failed. {res.FormatMessage()}");
                            onFinished?.Invoke(null, false);
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogError($"GetProductionProfilesInProfileSet failed parsing. {e}");
                        onFinished?.Invoke(null, false);
                    }
                }
                else
                {
                    Debug.LogError($"GetProductionProfilesInProfileSet failed. {res.FormatMessage()}");
                    onFinished?.Invoke(null, false);
                }
            });
        }

        /// <summary>
        /// The only filter is the content type, so every profile set the search returns is listed.
        /// The cache is not changed here.
        /// </summary>
        public void GetAvailableProfileSets(Action<ProfileSet[], bool> onFinished)
        {
            SearchFilterDto filter = new SearchFilterDto(new QueryParameterDto("and", "ContentType", "=", ContentTypeConstants.ProductionProfileSet));
            SessionManager.Instance.WebClient.Search(filter, (_, res) =>
            {
                if (res.IsNonNullAndSuccess())
                {
                    try
                    {
                        var content = JsonConvert.DeserializeObject<GetProductionProfileSetModel>(res.DataAsText);
                        if (content != null)
                        {
                            var fromDtos = content.result;
                            var profileSets = new ProfileSet[fromDtos.Length];
                            for (var index = 0; index < fromDtos.Length; index++)
                            {
                                var fromDto = fromDtos[index];
                                var profileSet = new ProfileSet(fromDto);
                                profileSets[index] = profileSet;
                            }
                            // An empty result gives an empty array and success true, which
                            // GetProductionProfilesData handles as a load with zero sets.
                            onFinished?.Invoke(profileSets, true);
                        }
                        else
                        {
                            Debug.LogError($"GetAvailableProfileSets failed. {res.FormatMessage()}");
                            onFinished?.Invoke(null, false);
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogError($"GetAvailableProfileSets failed parsing. {e}");
                        onFinished?.Invoke(null, false);
                    }
                }
                else
                {
                    Debug.LogError($"GetAvailableProfileSets failed. {res.FormatMessage()}");
                    onFinished?.Invoke(null, false);
                }
            });
        }

        /// <summary>
        /// Check if any profiles exist with the given name, on the given MapObject, inside the IProfileSet given in newProfile.
        /// </summary>
        /// <param name="newProfile"></param>
        /// <param name="mapObject"></param>
        public void CheckForExistingProductionProfiles(ProductionProfile newProfile, MapObject mapObject, Action<bool> onFinished)
        {
            // All four conditions must match together: profile type, same map object, same name
            // and same parent set.
            SearchFilterDto filter = new SearchFilterDto(
            new("and", "ContentType", "=", ContentTypeConstants.ProductionProfile),
            new("and", "ReferenceContentId", "=", mapObject.ContentId),
            new("and", "Name", "=", newProfile.Name),
            new("and", "ParentSet", "=", newProfile.ProfileSet));

            SessionManager.Instance.WebClient.Search(filter, (_, res) =>
            {
                if (res.IsNonNullAndSuccess())
                {
                    try
                    {
                        var content = JsonConvert.DeserializeObject<GetProductionProfilesModel>(res.DataAsText);
                        if (content != null)
                        {
                            var fromDtos = content.result;
                            // Any count above zero reports true. Failed requests and parse errors
                            // report false, the same value as "no match found".
                            onFinished?.Invoke(fromDtos.Length != 0);
                        }
                        else
                        {
                            Debug.LogError($"CheckForExistingData failed. {res.FormatMessage()}");
                            onFinished?.Invoke(false);
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogError($"CheckForExistingData failed parsing. {e}");
                        onFinished?.Invoke(false);
                    }
                }
                else
                {
                    Debug.LogError($"CheckForExistingData failed. {res.FormatMessage()}");
                    onFinished?.Invoke(false);
                }
            });
        }

        /// <summary>
        /// Checks the local cache only. A profile counts as present when a profile in the set has
        /// an equal Name and the same ReferenceContentId; ContentId is not compared.
        /// </summary>
        public bool ProfileExistInProfileSet(ProductionProfile profile, ProfileSet set)
        {
            // The set is found by ContentId, and a set that is not cached returns false instead of
            // throwing.
            var setKey = ProfilesSets.Keys.FirstOrDefault(ps => ps.ContentId == set.ContentId);
            if (setKey == null) return false;

            if (!ProfilesSets.TryGetValue(setKey, out var profiles))
                return false;

            return profiles.Any(x => x.Name.Equals(profile.Name) && x.ReferenceContentId == profile.ReferenceContentId);
        }

        /// <summary>
        /// This is to be used when we want to move a profile to a new ProfileSet and upload it.
        /// </summary>
        /// <param name="profileToMove"></param>
        /// <param name="newSet"></param>
        public void MoveProfileToNewSetAndUpload(IProductionProfile profileToMove, IProfileSet newSet, Action<ProductionProfile, bool> onFinished)
        {
            // Find the current set that contains the profile
            var oldSetId = profileToMove.ProfileSet;
            // The old set is found through the id the profile holds before reassignment. The
            // profile is removed from that cached set before the upload starts, and the removal is
            // kept even if the upload fails.
            var currentSet = _profilesSets.Keys.FirstOrDefault(item => item.ContentId == oldSetId);
            OnProfileAndSetLoading?.Invoke(true);
            // Remove the profile from the current set
            if (currentSet != null)
            {
                // Filtering by ContentId removes every cached copy with that id, not only the
                // first one.
                _profilesSets[currentSet] = _profilesSets[currentSet]
                    .Where(pp => pp.ContentId != profileToMove.ContentId)
                    .ToArray();
            }

            // Assign the new profile set to the profile
            profileToMove.AssignProfileSet(newSet);

            // Upload the updated profile
            UploadProductionProfile(profileToMove, (contentId, success, message) =>
            {
                if (success)
                {
                    // This runs inside UploadProductionProfile's callback, before that method's
                    // own sync with isAdding true. The profile is not yet in the new set, so this
                    // call takes SyncProductionProfile's add branch. The later true call then
                    // finds the profile and replaces it in place, leaving exactly one copy in the
                    // new set.
                    SyncProductionProfile(profileToMove.ProfileSet, profileToMove as ProductionProfile, false);
                    // Permissions are transferred to the new set's id only after the upload has
                    // succeeded.
                    PermissionManager.Instance.TransferPermissions(newSet.ContentId, profileToMove.ContentId);
                    onFinished?.Invoke(profileToMove as ProductionProfile, true);
                }
                else
                {
                    onFinished?.Invoke(profileToMove as ProductionProfile, false);
                }
            });
        }

        public void RenameProductionProfileAndUpload(IProductionProfile profile, string newName, Action<IProductionProfile, bool, string> onFinished)
        {
            // The name is changed on the passed object first and is kept even if the upload fails.
            // On failure, the server's message is passed through in the result text.
            profile.UpdateName(newName);
            UploadProductionProfile(profile, (contentId, success, message) =>
            {
                if (success)
                {
                    onFinished?.Invoke(profile, true, "Profile renamed and uploaded successfully.");
                    return;
                }

                onFinished?.Invoke(profile, false, $"Rename failed: {message}");
            });
        }

        /// <summary>
        /// Serializes the profile as a ProductionProfileDto to UTF-8 JSON and stores it under the
        /// profile's own ContentId. A new profile and an existing one both go through this same
        /// CreateAndAddToCosmos call.
        /// </summary>
        public void UploadProductionProfile(IProductionProfile profile, Action<Guid, bool, string> onFinished)
        {
            OnProfileAndSetLoading?.Invoke(true);
            Guid id = profile.ContentId;
            var jsonString = JsonConvert.SerializeObject(new ProductionProfileDto(profile));
            byte[] productionDataBytes = Encoding.UTF8.GetBytes(jsonString);
            SessionManager.Instance.WebClient.CreateAndAddToCosmos(id, ContentTypeConstants.ProductionProfile, productionDataBytes, FileNameConstants.MetaDataFileName, (_, res) =>
            {
                if (res.IsSuccess)
                {
                    // onFinished runs before the cache sync, so a handler that reads ProfilesSets
                    // does not yet see this upload. MoveProfileToNewSetAndUpload depends on this
                    // order.
                    onFinished?.Invoke(id, true, res.Message);
                    // With isAdding true, a cached profile with the same ContentId is replaced at
                    // its position, and otherwise the profile is appended. If the set is not
                    // cached, nothing is stored, but the loading state still ends.
                    SyncProductionProfile(profile.ProfileSet, profile as ProductionProfile, true);
                }
                else
                {
                    // A failure reports Guid.Empty rather than the profile's id and leaves the
                    // cache unchanged.
                    onFinished?.Invoke(Guid.Empty, false, res.Message);
                }
            });
        }

        /// <summary>
        /// Serializes and stores the set the same way UploadProductionProfile does, under the set's
        /// ContentId and with the set content type.
        /// </summary>
        public void UploadProfileSet(IProfileSet profileSet, Action<Guid, bool, string> onFinished)
        {
            OnProfileAndSetLoading?.Invoke(true);
            Guid id = profileSet.ContentId;
            var jsonString = JsonConvert.SerializeObject(new ProfileSetDto(profileSet));
            byte[] productionDataBytes = Encoding.UTF8.GetBytes(jsonString);
            SessionManager.Instance.WebClient.CreateAndAddToCosmos(id, ContentTypeConstants.ProductionProfileSet, productionDataBytes, FileNameConstants.MetaDataFileName, (_, res) =>
            {
                if (res.IsSuccess)
                {
                    onFinished?.Invoke(id, true, res.Message);
                    // Replaces the cached key with this object and keeps its profiles. If the id
                    // is not cached yet, the set is added with an empty array.
                    SyncProfileSet(profileSet as ProfileSet, true);
                }
                else
                {
                    onFinished?.Invoke(Guid.Empty, false, res.Message);
                }
            });
        }

        /// <summary>
        /// Deletion runs in two ordered steps: the metadata item through DeleteCosmosItem, then the
        /// stored content through DeleteContent. The cache changes only when both steps succeed.
        /// </summary>
        public void DeleteProductionProfile(IProductionProfile profile, Action<bool, string> onFinished)
        {
            OnProfileAndSetLoading?.Invoke(true);
            var profileName = profile.Name;
            var idToDelete = profile.ContentId;
            SessionManager.Instance.WebClient.DeleteCosmosItem(idToDelete, ContentTypeConstants.ProductionProfile, FileNameConstants.MetaDataFileName, ((request, response) =>
            {
                if (response.IsSuccess)
                {
                    SessionManager.Instance.WebClient.DeleteContent(idToDelete, ((_, response2) =>
                    {
                        if (response2.IsSuccess)
                        {
                            onFinished?.Invoke(true, $"Successfully deleted {profileName}.");
                            // With isAdding false, the profile is removed from its cached set when
                            // it is present there.
                            SyncProductionProfile(profile.ProfileSet, profile as ProductionProfile, false);
                        }
                        else
                        {
                            onFinished?.Invoke(false, response.Message);
                        }
                    }));
                }
                else
                {
                    onFinished?.Invoke(false, response.Message);
                }
            }));
        }

        /// <summary>
        /// Fetches the set's profiles from the server and deletes each one. The set itself is
        /// deleted only after every profile has been handled with no metadata-delete failure.
        /// </summary>
        public void DeleteProfileSet(IProfileSet profileSet, Action<bool, string> onFinished)
        {
            OnProfileAndSetLoading?.Invoke(true);

            // A failed profile lookup is reported as a failed delete.
            GetProductionProfilesInProfileSet(profileSet, (profiles, success) =>
            {
                if (success)
                {
                    // Before deleting the ProfileSet, we need to delete all the ProductionProfiles (or the API just sends a 400 status)
                    if (profiles.Any())
                    {
                        // Each profile delete is sent without waiting. The set delete below is
                        // issued only after all of them have finished. The first profile failure
                        // is reported once and the set is not deleted.
                        int remainingProfiles = profiles.Length;
                        // Shared by all per-profile callbacks, so only the first failure reaches
                        // onFinished; later failures see the flag set and stay silent.
                        bool profileDeleteFailed = false;
                        foreach (var profile in profiles)
                        {
                            SessionManager.Instance.WebClient.DeleteCosmosItem(profile.ContentId, ContentTypeConstants.ProductionProfile, FileNameConstants.MetaDataFileName, ((request, response) =>
                            {
                                if (response.IsSuccess)
                                {
                                    // Delete blobs
                                    SessionManager.Instance.WebClient.DeleteContent(profile.ContentId, ((_, response2) =>
                                    {
                                        // The count drops only after a successful metadata delete,
                                        // once its content-delete reply arrives, whatever that
                                        // reply says. For example, with 3 profiles that all
                                        // succeed, the third reply brings the count to 0 and
                                        // DeleteSet runs. If any metadata delete fails, the count
                                        // never reaches 0 and the set is kept.
                                        if (--remainingProfiles == 0 && !profileDeleteFailed)
                                            DeleteSet();
                                    }));
                                }
                                else if (!profileDeleteFailed)
                                {
                                    profileDeleteFailed = true;
                                    onFinished?.Invoke(false, response.Message);
                                }
                            }));
                        }
                    }
                    else
                    {
                        // With no profiles, the set delete is issued right away.
                        DeleteSet();
                    }

                    // Delete profile set
                    void DeleteSet()
                    {
                        // Captures profileSet and onFinished, and deletes the set with the same
                        // two steps that DeleteProductionProfile uses for a profile.
                        var profileName = profileSet.Name;
                        var idToDelete = profileSet.ContentId;
                        SessionManager.Instance.WebClient.DeleteCosmosItem(idToDelete, ContentTypeConstants.ProductionProfileSet, FileNameConstants.MetaDataFileName, ((request, response) =>
                        {
                            if (response.IsSuccess)
                            {
                                SessionManager.Instance.WebClient.DeleteContent(idToDelete, ((_, response2) =>
                                {
                                    if (response2.IsSuccess)
                                    {
                                        onFinished?.Invoke(true, $"Successfully deleted {profileName}.");
                                        // Removes the set's key, and with it the set's cached
                                        // profiles, from ProfilesSets.
                                        SyncProfileSet(profileSet as ProfileSet, false);
                                    }
                                    else
                                    {
                                        onFinished?.Invoke(false, response.Message);
                                    }
                                }));
                            }
                            else
                            {
                                onFinished?.Invoke(false, response.Message);
                            }
                        }));
                    }
                }
                else
                {
                    // No Sync method runs on this path, so the loading state is ended here
                    // directly.
                    OnProfileAndSetLoading?.Invoke(false);
                    onFinished?.Invoke(false, "Failed to get production profiles in profile set.");
                }
            });
        }

        /// <summary>
        /// Reads a set's profiles from the cache. It returns null when no key has that ContentId,
        /// and otherwise returns the stored array itself rather than a copy.
        /// </summary>
        private ProductionProfile[] GetProductionProfilesInProfileSetLocal(ProfileSet profileSet)
        {
            var setKey = ProfilesSets.Keys.FirstOrDefault(ps => ps.ContentId == profileSet.ContentId);
            if (setKey == null)
                return null;

            if (!ProfilesSets.TryGetValue(setKey, out var profiles))
                return Array.Empty<ProductionProfile>();

            return profiles;
        }

        /// <summary>
        /// Updates one cached set after a profile change. When a profile with the same ContentId
        /// exists, isAdding true replaces it at its index and false removes it. When none exists,
        /// the profile is appended whichever flag is passed. The edited list becomes a new array
        /// stored under the key that was found.
        /// </summary>
        private void SyncProductionProfile(Guid profileSet, ProductionProfile productionProfile, bool isAdding)
        {
            var matchingValueProfileSet = _profilesSets.Keys.FirstOrDefault(ps => ps.ContentId == profileSet);
            if (matchingValueProfileSet != null && ProfilesSets.TryGetValue(matchingValueProfileSet, out var currentProfiles))
            {
                var currentProfilesAsList = currentProfiles.ToList();
                var productionProfileToSync = currentProfilesAsList.FirstOrDefault(pp => pp.ContentId == productionProfile.ContentId);
                if (productionProfileToSync != null)
                {
                    // Update
                    if (isAdding)
                    {
                        var index = currentProfilesAsList.IndexOf(productionProfileToSync);
                        currentProfilesAsList[index] = productionProfile;
                    }
                    // Delete
                    else
                    {
                        currentProfilesAsList.Remove(productionProfileToSync);
                    }
                }
                else
                {
                    // Add
                    currentProfilesAsList.Add(productionProfile);
                }

                _profilesSets[matchingValueProfileSet] = currentProfilesAsList.ToArray();
            }

            // The loading state always ends here, even when the set is not cached and nothing
            // changed.
            OnProfileAndSetLoading?.Invoke(false);
        }

        /// <summary>
        /// When the id is cached, isAdding true swaps the key for the passed object and false
        /// removes the key together with its profiles. An id that is not cached is added with an
        /// empty array, whichever flag is passed.
        /// </summary>
        private void SyncProfileSet(ProfileSet profileSetModified, bool isAdding)
        {
            var profileSetToSync = _profilesSets.Keys.FirstOrDefault(ps => ps.ContentId == profileSetModified.ContentId);
            if (profileSetToSync != null)
            {
                // Update
                if (isAdding)
                {
                    // The stored profiles are read through the old key before that key is removed.
                    // The new ProfileSet object becomes the key, so later lookups see its updated
                    // name.
                    var storedProfiles = _profilesSets[profileSetToSync];
                    _profilesSets.Remove(profileSetToSync);
                    _profilesSets.TryAdd(profileSetModified, storedProfiles);
                }
                // Delete
                else
                {
                    _profilesSets.Remove(profileSetToSync);
                }
            }
            else
            {
                _profilesSets.TryAdd(profileSetModified, Array.Empty<ProductionProfile>());
            }

            OnProfileAndSetLoading?.Invoke(false);
        }


        /// <summary>
        /// Works from the cache only. It returns every cached set, and all profiles from every set
        /// whose ReferenceContentId matches. The set list is not filtered, so it also includes sets
        /// with no profile for this map object.
        /// </summary>
        public (ProductionProfile[], ProfileSet[]) GetProductionProfileAndSetForMapObject(Guid mapObjectContentId)
        {
            // Collect all valid profiles and profile sets
            List<ProfileSet> profileSetList = new();
            List<ProductionProfile> productionProfileList = new();
            var profileSets = ProfilesSets.Keys
                .ToList();
            foreach (var profileSet in profileSets)
            {
                profileSetList.Add(profileSet);
                // The local lookup cannot return null here, because profileSet comes from the
                // cache's own keys.
                var productionProfiles = GetProductionProfilesInProfileSetLocal(profileSet)
                    .Where(p => p.ReferenceContentId == mapObjectContentId)
                    .ToArray();
                productionProfileList.AddRange(productionProfiles);
            }

            return (productionProfileList.ToArray(), profileSetList.ToArray());
        }

        /// <summary>
        /// Creates the content entry first and then uploads the scenario JSON into it. success
        /// reports the upload once creation has succeeded, and false if creation fails.
        /// </summary>
        public void SaveScenario(string name, string description, PortfolioViewSettings settings, Action<bool> success)
        {
            var info = AuditInfoUtils.GetCurrent();
            // The same new id is used for the content created here and as the scenario's
            // ContentId, which UploadScenario reads back.
            Guid id = Guid.NewGuid();
            var scenario = new Scenario(name, description, id, info, settings);

            var contentType = ContentTypeConstants.Scenario;
            SessionManager.Instance.WebClient.CreateContent(id, contentType, (_, res1) =>
            {
                if (res1.IsNonNullAndSuccess())
                {
                    UploadScenario(scenario, uploadSuccess =>
                    {
                        success?.Invoke(uploadSuccess);
                        if (uploadSuccess)
                        {
                            // Listeners are notified only after a successful upload, and after the
                            // caller's success callback has run.
                            OnScenariosDeletedOrCreated?.Invoke();
                        }
                    });
                }
                else
                {
                    success?.Invoke(false);
                }
            });
        }

        /// <summary>
        /// Stores the scenario JSON with AddToCosmos under the scenario's id. SaveScenario calls it
        /// after CreateContent, while rename and description changes call it for scenarios that
        /// already exist.
        /// </summary>
        private void UploadScenario(Scenario scenario, Action<bool> success)
        {
            Guid id = scenario.ContentId;
            var jsonString = JsonConvert.SerializeObject(new ScenarioDto(scenario));
            var dataBytes = Encoding.UTF8.GetBytes(jsonString);
            var fileName = FileNameConstants.MetaDataFileName;
            SessionManager.Instance.WebClient.AddToCosmos(id, fileName, dataBytes, (_, res) =>
            {
                success?.Invoke(res.IsNonNullAndSuccess());
            });
        }

        /// <summary>
        /// On success, replaces LoadedScenarios with the full search result. On failure, an empty
        /// array is passed and LoadedScenarios keeps its previous value.
        /// </summary>
        public void GetScenarios(Action<Scenario[], bool> onFinished)
        {
            SearchFilterDto filter = new(new QueryParameterDto("AND", "ContentType", "=", ContentTypeConstants.Scenario));
            SessionManager.Instance.WebClient.Search(filter, (req, res) =>
            {
                if (res.IsNonNullAndSuccess())
                {
                    // A body that fails to deserialize throws from this callback, and in that case
                    // onFinished is not invoked.
                    var dtos = JsonConvert.DeserializeObject<GetScenariosModel>(res.DataAsText).result;
                    LoadedScenarios = dtos.Select(x => x.Deserialize()).ToArray();
                    onFinished?.Invoke(LoadedScenarios, true);
                }
                else
                {
                    onFinished?.Invoke(Array.Empty<Scenario>(), false);
                }
            });
        }

        /// <summary>
        /// The deleting mark is set first and cleared again on either failure. After a fully
        /// successful delete the mark stays set.
        /// </summary>
        public void DeleteScenario(Scenario scenario, Action<bool> success)
        {
            scenario.MarkIsDeleting(true);
            SessionManager.Instance.WebClient.DeleteCosmosItem(scenario.ContentId, ContentTypeConstants.Scenario, FileNameConstants.MetaDataFileName, ((_, res) =>
            {
                if (res.IsNonNullAndSuccess())
                {
                    // Delete blobs
                    SessionManager.Instance.WebClient.DeleteContent(scenario.ContentId, (response, response2) =>
                    {
                        // success reports only the content delete, since the metadata delete has
                        // already succeeded at this point. Listeners are notified in both cases.
                        success?.Invoke(response2.IsSuccess);
                        OnScenariosDeletedOrCreated?.Invoke();
                        if (!response2.IsSuccess) scenario.MarkIsDeleting(false);
                    });
                }
                else
                {
                    scenario.MarkIsDeleting(false);
                    success?.Invoke(false);
                }
            }));
        }

        public void RenameScenario(Scenario scenario, string newName, Action<bool> success)
        {
            // The name is changed on the object first and stays changed if the upload fails; the
            // cache and listeners are not touched.
            scenario.UpdateName(newName);
            UploadScenario(scenario, uploadSuccess=>
            {
                success?.Invoke(uploadSuccess);
            });
        }

        public void UpdateDescription(Scenario scenario, string newDescription, Action<bool> success)
        {
            // The description follows the same rule as the rename: it is set locally first and
            // kept whether or not the upload succeeds.
            scenario.UpdateDescription(newDescription);
            UploadScenario(scenario, uploadSuccess =>
            {
                success?.Invoke(uploadSuccess);
            });
        }

        /// <summary>
        /// One entry per exported profile sheet. All entries are built before the save dialog
        /// opens, so sheet names, link rows and the year range are fixed before any workbook
        /// exists.
        /// </summary>
        private class ScenarioSheetModel
        {
            public string AssetName;
            /// <summary>
            /// TrimmedSheetName is the numbered, cleaned sheet title capped at 31 characters.
            /// FullSheetName keeps the profile's own name and is used as the link text on the
            /// information sheet.
            /// </summary>
            public string TrimmedSheetName;
            public string FullSheetName;
            public ProductionProfile Profile;
            public ProfileSet Set;
            /// <summary>
            /// Null when the asset has no active share entry. The export then uses 100% ownership
            /// and shows the "Licensees missing" text.
            /// </summary>
            public LicenseesState Licensees;
            /// <summary>
            /// Used as a percentage: every value is multiplied by RiskingPercentage / 100.
            /// </summary>
            public float RiskingPercentage;
            /// <summary>
            /// A counter starting at 1. It also serves as the information-sheet row that links to
            /// this sheet, because row 0 there is the header.
            /// </summary>
            public int SheetIndex;

            public ScenarioSheetModel(string assetName, string trimmedSheetName, string fullSheetName, ProductionProfile profile, ProfileSet set, LicenseesState licensees,
                float riskingPercentage, int sheetIndex)
            {
                AssetName = assetName;
                TrimmedSheetName = trimmedSheetName;
                FullSheetName = fullSheetName;
                Profile = profile;
                Set = set;
                Licensees = licensees;
                RiskingPercentage = riskingPercentage;
                SheetIndex = sheetIndex;
            }
        }

        /// <summary>
        /// Exports only profiles that are active and have data, one sheet each, with every value
        /// scaled by ownership and risking. The target path comes from a platform save dialog; if
        /// the dialog is cancelled or returns no path, onFinished is never called.
        /// </summary>
        public void ExportScenarioToExcel(Dictionary<MapObject, AssetData> dataToExport, JallatorProperties jallatorProperties, Action<bool, string> onFinished)
        {
            const string defaultFileName = "dorvorio_portfolio_view_export.xlsx";
            
            var sheetCount = 1;
            List<ScenarioSheetModel> sheetModels = new();
            foreach (var assetData in dataToExport.Values)
            {
                foreach (var state in assetData.Profiles)
                {
                    var set = state.Key;
                    foreach (var profile in state.Value.Where(p => p.Profile.HasData() && p.IsActive))
                    {
                        var fullSheetName = profile.Profile.Name ?? "";
                        // Counts below 10 get a leading zero so the names sort in order. For
                        // example, a profile named "Base case (P50)" becomes "01_Base_case_P50" as
                        // sheet 1, and sheet 12 starts with "12_".
                        var trimExtra = sheetCount > 9 ? "" : "0";
                        var trimmedSheetName = $"{trimExtra}{sheetCount}_{CleanSheetName(fullSheetName)}";
                        // Excel has a limit at 31 chars
                        if (trimmedSheetName.Length > 31) trimmedSheetName = trimmedSheetName.Remove(31);

                        // Only the first active share entry is used for the asset; an asset
                        // without licensees has none, and its values count at 100%.
                        var activeLicensees =
                            assetData.Shares.FirstOrDefault(x => x.IsActive);
                        // The risking value is read once, here, so the export uses the percentage
                        // as it stood when the export started.
                        var scenarioSheet = new ScenarioSheetModel(assetData.Asset.NameRef, trimmedSheetName, fullSheetName, profile.Profile, set.Set, activeLicensees, profile.RiskingPercentage.Value, sheetCount);
                        sheetModels.Add(scenarioSheet);
                        sheetCount++;
                    }
                }
            }

            // The year range spans every exported profile, and every sheet covers all of it. At
            // least one active profile with data is required, because Min on an empty sequence
            // throws before the dialog opens.
            var fromYear = sheetModels.SelectMany(x => x.Profile.GetFullTimeRange()).Min();
            var toYear = sheetModels.SelectMany(x => x.Profile.GetFullTimeRange()).Max();
            // The workbook is built only after the user picks a path, inside the dialog callback.
            PlatformSpecificCodeSwitcher.ExportExcelFile(defaultFileName, ((cancelled, path) =>
            {
                if (!cancelled && path != null)
                {
                    try
                    {
                        IWorkbook workbook = new XSSFWorkbook();
                        // The information sheet is created first and the summary second, so both
                        // come before the per-profile sheets in the workbook's tab order.
                        var infoSheet = CreateInfoSheet(workbook, jallatorProperties);
                        CreateSummarySheet(workbook, sheetModels, fromYear, toYear);
                        foreach (var scenarioSheet in sheetModels)
                        {
                            var sheet = workbook.CreateSheet(scenarioSheet.TrimmedSheetName);
                            FillSheet(workbook, sheet, scenarioSheet.Profile, scenarioSheet.Set,
                                scenarioSheet.Licensees,
                                scenarioSheet.RiskingPercentage, fromYear, toYear);
                            // Writes this profile's row on the information sheet at row
                            // SheetIndex, with a document hyperlink to cell A1 of its sheet. The
                            // single quotes around the sheet name make the reference valid for
                            // names that start with a digit, as every numbered name here does.
                            CreateHyperlinkToSheet(workbook, infoSheet, scenarioSheet.SheetIndex, 0, scenarioSheet.FullSheetName, scenarioSheet.Set.Name, scenarioSheet.AssetName,
                                scenarioSheet.Licensees, $"'{scenarioSheet.TrimmedSheetName}'!A1");
                        }

                        // Only the four profile columns are auto-sized; the assumption columns
                        // keep their default widths.
                        for (var columnIndex = 0; columnIndex < 4; columnIndex++)
                        {
                            infoSheet.AutoSizeColumn(columnIndex);
                        }

                        // FileMode.Create overwrites an existing file. A file that another program
                        // holds open raises the IOException handled below.
                        using (var fs = new FileStream(path, FileMode.Create, FileAccess.Write))
                        {
                            workbook.Write(fs);
                        }

                        onFinished?.Invoke(true, path);
                    }
                    catch (IOException)
                    {
                        onFinished?.Invoke(false, "Unable to override open file.");
                    }
                    catch (Exception ex)
                    {
                        // Any other failure passes its message to the caller, with an empty string
                        // in place of a null message.
                        onFinished?.Invoke(false, ex.Message ?? "");
                    }
                }
            }));
        }


        /// <summary>
        /// Row 0 holds the profile table headers in columns 0 to 3 and, when assumptions are given,
        /// their headers from column 5 on. CreateHyperlinkToSheet later fills rows 1 and down of
        /// this sheet with one row per profile.
        /// </summary>
        private ISheet CreateInfoSheet(IWorkbook workbook, JallatorProperties jallatorProperties)
        {
            var sheet = workbook.CreateSheet("Information");

            var tableHeader = sheet.CreateRow(0);
            ICell headerwA = tableHeader.CreateCell(0);
            headerwA.SetCellValue("Profiles");
            ICell headerB = tableHeader.CreateCell(1);
            headerB.SetCellValue("Profile set");
            ICell headerC = tableHeader.CreateCell(2);
            headerC.SetCellValue("Asset name");
            ICell headerD = tableHeader.CreateCell(3);
            headerD.SetCellValue("Ownership");
            ICell headerSpacing = tableHeader.CreateCell(4);
            headerSpacing.SetCellValue("");
            
            var boldFont = workbook.CreateFont();
            boldFont.IsBold = true;
            var headerStyle = workbook.CreateCellStyle();
            headerStyle.SetFont(boldFont);
            headerStyle.BorderBottom = BorderStyle.Thin;
            headerStyle.FillForegroundColor = IndexedColors.Grey25Percent.Index;
            headerStyle.FillPattern = FillPattern.SolidForeground;
            
            headerwA.CellStyle = headerStyle;
            headerB.CellStyle = headerStyle;
            headerC.CellStyle = headerStyle;
            headerD.CellStyle = headerStyle;
            headerSpacing.CellStyle = headerStyle;

            if (jallatorProperties != null)
            {
                // One year column per price-deck entry, starting at column 6; column 5 holds the
                // row labels.
                int[] years = jallatorProperties.MacroAssumptionsData.OilPriceDeck.Select(x => x.Year).ToArray();
                for (var i = 0; i < years.Length; i++)
                {
                    var yearHeader = tableHeader.CreateCell(6 + i);
                    yearHeader.SetCellValue(years[i]);
                    yearHeader.CellStyle = headerStyle;
                }

                // JALLATOR assumptions to use for this calculation
                var rowNames = new[]
                {
                    "Oil price deck used",
                    "Oil price USD/bbl",
                    "Gas/oil price (on boe basis)",
                    "NGL/oil price (on boe basis)",
                    "Exchange rate NOK/USD",
                    "Gas price $/MMBtu",
                    "Inflation rate (%)"
                };
                JallatorProperties.OilPriceColumn[] priceDecks = jallatorProperties.MacroAssumptionsData.OilPriceDeck;
                var macroHeader = tableHeader.CreateCell(5);
                macroHeader.SetCellValue("JALLATOR Assumptions");
                macroHeader.CellStyle = headerStyle;
                // Row i holds label i and its per-year values, for i from 1 to 6, matching cases 1
                // to 6 of the switch. Columns 0 to 3 of these rows are filled later with profile
                // links.
                for (var i = 1; i < rowNames.Length; i++)
                {
                    var row = sheet.CreateRow(i);
                    var key = row.CreateCell(5);
                    key.SetCellValue(rowNames[i]);

                    for (var j = 0; j < priceDecks.Length; j++)
                    {
                        var value = row.CreateCell(6 + j);
                        switch (i)
                        {
                            // Oil price deck used' will not have any values
                            case 1:
                                value.SetCellValue(priceDecks[j].OilPriceUdsBbl);
                                break;
                            case 2:
                                // The percentages are written as text with a "%" suffix, so these
                                // cells hold strings rather than numbers.
                                value.SetCellValue(priceDecks[j].GasOilPriceBoePercentage + "%");
                                break;
                            case 3:
                                value.SetCellValue(priceDecks[j].NglOilPriceBoePercentage + "%");
                                break;
                            case 4:
                                value.SetCellValue(priceDecks[j].ExchangeRateNokUsd);
                                break;
                            case 5:
                                value.SetCellValue(priceDecks[j].GasPriceUsdMmbtu);
                                break;
                            case 6:
                            {
                                // A missing inflation rate leaves that year's cell empty.
                                if (priceDecks[j].InflationRatePercentage != null)
                                    value.SetCellValue(priceDecks[j].InflationRatePercentage + "%");
                                break;
                            }
                        }
                    }
                }

                // Rows 8 and 9 sit below the six assumption rows. Profile link rows written later
                // reuse these rows through GetRow, so both sets of cells end up on the same row.
                var source1Row = sheet.CreateRow(8);
                var source1Info = source1Row.CreateCell(5);
                source1Info.SetCellValue(jallatorProperties.MacroAssumptionsData.Info1);

                var source2Row = sheet.CreateRow(9);
                var source2Info = source2Row.CreateCell(5);
                source2Info.SetCellValue(jallatorProperties.MacroAssumptionsData.Info2);
            }

            return sheet;
        }

        /// <summary>
        /// Writes a metadata block, then one row per year from fromYear to toYear. Each row holds
        /// the sum, over all exported profiles, of each ownership- and risk-adjusted value.
        /// </summary>
        private void CreateSummarySheet(IWorkbook workbook, List<ScenarioSheetModel> sheetModels, int fromYear, int toYear)
        {
            var sheet = workbook.CreateSheet("Summary");
            var profiles = sheetModels.Select(x => x.Profile).ToArray();

            // Profile setup info
            var separator = ", ";
            var valueMetaDataHeaders = new[]
            {
                "Number of assets",
                "Asset names",
                "Profile sets",
                "Number of profiles",
                "Profile names",
                "Resource classes"
            };
            // Counts distinct ReferenceContentName values, so two assets with the same name count
            // as one. The profile count below likewise counts distinct profile names.
            var assetCount = profiles.Select(x => x.ReferenceContentName).Distinct().ToArray().Length.ToString(CultureInfo.InvariantCulture);
            var assetNames = string.Join(separator, profiles.Select(x => x.ReferenceContentName).Distinct().ToArray());
            var profileSetNames = string.Join(separator, sheetModels.Select(x => x.Set.Name).Distinct().ToArray());
            var profileCount = profiles.Select(x => x.Name).Distinct().ToArray().Length.ToString(CultureInfo.InvariantCulture); 
            var profileNames = string.Join(separator, profiles.Select(x => x.Name).Distinct().ToArray());
            var resourceClasses = string.Join(separator, profiles.Select(x => x.ResourceClass.GetDescription()).Distinct().ToArray());
            var valueMetaDataValues = new[]
            {
                assetCount,
                assetNames,
                profileSetNames,
                profileCount,
                profileNames,
                resourceClasses
            };
            // Headers come from the first profile only, so the currency shown in the cashflow
            // headers is that profile's currency.
            var valueRowsHeaders = GetValueRowHeaders(profiles.First());
            CreateProfileSetup(workbook, sheet, valueMetaDataHeaders, valueMetaDataValues, valueRowsHeaders);

            // Calculate all values from profiles
            var currentYear = fromYear;
            // One dictionary per sheet model, mapping each year to 17 adjusted values in
            // production, cashflow, emissions order.
            var profileList = new List<Dictionary<int, double[]>>();
            foreach (var scenarioSheet in sheetModels)
            {
                var profileModel = new Dictionary<int, double[]>();
                currentYear = fromYear;

                var productionValues = scenarioSheet.Profile.ProductionValues;
                var cashFlowValues = scenarioSheet.Profile.CashFlowValues;
                var emissionValues = scenarioSheet.Profile.EmissionValues;

                // companyPercent is on a 0 to 100 scale, not a fraction.
                var companyPercent = 0f;
                // Sums the CompanyShare of active licensees. For example, active shares of 30 and
                // 20 give 50, so each value is halved before risking. If the list has entries but
                // none is active, the sum is 0 and every value becomes 0.
                if (scenarioSheet.Licensees?.Licensees.Any() == true)
                {
                    companyPercent = scenarioSheet.Licensees.Licensees
                            .Where(x => x.IsActive.Value)
                            .ToList()
                        .Select(x => x.CompanyShare).Aggregate(0f, (current, value) => current + value);
                }
                else
                {
                    // If no licensees for this asset, set share to 100%. Since it is assumed DORVORIO is owner.
                    companyPercent = 100;
                }

                // Covers every year of the shared range. Years outside this profile's own time
                // axis come out as zeros.
                do
                {
                    var productionRow = GetProductionValuesForYear(productionValues, currentYear, companyPercent, scenarioSheet.RiskingPercentage);
                    var cashflowRow = GetCashflowValuesForYear(cashFlowValues, currentYear, companyPercent, scenarioSheet.RiskingPercentage);
                    var emissionRow = GetEmissionValuesForYear(emissionValues, currentYear, companyPercent, scenarioSheet.RiskingPercentage);
                    // The concatenation order fixes the 17 positions that the summing loop below
                    // reads by index.
                    var rows = productionRow.Concat(cashflowRow).Concat(emissionRow).ToArray();
                    profileModel.Add(currentYear, rows);
                } while (++currentYear <= toYear);
                profileList.Add(profileModel);
            }

            // Add the profiles to the summary sheet
            currentYear = fromYear;
            // Values start below the six metadata rows, a blank row, the section header row and
            // the column header row, so they begin at row 6 + 3 = 9.
            var summaryTableIndex = valueMetaDataHeaders.Length + 3;
            while (currentYear <= toYear)
            {
                var valueRow = sheet.CreateRow(summaryTableIndex);
                valueRow.CreateCell(0).SetCellValue(currentYear);

                double sumOilLow = 0;
                double sumOilBase = 0;
                double sumOilHigh = 0;
                double sumNgl = 0;
                double sumCond = 0;
                double sumGasLow = 0;
                double sumGasBase = 0;
                double sumGasHigh = 0;
                double sumOe = 0;
                double sumCapex = 0;
                double sumOpex = 0;
                double sumRevenue = 0;
                double sumPostTax = 0;
                double sumTaxPayable = 0;
                double sumCashflow = 0;
                double sumCo2 = 0;
                double sumNox = 0;

                // Every dictionary holds every year of the range, so this indexer cannot miss.
                var yearLines = profileList.Select(x => x[currentYear]).ToList();
                foreach (var yearLine in yearLines)
                {
                    // The indices follow the concatenation order: 0 to 8 are production, 9 to 14
                    // cashflow, and 15 and 16 emissions.
                    sumOilLow += yearLine[0];
                    sumOilBase += yearLine[1];
                    sumOilHigh += yearLine[2];
                    sumNgl += yearLine[3];
                    sumCond += yearLine[4];
                    sumGasLow += yearLine[5];
                    sumGasBase += yearLine[6];
                    sumGasHigh += yearLine[7];
                    sumOe += yearLine[8];
                    sumCapex += yearLine[9];
                    sumOpex += yearLine[10];
                    sumRevenue += yearLine[11];
                    sumPostTax += yearLine[12];
                    sumTaxPayable += yearLine[13];
                    sumCashflow += yearLine[14];
                    sumCo2 += yearLine[15];
                    sumNox += yearLine[16];
                }

                var values = new[]
                {
                    sumOilLow,
                    sumOilBase,
                    sumOilHigh,
                    sumNgl,
                    sumCond,
                    sumGasLow,
                    sumGasBase,
                    sumGasHigh,
                    sumOe,
                    sumCapex,
                    sumOpex,
                    sumRevenue,
                    sumPostTax,
                    sumTaxPayable,
                    sumCashflow,
                    sumCo2,
                    sumNox
                };
                for (var i = 0; i < values.Length; i++)
                {
                    var d = values[i];
                    // A zero sum leaves its cell empty rather than writing 0. Column i + 1 lines
                    // up with header i + 1, because column 0 holds the year.
                    if (d != 0) valueRow.CreateCell(i + 1).SetCellValue(d);
                }

                currentYear++;
                summaryTableIndex++;
            }

            // Starts at 1, so the years column is not auto-sized on the summary sheet, unlike in
            // FillSheet.
            for (var i = 1; i < valueRowsHeaders.Length; i++)
            {
                sheet.AutoSizeColumn(i);
            }
        }

        /// <summary>
        /// Uses the same layout as the summary sheet, but holds only this profile's adjusted
        /// values, together with its own metadata and currency headers.
        /// </summary>
        private void FillSheet(IWorkbook workbook, ISheet sheet, IProductionProfile profile, IProfileSet set, LicenseesState licensees,
            float riskPercentage, int fromYear, int toYear)
        {
            // The text and the share sum both come from the same active-licensee filter, so the
            // sheet shows the percentage the values were scaled by.
            var activeLicensees = GetActiveLicenseesString(licensees);
            var activeLicenseesCount = GetActiveLicensees(licensees);

            // Set up header and meta data
            var valueMetaDataHeaders = new[]
            {
                "Asset",
                "Profile set",
                "Profile name",
                "Resource class",
                "Licensees",
                "Risk/Pg (%)"
            };

            // InvariantCulture writes the risk percentage with a dot decimal separator, whatever
            // the machine's locale.
            var valueMetaDataValues = new[]
            {
                profile.ReferenceContentName,
                set.Name,
                profile.Name,
                profile.ResourceClass.GetDescription(),
                activeLicensees,
                riskPercentage.ToString(CultureInfo.InvariantCulture)
            };

            var valueRowsHeaders = GetValueRowHeaders(profile);
            CreateProfileSetup(workbook, sheet, valueMetaDataHeaders, valueMetaDataValues, valueRowsHeaders);

            // Fill the pre-created sheet with profile values
            var currentYear = fromYear;
            var valueOffset = valueMetaDataHeaders.Length + 3;
            var profileValues = profile.ProductionValues;
            var profileCashFlowValues = profile.CashFlowValues;
            var profileEmissionValues = profile.EmissionValues;
            var companyPercent = 0f;
            // The same share rule as the summary: active shares are summed, an entry with none
            // active gives 0, and a missing or empty list gives 100.
            if (licensees?.Licensees.Any() == true)
            {
                companyPercent = activeLicenseesCount
                    .Select(x => x.CompanyShare).Aggregate(0f, (current, value) => current + value);
            }
            else
            {
                // If no licensees for this asset, set share to 100%. Since it is assumed DORVORIO is owner.
                companyPercent = 100;
            }

            // Writes one row per year from valueOffset down, leaving zero values as empty cells.
            do
            {
                var valueRow = sheet.CreateRow(valueOffset);
                valueRow.CreateCell(0).SetCellValue(currentYear);
                double[] productionRow;
                double[] cashflowRow;
                double[] emissionRow;
                {
                    productionRow = GetProductionValuesForYear(profileValues, currentYear, companyPercent, riskPercentage);
                    cashflowRow = GetCashflowValuesForYear(profileCashFlowValues, currentYear, companyPercent, riskPercentage);
                    emissionRow = GetEmissionValuesForYear(profileEmissionValues, currentYear, companyPercent, riskPercentage);
                }

                var rows = productionRow.Concat(cashflowRow).Concat(emissionRow).ToArray();
                for (var i = 0; i < rows.Length; i++)
                {
                    var d1 = rows[i];
                    if (d1 != 0) valueRow.CreateCell(i + 1).SetCellValue(d1);
                }

                currentYear++;
                valueOffset++;
            } while (currentYear <= toYear);

            for (var i = 0; i < valueRowsHeaders.Length; i++)
            {
                sheet.AutoSizeColumn(i);
            }
        }

        // Set up the table format
        private void CreateProfileSetup(IWorkbook workbook, ISheet sheet, string[] metaDataHeaders, string[] metaDataValues, string[] valueRowsHeaders)
        {
            // Write out headers and meta data
            var headerStyle = workbook.CreateCellStyle();
            // Lays out metadata label and value pairs in rows 0 to n-1. The section headers go in
            // row n+1 and the column headers in row n+2, where n is the number of metadata
            // headers. Callers start their values at row n+3.
            var valuesMetaDataHeaderFont = workbook.CreateFont();
            valuesMetaDataHeaderFont.IsBold = true;
            headerStyle.SetFont(valuesMetaDataHeaderFont);
            headerStyle.FillForegroundColor = IndexedColors.Grey25Percent.Index;
            headerStyle.FillPattern = FillPattern.SolidForeground;

            for (var i = 0; i < metaDataHeaders.Length; i++)
            {
                var row = sheet.CreateRow(i);
                var wCell = row.CreateCell(0);
                wCell.CellStyle = headerStyle;
                var dCell = row.CreateCell(1);

                wCell.SetCellValue(metaDataHeaders[i]);
                dCell.SetCellValue(metaDataValues[i]);
            }

            // Write sub header
            var tableHeaderStyle = workbook.CreateCellStyle();
            tableHeaderStyle.Alignment = HorizontalAlignment.Center;
            tableHeaderStyle.SetFont(valuesMetaDataHeaderFont);
            tableHeaderStyle.FillForegroundColor = IndexedColors.Grey40Percent.Index;
            tableHeaderStyle.FillPattern = FillPattern.SolidForeground;

            var tableHeader = sheet.CreateRow(metaDataHeaders.Length + 1);
            var pHeader = tableHeader.CreateCell(1);
            pHeader.SetCellValue("Production");
            pHeader.CellStyle = tableHeaderStyle;
            var eHeader = tableHeader.CreateCell(10);
            eHeader.SetCellValue("Cashflow");
            eHeader.CellStyle = tableHeaderStyle;
            var emHeader = tableHeader.CreateCell(16);
            emHeader.SetCellValue("Emissions");
            emHeader.CellStyle = tableHeaderStyle;

            // The merges match the value arrays: production covers columns 1 to 9 for nine values,
            // cashflow 10 to 15 for six, and emissions 16 to 17 for two.
            var mergeRegionP = new CellRangeAddress(metaDataHeaders.Length + 1, metaDataHeaders.Length + 1, 1, 9);
            sheet.AddMergedRegion(mergeRegionP);

            var mergeRegionE = new CellRangeAddress(metaDataHeaders.Length + 1, metaDataHeaders.Length + 1, 10, 15);
            sheet.AddMergedRegion(mergeRegionE);

            var mergeRegionEm = new CellRangeAddress(metaDataHeaders.Length + 1, metaDataHeaders.Length + 1, 16, 17);
            sheet.AddMergedRegion(mergeRegionEm);

            // Write table headers
            var tableHeaderRow = sheet.CreateRow(metaDataHeaders.Length + 2);
            var valueTableStyle = workbook.CreateCellStyle();
            valueTableStyle.SetFont(valuesMetaDataHeaderFont);
            valueTableStyle.BorderBottom = BorderStyle.Thin;
            valueTableStyle.FillForegroundColor = IndexedColors.Grey25Percent.Index;
            valueTableStyle.FillPattern = FillPattern.SolidForeground;
            for (var i = 0; i < valueRowsHeaders.Length; i++)
            {
                var cell = tableHeaderRow.CreateCell(i);
                cell.SetCellValue(valueRowsHeaders[i]);
                cell.CellStyle = headerStyle;
            }
        }

        /// <summary>
        /// Writes one information-sheet row with four columns starting at colIndex: the linked
        /// profile name, the set, the asset and the licensee text.
        /// </summary>
        private void CreateHyperlinkToSheet(IWorkbook workbook, ISheet sheet, int rowIndex, int colIndex, string fullSheetName, string profileSetName, string assetName, LicenseesState licensees,
            string address)
        {
            // The row may already exist, because CreateInfoSheet writes assumption rows 1 to 6, 8
            // and 9. Reusing the row keeps those assumption cells.
            var row = sheet.GetRow(rowIndex);
            if (sheet.GetRow(rowIndex) == null) row = sheet.CreateRow(rowIndex);

            var sheetRef = row.CreateCell(colIndex);
            sheetRef.SetCellValue(fullSheetName);
            
            var profileSet = row.CreateCell(colIndex + 1);
            profileSet.SetCellValue(profileSetName);

            var assetNameCell = row.CreateCell(colIndex + 2);
            assetNameCell.SetCellValue(assetName);
            
            var licenseesCell = row.CreateCell(colIndex + 3);
            licenseesCell.SetCellValue(GetActiveLicenseesString(licensees));
            
            // The hyperlink and the underlined blue style are applied only to the name cell; the
            // other three cells stay plain.
            var link = workbook.GetCreationHelper().CreateHyperlink(HyperlinkType.Document);
            link.Address = address;
            sheetRef.Hyperlink = link;

            // Add styling to indicate its a link
            var hlinkStyle = workbook.CreateCellStyle();
            var hlinkFont = workbook.CreateFont();
            hlinkFont.Underline = FontUnderlineType.Single;
            hlinkFont.Color = IndexedColors.Blue.Index;
            hlinkStyle.SetFont(hlinkFont);

            sheetRef.CellStyle = hlinkStyle;
        }

        /// <summary>
        /// Returns 18 headers, Years followed by the 17 value columns. Only the currency labels
        /// depend on the profile.
        /// </summary>
        private string[] GetValueRowHeaders(IProductionProfile profile)
        {
            return new[]
            {
                "Years",
                "Oil low (Mill Sm3)",
                "Oil base (Mill Sm3)",
                "Oil high (Mill Sm3)",
                "NGL (mill tonnes)",
                "Condensate (Mill Sm3)",
                "Gas low (Bill Sm3)",
                "Gas base (Bill Sm3)",
                "Gas high (Bill Sm3)",
                "Summary (Mill Sm3 O.E.)",
                $"Capex (Mill {profile.Currency})",
                $"Opex (Mill {profile.Currency})",
                $"Revenue (Mill {profile.Currency})",
                $"Post tax cashflow (Mill {profile.Currency})",
                $"Tax payable (Mill {profile.Currency})",
                $"Summary (Mill {profile.Currency})",
                "Co2 discharge (Mill tonnes)",
                "Nox discharge (1000 tonnes)"
            };
        }

        // The order of values shall always be, Production -> Cashflow -> Emissions
        // Result array: [Oil low, Oil Base, Oil High, NGL, Cond, Gas low, Gas Base, Gas High, Summary, Capex, Opex, Rev, PostTax Cashflow, Tax Payable, Summary, CO2, NOX]
        private double[] GetProductionValuesForYear(IProductionValues values, int year, float companyPercent, float riskPercent)
        {
            // For example, a value of 10 with companyPercent 50 and riskPercent 80 gives 10 × 0.5
            // × 0.8 = 4. With both percentages at 100, the value is unchanged.
            double CompanyAndRiskAdjusted(double originalValue)
            {
                return originalValue * (companyPercent / 100) * (riskPercent / 100);
            }

            double oilLow = 0;
            double oilBase = 0;
            double oilHigh = 0;
            double ngl = 0;
            double cond = 0;
            double gasLow = 0;
            double gasBase = 0;
            double gasHigh = 0;
            double summary = 0;
            // A year not on the time axis returns nine zeros. Otherwise each series is read at the
            // year's index and an empty series gives 0, so any non-empty series must be at least
            // as long as TimeValues.
            if (values.TimeValues.Contains(year))
            {
                var index = values.TimeValues.IndexOf(year);
                if (values.OilValuesLow.Any())
                    oilLow = CompanyAndRiskAdjusted(values.OilValuesLow[index]);

                if (values.OilValuesBase.Any())
                    oilBase = CompanyAndRiskAdjusted(values.OilValuesBase[index]);

                if (values.OilValuesHigh.Any())
                    oilHigh = CompanyAndRiskAdjusted(values.OilValuesHigh[index]);

                if (values.NglValuesBase.Any())
                    ngl = CompanyAndRiskAdjusted(values.NglValuesBase[index]);

                if (values.CondensateValuesBase.Any())
                    cond = CompanyAndRiskAdjusted(values.CondensateValuesBase[index]);

                if (values.GasValuesLow.Any())
                    gasLow = CompanyAndRiskAdjusted(values.GasValuesLow[index]);

                if (values.GasValuesBase.Any())
                    gasBase = CompanyAndRiskAdjusted(values.GasValuesBase[index]);

                if (values.GasValuesHigh.Any())
                    gasHigh = CompanyAndRiskAdjusted(values.GasValuesHigh[index]);

                if (values.SummaryValuesBase.Any())
                    summary = CompanyAndRiskAdjusted(values.SummaryValuesBase[index]);
            }

            return new[]
            {
                oilLow,
                oilBase,
                oilHigh,
                ngl,
                cond,
                gasLow,
                gasBase,
                gasHigh,
                summary
            };
        }

        // Result array: [Capex, Opex, Rev, PostTax Cashflow, Tax Payable, Summary]
        private double[] GetCashflowValuesForYear(ICashFlowValues values, int year, float companyPercent, float riskPercent)
        {
            double CompanyAndRiskAdjusted(double originalValue)
            {
                return originalValue * (companyPercent / 100) * (riskPercent / 100);
            }

            double capex = 0;
            double opex = 0;
            double revenue = 0;
            double postTaxCashflow = 0;
            double taxPayable = 0;
            double summary = 0;
            // Applies the same rules as the production values: zeros for years off the axis, and 0
            // for empty series.
            if (values.TimeValues.Contains(year))
            {
                var index = values.TimeValues.IndexOf(year);
                if (values.CapexValuesBase.Any())
                    capex = CompanyAndRiskAdjusted(values.CapexValuesBase[index]);

                if (values.OpexValuesBase.Any())
                    opex = CompanyAndRiskAdjusted(values.OpexValuesBase[index]);

                if (values.RevenueValuesBase.Any())
                    revenue = CompanyAndRiskAdjusted(values.RevenueValuesBase[index]);

                if (values.PostTaxCashFlowValuesBase.Any())
                    postTaxCashflow = CompanyAndRiskAdjusted(values.PostTaxCashFlowValuesBase[index]);

                if (values.TaxPayableValuesBase.Any())
                    taxPayable = CompanyAndRiskAdjusted(values.TaxPayableValuesBase[index]);

                if (values.SummaryValuesBase.Any())
                    summary = CompanyAndRiskAdjusted(values.SummaryValuesBase[index]);
            }

            return new[]
            {
                capex,
                opex,
                revenue,
                postTaxCashflow,
                taxPayable,
                summary
            };
        }

        // Result array: [CO2, NOX]
        private double[] GetEmissionValuesForYear(IEmissionValues values, int year, float companyPercent, float riskPercent)
        {
            double CompanyAndRiskAdjusted(double originalValue)
            {
                return originalValue * (companyPercent / 100) * (riskPercent / 100);
            }

            double co2 = 0;
            double nox = 0;
            // Applies the same year lookup and zero rules as the other two value builders.
            if (values.TimeValues.Contains(year))
            {
                var index = values.TimeValues.IndexOf(year);
                if (values.Co2DischargeTotal.Any())
                    co2 = CompanyAndRiskAdjusted(values.Co2DischargeTotal[index]);

                if (values.NoxDischargeTotal.Any())
                    nox = CompanyAndRiskAdjusted(values.NoxDischargeTotal[index]);
            }

            return new[]
            {
                co2,
                nox
            };
        }

        /// <summary>
        /// This one is ugly and is trying to solve a problem with when pulling all the profiles apparently some times not having a profile connected to the correct profileSet
        /// </summary>
        /// <param name="profilesAndSets"></param>
        /// <param name="profileSets"></param>
        private void SyncProfileAndSets(Dictionary<Guid, ProductionProfile[]> profilesAndSets = null, List<ProfileSet> profileSets = null)
        {
            // Sync profiles, this has shown not to behave correctly. Thats why we construct a new dict.
            if (profileSets != null)
            {
                // The old cache is copied before Clear, because the rebuilt keys look up their
                // previous profiles by ContentId in this copy.
                var keyValuePairs = new Dictionary<ProfileSet, ProductionProfile[]>(_profilesSets);
                _profilesSets.Clear();
                // The keys are rebuilt from profileSets, and sets missing from that list are
                // dropped. Each listed set keeps the profiles cached under the same ContentId, or
                // gets an empty array if none were cached.
                foreach (var profileSet in profileSets)
                {
                    // The profiles is stored
                    var setToSync = new List<ProductionProfile>();
                    // This profiles might be already there, so we need to add them

                    var matchingKeyset = keyValuePairs.Keys.FirstOrDefault(ps => ps.ContentId == profileSet.ContentId);
                    if (matchingKeyset != null)
                    {
                        // The new ProfileSet object becomes the key, even when an old key with the
                        // same id existed.
                        _profilesSets.TryAdd(profileSet, keyValuePairs[matchingKeyset].ToArray());
                        continue;
                    }

                    _profilesSets.TryAdd(profileSet, setToSync.ToArray());
                }
            }

            // Sync production profiles
            if (profilesAndSets != null)
            {
                // Each loaded entry overwrites the cached array for its set. Ids with no cached
                // set are logged and skipped.
                foreach (var keyVal in profilesAndSets)
                {
                    // If we use the keyval directly, the comparision might not hold because the subobj is not the same anymore. This happens because we
                    // load production profiles below the original.
                    var matchingKeyset = _profilesSets.Keys.FirstOrDefault(ps => ps.ContentId == keyVal.Key);
                    if (matchingKeyset == null)
                    {
                        Debug.LogError("ProfileSet not found in the local dictionary.");
                        continue;
                    }

                    _profilesSets[matchingKeyset] = keyVal.Value;
                }
            }


            // Ends the loading state for both the bulk load and the per-map-object load.
            OnProfileAndSetLoading?.Invoke(false);
        }

        /// <summary>
        /// Builds the licensee text. For example, active licensees A at 30 and B at 20 give "50%: A
        /// (30%), B (20%)"; Remove cuts off the final ", ".
        /// </summary>
        private string GetActiveLicenseesString(LicenseesState licensees)
        {
            var licenseesString = "";
            var activeLicensees = new List<LicenseeShareState>();
            if (licensees?.Licensees.Any() == true)
            {
                activeLicensees = licensees.Licensees
                    .Where(x => x.IsActive.Value)
                    .ToList();
                if (activeLicensees.Any())
                {
                    var totalShare = activeLicensees
                        .Select(x => x.CompanyShare).Sum();

                    licenseesString += $"{totalShare}%: ";
                    foreach (var licensee in licensees.Licensees.Where(x => x.IsActive.Value))
                    {
                        licenseesString += $"{licensee.CompanyName} ({licensee.CompanyShare}%), ";
                    }
                    licenseesString = licenseesString.Remove(licenseesString.Length - 2);
                }
                else
                {
                    // An entry whose licensees are all inactive reads 0%, and a missing or empty
                    // list reads 100%. These match the companyPercent used for the values.
                    licenseesString = "No licensees selected: 0% WI used.";
                }
            }
            else
            {
                licenseesString = "Licensees missing: 100% WI used.";
            }

            return licenseesString;
        }

        /// <summary>
        /// Returns the active licensees, or an empty list when licensees is null or has none.
        /// </summary>
        private List<LicenseeShareState> GetActiveLicensees(LicenseesState licensees)
        {
            var activeLicensees = new List<LicenseeShareState>();
            if (licensees?.Licensees.Any() == true)
            {
                activeLicensees = licensees.Licensees
                    .Where(x => x.IsActive.Value)
                    .ToList();
            }

            return activeLicensees;
        }
        
        /// <summary>
        /// Slashes and spaces become underscores, and ?, (, ), :, *, \, [, ] and apostrophes are
        /// removed, several of which Excel forbids in sheet names. For example, "Base case (P50)"
        /// becomes "Base_case_P50".
        /// </summary>
        private string CleanSheetName(string fullSheetName)
        {
            return fullSheetName.Replace("/", "_")
                .Replace(" ", "_")
                .Replace("?", "")
                .Replace("(", "")
                .Replace(")", "")
                .Replace(":", "")
                .Replace("*", "")
                .Replace("\\", "")
                .Replace("[", "")
                .Replace("]", "")
                .Replace("'", "")
                ;
        }
        #endregion Public

    }
}
