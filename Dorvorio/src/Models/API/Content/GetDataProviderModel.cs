namespace Dorvorio.Models.API.Content
{
    /// <summary>
    /// Reply of the data provider search.
    /// </summary>
    public class GetDataProviderModel
    {
        /// <summary>
        /// Null when the call fails.
        /// </summary>
        public DataProviderResult[] result { get; set; }

        /// <summary>
        /// One data provider as stored.
        /// </summary>
        public class DataProviderResult
        {
            public string ContentId { get; set; }
            public string Name { get; set; }
            public string ShortName { get; set; }
            public string HomepageUrl { get; set; }
            public string LogoUrl { get; set; }
        }
    }
}
