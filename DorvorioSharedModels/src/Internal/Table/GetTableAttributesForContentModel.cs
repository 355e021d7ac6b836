/*
 * Mirrors a response envelope: result carries TableAttributesContent entries, while success,
 * error, targetUrl and unAuthorizedRequest describe the call.
 */
namespace Dorvorio.Shared.Models.Internal.Table
{
	public class GetTableAttributesForContentModel
    {
        public TableAttributesContent[] result { get; set; }
        public object targetUrl { get; set; }
        public bool success { get; set; }
        public object error { get; set; }
        public bool unAuthorizedRequest { get; set; }
        public bool __abp { get; set; }
    }
}
