/*
 * Shows startup progress by listening to SceneInitBase's static OnStepStarted event from Init
 * until OnDestroy. Each step replaces the step text and the progress bar value. The header is set
 * from outside through UpdateLoadingHeaderText.
 */
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Startup;
using JetBrains.Annotations;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.LoadingScreen
{
    /// <summary>
    /// Loading panel shown after sign-in: a header, the startup step under way and its progress.
    /// </summary>
    public class LoadingScreenUi : MonoBehaviour
    {
        [SerializeField] private TMP_Text _headerText;
        [SerializeField] private TMP_Text _stepText;
        [SerializeField] private Slider _progressBar;

        public void Init()
        {
            // The step text and the bar are reset so nothing from an earlier load is shown.
            _stepText.text = "";
            _progressBar.value = 0;
            // The event is static, so this subscription outlives the object unless OnDestroy
            // removes it.
            SceneInitBase.OnStepStarted += ShowStep;
        }

        public void SetTheme(IUiStyle style)
        {
            _headerText.StyleText(TextType.Header3);
            _stepText.StyleText(TextType.Regular);
            _progressBar.targetGraphic.color = style.UiActivePrimary;
        }

        public void UpdateLoadingHeaderText(string text)
        {
            _headerText.text = text;
        }

        private void ShowStep(string text, float progress)
        {
            _stepText.text = text;
            // The slider clamps the value to its min and max range.
            _progressBar.value = progress;
        }

        /// <summary>
        /// Unity calls OnDestroy by its message name, so the attribute keeps the method from being
        /// reported as unused.
        /// </summary>
        [UsedImplicitly]
        private void OnDestroy()
        {
            SceneInitBase.OnStepStarted -= ShowStep;
        }
    }
}
