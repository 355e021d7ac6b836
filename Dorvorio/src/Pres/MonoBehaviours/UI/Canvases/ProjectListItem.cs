/*
 * Fills one row of the collaborators' project list with five text values, and styles those texts
 * and the row's button.
 */
using Dorvorio.Pres.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Canvases
{
    /// <summary>
    /// Item in project list for collaborators.
    /// </summary>
    public class ProjectListItem : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _name;
        [SerializeField] private TextMeshProUGUI _lastEdit;
        [SerializeField] private TextMeshProUGUI _type;
        [SerializeField] private TextMeshProUGUI _author;
        [SerializeField] private TextMeshProUGUI _collabs;
        /// <summary>
        /// Looked up with GetComponent on every access, so the row's GameObject must carry a
        /// Button.
        /// </summary>
        private Button Button => GetComponent<Button>();

        public void Init(string projectName, string lastEdit, string type, string author, string collabs)
        {
            _name.text = projectName;
            _lastEdit.text = lastEdit;
            _type.text = type;
            _author.text = author;
            _collabs.text = collabs;
        }

        public void SetTheme(Theme.IUiStyle style)
        {
            foreach (var t in new[] {_name, _lastEdit, _type, _author, _collabs})
            {
                // All five fields get the same text styling at a fixed custom size of 12.
                t.StyleTextCustomSize(12);
            }

            Button.SetSelectableColors(SelectableStyle.Standard);
        }
    }
}
