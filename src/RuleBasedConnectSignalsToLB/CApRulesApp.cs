/*
 * Matches a signal's name against an LB and one of its pins in two steps. A path rule finds the
 * LB, and its parent names, in the name; a pin rule then finds the pin after it, and both write
 * into one shared CApRuleMatchIO. CApRulesApp holds the current pair of rules. These start as
 * simple name-search rules and are replaced by lookup rules built on imported or test tables when
 * those tables have pairs. Table patterns such as "[+]ST#" are parsed into elements for literal
 * text, bracketed optional text, any symbols ('&') and a number ('#'), with '|' giving
 * alternatives. Matching walks these elements over a moving text range: each element narrows what
 * is left and decides whether the next must start right after it or may be found further on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.Utilities;

namespace SolroTor.RuleBasedConnectSignalsToLB
{
    /// <summary>
    /// Holds the active path and pin rules and the lookup tables they come from; the constructor
    /// installs the simple rules, so Match works before any import has been applied.
    /// </summary>
    public class CApRulesApp
    {
        /// <summary>
        /// Public defaults; the initial path table below is built with true and the pin table with
        /// false, the same values as the first two constants.
        /// </summary>
        public const bool DefaultAllowPartialLBMatch = true;
        public const bool DefaultAllowPartialPinMatch = false;
        public const bool DefaultMatchAll = false;

        /// <summary>
        /// Both rules become null after ClearAll or ClearRules and are set again by SetSimpleRules
        /// or SetLookupRules; while either is null, Match returns null.
        /// </summary>
        private IApRule _pathRule;
        private IApRule _pinRule;
        /// <summary>
        /// The last stored import result; its being non-null is what FirstImportTried reports, and
        /// ApplyImportInfo hands its tables to the fields below by reference.
        /// </summary>
        private CApRulesImportInfo _importInfo;
        /// <summary>
        /// SetLookupRules can replace these table objects with imported ones; ClearLookupTables
        /// empties whichever objects are current, including ones an import info also holds.
        /// </summary>
        private CApRuleLookupTable _pathLookupTable = new CApRuleLookupTable(true);
        private CApRuleLookupTable _pinLookupTable = new CApRuleLookupTable(false);
        /// <summary>
        /// Evaluated at construction from TxApplication.InstallationDirectory through
        /// DefaultImportPath; later changes go through InitialRulesPath.
        /// </summary>
        private string _initialRulesPath = DefaultImportPath;

        public CApRulesApp()
        {
            SetSimpleRules();
        }

        /// <summary>
        /// Runs the path rule and then the pin rule on one CApRuleMatchIO, so the pin rule sees the
        /// LBPathInfo the path rule wrote and can search after the LB's place in the name. Returns
        /// null if either rule is missing or either fails; unlike the split methods it does not
        /// check its arguments for null.
        /// </summary>
        public CApRulesAppMatchResult Match(CApLBModel lb, CApLBPinModel pin, CApSignalModel signal)
        {
            if (_pathRule == null || _pinRule == null)
            {
                return null;
            }
            CApRuleMatchIO io = new CApRuleMatchIO(lb, pin, signal);
            if (!_pathRule.Match(io))
            {
                return null;
            }
            if (!_pinRule.Match(io))
            {
                return null;
            }
            return new CApRulesAppMatchResult(io.LBPathInfo, io.PinInfo);
        }

        /// <summary>
        /// First half of Match: runs only the path rule, with a null pin, and returns a result
        /// whose PinInfo is null. Passing that result to MatchPinRule lets several pins be tried
        /// without repeating the path search.
        /// </summary>
        public CApRulesAppMatchResult MatchPathRule(CApLBModel lb, CApSignalModel signal)
        {
            if (_pathRule == null || lb == null || signal == null)
            {
                return null;
            }
            CApRuleMatchIO io = new CApRuleMatchIO(lb, null, signal);
            if (!_pathRule.Match(io))
            {
                return null;
            }
            return new CApRulesAppMatchResult(io.LBPathInfo, null);
        }

        /// <summary>
        /// Second half of Match: takes the LBPathInfo from an earlier MatchPathRule result and runs
        /// only the pin rule with a null LB. Any null argument, or no pin rule, gives null.
        /// </summary>
        public CApRulesAppMatchResult MatchPinRule(CApRulesAppMatchResult pathRuleResult, CApLBPinModel pin, CApSignalModel signal)
        {
            if (_pinRule == null || pathRuleResult == null || pin == null || signal == null)
            {
                return null;
            }
            CApRuleMatchIO io = new CApRuleMatchIO(null, pin, signal);
            // Without this the simple pin rule would search from the start of the name instead of
            // after the LB.
            io.LBPathInfo = pathRuleResult.LBPathInfo;
            if (!_pinRule.Match(io))
            {
                return null;
            }
            return new CApRulesAppMatchResult(io.LBPathInfo, io.PinInfo);
        }

        public IApRule PathRule
        {
            get { return _pathRule; }
        }

        public IApRule PinRule
        {
            get { return _pinRule; }
        }

        public CApRuleLookupTable PathLookupTable
        {
            get { return _pathLookupTable; }
        }

        /// <summary>
        /// Stored on the current path table, so replacing the table would lose it; SetLookupRules
        /// reads it first and copies it onto the new table.
        /// </summary>
        public bool AllowPartialLBMatch
        {
            get { return PathLookupTable.AllowPartialMatch; }
            set { PathLookupTable.AllowPartialMatch = value; }
        }

        public bool MatchAll { get; set; }

        public CApRuleLookupTable PinLookupTable
        {
            get { return _pinLookupTable; }
        }

        public string InitialRulesPath
        {
            get { return _initialRulesPath; }
            set { _initialRulesPath = value; }
        }

        /// <summary>
        /// The file of the stored import when one has been stored, otherwise InitialRulesPath.
        /// </summary>
        public string ActualRulesPath
        {
            get
            {
                if (_importInfo != null)
                {
                    return _importInfo.FilePath;
                }
                return _initialRulesPath;
            }
        }

        public CApRulesImportInfo ImportInfo
        {
            get { return _importInfo; }
        }

        /// <summary>
        /// Stores info and rebuilds the rules from its tables. A null info clears both rules, so
        /// Match returns null, and empties the current tables. If info's tables are null,
        /// SetLookupRules does nothing and the previous rules stay.
        /// </summary>
        public void ApplyImportInfo(CApRulesImportInfo info)
        {
            _importInfo = info;
            if (_importInfo != null)
            {
                SetLookupRules(_importInfo.PathLookupTable, _importInfo.PinLookupTable);
                return;
            }
            // _importInfo is already null here, so FirstImportTried reads false afterwards.
            ClearAll();
        }

        /// <summary>
        /// Stores info without rebuilding the rules, so ImportInfo and ActualRulesPath can describe
        /// a file whose tables are not in use; the flag marks this state. info must not be null.
        /// </summary>
        public void RefreshImportInfoWithoutApply(CApRulesImportInfo info)
        {
            _importInfo = info;
            _importInfo.RefreshedWithoutApply = true;
        }

        public static string DefaultImportPath
        {
            // With an installation directory D this gives
            // D\PLC\MappingTemplates\ConnectSignalsToLBsTemplate.xlsx.
            get { return DefaultImportDirectory + "\\" + DefaultImportTemplateName; }
        }

        public static string DefaultImportDirectory
        {
            get { return TxApplication.InstallationDirectory + "\\PLC\\MappingTemplates"; }
        }

        public static string DefaultImportTemplateName
        {
            get { return "ConnectSignalsToLBsTemplate.xlsx"; }
        }

        /// <summary>
        /// Imports the given file with the current partial-LB setting and wraps the outcome,
        /// failures included, in a new info; nothing is applied. A null or empty path returns null
        /// without importing.
        /// </summary>
        public CApRulesImportInfo RefreshImport(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                return null;
            }
            CApImportRules importer = new CApImportRules();
            CApImportRulesParams importParams = new CApImportRulesParams(filePath, AllowPartialLBMatch);
            importer.Import(importParams);
            return new CApRulesImportInfo(importParams);
        }

        /// <summary>
        /// Like RefreshImport, but filePath is only the initial browse path for a dialog whose
        /// title is set here; the resulting info takes the imported path, else the opened browse
        /// path, else this initial one.
        /// </summary>
        public CApRulesImportInfo BrowseToImport(string filePath)
        {
            CApImportRules importer = new CApImportRules();
            CApImportRulesParams importParams = new CApImportRulesParams(AllowPartialLBMatch);
            importParams.BrowseDialogTitle = Resources.StringTable.ImportBrowseDlgTitle;
            importParams.InitialBrowsePath = filePath;
            importer.Import(importParams);
            return new CApRulesImportInfo(importParams);
        }

        /// <summary>
        /// Imports and applies InitialRulesPath on a call made while no import is stored. If that
        /// path is empty, RefreshImport returns null, ApplyImportInfo clears the rules, and the
        /// next call tries again because FirstImportTried stays false. A failed import still stores
        /// an info, so it is not retried.
        /// </summary>
        public void ImportRulesIfNeeded()
        {
            if (!FirstImportTried)
            {
                ApplyImportInfo(RefreshImport(_initialRulesPath));
            }
        }

        /// <summary>
        /// True once any import info is stored, failed or not; ApplyImportInfo(null) makes it false
        /// again.
        /// </summary>
        public bool FirstImportTried
        {
            get { return _importInfo != null; }
        }

        /// <summary>
        /// Drops both rules and empties the current tables, then installs the name-search rules
        /// that need no table.
        /// </summary>
        public void SetSimpleRules()
        {
            ClearAll();
            _pathRule = new CApSimplePathRule();
            _pinRule = new CApSimplePinRule();
        }

        public void LoadTestSimpleRules()
        {
            SetSimpleRules();
        }

        /// <summary>
        /// Builds a fixed path table with the current partial-LB setting and a pin table without
        /// partial matching, then applies them as an import would. A pair whose pattern fails to
        /// parse is left out by AddPair without notice.
        /// </summary>
        public void LoadTestLookupRules()
        {
            CApRuleLookupTable pathTable = new CApRuleLookupTable(AllowPartialLBMatch);
            List<CApRuleLookupPair> pathPairs = pathTable.Pairs;
            AddPair(pathPairs, "[+]ST#", "ST#");
            AddPair(pathPairs, "FX#", "FX#");
            AddPair(pathPairs, "MM#", "MM#|KK#");
            AddPair(pathPairs, "SK#", "#");
            AddPair(pathPairs, "WZ#", "WZ#");
            AddPair(pathPairs, "M#", "M#");
            AddPair(pathPairs, "MZ#", "KYP#|BE#");
            AddPair(pathPairs, "V#", "V#");
            AddPair(pathPairs, "U#", "UQ#");
            AddPair(pathPairs, "UQ#", "UQ#");
            CApRuleLookupTable pinTable = new CApRuleLookupTable(false);
            List<CApRuleLookupPair> pinPairs = pinTable.Pairs;
            AddPair(pinPairs, "VI_IO", "KYP&BER");
            AddPair(pinPairs, "at_V", "BG1|BGS|BE&V");
            AddPair(pinPairs, "at_R", "BG0|BGR|BE&R");
            AddPair(pinPairs, "to_V", "KK&-1|TOV|KYP&V");
            AddPair(pinPairs, "to_R", "KK&-0|TOR|KYP&R");
            SetLookupRules(pathTable, pinTable);
        }

        /// <summary>
        /// Appends the pair only if both patterns parse; returns whether it was added and leaves
        /// pairs unchanged otherwise.
        /// </summary>
        public static bool AddPair(List<CApRuleLookupPair> pairs, string s1, string s2)
        {
            CApRuleLookupPair pair = CreatePair(s1, s2);
            if (pair != null)
            {
                pairs.Add(pair);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns null when either pattern is invalid; the second is parsed only after the first
        /// succeeds. The pair itself is built from fresh parses of both strings.
        /// </summary>
        public static CApRuleLookupPair CreatePair(string s1, string s2)
        {
            CApRuleStringCollection first = CreateRuleStringCollection(s1);
            if (first != null)
            {
                CApRuleStringCollection second = CreateRuleStringCollection(s2);
                if (second != null)
                {
                    return new CApRuleLookupPair(CreateRuleStringCollection(s1), CreateRuleStringCollection(s2));
                }
            }
            return null;
        }

        /// <summary>
        /// Splits a pattern on '|'. One part gives an AND collection holding that single rule
        /// string; several parts give an OR collection of alternatives, where any part that fails,
        /// including an empty one as in "A||B", makes the result null. An empty pattern yields one
        /// empty part and so null; s must not be null.
        /// </summary>
        public static CApRuleStringCollection CreateRuleStringCollection(string s)
        {
            string[] parts = s.Split(new char[] { '|' });
            if (parts.Length == 1)
            {
                CApRuleString ruleString = CreateRuleString(parts[0]);
                if (ruleString != null)
                {
                    return new CApRuleStringAndCollection(new List<CApRuleString>() { ruleString });
                }
            }
            else if (parts.Length > 1)
            {
                List<CApRuleString> strings = new List<CApRuleString>(parts.Length);
                for (int i = 0; i < parts.Length; i++)
                {
                    CApRuleString ruleString = CreateRuleString(parts[i]);
                    if (ruleString != null)
                    {
                        strings.Add(ruleString);
                    }
                    else
                    {
                        return null;
                    }
                }
                return new CApRuleStringOrCollection(strings);
            }
            // Split never returns an empty array, so this is reached only when a single part fails
            // to parse.
            return null;
        }

        /// <summary>
        /// Parses one pattern into elements: plain characters collect into literal text, '[' and
        /// ']' enclose optional text, '&amp;' means any symbols and '#' a number. "[+]ST#" gives
        /// optional "+", text "ST", a number; "KK&amp;-1" gives text "KK", any symbols, text "-1".
        /// Returns null for an empty pattern, an empty or unopened ']', any special character after
        /// text inside brackets, or an unclosed '['.
        /// </summary>
        public static CApRuleString CreateRuleString(string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return null;
            }
            CApRuleString ruleString = new CApRuleString();
            string text = string.Empty;
            bool inOptional = false;
            bool hasText = false;
            // The index in this list picks the case below: 0 is '[', 1 is ']', 2 is '&', 3 is '#'.
            List<char> specialChars = new List<char>() { '[', ']', '&', '#' };
            for (int pos = 0; pos < s.Length; pos++)
            {
                char ch = s[pos];
                int specialIndex = specialChars.IndexOf(ch);
                if (specialIndex == -1)
                {
                    text += ch.ToString();
                    hasText = true;
                }
                else
                {
                    // Any special character except ']' ends the pending text. Outside brackets the
                    // text becomes a literal element; inside brackets only ']' may end it, so
                    // anything else rejects the pattern.
                    if (specialIndex != 1 && hasText)
                    {
                        if (!inOptional)
                        {
                            ruleString.Elements.Add(new CApRuleStringTextElement(text));
                            text = string.Empty;
                            hasText = false;
                        }
                        else
                        {
                            return null;
                        }
                    }
                    switch (specialIndex)
                    {
                        case 0:
                            if (inOptional)
                            {
                                return null;
                            }
                            inOptional = true;
                            break;
                        case 1:
                            // ']' needs an open bracket with some text collected, so "[]" and a
                            // lone ']' are rejected.
                            if (!(inOptional && hasText))
                            {
                                return null;
                            }
                            inOptional = false;
                            ruleString.Elements.Add(new CApRuleStringOptionalTextElement(text));
                            text = string.Empty;
                            hasText = false;
                            break;
                        case 2:
                            ruleString.Elements.Add(new CApRuleStringAnySymbolsElement());
                            break;
                        case 3:
                            ruleString.Elements.Add(new CApRuleStringAnyNumberElement());
                            break;
                    }
                }
            }
            // An unclosed '[' rejects the pattern; text left after the last special character
            // becomes a final literal.
            if (inOptional)
            {
                return null;
            }
            if (hasText)
            {
                ruleString.Elements.Add(new CApRuleStringTextElement(text));
            }
            return ruleString;
        }

        /// <summary>
        /// Rules become null, and the current table objects are emptied in place, which also
        /// empties them for any import info sharing them.
        /// </summary>
        private void ClearAll()
        {
            ClearRules();
            ClearLookupTables();
        }

        private void ClearRules()
        {
            _pathRule = null;
            _pinRule = null;
        }

        private void ClearLookupTables()
        {
            _pathLookupTable.Pairs.Clear();
            _pinLookupTable.Pairs.Clear();
        }

        /// <summary>
        /// Adopts the given tables and rebuilds both rules: a table with pairs gets a lookup rule,
        /// and an empty one falls back to the simple rule. If either table is null, everything
        /// stays as it was.
        /// </summary>
        private void SetLookupRules(CApRuleLookupTable pathLookup, CApRuleLookupTable pinLookup)
        {
            if (pathLookup == null || pinLookup == null)
            {
                return;
            }
            // Read before the path table is replaced, because AllowPartialLBMatch reads the
            // current table; copying it onto the new table keeps the setting across imports.
            bool allowPartialMatch = AllowPartialLBMatch;
            if (!ReferenceEquals(_pathLookupTable, pathLookup))
            {
                _pathLookupTable = pathLookup;
            }
            _pathLookupTable.AllowPartialMatch = allowPartialMatch;
            if (!ReferenceEquals(_pinLookupTable, pinLookup))
            {
                _pinLookupTable = pinLookup;
            }
            // Only the rules are cleared here; clearing the tables would empty the ones just
            // adopted.
            ClearRules();
            if (_pathLookupTable.Pairs.Count > 0)
            {
                _pathRule = new CApLookupPathRule(_pathLookupTable);
            }
            else
            {
                _pathRule = new CApSimplePathRule();
            }
            if (_pinLookupTable.Pairs.Count > 0)
            {
                _pinRule = new CApLookupPinRule(_pinLookupTable);
                return;
            }
            _pinRule = new CApSimplePinRule();
        }
    }

    /// <summary>
    /// Snapshot of one import attempt: the file, the outcome, a display message and the tables
    /// read. ApplyImportInfo uses the tables, while ImportFailed and Message describe the outcome.
    /// </summary>
    public class CApRulesImportInfo
    {
        public readonly string FilePath;
        public readonly CApImportRulesParams.eImportResult ImportResult;
        public readonly string Message;

        /// <summary>
        /// FilePath falls back from the imported path to the opened browse path, then to the
        /// initial browse path, and finally to an empty string. The tables are taken by reference
        /// from importParams.
        /// </summary>
        public CApRulesImportInfo(CApImportRulesParams importParams)
        {
            if (!string.IsNullOrEmpty(importParams.FilePath))
            {
                FilePath = importParams.FilePath;
            }
            else if (!string.IsNullOrEmpty(importParams.OpenedBrowsePath))
            {
                FilePath = importParams.OpenedBrowsePath;
            }
            else if (!string.IsNullOrEmpty(importParams.InitialBrowsePath))
            {
                FilePath = importParams.InitialBrowsePath;
            }
            else
            {
                FilePath = string.Empty;
            }
            ImportResult = importParams.ImportResult;
            Message = GetMessage(importParams);
            PathLookupTable = importParams.PathLookupTable;
            PinLookupTable = importParams.PinLookupTable;
            RefreshedWithoutApply = false;
        }

        /// <summary>
        /// Builds an info from given values with new tables, the path table with partial matching
        /// true and the pin table false.
        /// </summary>
        public CApRulesImportInfo(string filePath, CApImportRulesParams.eImportResult importResult, string message)
        {
            FilePath = filePath;
            ImportResult = importResult;
            Message = message;
            PathLookupTable = new CApRuleLookupTable(true);
            PinLookupTable = new CApRuleLookupTable(false);
            RefreshedWithoutApply = false;
        }

        /// <summary>
        /// Neither None nor UserAbort counts as a failure; every other result does, including ones
        /// GetMessage has no case for.
        /// </summary>
        public bool ImportFailed
        {
            get
            {
                return ImportResult != CApImportRulesParams.eImportResult.None
                    && ImportResult != CApImportRulesParams.eImportResult.UserAbort;
            }
        }

        public CApRuleLookupTable PathLookupTable { get; set; }

        public CApRuleLookupTable PinLookupTable { get; set; }

        public bool RefreshedWithoutApply { get; set; }

        /// <summary>
        /// UserAbort gives an empty message. Results without their own case use the first collected
        /// error, or the generic Excel failure text when there is none.
        /// </summary>
        private string GetMessage(CApImportRulesParams importParams)
        {
            string message = null;
            switch (importParams.ImportResult)
            {
                case CApImportRulesParams.eImportResult.None:
                    message = Resources.StringTable.ImportMsgReady;
                    break;
                case CApImportRulesParams.eImportResult.UserAbort:
                    message = string.Empty;
                    break;
                case CApImportRulesParams.eImportResult.FileNotFound:
                    message = Resources.StringTable.ImportErrorFileMissing;
                    break;
                case CApImportRulesParams.eImportResult.ExcelFailed:
                    message = Resources.StringTable.ImportErrorExcelFailed;
                    break;
                case CApImportRulesParams.eImportResult.EmptyPathTable:
                    message = Resources.StringTable.ImportErrorEmpyPathTable;
                    break;
                case CApImportRulesParams.eImportResult.EmptyPinTable:
                    message = Resources.StringTable.ImportErrorEmptyPinTable;
                    break;
                default:
                    if (importParams.Errors != null && importParams.Errors.Count > 0)
                    {
                        message = importParams.Errors[0];
                    }
                    else
                    {
                        message = Resources.StringTable.ImportErrorExcelFailed;
                    }
                    break;
            }
            return message;
        }
    }

    /// <summary>
    /// An ordered list of elements matched left to right over a text range; CreateRuleString builds
    /// it from one pattern.
    /// </summary>
    public class CApRuleString
    {
        public CApRuleString()
        {
            Elements = new List<CApRuleStringElement>(1);
        }

        public CApRuleString(List<CApRuleStringElement> elements)
        {
            Elements = elements;
        }

        public List<CApRuleStringElement> Elements { get; set; }

        /// <summary>
        /// With needExactStart the match must begin at the range start and is tried once.
        /// Otherwise, when a try fails after some element has matched text, it retries from one
        /// character past where that text began. "ST#" on "STX ST5" first finds "ST" at 0, but "X"
        /// is no digit; the retry from 1 finds "ST" at 4 and "5" at 6, giving start 4, count 3. No
        /// elements gives null.
        /// </summary>
        public CApRuleStringMatchResult Match(CApRuleSubString input, bool needExactStart)
        {
            if (Elements == null || Elements.Count == 0)
            {
                return null;
            }
            CApRuleSubString remaining = input;
            bool retry = true;
            while (retry)
            {
                retry = false;
                CApRuleStringElementMatchIO io = new CApRuleStringElementMatchIO(remaining, needExactStart);
                int foundStart;
                CApRuleStringMatchResult result = FindMatch(io, out foundStart);
                if (result != null)
                {
                    return result;
                }
                // foundStart stays -1 when no element consumed text before the failure, and then
                // there is nothing to retry from.
                if (!needExactStart && foundStart >= 0)
                {
                    // Counts the characters from foundStart+1 to the end of the current range.
                    // foundStart is never before the current start, so each retry begins later and
                    // the loop ends.
                    int count = remaining.Range.Start + remaining.Range.Count - (foundStart + 1);
                    if (count > 0)
                    {
                        remaining = new CApRuleSubString(remaining.Text, foundStart + 1, count);
                        retry = true;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Feeds one io through all elements in order, so each starts where the previous one left
        /// off. Any failing element fails the match, but foundStart still reports where the first
        /// consumed text began, for the caller's retry. The result carries the collected numbers
        /// and the final NeedExactStart, which tells a following rule string whether it must start
        /// right after this match.
        /// </summary>
        private CApRuleStringMatchResult FindMatch(CApRuleStringElementMatchIO io, out int foundStart)
        {
            foundStart = -1;
            foreach (CApRuleStringElement element in Elements)
            {
                if (element.Match(io))
                {
                    if (foundStart == -1)
                    {
                        CApRuleTextRange totalRange = io.TotalRange;
                        if (totalRange.Count > 0)
                        {
                            foundStart = totalRange.Start;
                        }
                    }
                }
                else
                {
                    return null;
                }
            }
            CApRuleTextRange range = io.TotalRange;
            // A rule made only of optional text or '&' that consumed nothing gives no match.
            if (range.Start >= 0 && range.Count > 0)
            {
                return new CApRuleStringMatchResult(range.Start, range.Count, io.Numbers, EndsWithAnyNumberElement, io.NeedExactStart);
            }
            return null;
        }

        /// <summary>
        /// True when the last element is '#', as for "ST#" but not for "[+]ST".
        /// </summary>
        public bool EndsWithAnyNumberElement
        {
            get
            {
                return Elements != null && Elements.Count > 0 && Elements.Last() is CApRuleStringAnyNumberElement;
            }
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            if (Elements != null)
            {
                foreach (CApRuleStringElement element in Elements)
                {
                    builder.Append(element.ToString());
                }
            }
            return builder.ToString();
        }
    }

    /// <summary>
    /// A start and length within a string. The default Start of -1 with Count 0 means not set yet,
    /// which the elements test to record where a match begins.
    /// </summary>
    public class CApRuleTextRange
    {
        public CApRuleTextRange()
        {
            Start = -1;
            Count = 0;
        }

        public CApRuleTextRange(CApRuleTextRange other)
        {
            Start = other.Start;
            Count = other.Count;
        }

        public CApRuleTextRange(int start, int count)
        {
            Start = start;
            Count = count;
        }

        public int Start { get; set; }

        public int Count { get; set; }

        public bool IsValid()
        {
            return Start >= 0 && Count > 0;
        }
    }

    /// <summary>
    /// A string with a range inside it; the range object is mutable and is shifted forward as
    /// matching consumes text.
    /// </summary>
    public class CApRuleSubString
    {
        public readonly string Text;
        public readonly CApRuleTextRange Range;

        public CApRuleSubString(string text)
        {
            Text = text;
            Range = new CApRuleTextRange(0, Text.Length);
        }

        /// <summary>
        /// Copies the range, so shifting this one later leaves the source range unchanged.
        /// </summary>
        public CApRuleSubString(string text, CApRuleTextRange range)
        {
            Text = text;
            Range = new CApRuleTextRange(range);
        }

        public CApRuleSubString(string text, int start, int count)
        {
            Text = text;
            Range = new CApRuleTextRange(start, count);
        }

        public override string ToString()
        {
            if (Text != null && Range.IsValid())
            {
                return Text.Substring(Range.Start, Range.Count);
            }
            return string.Empty;
        }
    }

    /// <summary>
    /// Where a '#' match sits in the text: digits first, then an optional modifier. In "ST12a",
    /// Start is 2, the number part has 2 characters ("12") and the modifier 1 ("a").
    /// </summary>
    public class CApRuleNumber
    {
        public CApRuleNumber()
        {
            Start = -1;
            NumberPart_Count = ModifierPart_Count = 0;
        }

        public CApRuleNumber(int start)
        {
            Start = start;
            NumberPart_Count = ModifierPart_Count = 0;
        }

        public int Start { get; set; }

        public int NumberPart_Count { get; set; }

        public int ModifierPart_Count { get; set; }

        public int TotalCount
        {
            get { return NumberPart_Count + ModifierPart_Count; }
        }

        /// <summary>
        /// s must be the same text the positions were taken from.
        /// </summary>
        public string GetNumberPart(string s)
        {
            if (NumberPart_Count > 0)
            {
                return s.Substring(Start, NumberPart_Count);
            }
            return string.Empty;
        }

        public string GetModifierPart(string s)
        {
            if (ModifierPart_Count > 0)
            {
                return s.Substring(Start + NumberPart_Count, ModifierPart_Count);
            }
            return string.Empty;
        }
    }

    public class CApRuleNumberString
    {
        public readonly string NumberPart;
        public readonly string ModifierPart;

        public CApRuleNumberString(string text, CApRuleNumber number)
        {
            NumberPart = number.GetNumberPart(text);
            ModifierPart = number.GetModifierPart(text);
        }

        /// <summary>
        /// Leading zeros are removed: "007" gives "7", and "000" gives an empty string.
        /// </summary>
        public string TrimmedNumberPart
        {
            get { return NumberPart.TrimStart(new char[] { '0' }); }
        }

        public override string ToString()
        {
            return NumberPart + ModifierPart;
        }
    }

    /// <summary>
    /// What a rule string or collection matched: its range, the numbers found, whether it ended on
    /// '#', and whether what follows must start right after it.
    /// </summary>
    public class CApRuleStringMatchResult
    {
        public readonly CApRuleTextRange Range;

        /// <summary>
        /// An unset range, for AndCollection to extend as its strings match.
        /// </summary>
        public CApRuleStringMatchResult()
        {
            Range = new CApRuleTextRange();
            Numbers = null;
            EndsWithNumber = false;
            NeedExactStart = true;
        }

        public CApRuleStringMatchResult(int start, int count, List<CApRuleNumber> numberElements, bool endsWithNumber, bool needExactStart)
        {
            Range = new CApRuleTextRange(start, count);
            Numbers = numberElements;
            EndsWithNumber = endsWithNumber;
            NeedExactStart = needExactStart;
        }

        public List<CApRuleNumber> Numbers { get; set; }

        public bool EndsWithNumber { get; set; }

        public bool NeedExactStart { get; set; }
    }

    /// <summary>
    /// State shared by the elements of one match attempt. CurrentRange is what is left to search
    /// and shrinks from the front; TotalRange grows from the first matched character to the end of
    /// the last match; NeedExactStart says whether the next element must begin at
    /// CurrentRange.Start.
    /// </summary>
    public class CApRuleStringElementMatchIO
    {
        public readonly CApRuleSubString Input;
        public readonly CApRuleTextRange CurrentRange;
        public readonly CApRuleTextRange TotalRange;

        public CApRuleStringElementMatchIO(CApRuleSubString input, bool needExactStart)
        {
            Input = input;
            NeedExactStart = needExactStart;
            // Copied so element matches shift this range and not Input's.
            CurrentRange = new CApRuleTextRange(Input.Range);
            TotalRange = new CApRuleTextRange();
            Numbers = null;
        }

        public bool NeedExactStart { get; set; }

        public List<CApRuleNumber> Numbers { get; set; }
    }

    /// <summary>
    /// One piece of a rule string; Match consumes from io.CurrentRange and returns whether the
    /// piece fits.
    /// </summary>
    public abstract class CApRuleStringElement
    {
        public abstract bool Match(CApRuleStringElementMatchIO io);

        public bool IsValidTextRange(string text, CApRuleTextRange range)
        {
            return IsValidTextRange(text, range.Start, range.Count);
        }

        /// <summary>
        /// True only for a non-empty range that lies wholly inside text.
        /// </summary>
        public bool IsValidTextRange(string text, int start, int count)
        {
            return start >= 0 && count > 0 && start < text.Length && start + count <= text.Length;
        }
    }

    public class CApRuleStringTextElement : CApRuleStringElement
    {
        public CApRuleStringTextElement(string text)
        {
            Text = text;
        }

        public string Text { get; set; }

        /// <summary>
        /// Finds the literal in what is left: exactly at its start when NeedExactStart is set,
        /// anywhere in it otherwise. On success it moves past the literal, extends TotalRange to
        /// its end and requires the next element to follow directly. With CurrentRange (0,7) in
        /// "STX ST5" and text "ST", CurrentRange becomes (2,5).
        /// </summary>
        public override bool Match(CApRuleStringElementMatchIO io)
        {
            bool matched = false;
            bool validRange = IsValidTextRange(io.Input.Text, io.CurrentRange);
            int foundIndex = validRange ? io.Input.Text.IndexOf(Text, io.CurrentRange.Start, io.CurrentRange.Count, CApRBCUtils.StringComparison()) : -1;
            if (io.NeedExactStart ? foundIndex == io.CurrentRange.Start : foundIndex >= io.CurrentRange.Start)
            {
                int length = Text.Length;
                int skipped = foundIndex - io.CurrentRange.Start;
                io.CurrentRange.Start = foundIndex + length;
                // Count drops by the skipped characters plus the literal, so the range end stays
                // fixed.
                io.CurrentRange.Count -= skipped + length;
                if (io.TotalRange.Start == -1)
                {
                    io.TotalRange.Start = foundIndex;
                }
                io.TotalRange.Count = foundIndex + length - io.TotalRange.Start;
                io.NeedExactStart = true;
                matched = true;
            }
            return matched;
        }

        public override string ToString()
        {
            return Text;
        }
    }

    public class CApRuleStringOptionalTextElement : CApRuleStringElement
    {
        public CApRuleStringOptionalTextElement(string text)
        {
            Text = text;
        }

        public string Text { get; set; }

        /// <summary>
        /// Like the literal, but absence is not a failure: when the text is not found, io is left
        /// exactly as it was, NeedExactStart included, so the next element is tried at the same
        /// place.
        /// </summary>
        public override bool Match(CApRuleStringElementMatchIO io)
        {
            bool validRange = IsValidTextRange(io.Input.Text, io.CurrentRange);
            int foundIndex = validRange ? io.Input.Text.IndexOf(Text, io.CurrentRange.Start, io.CurrentRange.Count, CApRBCUtils.StringComparison()) : -1;
            if (io.NeedExactStart ? foundIndex == io.CurrentRange.Start : foundIndex >= io.CurrentRange.Start)
            {
                int length = Text.Length;
                int skipped = foundIndex - io.CurrentRange.Start;
                io.CurrentRange.Start = foundIndex + length;
                io.CurrentRange.Count -= skipped + length;
                if (io.TotalRange.Start == -1)
                {
                    io.TotalRange.Start = foundIndex;
                }
                io.TotalRange.Count = foundIndex + length - io.TotalRange.Start;
                io.NeedExactStart = true;
            }
            return true;
        }

        public override string ToString()
        {
            return "[" + Text + "]";
        }
    }

    public class CApRuleStringAnyNumberElement : CApRuleStringElement
    {
        /// <summary>
        /// Reads a number at the front of what is left, or from the first digit further on when
        /// NeedExactStart is clear: a run of digits, then either one lowercase letter or a '.' with
        /// following digits as the modifier. "12a" gives 12 and "a", "07.3" gives 07 and ".3", "5X"
        /// gives 5 alone. Fails when no digit is found or, with NeedExactStart, when the first
        /// character is no digit.
        /// </summary>
        public override bool Match(CApRuleStringElementMatchIO io)
        {
            if (!IsValidTextRange(io.Input.Text, io.CurrentRange))
            {
                return false;
            }
            bool matched = false;
            int state = 0;
            bool mismatchAtStart = false;
            CApRuleNumber number = new CApRuleNumber();
            bool hasDotModifier = false;
            string text = io.Input.Text;
            for (int pos = io.CurrentRange.Start; pos < io.CurrentRange.Start + io.CurrentRange.Count; pos++)
            {
                if (state == 0)
                {
                    if (char.IsDigit(text, pos))
                    {
                        if (number.Start == -1)
                        {
                            number.Start = pos;
                        }
                        number.NumberPart_Count++;
                        continue;
                    }
                    // After the digits, a '.' switches to reading modifier digits, one lowercase
                    // letter becomes the whole modifier, and anything else ends the number.
                    if (number.Start != -1)
                    {
                        if (text[pos] == '.')
                        {
                            number.ModifierPart_Count++;
                            hasDotModifier = true;
                            state = 1;
                            continue;
                        }
                        if (char.IsLetter(text, pos) && char.IsLower(text, pos))
                        {
                            number.ModifierPart_Count++;
                        }
                        break;
                    }
                    // No digit yet: the character is skipped when the start may float, otherwise
                    // the match fails.
                    if (!io.NeedExactStart)
                    {
                        continue;
                    }
                    mismatchAtStart = true;
                    break;
                }
                if (state == 1)
                {
                    if (!char.IsDigit(text, pos))
                    {
                        break;
                    }
                    number.ModifierPart_Count++;
                }
            }
            if (!mismatchAtStart && number.Start >= 0)
            {
                int skipped = number.Start - io.CurrentRange.Start;
                int length = number.NumberPart_Count + number.ModifierPart_Count;
                io.CurrentRange.Start = number.Start + length;
                io.CurrentRange.Count -= skipped + length;
                if (io.TotalRange.Start == -1)
                {
                    io.TotalRange.Start = number.Start;
                }
                io.TotalRange.Count = number.Start + number.TotalCount - io.TotalRange.Start;
                // After a plain number the next element may be found further on; after a dotted
                // modifier it must follow directly.
                io.NeedExactStart = hasDotModifier;
                if (io.Numbers == null)
                {
                    io.Numbers = new List<CApRuleNumber>(1);
                }
                // Each successful '#' appends its number, so in a full match Numbers lines up with
                // the '#' elements in order.
                io.Numbers.Add(number);
                matched = true;
            }
            return matched;
        }

        public override string ToString()
        {
            return "#";
        }
    }

    public class CApRuleStringAnySymbolsElement : CApRuleStringElement
    {
        /// <summary>
        /// Consumes nothing and only lets the next element be found anywhere in what is left;
        /// "KK&amp;-1" thus matches "KK_x-1" by finding "-1" after the gap.
        /// </summary>
        public override bool Match(CApRuleStringElementMatchIO io)
        {
            io.NeedExactStart = false;
            return true;
        }

        public override string ToString()
        {
            return "&";
        }
    }

    /// <summary>
    /// A set of rule strings matched as a whole against one input; CreateRuleStringCollection
    /// builds it.
    /// </summary>
    public abstract class CApRuleStringCollection
    {
        public abstract CApRuleStringMatchResult Match(CApRuleSubString input);

        public List<CApRuleString> Strings { get; set; }
    }

    public class CApRuleStringOrCollection : CApRuleStringCollection
    {
        public CApRuleStringOrCollection()
        {
            Strings = new List<CApRuleString>(2);
        }

        public CApRuleStringOrCollection(List<CApRuleString> strings)
        {
            Strings = strings;
        }

        /// <summary>
        /// Matches each alternative separately over the whole input, each free to start anywhere,
        /// and keeps the one that starts earliest; on a tie the earlier alternative wins. Gives
        /// null when none match or there are no alternatives.
        /// </summary>
        public override CApRuleStringMatchResult Match(CApRuleSubString input)
        {
            if (Strings == null || Strings.Count == 0)
            {
                return null;
            }
            CApRuleStringMatchResult best = null;
            foreach (CApRuleString ruleString in Strings)
            {
                CApRuleStringMatchResult result = ruleString.Match(input, false);
                if (result != null && (best == null || best.Range.Start > result.Range.Start))
                {
                    best = result;
                }
            }
            return best;
        }

        /// <summary>
        /// Prints the alternatives joined by '|', each in pattern syntax.
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            if (Strings != null)
            {
                bool first = true;
                foreach (CApRuleString ruleString in Strings)
                {
                    if (!first)
                    {
                        builder.Append("|");
                    }
                    builder.Append(ruleString.ToString());
                    first = false;
                }
            }
            return builder.ToString();
        }
    }

    public class CApRuleStringAndCollection : CApRuleStringCollection
    {
        public CApRuleStringAndCollection()
        {
            Strings = new List<CApRuleString>(2);
        }

        public CApRuleStringAndCollection(List<CApRuleString> strings)
        {
            Strings = strings;
        }

        /// <summary>
        /// Matches the strings in order, each continuing after the previous match. The first may
        /// start anywhere, and later ones must start right after the previous one when it ended
        /// with NeedExactStart set. Any failure gives null. The total spans from the first match's
        /// start to the last match's end, gathers all numbers and takes EndsWithNumber from the
        /// last string.
        /// </summary>
        public override CApRuleStringMatchResult Match(CApRuleSubString input)
        {
            if (Strings == null || Strings.Count == 0)
            {
                return null;
            }
            bool needExactStart = false;
            // A fresh substring, because its range is shifted below while the caller's input must
            // stay as given.
            CApRuleSubString remaining = new CApRuleSubString(input.Text, input.Range.Start, input.Range.Count);
            CApRuleStringMatchResult total = new CApRuleStringMatchResult();
            foreach (CApRuleString ruleString in Strings)
            {
                CApRuleStringMatchResult result = ruleString.Match(remaining, needExactStart);
                if (result == null)
                {
                    return null;
                }
                int skipped = result.Range.Start - remaining.Range.Start;
                remaining.Range.Start = result.Range.Start + result.Range.Count;
                remaining.Range.Count -= skipped + result.Range.Count;
                needExactStart = result.NeedExactStart;
                if (total.Range.Start == -1)
                {
                    total.Range.Start = result.Range.Start;
                }
                total.Range.Count = result.Range.Start + result.Range.Count - total.Range.Start;
                if (result.Numbers != null)
                {
                    if (total.Numbers == null)
                    {
                        total.Numbers = new List<CApRuleNumber>(1);
                    }
                    total.Numbers.AddRange(result.Numbers);
                }
                total.EndsWithNumber = result.EndsWithNumber;
            }
            return total;
        }

        /// <summary>
        /// Joined by '%', a character CreateRuleStringCollection does not split on.
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            if (Strings != null)
            {
                bool first = true;
                foreach (CApRuleString ruleString in Strings)
                {
                    if (!first)
                    {
                        builder.Append("%");
                    }
                    builder.Append(ruleString.ToString());
                    first = false;
                }
            }
            return builder.ToString();
        }
    }

    /// <summary>
    /// Name-search path rule used when the path table has no pairs. It looks for the LB's parent
    /// names in the signal name in order, then for the LB's own name, and succeeds only if the LB
    /// name is found.
    /// </summary>
    public class CApSimplePathRule : IApRule
    {
        public bool Match(CApRuleMatchIO io)
        {
            string signalName = io.Signal.Name;
            if (signalName.Length == 0)
            {
                return false;
            }
            List<CApRuleLookupOutput> outputs = null;
            CApRuleTextRange searchRange = new CApRuleTextRange(0, signalName.Length);
            bool foundAny = false;
            // Each parent is searched from where the previous found one began, not after its end.
            // Parents missed before the first hit are skipped, and after a hit the first miss ends
            // the walk. Empty names are ignored.
            foreach (string parentName in io.LB.ParentNames)
            {
                if (parentName.Length == 0)
                {
                    continue;
                }
                CApRuleLookupOutput output = null;
                int foundIndex = signalName.IndexOf(parentName, searchRange.Start, searchRange.Count, CApRBCUtils.StringComparison());
                if (foundIndex >= searchRange.Start)
                {
                    CApRuleLookupPairOutput pairOutput = new CApRuleLookupPairOutput(-1, new CApRuleSubString(parentName), new CApRuleSubString(signalName, foundIndex, parentName.Length));
                    output = new CApRuleLookupOutput(pairOutput);
                }
                if (output != null)
                {
                    searchRange.Start = foundIndex;
                    searchRange.Count = signalName.Length - searchRange.Start;
                    if (outputs == null)
                    {
                        outputs = new List<CApRuleLookupOutput>(io.LB.ParentNames.Count + 1);
                    }
                    outputs.Add(output);
                    foundAny = true;
                }
                else if (foundAny)
                {
                    break;
                }
            }
            // An empty LB name fails even when parents were found.
            string lbName = io.LB.Name;
            if (lbName.Length == 0)
            {
                return false;
            }
            // With no parent found, the LB is searched from the start of the name.
            int searchStart = outputs != null && outputs.Count > 0 ? outputs[0].TotalSecondRange.Start : 0;
            int lbIndex = signalName.IndexOf(lbName, searchStart, CApRBCUtils.StringComparison());
            if (lbIndex >= searchStart)
            {
                if (outputs == null)
                {
                    outputs = new List<CApRuleLookupOutput>(1);
                }
                CApRuleLookupPairOutput lbPairOutput = new CApRuleLookupPairOutput(-1, new CApRuleSubString(lbName), new CApRuleSubString(signalName, lbIndex, lbName.Length));
                outputs.Add(new CApRuleLookupOutput(lbPairOutput));
                // LookupsCount counts the parents found plus the LB: with "ST1" and "FX2" found in
                // "ST1_FX2_V3" and "V3" found at 8, it is 3 and LBInSignal covers "V3".
                io.LBPathInfo = new CApRuleMatchLBPathInfo(outputs.Count, new CApRuleSubString(signalName, lbIndex, lbName.Length));
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Name-search pin rule used when the pin table has no pairs: finds the pin's name in the
    /// signal name after the LB found by the path rule, or from the start when there is no path
    /// info.
    /// </summary>
    public class CApSimplePinRule : IApRule
    {
        public bool Match(CApRuleMatchIO io)
        {
            string pinName = io.Pin.Name;
            string signalName = io.Signal.Name;
            // Starting at the end of the LB occurrence means a pin name that also appears inside
            // the LB part is not matched there.
            int searchStart = io.LBPathInfo != null ? io.LBPathInfo.LBInSignal.Range.Start + io.LBPathInfo.LBInSignal.Range.Count : 0;
            int pinIndex = signalName.IndexOf(pinName, searchStart, CApRBCUtils.StringComparison());
            if (pinIndex >= 0)
            {
                CApRuleLookupPairOutput pairOutput = new CApRuleLookupPairOutput(-1, new CApRuleSubString(pinName), new CApRuleSubString(signalName, pinIndex, pinName.Length));
                CApRuleLookupOutput output = new CApRuleLookupOutput(pairOutput);
                io.PinInfo = new CApRuleMatchPinInfo(output, new CApRuleSubString(signalName, pinIndex, pinName.Length));
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Where the path rule found the LB in the signal name, and how many names it located on the
    /// way (parents plus the LB for the simple rule).
    /// </summary>
    public class CApRuleMatchLBPathInfo
    {
        public readonly int LookupsCount;
        public readonly CApRuleSubString LBInSignal;

        public CApRuleMatchLBPathInfo(int lookupsCount, CApRuleSubString lbInSignal)
        {
            LookupsCount = lookupsCount;
            LBInSignal = lbInSignal;
        }

        /// <summary>
        /// Produces text such as "V3 : Lookups=3".
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(LBInSignal.ToString());
            builder.Append(" : ");
            builder.Append(string.Format("Lookups={0}", LookupsCount));
            return builder.ToString();
        }
    }

    /// <summary>
    /// Where the pin rule found the pin in a signal's name: the lookup that matched and the part of
    /// the name that stands for the pin.
    /// </summary>
    public class CApRuleMatchPinInfo
    {
        public readonly CApRuleLookupOutput Lookup;
        public readonly CApRuleSubString PinInSignal;

        public CApRuleMatchPinInfo(CApRuleLookupOutput lookup, CApRuleSubString pinInSignal)
        {
            Lookup = lookup;
            PinInSignal = pinInSignal;
        }

        public override string ToString()
        {
            return PinInSignal.ToString();
        }
    }

    /// <summary>
    /// The outcome of matching a signal by the rules: where the logic behavior and the pin stand in
    /// the signal's name (the pin part is null after the path rule alone).
    /// </summary>
    public class CApRulesAppMatchResult
    {
        public readonly CApRuleMatchLBPathInfo LBPathInfo;
        public readonly CApRuleMatchPinInfo PinInfo;

        public CApRulesAppMatchResult(CApRuleMatchLBPathInfo lbPathInfo, CApRuleMatchPinInfo pinInfo)
        {
            LBPathInfo = lbPathInfo;
            PinInfo = pinInfo;
        }
    }

    /// <summary>
    /// What a rule is matched on and what it found. The path rule reads LB and Signal and sets
    /// LBPathInfo; the pin rule reads Pin, Signal and LBPathInfo and sets PinInfo.
    /// </summary>
    public class CApRuleMatchIO
    {
        /// <summary>
        /// MatchPathRule passes a null pin and MatchPinRule a null LB, so each rule reads only its
        /// own inputs.
        /// </summary>
        public CApRuleMatchIO(CApLBModel lb, CApLBPinModel pin, CApSignalModel signal)
        {
            LB = lb;
            Pin = pin;
            Signal = signal;
        }

        public CApLBModel LB { get; private set; }

        public CApLBPinModel Pin { get; private set; }

        public CApSignalModel Signal { get; private set; }

        public CApRuleMatchLBPathInfo LBPathInfo { get; set; }

        public CApRuleMatchPinInfo PinInfo { get; set; }
    }

    /// <summary>
    /// A rule that matches a signal to a logic behavior (path rule) or to a pin (pin rule).
    /// </summary>
    public interface IApRule
    {
        /// <summary>
        /// Matches and writes what was found into io.
        /// </summary>
        /// <returns>True if the signal matches</returns>
        bool Match(CApRuleMatchIO io);
    }
}
