/*
 * Shows an oil price and its date. Start clears both labels and subscribes UpdateUi to OnSuccess;
 * UpdateUi then copies the preformatted price string and the CreatedAt date.
 */
using System;
using TMPro;
using UnityEngine;

namespace Dorvorio.Pres.Temp.UI
{
	public class OilPrice
	{
		public double Price { get; set; }
		public string Formatted { get; set; }
		public string Currency { get; set; }
		public string Code { get; set; }
		public DateTime CreatedAt { get; set; }
	}

	public class OilPriceUi : MonoBehaviour
	{
		public TextMeshProUGUI PriceText;
		public TextMeshProUGUI TimeStampText;

		public event Action<OilPrice> OnSuccess;
		public event Action<string> OnFailure;

		void Start()
		{
			OnSuccess += UpdateUi;
			PriceText.text = string.Empty;
			TimeStampText.text = string.Empty;
		}

		public void GetOilPrice()
		{
		}

		public void UpdateUi(OilPrice price)
		{
			PriceText.text = price.Formatted;
			// ToShortDateString follows the current culture, so the same date can look different
			// from one machine to another.
			TimeStampText.text = price.CreatedAt.ToShortDateString();

		}
	}
}
