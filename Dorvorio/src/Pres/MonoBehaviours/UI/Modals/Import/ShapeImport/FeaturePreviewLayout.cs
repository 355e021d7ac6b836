/*
 * Table layout that shows one row per feature import model at a fixed row height of 42. It keeps
 * the list it was initialised with so callers can read it back.
 */
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Import;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils.Collections;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.Import.ShapeImport
{
    public class FeaturePreviewLayout :AbstractTableViewLayout<FeatureImportModel,FeaturePreviewUi>
    {
        private List<FeatureImportModel> _currentFeatureImportModel;

        public void InitLayout(IEnumerable<FeatureImportModel> data)
        {
            // GetFeatureImportModels returns this same list instance. SetLayout gets the original
            // sequence, so that sequence is enumerated a second time.
            _currentFeatureImportModel = data.ToList();
            SetLayout(data);
        }

        public void SetTheme(IUiStyle style)
        {
            StyleTableView(style);
        }

        public List<FeatureImportModel> GetFeatureImportModels()
        {
            return _currentFeatureImportModel;
        }

        protected override float GetRowHeight(int index)
        {
            return 42;
        }
    }
}
