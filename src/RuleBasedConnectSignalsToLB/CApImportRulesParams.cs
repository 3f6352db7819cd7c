/*
 * Carries the input and the results of one rule import: the file and browse paths going in, and
 * the result code, message lists and two lookup tables coming out. PrepareDefaultOutput and
 * ClearOutput both set the result to None and empty the tables. PrepareDefaultOutput leaves the
 * lists empty and ready to receive messages, while ClearOutput sets them to null.
 */
using System.Collections.Generic;

namespace SolroTor.RuleBasedConnectSignalsToLB
{
  public class CApImportRulesParams : CApRBCExcelBaseParams
  {
    public enum eImportResult
    {
      None,
      UserAbort,
      FileNotFound,
      ExcelFailed,
      MissingColumnFound,
      DuplicatedColumnFound,
      EmptyCellFound,
      WrongCellFormat,
      EmptyPathTable,
      EmptyPinTable
    };

    public string InitialBrowsePath = string.Empty;
    public string OpenedBrowsePath = string.Empty;

    public eImportResult ImportResult;
    public List<string> Notifications;
    public List<string> Warnings;
    public List<string> Errors;

    public CApRuleLookupTable PathLookupTable = new CApRuleLookupTable(true);
    public CApRuleLookupTable PinLookupTable = new CApRuleLookupTable(false);

    /// <summary>
    /// allowPartialLBMatch is applied to the path table only.
    /// </summary>
    public CApImportRulesParams(bool allowPartialLBMatch)
    {
      PathLookupTable.AllowPartialMatch = allowPartialLBMatch;
    }

    public CApImportRulesParams(string filePath, bool allowPartialLBMatch)
    {
      FilePath = filePath;
      PathLookupTable.AllowPartialMatch = allowPartialLBMatch;
    }

    /// <summary>
    /// True for any result except None and UserAbort, so a cancelled dialog does not count as a
    /// failure.
    /// </summary>
    public bool ImportFailed
    {
      get 
      {
        bool res = eImportResult.None != ImportResult && eImportResult.UserAbort != ImportResult;
        return res;
      }
    }

    public void PrepareDefaultOutput()
    {
      ImportResult = eImportResult.None;
      Notifications = new List<string>(0);
      Warnings = new List<string>(0);
      Errors = new List<string>(0);

      PathLookupTable.Pairs.Clear();
      PinLookupTable.Pairs.Clear();
    }

    public void ClearOutput()
    {
      ImportResult = eImportResult.None;
      Notifications = null;
      Warnings = null;
      Errors = null;

      PathLookupTable.Pairs.Clear();
      PinLookupTable.Pairs.Clear();
    }
  }
}
