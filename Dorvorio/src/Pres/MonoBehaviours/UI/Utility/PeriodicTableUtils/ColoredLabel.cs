/*
 * Shows a symbol on a background in a given colour, with a remove button that fades in on hover
 * when removal is enabled. The first Init wires the button once through InitBase; every later Init
 * resets the callback, colour, text and button visibility, so one instance can be reused. SetTheme
 * derives the text colour from the stored background colour, so it has to run after _color is set.
 * ElementNameCorrection rewrites digits in the part before the first colon as rich-text
 * subscripts.
 */
using System;
using DG.Tweening;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Plotting;
using Dorvorio.Pres.Utils;
using Mapbox.Json;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Dorvorio.Pres.MonoBehaviours.UI.Utility.Mineralogy;

namespace Dorvorio.Pres.MonoBehaviours.UI.Utility.PeriodicTableUtils
{
	public class ColoredLabel : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
	{
		[SerializeField] private TMP_Text _label;
		[SerializeField] private Image _background;
		[SerializeField] private Button _removeButton;
		[SerializeField] private FadeableElement _removeFader;
		
		private RectTransform _rectTr;
		/// <summary>
		/// Fetches the RectTransform on first use and caches it.
		/// </summary>
		private RectTransform RectTr => _rectTr ?? (_rectTr = gameObject.GetComponent<RectTransform>());
		/// <summary>
		/// Vector2.up * value gives (0, value), so setting a height also sets the width delta to
		/// zero.
		/// </summary>
		public float Height { set => RectTr.sizeDelta = Vector2.up * value; }
		
		private Color _color;
        private bool _useRemove;
		
		public Action OnRemove;

        /// <summary>
        /// Guards InitBase so the click listener is added only once, however many times Init is
        /// called.
        /// </summary>
        private bool _baseInited;
        
        private void InitBase()
        {
	        if(_baseInited)
			    return;
	        
	        // The lambda reads OnRemove at click time, so a callback assigned after Init still
	        // fires without adding another listener.
	        _removeButton.onClick.AddListener(() => OnRemove?.Invoke());
	        _removeFader.HideImmediate();
	        
	        SetTheme(Startup.ApplicationSettings.Theme.UiStyle);
	        
	        _baseInited = true;
        }

		public ColoredLabel Init(IPlotItem item, bool useRemove)
		{
			string GetSymbol()
			{
				// Minerals use their short name, with 5 passed as the length limit; every other
				// item uses its Symbol.
				return item is Mineral mineral ? mineral.GetShortName(maxNameLength: 5) : item.Symbol;
			}
			return Init(GetSymbol(), item.Color, useRemove);
		}
		
		public ColoredLabel Init(string symbol, Color color, bool useRemove)
		{
            InitBase();
			// Clears any callback left from an earlier use; callers assign OnRemove on the
			// returned instance after Init.
			OnRemove = null;
            _useRemove = useRemove;
			_color = color;
			_background.color = color;
			_label.text = symbol;
			// The remove button starts hidden on every Init and only fades in on pointer enter.
			_removeFader.HideImmediate();
			
			// Runs again after _color is set, because the SetTheme call inside InitBase on the
			// first Init still saw the default colour.
			SetTheme(Startup.ApplicationSettings.Theme.UiStyle);

			return this;
		}
		
		public void SetTheme(Pres.Theme.IUiStyle style)
		{
			ComponentStyling.StyleTextKeepSize(_label);
			_background.color = _color;
			// The text colour is derived from the background colour, so the symbol stays readable
			// on any label colour.
			_label.color = _color.GetTintedContrastColor();

			ComponentStyling.StyleSelectable(_removeButton, style, DropdownStyle.Regular);
			// The remove button copies the background sprite so both have the same shape.
			_removeButton.GetComponent<Image>().sprite = _background.sprite;
		}

		public void OnPointerEnter(PointerEventData eventData)
		{
            // When removal is off, hovering does nothing and the button stays hidden.
            if(_useRemove)
			    _removeFader.Show();
		}

		public void OnPointerExit(PointerEventData eventData)
		{
            if(_useRemove)
			    _removeFader.Hide();
		}
		
		// Végig fut a labelen, szamot keres, azt hozzáteszi a subscriptshez és kitorli a normal szövegbol
		public string ElementNameCorrection (string name)
		{
			string namecorrected = "";
			
			// Only text before the first colon gets subscripts. For "H2O:liquid" the loop builds
			// "H<sub>2</sub>O" and the ending appends ":liquid".
			string firstPartAtomName = name.Split(':')[0];
			
			for(int i = 0; i < firstPartAtomName.Length; ++i) 
			{
				char ch = firstPartAtomName[i];
				
				// ez a rész a számok körül fel teszi azt két külön részre: <sub> és </sub>: és ez igy lesz subscript
				if (char.IsDigit(ch))
				{
					// Each digit is wrapped on its own, so "C12" becomes
					// "C<sub>1</sub><sub>2</sub>".
					namecorrected = namecorrected + "<sub>" + ch.ToString() + "</sub>";
				}
				else
				{
					namecorrected = namecorrected + ch.ToString() ;
				}
			}
			// Names without a colon are returned with only the subscript change.
			if (name.Contains(":"))
				namecorrected = namecorrected + ":" + name.Split(':')[1];
			return namecorrected;
		}
	}
}
