/*
 * Checks CompanyIoCsv and CompanyReservesIoCsv on text shaped like the FactPages exports, read by
 * column position with the header not returned as data. Company reading trims fields, turns an
 * empty id into 0 and reads the dotted date day first. The first row with too few columns ends the
 * read, dropping that row and every row after it. Reserve reading takes a file path and decodes it
 * as Latin-1, maps an empty number to 0, and throws FileNotFoundException for a missing file.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Dorvorio.IO.NPD.Companies;
using Xunit;

namespace Dorvorio.Tests.Import
{
    /// <summary>
    /// The NPD FactPages company and company-reserve CSV exports, read by column position.
    /// </summary>
    public class NpdCompanyCsvTests
    {
        [Fact]
        public void CompaniesAreReadUntilARowIsCutShort()
        {
            // The header has eleven columns. The third data row has three, which ends the read, so
            // the fourth company never appears even though it is complete.
            var text =
                "cmpLongName,cmpOrgNumberBrReg,cmpShortName,cmpNationCode,cmpSurveyPrefix,cmpNpdidCompany,cmpLicenceOperCurrent,cmpLicenceOperFormer,cmpLicenceLicenseeCurrent,cmpLicenceLicenseeFormer,cmpDateUpdated\n" +
                "Equinor Energy AS,990888213,EQUINOR ENERGY,NO,ST,32011216,Y,Y,Y,Y,15.03.2024\n" +
                " Aker BP ASA , 989795848 ,AKER BP,NO,AKBP,,Y,N,Y,Y,01.02.2024\n" +
                "Broken Row AS,123456789,BROKEN\n" +
                "Vår Energi ASA,990866503,VÅR ENERGI,NO,VE,18726,Y,Y,Y,Y,01.01.2024\n";

            var companies = new CompanyIoCsv().Load(new StringReader(text));

            Assert.Equal(new[] { "Equinor Energy AS", "Aker BP ASA" }, companies.Select(c => c.CompanyLongName));
            Assert.Equal(990888213, companies[0].OrganizationNumber);
            Assert.Equal(32011216, companies[0].NpdId);
            // The date field is read day first: 15.03.2024 becomes day 15 of month 3.
            Assert.Equal(new DateTime(2024, 3, 15), companies[0].DateSync);
            Assert.Equal(989795848, companies[1].OrganizationNumber);
            // The second company's id column is empty and comes back as 0. Its padded organisation
            // number is trimmed before it is read as 989795848.
            Assert.Equal(0, companies[1].NpdId);
        }

        [Fact]
        public void ReservesAreReadAsLatin1AndEmptyNumbersBecomeZero()
        {
            var path = Path.Combine(Directory.CreateTempSubdirectory("dorvorio-reserves").FullName, "company_reserves.csv");
            // The file is written as Latin-1, where Æ is a single byte. So the field name only
            // comes back as ÆRFUGL NORD if the loader decodes with that encoding too.
            File.WriteAllText(path,
                "cmpLongName,fldName,cmpRecoverableOil,cmpRecoverableGas,cmpRecoverableNGL,cmpRecoverableCondensate,cmpRecoverableOE,cmpDateOffResEstDisplay,cmpShare,fldNpdidField,cmpNpdidCompany,cmpDatesyncNPD\n" +
                "Aker BP ASA,ÆRFUGL NORD,3.5,20.1,,0,24.6,2023-12-31,27.56,1234567,3225,2024-06-01\n",
                Encoding.Latin1);

            var reserve = Assert.Single(new CompanyReservesIoCsv().Load(path));

            Assert.Equal("ÆRFUGL NORD", reserve.FieldName);
            Assert.Equal(20.1, reserve.RemainingGas);
            // The empty cmpRecoverableNGL column becomes 0 rather than failing the row.
            Assert.Equal(0.0, reserve.RemainingNgl);
            Assert.Equal(27.56, reserve.CompanyShare);
            Assert.Equal(1234567, reserve.NpdIdField);
            Assert.Equal(3225, reserve.NpdIdCompany);
            // A missing path surfaces as FileNotFoundException instead of an empty result.
            Assert.Throws<FileNotFoundException>(() => new CompanyReservesIoCsv().Load(path + ".missing"));
        }
    }
}
