/*
 * Holds the low, base and high values of one parameter phase in three text fields. SetInputValues
 * writes them with FormatComma at the given number of decimals, GetPhase reads them back through
 * ProspectCaseInput.ParseInput, and SetTheme styles all three.
 */
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Shared.Models.NPD.Prospect;
using TMPro;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.ProspectData
{
    public class ProspectDataParameterInput : MonoBehaviour
    {
        public TMP_InputField Low;
        public TMP_InputField Base;
        public TMP_InputField High;

        public void SetInputValues(ProspectParameters.Phase phase, int decimals = 2)
        {
            Low.text = phase.Low.FormatComma(decimals);
            Base.text = phase.Base.FormatComma(decimals);
            High.text = phase.High.FormatComma(decimals);
        }

        /// <summary>
        /// Reading uses the case input's parser, so a value survives a round trip only as far as
        /// ParseInput accepts FormatComma's output.
        /// </summary>
        public ProspectParameters.Phase GetPhase()
        {
            return new ProspectParameters.Phase
            {
                Low = ProspectCaseInput.ParseInput(Low),
                Base = ProspectCaseInput.ParseInput(Base),
                High = ProspectCaseInput.ParseInput(High)
            };
        }

        public void SetTheme(IUiStyle style)
        {
            Low.StyleInputField(style);
            Base.StyleInputField(style);
            High.StyleInputField(style);
        }
    }
}
