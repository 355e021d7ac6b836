/*
 * Wraps one filter definition as a live, typed filter. It holds the current value, the value last
 * confirmed by the cloud and the allowed options, and keeps watchable flags for active, loading,
 * default and resettable in step. A change of value or of active state flows through OnChanged
 * into HandleValueChange or OnActiveChanged. These either ask the CloudFilterHandler to run a
 * query or reset the filter in FilterManager. The handler's answer returns through
 * OnCloudFilterFinished, which applies it only if it still matches the current value and otherwise
 * rolls the value back. Subclasses supply the default/off test and may restrict values, validate
 * options and adjust returned values.
 */
using System;
using System.Collections.Generic;
using Dorvorio.Core.Managers.ContentManagers;
using Dorvorio.Core.PermissionHandling;
using Dorvorio.Core.Watchables;
using Dorvorio.Pres.Content;
using Dorvorio.Shared.Models.Internal.DataManagement;
using UnityEngine;

namespace Dorvorio.Core.Filters
{
    public abstract class FilterModel<TOptionsModel, TValue> : IFilterModel, IPermissionObject, IEquatable<FilterModel<TOptionsModel, TValue>>, IDisposable
    {
        private readonly IFilterBase _filter;
        private readonly DataTypeContent _content;

        /// <summary>
        /// Backing field for CurrentValue; the constructor writes it directly so no change events
        /// fire before the listeners are wired.
        /// </summary>
        private TValue _currentValue;
        private Action<TValue> _onValueChanged;
        
        private readonly CloudFilterHandler<TValue> _filterHandler;
        
        /// <summary>
        /// Raised with (value, isActive) both when the value changes and when IsActive flips;
        /// HandleValueChange and the OnValueChanged forwarder are attached to it.
        /// </summary>
        public event Action<TValue, bool> OnChanged;
        public Action OnReset;
        public Action OnValueChanged { get; set; }
        public Action OnOptionsChanged;
        
        public abstract FilterType Type { get; }

        #region IFilter Properties

        public FilterVersion Version => _filter.Version;
        public string Name => _filter.Name;
        public string Description => _filter.Description;
        public Guid Id => _filter.ContentId;
        public DataType DataType => _filter.DataType;
        public List<string> ContentTypes => _filter.ContentTypes;
        public FilterCollection Collection => _content.Filters;

        public FilterGroup FilterGroup { get; }
        public bool HasGroup => FilterGroup != null;
        public Dorvorio.Core.PermissionHandling.PermissionLoader PermissionLoader { get; }
        #endregion

        #region IFilterModel Properties
        public BoolWatchable IsActive { get; } = new BoolWatchable();
        public BoolWatchable IsLoading { get; } = new BoolWatchable();
        public BoolWatchable IsInitialized { get; } = new BoolWatchable();
        public BoolWatchable CanReset { get; } = new BoolWatchable();
        public BoolWatchable IsDefault { get; } = new BoolWatchable();
        /// <summary>
        /// The value whose query result was last applied, or DefaultValue after a reset or
        /// deactivation; compared with CurrentValue to decide whether a query is needed and whether
        /// the filter is loading.
        /// </summary>
        protected TValue CurrentAppliedValue { get; private set; }
        #endregion

        public TValue CurrentValue
        {
            get => _currentValue;
            protected set
            {
                // Equal values return early without events; this early return is what ends the
                // nested ResetFilter call that ResetFilter itself can trigger.
                if (_currentValue != null && value.Equals(_currentValue)) return;
                _currentValue = value;
                _onValueChanged?.Invoke(value);
                RefreshIsDefault();
            }
        }
        public TOptionsModel OptionRange { get; private set; }
        public TValue DefaultValue { get; protected set; }
        public bool IsValid { get; private set; }
        
        /// <summary>
        /// Loading only while active, unapplied and with queries pending in the handler; an
        /// inactive filter is never loading, whatever the handler holds.
        /// </summary>
        private void RefreshIsLoading() =>
            IsLoading.Value = IsActive.Value && !CurrentValue.Equals(CurrentAppliedValue) && _filterHandler.HasPendingFilters;
        
        protected FilterModel(TOptionsModel options, TValue defaultValue, IFilterBase filter, CloudFilterHandler<TValue> cloudFilterHandler, DataTypeContent content)
            : this(options, defaultValue, defaultValue, filter, cloudFilterHandler, content) { }
        
        protected FilterModel(TOptionsModel optionRange, TValue defaultValue, TValue initial, IFilterBase filter, CloudFilterHandler<TValue> filterHandler, DataTypeContent content)
        {
            _filter = filter;
            _content = content;

            // An empty group id means no group, leaving FilterGroup null and HasGroup false.
            if (filter.FilterGroupId != Guid.Empty) { FilterGroup = FilterManager.Instance.GetFilterGroup(filter.FilterGroupId); }
            PermissionLoader = new PermissionLoader(filter.ContentId, filter.Name);
            PermissionLoader.Refresh();
            
            _currentValue = initial;
            CurrentAppliedValue = CurrentValue;
            OptionRange = optionRange;
            DefaultValue = defaultValue;
            RefreshIsDefault();
            
            _filterHandler = filterHandler;
            _filterHandler.OnGotFilterResult += OnCloudFilterFinished;
            
            // Options are validated before RefreshActive because IsValid is one of the conditions
            // for being active.
            IsValid = ValidateAndUpdateNewOptions(OptionRange);
            
            // This first activation happens before any IsActive listener is attached, so it
            // neither raises OnChanged nor starts a query.
            RefreshActive();
			
            IsActive.OnChanged += isActive => OnChanged?.Invoke(CurrentValue, isActive);
            IsActive.OnChanged += OnActiveChanged;
            
            _onValueChanged += value => OnChanged?.Invoke(value, IsActive);
            OnChanged += (_, __) => OnValueChanged?.Invoke();
            OnChanged += HandleValueChange;

            // CanReset is true when the filter is inactive or off its default, and is recomputed
            // whenever either flag changes.
            foreach (var watchable in new[] {IsActive, IsDefault})
                watchable.OnValueChanged += RefreshCanReset;

            content.Filters.AddFilter(this);
        }

        /// <summary>
        /// The filter's own on/off choice; the effective IsActive also needs IsValid and an active
        /// collection.
        /// </summary>
        public bool IsActiveSelf = true;
        public void RefreshActive() => SetActive(IsActiveSelf);
        public void SetActive(bool isActive)
        {
            // Once Delete has begun, active-state changes are ignored.
            if (IsDeleting) return;
            // All conditions must hold: a filter switched on by the user stays inactive while its
            // options are invalid or its collection is off.
            IsActive.Value = IsValid && IsActiveSelf && _content.Filters.IsActive & isActive;
            RefreshIsLoading();
        }
        private void OnActiveChanged(bool isActive)
        {
            if (isActive)
            {
                // On activation only a non-default value needs a query; a default or off value
                // starts none.
                if(!IsDefaultOrOffValue(CurrentValue)) _filterHandler.TryRunFilter(CurrentValue);
            }
            else
            {
                // On deactivation the filter's effect is cleared in FilterManager and the applied
                // value becomes the default, so a later activation compares against it.
                FilterManager.Instance.ResetFilter(DataType, Id);
                CurrentAppliedValue = DefaultValue;
            }
            RefreshIsLoading();
        }
        
        public void SetValue(TValue value) => SetValue(value, IsActive);
        public void SetValue(FilterSetting<TValue> setting) => SetValue(setting.Value, setting.IsActive);
        /// <summary>
        /// Sets the value, restricted to the options, and whether the filter is switched on by
        /// itself. The value is set first, so a filter being switched on queries only the new value.
        /// </summary>
        public void SetValue(TValue value, bool isActive)
        {
            CurrentValue = RestrictedValue(value);
            IsActiveSelf = isActive;
            RefreshActive();
        }

        /// <summary>
        /// Takes options that arrived after construction. The subclass checks them against the old
        /// options first; a value it changes while doing so starts no query. The value is then
        /// restricted to the new options and the active state refreshed, so a filter that becomes
        /// valid queries its (saved) non-default value.
        /// </summary>
        protected void UpdateOptionsRange(TOptionsModel options)
        {
            OnChanged -= HandleValueChange;
            IsValid = ValidateAndUpdateNewOptions(options);
            OptionRange = options;
            CurrentValue = RestrictedValue(CurrentValue);
            OnChanged += HandleValueChange;
            // Refreshed even when the restricted value is unchanged, because the setter only
            // refreshes on a change while the default test may depend on the new options.
            RefreshIsDefault();
            OnOptionsChanged?.Invoke();
            RefreshActive();
        }
        /// <summary>
        /// Compares IsActiveSelf, not the effective IsActive, matching what SetValue(FilterSetting)
        /// restores.
        /// </summary>
        public bool EqualsSettings(FilterSetting<TValue> setting) => setting.IsActive == IsActiveSelf && setting.Value.Equals(CurrentValue);
        
        protected virtual TValue RestrictedValue(TValue value) => value;
        protected virtual bool Includes(TValue value) => true;
        protected abstract bool IsDefaultOrOffValue(TValue value);
        protected virtual bool ValidateAndUpdateNewOptions(TOptionsModel options) => true;
        
        private void RefreshCanReset() => CanReset.Value = !IsActive || !IsDefault;
        private void RefreshIsDefault() => IsDefault.Value = IsDefaultOrOffValue(CurrentValue);
        
        public void ResetFilter()
        {
            // The applied value is reset first, so the new value reaching HandleValueChange is not
            // compared against a stale queried value.
            CurrentAppliedValue = DefaultValue;
            // If the value changes while active and DefaultValue counts as default,
            // HandleValueChange calls ResetFilter once more; that inner SetValue meets an
            // unchanged value and returns early.
            SetValue(DefaultValue, true);
            FilterManager.Instance.ResetFilter(DataType, Id);
            // OnReset fires only if the value ends up default, since RestrictedValue may move
            // DefaultValue elsewhere.
            if(IsDefault) OnReset?.Invoke();
            RefreshIsLoading();
        }
        
        private void HandleValueChange(TValue value, bool isActive)
        {
            // While inactive, a changed value is kept but not queried; OnActiveChanged queries it
            // on activation.
            if (!isActive) return;
            
            if (IsDefaultOrOffValue(value))
			{
                ResetFilter();
            }
            else if (!CurrentAppliedValue.Equals(value))
			{
                _filterHandler.TryRunFilter(value);
            }
            
            RefreshIsLoading();
        }
        
        private void OnCloudFilterFinished(TValue value, Guid[] result, bool success)
        {
            value = FixAppliedValueFromCloud(value, result, success);
            // Results for a value that is no longer current are stale and dropped, e.g. a query
            // for 5 returning after the value moved to 7.
            if (!CurrentValue.Equals(value)) return;
            Debug.Log($"{Id} OnCloudFilterFinished: results: {result?.Length}, success: {success}");
            if (success) 
			{
                // With content types the result is applied to those types only; otherwise to the
                // whole data type.
                if (ContentTypes != null)
				{
                    FilterManager.Instance.ApplyFilterResult(DataType, ContentTypes, Id, result);
                }
				else
				{
                    FilterManager.Instance.ApplyFilterResult(DataType, Id, result);
                }
                CurrentAppliedValue = value;
            } 
			else
			{
                // On failure the value rolls back to the applied one and raises OnChanged;
                // HandleValueChange then finds it already applied and starts no query.
                CurrentValue = CurrentAppliedValue;
            }
            RefreshIsLoading();
        }
        
        protected virtual TValue FixAppliedValueFromCloud(TValue value, Guid[] result, bool success) => value;

        public bool IsDeleting { get; private set; }
        public Action OnDeleting { get; set; }
        public void Delete()
        {
            // Set before OnDeleting runs, so SetActive calls made by its listeners are ignored.
            IsDeleting = true;
            OnDeleting?.Invoke();
            Dispose();
        }

        /// <summary>
        /// Clearing _onValueChanged and OnChanged also detaches HandleValueChange, so later value
        /// changes start no queries.
        /// </summary>
        public void Dispose()
        {
            IsActive.RemoveAllListeners();
            IsLoading.RemoveAllListeners();
            IsDefault.RemoveAllListeners();
            CanReset.RemoveAllListeners();
            _onValueChanged = null;
            OnChanged = null;
            OnReset = null;
            OnValueChanged = null;
            OnOptionsChanged = null;
        }
        
        #region Equality

        public bool Equals(FilterModel<TOptionsModel, TValue> other)
        {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(this, other)) return true;
            // Two models are equal when they wrap equal filter definitions, whatever their current
            // values.
            return Equals(_filter, other._filter);
        }

        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The runtime type must match as well, so models of different subclasses never compare
            // equal through object.Equals.
            if (obj.GetType() != GetType()) return false;
            return Equals((FilterModel<TOptionsModel, TValue>) obj);
        }

        /// <summary>
        /// Hashes the wrapped filter to stay consistent with Equals; a null filter hashes to 0.
        /// </summary>
        public override int GetHashCode() => _filter?.GetHashCode() ?? 0;

        #endregion
    }
}
