/*
 * Builds the list of core photographs for a well from a metadata payload and ties each one to a
 * sprite loaded from its URL. SetData accepts either a bare JSON array or an object holding the
 * array under "Core Photos". It forces image URLs to https, creates one thumbnail-mode
 * ImageCollectionLoader for all of them, and wraps each record in a CorePhoto whose depth interval
 * is parsed from its title. UnloadCorePhotos disposes those sprites, empties the list and asks
 * Unity to release assets that are no longer referenced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Util;
using Dorvorio.Models.NPD.Wells;
using Dorvorio.Models.WellLogs;
using Dorvorio.Pres.MonoBehaviours.UI.Popups;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using Newtonsoft.Json;
using UnityEngine;
using Resolution = Dorvorio.Pres.MonoBehaviours.UI.Popups.Resolution;

namespace Dorvorio.Pres.MapObjects.WellboreData
{
	public class CorePhotos : IWellMetadataObject
	{
		public PlotItemType Type => PlotItemType.CorePhoto;
		public string Source { get; private set; }


		private event Action OnCorePhotosUpdated;

		private CorePhoto[] _collection = Array.Empty<CorePhoto>();
		private bool _loadSpritesOnUpdated;

		public IEnumerable<CorePhoto> Collection => _collection;
		public ImageCollectionLoader ImageCollection { get; private set; }

		public bool HasData => _collection.HasContent();

		public bool SetData(WellMetadata source)
		{
			Source = source.Source;
			var dataJson = source.Values.ToString();

			WellboreCorePhoto[] corePhotoArray = null;
			try
			{
				corePhotoArray = JsonConvert.DeserializeObject<WellboreCorePhoto[]>(dataJson);
			}
			catch (Exception e)
			{
				// If this second parse also fails, or the key is missing, the exception leaves
				// SetData.
				Debug.LogError($"Failed parsing core photos to direct array. Trying again with the other other structure.\n{e}");
				var coreRootObject = JsonConvert.DeserializeObject<
					Dictionary<string, WellboreCorePhoto[]>>(dataJson);
				corePhotoArray = coreRootObject["Core Photos"];
			}

			if (corePhotoArray.Length == 0)
			{
				Debug.LogError("Core photo list is empty");
				return false;
			}

			var urls = corePhotoArray.Select(p => !p.ImageUrl.Contains("https")
				? p.ImageUrl.Replace("http", "https")
				: p.ImageUrl).ToArray();
			// Photos whose parsed top lies below their bottom are dropped; a title with no dash
			// leaves both depths at 0 and passes.
			bool IsValid(CorePhoto cp) => cp.DepthTop <= cp.DepthBottom;

			ImageCollection = new ImageCollectionLoader(urls, UrlSprite.LoadType.Thumbnail);
			_collection = new CorePhoto[corePhotoArray.Length];

			for (var i = 0; i < corePhotoArray.Length; i++)
			{
				var photo = corePhotoArray[i];
				var url = urls[i];
				ImageCollection.TryGetUrlSprite(url, out var urlSprite);
				// Rewrites the title of one specific wellbore and core before its depths are
				// parsed from that title.
				if (photo.WellboreNpdId == 1382 && photo.CoreNumber == 2)
				{
					photo.CorePhotoTitle = "10228-10262ft";
				}
				var corePhoto = new CorePhoto(photo.CoreNumber, photo.CorePhotoTitle, url, urlSprite);
				_collection[i] = corePhoto;
			}
			// After this filter, _collection indices no longer line up with urls or
			// corePhotoArray.
			_collection = _collection.Where(IsValid).ToArray();
			OnCorePhotosUpdated?.Invoke();
			// Clearing the event makes each subscriber run once, not again on a later SetData.
			OnCorePhotosUpdated = null;
			if (_loadSpritesOnUpdated)
			{
				foreach (var corePhoto in Collection)
				{
					// The empty callback starts each load without using its result.
					corePhoto.GetSprite(_ => { });
				}
			}
			return true;
		}

		public void UnloadCorePhotos()
		{
			if (Collection != null)
				foreach (var corePhoto in Collection)
				{
					corePhoto.Dispose();
				}
			_collection = Array.Empty<CorePhoto>();
			OnCorePhotosUpdated = null;
			Resources.UnloadUnusedAssets();
		}

		public class CorePhoto : IDisposable
		{
			public readonly UrlSprite UrlSprite;
			public int CoreNumber { get; }

			public string CorePhotoTitle { get; }

			public string ImageUrl { get; }

			private Sprite Sprite => UrlSprite.Sprite;

			/// <summary>
			/// Relies on Unity's object-to-bool conversion, which is false for a missing or
			/// destroyed sprite.
			/// </summary>
			public bool HasLoadedSprite => Sprite;

			public float DepthTop { get; internal set; }
			public float DepthBottom { get; }

			public CorePhoto(
				int coreNumber,
				string corePhotoTitle,
				string imageUrl,
				UrlSprite urlSprite)
			{
				CoreNumber = coreNumber;
				CorePhotoTitle = corePhotoTitle;
				ImageUrl = imageUrl;
				UrlSprite = urlSprite;

				// Any "m" in the title means metres; otherwise the title is read as feet, as with
				// "10228-10262ft".
				var isFeet = GetUoMFromTitle(corePhotoTitle) == UnitSystem.Imperial;

				// Trimming the unit letters turns "2500-2510m" into two parts, "2500" and "2510".
				// Parts that fail to parse give 0, extra parts are ignored, and a title without a
				// dash leaves both depths at 0.
				var titleParts = corePhotoTitle.TrimEnd('m', 't', 'f')
					.Split('-', StringSplitOptions.None);
				if (titleParts.Length > 1)
				{
					float.TryParse(titleParts[0].Trim(), out var topDepth);
					float.TryParse(titleParts[1].Trim(), out var bottomDepth);
					DepthTop = isFeet ? topDepth.FeetToMeters() : topDepth;
					DepthBottom = isFeet ? bottomDepth.FeetToMeters() : bottomDepth;
				}
			}

			private UnitSystem GetUoMFromTitle(string title)
			{
				if (title.Contains("m"))
					return UnitSystem.Metric;
				else
					return UnitSystem.Imperial;
			}

			public void GetSprite(Action<Sprite> onSuccess)
			{
				// Asks for Medium resolution even though the loader was created in thumbnail mode.
				UrlSprite.GetSprite(onSuccess, Resolution.Medium);
			}

			public void AssignSprite(Sprite sprite)
			{
				UrlSprite.UpdateSprite(sprite);
			}

			public void Dispose()
			{
				UrlSprite.Dispose();
			}
		}
	}
}
