/*
 * Checks WelltopsIoCsv reading and writing of welltop rows, and WelltopsManager's thickness
 * queries over loaded tops. Columns are taken by position: well, NPD id, unit name, MD top and TVD
 * top. A line starting with '#' does not count as a top, since this text holds one and still
 * yields two. Fields are trimmed, and a unit name ending GP comes back at level GROUP while one
 * ending FM comes back at level FORMATION.
 */
using System.IO;
using System.Linq;
using Dorvorio.Core.Managers.ContentManagers;
using Dorvorio.IO.NPD.Welltops;
using Dorvorio.Models.NPD.Welltops;
using Xunit;

namespace Dorvorio.Tests.IO
{
    /// <summary>
    /// The welltops CSV (NPD strat_litho_wellbore), read by column position.
    /// </summary>
    public class WelltopsIoCsvTests
    {
        private const string Header = "WELLBORE_NAME,NPDID_WELLBORE,STRAT_UNIT_NAME,WELLBORE_MD_TOP_DEPTH,WELLBORE_TVD_TOP_DEPTH\n";

        [Fact]
        public void LoadsTopsByColumnPositionAndSavedTopsLoadBack()
        {
            var text = Header +
                       "# exported from FactPages\n" +
                       " 25/8-4 , 1234 , NORDLAND GP , 151.0 , 150.5\n" +
                       "25/8-4,1234,UTSIRA FM,\"1012,5\",1001\n";
            var io = new WelltopsIoCsv();

            var tops = io.LoadWelltops(new StringReader(text));

            Assert.Equal(2, tops.Count);
            Assert.Equal("25/8-4", tops[0].Well);
            Assert.Equal("1234", tops[0].NpdId);
            Assert.Equal("NORDLAND GP", tops[0].Name);
            Assert.Equal(151.0, tops[0].Top);
            Assert.Equal(150.5, tops[0].TvdTop);
            Assert.Equal("GROUP", tops[0].Level);
            // "1012,5" is quoted, so its comma stays inside one field and is then read as a
            // decimal point, giving 1012.5.
            Assert.Equal(1012.5, tops[1].Top);
            Assert.Equal("FORMATION", tops[1].Level);

            var file = Path.Combine(Directory.CreateTempSubdirectory("dorvorio-welltops").FullName, "tops.csv");
            io.SaveWelltops(file, tops);
            var reloaded = io.LoadWelltops(new StreamReader(file));
            // The round trip compares only the five file columns. Level is left out of the
            // comparison.
            Assert.Equal(tops.Select(t => (t.Well, t.NpdId, t.Name, t.Top, t.TvdTop)),
                reloaded.Select(t => (t.Well, t.NpdId, t.Name, t.Top, t.TvdTop)));
        }

        [Fact]
        public void TheManagerGivesAFormationsThicknessesTheirAverageAndBases()
        {
            var manager = new WelltopsManager();
            // Two tops of one formation, one per well. Base is not a CSV column, so the test sets
            // it after loading: 100 below Top for 25/8-4 and 200 below for 25/8-5.
            manager.LoadWelltopsFromStream(Header + "25/8-4,1234,UTSIRA FM,1000,990\n25/8-5,1235,UTSIRA FM,1100,1090\n");
            foreach (Welltop top in manager.GetAllWelltops()) top.Base = top.Top + (top.Well == "25/8-4" ? 100 : 200);

            // The average is taken over the Base-minus-Top thicknesses: (100 + 200) / 2 = 150.
            Assert.Equal(150, manager.GetFormationAverageThickness("UTSIRA FM"));
            // Thicknesses come back in the order of the wells asked for. 15/9-1 has no top of this
            // formation and gives 0 rather than being left out.
            Assert.Equal(new[] { 200.0, 0 }, manager.GetFormationThicknesses("UTSIRA FM", new[] { "25/8-5", "15/9-1" }));
            // The base depth is the Base set above: Top 1000 + 100 = 1100 for 25/8-4.
            Assert.Equal(new[] { 1100.0 }, manager.GetWelltopBaseDepths("UTSIRA FM", new[] { "25/8-4" }));
        }

        [Fact]
        public void ShortRowStopsTheReadAndKeepsTheRowsBeforeIt()
        {
            var text = Header +
                       "25/8-4,1234,NORDLAND GP,151,150\n" +
                       "25/8-4,1234,DRAUPNE FM\n" +
                       "25/8-4,1234,UTSIRA FM,1012,1001\n";

            var tops = new WelltopsIoCsv().LoadWelltops(new StringReader(text));

            // The DRAUPNE row has only three fields, and reading stops there. The UTSIRA row after
            // it is not read either, so only the row before it is kept.
            Assert.Equal("NORDLAND GP", Assert.Single(tops).Name);
        }
    }
}
