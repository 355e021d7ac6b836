using System;
using Dorvorio.Shared.Models.Surfaces;

namespace Dorvorio.Surfaces
{
    /// <summary>
    /// A surface file turned into an image by the cloud: the grid as a grey-scale PNG (base64), its
    /// raster metadata, and whether the depth values were corrected. A failed conversion holds only
    /// the error message.
    /// </summary>
    public class SurfaceOriginalPng : SurfaceCloudServices
    {
        public string CorrectDepthValue { get; }
        public GdalMetaData Metadata { get; }
        public string OriginalPngImage { get; }
        public string ErrorMessage { get; }

        public SurfaceOriginalPng()
        {
        }

        public SurfaceOriginalPng(string correctDepthValue, GdalMetaData metadata, string originalPngImage)
        {
            CorrectDepthValue = correctDepthValue;
            Metadata = metadata;
            OriginalPngImage = originalPngImage;
        }

        public SurfaceOriginalPng(string errorMessage, Guid contentId)
        {
            ErrorMessage = errorMessage;
            ContentId = contentId;
        }
    }
}
