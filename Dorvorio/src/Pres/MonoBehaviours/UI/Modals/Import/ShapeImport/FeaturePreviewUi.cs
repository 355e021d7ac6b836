/*
 * Binds a table row to a FeatureImportModel and keeps the two in step. InitBase wires the input
 * and the toggle once, to write into whichever model is current. Init unhooks the previous model,
 * subscribes to the new model's values and its loader, and then draws. Edits flow from the UI to
 * the model through the listeners, and model changes flow back through RefreshValues and
 * RefreshStatus, which set the controls without notify so no loop forms. BindLoader moves the
 * IsLoading subscription whenever the model's loader is swapped.
 */
using Dorvorio.Core.Import;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Startup;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.Import.ShapeImport
{
    /// <summary>
    /// One feature in the import preview: its name (editable while the preview is editable),
    /// whether it is included, and its state: an error, or once uploading, whether its upload is
    /// running, done or failed.
    /// </summary>
    public class FeaturePreviewUi : TableViewRow<FeatureImportModel>
    {
        [SerializeField] private TMP_InputField _nameInput;
        [SerializeField] private Toggle _includeToggle;
        [SerializeField] private TMP_Text _statusText;

        private FeatureImportModel _model;
        private FeatureImportLoader _loader;

        public override void InitBase()
        {
            // The name is written when editing ends, not on each keystroke. The null checks cover
            // input that arrives before the first Init.
            _nameInput.onEndEdit.AddListener(text =>
            {
                if (_model != null) _model.Name.Value = text;
            });
            _includeToggle.onValueChanged.AddListener(include =>
            {
                if (_model != null) _model.Include.Value = include;
            });
        }

        public override void Init(FeatureImportModel data)
        {
            // Unbinds before replacing _model, so a reused row stops reacting to the model it
            // showed before.
            Unbind();
            _model = data;

            _model.Name.OnValueChanged += RefreshValues;
            _model.Include.OnValueChanged += RefreshValues;
            _model.Error.OnValueChanged += RefreshStatus;
            _model.PreviewState.OnValueChanged += RefreshValues;
            _model.Loader.OnChanged += BindLoader;
            // Binds the current loader right away instead of waiting for OnChanged.
            BindLoader(_model.Loader.Value);

            RefreshValues();
            SetTheme(ApplicationSettings.Theme.UiStyle);
        }

        public override void SetTheme(IUiStyle style)
        {
            _nameInput.StyleInputField(style);
            _includeToggle.StyleToggle(style);
            _statusText.StyleText(TextType.SmallLabel);
        }

        private void RefreshValues()
        {
            // Set without notify so the InitBase listeners don't fire and write the same values
            // back.
            _nameInput.SetTextWithoutNotify(_model.Name.Value);
            _includeToggle.SetIsOnWithoutNotify(_model.Include.Value);
            var editable = _model.PreviewState.Value == PreviewState.Editable;
            _nameInput.interactable = editable;
            // Inclusion can be changed only while the preview is editable and the feature is
            // valid.
            _includeToggle.interactable = editable && _model.IsValid;
            RefreshStatus();
        }

        private void RefreshStatus()
        {
            string status;
            // Error text beats upload state; with no loader the text is empty, otherwise it shows
            // running, done or failed. Example: an error is set while the loader is still loading,
            // and the error is shown.
            if (!string.IsNullOrEmpty(_model.Error.Value)) status = _model.Error.Value;
            else if (_loader == null) status = string.Empty;
            else if (_loader.IsLoading) status = "Uploading…";
            else status = _loader.FinishedSuccessfully ? "Uploaded" : "Failed";
            _statusText.text = status;
        }

        private void BindLoader(FeatureImportLoader loader)
        {
            // The old loader is unhooked first so only one loader drives the status.
            if (_loader != null) _loader.IsLoading.OnValueChanged -= RefreshStatus;
            _loader = loader;
            if (_loader != null) _loader.IsLoading.OnValueChanged += RefreshStatus;
            RefreshStatus();
        }

        private void Unbind()
        {
            if (_model == null) return;
            _model.Name.OnValueChanged -= RefreshValues;
            _model.Include.OnValueChanged -= RefreshValues;
            _model.Error.OnValueChanged -= RefreshStatus;
            _model.PreviewState.OnValueChanged -= RefreshValues;
            _model.Loader.OnChanged -= BindLoader;
            // Drops the loader hook. The status is redrawn while _model still points to the old
            // model.
            BindLoader(null);
        }
    }
}
