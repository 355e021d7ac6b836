/*
 * Immutable record of one company's part in an application: the company name, its operator/partner
 * text, and a preferred share with lower and upper bounds. No check ties the three shares to each
 * other.
 */
namespace Dorvorio.Shared.Models.NOD.Applications
{
    public class Participant
    {
        public string CompanyName { get; }
        public string OperatorPartner { get; }
        public double SharePreferred { get; }
        public double ShareLower { get; }
        public double ShareUpper { get; }

        public Participant(string companyName, string operatorPartner, double sharePreferred, double shareLower, double shareUpper)
        {
            CompanyName = companyName;
            OperatorPartner = operatorPartner;
            SharePreferred = sharePreferred;
            ShareLower = shareLower;
            ShareUpper = shareUpper;
        }
    }
}
