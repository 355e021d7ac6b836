// Stand-in for FlexFramework.Excel (Unity asset): a workbook (.xlsx, .xlsm, .xls) read through NPOI.
using System.Collections;
using System.IO;
using NPOI.SS.UserModel;

namespace FlexFramework.Excel
{
    public class WorkBook
    {
        private readonly IWorkbook _workbook;

        public WorkBook(string path)
        {
            using var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            _workbook = WorkbookFactory.Create(stream);
        }

        /// <summary>
        /// Reading problems throw, as with the path alone; nothing is written to the list.
        /// </summary>
        public WorkBook(string path, IList errors) : this(path)
        {
        }

        public WorkBook(Stream stream)
        {
            _workbook = WorkbookFactory.Create(stream);
        }

        public int Count => _workbook.NumberOfSheets;

        public WorkSheet this[int index] => new WorkSheet(_workbook.GetSheetAt(index));

        /// <summary>The sheet with this name, or null.</summary>
        public WorkSheet this[string name]
        {
            get
            {
                var sheet = _workbook.GetSheet(name);
                return sheet == null ? null : new WorkSheet(sheet);
            }
        }
    }
}
