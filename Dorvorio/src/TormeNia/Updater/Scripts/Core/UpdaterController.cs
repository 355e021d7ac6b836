/*
 * Checks a changelog on the server and, when it lists a higher version than the running player,
 * downloads that version's zip, unpacks it into a "_tempFiles" folder next to the executable and
 * starts the unpacked build. Init must run first: it sets _exePath, builds the blob client in the
 * editor, and sends the request whose response fills _json, which UpdateVersion later reads. The
 * UI is told what happened only through the events. The remaining public methods are for the
 * editor: they read and write the changelog and upload build archives through the blob service.
 */
using Azure.StorageServices;
using BestHTTP;
using TormeNia.Updater.Scripts.ScriptableObjects;
using TormeNia.Updater.Scripts.Serializable;
using Newtonsoft.Json;
using RESTClient;
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace TormeNia.Updater.Scripts.Core
{
  public class UpdaterController : MonoBehaviour
  {
    /// <summary>
    /// Raised once the server version is higher; ClosePanel is raised instead when there is no
    /// newer version or the request fails.
    /// </summary>
    public event Action<ChangeLog> StartUpdate;
    public event Action ClosePanel;
    /// <summary>
    /// Reports progress from 0 to 1: the download fills 0 to 0.8, and the save, unzip and cleanup
    /// steps move it to 0.85, 0.95 and 1.
    /// </summary>
    public event Action<float> ProgressUpdated;
    public event Action DownloadFinished;
    public event Action<ChangeLog> ChangeLogUpdateable;


    public UpdaterConfig Config;
    StorageServiceClient _client;
    BlobService _blobService;
    /// <summary>
    /// Filled only by a successful changelog check; UpdateVersion builds its file names from
    /// CurrentVersion.
    /// </summary>
    ChangeLogJson _json;
    /// <summary>
    /// Folder that holds the player's executable; the temporary folder path is built by appending
    /// "_tempFiles" to this string.
    /// </summary>
    string _exePath;
    string _serverUri;

    public void Init()
    {
      // The access key is for uploading builds from the editor; a player reads the public
      // BaseUrl and neither needs nor holds the key.
      if (Application.isEditor)
      {
        if (string.IsNullOrEmpty(Config.StorageAccount) || string.IsNullOrEmpty(Config.AccessKey)) Debug.LogError("Storage account and access key are required. Enter storage account and access key in Unity Editor");
        // Here _client and _blobService are set in the editor only, so the upload methods also
        // depend on running there.
        _client = StorageServiceClient.Create(Config.StorageAccount, Config.AccessKey, "2017-04-17");
        _blobService = _client.GetBlobService();
      }

      _exePath = Application.dataPath;
      if (Application.platform == RuntimePlatform.OSXPlayer)
      {
        // osx
        _exePath += "/../../";
      }
      else if (Application.platform == RuntimePlatform.WindowsPlayer)
      {
        // windows
        _exePath += "/../";
      }

      // A product executable one folder up marks a build running from inside the unpacked folder,
      // so its files are copied over the parent install.
      if (File.Exists(_exePath + "/../" + Application.productName + ".exe"))
      {
        CopyDirectory(_exePath, _exePath + "/../");
      }

      // delete the Temp dir
      if (Directory.Exists(_exePath + "_tempFiles"))
      {

        Directory.Delete(_exePath + "_tempFiles", true);
      }


      CheckChangelogOnServer();
    }


    /// <summary>
    /// Target paths come from swapping the sourcePath prefix, so "src/a/b.dll" maps to
    /// "dst/a/b.dll"; folders are created before files are copied, and existing files are
    /// overwritten.
    /// </summary>
    void CopyDirectory(string sourcePath, string destinationPath)
    {
      foreach (var dirPath in Directory.GetDirectories(sourcePath, "*", SearchOption.AllDirectories))
      {
        Directory.CreateDirectory(dirPath.Replace(sourcePath, destinationPath));
      }

      foreach (var newPath in Directory.GetFiles(sourcePath, "*.*", SearchOption.AllDirectories))
      {
        File.Copy(newPath, newPath.Replace(sourcePath, destinationPath), true);
      }
    }



    private void CheckChangelogOnServer()
    {
      _serverUri = GetServerUri();

      HTTPRequest request = new HTTPRequest(new Uri(_serverUri + "/changelog.json"));
      request.Callback += OnGotChangeLog;
      request.Send();
    }

    void OnGotChangeLog(HTTPRequest req, HTTPResponse res)
    {
      // Any failure, including an unreachable server, just closes the panel, so the player starts
      // without updating.
      if (res.IsSuccess)
      {
        // successfully got a response from the server
        _json = JsonConvert.DeserializeObject<ChangeLogJson>(res.DataAsText);

        VersionNumber current = new VersionNumber(Application.version);
        VersionNumber compare = new VersionNumber(_json.CurrentVersion);

        // Compares the server's CurrentVersion with Application.version; an equal version counts
        // as up to date.
        if (compare.IsHigherVersion(current))
        {
          var log = new ChangeLog(_json);

          StartUpdate?.Invoke(log);

        }
        else
        {
          ClosePanel?.Invoke();
        }


      }
      else
      {
        // there was an error
        ClosePanel?.Invoke();
      }
    }


    /// <summary>
    /// Builds a fresh client before reading, so it does not depend on Init having run.
    /// </summary>
    public void GetChangeLog()
    {
      _client = StorageServiceClient.Create(Config.StorageAccount, Config.AccessKey, "2017-04-17");
      _blobService = _client.GetBlobService();

      string content = Config.ContainerDev + "/changelog.json";
      StartCoroutine(_blobService.GetJsonBlob<ChangeLogJson>(OnJsonLoadComplete, content));

    }

    public void UploadChangeLog(ChangeLog log)
    {
      // Turns each history entry into strings; dates use the short date format of the current
      // culture.
      var changeLogJson = new ChangeLogJson(log.CurrentVersion.ToString(),
        log.History.Select(x => new ChangeLogItemJson(x.Version.ToString(), x.Comment, x.Date.ToShortDateString())).ToArray());
      string jsonString = JsonConvert.SerializeObject(changeLogJson);
      StartCoroutine(_blobService.PutTextBlob(OnJsonUploadComplete, jsonString, Config.ContainerDev, "changelog.json", "application/json"));

    }

    public void UploadBuild(byte[] buildAsBytes, string fileName)
    {
      var container = Config.ContainerDev;

      Debug.Log("Build Upload Started.");
      StartCoroutine(_blobService.PutBlob(OnBuildUploadComplete, buildAsBytes, container, fileName, "application/zip", Method.PUT));

    }
    void OnBuildUploadComplete(RestResponse response)
    {
      if (response.IsError) Debug.LogError($"Build upload failed with code: {response.StatusCode} and message: {response.ErrorMessage}.");
      else Debug.Log($"Build upload succeeded with code: {response.StatusCode}");

    }

    void OnJsonLoadComplete(IRestResponse<ChangeLogJson> response)
    {
      if (response.IsError) Debug.LogError($"Get ChangeLog json failed with code: {response.StatusCode} and message: {response.ErrorMessage}.");
      else
      {
        // Parses the raw response Content again and wraps it in a ChangeLog for
        // ChangeLogUpdateable listeners.
        var log = new ChangeLog(JsonConvert.DeserializeObject<ChangeLogJson>(response.Content));
        ChangeLogUpdateable?.Invoke(log);
      }
    }

    void OnJsonUploadComplete(RestResponse response)
    {
      if (response.IsError) Debug.LogError($"Json upload failed with code: {response.StatusCode} and message: {response.ErrorMessage}.");
      else Debug.Log($"Json upload succeeded with code: {response.StatusCode}.");

    }

    public string GetServerUri()
    {
      // Joins the strings with no separator, so BaseUrl must end with the path separator the
      // container name needs.
      return Config.BaseUrl + Config.ContainerDev;
    }

    public void StartUpdateVersion()
    {
      // The editor and WebGL have no executable to replace, so the panel is closed without
      // downloading.
      if (Application.isEditor || Application.platform == RuntimePlatform.WebGLPlayer)
      {
        ClosePanel?.Invoke();
        return;
      }

      StartCoroutine(UpdateVersion());
    }

    IEnumerator UpdateVersion()
    {
      //Get Download
      string serverUri = GetServerUri();

      // For product "Game" and version "1.2.0" the requested file is "Game_1.2.0.zip".
      WWW www = new WWW(serverUri + "/" + Application.productName + "_" + _json.CurrentVersion + ".zip");


      do
      {

        yield return new WaitForSeconds(0.1f);
        // Progress is polled every 0.1 s; a download progress of 0.5 is reported as 0.4.
        ProgressUpdated?.Invoke(www.progress * 0.8f);

      } while (!www.isDone);

      // On a download error nothing is written to disk and the panel closes.
      if (!string.IsNullOrEmpty(www.error))
      {
        Debug.LogError($"Update download failed: {www.error}");
        ClosePanel?.Invoke();
        yield break;
      }

      Directory.CreateDirectory(_exePath + "_tempFiles");
      // The zip is saved before unpacking because the lzip call takes file paths.
      File.WriteAllBytes(_exePath + "_tempFiles/" + Application.productName + "_" + _json.CurrentVersion + ".zip", www.bytes);

      ProgressUpdated?.Invoke(0.85f);

      yield return null;
      //UnZip
      lzip.decompress_File(_exePath + "_tempFiles/" + Application.productName + "_" + _json.CurrentVersion + ".zip", _exePath + "_tempFiles", new int[0], null, null, null);

      ProgressUpdated?.Invoke(0.95f);
      yield return null;

      File.Delete(_exePath + "_tempFiles/" + Application.productName + "_" + _json.CurrentVersion + ".zip");


      ProgressUpdated?.Invoke(1f);
      yield return null;
      DownloadFinished?.Invoke();
    }

    public void OnRestartClick()
    {

      // A macOS player is an .app bundle, not an .exe.
      var extension = Application.platform == RuntimePlatform.OSXPlayer ? ".app" : ".exe";
      // Starts the unpacked build from the temporary folder and then quits this player.
      Process.Start(_exePath + "_tempFiles/" + Application.productName + extension);
      Application.Quit();

    }

  }
}
