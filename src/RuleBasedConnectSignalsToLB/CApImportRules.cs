/*
 * Imports two rule lookup tables, a path table and a pin table, from one worksheet of an Excel
 * workbook into a CApImportRulesParams object, and reports any failure through its ImportResult
 * and Errors. Import first settles the workbook path, either by checking a path the caller gave or
 * by asking the user with an open-file dialog. It then starts Excel, opens the workbook and hands
 * over to ImportFromSheet. ProcessHeaders finds the column of each expected caption in row 1 and
 * stores two column maps, which the row importers then use to read rows 2 onward until each table
 * reaches a fully empty row. Once the try block in Import is entered, Excel is quit in its finally
 * block whatever the outcome.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using SolroTor.RuleBasedConnectSignalsToLB.Resources;
using Microsoft.Office.Interop.Excel;
using EngineeringInternalExtension;
using _Workbook = Microsoft.Office.Interop.Excel._Workbook;

namespace SolroTor.RuleBasedConnectSignalsToLB
{
  public class CApImportRules : CApRBCExcelManager
  {
    /// <summary>
    /// Captions accepted in row 1, each with a spaced and an unspaced spelling, matched after
    /// trimming and ignoring case. The Signal captions are the same for both tables, so the table a
    /// Signal column belongs to is decided by its position, not its text.
    /// </summary>
    public const string HEADER_PATH_LOOKUP_RESOURCE	= "Resource Name";
    public const string HEADER_PATH_LOOKUP_RESOURCE2	= "ResourceName";
    public const string HEADER_PATH_LOOKUP_SIGNAL		= "Signal Name";
    public const string HEADER_PATH_LOOKUP_SIGNAL2		= "SignalName";
    public const string HEADER_PIN_LOOKUP_PIN		    = "Pin Name";
    public const string HEADER_PIN_LOOKUP_PIN2		    = "PinName";
    public const string HEADER_PIN_LOOKUP_SIGNAL		= "Signal Name";
    public const string HEADER_PIN_LOOKUP_SIGNAL2		= "SignalName";

    /// <summary>
    /// The declared order is the order the headers must appear in, left to right; Count is only the
    /// number of kinds, used to size loops and maps.
    /// </summary>
    public enum ePathLookupColumnType{ Resource, Signal, Count };
    public enum ePinLookupColumnType { Pin, Signal, Count };

    /// <summary>
    /// Result of choosing a workbook: the path, and whether opening was confirmed, either by an
    /// existing given path or by OK in the dialog.
    /// </summary>
    private class FileOpenInfo
    {
      public bool OpenConfirmed = false;
      public string FilePath = String.Empty;
    }

    /// <summary>
    /// Column kind to 1-based Excel column; set by ProcessHeaders only after all four headers were
    /// found, then used by the row importers to address cells.
    /// </summary>
    private Dictionary<ePathLookupColumnType, int> _pathLookupColToIndexMap;
    private Dictionary<ePinLookupColumnType, int> _pinLookupColToIndexMap;
    /// <summary>
    /// Set when a row has every cell of that table empty; from then on that table is skipped while
    /// the other table keeps reading rows.
    /// </summary>
    private bool _pathLookupValuesFinished;
    private bool _pinLookupValuesFinished;

    int _currentSheetIndex = -1;

    public CApImportRules() { }

    /// <summary>
    /// Returns false on the failures detected along the way, with ImportResult telling why. A
    /// cancelled dialog returns true with ImportResult UserAbort and empty tables, so only
    /// ImportResult tells a cancel from a successful import. A non-empty Params.FilePath skips the
    /// dialog, but the file must exist, otherwise the result is FileNotFound before Excel is even
    /// checked.
    /// </summary>
    public bool Import(CApImportRulesParams importParams)
    {
      Params = importParams;
      // Resets the result, creates empty message lists that the error paths add to, and drops
      // pairs left from an earlier run.
      Params.PrepareDefaultOutput();

      FileOpenInfo info = null;
      if (!string.IsNullOrEmpty(Params.FilePath))
      {
        if(!ValidateFilePath(Params.FilePath, out info))
        {
          return false;
        }
      }
      if(!TxAssemblyInfoEx.IsExcelInstalled(true, ""))
      {
        Params.ImportResult = CApImportRulesParams.eImportResult.ExcelFailed;
        return false;
      }

      bool res = false;
      bool waitCursorUsed = false;
      try
      {
        // ShowOpenDialog returns true even on cancel, so the OpenConfirmed test is what stops a
        // cancelled import.
        res = info != null || ShowOpenDialog(out info);
        if (res && null != info && info.OpenConfirmed)
        {
          CApRBCUtils.StartWaitCursor();
          waitCursorUsed = true;
          // If Start fails, no workbook is opened and the result is ExcelFailed.
          res = Start();
          if (res)
          {
            res = OpenWorkbook(info);
            if (res)
            {
              // Only sheet index 0 is imported, and the import stops at the first header or row
              // error.
              res = ImportFromSheet(0);
            }
          }
          else
          {
            Params.ImportResult = CApImportRulesParams.eImportResult.ExcelFailed;
          }
        }
      }
      catch (COMException e)
      {
        // Catch the Excel app terminate before close warning dialog scenario.
        int excelHRFail = e.ErrorCode;
        // Any COM failure from Excel at any step ends the import as ExcelFailed.
        res = false;
        Params.ImportResult = CApImportRulesParams.eImportResult.ExcelFailed;
      }
      finally
      {
        // Runs after success, failure and COM errors alike; the wait cursor is ended only if it
        // was started.
        Quit();
        if (waitCursorUsed)
        {
          CApRBCUtils.EndWaitCursor();
        }
      }
      return res;
    }

    /// <summary>
    /// Typed view of the base-class _params field; the as-cast yields null if _params holds another
    /// type.
    /// </summary>
    private CApImportRulesParams Params
    {
      get { return _params as CApImportRulesParams; }
      set { _params = value; }
    }

    /// <summary>
    /// Sets the en-US culture around the Workbooks.Open call and restores the thread culture
    /// afterwards; true is passed for the read-only argument. On success the path is recorded in
    /// Params.FilePath. A missing Excel instance or a null workbook sets ExcelFailed.
    /// </summary>
    private bool OpenWorkbook(FileOpenInfo openInfo)
    {
      bool success = false;
      if (null != _excelApp)
      {
        SetThreadCultureInfo(new System.Globalization.CultureInfo("en-US"));
        _workbook = _excelApp.Workbooks.Open((object)openInfo.FilePath, System.Type.Missing,
                                     (object)true, (object)5, "", "", (object)true,
                                     XlPlatform.xlWindows, "\t", (object)false, (object)false,
                                     (object)0, (object)true, System.Type.Missing, System.Type.Missing);
        ResetThreadCultureInfo();
        if (null != _workbook)
        {
          Params.FilePath = openInfo.FilePath;
          success = true;
        }
      }
      if (!success)
      {
        Params.ImportResult = CApImportRulesParams.eImportResult.ExcelFailed;
      }
      return success;
    }

    /// <summary>
    /// Keeps the index only when the base-class selection succeeds; otherwise sets ExcelFailed.
    /// </summary>
    private bool SelectWorkbookSheet(int sheetIndex)
    {
      if (SelectSheet(sheetIndex))
      {
        _currentSheetIndex = sheetIndex;
        return true;
      }
      Params.ImportResult = CApImportRulesParams.eImportResult.ExcelFailed;
      return false;
    }

    /// <summary>
    /// Always returns true and always creates info; only info.OpenConfirmed tells OK from cancel.
    /// On OK the chosen file is also stored in Params.OpenedBrowsePath; on cancel the result
    /// becomes UserAbort.
    /// </summary>
    private bool ShowOpenDialog(out FileOpenInfo info)
    {
      bool res = false;
      info = null;

      OpenFileDialog openDlg = new OpenFileDialog();
      if(!string.IsNullOrEmpty(Params.BrowseDialogTitle))
      {
        openDlg.Title = Params.BrowseDialogTitle;
      }
        
      openDlg.CheckPathExists = true;
      openDlg.DefaultExt = "xlsx";
      openDlg.Filter = "Excel Files (*.xls;*.xlsx;*.xlsm)|*.xls;*.xlsx;*.xlsm";
      openDlg.AddExtension = true;

      // Null means no existing folder was found, so the dialog keeps its own default folder.
      string initialDir = CalculateInititalDirectory();
      if (null != initialDir)
      {
        openDlg.InitialDirectory = initialDir;
      }

      res = true;

      info = new FileOpenInfo();
      info.OpenConfirmed = (openDlg.ShowDialog() == DialogResult.OK);
      if(info.OpenConfirmed)
      {
        info.FilePath = Params.OpenedBrowsePath = openDlg.FileName;
      }
      else
      {
        Params.ImportResult = CApImportRulesParams.eImportResult.UserAbort;
      }
      return res;
    }

    /// <summary>
    /// Prefers the folder derived from Params.InitialBrowsePath, and falls back to
    /// CApRulesApp.DefaultImportPath when that path is empty or yields no existing directory; can
    /// return null.
    /// </summary>
    private string CalculateInititalDirectory()
    {
      string res = null;
      if(!string.IsNullOrEmpty(Params.InitialBrowsePath))
      {
        res = CApRBCUtils.GetExistingDirectory(Params.InitialBrowsePath);
      }

      if(null == res)
      {
        res = CApRBCUtils.GetExistingDirectory(CApRulesApp.DefaultImportPath);
      }
 
      return res;
    }

    private string CalculateExistingFilePath()
    {
      string res = null;
      if (!string.IsNullOrEmpty(Params.InitialBrowsePath))
      {
        if (CApRBCUtils.FileExists(Params.InitialBrowsePath))
        {
          return Params.InitialBrowsePath;
        }
      }
      return res;
    }

    /// <summary>
    /// A path given by the caller is accepted only if the file exists; the info is then already
    /// confirmed, so no dialog is shown.
    /// </summary>
    private bool ValidateFilePath(string filePath, out FileOpenInfo info)
    {
      info = null;
      if(CApRBCUtils.FileExists(filePath))
      {
        info = new FileOpenInfo();
        info.FilePath = filePath;
        info.OpenConfirmed = true;
        return true;
      }
      Params.ImportResult = CApImportRulesParams.eImportResult.FileNotFound;
      return false;
    }

    /// <summary>
    /// Headers must be mapped before rows are read, since the row importers address every cell
    /// through the maps ProcessHeaders stores.
    /// </summary>
    private bool ImportFromSheet(int sheetIndex)
    {
      SelectWorkbookSheet(sheetIndex);

      bool success = ProcessHeaders();
      if (success)
      {
        success = ImportAllData();
      }

      return success;
    }

    /// <summary>
    /// Scans row 1 from column A for at most 14 columns (4 expected plus 10 spare), stopping as
    /// soon as all 4 are mapped. Empty cells are skipped. Non-empty captions before a table's first
    /// column are ignored, but once a table's first column is found, the next non-empty caption
    /// must be that table's next column, or MissingColumnFound names the expected caption.
    /// </summary>
    private bool ProcessHeaders()
    {
      bool success = true;
      const int PATH_LOOKUP_COL_COUNT = (int)ePathLookupColumnType.Count;
      const int PIN_LOOKUP_COL_COUNT = (int)ePinLookupColumnType.Count;
      const int TOTAL_COL_COUNT = PATH_LOOKUP_COL_COUNT + PIN_LOOKUP_COL_COUNT;

      Dictionary<ePathLookupColumnType, int> pathLookupColToIndexMap  = new Dictionary<ePathLookupColumnType, int>(PATH_LOOKUP_COL_COUNT);
      Dictionary<ePinLookupColumnType, int> pinLookupColToIndexMap    = new Dictionary<ePinLookupColumnType, int>(PIN_LOOKUP_COL_COUNT);

      Dictionary<ePathLookupColumnType, List<string>> pathColumnToHardcodedCaptions = PathColumnToHardcodedCaptions();
      Dictionary<ePinLookupColumnType, List<string>> pinColumnToHardcodedCaptions = PinColumnToHardcodedCaptions();

      int MAX_COL_LIMIT = 10;
      int COL_COUNT_LIMIT = TOTAL_COL_COUNT + MAX_COL_LIMIT;

      //row indexes in Excel start from 1
      int xlRow = 1;
      int loadedColIndex = 0;

      int currentPathLookupColIndex = 0;
      int currentPinLookupColIndex = 0;

      // Example: A–E holding 'Resource Name', 'Signal Name', 'Notes', 'PinName', 'Signal Name'
      // give path {Resource 1, Signal 2}. 'Notes' is ignored because no pin column has been found
      // yet. Pin becomes {Pin 4, Signal 5}, and the loop ends with loadedColIndex 4.
      for (int col = 0; success && col < COL_COUNT_LIMIT && loadedColIndex < TOTAL_COL_COUNT; col++)
      {
        int xlCol = col + 1;
        object cellValue = GetCellValue(xlRow, col + 1);
        if (null != cellValue)
        {
          string caption = cellValue.ToString();
          ePathLookupColumnType? pathColType = null;
          ePinLookupColumnType? pinColType = null;
          // Pin captions are tested only after both path columns are found, which is how the two
          // identical Signal captions go to different tables.
          if (currentPathLookupColIndex < PATH_LOOKUP_COL_COUNT)
          {
            ePathLookupColumnType currentType = (ePathLookupColumnType)currentPathLookupColIndex;
            if (Match(caption, pathColumnToHardcodedCaptions[currentType]))
            {
              pathColType = currentType;
              currentPathLookupColIndex++;
            }
            else if (currentPathLookupColIndex > 0)
            {
              // A gap is allowed only before the first column of a table; 'Resource Name' followed
              // directly by 'Pin Name' fails here, reporting 'Signal Name' as missing.
              Params.ImportResult = CApImportRulesParams.eImportResult.MissingColumnFound;
              Params.Errors.Add(string.Format(StringTable.ImportErrorMissingColumn, pathColumnToHardcodedCaptions[currentType][0]));
              success = false;
              break;
            }
          }
          else if(currentPinLookupColIndex < PIN_LOOKUP_COL_COUNT)
          {
            ePinLookupColumnType currentType = (ePinLookupColumnType)currentPinLookupColIndex;
            if (Match(caption, pinColumnToHardcodedCaptions[currentType]))
            {
              pinColType = currentType;
              currentPinLookupColIndex++;
            }
            else if(currentPinLookupColIndex > 0)
            {
              Params.ImportResult = CApImportRulesParams.eImportResult.MissingColumnFound;
              Params.Errors.Add(string.Format(StringTable.ImportErrorMissingColumn, pinColumnToHardcodedCaptions[currentType][0]));
              success = false;
              break;
            }
          }

          if (pathColType.HasValue)
          {
            ePathLookupColumnType columnType = pathColType.Value;
            if (!pathLookupColToIndexMap.ContainsKey(columnType))
            {
              pathLookupColToIndexMap.Add(columnType, xlCol);
              loadedColIndex++;
            }
          }
          else if (pinColType.HasValue)
          {
            ePinLookupColumnType columnType = pinColType.Value;
            if (!pinLookupColToIndexMap.ContainsKey(columnType))
            {
              pinLookupColToIndexMap.Add(columnType, xlCol);
              loadedColIndex++;
            }
          }
        }
      }
      // Reached when the scan ran out of columns. If the path columns are incomplete, each missing
      // path column is reported and the pin columns are not checked; otherwise each missing pin
      // column is reported.
      if (success && loadedColIndex < TOTAL_COL_COUNT)
      {
        if (pathLookupColToIndexMap.Count < PATH_LOOKUP_COL_COUNT)
        {
          for (int colIndex = 0; colIndex < PATH_LOOKUP_COL_COUNT; colIndex++)
          {
            ePathLookupColumnType columnType = (ePathLookupColumnType)colIndex;
            if (!pathLookupColToIndexMap.ContainsKey(columnType))
            {
              Params.ImportResult = CApImportRulesParams.eImportResult.MissingColumnFound;
              Params.Errors.Add(string.Format(StringTable.ImportErrorMissingColumn, pathColumnToHardcodedCaptions[columnType][0]));
              success = false;
            }
          }
        }
        else if (pinLookupColToIndexMap.Count < PIN_LOOKUP_COL_COUNT)
        {
          for (int colIndex = 0; colIndex < PIN_LOOKUP_COL_COUNT; colIndex++)
          {
            ePinLookupColumnType columnType = (ePinLookupColumnType)colIndex;
            if (!pinLookupColToIndexMap.ContainsKey(columnType))
            {
              Params.ImportResult = CApImportRulesParams.eImportResult.MissingColumnFound;
              Params.Errors.Add(string.Format(StringTable.ImportErrorMissingColumn, pinColumnToHardcodedCaptions[columnType][0]));
              success = false;
            }
          }
        }
      }

      if (success)
      {
        _pathLookupColToIndexMap = pathLookupColToIndexMap;
        _pinLookupColToIndexMap = pinLookupColToIndexMap;
      }

      return success;
    }

    /// <summary>
    /// Trims the cell caption and compares it with each allowed spelling, ignoring case under the
    /// invariant culture; equality with any one spelling is a match.
    /// </summary>
    private bool Match(string caption, List<string> hardcodedCaptions)
    {
      foreach (string hardcodedCaption in hardcodedCaptions)
      {
        if (caption.Trim().Equals(hardcodedCaption, StringComparison.InvariantCultureIgnoreCase))
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Fills indexes 0 to Count-1 only, so the null that GetHardcodedCaptions returns for Count is
    /// never stored.
    /// </summary>
    private Dictionary<ePathLookupColumnType, List<string>> PathColumnToHardcodedCaptions()
    {
      //same order as in the enum
      const int PATH_LOOKUP_COL_COUNT = (int)ePathLookupColumnType.Count;
      Dictionary<ePathLookupColumnType, List<string>> res = new Dictionary<ePathLookupColumnType, List<string>>(PATH_LOOKUP_COL_COUNT);
      for (int i = 0; i < PATH_LOOKUP_COL_COUNT; i++)
      {
        ePathLookupColumnType colType = (ePathLookupColumnType)i;
        res.Add(colType, GetHardcodedCaptions(colType));
      }
      return res;
    }

    private Dictionary<ePinLookupColumnType, List<string>> PinColumnToHardcodedCaptions()
    {
      //same order as in the enum
      const int PIN_LOOKUP_COL_COUNT = (int)ePinLookupColumnType.Count;
      Dictionary<ePinLookupColumnType, List<string>> res = new Dictionary<ePinLookupColumnType, List<string>>(PIN_LOOKUP_COL_COUNT);
      for (int i = 0; i < PIN_LOOKUP_COL_COUNT; i++)
      {
        ePinLookupColumnType colType = (ePinLookupColumnType)i;
        res.Add(colType, GetHardcodedCaptions(colType));
      }
      return res;
    }

    /// <summary>
    /// The first entry of each list is the caption shown in missing-column errors.
    /// </summary>
    private List<string> GetHardcodedCaptions(ePathLookupColumnType pathColType)
    {
      //alternative captions could be added in the returned lists
      switch (pathColType)
      {
        case ePathLookupColumnType.Resource:  return new List<string>(2) { HEADER_PATH_LOOKUP_RESOURCE, HEADER_PATH_LOOKUP_RESOURCE2 };
        case ePathLookupColumnType.Signal:    return new List<string>(2) { HEADER_PATH_LOOKUP_SIGNAL, HEADER_PATH_LOOKUP_SIGNAL2 };
      }
      return null;
    }

    private List<string> GetHardcodedCaptions(ePinLookupColumnType pinColType)
    {
      //alternative captions could be added in the returned lists
      switch (pinColType)
      {
        case ePinLookupColumnType.Pin:   return new List<string>(2) { HEADER_PIN_LOOKUP_PIN, HEADER_PIN_LOOKUP_PIN2 };
        case ePinLookupColumnType.Signal: return new List<string>(2) { HEADER_PIN_LOOKUP_SIGNAL, HEADER_PIN_LOOKUP_SIGNAL2 };
      }
      return null;
    }

    /// <summary>
    /// Data starts in row 2, below the headers. Each step feeds one row to both tables until both
    /// have ended or a row fails. The tables share rows but can end at different rows: path data in
    /// rows 2–5 with an empty path pair in row 6 ends the path table, while pin rows go on until
    /// their own empty pair. An empty path table is reported before an empty pin table.
    /// </summary>
    private bool ImportAllData()
    {
      bool success = true;
      int xlRow = 1;
      int xlNextRow = xlRow + 1;
      while (success && !ImportFinished)
      {
        success = ImportData(xlNextRow);
        xlNextRow++;
      }

      if(success && ImportFinished)
      {
        if(Params.PathLookupTable.Pairs.Count == 0)
        {
          Params.ImportResult = CApImportRulesParams.eImportResult.EmptyPathTable;
          success = false;
        }
        else if(Params.PinLookupTable.Pairs.Count == 0)
        {
          Params.ImportResult = CApImportRulesParams.eImportResult.EmptyPinTable;
          success = false;
        }
      }
      return success;
    }

    private bool ImportFinished
    {
      get { return _pathLookupValuesFinished && _pinLookupValuesFinished; }
    }

    /// <summary>
    /// Because of the &amp;&amp;, a failing path row stops the pin cells of that row from being
    /// read.
    /// </summary>
    private bool ImportData(int xlRow)
    {
      if(ImportPathLookupData(xlRow) && ImportPinLookupData(xlRow))
      {
        return true;
      }
      return false;
    }

    /// <summary>
    /// Reads this row's cells for both path columns, trimmed. If all are empty, the path table
    /// ends. If only some are empty, EmptyCellFound is reported at the first empty cell met while
    /// enumerating the map, written as the sheet name, a dot and the cell reference. Otherwise
    /// CApRulesApp.CreateRuleStringCollection turns each text into a rule string collection,
    /// Resource before Signal, and a null result fails with WrongCellFormat at that cell. The pair
    /// is added with the resource as input and the signal as output.
    /// </summary>
    private bool ImportPathLookupData(int xlRow)
    {
      // Once the table has ended, later rows are ignored for it and count as success.
      if(_pathLookupValuesFinished)
      {
        return true;
      }

      List<ePathLookupColumnType> emptyCols = new List<ePathLookupColumnType>(0);
      Dictionary<ePathLookupColumnType, int>.Enumerator itEnum = _pathLookupColToIndexMap.GetEnumerator();
      Dictionary<ePathLookupColumnType, string> stringsByCol = new Dictionary<ePathLookupColumnType, string>();
      while(itEnum.MoveNext())
      {
        object cellValue = GetCellValue(xlRow, itEnum.Current.Value);
        string str = (null != cellValue) ? cellValue.ToString().Trim() : string.Empty;
        if (0 == str.Length)
        {
          emptyCols.Add(itEnum.Current.Key);
        }

        stringsByCol.Add(itEnum.Current.Key, str);
      }

      if(emptyCols.Count == _pathLookupColToIndexMap.Count)
      {
        _pathLookupValuesFinished = true;
        return true;
      }
      else if(emptyCols.Count > 0)
      {
        Params.ImportResult = CApImportRulesParams.eImportResult.EmptyCellFound;
        int xlCol = _pathLookupColToIndexMap[emptyCols[0]];
        Params.Errors.Add(string.Format(StringTable.ImportErrorEmptyCell, GetSheetName() + "." + ConvertToCell(xlRow, xlCol)));
        return false;
      }

      string resourceStr = null;
      string signalStr = null;
      Dictionary<ePathLookupColumnType, string>.Enumerator itStrings = stringsByCol.GetEnumerator();
      while(itStrings.MoveNext())
      {
        switch(itStrings.Current.Key)
        {
          case ePathLookupColumnType.Resource: resourceStr = itStrings.Current.Value; break;
          case ePathLookupColumnType.Signal: signalStr = itStrings.Current.Value; break;
        }
      }
      if(null != resourceStr && null != signalStr)
      {
        CApRuleStringCollection inputStrings = CApRulesApp.CreateRuleStringCollection(resourceStr);
        if (null != inputStrings)
        {
          CApRuleStringCollection outputStrings = CApRulesApp.CreateRuleStringCollection(signalStr);
          if (null != outputStrings)
          {
            CApRuleLookupPair newLookupPair = new CApRuleLookupPair(inputStrings, outputStrings);
            Params.PathLookupTable.Pairs.Add(newLookupPair);
            return true;
          }
          else
          {
            Params.ImportResult = CApImportRulesParams.eImportResult.WrongCellFormat;
            int xlCol = _pathLookupColToIndexMap[ePathLookupColumnType.Signal];
            Params.Errors.Add(string.Format(StringTable.ImportErrorWrongCellFormat, GetSheetName() + "." + ConvertToCell(xlRow, xlCol)));
            return false;
          }
        }
        else
        {
          Params.ImportResult = CApImportRulesParams.eImportResult.WrongCellFormat;
          int xlCol = _pathLookupColToIndexMap[ePathLookupColumnType.Resource];
          Params.Errors.Add(string.Format(StringTable.ImportErrorWrongCellFormat, GetSheetName() + "." + ConvertToCell(xlRow, xlCol)));
          return false;
        }
      }
      return false;
    }

    /// <summary>
    /// Same steps as ImportPathLookupData, for the Pin and Signal columns, filling PinLookupTable
    /// with the pin text as input and the signal text as output.
    /// </summary>
    private bool ImportPinLookupData(int xlRow)
    {
      if (_pinLookupValuesFinished)
      {
        return true;
      }

      List<ePinLookupColumnType> emptyCols = new List<ePinLookupColumnType>(0);
      Dictionary<ePinLookupColumnType, int>.Enumerator itEnum = _pinLookupColToIndexMap.GetEnumerator();
      Dictionary<ePinLookupColumnType, string> stringsByCol = new Dictionary<ePinLookupColumnType, string>();
      while (itEnum.MoveNext())
      {
        object cellValue = GetCellValue(xlRow, itEnum.Current.Value);
        string str = (null != cellValue) ? cellValue.ToString().Trim() : string.Empty;
        if (0 == str.Length)
        {
          emptyCols.Add(itEnum.Current.Key);
        }

        stringsByCol.Add(itEnum.Current.Key, str);
      }

      if (emptyCols.Count == _pinLookupColToIndexMap.Count)
      {
        _pinLookupValuesFinished = true;
        return true;
      }
      else if (emptyCols.Count > 0)
      {
        Params.ImportResult = CApImportRulesParams.eImportResult.EmptyCellFound;
        int xlCol = _pinLookupColToIndexMap[emptyCols[0]];
        Params.Errors.Add(string.Format(StringTable.ImportErrorEmptyCell, GetSheetName() + "." + ConvertToCell(xlRow, xlCol)));
        return false;
      }

      string pinStr = null;
      string signalStr = null;
      Dictionary<ePinLookupColumnType, string>.Enumerator itStrings = stringsByCol.GetEnumerator();
      while (itStrings.MoveNext())
      {
        switch (itStrings.Current.Key)
        {
          case ePinLookupColumnType.Pin: pinStr = itStrings.Current.Value; break;
          case ePinLookupColumnType.Signal: signalStr = itStrings.Current.Value; break;
        }
      }
      if (null != pinStr && null != signalStr)
      {
        CApRuleStringCollection inputStrings = CApRulesApp.CreateRuleStringCollection(pinStr);
        if (null != inputStrings)
        {
          CApRuleStringCollection outputStrings = CApRulesApp.CreateRuleStringCollection(signalStr);
          if (null != outputStrings)
          {
            CApRuleLookupPair newLookupPair = new CApRuleLookupPair(inputStrings, outputStrings);
            Params.PinLookupTable.Pairs.Add(newLookupPair);
            return true;
          }
          else
          {
            Params.ImportResult = CApImportRulesParams.eImportResult.WrongCellFormat;
            int xlCol = _pinLookupColToIndexMap[ePinLookupColumnType.Signal];
            Params.Errors.Add(string.Format(StringTable.ImportErrorWrongCellFormat, GetSheetName() + "." + ConvertToCell(xlRow, xlCol)));
            return false;
          }
        }
        else
        {
          Params.ImportResult = CApImportRulesParams.eImportResult.WrongCellFormat;
          int xlCol = _pinLookupColToIndexMap[ePinLookupColumnType.Pin];
          Params.Errors.Add(string.Format(StringTable.ImportErrorWrongCellFormat, GetSheetName() + "." + ConvertToCell(xlRow, xlCol)));
          return false;
        }
      }
      return false;
    }
  }
}
