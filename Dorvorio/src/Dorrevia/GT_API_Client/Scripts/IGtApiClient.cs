/*
 * Client contract for a remote API built on BestHTTP. Most calls return void and report through a
 * completion callback, usually BestHTTP's OnRequestFinishedDelegate, which hands the caller the
 * raw request and response to interpret. A few calls take no callback; the session ones (Login,
 * parameterless GetUserInfo, GetUserProfileImage, GetProfilePictureById) pair with the events
 * above, so subscribers must be attached before calling. Only GetTenantLogoUrl and CleanUrl return
 * a value directly. Content, raw items and files are addressed by caller-supplied Guids; tenants,
 * users, roles and organizational units mostly by int ids.
 */
using System;
using System.Collections.Generic;
using BestHTTP;
using Dorvorio.Dorrevia.GT_API_Client.Scripts.Models;
using Dorvorio.Dorrevia.GT_API_Client.Scripts.Models.Auth;
using Dorvorio.Dorrevia.GT_API_Client.Scripts.Models.Content;
using Dorvorio.Dorrevia.GT_API_Client.Scripts.Models.Filter;
using Dorvorio.Shared.Models.API.Content;
using Dorvorio.Shared.Models.Generic.Countries;
using Dorvorio.Shared.Models.NPD.Prospect;

namespace Dorvorio.Dorrevia.GT_API_Client.Scripts
{
    public interface IGtApiClient
    {
        #region Events
        /// <summary>
        /// Invoked when the login has gone through and succeeded
        /// </summary>
        event Action OnLoginSuccess;

        /// <summary>
        /// Invoked when the login process results in an error
        /// </summary>
        event Action<string> OnLoginError;

        /// <summary>
        /// Invoked when we get user info back from the API
        /// </summary>
        event Action<CurrentUserInfo> OnGotUserInfo;

        /// <summary>
        /// Invoked when we get the current user's profile image (if available)
        /// </summary>
        event Action<byte[]> OnUserImageDownloaded;

        /// <summary>
        /// Event to notify when any profile picture is downloaded from the API
        /// </summary>
        event Action<string, byte[]> OnGotProfilePictureWithId;
        #endregion

        #region Authentication

        /// <summary>
        /// Has no callback; its outcome arrives through OnLoginSuccess or OnLoginError, and the
        /// tenant goes in as a string id plus name, unlike the int tenant ids of GetTenantInfo and
        /// the permission calls.
        /// </summary>
        void Login(string email, string password, string tenantName, string tenantId);
        void SetAuthToken(string token);
        /// <summary>
        /// Takes the same string id and name pair as Login's tenant arguments.
        /// </summary>
        void SetTenantId(string id, string name);
        /// <summary>
        /// Looks up a tenant id from an email alone, so a caller can obtain it before calling
        /// Login.
        /// </summary>
        void GetUserTenantId(string email, OnRequestFinishedDelegate callback);
        /// <summary>
        /// Takes the tenant as an int and answers through a typed GtApiClient delegate rather than
        /// the raw BestHTTP callback.
        /// </summary>
        void GetExternalAuthenticationProviders(int tenantId, GtApiClient.OnGetExternalAuthProvidersRequestFinishedDelegate callback);
        /// <summary>
        /// No callback parameter, so any result must come back through an event or later state.
        /// </summary>
        void ExternalAuthenticate(string authProvider, string providerKey, string providerAccessCode, string returnUrl, bool singleSignIn);

        #endregion

        #region User

        /// <summary>
        /// Parameterless overload for the current user, delivered via OnGotUserInfo; the overload
        /// below takes tenant and user ids and a typed callback instead.
        /// </summary>
        void GetUserInfo();
        /// <summary>
        /// Pairs with OnUserImageDownloaded, which carries the image as raw bytes.
        /// </summary>
        void GetUserProfileImage();
        /// <summary>
        /// Pairs with OnGotProfilePictureWithId, whose string argument lets subscribers match the
        /// bytes to the requested id.
        /// </summary>
        void GetProfilePictureById(string profilePictureId);
        void GetUsers(OnRequestFinishedDelegate callback);
        void GetUserInfo(int tenantId, int userId, GtApiClient.OnGetUserInfoRequestFinishedDelegate callback);
        void GetTenantInfo(int tenantId, GtApiClient.OnGetTenantInfoRequestFinishedDelegate callback);
        void GetRoleInfo(int roleId, GtApiClient.OnGetRoleInfoRequestFinishedDelegate callback);
        void GetOrganizationalUnitInfo(int orgUnitId, GtApiClient.OnGetOrganizationalUnitRequestFinishedDelegate callback);
        /// <summary>
        /// Returns the URL directly rather than through a callback; logoColor picks the
        /// GtApiClient.LogoTheme variant.
        /// </summary>
        string GetTenantLogoUrl(int tenantId, GtApiClient.LogoTheme logoColor);

        #endregion

        #region Content

        #region Content Object

        /// <summary>
        /// The caller supplies the new content's Guid, so the id is known before the request
        /// completes.
        /// </summary>
        void CreateContent(Guid id, string contentType, OnRequestFinishedDelegate callback);
        void GetContent(Guid id, OnRequestFinishedDelegate callback);
        /// <summary>
        /// Batch counterpart of GetContent, taking several Guids in one call.
        /// </summary>
        void GetList(List<Guid> ids, OnRequestFinishedDelegate callback);
        void GetAllContentOfType(string contentType, OnRequestFinishedDelegate callback);
        /// <summary>
        /// Unlike the other content calls, takes neither a callback nor a type filter.
        /// </summary>
        void GetAllContent();
        /// <summary>
        /// Takes a whole Result model rather than a Guid and separate fields.
        /// </summary>
        void UpdateContent(Result model, OnRequestFinishedDelegate callback);
        void DeleteContent(Guid id, OnRequestFinishedDelegate callback);
        #endregion

        #region Notifications

        void GetUserNotifications(OnRequestFinishedDelegate callback);
        void MarkAllNotificationsAsRead(OnRequestFinishedDelegate callback);
        /// <summary>
        /// Marks a single notification by Guid, as opposed to MarkAllNotificationsAsRead.
        /// </summary>
        void MarkNotificationsAsRead(Guid notificationId, OnRequestFinishedDelegate callback);

        #endregion

        #region Raw Cosmos Data

        /// <summary>
        /// Takes a content type on top of AddToCosmos's id, file name and bytes, matching
        /// CreateContent's arguments.
        /// </summary>
        void CreateAndAddToCosmos(Guid id, string contentType, byte[] data, string fileName, OnRequestFinishedDelegate callback);
        void AddToCosmos(Guid id, string fileName, byte[] data, OnRequestFinishedDelegate callback);
        void GetListCosmosItems(List<Guid> ids, OnRequestFinishedDelegate callback);
        /// <summary>
        /// Same Guid list as GetListCosmosItems, but additionally scoped by content type.
        /// </summary>
        void GetRawDataItemList(string contentType, List<Guid> ids, OnRequestFinishedDelegate callback);
        void GetAllCosmosItemsOfType(string contentType, OnRequestFinishedDelegate callback);
        /// <summary>
        /// Needs id, content type and file name together to name the item being deleted.
        /// </summary>
        void DeleteCosmosItem(Guid id, string contentType, string fileName, OnRequestFinishedDelegate callback);

        #endregion
        #endregion

        #region File Upload and Download

        /// <summary>
        /// Fetches by Guid and file name; GetDownloadUrl takes the same pair but asks for a URL
        /// instead.
        /// </summary>
        void GetFile(Guid id, string fileName, OnRequestFinishedDelegate callback);
        /// <summary>
        /// Takes only descriptive fields and a documentUrl, no bytes or path, linking contentId to
        /// a referenced content item.
        /// </summary>
        void CreateAndUploadFileToContentMapping(Guid contentId,
            string referenceContentType,
            Guid referenceContentId,
            string referenceDataType,
            string referenceContentName,
            string documentName,
            string documentUrl,
            string documentTag,
            string documentSource,
            OnRequestFinishedDelegate callback);
        /// <summary>
        /// Three overloads: a local path, raw bytes with a file name, or a path with an explicit
        /// file name.
        /// </summary>
        void Upload(Guid id, string filePath, OnRequestFinishedDelegate callback);
        void Upload(Guid id, byte[] fileAsBytes, string fileName, OnRequestFinishedDelegate callback);
        void Upload(Guid id, string filePath, string fileName, OnRequestFinishedDelegate callback);
        void GetDownloadUrl(Guid id, string fileName, OnRequestFinishedDelegate callback);
        string CleanUrl(string url);
        /// <summary>
        /// Addressed by URL rather than content Guid, as is GetContentFromUrl below.
        /// </summary>
        void GetThumbnailFromUrl(string url, int targetWidth, OnRequestFinishedDelegate callback);
        void GetContentFromUrl(string url, OnRequestFinishedDelegate callback);
        /// <summary>
        /// Removes one named file under a Guid; DeleteFileAndFileRef takes only the Guid.
        /// </summary>
        void DeleteFile(Guid id, string fileName, OnRequestFinishedDelegate callback);
        void DeleteFileAndFileRef(Guid id, OnRequestFinishedDelegate callback);
        /// <summary>
        /// Takes several content ids but a single file name.
        /// </summary>
        void GetShapefileDownloadUrl(List<Guid> id, string fileName, OnRequestFinishedDelegate callback);


        #endregion

        #region Unity Preference Files

        /// <summary>
        /// Preference files are keyed by email and file name rather than a content Guid, for
        /// upload, fetch and delete alike.
        /// </summary>
        void UploadUnityPreferenceFile(string email, string fileName, byte[] fileBytes, OnRequestFinishedDelegate callback);
        void GetUnityPreferencesFile(string email, string fileName, OnRequestFinishedDelegate callback);
        void DeleteUnityPreferencesFile(string email, string fileName, OnRequestFinishedDelegate callback);

        #endregion

        #region Search and Filter

        /// <summary>
        /// Takes one SearchFilterDto, whereas Filter and GenericFilter take arrays of
        /// QueryParameterDto.
        /// </summary>
        void Search(SearchFilterDto filter, OnRequestFinishedDelegate callback);

        
        /// <summary>
        /// Perform a generic filter query searching for items with the given parameters with
        /// the implicit constraint of only returning content where you have permissions to read.
        /// </summary>
        /// <param name="query"> - list of QueryParameterDTO with </param>
        void Filter(QueryParameterDto[] query, OnRequestFinishedDelegate callback);

        void GenericFilter(QueryParameterDto[] query, OnRequestFinishedDelegate callback);
        void GetFilterDataForContent(Guid contentId, OnRequestFinishedDelegate callback);
        
        /// <summary>
        /// Gets information for the InfoPanel including filter values
        /// </summary>
        void GetInfoPanelDataForContent(Guid contentId, OnRequestFinishedDelegate callback);

        /// <summary>
        /// Decides if the GT API should run data filters through a data access layer or (false) through
        /// a series of generic filter statements which may be slower or faster depending on the case.
        /// </summary>
        /// <param name="use">True if data access layer should be used.</param>
        void ToggleUseDataAccessLayer(bool use);
        #endregion

        #region Permissions

        #region Queries
        
        /// <summary>
        /// All permissions on the content, versus only the caller's own in
        /// GetMyPermissionsForContent.
        /// </summary>
        void GetAllPermissionsForContent(Guid contentId, OnRequestFinishedDelegate callback);
        void GetMyPermissionsForContent(Guid contentId, OnRequestFinishedDelegate callback);
        
        #endregion

        #region Makers
        
        #region Public Permissions
        /// <summary>
        /// Public permissions carry no canWrite or isAdmin flags and are created and removed by
        /// content Guid alone.
        /// </summary>
        void PublicContentPermissions_Create(Guid contentId, OnRequestFinishedDelegate callback);
        void PublicContentPermissions_Delete(Guid contentId, OnRequestFinishedDelegate callback);
        #endregion

        #region Tenant Content Permissions
        /// <summary>
        /// Tenant, user, organizational unit and role grants all follow one pattern: create with
        /// canWrite and isAdmin flags plus an int grantee id, delete by the permission's own Guid,
        /// or delete by content Guid and grantee id together.
        /// </summary>
        void TenantContentPermissions_Create(bool canWrite, bool isAdmin, int tenantId, Guid contentId, OnRequestFinishedDelegate callback);
        /// <summary>
        /// The next call removes the same kind of grant without needing this permission Guid.
        /// </summary>
        void TenantContentPermissions_Delete(Guid permissionId, OnRequestFinishedDelegate callback);
        void TenantContentPermissions_DeleteTenantPermission(Guid contentId, int tenantId, OnRequestFinishedDelegate callback);
        #endregion
        
        #region User Content Permissions
        void UserContentPermissions_Create(bool canWrite, bool isAdmin, int userId, Guid contentId, OnRequestFinishedDelegate callback);
        void UserContentPermissions_Delete(Guid permissionId, OnRequestFinishedDelegate callback);
        void UserContentPermissions_DeleteUserPermission(Guid contentId, int userId, OnRequestFinishedDelegate callback);
        #endregion

        #region Organizational Unit Content Permissions
        void OrganizationalUnitContentPermission_Create(bool canWrite, bool isAdmin, int orgUnitId, Guid contentId, OnRequestFinishedDelegate callback);
        void OrganizationalUnitContentPermission_Delete(Guid permissionId, OnRequestFinishedDelegate callback);
        void OrganizationalUnitContentPermission_DeleteOrganizationUnitPermission(Guid contentId, int orgUnitId, OnRequestFinishedDelegate callback);

        #endregion

        #region Role Content Permission
        void RoleContentPermission_Create(bool canWrite, bool isAdmin, int roleId, Guid contentId, OnRequestFinishedDelegate callback);
        void RoleContentPermission_Delete(Guid permissionId, OnRequestFinishedDelegate callback);
        void RoleContentPermission_DeleteRolePermission(Guid contentId, int roleId, OnRequestFinishedDelegate callback);
        #endregion

        #endregion

        #endregion

        #region Data Endpoints

        /// <summary>
        /// Licences endpoint
        /// </summary>
        void GetLicenceesForField(string fieldName, OnRequestFinishedDelegate callback);

        /// <summary>
        /// Prospects API endpoint - used by Field Development tool
        /// </summary>
        void CreateOrUpdateProspect(INpdProspect prospect, string tag, string source, Country countryCode, string fileName, OnRequestFinishedDelegate callback);

        #region Appendices
        /// <summary>
        /// Appendix API endpoint 
        /// </summary>
        void CreateOrUpdateApplicationArea(Dorvorio.Models.NPD.Applications.IApplicationArea area, string tag, string source, string fileName, OnRequestFinishedDelegate callback);
        #endregion

        #endregion
    }
}
