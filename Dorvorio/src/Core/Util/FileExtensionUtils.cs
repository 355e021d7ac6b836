/*
 * Classifies file names by their endings against fixed lists of document, data and image suffixes.
 * A few exact upload names are also accepted as data.
 */
using Dorvorio.Pres.Utils.Collections;
using Dorvorio.DataManagerStudio;


namespace Dorvorio.Core.Util
{
    public static class FileExtensionUtils
    {
        public static readonly string[] SupportedFileExtensions = {"xlsx", "doc", "docx", "ppt", "pptx", "pdf", "html"};
        
        public static readonly string[] SupportedDataExtensions = {"dev", "csv", "las", "ppr"};

        public static readonly string[] SupportedImageExtensions = {"jpg", "jpeg", "png"};

        public static bool HasImageExtension(this string extension)
        {
            // Lowercases the input and tests each suffix with EndsWith. There is no dot check, so
            // any name whose text ends in a listed suffix matches.
            return SupportedImageExtensions.HasAny(x => extension.ToLower().EndsWith(x));
        }

        public static bool HasApprovedDocumentExtension(string fileName)
        {
            return SupportedFileExtensions.HasAny(y => fileName.ToLower().EndsWith(y));
        }

        public static bool HasApprovedDataExtension(this string fileName)
        {
            bool hasApprovedDataExtension = SupportedDataExtensions.HasAny(y => fileName.ToLower().EndsWith(y));
            if (hasApprovedDataExtension) return true;

            // These exact-name comparisons lowercase only the constants, so the file name must
            // already be lowercase to match. The suffix test above lowercases the name itself.
            if (fileName.Equals(DataManagerStudioConstants.WellpathUploadName.ToLower()) ||
                fileName.Equals(DataManagerStudioConstants.CpiUploadName.ToLower()) ||
                fileName.Equals(DataManagerStudioConstants.CuttingsXrfRawUploadName.ToLower()))
            {
                return true;
            }
            
            return false;
        }
    }
}
