/*
 * Models a permissions reply. A success and error envelope wraps an array of permission records,
 * and each record gives write and admin flags for one content id, along with tenant and owner ids.
 */
namespace Dorvorio.Shared.Models.API.ContentPermissions
{
	public class GetAllPermissionsForContentResponseModel
	{
		public PermissionDto[] result { get; set; }
		public object targetUrl { get; set; }
		public bool success { get; set; }
		public object error { get; set; }
		public bool unAuthorizedRequest { get; set; }
		public bool __abp { get; set; }
	}

	public class PermissionDto
	{
		public string id { get; set; }
		public bool canWrite { get; set; }
		public bool isAdmin { get; set; }
		public string contentId { get; set; }
		public int type { get; set; }
		public int tenantId { get; set; }
		public int ownerId { get; set; }
	}
}
