/*
 * Creates, reuses and themes popup panels under one RectTransform. Non-options popups are kept as
 * a single instance per exact type. GetPopup returns the stored one and moves it under the
 * requested parent, or instantiates it from the matching serialized prefab, calls Init and stores
 * it. Options popups instead come from a lazily built pool whose constructor returns each popup to
 * the pool when it hides, so several can exist at once. SetTheme walks both sets.
 */
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Pres.MonoBehaviours.Map.Content;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Popups
{
    public class PopupsContainer : MonoBehaviour
    {
        private RectTransform _rectTr;

        public RectTransform RectTr
        {
            get { return _rectTr ?? (_rectTr = gameObject.GetComponent<RectTransform>()); }
        }

        [SerializeField] private PopupPanel[] _popupPrefabs;
        private Pool<OptionsPopup> _optionsPopupPool;

        private Pool<OptionsPopup> OptionsPopupPool
        {
            // Built on first access, so the pool exists before the first options popup is
            // requested or themed.
            get { return _optionsPopupPool ?? (_optionsPopupPool = new Pool<OptionsPopup>(OptionsPopupConstructor)); }
        }

        private readonly List<PopupPanel> _popupInstances = new List<PopupPanel>();

        private OptionsPopup OptionsPopupConstructor()
        {
            var popup = Instantiate(GetPrefab<OptionsPopup>(), RectTr);
            // Hiding is what releases an options popup; the pool can reuse it on a later
            // GetPooledOptionsPopup call.
            popup.OnHide += () => OptionsPopupPool.Return(popup);
            return popup;
        }

        public void SetTheme(IUiStyle style)
        {
            foreach (var pooled in OptionsPopupPool.GetAllPooled())
                pooled.SetTheme(style);
            foreach (var popupInstance in _popupInstances)
                popupInstance.SetTheme(style);
        }

        private TPopup GetPrefab<TPopup>() where TPopup : PopupPanel
        {
            // Matches the exact runtime type, so a prefab of a subclass is not returned for its
            // base type. The result is null when no prefab array is set.
            return _popupPrefabs?.FirstOrDefault(p => typeof(TPopup) == p.GetType()) as TPopup;
        }

        public OptionsPopup GetPooledOptionsPopup() => OptionsPopupPool.Get();

        public TPopup GetPopupNullable<TPopup>() where TPopup : PopupPanel
        {
            // Same exact-type match as GetPrefab; null entries in the list are skipped by the
            // null-conditional GetType.
            return _popupInstances.FirstOrDefault(p => typeof(TPopup) == p?.GetType()) as TPopup;
        }

        public TPopup GetPopup<TPopup>() where TPopup : PopupPanel
        {
            return GetPopup<TPopup>(RectTr);
        }

        public TPopup GetPopup<TPopup>(RectTransform parent) where TPopup : PopupPanel
        {
            var popup = GetPopupNullable<TPopup>();
            // A null parent falls back to this container.
            parent = parent ?? RectTr;
            if (popup == null)
            {
                var prefab = GetPrefab<TPopup>();
                if (prefab == null)
                    Debug.LogError($"Cannot find a prefab of type {typeof(TPopup)}");
                popup = Instantiate(prefab, parent);
                popup.Init();
                _popupInstances.Add(popup);
                _popupInstances.TrimExcess();
            }
            else
                popup.RectTr().SetParent(parent);
            return popup;
        }
    }
}
