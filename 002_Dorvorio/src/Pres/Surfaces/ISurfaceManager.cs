using System;
using System.Collections.Generic;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Shared.Models.Surfaces;
using Dorvorio.Surfaces;

namespace Dorvorio.Pres.Surfaces
{
    /// <summary>
    /// Holds the loaded surfaces and saves, finds and deletes them in the cloud.
    /// </summary>
    public interface ISurfaceManager
    {
        Action<Guid[]> OnSurfaceUpdated { get; set; }
        void AddSurface(ISurface newSurface2D, SurfaceManager.OnSaveToCloudFinishedDelegate callback);
        void UpdateSurface(Guid idToReplace, ISurface newSurface2D, SurfaceManager.OnSaveToCloudFinishedDelegate callback);
        ISurface GetSurfaceById(Guid id);
        IList<ISurface> GetAllSurface2Ds();
        SurfaceObject2D GetSurface(Guid surfaceContentId);
        void DeleteSurface(MapObject mapObject);
    }
}
