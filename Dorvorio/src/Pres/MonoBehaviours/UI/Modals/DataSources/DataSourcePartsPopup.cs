/*
 * Fills a popup with a count header and one text block per data set, and prefers to open to the
 * right.
 */
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.DataLayer;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using TMPro;
using UnityEngine;
using Dorvorio.Core.Util;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.DataSources
{
    /// <summary>
    /// Lists the data sets a data source was built from: source, file, owner and description.
    /// </summary>
    public class DataSourcePartsPopup : PopupPanel
    {
        [SerializeField] private TMP_Text _header;
        [SerializeField] private TMP_Text _partsText;

        public void InitParts(IEnumerable<DataSetInfo> parts)
        {
            PreferredAlignment = Alignment.Right;
            var infos = parts.ToArray();
            _header.text = $"Datasets ({infos.Length})";
            // Blank fields are dropped and data sets are separated by an empty line. A set with no
            // file name and no description shows just its source name and its owner line.
            _partsText.text = string.Join("\n\n", infos.Select(i =>
                string.Join("\n", new[] { i.SourceName, i.FileName, $"Owner: {i.GetOwnerName()}", i.Description }
                    .Where(s => !string.IsNullOrWhiteSpace(s)))));
        }

        protected override void SetThemeInherited(IUiStyle style)
        {
            _header.StyleText(TextType.Header3);
            _partsText.StyleText();
        }
    }
}
