/*
 * Point map object for a wellbore. The constructor reads type, status, HcType, TD and a plot
 * symbol from the GeoJSON feature and maps the type and status strings onto enums. It also builds
 * the per-well data collections and sets the inspect action. Wellpath, CpiLog and the sprite are
 * created on first access and then reused; the sprite comes from the wells manager using the
 * parsed symbol number. IsCurrentlyDrilling is recomputed from Status on every read.
 */
using System;
using DG.Tweening;
using Dorvorio.Core.Managers;
using Dorvorio.Core.Managers.ContentManagers;
using Dorvorio.Pres.Layers;
using Dorvorio.Models.NPD.Wells;
using Dorvorio.Pres.MapObjects.GeoJson.Models;
using Dorvorio.Pres.MapObjects.WellboreData;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Dorvorio.Shared.Models.Internal.Utils;
using Dorvorio.Pres.MonoBehaviours.Navigation;
using GeoJSON.Net.Feature;
using Dorvorio.IO.utils;
using Dorvorio.Pres.MapObjects.Utils;
using Dorvorio.Pres.Utils;
using Dorvorio.Shared.Models.GeoJson.Utils;
using GeoJSON.Net.Geometry;
using UnityEngine;

namespace Dorvorio.Pres.MapObjects
{
	public class Wellbore : AbstractPointMapObject
	{
		public WellboreType WellboreType { get; }
		public string HcType { get; }
		public WellboreStatus Status { get; }
		public bool IsCurrentlyDrilling => IsDrilling();
		public double TD { get; }
		
		private Wellpath _wellpath;
		public Wellpath Wellpath => _wellpath ?? (_wellpath = new Wellpath(this));
		
		private CpiLog _cpiLog;
		public CpiLog CpiLog => _cpiLog ?? (_cpiLog = new CpiLog(this));
		
		public readonly NorogDataCollection NorogData;
		public readonly CuttingsPhotos CuttingsPhotos;
		public WellMetadataCollection WellMetadataCollection { get; }
		private readonly int _symbolNumber;
		private Sprite _sprite;
		public override Sprite Sprite => _sprite ?? (_sprite = _wellMan.WellSprite(_symbolNumber));
		public override float IconSizeReference => 1f;
		private readonly IWellsManager _wellMan;

		//Cache
		private WellboreStatus _statusCache;
		private bool _isStatusCacheSet;
		
		public override DataType DataType { get; } = DataType.Wellbore;
		public override Action OnPropertiesUpdated { get; set; }

		public Wellbore(Feature wellbore, SubLayer layer) : base(wellbore, layer)
		{
			_wellMan = DataManagerFactory.GetWellsManager();
			
			// Type, TD and PlotSymbol are read with the dictionary indexer, so a feature missing
			// any of them makes the constructor throw. Status and HcType fall back to "Not Set".
			var typeName = wellbore.Properties["Type"].ToString();
			WellboreType = GetWellboreType(typeName);
			
			var statusName = wellbore.GetPropertyIfExists("Status", "Not Set");
			// The fallback "Not Set" matches no case in StaticGetWellboreStatus, so a feature
			// without Status gets WellboreStatus.NotSet.
			Status = GetWellboreStatus(statusName);
			
			HcType = wellbore.GetPropertyIfExists("HcType", "Not Set");
			
			var tdString = wellbore.Properties["TD"].ToString();
			TD = double.Parse(tdString);
			var symbolNumberString = wellbore.Properties["PlotSymbol"].ToString();
			_symbolNumber = Conversions.ParseInt(symbolNumberString);

			NorogData = new NorogDataCollection(this);
			CuttingsPhotos = new CuttingsPhotos(this);
			WellMetadataCollection = new WellMetadataCollection(Name.Value, ContentId);
			
			// Inspecting this wellbore opens the well view through CameraManager.
			EnterInspectView = () => CameraManager.Instance.OpenWellView(this);
		}
	
		private bool IsDrilling()
		{
			return Status == WellboreStatus.Drilling;
		}
		
		/// <summary>
		/// The match is exact and case-sensitive. For example, "exploration" in lower case, or any
		/// unknown text, maps to Unclassified.
		/// </summary>
		public static WellboreType GetWellboreType(string typeName)
		{
			switch (typeName)
			{
				case "EXPLORATION": 
					return WellboreType.Exploration;
				case "DEVELOPMENT":
					return WellboreType.Development;
				case "OTHER":
					return WellboreType.Other;
				default:
					return WellboreType.Unclassified;
			}
		}
		
		private WellboreStatus GetWellboreStatus(string statusName)
		{
			// Only the first call is resolved; every later call returns that cached status,
			// whatever name it is given. Since the method is private, the constructor is its only
			// caller and calls it once.
			if (_isStatusCacheSet)
			{
				return _statusCache;
			}

			_statusCache = StaticGetWellboreStatus(statusName);
			_isStatusCacheSet = true;
			
			return _statusCache;
		}

		private static WellboreStatus StaticGetWellboreStatus(string statusName)
		{
			switch (statusName)
			{
				case "DRILLING":
					return WellboreStatus.Drilling;
				case "JUNKED":
					return WellboreStatus.Junked;
				case "P&A":
					return WellboreStatus.PAndA;
				case "ONLINE OPERATIONAL":
					return WellboreStatus.OnlineOperational;
				default:
					return WellboreStatus.NotSet;
			}
		}
	}
}
