/*
 * Carries one sub layer's id, name, description, data type, data set infos and content ids.
 * ToObject converts it into the core SubLayer, converting the nested DTOs along the way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.DataLayer;
using Dorvorio.Pres.MonoBehaviours.Map.Content;

namespace Dorvorio.Models.DataSourceLayer
{
    public class SubLayerDto
    {
        public Guid ContentId { get; set; }

        public string Name { get; set; }
        public string Description { get; set; }

        public DataTypeInfoDto DataTypeInfoDto { get; set; }
        public DataSetInfoDto[] SetInfos { get; set; }
        public int NumberOfObjects { get; set; }
        public List<Guid> LayerContent { get; }

        public SubLayerDto(Guid contentId, string name, string description, DataTypeInfoDto dataTypeInfoDto, DataSetInfoDto[] sourceInfo,
            List<Guid> layerContent)
        {
            ContentId = contentId;
            Name = name;
            Description = description;
            DataTypeInfoDto = dataTypeInfoDto;
            SetInfos = sourceInfo;
            LayerContent = layerContent;
            // Counted once from the list passed in, so layerContent must not be null. Later
            // changes to the list or to NumberOfObjects do not keep the two in step.
            NumberOfObjects = LayerContent.Count;
        }

        public SubLayer ToObject()
        {
            // A null SetInfos becomes an empty DataSetInfo array, but DataTypeInfoDto must be set,
            // since its ToObject is called directly.
            return new SubLayer(
                ContentId,
                Name,
                Description,
                DataTypeInfoDto.ToObject(),
                SetInfos?.Select(i=>i.ToObject()).ToArray() ?? Array.Empty<DataSetInfo>(),
                LayerContent);
        }
    }
}
