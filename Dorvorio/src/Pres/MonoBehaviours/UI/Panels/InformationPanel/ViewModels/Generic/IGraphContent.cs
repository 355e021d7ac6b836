/*
 * Data contracts for a series graph, made of names, labels, nested value lists and colors, and for
 * a task list made of series names and task models.
 */
using System.Collections.Generic;
using UnityEngine;
using TaskModel = Dorvorio.Shared.Models.Internal.InfoPanels.TaskModelDto;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.InformationPanel.ViewModels.Generic
{
    public interface IGraphContent
    {
        List<string> SeriesNames { get; }
        List<string> Labels { get; }
        List<List<float>> Values { get; }
        List<Color> Colors { get; }
    }
    public interface ITaskListContent
    {
        List<string> SeriesNames { get; }
        List<TaskModel> Tasks { get; }
       
    }
}
