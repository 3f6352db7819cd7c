// Stand-in for the Excel automation library (Microsoft.Office.Interop.Excel), handed on to ClosedXML;
// not the product's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>An Excel instance. It has no window: a new workbook that is never saved while the
    /// instance is visible is written to a file in the temp folder and that file's path is printed
    /// to standard output (see <see cref="Visible"/>).</summary>
    public class Application
    {
        private readonly Workbooks m_workbooks;
        private bool m_visible;

        /// <summary>Starts an instance with no workbook open, not visible.</summary>
        public Application()
        {
            m_workbooks = new Workbooks(this);
        }

        /// <summary>The open workbooks.</summary>
        public Workbooks Workbooks
        {
            get { return m_workbooks; }
        }

        /// <summary>Setting it true shows the user every open workbook that was never saved: each is
        /// written to a temp .xlsx, whose path is printed once; later changes rewrite that file.</summary>
        public bool Visible
        {
            get { return m_visible; }
            set
            {
                m_visible = value;
                if (value)
                {
                    m_workbooks.ShowUnsaved();
                }
            }
        }

        /// <summary>Whether Excel would ask before discarding changes; the stand-in never asks.</summary>
        public bool DisplayAlerts { get; set; }

        /// <summary>The Excel version, as Excel gives it ("16.0").</summary>
        public string Version
        {
            get { return "16.0"; }
        }

        /// <summary>Closes every workbook without saving.</summary>
        public void Quit()
        {
            m_workbooks.Close();
        }

        /// <summary>The error Excel raises through automation (HRESULT 0x800A03EC).</summary>
        internal static COMException Error(string message)
        {
            return new COMException(message, unchecked((int)0x800A03EC));
        }

        internal static bool IsGiven(object value)
        {
            return value != null && !(value is Missing);
        }
    }

    /// <summary>The workbooks open in an <see cref="Application"/>.</summary>
    public class Workbooks
    {
        private readonly Application m_application;
        private readonly List<_Workbook> m_items = new List<_Workbook>();
        private int m_newCount;

        internal Workbooks(Application application)
        {
            m_application = application;
        }

        /// <summary>Opens an .xlsx/.xlsm file. Only Filename and ReadOnly count: a workbook opened read-only
        /// is never written back to its file. A file that is missing or cannot be read raises a
        /// <see cref="COMException"/>, as Excel does.</summary>
        public Workbook Open(object Filename, object UpdateLinks, object ReadOnly, object Format, object Password,
            object WriteResPassword, object IgnoreReadOnlyRecommended, object Origin, object Delimiter,
            object Editable, object Notify, object Converter, object AddToMru, object Local, object CorruptLoad)
        {
            string path = Filename as string;
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                throw Application.Error("'" + path + "' could not be found. Check the spelling of the file name, "
                    + "and verify that the file location is correct.");
            }

            path = Path.GetFullPath(path);
            XLWorkbook book;
            try
            {
                // Read into memory without locking the file, as Excel's read-only open does.
                MemoryStream content = new MemoryStream();
                using (FileStream file = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    file.CopyTo(content);
                }
                content.Position = 0;
                book = new XLWorkbook(content);
            }
            catch (Exception e)
            {
                throw Application.Error("Excel cannot open the file '" + path + "': " + e.Message);
            }

            bool readOnly = Application.IsGiven(ReadOnly) && Convert.ToBoolean(ReadOnly);
            Workbook workbook = new Workbook(m_application, book, Path.GetFileName(path), path, readOnly);
            m_items.Add(workbook);
            return workbook;
        }

        /// <summary>Creates a new, never saved workbook with one sheet, "Sheet1". Template is ignored.</summary>
        public Workbook Add(object Template)
        {
            XLWorkbook book = new XLWorkbook();
            book.AddWorksheet("Sheet1");
            m_newCount++;
            Workbook workbook = new Workbook(m_application, book, "Book" + m_newCount, null, false);
            m_items.Add(workbook);
            if (m_application.Visible)
            {
                workbook.Changed();
            }
            return workbook;
        }

        /// <summary>Closes every open workbook without saving.</summary>
        public void Close()
        {
            foreach (_Workbook workbook in m_items.ToArray())
            {
                workbook.Close(false, Type.Missing, Type.Missing);
            }
        }

        internal void Remove(_Workbook workbook)
        {
            m_items.Remove(workbook);
        }

        internal void ShowUnsaved()
        {
            foreach (_Workbook workbook in m_items)
            {
                workbook.Changed();
            }
        }
    }
}
