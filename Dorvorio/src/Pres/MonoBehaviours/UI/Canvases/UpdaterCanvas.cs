/*
 * Hosts the updater panel. Init finds the scene's UpdaterController and initializes it, hooks
 * closing to both the controller's ClosePanel event and the close button, moves the canvas to the
 * front, and themes the panel. Closing removes both hooks, closes the panel and destroys this
 * canvas's GameObject.
 */
using System;
using Dorvorio.Pres.Utils;
using TormeNia.Updater.Scripts.Core;
using TormeNia.Updater.Scripts.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Canvases
{
    public class UpdaterCanvas : MonoBehaviour
    {
        public Button CloseCanvasButton = null;
        public UpdatePanelUi UpdaterUiPanel;
        private UpdaterController _controller;

        public void Init()
        {
            // The canvas starts fully transparent while its GameObject stays active.
            GetComponent<CanvasGroup>().alpha = 0;
            // FindObjectOfType returns null when no active UpdaterController exists, so one must
            // be in the scene before Init.
            _controller = FindObjectOfType<UpdaterController>();
            _controller.Init();
            SubscribeEvents();
            transform.SetAsLastSibling(); // to make it render on top

            StyleUpdaterPanel(Startup.ApplicationSettings.Theme.UiStyle);
        }

        private void StyleUpdaterPanel(Theme.IUiStyle style)
        {
            CloseCanvasButton.StyleSelectable(style, DropdownStyle.Regular);
            UpdaterUiPanel.BackgroundImage.color = style.UiLight;


            // The update, progress and restart sections share the dark window fill, and only the
            // update section's image is set to sliced drawing.
            UpdaterUiPanel.UpdateGameObject.GetComponent<Image>().color = style.UiDark;
            UpdaterUiPanel.UpdateGameObject.GetComponent<Image>().sprite = style.UiElements.FreeWindowFill;
            UpdaterUiPanel.UpdateGameObject.GetComponent<Image>().type = Image.Type.Sliced;
            UpdaterUiPanel.ProgressGameObject.GetComponent<Image>().color = style.UiDark;
            UpdaterUiPanel.ProgressGameObject.GetComponent<Image>().sprite = style.UiElements.FreeWindowFill;
            UpdaterUiPanel.RestartGameObject.GetComponent<Image>().color = style.UiDark;
            UpdaterUiPanel.RestartGameObject.GetComponent<Image>().sprite = style.UiElements.FreeWindowFill;

            // GetComponentsInChildren without includeInactive skips inactive children, so only
            // texts and buttons active at styling time are themed.
            foreach (var text in UpdaterUiPanel.UpdateGameObject.transform.GetComponentsInChildren<Text>()) { text.StyleTextKeepSize(); }
            foreach (var button in UpdaterUiPanel.UpdateGameObject.transform.GetComponentsInChildren<Button>())
            {
                button.SetSelectableColors(SelectableStyle.Standard);
                button.SetSelectableFontFromTheme(style);
                button.SetSelectableFontColor(style.UiMainFontColor);
                button.SetButtonSprite();
            }

            foreach (var text in UpdaterUiPanel.ChangelogText.transform.GetComponentsInChildren<Text>()) { text.StyleTextKeepSize(); }
            
            foreach (var text in UpdaterUiPanel.RestartGameObject.transform.GetComponentsInChildren<Text>()) { text.StyleTextKeepSize(); }
            foreach (var button in UpdaterUiPanel.RestartGameObject.transform.GetComponentsInChildren<Button>())
            {
                button.SetSelectableColors(SelectableStyle.Standard);
                button.SetSelectableFontFromTheme(style);
                button.SetSelectableFontColor(style.UiMainFontColor);
                button.SetButtonSprite();
            }

            UpdaterUiPanel.ProgressBG.color = style.UiActivePrimary;
        }

        private void SubscribeEvents()
        {
            _controller.ClosePanel += ClosePanel;
            CloseCanvasButton.onClick.AddListener(ClosePanel);
        }

        private void UnsubscribeEvents()
        {
            _controller.ClosePanel -= ClosePanel;
            CloseCanvasButton.onClick.RemoveAllListeners();
        }

        private void ClosePanel()
        {
            // Unsubscribing first stops later controller events and clicks from reaching this
            // handler. RemoveAllListeners clears every listener on the button, not just this one.
            UnsubscribeEvents();
            // Unity's overloaded null check also catches a panel that has already been destroyed.
            if (UpdaterUiPanel != null)
                UpdaterUiPanel.ClosePanel();


            // Destroy takes effect at the end of the current frame.
            Destroy(transform.gameObject);
        }

    }
}
