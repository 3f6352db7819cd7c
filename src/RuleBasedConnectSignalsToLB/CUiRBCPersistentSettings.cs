/*
 * Holds the tool's saved preferences, each marked TxRegistrySerializable: the rules path, two
 * match flags, two split ratios and one column-layout string per grid. Each of the three grids
 * keeps a dictionary from its column enum to a ColumnInfo. The Calculate methods join the columns'
 * persistent strings with '|', and the string setters parse incoming text back into those
 * ColumnInfo objects. The constructor must build all three dictionaries, since each Initialize
 * method derives its default string from them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using UiInternalControls;

namespace SolroTor.RuleBasedConnectSignalsToLB
{
    public class CUiRBCPersistentSettings
    {
        /// <summary>
        /// Joins the per-column strings, so the five default LB columns give
        /// "v1:-1;|v1:-1;|v1:-1;|v1:-1;|v1:-1;".
        /// </summary>
        private const char ColumnsSeparator = '|';
        private const char ColumnVersionSeparator = ':';
        /// <summary>
        /// Ends every value, so splitting a v1 string always leaves a trailing empty segment, which
        /// the parse loop uses as its stop.
        /// </summary>
        private const char ColumnValueSeparator = ';';

        public CUiRBCPersistentSettings()
        {
            // Starts at the rules app's default path until a saved value replaces it.
            _rulesPath = CApRulesApp.DefaultImportPath;
            MatchAll = false;
            InitializeLBsColumns();
            InitializeSignalsColumns();
            InitializeInternalsColumns();
        }

        public enum LBsColumnType
        {
            EntrySignals,
            Entries,
            LogicBehaviors,
            Exits,
            ExitSignals,
            /// <summary>
            /// Count is not a column. It is the number of columns, and it bounds every loop and
            /// sets the exact split length the Apply methods demand.
            /// </summary>
            Count
        };

        public enum SignalsColumnType
        {
            Name,
            Type,
            Address,
            Comment,
            Count
        };

        public enum InternalsColumnType
        {
            Name,
            Type,
            Resource,
            Comment,
            Count
        }

        /// <summary>
        /// The setter stores any value, null included; the path is not checked here.
        /// </summary>
        [TxRegistrySerializable]
        public string RulesPath
        {
            get { return _rulesPath; }
            set
            {
                if (_rulesPath != value)
                {
                    _rulesPath = value;
                }
            }
        }
        private string _rulesPath;

        [TxRegistrySerializable]
        public bool AllowPartialLBMatch
        {
            get { return _allowPartialLBMatch; }
            set
            {
                if (_allowPartialLBMatch != value)
                {
                    _allowPartialLBMatch = value;
                }
            }
        }

        /// <summary>
        /// A new settings object allows partial matching until a saved value says otherwise.
        /// </summary>
        private bool _allowPartialLBMatch = true;

        [TxRegistrySerializable]
        public bool MatchAll { get; set; }

        #region LBs

        public class ColumnInfo
        {
            // the string contains column's settings
            // here we save the column width only
            // layout example: v1:1234.5;
            // if more data should be saved in the feture, we will use this layout instead: v2:1234.5;123||ab;
            // and so on for other versions
            public string ToPersistentString()
            {
                StringBuilder sb = new StringBuilder();

                sb.Append("v1");
                sb.Append(ColumnVersionSeparator);

                sb.Append(Width.ToString() + ColumnValueSeparator);
                return sb.ToString();
            }

            /// <summary>
            /// Returns true when the string has a readable version. For example, "v1:120.5;" splits
            /// into "120.5" and an empty segment, sets Width to 120.5 and stops at the empty one.
            /// An unknown version such as "v2:..." also returns true but leaves Width untouched.
            /// </summary>
            public bool FromPersistentString(string s)
            {
                if (string.IsNullOrEmpty(s))
                    return false;

                int versionSepopsIdx = s.IndexOf(ColumnVersionSeparator);
                // The zero case rejects a string that starts with ':', which would give an empty
                // version.
                if (versionSepopsIdx <= 0)
                    return false;

                string version = s.Substring(0, versionSepopsIdx);

                string rest = s.Substring(versionSepopsIdx + 1);
                // Split keeps empty entries, so the trailing ';' yields the empty final segment
                // the loop stops on.
                string[] segments = rest.Split(ColumnValueSeparator);
                if (segments == null || segments.Length < 1)
                    return false;

                for (int i = 0; i < segments.Length; ++i)
                {
                    string sgm = segments[i];

                    //will be true for "last" value, as it is empty
                    if (string.IsNullOrEmpty(sgm))
                        break;

                    // Only the first segment of a v1 string is read; any further segments are
                    // skipped.
                    if (version == "v1" && i == 0)
                    {
                        double w = -1.0;
                        if (double.TryParse(sgm, out w))
                        {
                            Width = w;
                        }
                        else
                            return false;
                    }
                }
                return true;
            }

            /// <summary>
            /// Stays -1 until a width has been parsed.
            /// </summary>
            public double Width = -1.0;
        }

        private Dictionary<LBsColumnType, ColumnInfo> _lbColumnToInfoMap;

        private void InitializeLBsColumns()
        {
            _lbColumnToInfoMap = new Dictionary<LBsColumnType, ColumnInfo>((int)LBsColumnType.Count);
            // Adds one ColumnInfo per enum value from 0 to Count-1, so the enum values must stay
            // contiguous from 0 for the lookups to work.
            for (int lbsCol = 0; lbsCol < (int)LBsColumnType.Count; ++lbsCol)
            {
                _lbColumnToInfoMap.Add((LBsColumnType)lbsCol, new ColumnInfo());
            }
            // Builds the default string from the fresh ColumnInfos, whose widths are all -1.
            _lbColumnsString = CalculateLBsColumnsString();
        }

        public string CalculateLBsColumnsString()
        {
            StringBuilder sb = new StringBuilder();
            for (int lbsCol = 0; lbsCol < (int)LBsColumnType.Count; ++lbsCol)
            {
                if (lbsCol > 0)
                    sb.Append(ColumnsSeparator);
                sb.Append(_lbColumnToInfoMap[(LBsColumnType)lbsCol].ToPersistentString());
            }
            return sb.ToString();
        }

        /// <summary>
        /// Returns false on the first bad column, but the columns before it have already taken
        /// their new widths, so the caller has to restore them.
        /// </summary>
        private bool ApplyLBsColumnsString(string s)
        {
            if (string.IsNullOrEmpty(s))
                return false;
            string[] columns = s.Split(ColumnsSeparator);
            // A string whose column count differs from the enum is rejected before any width
            // changes.
            if (columns == null || columns.Length != (int)LBsColumnType.Count)
                return false;
            for (int lbsCol = 0; lbsCol < columns.Length; ++lbsCol)
            {
                if (!_lbColumnToInfoMap[(LBsColumnType)lbsCol].FromPersistentString(columns[lbsCol]))
                    return false;
            }
            return true;
        }

        public ColumnInfo GetColumnInfo(LBsColumnType columnType)
        {
            // Returns the live object, so a caller that sets Width changes what the next Calculate
            // call emits.
            return _lbColumnToInfoMap[columnType];
        }

        /// <summary>
        /// The getter returns the last accepted or default string, not one rebuilt from the current
        /// widths; CalculateLBsColumnsString produces that.
        /// </summary>
        [TxRegistrySerializable]
        public string LBsColumnsString
        {
            get
            {
                return _lbColumnsString;
            }
            set
            {
                // Empty or unchanged values are ignored. A rejected value is undone by re-applying
                // the stored string, which resets any widths overwritten before the failing
                // column.
                if (!string.IsNullOrEmpty(value) && (_lbColumnsString != value))
                {
                    if (ApplyLBsColumnsString(value))
                    {
                        _lbColumnsString = value;
                    }
                    else
                        ApplyLBsColumnsString(_lbColumnsString);
                }
            }
        }
        private string _lbColumnsString;
        #endregion // LBs

        #region Signals

        public string CalculateSignalsColumnsString()
        {
            StringBuilder sb = new StringBuilder();
            for (int signalCol = 0; signalCol < (int)SignalsColumnType.Count; ++signalCol)
            {
                if (signalCol > 0)
                    sb.Append(ColumnsSeparator);
                sb.Append(_signalsColumnToInfoMap[(SignalsColumnType)signalCol].ToPersistentString());
            }
            return sb.ToString();
        }

        /// <summary>
        /// Has no empty-string check of its own; the setter screens out null and empty input before
        /// calling it.
        /// </summary>
        private bool ApplySignalsColumnsString(string s)
        {
            string[] columns = s.Split(ColumnsSeparator);
            if (columns == null || columns.Length != (int)SignalsColumnType.Count)
                return false;
            for (int signalCol = 0; signalCol < columns.Length; ++signalCol)
            {
                // Stops at the first column that fails, while earlier columns keep their new
                // widths.
                if (!_signalsColumnToInfoMap[(SignalsColumnType)signalCol].FromPersistentString(columns[signalCol]))
                    return false;
            }
            return true;
        }

        public ColumnInfo GetColumnInfo(SignalsColumnType columnType)
        {
            return _signalsColumnToInfoMap[columnType];
        }

        [TxRegistrySerializable]
        public string SignalsColumnsString
        {
            get
            {
                return _signalsColumnsString;
            }
            set
            {
                // Follows the LBs setter: the value is kept only if every column parses, otherwise
                // the stored string is re-applied.
                if (!string.IsNullOrEmpty(value) && (_signalsColumnsString != value))
                {
                    if (ApplySignalsColumnsString(value))
                    {
                        _signalsColumnsString = value;
                    }
                    else
                        ApplySignalsColumnsString(_signalsColumnsString);
                }
            }
        }
        private string _signalsColumnsString;
        #endregion // Signals

        #region Internals
        public string CalculateInternalsColumnsString()
        {
            StringBuilder sb = new StringBuilder();
            for (int internalCol = 0; internalCol < (int)InternalsColumnType.Count; ++internalCol)
            {
                if (internalCol > 0)
                    sb.Append(ColumnsSeparator);
                sb.Append(_internalsColumnToInfoMap[(InternalsColumnType)internalCol].ToPersistentString());
            }
            return sb.ToString();
        }

        private bool ApplyInternalsColumnsString(string s)
        {
            string[] columns = s.Split(ColumnsSeparator);
            if (columns == null || columns.Length != (int)InternalsColumnType.Count)
                return false;
            for (int signalCol = 0; signalCol < columns.Length; ++signalCol)
            {
                if (!_internalsColumnToInfoMap[(InternalsColumnType)signalCol].FromPersistentString(columns[signalCol]))
                    return false;
            }
            return true;
        }

        public ColumnInfo GetColumnInfo(InternalsColumnType columnType)
        {
            return _internalsColumnToInfoMap[columnType];
        }

        [TxRegistrySerializable]
        public string InternalsColumnsString
        {
            get { return _internalsColumnsString; }
            set
            {
                // A failed parse re-applies the stored string, undoing any partial width changes.
                if (!string.IsNullOrEmpty(value) && (_internalsColumnsString != value))
                {
                    if (ApplyInternalsColumnsString(value))
                    {
                        _internalsColumnsString = value;
                    }
                    else
                        ApplyInternalsColumnsString(_internalsColumnsString);
                }
            }
        }
        private string _internalsColumnsString;
        #endregion//Internals

        #region General
        /// <summary>
        /// Accepts only values strictly between 0 and 1, so 0, 1 or 1.2 leave the current ratio,
        /// which starts at 0.65.
        /// </summary>
        [TxRegistrySerializable]
        public double LBsViewRatio
        {
            get { return _lbsViewRatio; }
            set
            {
                if ((value > 0.0) && (value < 1.0) && (_lbsViewRatio != value))
                {
                    _lbsViewRatio = value;
                }
            }
        }
        private double _lbsViewRatio = 0.65;

        [TxRegistrySerializable]
        public double SignalsViewRatio
        {
            get { return _signalsViewRatio; }
            set
            {
                // Uses the same open range as LBsViewRatio, and out-of-range values leave the
                // ratio unchanged.
                if ((value > 0.0) && (value < 1.0) && (_signalsViewRatio != value))
                {
                    _signalsViewRatio = value;
                }
            }
        }
        private double _signalsViewRatio = 0.65;

        /// <summary>
        /// Filled by the Initialize methods in the constructor; every GetColumnInfo and Calculate
        /// call assumes one entry per enum value.
        /// </summary>
        private Dictionary<SignalsColumnType, ColumnInfo> _signalsColumnToInfoMap;

        private Dictionary<InternalsColumnType, ColumnInfo> _internalsColumnToInfoMap;

        private void InitializeSignalsColumns()
        {
            _signalsColumnToInfoMap = new Dictionary<SignalsColumnType, ColumnInfo>((int)SignalsColumnType.Count);
            for (int spCol = 0; spCol < (int)SignalsColumnType.Count; ++spCol)
            {
                _signalsColumnToInfoMap.Add((SignalsColumnType)spCol, new ColumnInfo());
            }
            // Seeds the stored string so the setter's fallback always has a valid string to
            // re-apply.
            _signalsColumnsString = CalculateSignalsColumnsString();
        }

        private void InitializeInternalsColumns()
        {
            _internalsColumnToInfoMap = new Dictionary<InternalsColumnType, ColumnInfo>((int)InternalsColumnType.Count);
            for (int signalCol = 0; signalCol < (int)InternalsColumnType.Count; ++signalCol)
            {
                _internalsColumnToInfoMap.Add((InternalsColumnType)signalCol, new ColumnInfo());
            }
            _internalsColumnsString = CalculateInternalsColumnsString();
        }
        #endregion// General
    }
}
