/*
 * Exposes a tag-visibility flag for a map object. The flag is evaluated once at construction and
 * again whenever the tags manager raises OnTagsUpdate.
 */
using Dorvorio.Pres.Layers;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.MapObjects.Tags;

namespace Dorvorio.Core.Filters
{
    public class IsTagVisible : IBoolReference
    {
        private readonly MapObject _mapObject;
        public Id Id { get; } = new Id("tagVisibility");
        public bool Value { get; private set; }


        public IsTagVisible(MapObject mapObject)
        {
            _mapObject = mapObject;

            TagsManager.Instance.OnTagsUpdate += UpdateCriteria;

            UpdateCriteria();
        }

        private void UpdateCriteria()
        {
            // Only this branch sets Value, always to true; while exclusive tag visibility is on,
            // Value keeps its previous value, which is false on a new instance.
            if (!TagsManager.Instance.ExclusiveTagVisibilityOn)
            {
                Value = true;

                return;
            }
        }
    }
}
