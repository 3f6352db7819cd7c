// Stand-in for the Excel automation library (Microsoft.Office.Interop.Excel), handed on to ClosedXML;
// not the product's code.
using System;
using System.IO;
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>A workbook held in memory by ClosedXML. As in the interop, <see cref="Workbook"/> is
    /// a <c>_Workbook</c>.</summary>
    public class _Workbook
    {
        private readonly Application m_application;
        private readonly XLWorkbook m_book;
        private readonly string m_name;
        private string m_fullName;
        private bool m_readOnly;
        private string m_shownPath;

        internal _Workbook(Application application, XLWorkbook book, string name, string fullName, bool readOnly)
        {
            m_application = application;
            m_book = book;
            m_name = name;
            m_fullName = fullName;
            m_readOnly = readOnly;
        }

        /// <summary>The worksheets, in sheet order.</summary>
        public Sheets Worksheets
        {
            get { return new Sheets(this); }
        }

        /// <summary>The sheets, in sheet order (a workbook here has worksheets only).</summary>
        public Sheets Sheets
        {
            get { return new Sheets(this); }
        }

        internal XLWorkbook Book
        {
            get { return m_book; }
        }

        /// <summary>Closes the workbook. Changes are saved only when SaveChanges is true: to the
        /// workbook's file, or to Filename if it has none.</summary>
        public void Close(object SaveChanges, object Filename, object RouteWorkbook)
        {
            if (Application.IsGiven(SaveChanges) && Convert.ToBoolean(SaveChanges))
            {
                string path = m_fullName ?? (Filename as string);
                if (path == null)
                {
                    throw Application.Error("The workbook has no file to be saved to.");
                }
                if (m_readOnly && m_fullName != null)
                {
                    throw Application.Error("'" + m_name + "' is read-only.");
                }
                Write(path);
            }

            m_book.Dispose();
            m_application.Workbooks.Remove(this);
        }

        /// <summary>Saves the workbook to Filename as .xlsx, whatever FileFormat asks for; the other
        /// arguments are ignored. The workbook then belongs to that file.</summary>
        public void _SaveAs(object Filename, object FileFormat, object Password, object WriteResPassword,
            object ReadOnlyRecommended, object CreateBackup, XlSaveAsAccessMode AccessMode, object ConflictResolution,
            object AddToMru, object TextCodepage, object TextVisualLayout)
        {
            string path = Filename as string;
            if (string.IsNullOrEmpty(path))
            {
                throw Application.Error("SaveAs needs a file name.");
            }

            path = Path.GetFullPath(path);
            if (m_readOnly && string.Equals(path, m_fullName, StringComparison.OrdinalIgnoreCase))
            {
                throw Application.Error("'" + m_name + "' is read-only.");
            }
            Write(path);
            m_fullName = path;
            m_readOnly = false;
        }

        /// <summary>Called after every change: a never saved workbook of a visible Excel is (re)written
        /// to its temp file; the first time, the file's path is printed.</summary>
        internal void Changed()
        {
            if (!m_application.Visible || m_fullName != null)
            {
                return;
            }

            bool first = m_shownPath == null;
            if (first)
            {
                m_shownPath = Path.Combine(Path.GetTempPath(),
                    m_name + "-" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".xlsx");
            }
            Write(m_shownPath);
            if (first)
            {
                Console.WriteLine("Excel shows workbook " + m_name + ": " + m_shownPath);
            }
        }

        private void Write(string path)
        {
            try
            {
                // Through a memory stream: ClosedXML's SaveAs(path) refuses extensions other than .xlsx
                // and .xlsm, and ClosedXML keeps the stream: the next save reads what this one wrote.
                MemoryStream content = new MemoryStream();
                m_book.SaveAs(content);
                File.WriteAllBytes(path, content.ToArray());
            }
            catch (Exception e)
            {
                throw Application.Error("Excel cannot save '" + path + "': " + e.Message);
            }
        }
    }

    /// <summary>A workbook, as Workbooks.Open and Workbooks.Add give it.</summary>
    public class Workbook : _Workbook
    {
        internal Workbook(Application application, XLWorkbook book, string name, string fullName, bool readOnly)
            : base(application, book, name, fullName, readOnly)
        {
        }
    }

    /// <summary>The sheets of a workbook, indexed from 1 in sheet order (or by name).</summary>
    public class Sheets
    {
        private readonly _Workbook m_workbook;

        internal Sheets(_Workbook workbook)
        {
            m_workbook = workbook;
        }

        /// <summary>The number of sheets.</summary>
        public int Count
        {
            get { return m_workbook.Book.Worksheets.Count; }
        }

        /// <summary>The <see cref="Worksheet"/> at a 1-based position, or of a name.</summary>
        public object this[object Index]
        {
            get { return get__Default(Index); }
        }

        /// <summary>The <see cref="Worksheet"/> at a 1-based position, or of a name.</summary>
        public object get__Default(object Index)
        {
            IXLWorksheet sheet;
            string name = Index as string;
            if (name != null)
            {
                if (!m_workbook.Book.TryGetWorksheet(name, out sheet))
                {
                    throw Application.Error("There is no sheet named '" + name + "'.");
                }
            }
            else
            {
                int position = Convert.ToInt32(Index);
                if (position < 1 || position > Count)
                {
                    throw Application.Error("Sheet index " + position + " is out of range.");
                }
                sheet = m_workbook.Book.Worksheet(position);
            }
            return new Worksheet(m_workbook, sheet);
        }
    }
}
