/*
 * A single row in the data-sources list; Init copies the source's name and description into the
 * text fields, and none of the three buttons gets a listener in this class.
 */
using Dorvorio.Core.DataLayer;
using Dorvorio.Pres.Utils;
using TMPro;
using UnityEngine.UI;

namespace Dorvorio.DataManagerStudio
{
    using UnityEngine;
    
    public class DataSourceElement : MonoBehaviour
    {
        public TextMeshProUGUI NameText;
        public TextMeshProUGUI DescriptionText;
        public Button ShowSourcesButton;
        public Button UpdateButton;
        public Button DeleteButton;

        public void Init(DataSource source)
        {
            NameText.text = source.Name;
            DescriptionText.text = source.Description;
        }
    }
}
