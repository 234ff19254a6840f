// Stand-in for Excel's interop assembly, used by 003 and 004 to save and open .xlsx files. Excel
// is a host program and is not here: the application object can be made and quit, and every
// workbook operation says that Excel is missing with the exception the programs' catch paths
// report.
using System;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlSaveAsAccessMode
    {
        xlNoChange = 1,
        xlShared = 2,
        xlExclusive = 3
    }

    public enum XlCellType
    {
        xlCellTypeLastCell = 11
    }

    public class Application
    {
        public bool Visible { get; set; }
        public Workbooks Workbooks { get; } = new Workbooks();

        public void Quit()
        {
        }

        internal static Exception Missing()
        {
            return new COMException("Microsoft Excel is not installed here");
        }
    }

    public class Workbooks
    {
        public Workbook Add(object template)
        {
            throw Application.Missing();
        }

        public Workbook Open(string Filename, object UpdateLinks = null, object ReadOnly = null)
        {
            throw Application.Missing();
        }
    }

    public class Workbook
    {
        public Sheets Sheets => throw Application.Missing();

        public void SaveAs(object fileName, object fileFormat = null, object password = null, object writeResPassword = null, object readOnlyRecommended = null,
            object createBackup = null, XlSaveAsAccessMode accessMode = XlSaveAsAccessMode.xlNoChange, object conflictResolution = null, object addToMru = null,
            object textCodepage = null, object textVisualLayout = null, object local = null)
        {
            throw Application.Missing();
        }

        public void Close(object saveChanges = null)
        {
            throw Application.Missing();
        }
    }

    public class Sheets
    {
        public dynamic this[object index] => throw Application.Missing();
    }

    public class Worksheet
    {
        public Range Cells => throw Application.Missing();
        public Ranges Range => throw Application.Missing();
    }

    /// <summary>
    /// The sheet's ranges, indexed by their first and last cell.
    /// </summary>
    public class Ranges
    {
        public Range this[object first, object last] => throw Application.Missing();
    }

    public class Range
    {
        public object this[object row, object column]
        {
            get => throw Application.Missing();
            set => throw Application.Missing();
        }

        public dynamic Value
        {
            get => throw Application.Missing();
            set => throw Application.Missing();
        }

        public dynamic Value2
        {
            get => throw Application.Missing();
            set => throw Application.Missing();
        }

        public int Row => throw Application.Missing();

        public Range SpecialCells(XlCellType type)
        {
            throw Application.Missing();
        }
    }
}
