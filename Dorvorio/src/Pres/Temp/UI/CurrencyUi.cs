/*
 * Clears the three currency labels on Start and routes OnSuccess to UpdateUi, which writes the
 * received string to the USD label only. Only code inside this class can raise OnSuccess.
 */
using System;
using TMPro;
using UnityEngine;

namespace Dorvorio.Pres.Temp.UI
{
	public class CurrencyUi : MonoBehaviour
	{
		public TextMeshProUGUI UsdText;
		public TextMeshProUGUI NokText;
		public TextMeshProUGUI EurText;

		public event Action<string> OnSuccess;
		public event Action<string> OnFailure;

		void Start()
		{
			OnSuccess += UpdateUi;
			UsdText.text = string.Empty;
			NokText.text = string.Empty;
			EurText.text = string.Empty;
		}

		public void GetCurrency()
		{

		}

		public void UpdateUi(string curr)
		{
			UsdText.text = curr;
		}
	}
}
