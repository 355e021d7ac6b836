/*
 * Binds a pair of toggles, one for the true side and one for the false side, to a boolean filter
 * model through the FilterController base. Each toggle reports every change through OnChanged, and
 * a model reset clears both toggles. The labels are read from the model one frame after init, once
 * Model can be cast to BooleanFilterModel. Value() reads the toggles back as a BooleanToggle pair,
 * so both-on and both-off are states the filter can hold.
 */
using System;
using Dorvorio.Core.Filters;
using UnityEngine;
using UnityEngine.UI;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Input;
using Dorvorio.Startup;
using TMPro;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.FiltersPanel.FilterControllers
{
    public class BooleanFilterController : FilterController<BooleanToggle, BooleanToggle>
    {
        protected override Action OnChanged { get; set; }

        [SerializeField] private Toggle _trueToggle;
        [SerializeField] private Toggle _falseToggle;
        [SerializeField] private Image _trueIcon;
        [SerializeField] private Image _falseIcon;
        [SerializeField] private TMP_Text _trueLabel;
        [SerializeField] private TMP_Text _falseLabel;

        private bool ValuesAreEqual => _trueToggle.isOn == _falseToggle.isOn;

        protected override void InitController()
        {
            // The toggle's bool argument is discarded; only the change notification is passed on
            // to OnChanged.
            _trueToggle.onValueChanged.AddListener(
                (_) =>
                {
                    OnChanged?.Invoke();
                });

            _falseToggle.onValueChanged.AddListener((_) => OnChanged?.Invoke());

            // Model resets clear both toggles and restyle them through SetBothInactive.
            FilterModel.OnReset += SetBothInactive;
            
            // Label setup is deferred through InputHandler with a delay argument of 1, and the
            // cast expects Model to be a BooleanFilterModel.
            InputHandler.Instance.CallNextFrame(() =>
            {
                var realModel = Model as BooleanFilterModel;
                    
                SetLabels(realModel.TrueLabel, realModel.FalseLabel);
            }, 1);
        }

        private void SetLabels(string trueLabel, string falseLabel)
        {
            // Text labels replace the icons: both icons are hidden and both labels shown before
            // the texts are written.
            _trueIcon.gameObject.SetActive(false);
            _falseIcon.gameObject.SetActive(false);
            _trueLabel.gameObject.SetActive(true);
            _falseLabel.gameObject.SetActive(true);
            _trueLabel.text = trueLabel;
            _falseLabel.text = falseLabel;
        }

        protected override void SetThemeInherited(IUiStyle style)
        {
            _trueToggle.StyleIconToggle(style);
            _falseToggle.StyleIconToggle(style);
        }

        /// <summary>
        /// Skips the update when the value and the toggles are each undecided; both toggles
        /// are driven.
        /// </summary>
        protected override void SetControllerValue(BooleanToggle value)
        {
            // Example: value (false, false) while both toggles are off returns here; value (true,
            // false) with both toggles off switches only the true toggle on.
            if (value.True == value.False && _trueToggle.isOn == _falseToggle.isOn)
                return;
            
            // Setting isOn on a Unity Toggle raises onValueChanged when the state actually
            // changes, so each of these assignments can fire OnChanged through the listeners added
            // in InitController.
            _trueToggle.isOn = value.True;
            _falseToggle.isOn = value.False;
        }

        /// <summary>
        /// Reports the state of both toggles.
        /// </summary>
        protected override BooleanToggle Value()
        {
            return new(_trueToggle.isOn, _falseToggle.isOn);
        }

        /// <summary>
        /// Clears both toggles on model reset and reapplies toggle styling.
        /// </summary>
        private void SetBothInactive()
        {
            _trueToggle.isOn = false;
            _falseToggle.isOn = false;
            // The style is read from the current application theme rather than passed in.
            SetThemeInherited(ApplicationSettings.Theme.UiStyle);
        }
    }
}
