using System.Runtime.InteropServices;
using BestHTTP;
using Dorvorio.IO.API;
using Dorvorio.Startup;
using TMPro;
using UnityEngine;

namespace Dorvorio.Pres.Temp.WebGLTest
{
    /// <summary>
    /// Browser test page bridge: the hosting page calls these methods, and results go to the page
    /// console and a text field.
    /// </summary>
    public class WebGlManager : MonoBehaviour
    {

        public TMP_Text messageText;

        public IDorvorioApiClient WebClient;

        
        /// <summary>
        /// Resolved by the WebGL build's linked JavaScript plugin; calling it in the editor or
        /// other platforms throws.
        /// </summary>
        [DllImport("__Internal")]
        private static extern void LogToConsole(string message);

        [DllImport("__Internal")]
        private static extern void Alert(string message);

        void Start()
        {
            LogToConsole("Unity application started successfully.");

            WebClient = new DorvorioApiClient(DorvorioConstants.ProdBaseUrl);
        }
        
        // This method is called by Unity in order to set the tenant id in order for the api-client to work.
        // Otherwise the WebGL client app will get a fresh empty database. For example.
        public void SetTenantId(string tenantId, string tenantName)
        {
            WebClient.SetTenantId(tenantId, tenantName);
        }

        // This method is called by Unity in order for the api-client to be able to get all the user's content.
        public void SetToken(string token)
        {
            WebClient.SetAuthToken(token);
        }

        // This method is called by Unity in order to get Dorvorio ContentType objects by type name.
        // For example CatalogContent, NoteContent, FileMetadataContent etc.
        public void GetContentOfType(string contentType)
        {
            WebClient.GetAllContentOfType(contentType, (req, res) =>
            {
                
                // On failure only the message is shown; the page console gets nothing.
                if (res.IsSuccess)
                {
                    messageText.text = res.DataAsText;

                    LogToConsole(res.DataAsText);
                }
                else
                {
                    messageText.text = res.Message;
                }
            });
        }    
    }
}
