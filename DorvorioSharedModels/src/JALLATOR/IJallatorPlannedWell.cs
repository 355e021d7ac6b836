namespace Dorvorio.Shared.Models.JALLATOR
{
    /// <summary>
    /// Class representing data structure for planned wells from JALLATOR.
    /// </summary>
    public interface IJallatorPlannedWell
    {
        //db format: int(11) MySQL index as primary key
        int NPDid { get; }

        //db format: Char(30)
        string Wellname { get; }

        //db format: Char(10)
        string Licence { get; }

        //db format: Char(20)
        string[] BlockNumbers { get; }
        
        //db format: Char(255)
        string Owners { get; }
        
        //db format: Char(25)
        string AwardRound { get; }
        
        /// <summary>
        /// Kept as text, as DrillDate is.
        /// </summary>
        string ValidDate { get; }

        //db format: Char(20)
        string Status { get; }

        //db format: date (MySQL)
        string DrillDate { get; }

        //db format: Char(100), location name, typically under license operator's description 
        string NameOfLocation { get; }

        //db format: Real
        string PreDrillVolumes { get; }

        //db format: Real - Probability 0.0 % total
        double ChanceOfSuccess { get; }

        //db format: Char(20) //frequent duplicates removed 
        string RigUse { get; }

        //db format: Char(20) //frequent duplicates removed
        string WellType { get; }
    }
}
