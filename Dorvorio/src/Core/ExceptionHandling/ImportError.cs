/*
 * Plain record of one import problem: the sheet, the cell reference and the message describing
 * what went wrong there.
 */
namespace Dorvorio.Core.ExceptionHandling
{
	public class ImportError
	{
		public string SheetName { get; set; }
		public string Cell { get; set; }
		public string ErrorMessage { get; set; }
		
		public ImportError (string sheetName, string cell, string errorMessage)
		{
			SheetName = sheetName;
			Cell = cell;
			ErrorMessage = errorMessage;
		}
	}
}
