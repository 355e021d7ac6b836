/*
 * Describes one company's stake in a licence: its name, share value, display color and a watchable
 * active flag that starts true.
 */
using Dorvorio.Core.Watchables;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.PortfolioView
{
    public class LicenseeShareState
    {
        public readonly string CompanyName;
        public readonly float CompanyShare;
        public Color CompanyColor;
        public BoolWatchable IsActive { get; } = new BoolWatchable(true);

        public LicenseeShareState(string companyName, float companyShare)
        {
            CompanyName = companyName;
            CompanyShare = companyShare;

            IsActive.Value = true;
        }

        public override string ToString()
        {
            // Name and share, then the color on a second line.
            return $"{CompanyName}: {CompanyShare}\n{CompanyColor}";
        }
    }
}
