/*
 * Holds, as public static string fields, the web addresses the app links to. These are base
 * addresses for the production, beta and development environments, the public website and its
 * tutorial videos, the development and production admin panels, support and documentation pages,
 * and the privacy and terms pages.
 */
namespace Dorvorio.Startup
{
    public static class DorvorioConstants
    {
        /// <summary>
        /// These are static fields, not constants, so code can reassign them at runtime.
        /// </summary>
        public static string ProdBaseUrl = "https://webapp.example/";
        public static string BetaBaseUrl = "https://uat.example/";
        public static string DevBaseUrl = "https://dev.example/";

        public static string DorvorioCommercialWebsiteUrl = "https://www.product.example/";
        public static string DorvorioVideoTutorialsUrl = "https://www.product.example/resources#videos";

        public static string DorvorioDevAdminPanelUrl = "https://admin-dev.example/app/admin/";
        public static string DorvorioProdAdminPanelUrl = "https://admin.product.example/";

        public static string DorvorioCustomerCenterUrl = "https://support.example/servicedesk/customer/portal/1";
        public static string DorvorioDocumentationUrl = "https://support.example/l/cp/documentation";
        public static string DorvorioDotNetVersionHowToPage = "https://support.example/l/cp/dotnet-version";

        public static string DorvorioPrivacyPolicy = "https://www.product.example/privacy-policy";
        public static string DorvorioTermsOfService = "https://www.product.example/terms-of-service";
    }
}
