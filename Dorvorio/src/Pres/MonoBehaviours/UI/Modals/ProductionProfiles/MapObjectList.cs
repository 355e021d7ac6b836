/*
 * Holds inspector-set references to a search field, its clear button, a scroll view and the
 * container for list items.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.ProductionProfiles
{
    public class MapObjectList : MonoBehaviour
    {
        [SerializeField] private TMP_InputField _searchField;
        [SerializeField] private Button _clearSearchButton;
        [SerializeField] private ScrollRect _scrollRect;
        [SerializeField] private RectTransform _itemContainer;
    }
}
