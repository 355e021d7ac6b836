/*
 * Declares the client's requests to the platform's REST API, grouped by area: sign-in and tenant,
 * user, content records, raw Cosmos items, files, per-user preference files, search and filtering,
 * content permissions, data endpoints and surfaces. Most requests pass their BestHTTP request and
 * response to an OnRequestFinishedDelegate. A few use delegate types declared on
 * DorvorioApiClient, and GetCosmosItemsFromName uses OnRequestWithIdFinishedDelegate. Calls
 * without a callback, such as Login and GetUserInfo, have only the events at the top to report
 * through. GetTenantLogoUrl and CleanUrl return a string directly instead.
 */
using System;
using System.Collections.Generic;
using BestHTTP;
using Dorvorio.Models.API.Auth;
using Dorvorio.Models.API.Content;
using Dorvorio.Models.API.Filter;
using Dorvorio.Shared.Models.NPD.Applications;
using Dorvorio.Shared.Models.API.Content;
using Dorvorio.Shared.Models.Generic.Countries;
using Dorvorio.Shared.Models.NPD.Prospect;
using Dorvorio.Shared.Models.Surfaces;
using Dorvorio.Surfaces;

namespace Dorvorio.IO.API
{
    /// <summary>
    /// Client for the platform's REST API; most calls report their result through a callback or
    /// an event, not a return value.
    /// </summary>
    public interface IDorvorioApiClient
    {
        #region Events

        /// <summary>
        /// Invoked when the login has gone through and succeeded.
        /// </summary>
        event Action OnLoginSuccess;

        /// <summary>
        /// Invoked with a message when the login is refused or fails.
        /// </summary>
        event Action<string> OnLoginError;

        /// <summary>
        /// Invoked when the signed-in user's profile has been read.
        /// </summary>
        event Action<CurrentUserInfo> OnGotUserInfo;

        /// <summary>
        /// Invoked with the signed-in user's profile picture, when there is one.
        /// </summary>
        event Action<byte[]> OnUserImageDownloaded;

        /// <summary>
        /// Invoked with another user's id and profile picture.
        /// </summary>
        event Action<int, byte[]> OnGotFriendProfilePicture;

        #endregion

        #region Authentication

        /// <summary>
        /// Takes no callback, so success and refusal come back only through OnLoginSuccess and
        /// OnLoginError.
        /// </summary>
        void Login(string email, string password, string tenantName, string tenantId);
        void SetAuthToken(string token);
        /// <summary>
        /// Here the tenant is given as an id string plus a name, the same pair Login takes.
        /// </summary>
        void SetTenantId(string id, string name);
        /// <summary>
        /// Looks up the tenant for an email before the user signs in.
        /// </summary>
        void GetUserTenantId(string email, OnRequestFinishedDelegate callback);
        /// <summary>
        /// The tenant here is an int id, the form GetTenantInfo and
        /// GetExternalAuthenticationProviders also take, not the string id used by SetTenantId.
        /// </summary>
        void SendPasswordResetCode(string email, int tenantId, OnRequestFinishedDelegate callback);
        void GetExternalAuthenticationProviders(int tenantId, DorvorioApiClient.OnGetExternalAuthProvidersRequestFinishedDelegate callback);
        void ExternalAuthenticate(string authProvider, string providerKey, string providerAccessCode, string returnUrl, bool singleSignIn);

        #endregion

        #region User

        /// <summary>
        /// The profile arrives through OnGotUserInfo, since there is no callback.
        /// </summary>
        void GetUserInfo();
        /// <summary>
        /// The result arrives through OnUserImageDownloaded.
        /// </summary>
        void GetUserProfileImage();
        /// <summary>
        /// The result arrives through OnGotFriendProfilePicture.
        /// </summary>
        void GetProfilePictureByUserId(int userId);
        void GetUsers(OnRequestFinishedDelegate callback);
        void GetTenantInfo(int tenantId, DorvorioApiClient.OnGetTenantInfoRequestFinishedDelegate callback);
        /// <summary>
        /// Answers synchronously with a string, unlike the request methods around it.
        /// </summary>
        string GetTenantLogoUrl(int tenantId, DorvorioApiClient.LogoTheme logoColor);
        void GetUserNotifications(int maxResultCount, OnRequestFinishedDelegate callback);

        #endregion

        #region Content

        /// <summary>
        /// The caller supplies the content's Guid, so the id is known before the server answers.
        /// </summary>
        void CreateContent(Guid id, string contentType, OnRequestFinishedDelegate callback);
        void GetContent(Guid id, OnRequestFinishedDelegate callback);
        void GetAllContentOfType(string contentType, OnRequestFinishedDelegate callback);
        /// <summary>
        /// Sends a whole Result model rather than an id and the changed fields.
        /// </summary>
        void UpdateContent(Result model, OnRequestFinishedDelegate callback);
        void DeleteContent(Guid id, OnRequestFinishedDelegate callback);

        #endregion

        #region Raw Cosmos Data

        /// <summary>
        /// Beyond AddToCosmos, this also takes the content type. The argument order also differs:
        /// here the bytes come before the file name, in AddToCosmos after it.
        /// </summary>
        void CreateAndAddToCosmos(Guid id, string contentType, byte[] data, string fileName, OnRequestFinishedDelegate callback);
        void AddToCosmos(Guid id, string fileName, byte[] data, OnRequestFinishedDelegate callback);
        void GetListCosmosItems(List<Guid> ids, OnRequestFinishedDelegate callback);
        void GetRawDataItemList(string contentType, List<Guid> ids, OnRequestFinishedDelegate callback);
        void GetAllCosmosItemsOfType(string contentType, OnRequestFinishedDelegate callback);
        /// <summary>
        /// The id passed in comes back with the answer, so a caller issuing several lookups can
        /// match each answer or drop one it no longer needs.
        /// </summary>
        void GetCosmosItemsFromName(string assetName, Guid id, OnRequestWithIdFinishedDelegate callback);
        /// <summary>
        /// Needs the content type and file name as well as the id to name the item.
        /// </summary>
        void DeleteCosmosItem(Guid id, string contentType, string fileName, OnRequestFinishedDelegate callback);

        #endregion

        #region File Upload and Download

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
        void Upload(Guid id, string filePath, OnRequestFinishedDelegate callback);
        void Upload(Guid id, byte[] fileAsBytes, string fileName, OnRequestFinishedDelegate callback);
        void GetDownloadUrl(Guid id, string fileName, OnRequestFinishedDelegate callback);
        void GetDownloadUrl(Guid id, string fileName, int minutes, OnRequestFinishedDelegate callback);
        /// <summary>
        /// Returns at once rather than through a callback.
        /// </summary>
        string CleanUrl(string url);
        void GetThumbnailFromUrl(string url, int targetWidth, OnRequestFinishedDelegate callback);
        void GetContentFromUrl(string url, OnRequestFinishedDelegate callback);
        void DeleteFile(Guid id, string fileName, OnRequestFinishedDelegate callback);
        /// <summary>
        /// One file name covers the whole list of ids.
        /// </summary>
        void GetShapefileDownloadUrl(List<Guid> ids, string fileName, OnRequestFinishedDelegate callback);

        #endregion

        #region Unity Preference Files

        /// <summary>
        /// Stores one of the user's preference files on the server, replacing an earlier one.
        /// </summary>
        void UploadUnityPreferenceFile(string email, string fileName, byte[] fileBytes, OnRequestFinishedDelegate callback);
        /// <summary>
        /// The file's raw bytes come back as the response body; a user without the file gets a
        /// failed response.
        /// </summary>
        void GetUnityPreferencesFile(string email, string fileName, OnRequestFinishedDelegate callback);
        void DeleteUnityPreferencesFile(string email, string fileName, OnRequestFinishedDelegate callback);

        #endregion

        #region Search and Filter

        void Search(SearchFilterDto filter, OnRequestFinishedDelegate callback);
        void Filter(QueryParameterDto[] query, OnRequestFinishedDelegate callback);
        void GenericFilter(QueryParameterDto[] query, OnRequestFinishedDelegate callback);
        void GetFilterDataForContent(Guid contentId, OnRequestFinishedDelegate callback);
        void GetInfoPanelDataForContent(Guid contentId, OnRequestFinishedDelegate callback);
        /// <summary>
        /// Needs the content type as well as the id, unlike the two calls above.
        /// </summary>
        void GetRawDataForContent(string contentType, Guid contentId, OnRequestFinishedDelegate callback);

        #endregion

        #region Permissions

        void GetAllPermissionsForContent(Guid contentId, OnRequestFinishedDelegate callback);
        /// <summary>
        /// Asks for the signed-in user's rights on one item; GetAllPermissionsForContent takes no
        /// user, so it is not tied to one.
        /// </summary>
        void GetMyPermissionsForContent(Guid contentId, OnRequestFinishedDelegate callback);
        /// <summary>
        /// Grants a tenant, by its int id, rights on one content item; canWrite and isAdmin are
        /// separate flags, so either can be set without the other.
        /// </summary>
        void TenantContentPermissions_Create(bool canWrite, bool isAdmin, int tenantId, Guid contentId, OnRequestFinishedDelegate callback);
        /// <summary>
        /// Deletes by the grant's own Guid, not by tenant or content, so the caller must hold that
        /// permission id first; the user variant below works the same way.
        /// </summary>
        void TenantContentPermissions_Delete(Guid permissionId, OnRequestFinishedDelegate callback);
        /// <summary>
        /// Same as the tenant grant, but aimed at one user by int id.
        /// </summary>
        void UserContentPermissions_Create(bool canWrite, bool isAdmin, int userId, Guid contentId, OnRequestFinishedDelegate callback);
        void UserContentPermissions_Delete(Guid permissionId, OnRequestFinishedDelegate callback);

        #endregion

        #region Data Endpoints

        /// <summary>
        /// Prospects also carry a Country code, which application areas below do not; both take a
        /// tag, a source and a file name.
        /// </summary>
        void CreateOrUpdateProspect(INpdProspect prospect, string tag, string source, Country countryCode, string fileName, OnRequestFinishedDelegate callback);
        void CreateOrUpdateApplicationArea(IApplicationArea area, string tag, string source, string fileName, OnRequestFinishedDelegate callback);

        #endregion

        #region Surfaces

        void CreateOrUpdateSurface(ISurface surface, OnRequestFinishedDelegate callback);
        /// <summary>
        /// Starts from raw XYZ bytes and a datum, where the conversions below start from a PNG or a
        /// surface object.
        /// </summary>
        void SurfaceTiffPngFromGdalZip(byte[] rawXyzFileByte, string fileName, string datum, OnRequestFinishedDelegate callback);
        void SurfaceHeightMapHillShadeFromGdalZip(byte[] originalImagePng, ISurface newSurface2d, OnRequestFinishedDelegate callback);
        /// <summary>
        /// Takes a SurfaceClient and a datum, where SurfaceHeightMapHillShadeFromGdalZip takes an
        /// ISurface and no datum.
        /// </summary>
        void SurfaceHillShadeFromGdalZip(byte[] originalImagePng, SurfaceClient newSurface2d, string datum, OnRequestFinishedDelegate callback);
        /// <summary>
        /// Shares interval and datum with the raw variant below, which needs no image bytes.
        /// </summary>
        void ConvertSurfacePngContoursZip(byte[] originalImagePng, SurfaceClient newSurface2d, int interval, string datum, OnRequestFinishedDelegate callback);
        void ConvertSurfaceRawContoursZip(SurfaceClient newSurface2d, int interval, string datum, OnRequestFinishedDelegate callback);

        #endregion
    }
}
