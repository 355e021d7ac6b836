using EGIS.ShapeFileLib;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Dorvorio.Core.Common
{
    /// <summary>
    /// A table of string rows that share one ordered key set. The cursor runs from -1 (before the
    /// first row) to NumRows (after the last row).
    /// </summary>
    public class Report : IReport
    {
        private IList<IDictionary<string, string>> _recordList;
        private int _cursorPos = -1;
        /// <summary>
        /// Until a row is added, Attributes holds a single empty name, so an empty report shows one
        /// column.
        /// </summary>
        private string[] _attributes = { "" };

        public Report()
        {
            _recordList = new List<IDictionary<string, string>>();
            _attributes = new string[] { string.Empty };
        }

        public Report(int capacity)
        {
            _recordList = new List<IDictionary<string, string>>(capacity);
            _attributes = new string[] { string.Empty };
        }

        public Report(IDictionary<string, string> row)
        {
            _recordList = new List<IDictionary<string, string>>();
            // The list is empty here, so this first row sets the attribute list.
            AddRow(row);
        }

        /// <summary>
        /// Adds a row to the set of records for the report.
        /// Note that all rows must contain the same set of attributes! 
        /// </summary>
        /// <param name="row">Report row to add to report</param>
        public bool AddRow(IDictionary<string, string> row)
        {
            bool addedOk = false;
            //check that this row of data can be added.  
            if (_recordList.Count > 0)
            {
                //Add only if this row has the same attributes, in the same order,
                //as already added rows

                if (row.Keys.SequenceEqual(_attributes))
                {
                    // Keys are compared in enumeration order. After a row keyed a,b, a row keyed
                    // b,a is rejected and AddRow returns false without throwing.
                    _recordList.Add(row);
                    addedOk = true;
                }
            }
            else
            {
                _recordList.Add(row);
                // The first row fixes the column names and their order for every later row.
                _attributes = row.Keys.ToArray();
                addedOk = true;
            }
            return addedOk;
        }


        /// <summary>
        /// Gets an array of report attributes  (field names)
        /// </summary>
        public string[] Attributes { get { return _attributes; } }

        #region DataReader methods

        /// <summary>
        /// Sets the cursor to be after the last record in the Report.
        /// A call to IsAfterLast will now return TRUE.
        /// n.b. The cursor will be set to be before the first record, if there are no records in the Report.
        /// </summary>
        public void AfterLast()
        {
            if (_recordList.Count > 0)
            {
                // NumRows is the after-last position. For 3 rows the cursor becomes 3.
                _cursorPos = _recordList.Count;
            }
            else
            {
                _cursorPos = -1;
            }
        }

        /// <summary>
        /// Sets the cursor to be before the first record in the Report.
        /// A call to IsBeforeFirst will now return TRUE if there are records in the Report.
        /// </summary>
        public void BeforeFirst()
        {
            _cursorPos = -1;
        }

        /// <summary>
        /// Gets the current cursor position in the Report.
        /// </summary>
        public int CurrentRow { get { return _cursorPos; } }

        /// <summary>
        /// Moves cursor to first record in Report.
        /// Note that if trying to move to the first record here
        /// will cause the cursor to jump beyond the end of the records
        /// then it will not be moved there and the cursor will not move 
        /// from the current position and the value returned by the function will be FALSE
        /// </summary>
        /// <returns>True if the move to the first position was successful, false otherwise</returns>
        public bool First()
        {
            if (_recordList.Count > 0)
            {
                _cursorPos = 0; // Front position
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Indicates whether the cursor is after the last record is the Report.
        /// Will return FALSE if there are no records in the Report.
        /// </summary>
        public bool IsAfterLast
        {
            get { return (_cursorPos == _recordList.Count) && (_recordList.Count > 0); }
        }

        /// <summary>
        /// Indicates whether the cursor is before the first record is the Report.
        /// Will return FALSE if there are no records in the Report.
        /// </summary>
        public bool IsBeforeFirst
        {
            get { return (_cursorPos == -1) && (_recordList.Count > 0); }
        }

        /// <summary>
        /// Indicates whether the reader is positioned on the first record.
        /// Will return FALSE if there are no records in the Report.
        /// </summary>
        public bool IsFirst
        {
            get { return (_cursorPos == 0); }
        }

        /// <summary>
        /// Indicates whether the reader is positioned on the last record.
        /// Will return FALSE if there are no records in the Report.
        /// </summary>
        public bool IsLast
        {
            get { return (_cursorPos == (_recordList.Count - 1)) && (_recordList.Count > 0); }
        }

        /// <summary>
        /// Moves cursor to the last record in Report.
        /// Note that if trying to move to the last record here
        /// will cause the cursor to jump beyond the end of the records
        /// then it will not be moved there and the cursor will not move 
        /// from the current position and the value returned by the function will be FALSE
        /// </summary>
        /// <returns>TRUE if the move to the last position is possible (i.e. there are records to read) 
        /// otherwise FALSE</returns>
        public bool Last()
        {
            if (_recordList.Count > 0)
            {
                _cursorPos = _recordList.Count - 1;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Moves cursor forward by one row in the Report.
        /// The cursor never moves beyond the position after the last row.
        /// </summary>
        /// <returns>True if the cursor is positioned on a row in the report after the move</returns>
        public bool Next()
        {
            // Starting from -1, the first Next lands on row 0. With 3 rows, Next from 2 moves to 3
            // and returns false, and further calls stay at 3.
            _cursorPos++;
            if (_cursorPos > _recordList.Count)
            {
                _cursorPos = _recordList.Count;
            }
            if (_cursorPos == _recordList.Count)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Gets the number of rows in the Report.
        /// </summary>
        public int NumRows { get { return _recordList.Count; } }

        /// <summary>
        /// Moves cursor backwards by one row in the Report.
        /// The cursor never moves before the position before the first row.
        /// </summary>
        /// <returns>True if the cursor is positioned on a row in the report after the move</returns>
        public bool Previous()
        {
            // Previous is clamped at -1. From row 0 it moves to -1 and returns false.
            _cursorPos--;
            if (_cursorPos < -1)
            {
                _cursorPos = -1;
            }
            if (_cursorPos == -1)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        #endregion

        #region Indexers
        /// <summary>
        /// Get the value of the attribute (field) in the current row/record
        /// </summary>
        public string this[string propertyName]
        {
            get
            {
                string value;

                // Off a row, with a null name or with an unknown attribute, the result is an empty
                // string rather than an exception.
                if (_cursorPos > -1 && _cursorPos < _recordList.Count)
                {
                    try
                    {
                        value = _recordList[_cursorPos][propertyName];
                    }
                    catch (ArgumentNullException)
                    {
                        value = string.Empty;
                    }
                    catch (ArgumentException)
                    {
                        value = string.Empty;
                    }
                    catch (Exception)
                    {
                        value = string.Empty;
                    }
                }
                else
                {
                    return string.Empty;
                }
                return value;
            }
        }

        /// <summary>
        /// Get the row, i.e. the set of values from all the attributes (fiels) for a specific row (record).
        /// </summary>
        public IDictionary<string, string> this[int index]
        {
            get
            {
                // Unlike the string indexer, an index out of range throws.
                if (index >= 0 && index < NumRows)
                {
                    return _recordList[index];
                }
                else
                {
                    throw new IndexOutOfRangeException(string.Format("Invalid index ({0}) into IReport with {1} rows.", index, NumRows));
                }
            }
        }

        #endregion

        #region Enumerable methods

        public IEnumerator<IDictionary<string, string>> GetEnumerator()
        {
            // Enumeration walks all rows directly. It ignores the cursor and does not move it.
            return _recordList.GetEnumerator();
        }


        #endregion

        public override string ToString()
        {
            return string.Format("Report: {0} rows, {1} columns (cursor@ {2}", _recordList.Count, _attributes.Length, _cursorPos);
        }

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        #endregion

    }
}
