/*
 * Turns a ResourceClass value into a display label made of the class number, or a range of
 * numbers, and a short description of the production status. The switch groups the classes into
 * produced (0 to 3), opportunity (4 to 7) and undiscovered (8 and 9) frameworks. The class keeps
 * no state, so any instance gives the same label for the same value.
 */
using Newtonsoft.Json;

namespace Dorvorio.Shared.Models.ProductionProfiles
{
    /// <summary>
    /// This class represents PRMS Resource Classification System 2018
    /// that has the following state and sub-state.
    ///
    /// Implementation for the norwegian DTO system
    /// </summary>
    public class ResourceClassUtils
    {
        /// <summary>
        /// Pure lookup: each named case returns a fixed string, and nothing is read or changed
        /// besides the argument.
        /// </summary>
        public string GetResourceClassLongName(ResourceClass rc)
        {
            switch (rc)
            {
                case ResourceClass.Unknown:
                    return "Unknown";

                // PRODUCT FRAME WORK
                case ResourceClass.Zero:
                    return "0 (Produced)";

                // Combined cases such as ZeroPlusOne and ZeroToThree have their own labels that
                // join the two end descriptions rather than being built from the single-class
                // labels.
                case ResourceClass.ZeroPlusOne:
                    return "0+1 (Produced and in production)";

                case ResourceClass.ZeroToThree:
                    return "0-3 (Produced to decided for production)";

                case ResourceClass.One:
                    return "1 (In production)";

                case ResourceClass.Two:
                    return "2 (Approved for production)";

                case ResourceClass.Three:
                    return "3 (Decided for production)";

                // OPPURTUNITY FRAME WORK
                case ResourceClass.Four:
                    return "4 (Production in clarification phase)";

                case ResourceClass.FourToFive:
                    return "4-5 (Production in clarification phase to likely, but unclarified)";

                case ResourceClass.Five:
                    return "5 (Production likely, but unclarified)";

                case ResourceClass.Six:
                    return "6 (Production unlikely)";

                case ResourceClass.Seven:
                    return "7 (Production not evaluated)";

                // UNDISCOVERED RESOURCES FRAME WORK
                case ResourceClass.Eight:
                    return "8 (Prospects)";

                case ResourceClass.Nine:
                    return "9 (Unmapped resources)";

                // Reached by any value with no case above, for example an integer cast to
                // ResourceClass, and it returns the same text as ResourceClass.Unknown, so callers
                // cannot tell the two apart from the label.
                default:
                    return "Unknown";
            }
        }
    }
}
