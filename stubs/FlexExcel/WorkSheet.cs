// Stand-in for FlexFramework.Excel (Unity asset): a worksheet whose cells are looked up by
// address ("D7"), read through NPOI.
using NPOI.SS.UserModel;
using NPOI.SS.Util;

namespace FlexFramework.Excel
{
    public class WorkSheet
    {
        private readonly ISheet _sheet;

        public WorkSheet(ISheet sheet)
        {
            _sheet = sheet;
        }

        public string Name => _sheet.SheetName;

        /// <summary>The cell at an A1-style address; a cell never written gives a null Value.</summary>
        public Cell this[string address]
        {
            get
            {
                var reference = new CellReference(address);
                var cell = _sheet.GetRow(reference.Row)?.GetCell(reference.Col);
                return new Cell(cell);
            }
        }
    }
}
