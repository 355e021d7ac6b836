/*
 * A yes/no filter that starts off and is off whenever false; any finished cloud query counts as
 * run for true, so results apply only while the value is true.
 */
using System;
using Dorvorio.Core.Watchables;
using Dorvorio.Pres.Content;
using Dorvorio.Pres.Utils;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Dorvorio.Core.Filters
{
    public class FilterModelCustom : FilterModel<bool, bool>
    {
        public override FilterType Type => FilterType.Custom;
        
        public FilterModelCustom(FilterSpecs filter, DataTypeContent content)
			: base(false, false, filter, new CloudFilterHandler<bool>(filter), content) { }
        
        protected override bool IsDefaultOrOffValue(bool value) => !value;
        
        protected override bool FixAppliedValueFromCloud(bool value, Guid[] result, bool success) => true;
    }
}
