/*
 * Mutable work program for an application: an ordered list of phases, an extension period, and a
 * flag for using another licence's program. The parameterless constructor starts with an empty
 * phase list. The JSON constructor stores whatever list it receives, so AddPhase requires that
 * list to be non-null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Dorvorio.Shared.Models.NOD.Applications
{
    public class WorkProgram
    {
        public List<WorkProgramInfo> Phases { get; set; }
        public int ExtensionPeriod { get; set; }
        public bool UseWorkProgramFromAnotherLicense { get; set; }

        public WorkProgram()
        {
            Phases = new List<WorkProgramInfo>();
            ExtensionPeriod = 0;
            UseWorkProgramFromAnotherLicense = false;
        }

        [JsonConstructor]
        public WorkProgram(List<WorkProgramInfo> phases, int extensionPeriod, bool useWorkProgramFromAnotherLicense)
        {
            Phases = phases;
            ExtensionPeriod = extensionPeriod;
            UseWorkProgramFromAnotherLicense = useWorkProgramFromAnotherLicense;
        }

        public void AddPhase(WorkProgramInfo phase)
        {
            Phases.Add(phase);
        }

        /// <summary>
        /// Builds the phase from its four parts. Phases are appended in call order, with no sorting
        /// and no check for a repeated phase number.
        /// </summary>
        public void AddPhase(int phase, int durationYear, string workProgram, string decision)
        {
            Phases.Add(new WorkProgramInfo(phase, durationYear, workProgram, decision));
        }

        public void SetExtensionPeriod(int period)
        {
            ExtensionPeriod = period;
        }
    }
}
