/*
 * Sets its RectTransform's width to the measured width of the input field's current text and
 * refits on every text change. The width is clamped to a min and max range unless the two are
 * equal. Init runs lazily when _rectTr is null, from Awake, OnEnable or Fit, whichever comes
 * first. This makes sure the change listener is added once.
 */
using Dorvorio.Pres.MonoBehaviours.UI.Utility;
using Dorvorio.Pres.Utils;
using JetBrains.Annotations;
using TMPro;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Components.Layouts
{
    public class InputFieldTextFitter : MonoBehaviour
    {
        private RectTransform _rectTr;
        private TMP_InputField _input;
        [Tooltip("Can be null")] [SerializeField] private TMP_Text _text;
        [SerializeField] private float _minWidth;
        [SerializeField] private float _maxWidth;
        
        [UsedImplicitly]
        private void Awake()
        {
            // OnEnable may already have initialized and fitted.
            if (_rectTr != null) return;
            Init();
            Fit();
        }

        private void Init()
        {
            _rectTr = GetComponent<RectTransform>();
            _input = GetComponent<TMP_InputField>();
            _text = _text ?? _input.textComponent;
            
            _input.onValueChanged.AddListener(_ => Fit());
        }
        
        /// <remarks>
        /// Visible in onboarding, so may be set before <see cref="Awake"/> is called
        /// </remarks>
        [UsedImplicitly]
        private void OnEnable()
        {
            if (_rectTr == null) Init();
            Fit();
        }

        private void Fit()
        {
            if (_rectTr == null)
            {
                // Fitter happens after "visible in onboarding"?!, so run init even if disabled
                Init();
            }

            float textWidth = TextSizeMeasurer.MeasureWidth(_text, _input.text);

            // Equal bounds turn clamping off, so the width follows the text. For example, with
            // both at 0 a 250-unit text gives width 250. With min 40 and max 200, the same text
            // gives 200.
            if (Mathf.Abs(_minWidth - _maxWidth) < 0.01f)
            {
                _rectTr.SetDeltaWidth(textWidth);
            }
            else
            {
                _rectTr.SetDeltaWidth(Mathf.Clamp(textWidth, _minWidth, _maxWidth));
            }
        }
    }
}
