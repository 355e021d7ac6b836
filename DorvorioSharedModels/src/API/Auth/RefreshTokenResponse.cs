/*
 * Models a token refresh reply: success and error fields wrapping a result with the access token,
 * its encrypted form and its lifetime in seconds.
 */
using Newtonsoft.Json;

namespace Dorvorio.Shared.Models.API.Auth
{
	public class RefreshTokenResponse
	{
		public Results Result;
		public string TargetUrl;
		public bool Success;
		public string Error;
		public bool UnAuthorizedRequest;
		public bool Abp;

		public struct Results
		{
			public string accessToken;
			public string encryptedAccessToken;
			public int expireInSeconds;
		}
	}
}
