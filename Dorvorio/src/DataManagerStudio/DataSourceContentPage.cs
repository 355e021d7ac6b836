/*
 * Runs the data-sources page: a button that fetches sources through DataSourceTools, a list of
 * fetched sources, and a form that creates a new source. Init must run before any element is
 * added, because it creates the backing list, wires the buttons and fills the data-type dropdown.
 * Fetched sources arrive through AddDataSourceElement, which shows each ContentId once.
 * CreateDataSource checks the form, builds a DataSource from the generated GUID and the typed
 * text, and hands it to DataSourceTools for upload.
 */
using System;
using System.Linq;
using BestHTTP;
using Dorvorio.Core.DataLayer;
using Dorvorio.Pres.Utils;
using Dorvorio.Shared.Models.Internal.DataManagement;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;

using Dorvorio.Core;
using Newtonsoft.Json;

namespace Dorvorio.DataManagerStudio
{
    public class DataSourceContentPage : MonoBehaviour
    {
        public Button GetDataSourcesButton;
        public Button AddDataSourceButton;
    
        [Space]
        public Transform DataSourcesList;
        public DataSourceElement DataSourceListObject;

        [Space]
        public TMP_Text GuidText;
        public Button RefreshGuidButton;
        public TMP_InputField NameInput;
        public TMP_Dropdown DataTypeDropdown;
        public TMP_InputField SourceInput;
        public TMP_InputField DescriptionInput;
        public Button CreateButton;

        /// <summary>
        /// Tracks the sources already shown so that repeated fetches can be checked by ContentId.
        /// </summary>
        private List<DataSource> _dataSources;
        /// <summary>
        /// Holds the last data type chosen in the dropdown.
        /// </summary>
        private DataType _dataType;

        public void Init()
        {
            GetDataSourcesButton.onClick.AddListener(DataManagerStudio.Instance.DataSourceTools.GetDataSources);
            _dataSources = new List<DataSource>();

            RefreshGuid();
            RefreshGuidButton.onClick.AddListener(RefreshGuid);
            
            CreateButton.onClick.AddListener(CreateDataSource);
            
            // The labels are the enum names, so UpdateDataType can parse a selected label back
            // into a DataType.
            DataType[] options = { DataType.Particle, DataType.Image, DataType.Continuous, DataType.Tabular, DataType.Generic};
            
            ComponentStyling.SetOptions(DataTypeDropdown, options.Select(x => x.ToString()));
            DataTypeDropdown.onValueChanged.AddListener(UpdateDataType);
        }

        public void AddDataSourceElement(DataSource dataSource)
        {
            // A source whose ContentId is already listed is ignored, so pressing Get twice adds no
            // duplicate rows.
            if (_dataSources.Any(x => x.ContentId.Equals(dataSource.ContentId))) return;
            
            _dataSources.Add(dataSource);
            Instantiate(DataSourceListObject, DataSourcesList).Init(dataSource);
        }

        public void CreateDataSource()
        {
            // All four text fields must be non-empty; a field holding only spaces still passes
            // this check.
            if (GuidText.text.Equals(string.Empty) || NameInput.text.Equals(string.Empty) ||
                SourceInput.text.Equals(string.Empty) || DescriptionInput.text.Equals(string.Empty))
            {
                DataManagerStudio.Instance.WriteToLog("Error: All parameters needs to be filled in before DataSource can be created.");
                return;
            }

            // GuidText is filled by RefreshGuid, so it normally holds a parseable GUID; the
            // creation time is local now.
            var newDataSource = new DataSource(Guid.Parse(GuidText.text), NameInput.text, DescriptionInput.text, DateTime.Now);
            
            DataManagerStudio.Instance.DataSourceTools.CreateDataSource(newDataSource);
        }
        
        private void RefreshGuid()
        {
            var id = Guid.NewGuid();
            GuidText.text = id.ToString();
        }

        private void UpdateDataType(int i)
        {
            // If the label does not parse, TryParse sets dataType to the enum's default value, and
            // that is what gets stored.
            var type = Enum.TryParse(DataTypeDropdown.options[i].text, out DataType dataType);
            _dataType = dataType;
        }
    }
}
