/*
 * Base for licence map objects: a polygon map object that carries the operator and licensee list
 * required by ILicenced and reports the Licence data type.
 */
using System;
using System.Collections.Generic;
using GeoJSON.Net.Feature;
using GeoJSON.Net.Geometry;
using Dorvorio.Core.Managers;
using Dorvorio.Pres.Layers;
using Dorvorio.Pres.MapObjects.GeoJson.Models;
using Dorvorio.Pres.MapObjects.Utils;
using Dorvorio.Shared.Models.Generic;
using Dorvorio.Shared.Models.Generic.LicensedAssets;
using ILicenced = Dorvorio.Pres.MapObjects.Utils.ILicenced;

namespace Dorvorio.Pres.MapObjects
{
	public abstract class LicenceBase : AbstractPolygonMapObject, ILicenced
	{
		public override Action OnPropertiesUpdated { get; set; }
		public string Operator { get; set; }
		public List<ILicensee> Licencees { get; set; }
		public override Shared.Models.Internal.DataManagement.DataType DataType { get; } = Shared.Models.Internal.DataManagement.DataType.Licence;

		protected LicenceBase(Feature licence, SubLayer layer) : base(licence, layer)
		{
			// The list is created here, before a derived constructor body runs, so subclasses such
			// as Licence can add licensees without checking for null.
			Licencees = new List<ILicensee>();
		}
	}
}
