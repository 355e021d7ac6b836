/*
 * Runs the studio's main screen: a login panel, a data-sources page, five content pages made from
 * one prefab, a loading bar and a timestamped text log. Start shows the login panel and wires the
 * login button. Init then takes the web client from the DataManagerStudio singleton, subscribes to
 * its login and profile-image events, and creates the pages. A successful login writes to the log,
 * asks for the profile image and hides the panel. The image arrives later through SetUserImage,
 * and UpdateContentTransform picks which single page is visible.
 */
using BestHTTP;
using Dorvorio.Core.DataLayer;
using Dorvorio.IO.API;
using Dorvorio.Models.API.Content;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.Utils;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using Logger = Dorvorio.Core.Logger;
using Object = UnityEngine.Object;

namespace Dorvorio.DataManagerStudio
{
    public class DataManagerStudioCanvas : MonoBehaviour
    {
        public System.Action<Pres.Theme.IUiStyle> OnSetTheme;
        
        [Header("Login:")]
        public Transform LoginContent;
        public Image LoginContentBg;
        public Image LoginBgLogo;
        public InputField TenantName;
        public InputField TenantId;
        public InputField Username;
        public InputField Password;
        public Button LoginBtn;
        public Text LoginStatusText;
        /// <summary>
        /// Found in Init on the first child of LoginContent, so that the tabber's submit also
        /// triggers Login.
        /// </summary>
        private SelectableTabber _selectableTabber;
    
        [Header("User info:")] public Image UserProfileImage;
        public ContentPagePrefab ContentPagePrefab;
        /// <summary>
        /// These page properties stay null until Init instantiates them, and UpdateContentTransform
        /// dereferences all of them.
        /// </summary>
        public ContentPagePrefab           Prospects         { get; private set; }
        public ContentPagePrefab Wellpaths         { get; private set; }
        public ContentPagePrefab           Cpi               { get; private set; }
        public ContentPagePrefab           Cuttings          { get; private set; }
        public ContentPagePrefab           Plays             { get; private set; }

        [Header("Content:")]
        public Transform ContentPageRoot;
        public DataSourceContentPage DataSources;
    
        [Header("Loading bar:")]
        public TMPro.TMP_Text LoadingText;
        public Slider LoadingSlider;
    
        [Header("Output Log:")]
        public Button ClearLogButton;
        
        public TMPro.TMP_Text LogText;

        /// <summary>
        /// Set only in Init, so Login and OnLoginComplete rely on Init having run first.
        /// </summary>
        private IDorvorioApiClient _client;

        public void Start()
        {
            // The panel may be left inactive in the scene, so it is forced visible before anyone
            // has logged in.
            if (!LoginContent.gameObject.activeSelf) LoginContent.gameObject.SetActive(true);
            LoginStatusText.text = "";
            LogText.text = "";
            LoginBtn.onClick.AddListener(Login);
            ResetLoadingBar();
        }

        public void Init()
        {
            _client = DataManagerStudio.Instance.WebClient;
            _client.OnLoginError += SetLoginStatusText;
            _client.OnLoginSuccess += OnLoginComplete;
            _client.OnUserImageDownloaded += SetUserImage;
            // GetChild(0) requires LoginContent to have at least one child, and that child must
            // carry a SelectableTabber or the next line throws.
            _selectableTabber = LoginContent.GetChild(0).GetComponent<SelectableTabber>();
            _selectableTabber.OnSubmit += Login;
            ClearLogButton.onClick.AddListener(ClearLog);

            DataSources.Init();
            
            // Each page is a separate instance of the same prefab under ContentPageRoot, and is
            // told its content-type name and the tool object that serves it.
            Prospects = Instantiate(ContentPagePrefab, ContentPageRoot);
            Prospects.Init("Prospect", DataManagerStudio.Instance.ProspectTools);
            
            Wellpaths = Instantiate(ContentPagePrefab, ContentPageRoot);
            Wellpaths.Init("Wellpath", DataManagerStudio.Instance.WellpathTools);
            
            Cuttings = Instantiate(ContentPagePrefab, ContentPageRoot);
            Cuttings.Init("Cuttings", DataManagerStudio.Instance.CuttingsTools);
            
            Plays = Instantiate(ContentPagePrefab, ContentPageRoot);
            Plays.Init("NpdPublishedPlaysRaw", DataManagerStudio.Instance.PublishedPlaysTools);
            
            Cpi = Instantiate(ContentPagePrefab, ContentPageRoot);
            Cpi.Init("Cpi", DataManagerStudio.Instance.CpiLogTools);
            
            // Option 0 hides the five pages just created and leaves only DataSources visible.
            UpdateContentTransform(0); //starting at DataSources
        }

        public void Login()
        {
            _client.Login(Username.text, Password.text, TenantName.text, TenantId.text);
        }

        /// <summary>
        /// Raised by the client; hiding the login panel here reveals the content behind it only
        /// after the server accepts the credentials.
        /// </summary>
        private void OnLoginComplete()
        {
            WriteToLog("Login successful.");
            _client.GetUserProfileImage();
            LoginContent.gameObject.SetActive(false);
        }
    
        public void SetLoginStatusText(string statusText)
        {
            LoginStatusText.text = statusText;
        }
    
        /// <summary>
        /// Receives the raw image bytes that the client downloads after login, and turns them into
        /// a texture and then a sprite for the profile image.
        /// </summary>
        public void SetUserImage(byte[] bytes)
        {
            var texture = ImageUtils.LoadTextureFromBytes(bytes);
            UserProfileImage.sprite = GameObjectExtensions.GetSprite(texture);
        }
        
        /// <summary>
        /// Maps option to a page: 0 DataSources, 1 Prospects, 2 Wellpaths, 3 Cpi, 4 Cuttings, 5
        /// Plays. Each branch turns on only its page and turns off the other five, and any other
        /// value changes nothing.
        /// </summary>
        public void UpdateContentTransform(int option)
        {
            // DataSources
            if (option.Equals(0))
            {
                DataSources.gameObject.SetActive(true);
                Prospects.gameObject.SetActive(false);
                Wellpaths.gameObject.SetActive(false);
                Cpi.gameObject.SetActive(false);
                Cuttings.gameObject.SetActive(false);
                Plays.gameObject.SetActive(false);
            }

            // Prospects
            if (option.Equals(1))
            {
                DataSources.gameObject.SetActive(false);
                Prospects.gameObject.SetActive(true);
                Wellpaths.gameObject.SetActive(false);
                Cpi.gameObject.SetActive(false);
                Cuttings.gameObject.SetActive(false);
                Plays.gameObject.SetActive(false);
            }

            // Wellpaths
            if (option.Equals(2))
            {
                DataSources.gameObject.SetActive(false);
                Prospects.gameObject.SetActive(false);
                Wellpaths.gameObject.SetActive(true);
                Cpi.gameObject.SetActive(false);
                Cuttings.gameObject.SetActive(false);
                Plays.gameObject.SetActive(false);
            }

            // CPI Logs
            if (option.Equals(3))
            {
                DataSources.gameObject.SetActive(false);
                Prospects.gameObject.SetActive(false);
                Wellpaths.gameObject.SetActive(false);
                Cpi.gameObject.SetActive(true);
                Cuttings.gameObject.SetActive(false);
                Plays.gameObject.SetActive(false);
            }

            // Cuttings
            if (option.Equals(4))
            {
                DataSources.gameObject.SetActive(false);
                Prospects.gameObject.SetActive(false);
                Wellpaths.gameObject.SetActive(false);
                Cpi.gameObject.SetActive(false);
                Cuttings.gameObject.SetActive(true);
                Plays.gameObject.SetActive(false);
            }
            
            // Published plays
            if (option.Equals(5))
            {
                DataSources.gameObject.SetActive(false);
                Prospects.gameObject.SetActive(false);
                Wellpaths.gameObject.SetActive(false);
                Cpi.gameObject.SetActive(false);
                Cuttings.gameObject.SetActive(false);
                Plays.gameObject.SetActive(true);
            }
        }
    
        public void ResetLoadingBar()
        {
            LoadingSlider.value = 0f;
            LoadingText.text = "";
        }
    
        /// <summary>
        /// Sets the slider to a 0–100 percentage; for example 3 of 12 gives 3 / 12 * 100 = 25 and
        /// the text "3 of 12". With maxValue 0 the float division gives infinity or NaN instead of
        /// throwing.
        /// </summary>
        public void UpdateLoadingBar(int currentValue, int maxValue)
        {
            var percentage = (float)currentValue / maxValue * 100;
            LoadingText.text = $"{currentValue} of {maxValue}";
            LoadingSlider.value = percentage;
        }
    
        public void WriteToLog(string text)
        {
            // Appends one line per call with local date and time, so the log grows until ClearLog
            // empties it.
            LogText.text += $"{System.DateTime.Now}: {text}\n";
        }

        public void ClearLog()
        {
            LogText.text = "";
        }
    }
}
