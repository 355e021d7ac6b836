/*
 * Pairs an integer date with a float value, both fixed at construction.
 */
namespace Dorvorio.Shared.Models.Internal.Utils
{
    public class YearFloat
    {
        public int Date { get; }
        public float Value { get; }

        public YearFloat(int date, float value)
        {
            Date = date;
            Value = value;
        }
    }
}
