/*
 * Runs the collapsible sidebar next to the information panel: a toggle slides the button list in
 * or out with 0.2-second tweens, and the list also holds one icon per tag of the shown map object.
 * Init connects the toggle and starts the sidebar closed. SetTheme colours the toggle and list and
 * sizes every child button to ButtonSize. RefreshTags rebuilds the tag icons for a given object.
 */
using System.Linq;
using DG.Tweening;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.MapObjects.Tags;
using Dorvorio.Pres.MonoBehaviours.UI.Utility;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.InformationPanel
{
    public class InfoPanelSidebarUi : MonoBehaviour
    {
        [SerializeField] private Toggle _toggle;

        [SerializeField] private RectTransform _list;
        public RectTransform Content => _list;
        
        public bool IsOpen { get; private set; }
    
        public static float ButtonSize => 22;

        public InfoPanelSidebarUi Init()
        {
            _toggle.onValueChanged.AddListener(SetOpen);
            SetOpen(false);
            return this;
        }

        public void SetTheme(IUiStyle style)
        {
            _toggle.SetSelectableColors(SelectableStyle.Standard);
            _toggle.transform.GetChild(0).GetComponent<Image>().color = style.IconColor;
            _list.GetComponent<Image>().color = style.UiLight;
            _list.GetComponent<SoftShadow>().effectColor = style.UiDropShadowColor;
        
            var buttons = _list.GetComponentsInChildren<Button>();
            foreach (var btn in buttons)
            {
                btn.SetSelectableColors(SelectableStyle.Icon);
                btn.RectTr().sizeDelta = Vector2.one * ButtonSize;
            }
        }

        public void SetOpen(bool open)
        {
            // When SetOpen is called from the toggle's own listener, isOn already equals open, so
            // this assignment does not fire the listener again.
            if (UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject != _toggle) _toggle.isOn = open;
            IsOpen = open;
            
            // When closed, the list slides 30 units left and fades out; the toggle narrows from 40
            // to 20 and its arrow rotates back from 180 degrees.
            var closedMargin = -30;
            _list.DOLocalMoveX(open ? 0 : closedMargin, 0.2f);
            _list.GetComponent<CanvasGroup>().DOFade(open ? 1 : 0, 0.2f);
            _toggle.RectTr().DOSizeDelta(new Vector2(open ? 40 : 20, 25), 0.2f);
            _toggle.transform.GetChild(0).transform.DOLocalRotate(Vector3.forward * (open ? 180 : 0), 0.2f);
        }

        public void RefreshTags(MapObject mapObject)
        {
            // Destroy takes effect at the end of the frame, so removing children while iterating
            // over the transform is allowed. Only children named "Tag" are removed, which leaves
            // the buttons in place.
            foreach (Transform child in _list)
            {
                if (child.name == "Tag")
                    Destroy(child.gameObject);
            }

            var tags = TagsManager.Instance.GetTags(mapObject).ToList();
            foreach (var tag in tags)
            {
                // New icons are also named "Tag", so the next refresh removes them. Each one is
                // drawn at 20×20 with its aspect ratio preserved.
                var img = UiSetupProvider.NewImageObject("Tag", _list, tag.Color, tag.GetSpriteFromId()).rectTransform;
                img.GetComponent<Image>().preserveAspect = true;
                img.sizeDelta = Vector2.one * 20;
            }
        }
    }
}
