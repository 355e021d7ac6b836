/*
 * Carries one attribute row's data: the FilterAttribute, its content type and source, callbacks
 * for adding and deleting the attribute, and mutable view state. The constructor creates a fresh
 * false ViewAttributeParameter and leaves OnAdd, OnDelete and FilterRowId for the caller to set
 * before the row is used.
 */
using System;
using Dorvorio.Core.Watchables;
using Dorvorio.Shared.Models.Internal.Filters;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.FilterEditor
{
    public class AttributeListItemModel
    {
        public readonly FilterAttribute Attribute;
        public Action<AttributeListItemModel> OnAdd;
        public Action<Guid> OnDelete;
        public readonly string FilterContentType;
        public bool IsEditMode { get; set; }
        public bool NewDataType { get; set; }
        public BoolWatchable ViewAttributeParameter { get; set; }
        public Guid FilterRowId { get; set; }
        public string AttributeSource = string.Empty;

        public AttributeListItemModel(FilterAttribute attribute, string filterContentType, string source,
            bool newDataType = false)
        {
            Attribute = attribute;
            NewDataType = newDataType;
            ViewAttributeParameter = new BoolWatchable(false);
            FilterContentType = filterContentType;
            IsEditMode = false;
            AttributeSource = source;
        }
    }
}
