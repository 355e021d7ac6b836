/*
 * Immutable description of one work-program phase: its number, its duration value, the work text
 * and the related decision, all fixed by the constructor.
 */
namespace Dorvorio.Shared.Models.NOD.Applications
{
    public class WorkProgramInfo
    {
        public int Phase { get; }
        public int DurationYear { get; }
        public string WorkProgram { get; }
        public string Decision { get; }

        public WorkProgramInfo(int phase, int durationYear, string workProgram, string decision)
        {
            Phase = phase;
            DurationYear = durationYear;
            WorkProgram = workProgram;
            Decision = decision;
        }

    }
}
