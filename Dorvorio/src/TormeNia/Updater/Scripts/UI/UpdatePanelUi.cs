using TormeNia.Updater.Scripts.Core;
using UnityEngine;
using UnityEngine.UI;

namespace TormeNia.Updater.Scripts.UI
{
  /// <summary>
  /// The updater's panel: when the controller finds a newer version it shows the change log with
  /// an update button, then the download progress, then a restart button. The canvas stays
  /// transparent until there is an update to offer.
  /// </summary>
  public class UpdatePanelUi : MonoBehaviour
  {
    public Image BackgroundImage;
    public GameObject UpdateGameObject;
    public GameObject ProgressGameObject;
    public GameObject RestartGameObject;
    public Text ChangelogText;
    public Image ProgressBG;
    public Image ProgressFill;
    public Button UpdateButton;
    public Button RestartButton;

    private UpdaterController _controller;

    private void Start()
    {
      _controller = FindObjectOfType<UpdaterController>();
      UpdateGameObject.SetActive(false);
      ProgressGameObject.SetActive(false);
      RestartGameObject.SetActive(false);
      if (_controller == null) return;

      _controller.StartUpdate += ShowUpdate;
      _controller.ProgressUpdated += ShowProgress;
      _controller.DownloadFinished += ShowRestart;
      UpdateButton.onClick.AddListener(StartUpdate);
      RestartButton.onClick.AddListener(_controller.OnRestartClick);
    }

    private void ShowUpdate(ChangeLog log)
    {
      var canvasGroup = GetComponentInParent<CanvasGroup>();
      if (canvasGroup) canvasGroup.alpha = 1;
      ChangelogText.text = log.ToString();
      UpdateGameObject.SetActive(true);
    }

    private void StartUpdate()
    {
      UpdateGameObject.SetActive(false);
      ShowProgress(0f);
      _controller.StartUpdateVersion();
    }

    private void ShowProgress(float progress)
    {
      ProgressGameObject.SetActive(true);
      ProgressFill.rectTransform.anchorMax = new Vector2(Mathf.Clamp01(progress), 1f);
    }

    private void ShowRestart()
    {
      ProgressGameObject.SetActive(false);
      RestartGameObject.SetActive(true);
    }

    /// <summary>
    /// Stops following the controller, which outlives the panel.
    /// </summary>
    public void ClosePanel()
    {
      if (_controller == null) return;
      _controller.StartUpdate -= ShowUpdate;
      _controller.ProgressUpdated -= ShowProgress;
      _controller.DownloadFinished -= ShowRestart;
    }
  }
}
