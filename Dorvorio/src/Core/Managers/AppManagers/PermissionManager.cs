/*
 * Fetches the permissions of a content item through the API client, deserializes the JSON response
 * and passes a ContentPermissions object to the caller's callback; on failure it logs a warning
 * and passes false with null. TransferPermissions chains two such fetches, parent first and child
 * second, and then sends create and delete requests so that the child's tenant permission and user
 * permissions follow the parent's. The class is a singleton that takes its client from
 * SessionManager when it is constructed, so the session's web client must exist before first use.
 */
using System;
using System.Linq;
using Dorvorio.IO.API;
using Dorvorio.Models.API.Permissions;
using Permission = Dorvorio.Core.PermissionHandling.IPermission; 
using BestHTTP;
using Dorvorio.Models.Permissions;
using Dorvorio.Shared.Models.API.ContentPermissions;
using Sirenix.Utilities;

namespace Dorvorio.Core.Managers.AppManagers
{
    public class PermissionManager : Singleton<PermissionManager>
    {
        private readonly IDorvorioApiClient _client;

        public PermissionManager()
        {
            _client = SessionManager.Instance.WebClient;
        }

        /// <summary>
        /// Requests only the caller's own permissions. A non-success or null response logs the
        /// content name and ID with the response message and calls back with false and null.
        /// </summary>
        public void GetMyPermissionsForContent(Guid contentId, string name, DataManager.OnGotContentPermissionsDelegate callback)
        {
            _client.GetMyPermissionsForContent(contentId, (originalRequest, response) =>
            {
                if (response.IsNonNullAndSuccess())
                {
                    var permissions = Newtonsoft.Json.JsonConvert.DeserializeObject<GetAllPermissionsForContentResponseModel>(response.DataAsText);

                   
                    if (permissions.result.IsNullOrEmpty())
                    {
                        // No permissions in the result?
                        // Happens with root directory of every user or collection.
                    }
                    else
                    {
                        // Wraps the returned permission list; within this method the callback
                        // receives true only here.
                        var contentPermissions = new ContentPermissions(permissions.result);
                        callback?.Invoke(true, contentPermissions);
                    }
                    return;
                }
                
                UnityEngine.Debug.LogWarning($"GetMyPermissionsForContent failed. Content {name} with ContentId: {contentId}. " + response.FormatMessage());
                callback?.Invoke(false, null);
                
            });
        }

        /// <summary>
        /// There are three outcomes on a successful response: a body that deserializes to null
        /// reports false, a null or empty result list reports true with an empty permission set,
        /// and a non-empty list reports true with its permissions. Transport or status failures log
        /// a warning and report false.
        /// </summary>
        public void GetAllPermissionsForContent(Guid contentId, string name, DataManager.OnGotContentPermissionsDelegate callback)
        {
            _client.GetAllPermissionsForContent(contentId, (originalRequest, response) =>
            {
                if (response.IsNonNullAndSuccess())
                {
                    var permissions = Newtonsoft.Json.JsonConvert.DeserializeObject<GetAllPermissionsForContentResponseModel>(response.DataAsText);
                    if (permissions == null)
                    {
                        UnityEngine.Debug.LogWarning($"GetAllPermissionsForContent failed. Content {name} with ContentId: {contentId}. " + response.FormatMessage());
                        callback?.Invoke(false, null);
                        return;
                    }

                    // An empty result is reported as success with an empty permission set, so
                    // TransferPermissions also runs when either the parent or the child has no
                    // permissions.
                    if (permissions.result.IsNullOrEmpty())
                    {
                        // No permissions in the result? 
                        // Happens with root directory of every user.
                        callback?.Invoke(true, new ContentPermissions(Array.Empty<PermissionDto>()));
                    }
                    else
                    {
                        var contentPermissions = new ContentPermissions(permissions.result);
                        callback?.Invoke(true, contentPermissions);
                    }
                    return;
                }
                
                UnityEngine.Debug.LogWarning($"GetAllPermissionsForContent failed. Content {name} with ContentId: {contentId}. " + response.FormatMessage());
                callback?.Invoke(false, null);
            });
        }

        // Transfers permission data from parent to a child
        public void TransferPermissions(Guid parent, Guid child) {

            // The child is fetched only after the parent fetch succeeds, and requests are sent
            // only when both fetches succeed; if either fails, the transfer ends without sending
            // anything.
            GetAllPermissionsForContent(parent, "", (bool success, IContentPermissions permissions) => {

                if (success)
                {

                    GetAllPermissionsForContent(child, "", (bool success2, IContentPermissions permissions2) => {

                        if (success2) {

                            IContentPermissions parentPerm = permissions;
                            IContentPermissions childPerm = permissions2;

                            // Tenant Permissions

                            bool parentHasTenantPerm = parentPerm.PermissionList.Any(x => x.Type == ContentPermissionType.Tenant);
                            // Tenant permissions are found by Type only; the owner of each one is
                            // not compared.
                            bool childHasTenantPerm = childPerm.PermissionList.Any(x => x.Type == ContentPermissionType.Tenant);


                            // Case 1, parent has no tenant but child has one, delete tenant perm
                            if (!parentHasTenantPerm && childHasTenantPerm) {

                                // Every tenant permission of the child is deleted by its
                                // PermissionId, not just the first.
                                foreach (var tenantPerm in childPerm.PermissionList.Where(x => x.Type == ContentPermissionType.Tenant))
                                {
                                    SessionManager.Instance.WebClient.TenantContentPermissions_Delete(tenantPerm.PermissionId, delegate (HTTPRequest req, HTTPResponse res) {
                                    });
                                }
                            }
                            // Case 2, parent has tenant perms, but the child has none
                            else if (parentHasTenantPerm && !childHasTenantPerm) {

                                // If the parent has several tenant permissions, only the first
                                // one's flags are copied.
                                var tenantPerm = parentPerm.PermissionList.First(x => x.Type == ContentPermissionType.Tenant);

                                bool canWrite = tenantPerm.CanWrite;
                                bool isAdmin = tenantPerm.IsAdmin;

                                    // The new permission is created for the current user's tenant
                                    // ID from the session, with the parent's write and admin
                                    // flags.
                                    SessionManager.Instance.WebClient.TenantContentPermissions_Create(canWrite, isAdmin, SessionManager.Instance.CurrentUserTenantId, child, delegate (HTTPRequest req, HTTPResponse res) {
                                    });
                            }
                            // Case 3, both have tenant permissions and they do not match, copy read/write/admin from one perm to the other
                            else if (parentHasTenantPerm && childHasTenantPerm) {

                                var tenantPermParent = parentPerm.PermissionList.First(x => x.Type == ContentPermissionType.Tenant);
                                bool parentCanWrite = tenantPermParent.CanWrite;
                                bool parentIsAdmin = tenantPermParent.IsAdmin;

                                var tenantPermChild = childPerm.PermissionList.First(x => x.Type == ContentPermissionType.Tenant);
                                bool childCanWrite = tenantPermChild.CanWrite;
                                bool childIsAdmin = tenantPermChild.IsAdmin;

                                // A request is sent only when the write or admin flags differ, so
                                // matching flags leave the child unchanged. When neither side has
                                // a tenant permission, none of the three branches applies.
                                if (parentCanWrite != childCanWrite || parentIsAdmin != childIsAdmin) {

                                        SessionManager.Instance.WebClient.TenantContentPermissions_Create(parentCanWrite, parentIsAdmin, SessionManager.Instance.CurrentUserTenantId, child, delegate (HTTPRequest req, HTTPResponse res) {
                                        });

                                }
                            }
                     
                            // User Permissions 

                            var parChildUserPerms = childPerm.PermissionList.Where(x => x.Type == ContentPermissionType.User);
                            // Both are deferred queries over the snapshots fetched above and are
                            // re-run on each Any and First below; the requests sent here do not
                            // change them.
                            var parParentUserPerms = parentPerm.PermissionList.Where(x => x.Type == ContentPermissionType.User);


                            // Matching is by OwnerId. Example: a parent owner A with write true
                            // and admin false, and child A with write false, gives one create
                            // request for A with true and false; a parent owner B missing on the
                            // child gives a create with B's flags.
                            foreach (var parentUserPermission in parParentUserPerms)
                            {
                                if (!parChildUserPerms.Any(x => x.OwnerId == parentUserPermission.OwnerId))
                                {
                                    SessionManager.Instance.WebClient.UserContentPermissions_Create(parentUserPermission.CanWrite, parentUserPermission.IsAdmin, parentUserPermission.OwnerId, child, delegate (HTTPRequest req, HTTPResponse res)
                                    {
                                    });
                                }
                                else // does exists and needs to be updated
                                {
                                    var canWrite = parentUserPermission.CanWrite;
                                    var isAdmin = parentUserPermission.IsAdmin;

                                    var existingPermission = parChildUserPerms.First(x => x.OwnerId == parentUserPermission.OwnerId);

                                    if (existingPermission.CanWrite != canWrite || existingPermission.IsAdmin != isAdmin)
                                    {
                                        // Uses the same create call as for a missing owner and
                                        // carries the parent's flags.
                                        SessionManager.Instance.WebClient.UserContentPermissions_Create(canWrite, isAdmin, parentUserPermission.OwnerId, child, delegate (HTTPRequest req, HTTPResponse res)
                                        {
                                        });
                                    }
                                    
                                }
                            }

                            // Runs after the parent loop and deletes child user permissions whose
                            // owner has no user permission on the parent.
                            foreach (var childUserPermission in parChildUserPerms)
                            {
                                if (!parParentUserPerms.Any(x => x.OwnerId == childUserPermission.OwnerId))
                                {
                                    // Each request here and above is sent with an empty callback,
                                    // and the loop continues without waiting for its response.
                                    SessionManager.Instance.WebClient.UserContentPermissions_Delete(childUserPermission.PermissionId, delegate (HTTPRequest req, HTTPResponse res)
                                    {
                                    });
                                }
                            }

                        }
                    });


                }

            });
        }
    }
}
