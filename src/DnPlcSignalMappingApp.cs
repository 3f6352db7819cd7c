/*
 * Applies a spreadsheet of PLC signal mapping rows to the signals of the active document's current
 * PLC program. It renames existing signals from their mechanical to their electrical names, sets
 * type, address, comment and connection data, and creates robot signals and pose sensors where no
 * matching signal exists. Initialize must run first, because it builds the robot list that
 * robot-tagged rows are expanded over. ApplyMapping copies the program's signals into name tables,
 * parses the input file into entries and calls ExecuteMappingAlgorithm. That method passes each
 * entry through ProcessInputMappingEntry for validation and per-robot splitting, then applies it
 * to a signal or creates new ones, and the collected log is written next to the input file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Resources;
using System.Text;
using System.Windows.Forms;

using EngineeringInternalExtension;
using EngineeringInternalExtension.ModelObjects;
using EngineeringInternalExtension.Options;
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.PrivateImplementationDetails;

namespace SolroTor
{
    /// <summary>
    /// Holds per-run state in the fields at the end: name tables that every ApplyMapping call
    /// rebuilds, a robot-to-signals cache that is only added to, and the robot list set by
    /// Initialize. Entries pass through the validation helpers, which either attach notifications
    /// or fill in Robot and Signal. They then reach the apply or create helpers, which rely on
    /// those fields being set.
    /// </summary>
    public class DnPlcSignalMappingApp
    {
        /// <summary>
        /// Resource strings come from the "SolroTor.SolroTorResources" table in this assembly, and
        /// the caption read here is reused by every message box. The PLC resource manager is
        /// created only when CApSignalGeneralUtils.PlcResourceAvailability is true. Every use of
        /// m_plcResourceManager below checks the same flag, so the field can stay null without
        /// being dereferenced.
        /// </summary>
        public DnPlcSignalMappingApp()
        {
            m_ResouceManager = new ResourceManager("SolroTor.SolroTorResources", this.GetType().Assembly);
            m_MsgBoxCaption = ResString("SIGNAL_MAPPING_MESSAGE_BOX_CAPTION");

            if (CApSignalGeneralUtils.PlcResourceAvailability)
            {
                m_plcResourceManager = new CApPlcResourceManager();
            }
        }

        /// <summary>
        /// Must be called before ApplyMapping, because HandlePreselection is what creates
        /// m_selectedRobots. Until then the list is null, which FindCase_RobotTagsWithoutRobots
        /// treats like an empty selection, so every robot-tagged row would be rejected.
        /// </summary>
        public void Initialize()
        {
            if (CApSignalGeneralUtils.PlcResourceAvailability)
            {
                m_plcResourceManager.Initialize();
            }
            HandlePreselection();
        }

        /// <summary>
        /// Releases the PLC resource manager under the same availability flag used by the
        /// constructor and Initialize. It leaves the name tables, the robot cache and the robot
        /// list as they are.
        /// </summary>
        public void Uninitialize()
        {
            if (CApSignalGeneralUtils.PlcResourceAvailability)
            {
                m_plcResourceManager.Uninitialize();
            }
        }

        /// <summary>
        /// Runs one full mapping pass for inputFilePath in three stages that share bError: reading
        /// the program's signals, parsing the file, then executing and logging. A failure or a user
        /// cancel in an earlier stage skips the later ones, and in that case no log file is
        /// written. When exceudeWithUi is false, no dialog is shown, duplicate signal names do not
        /// stop the run, and failures show only in what is written. The log path is the input path
        /// plus "_mapping.txt", so "map.xlsx" gives "map.xlsx_mapping.txt".
        /// </summary>
        public void ApplyMapping(string inputFilePath, bool exceudeWithUi = true)
        {
            // The per-run tables are cleared so that entries and names from a previous call on the
            // same instance cannot leak into this one. m_robotToSignalsMap and m_selectedRobots
            // are not reset here.
            m_SingnalsInProgramHT.Clear();
            m_TrimmedNameToSignalHT.Clear();
            m_InputFileMappingEntries.Clear();
            m_ElectricalNamesThatWereMappedTo.Clear();
            // The wait-signal option is read once per run. ApplySignalIgnoredValue checks this
            // copy to decide whether the Ignored column may be written.
            m_ignoreWaitSignals = TxOptionsEx.IgnoreWaitSignals;
            string logFilePath = inputFilePath + m_LogFileExtension;

            bool bError = false;
            // overWriteToLog turns false only when writing the log throws; the user then sees a
            // warning instead of the offer to open the log.
            bool overWriteToLog = true;
            bool executed = false;


            try
            {
                bool duplicatedNamesExists = false;
                // Builds the exact-name and trimmed-name tables that every later lookup by
                // mechanical name uses. duplicatedNamesExists reports that two program signals
                // share an exact name; only the first of them can be reached by that name.
                GetSignalsFromCurrentProgram(ref m_SingnalsInProgramHT, ref m_TrimmedNameToSignalHT, out duplicatedNamesExists);

                if (duplicatedNamesExists && exceudeWithUi)
                {
                    string labelsUsed = ResString("SIGNAL_MAPPING_USER_MSG_DUPLICATED_NAMES");
                   
                    // The resource text uses '#' as a line separator, and each part becomes its
                    // own line, so "A#B" is shown as "A", "B", each followed by a newline.
                    string[] strParts = labelsUsed.Split('#');

                    string strMsgBox = "";

                    for (int ii = 0; ii < strParts.Length; ii++)
                    {
                        strMsgBox += strParts[ii] + "\n";
                    }

                    // OK continues despite the duplicates. Cancel sets bError, so the file is
                    // never parsed and no signal is changed.
                    DialogResult answ = TxMessageBox.Show(strMsgBox, m_MsgBoxCaption, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);

                    if (answ == DialogResult.Cancel)
                        bError = true;
                }
            }
            catch (Exception)
            {
                // Any exception while reading the program's signals stops the run. With
                // exceudeWithUi false this happens without a message.
                if (exceudeWithUi)
                {
                    TxMessageBox.Show(ResString("SIGNAL_MAPPING_USER_MSG_GETTING_PROGRAM_SIGNALS_EXCEPTION"),
                                           m_MsgBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }                
                bError = true;
            }


            if (!bError)
            {
                try
                {
                    // Parsing is delegated to DnPlcSignalMappingXLSParser, which fills the entry
                    // list that ExecuteMappingAlgorithm later iterates.
                    GetSignalMappingEntriesFromFile(inputFilePath, ref m_InputFileMappingEntries);
                }
                catch (Exception)
                {
                    if (exceudeWithUi)
                    {
                        TxMessageBox.Show(ResString("SIGNAL_MAPPING_USER_MSG_FAILED_READ_INPUT_FILE"),
                                                            m_MsgBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }                    
                    bError = true;
                }
            }

            if (!bError)
            {
                // executed is false when any entry threw during mapping or when the user aborted
                // on an illegal signal type. The log is written in both cases.
                executed = ExecuteMappingAlgorithm(exceudeWithUi);

                try
                {
                    // The log is written even for a stopped run, so the entries handled before the
                    // stop are recorded.
                    m_MappingLog.WriteLogToFile(logFilePath);
                }
                catch (Exception)
                {
                    overWriteToLog = false;
                }

                if (exceudeWithUi)
                {
                    if (overWriteToLog)
                    {
                        DialogResult answ = DialogResult.Yes;

                        // The message differs between a complete run and a stopped one, but both
                        // ask Yes/No about opening the log.
                        if (executed)
                            answ = TxMessageBox.Show(ResString("SIGNAL_MAPPING_USER_MSG_FINISHED_OK_VIEW_LOG"),
                                                                m_MsgBoxCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Information);
                        else
                            answ = TxMessageBox.Show(ResString("SIGNAL_MAPPING_USER_MSG_STOPPED_VIEW_LOG"),
                                                                m_MsgBoxCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Information);

                        if (answ == DialogResult.Yes)
                        {
                            try
                            {
                                // Process.Start with a file path hands it to the shell, which
                                // opens the log with the program registered for its extension. A
                                // failure here is reported but does not touch the mapping already
                                // applied.
                                Process.Start(logFilePath);
                            }
                            catch (Exception)
                            {
                                TxMessageBox.Show(ResString("SIGNAL_MAPPING_USER_MSG_FAILED_OPEN_LOG"),
                                                                            m_MsgBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                        }

                    }
                    else
                        TxMessageBox.Show(ResString("SIGNAL_MAPPING_USER_MSG_FAILED_WRITE_LOG") ,
                                    m_MsgBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
              
            }
        }

        /// <summary>
        /// The list is emptied before parsing, so a file that yields no rows leaves it empty
        /// instead of holding entries from an earlier run.
        /// </summary>
        void GetSignalMappingEntriesFromFile(string inputFilePath, ref ArrayList signalMappingEntriesList)
        {
            signalMappingEntriesList.Clear();

            DnPlcSignalMappingXLSParser xlsParser = new DnPlcSignalMappingXLSParser();
            xlsParser.ParseMapping(inputFilePath, ref signalMappingEntriesList);
        }

        /// <summary>
        /// Reads every ITxPlcSignal of the current PLC program into two tables: exact name to
        /// signal, and trimmed name to signal. Both tables keep the first signal seen for a key,
        /// and a later signal with the same exact name only sets duplicatedNamesExists. For
        /// example, program signals "A1" and " A1" both enter the exact table, but the trimmed key
        /// "A1" points to whichever came first.
        /// </summary>
        void GetSignalsFromCurrentProgram(ref Hashtable signalNameToPlcSignaHT, ref Hashtable trimmedSignalNameToPlcSignalHT, out bool duplicatedNamesExists)
        {
            duplicatedNamesExists = false;
            signalNameToPlcSignaHT.Clear();
            trimmedSignalNameToPlcSignalHT.Clear();

            // CurrentPlcProgram is read once; if it is null, the GetSignals call throws and
            // ApplyMapping treats that as a read failure.
            TxPlcProgram currentProgram = TxApplication.ActiveDocument.PlcProgramRoot.CurrentPlcProgram;


            TxTypeFilter typeFilter = new TxTypeFilter(typeof(ITxPlcSignal));
            TxObjectList allSignals = currentProgram.GetSignals(typeFilter);
            int objectCount = allSignals.Count;

            for (int ii = 0; ii < objectCount; ii++)
            {
                ITxPlcSignal signal = allSignals[ii] as ITxPlcSignal;

                string signalName = signal.Name;

                if (!signalNameToPlcSignaHT.Contains(signalName))
                {
                    signalNameToPlcSignaHT.Add(signalName, signal);

                    // The trimmed name is computed only for the first signal with a given exact
                    // name, so an exact duplicate never claims the trimmed key either.
                    string trimmedName = signalName.Trim();

                    if (!trimmedSignalNameToPlcSignalHT.Contains(trimmedName))
                        trimmedSignalNameToPlcSignalHT.Add(trimmedName, signal);

                }
                else
                {
                    duplicatedNamesExists = true;
                }
            }
        }

        /// <summary>
        /// Walks the parsed entries in order. ProcessInputMappingEntry turns each entry into
        /// nothing, one entry, or one copy per selected robot. Each result is logged, skipped if it
        /// already carries notifications, checked for names and signal type, and then either mapped
        /// onto an existing signal or used to create robot signals. Returns false when any result
        /// entry threw or the user aborted. The loop runs inside a Tree performance mode that the
        /// finally block ends even when an exception escapes.
        /// </summary>
        bool ExecuteMappingAlgorithm(bool exceudeWithUi = true)
        {
            bool bSuccessfulRun = true;
            // Reset so that the missing-robot-selection error is reported once per run, on the
            // first entry that needs it.
            m_isMissingRobotSelectionReported = false;
            int robotsCount = m_selectedRobots != null ? m_selectedRobots.Count : 0; // the count is zero when the selection is not defined
            int robotsCountExactOrMinimalOne = robotsCount > 0 ? robotsCount : 1; // set to 1 just to prevent the zero when the selection is not defined
            // The robot count only sizes the log preallocation: 10 entries with 3 selected robots
            // reserve 30 log slots, and with no selection they reserve 10.
            m_MappingLog.PreallocateLogEntries(m_InputFileMappingEntries.Count * robotsCountExactOrMinimalOne);
            DnPlcSignalMappingEntry processingEntry;
            ArrayList processingEntryResult;

            TxApplicationEx.PerformanceModeManager().BeginMode(new TxPerformanceModeEx(TxPerformanceModeType.Tree));

            // Set when the user answers Yes to the illegal-type prompt. From then on, every entry
            // with an invalid type is logged as a syntax error and skipped without asking again.
            bool ignoreFeatureForAllSignals = false;
            // abortRun carries the user's No answer out of the inner loop, because that loop's
            // break alone only leaves the current entry's results.
            bool abortRun = false;

            try
            {

            foreach (DnPlcSignalMappingEntry inputEntry in m_InputFileMappingEntries)
            {
                processingEntry = inputEntry;

                // A null result drops the entry without a log line. This happens, for example, to
                // a second robot-tagged row when no robots are selected, or to a function value
                // that ProcessInputMappingEntry does not list.
                processingEntryResult = ProcessInputMappingEntry(processingEntry);

                if (processingEntryResult != null)
                {
                    foreach (DnPlcSignalMappingEntry resultEntry in processingEntryResult)
                    {
                        processingEntry = resultEntry;
                        // Every result entry is logged first, including ones skipped right after
                        // because validation already attached notifications to them.
                        m_MappingLog.AddLogEntry(processingEntry);

                        // An entry with any notification at this point is not applied; the
                        // validation helpers use notifications as their only way to stop an entry.
                        if ((processingEntry.Notifications != null) && (processingEntry.Notifications.Count > 0))
                            continue;

                        // Robot entries skip the two name checks below. An empty mechanical name
                        // was already rejected for them by FindCase_EmptyMechanicalName, and an
                        // empty electrical name just keeps or reuses the mechanical name.
                        bool isRobotSignal = processingEntry.Robot != null;

                        if (!isRobotSignal && GeneralSignalMappingUtils.IsNoneFlag(processingEntry.MechanicalNameFlags))
                        {
                            // A non-robot row only acts on an existing signal found by its
                            // mechanical name, so a missing mechanical name is a syntax error and
                            // the entry is not applied.
                            AddLogSyntaxError(processingEntry, ResString("SIGNAL_MAPPING_LOG_MSG_MECHANICAL_NAME_MISSING"));
                            continue;
                        }

                        if (!isRobotSignal && (GeneralSignalMappingUtils.IsNoneFlag(processingEntry.ElectricalNameFlags)))
                        {
                            // Non-robot rows also need an electrical name. The message quotes the
                            // mechanical name so the row can be identified.
                            AddLogSyntaxError(processingEntry, String.Format(ResString("SIGNAL_MAPPING_LOG_MSG_ELECTRICAL_NAME_MISSING_NEW"), InQuotes(processingEntry.MechanicalName)));
                            continue;
                        }

                        // verify the signal type is legal
                        if (TxFeatureManager.CheckFeature(TxDnFeatureToggleContent.TX_DN_USE_SIGNAL_PROTECTION))
                        {
                            // When the signal-protection feature is off, this block is skipped and
                            // an invalid type only produces the error later in ApplySignalType.
                            bool isSignalLegal = true;
                            // Only the Invalid state counts as illegal; a missing type (None)
                            // passes this check.
                            if (processingEntry.SignalDataTypeInfo.State == eSignalDataTypeState.Invalid)
                                isSignalLegal = false;

                            if (!isSignalLegal)
                            {
                                if (ignoreFeatureForAllSignals == false)
                                {
                                    // Without UI the prompt is not shown and
                                    // ignoreFeatureForAllSignals stays false, so the entry falls
                                    // through to the mapping step below, where ApplySignalType
                                    // logs the invalid type.
                                    if (exceudeWithUi)
                                    {
                                        DialogResult answ = TxMessageBox.Show(ResString("SIGNAL_MAPPING_LOG_MSG_SIGNAL_ILLEGAL"), m_MsgBoxCaption,
                                                                                            MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                                        // No aborts the whole run: the entry gets a syntax error
                                        // naming its type and mechanical name, a fatal error is
                                        // added to the log, and both loops are left.
                                        if (answ == DialogResult.No)
                                        {
                                            AddLogSyntaxError(processingEntry, String.Format(ResString("SIGNAL_MAPPING_LOG_MSG_TYPE_FORMAT_NEW"), InQuotes(processingEntry.Type), InQuotes(processingEntry.MechanicalName)));
                                            AddLogFatalError(ResString("SIGNAL_MAPPING_LOG_MSG_TYPE_ILLEGAL_ABORT"));
                                            bSuccessfulRun = false;
                                            abortRun = true;
                                            break;
                                        }
                                        else if (answ == DialogResult.Yes)
                                        {
                                            // Yes means keep going, but skip every illegally typed
                                            // entry, this one included, without asking again.
                                            ignoreFeatureForAllSignals = true;
                                        }
                                    }                                
                                }

                                // Reached with the flag set by an earlier Yes or by the answer
                                // just given; the entry is marked as a syntax error and not
                                // applied.
                                if (ignoreFeatureForAllSignals)
                                {
                                    AddLogSyntaxError(processingEntry, String.Format(ResString("SIGNAL_MAPPING_LOG_MSG_TYPE_FORMAT_NEW"), InQuotes(processingEntry.Type), InQuotes(processingEntry.MechanicalName)));
                                    continue;
                                }                            
                            }
                        }

                        try
                        {
                            ITxPlcSignal signal = null;

                            // Signal is preset by
                            // FindCase_MechanicalWithoutRobotTags_WithPoseSignalFunction,
                            // FindCase_MechanicalWithoutRobotTags_WithDefaultSignalFunction and
                            // ProcessSplittedRobotSignalEntry_WithDefaultSignalFunction when they
                            // have already matched an existing signal, so no second lookup is
                            // needed.
                            if(processingEntry.Signal != null)
                                signal = processingEntry.Signal;
                            else if ((processingEntry.RobotSignalFunctionInfo == null) || (processingEntry.RobotSignalFunctionInfo.Function != eRobotSignalFunction.PoseSignal))
                            {
                                // Pose-signal entries are not looked up by name here. Without a
                                // preset signal they go to CreateRobotSignals when they have a
                                // robot, and that method matches existing pose sensors itself.
                                // Other entries try the exact name, then the trimmed name.
                                signal = GetSignalFromHash(processingEntry.MechanicalName);
                            }
                          
                            if (signal != null)
                            {
                                // The mapped signal is recorded in the entry's log info before the
                                // apply step, so it is listed even if some attributes then fail.
                                processingEntry.LogInfo.MappedSignals.Add(signal);
                                ApplySingleMappingEntry(processingEntry, signal);
                            }
                            else if (processingEntry.Robot != null)
                            {
                                // No existing signal but a robot means the entry describes signals
                                // to create. The returned list is not used here, because
                                // CreateRobotSignals already records each new signal in the
                                // entry's log info and in the name tables. A non-robot entry whose
                                // mechanical name matches nothing is left unchanged.
                                TxObjectList newlyCreatedSignals = CreateRobotSignals(processingEntry);                                
                            }

                        }
                        catch (Exception e)
                        {
                            // Builds a "(location) mechanical name: X: " context only when the
                            // entry, its mechanical name and its location are all non-null;
                            // otherwise the message shows "()". The error text adds the exception
                            // type, message and stack trace and takes no location prefix.
                            string locationFullMechanicalName = "";

                            if ((processingEntry != null) && (processingEntry.MechanicalName != null) && (processingEntry.Location != null))
                                locationFullMechanicalName = "(" + processingEntry.Location + ") mechanical name: " + processingEntry.MechanicalName + ": ";

                            AddLogErrorWithoutPrefix(processingEntry, "**ERROR**: (" + locationFullMechanicalName + "): " + e.GetType() + e.Message + "  " + e.StackTrace);

                            // One failed entry marks the run unsuccessful, but the loop continues
                            // with the next result entry.
                            bSuccessfulRun = false;
                        }
                    }

                    if (abortRun)
                        break;
                }
            }
            }
            finally
            {
                // EndMode is given the same Tree mode type that BeginMode received before the
                // loop.
                TxApplicationEx.PerformanceModeManager().EndMode(new TxPerformanceModeEx(TxPerformanceModeType.Tree));
            }

            // Runs once after the loop ends, whether it finished normally or through the abort
            // break.
            m_MappingLog.PostProcessLogEntres();

            return bSuccessfulRun;
        }

        /// <summary>
        /// This helper and the three after it attach a notification to the entry itself. All but
        /// AddLogErrorWithoutPrefix prefix the text with "(location): ", so location "X" and
        /// message "M" produce "(X): M".
        /// </summary>
        void AddLogError(DnPlcSignalMappingEntry entry, string message)
        {
            entry.AddNotification(DnPlcSignalMappingEntryNotification.eSeverity.Error, GetMsgPrefix(entry.Location) + message);
        }

        void AddLogSyntaxError(DnPlcSignalMappingEntry entry, string message)
        {
            // A SyntaxError marks a problem in the row's content, such as a missing name or an
            // illegal type.
            entry.AddNotification(DnPlcSignalMappingEntryNotification.eSeverity.SyntaxError, GetMsgPrefix(entry.Location) + message);
        }

        void AddLogWarning(DnPlcSignalMappingEntry entry, string message)
        {
            entry.AddNotification(DnPlcSignalMappingEntryNotification.eSeverity.Warning, GetMsgPrefix(entry.Location) + message);
        }

        /// <summary>
        /// Used for exception reports, whose text already carries the location and mechanical name.
        /// </summary>
        void AddLogErrorWithoutPrefix(DnPlcSignalMappingEntry entry, string message)
        {
            entry.AddNotification(DnPlcSignalMappingEntryNotification.eSeverity.Error, message);
        }

        /// <summary>
        /// Fatal errors go to the log manager instead of an entry, because they concern the whole
        /// run.
        /// </summary>
        void AddLogFatalError(string message)
        {
            m_MappingLog.AddFatalError(message);
        }

        /// <summary>
        /// The severity depends on whether the entry is bound to a robot: robot entries get Error,
        /// other entries SyntaxError. Either severity stops the entry in ExecuteMappingAlgorithm,
        /// because the skip test only counts notifications.
        /// </summary>
        void AddNotificationError(DnPlcSignalMappingEntry entry, string message)
        {
            if (entry.Robot != null)
                entry.AddNotification(DnPlcSignalMappingEntryNotification.eSeverity.Error, GetMsgPrefix(entry.Location) + message);
            else
                entry.AddNotification(DnPlcSignalMappingEntryNotification.eSeverity.SyntaxError, GetMsgPrefix(entry.Location) + message);
        }

        /// <summary>
        /// Same effect as AddLogWarning; a warning added before the apply step also keeps the entry
        /// from being applied.
        /// </summary>
        void AddNotificationWarning(DnPlcSignalMappingEntry entry, string message)
        {
            entry.AddNotification(DnPlcSignalMappingEntryNotification.eSeverity.Warning, GetMsgPrefix(entry.Location) + message);
        }

        /// <summary>
        /// Records a new signal in the entry's log and registers it in the name tables and the
        /// robot cache. Later entries in the same run can then find it by name, and FindRobot can
        /// attribute it to its robot.
        /// </summary>
        void PostCreateRobotSignal(ITxPlcSignal createdSignal, DnPlcSignalMappingEntry entry)
        {
            entry.LogInfo.CreatedSignals.Add(createdSignal);
            AddSignalToHash(createdSignal, entry.Robot);
        }

        void AddSignalToHash(ITxPlcSignal signal, ITxRobot robot)
        {
            string signalName = signal.Name;

            // An existing key is kept, so the first signal registered under a name stays the one
            // that lookups return.
            if (!m_SingnalsInProgramHT.ContainsKey(signalName))
                m_SingnalsInProgramHT.Add(signalName, signal);

            string trimmedName = signalName.Trim();

            if (!m_TrimmedNameToSignalHT.Contains(trimmedName))
                m_TrimmedNameToSignalHT.Add(trimmedName, signal);

            // The robot's cached signal list is extended only if the cache already holds that
            // robot. A robot not yet cached loads its list from the device when first asked.
            if ((robot != null) && m_robotToSignalsMap.ContainsKey(robot))
            {
                // The as-cast yields null when the cached value is not a TxObjectList, and then
                // nothing is appended.
                TxObjectList cachedRobotSignalsList = m_robotToSignalsMap[robot] as TxObjectList;

                if (cachedRobotSignalsList != null)
                {
                    cachedRobotSignalsList.Add(signal);
                }
            }
        }

        /// <summary>
        /// Applies one entry to an existing signal. The rename happens first, then the attribute
        /// steps run in a fixed order. Most steps catch their own failures and turn them into
        /// notifications. The external-connection, resource and Active assignments at the end are
        /// not wrapped, so their exceptions reach the catch in ExecuteMappingAlgorithm.
        /// </summary>
        void ApplySingleMappingEntry(DnPlcSignalMappingEntry entry, ITxPlcSignal signal)
        {
            // Captured before renaming, because ApplySignalComment compares it with the final name
            // to decide whether to add the "Ex:" part.
            string previousName = signal.Name;

            // When the electrical name is empty, the signal keeps its name, the duplicate checks
            // do not run and nothing is recorded in the used-name set, but every other attribute
            // step still runs.
            bool isElectricalNameEmpty = GeneralSignalMappingUtils.IsNoneFlag(entry.ElectricalNameFlags);

            if (!isElectricalNameEmpty)
            {
                // Warns when the signal's current name no longer leads back to it in the
                // exact-name table. That table is keyed on load-time names, so if row 1 renamed
                // "M1" to "E1" and row 2 also maps "M1", the lookup still returns the signal, "E1"
                // is not a key, and row 2 gets this warning.
                if (IsHashedSignalNameChanged(signal))
                    AddLogWarning(entry, String.Format(ResString("SIGNAL_MAPPING_LOG_MSG_MECHANICAL_ALREADY_MAPPED_NEW"), InQuotes(entry.MechanicalName), InQuotes(signal.Name), InQuotes(entry.ElectricalName)));

                // Warns when an earlier entry in this run already gave some signal the same
                // electrical name; names are recorded at the end of this method.
                if (m_ElectricalNamesThatWereMappedTo.Contains(entry.ElectricalName))
                    AddLogWarning(entry, String.Format(ResString("SIGNAL_MAPPING_LOG_MSG_ELECTRICAL_ALREADY_USED"), InQuotes(entry.ElectricalName)));

                if (entry.ElectricalName != signal.Name)
                    signal.Name = entry.ElectricalName;
            }

            // Must follow the rename, because ApplyRobotPoseSensorName copies the signal's new
            // name to its pose sensor.
            ApplyRobotPoseSensorName(entry, signal);
            ApplyRobotDefaultSignalFunction(entry, signal);
            ApplySignalType(signal, entry);
            ApplySignalAddress(signal, entry);
            ApplySignalComment(previousName, signal, entry);
            ApplySignalInternalName(signal, entry);
            ApplySignalIgnoredValue(signal, entry);

            // Only a non-blank external connection is written; a blank value leaves the signal's
            // setting as it is.
            if (CApSignalGeneralUtils.ExternalConnectionAvailability && entry.ExternalConnection != null && (!entry.ExternalConnection.Trim().Equals(String.Empty)))
            {
                signal.ExternalConnection = entry.ExternalConnection;
            }

            // Uses the first resource with the given name. If none is found, PlcResource is set to
            // null, which clears any resource the signal had.
            if (CApSignalGeneralUtils.PlcResourceAvailability && entry.PlcResourceName != null && (!entry.PlcResourceName.Trim().Equals(String.Empty)))
            {
                ITxObject targetPlcResource = null;
                TxObjectList resources =  m_plcResourceManager.GetPlcResourcesByName(entry.PlcResourceName);
                if (resources != null && resources.Count > 0)
                {
                    targetPlcResource = resources[0];
                }

                signal.PlcResource =  targetPlcResource as ITxTcPlcResource;
            }
            
            // A non-blank PLC connection sets Active. The comparison ignores case, so "true" or
            // "True" activates the signal, and any other non-blank text, such as "FALSE" or "no",
            // deactivates it.
            if (CApSignalGeneralUtils.ExternalConnectionAvailability && entry.PlcConnection != null && (!entry.PlcConnection.Trim().Equals(String.Empty)))
            {
                // entry.PlcConnection enum  { TRUE = 1, FALSE = 2 }  and true false are used just for parsing
                if (entry.PlcConnection.Equals("TRUE", StringComparison.InvariantCultureIgnoreCase))
                {
                    signal.Active = true;
                }
                else
                {
                    signal.Active = false;
                }
            }



           // update the hash with the used electricalNames
            if (!isElectricalNameEmpty)
                m_ElectricalNamesThatWereMappedTo[entry.ElectricalName] = null;
        }

        /// <summary>
        /// Keeps a robot pose-sensor signal's sensor named like the signal. The sensor is found by
        /// scanning the robot's pose sensors for the one whose signal is this signal. A rename that
        /// throws is ignored, so the signal and sensor names can then differ.
        /// </summary>
        void ApplyRobotPoseSensorName(DnPlcSignalMappingEntry entry, ITxPlcSignal signal)
        {
            if (entry.Robot != null && signal is TxPlcRobotPoseSensorSignal)
            {
                TxPlcRobotPoseSensorSignal robotSignal = signal as TxPlcRobotPoseSensorSignal;

                ITxPlcRobotPoseSensor poseSensor = GetPoseSensor(robotSignal, entry.Robot);

                if (poseSensor != null)
                {
                    try
                    {
                        poseSensor.Name = robotSignal.Name;
                    }
                    catch
                    {
                        // An exception can be caught if a sensor with the required name already exists.
                    }
                }
            }
        }

        void ApplyRobotDefaultSignalFunction(DnPlcSignalMappingEntry entry, ITxPlcSignal signal)
        {
             // Only entries with a robot, a robot signal and function info get here. When no
             // signal holds the function on the robot, it is assigned if this signal is compatible
             // and holds no other unique function. When another signal holds it, an error is
             // logged, and when this signal already holds it, nothing changes.
             if ((entry.Robot != null) && (signal is ITxPlcRobotSignal) && (entry.RobotSignalFunctionInfo != null))
             {
                 // Functions that are not unique per robot leave the signal's function assignment
                 // untouched.
                 if (RobotSignalUtils.IsUniqueFunction(entry.RobotSignalFunctionInfo.Function))
                 {
                     ITxPlcRobotSignal robotSignal = signal as ITxPlcRobotSignal;

                     try
                     {
                         // Asks which signal currently holds this function on the robot; null
                         // means the function is free.
                         ITxPlcRobotSignal currentSignal = RobotSignalUtils.GetUniqueRobotSignal(entry.Robot, entry.RobotSignalFunctionInfo.Function);

                         if (currentSignal == null)
                         {
                             // Both conditions are needed: the signal must suit the function, and
                             // it must not already hold another unique function of the robot.
                             if(RobotSignalUtils.IsCompatibleWithUniqueFunction(robotSignal, entry.RobotSignalFunctionInfo.Function) && (!RobotSignalUtils.HasUniqueFunction(robotSignal, entry.Robot)))
                                 RobotSignalUtils.SetUniqueRobotSignal(entry.Robot, robotSignal, entry.RobotSignalFunctionInfo.Function);
                             else
                                 AddLogError(entry, String.Format(ResString("SIGNAL_MAPPING_LOG_MSG_FAILED_TO_APPLY_FUNCTION"), InQuotes(entry.Function), InQuotes(signal.Name)));                             
                         }
                         else if (currentSignal != robotSignal)
                         {
                             // Another signal already holds the function, so nothing is
                             // reassigned.
                             AddLogError(entry, String.Format(ResString("SIGNAL_MAPPING_LOG_MSG_FAILED_TO_APPLY_FUNCTION"), InQuotes(entry.Function), InQuotes(signal.Name)));
                         }
                     }
                     catch (Exception)
                     {
                         // Any exception from the helper calls is reported with the same message
                         // as a refused assignment.
                         AddLogError(entry, String.Format(ResString("SIGNAL_MAPPING_LOG_MSG_FAILED_TO_APPLY_FUNCTION"), InQuotes(entry.Function), InQuotes(signal.Name)));
                     }
                 }
             }
        }

        void ApplySignalAddress(ITxPlcSignal signal, DnPlcSignalMappingEntry entry)
        {
            // An Invalid address type is an error. For None, I, Q and M, the value type decides
            // what happens.
            switch (entry.SignalAddressInfo.AddressType)
            {
                case eSignalAddressType.Invalid:
                    {
                        AddLogError(entry, String.Format(ResString("SIGNAL_MAPPING_LOG_MSG_ADDRESS_FORMAT_NEW"), InQuotes(entry.Address), InQuotes(entry.MechanicalName)));
                        break;
                    }
                case eSignalAddressType.None:
                case eSignalAddressType.I:
                case eSignalAddressType.Q:
                case eSignalAddressType.M:
                    {
                        switch (entry.SignalAddressInfo.ValueType)
                        {
                            case eSignalAddressValueType.None:
                                {
                                    // With neither a type letter nor a value, the signal's current
                                    // address is kept. A bare type letter with no value resets the
                                    // address.
                                    if (entry.SignalAddressInfo.AddressType != eSignalAddressType.None)
                                    {
                                        try
                                        {
                                            signal.ResetAddress();
                                        }
                                        catch (Exception)
                                        {
                                            AddLogError(entry, String.Format(ResString("SIGNAL_MAPPING_LOG_MSG_UNABLE_TO_RESET_ADDRESS"), InQuotes(entry.MechanicalName)));
                                        }
                                    }
                                    break;
                                }

                            case eSignalAddressValueType.Invalid:
                            case eSignalAddressValueType.OutOfLimits:
                                {
                                    AddLogError(entry, String.Format(ResString("SIGNAL_MAPPING_LOG_MSG_ADDRESS_FORMAT_NEW"), InQuotes(entry.Address), InQuotes(entry.MechanicalName)));
                                    break;
                                }

                            case eSignalAddressValueType.Valid:
                                {
                                    // ByteValue and BitValue come from the entry's parsed address
                                    // info, for example byte 4 and bit 2. The assignment below may
                                    // still throw and is then logged.
                                    TxPlcSignalAddress newAddress = new TxPlcSignalAddress(entry.SignalAddressInfo.ByteValue, entry.SignalAddressInfo.BitValue);
                                    try
                                    {
                                        signal.Address = newAddress;
                                    }
                                    catch (Exception)
                                    {
                                        AddLogError(entry, String.Format(ResString("SIGNAL_MAPPING_LOG_MSG_ATTRIBUTE_FAILED_ADDRESS_NEW"), InQuotes(entry.Address), InQuotes(entry.MechanicalName)));
                                    }
                                    break;
                                }
                        }
                        break;
                    }
            }


        }

        /// <summary>
        /// A None state leaves the type unchanged and an Invalid state is an error. A Valid state
        /// changes the type only when it differs and CanChangeSignalDataType allows it. A
        /// successful change is still logged as a warning naming the old and new types.
        /// </summary>
        void ApplySignalType(ITxPlcSignal signal, DnPlcSignalMappingEntry entry)
        {
            switch (entry.SignalDataTypeInfo.State)
            {
                case eSignalDataTypeState.None:
                    break;

                case eSignalDataTypeState.Invalid:
                    {
                        AddLogError(entry, String.Format(ResString("SIGNAL_MAPPING_LOG_MSG_TYPE_FORMAT_NEW"), InQuotes(entry.Type), InQuotes(entry.MechanicalName)));
                        break;
                    }
                case eSignalDataTypeState.Valid:
                    {
                        // In the Valid state, DataType is expected to hold a value, which .Value
                        // reads.
                        TxPlcSignalDataType newDataType = entry.SignalDataTypeInfo.DataType.Value;

                        if (signal.DataType != newDataType)
                        {
                            if (CanChangeSignalDataType(signal))
                            {
                                TxPlcSignalDataType currentDataType = signal.DataType;

                                try
                                {
                                    // The warning is logged only after the assignment succeeds;
                                    // currentDataType was captured first so the message can name
                                    // the previous type.
                                    signal.DataType = newDataType;
                                    AddLogWarning(entry, String.Format(ResString("SIGNAL_MAPPING_LOG_MSG_INCONSISTENT_TYPE_NEW"), InQuotes(entry.MechanicalName), InQuotes(DataTypeToString(currentDataType)), InQuotes(DataTypeToString(newDataType))));
                                }
                                catch (Exception)
                                {
                                    AddLogError(entry, String.Format(ResString("SIGNAL_MAPPING_LOG_MSG_ATTRIBUTE_FAILED_TYPE_NEW"), InQuotes(entry.Type), InQuotes(entry.MechanicalName) ));
                                }
                            }
                            else
                            {
                                AddLogError(entry, String.Format(ResString("SIGNAL_MAPPING_LOG_MSG_TYPE_CHANGE_NOT_ALLOWED"), InQuotes(entry.MechanicalName)));
                            }
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// A data type may change when the signal is not in use, or when it is in use and at least
        /// one of its users is a property projector. Any exception during the check forbids the
        /// change.
        /// </summary>
        bool CanChangeSignalDataType(ITxPlcSignal signal)
        { 
            bool bCanChangeDataType = true;
            try
            {
                bool inUse = TxEngineeringDataInternal.GetSignalIsInUse(signal);
                if (inUse && (!IsUsedByPropertyProjector(signal)))
                {
                     bCanChangeDataType = false;                   
                }
            }
            catch (Exception)
            {
                bCanChangeDataType = false;
            }

            return bCanChangeDataType;
        }

        /// <summary>
        /// Returns true on the first property projector found among the signal's resources, and
        /// false when there is none.
        /// </summary>
        bool IsUsedByPropertyProjector(ITxPlcSignal signal)
        { 
           TxObjectList users = TxEngineeringDataInternal.GetSignalResources(signal);
           foreach (ITxObject user in users)
           {
               if (user is TxPlcPropertyProjector)
                   return true;
           }
           return false;
        }

        /// <summary>
        /// Rebuilds the comment from up to three parts: "Ex: &lt;old name&gt;. " if this call
        /// renamed the signal, the entry's comment plus ". " if it is not blank, and "Previous
        /// comment: &lt;old comment&gt;." if the signal had one. For example, a signal renamed from
        /// "M1" with entry comment "door" and old comment "spare" gets "Ex: M1. door. Previous
        /// comment: spare.". With none of the parts, the comment becomes "". Any exception is
        /// logged.
        /// </summary>
        void ApplySignalComment(string previousName, ITxPlcSignal signal, DnPlcSignalMappingEntry entry)
        {
            string newComment = "";
            try
            {
                if (signal.Name != previousName)
                    newComment = "Ex: " + previousName + ". ";

                if (!entry.Comment.Trim().Equals(""))
                    newComment += entry.Comment + ". ";

                if (signal.Comment != null && !signal.Comment.Trim().Equals(""))
                    newComment += "Previous comment: " + signal.Comment + ".";

                signal.Comment = newComment;
            }
            catch (Exception)
            {
                AddLogError(entry, String.Format(ResString("SIGNAL_MAPPING_LOG_MSG_ATTRIBUTE_FAILED_COMMENT_NEW"), InQuotes(newComment), InQuotes(entry.MechanicalName)));
            }
        }

        /// <summary>
        /// Trims and upper-cases the text before matching, so " dint " maps to eTypeDint. Unknown
        /// text sets isLegalType to false and leaves type at the enum's default value.
        /// </summary>
        void ConvertStringToSignalDataType(string typeStr, out TxPlcSignalDataType type, out bool isLegalType)
        {
            string strType = typeStr.Trim().ToUpper();
            type = new TxPlcSignalDataType();
            isLegalType = true;
            switch (strType)
            {
                case "BOOL":
                    type = TxPlcSignalDataType.eTypeBool;
                    break;
                case "BYTE":
                    type = TxPlcSignalDataType.eTypeByte;
                    break;
                case "DINT":
                    type = TxPlcSignalDataType.eTypeDint;
                    break;
                case "DWORD":
                    type = TxPlcSignalDataType.eTypeDword;
                    break;
                case "INT":
                    type = TxPlcSignalDataType.eTypeInt;
                    break;
                case "REAL":
                    type = TxPlcSignalDataType.eTypeReal;
                    break;
                case "WORD":
                    type = TxPlcSignalDataType.eTypeWord;
                    break;
                case "CHAR":
                    type = TxPlcSignalDataType.eTypeChar;
                    break;
                case "LWORD":
                    type = TxPlcSignalDataType.eTypeLword;
                    break;
                case "LINT":
                    type = TxPlcSignalDataType.eTypeLint;
                    break;
                case "LREAL":
                    type = TxPlcSignalDataType.eTypeLreal;
                    break;
                case "USINT":
                    type = TxPlcSignalDataType.eTypeUsint;
                    break;
                case "UINT":
                    type = TxPlcSignalDataType.eTypeUint;
                    break;
                case "UDINT":
                    type = TxPlcSignalDataType.eTypeUdint;
                    break;
                case "ULINT":
                    type = TxPlcSignalDataType.eTypeUlint;
                    break;
                case "SINT":
                    type = TxPlcSignalDataType.eTypeSint;
                    break;
                default:
                    isLegalType = false;
                    break;
            }
        }

        /// <summary>
        /// The first seven types use the enum member's own name. The rest are converted implicitly
        /// to TxPlcSignalDataTypeEx and use its ToString. Both results are upper-cased.
        /// </summary>
        string DataTypeToString(TxPlcSignalDataType type)
        {
            switch (type)
            {
                case TxPlcSignalDataType.eTypeBool:
                case TxPlcSignalDataType.eTypeByte:
                case TxPlcSignalDataType.eTypeDint:
                case TxPlcSignalDataType.eTypeDword:
                case TxPlcSignalDataType.eTypeInt:
                case TxPlcSignalDataType.eTypeReal:
                case TxPlcSignalDataType.eTypeWord:
                    return type.ToString().ToUpper();

                default:
                    TxPlcSignalDataTypeEx typeEx = type;
                    return typeEx.ToString().ToUpper();
            }
        }

        /// <summary>
        /// Builds "&lt;resource text&gt;(location): " for errors; GetWarnMsgPrefix does the same
        /// with the warning text.
        /// </summary>
        string GetErrorMsgPrefix(string location)
        {
            return ResString("SIGNAL_MAPPING_LOG_MSG_ERROR") + "(" + location + "): ";
        }

        string GetWarnMsgPrefix(string location)
        {
            return ResString("SIGNAL_MAPPING_LOG_MSG_WARNNING") + "(" + location + "): ";
        }

        /// <summary>
        /// Location "X" gives "(X): "; the notification helpers above use this form.
        /// </summary>
        string GetMsgPrefix(string location)
        {
            return "(" + location + "): ";
        }

        /// <summary>
        /// Tries the exact name first, then the trimmed name against the trimmed program names. So
        /// " M1 " finds a program signal named "M1" or "M1 ", and null is returned when neither
        /// table matches.
        /// </summary>
        ITxPlcSignal GetSignalFromHash(string signalHashName)
        {
            ITxPlcSignal signal = null;

            if (m_SingnalsInProgramHT.ContainsKey(signalHashName))
            {
                signal = m_SingnalsInProgramHT[signalHashName] as ITxPlcSignal;
            }
            else
            {
                // try trimmed
                string trimmedName = signalHashName.Trim();

                if (m_TrimmedNameToSignalHT.ContainsKey(trimmedName))
                {
                    signal = m_TrimmedNameToSignalHT[trimmedName] as ITxPlcSignal;
                }
            }

            return signal;
        }

        /// <summary>
        /// True when the signal's current name is not an exact-name key, or maps to a different
        /// signal. The table holds load-time names plus created signals, so a signal that came from
        /// it but is no longer under its own key was renamed earlier in the run.
        /// </summary>
        bool IsHashedSignalNameChanged(ITxPlcSignal signal)
        {
            bool answer = false;
            string hashName = signal.Name;

            if (m_SingnalsInProgramHT.ContainsKey(hashName))
            {
                // The comparison is by reference: another signal under this name means this one
                // took a name that another signal had when the table was built.
                answer = (m_SingnalsInProgramHT[hashName] != signal);
            }
            else
            {
               answer = true;
            }

            return answer;
        }

        /// <summary>
        /// Uses the robots in the current selection. With none selected and data loaded, it uses
        /// every robot under the physical root instead. Selected items that are not robots are
        /// ignored, so a selection of non-robots only behaves like no selection.
        /// </summary>
        void HandlePreselection()
        {
            TxObjectList selection = TxApplication.ActiveDocument.Selection.GetItems();
            // The capacity is only a size hint; the list ends up holding robots only.
            m_selectedRobots = new List<ITxRobot>(selection.Count);

            foreach (ITxObject item in selection)
            { 
                if(item is ITxRobot)
                    m_selectedRobots.Add(item as ITxRobot);
            }

            // When there is no preselection then use all the robots on the layout
            if((m_selectedRobots.Count == 0)&&(TxApplication.ActiveDocument.PlatformGlobalServicesProvider.IsDataLoaded()))
            {
                // IsDataLoaded gates this fallback. With no data loaded the list stays empty, and
                // FindCase_RobotTagsWithoutRobots then rejects robot-tagged rows.
                TxObjectList allRobots = TxApplication.ActiveDocument.PhysicalRoot.GetAllDescendants(new TxTypeFilter(typeof(ITxRobot)));

                foreach (ITxRobot robot in allRobots)
                {
                    m_selectedRobots.Add(robot);
                }
            }
        }

        /// <summary>
        /// Routes an entry by its robot function and returns the entries to process: the entry
        /// itself, one copy per selected robot, or null to drop it. With function info, the pose
        /// function and the listed default functions have their own processors, and any other
        /// function value returns null. Without function info, unrecognized Function text is an
        /// error. Otherwise, entries with a valid internal name or robot tags take the robot path,
        /// and the rest pass through unchanged.
        /// </summary>
        ArrayList ProcessInputMappingEntry(DnPlcSignalMappingEntry entry)
        {
            ArrayList result = null;

            // Runs before any function dispatch, so pose tags combined with a default function, or
            // with no function, are caught here.
            if (FindCase_UsePoseTagsWithoutPoseFunction(entry))
            {
                return new ArrayList(1) { entry };
            }

            if (entry.RobotSignalFunctionInfo != null)
            {
                switch (entry.RobotSignalFunctionInfo.Function)
                {
                    case eRobotSignalFunction.PoseSignal:
                        result = ProcessRobotSignalEntry_WithPoseSignalFunction(entry);
                        break;

                    case eRobotSignalFunction.StartingProgram:
                    case eRobotSignalFunction.ProgramNumber:
                    case eRobotSignalFunction.ProgramEmergencyStop:
                    case eRobotSignalFunction.ProgramPause:
                    case eRobotSignalFunction.EndingProgram:
                    case eRobotSignalFunction.MirrorProgramNumber:
                    case eRobotSignalFunction.ErrorProgramNumber:
                    case eRobotSignalFunction.RobotReady:
                    case eRobotSignalFunction.ConveyorTrigger1:
                    case eRobotSignalFunction.ConveyorPosition1:
                    case eRobotSignalFunction.ConveyorTrigger2:
                    case eRobotSignalFunction.ConveyorPosition2:
                    case eRobotSignalFunction.ConveyorTrigger3:
                    case eRobotSignalFunction.ConveyorPosition3:
                    case eRobotSignalFunction.ConveyorTrigger4:
                    case eRobotSignalFunction.ConveyorPosition4:
                        result = ProcessRobotSignalEntry_WithDefaultSignalFunction(entry);
                        break;

                    default:
                        break;
                }
            }
            else
            {
                if (FindCase_InvalidPoseFunction(entry))
                {
                    return new ArrayList(1) { entry };
                }

                bool hasEntryValidInternalName = GeneralSignalMappingUtils.HasAllFlags(entry.InternalNameFlags, eDnMappingEntryInternalNameFlags.Valid);
                bool hasEntryMechanicalNameRobotTag = GeneralSignalMappingUtils.HasAllFlags(entry.MechanicalNameFlags, eDnMappingEntryMechanicalNameFlags.HasRobotTags);

                if (hasEntryValidInternalName || hasEntryMechanicalNameRobotTag)
                {
                    result = ProcessRobotSignalEntry_WithoutFunction(entry);
                }
                else
                {
                    // Plain rows pass through as they are, and ExecuteMappingAlgorithm looks up
                    // their signal by mechanical name.
                    result = new ArrayList(1) { entry }; 
                }
            }

            return result;
        }

        #region Find incompatibilities

        /// <summary>
        /// Flags a row whose Function cell has text but no function info derived from it.
        /// </summary>
        bool FindCase_InvalidPoseFunction(DnPlcSignalMappingEntry entry)
        {
            bool hasDiscordance = false;

            if ((entry.RobotSignalFunctionInfo == null) && (string.IsNullOrEmpty(entry.Function) == false))              
            {
                hasDiscordance = true;
                AddNotificationError(entry, string.Format(ResString("SIGNAL_MAPPING_LOG_MSG_INVALID_FUNCTION"), InQuotes(entry.Function))); 
            }

            return hasDiscordance;
        }

        /// <summary>
        /// Pose tags in any of the three names are legal only with the pose-signal function.
        /// </summary>
        bool FindCase_UsePoseTagsWithoutPoseFunction(DnPlcSignalMappingEntry entry)
        {
            bool hasDiscordance = false;

            if ((entry.RobotSignalFunctionInfo == null) || (entry.RobotSignalFunctionInfo.Function != eRobotSignalFunction.PoseSignal))
            {
                bool hasPoseTagsInMechanicalName = GeneralSignalMappingUtils.HasAllFlags(entry.MechanicalNameFlags, eDnMappingEntryMechanicalNameFlags.HasPoseTags);
                bool hasPoseTagsInElectricalName = GeneralSignalMappingUtils.HasAllFlags(entry.ElectricalNameFlags, eDnMappingEntryElectricalNameFlags.HasPoseTags);
                bool hasPoseTagsInInternalName = GeneralSignalMappingUtils.HasAllFlags(entry.InternalNameFlags, eDnMappingEntryInternalNameFlags.HasPoseTags);

                if (hasPoseTagsInMechanicalName || hasPoseTagsInElectricalName || hasPoseTagsInInternalName)
                {
                    hasDiscordance = true;
                    AddNotificationError(entry, ResString("SIGNAL_MAPPING_LOG_MSG_POSE_TAG_WITHOUT_POSE_FUNCTION")); 
                }
            }

            return hasDiscordance;
        }

        /// <summary>
        /// The checks run in a fixed order, and the first failure returns the entry alone with its
        /// notification, so each later check can assume the earlier ones passed. Reaching the end
        /// means the mechanical name has both robot and pose tags, and the entry is copied once per
        /// selected robot. An entry whose mechanical name is not valid and has no robot tags is
        /// dropped.
        /// </summary>
        ArrayList ProcessRobotSignalEntry_WithPoseSignalFunction(DnPlcSignalMappingEntry entry)
        {
            bool resultAddEntry = false;

            // FindCase_RobotTagsWithoutRobots keeps only the first such entry of a run, so the
            // missing-selection error appears once and the others are dropped.
            if (FindCase_RobotTagsWithoutRobots(entry, out resultAddEntry))
            {
                if (resultAddEntry)
                    return new ArrayList(1) { entry };
                else
                    return null;
            }

            if (FindCase_EmptyMechanicalName(entry))
            {
                return new ArrayList(1) { entry };  
            }

            if (FindCase_RobotTagsDiscordanceInNames(entry))
            {
                return new ArrayList(1) { entry }; 
            }

            if (FindCase_PoseTagsDiscordance_WithPoseSignalFunction(entry))
            {
                return new ArrayList(1) { entry }; 
            }

            if (FindCase_IncompatibleAddress_WithPoseSignalFunction(entry))
            {
                return new ArrayList(1) { entry }; 
            }

            if (FindCase_IncompatibleDataType_WithPoseSignalFunction(entry))
            {
                return new ArrayList(1) { entry }; 
            }

            if (FindCase_MechanicalWithoutRobotTags_WithPoseSignalFunction(entry))
            {
                return new ArrayList(1) { entry }; 
            }

            if (GeneralSignalMappingUtils.HasAllFlags(entry.MechanicalNameFlags, eDnMappingEntryMechanicalNameFlags.HasRobotTags) == false)
            {
                return null;
            }

            // Each copy has <Robot> replaced by the robot's name. The pose tags stay for
            // CreateRobotPoseSignals, which expands them per pose.
            ArrayList result = new ArrayList(m_selectedRobots.Count);

            foreach (ITxRobot robot in m_selectedRobots)
            {
                DnPlcSignalMappingEntry newEntry = CreateRobotSignalEntry(entry, robot);
                result.Add(newEntry);
            }

            return result;
        }

        /// <summary>
        /// With pose tags in the mechanical name, it needs robot tags there as well, pose tags in
        /// the electrical name when one is given, and pose tags in the internal name even if that
        /// is empty. Robot tags without pose tags are also an error. Returns false when the
        /// mechanical name has neither kind of tag.
        /// </summary>
        bool FindCase_PoseTagsDiscordance_WithPoseSignalFunction(DnPlcSignalMappingEntry entry)
        {
            if (GeneralSignalMappingUtils.HasAllFlags(entry.MechanicalNameFlags, eDnMappingEntryMechanicalNameFlags.HasPoseTags))
            {
                if (GeneralSignalMappingUtils.HasAllFlags(entry.MechanicalNameFlags, eDnMappingEntryMechanicalNameFlags.HasRobotTags) == false)
                {
                    AddNotificationError(entry, String.Format(ResString("SIGNAL_MAPPING_LOG_MSG_DISCORDANCE_POSE_TAGS_MECHANICAL_NAME"), InQuotes(entry.MechanicalName)));
                    return true;
                }

                if (GeneralSignalMappingUtils.IsNoneFlag(entry.ElectricalNameFlags) == false && GeneralSignalMappingUtils.HasAllFlags(entry.ElectricalNameFlags, eDnMappingEntryElectricalNameFlags.HasPoseTags) == false)
                {
                    AddNotificationError(entry, String.Format(ResString("SIGNAL_MAPPING_LOG_MSG_DISCORDANCE_POSE_TAGS_ELECTRICAL_NAME"), InQuotes(entry.MechanicalName), InQuotes(entry.ElectricalName)));
                    return true;
                }

                if (GeneralSignalMappingUtils.HasAllFlags(entry.InternalNameFlags, eDnMappingEntryInternalNameFlags.HasPoseTags) == false)
                {
                    // A null internal name is shown as an empty quoted string in the message.
                    string text = entry.InternalName != null ? entry.InternalName : string.Empty;
                    AddNotificationError(entry, string.Format(ResString("SIGNAL_MAPPING_LOG_MSG_DISCORDANCE_POSE_TAGS_INTERNAL_NAME"), InQuotes(text)));
                    return true;
                }
            }
            else if (GeneralSignalMappingUtils.HasAllFlags(entry.MechanicalNameFlags, eDnMappingEntryMechanicalNameFlags.HasRobotTags))
            {
                AddNotificationError(entry, String.Format(ResString("SIGNAL_MAPPING_LOG_MSG_DISCORDANCE_ROBOT_TAGS_WITHOUT_POSE_TAGS"), InQuotes(entry.MechanicalName)));
                return true;
            }

            return false;
        }

        /// <summary>
        /// Input functions accept I, M or no address type, and output functions accept Q, M or none
        /// (see AreCompatible). Function info is non-null here because this is only reached through
        /// a function case.
        /// </summary>
        bool FindCase_IncompatibleAddress_WithPoseSignalFunction(DnPlcSignalMappingEntry robotSignalEntry)
        {
            bool hasDiscordance = false;

            if (AreCompatible(robotSignalEntry.SignalAddressInfo.AddressType, robotSignalEntry.RobotSignalFunctionInfo.IQType) == false)
            {
                AddNotificationError(robotSignalEntry, String.Format(ResString("SIGNAL_MAPPING_LOG_MSG_DISCORDANCE_POSE_SENSOR_I_Q_TYPE"), InQuotes(robotSignalEntry.Address)));
                hasDiscordance = true;
            }

            return hasDiscordance;
        }

        /// <summary>
        /// The data type must be absent or equal to the function's default type; an Invalid type is
        /// an error as well.
        /// </summary>
        bool FindCase_IncompatibleDataType_WithPoseSignalFunction(DnPlcSignalMappingEntry robotSignalEntry)
        {
            if (robotSignalEntry.RobotSignalFunctionInfo == null)
            {
                return false;
            }

            bool hasDiscordance = false;

            switch (robotSignalEntry.SignalDataTypeInfo.State)
            {
                case eSignalDataTypeState.Invalid:
                {
                        AddNotificationError(robotSignalEntry, String.Format(ResString("SIGNAL_MAPPING_LOG_MSG_DISCORDANCE_POSE_SENSOR_DATA_TYPE"), InQuotes(robotSignalEntry.Type)));
                        hasDiscordance = true;
                        break;
                }

                case eSignalDataTypeState.Valid:
                {
                    if (robotSignalEntry.SignalDataTypeInfo.DataType.Value != robotSignalEntry.RobotSignalFunctionInfo.DefaultDataType.Value)
                    {
                        AddNotificationError(robotSignalEntry, String.Format(ResString("SIGNAL_MAPPING_LOG_MSG_DISCORDANCE_POSE_SENSOR_DATA_TYPE"), InQuotes(robotSignalEntry.Type)));
                        hasDiscordance = true;
                    }
                    break;
                }
            }

            return hasDiscordance;
        }

        /// <summary>
        /// Handles the pose function on a plain mechanical name, which must name an existing
        /// pose-sensor signal. It returns true whenever that shape applies, so the entry is
        /// processed alone. The robot is found from the signal and Signal is preset for
        /// ExecuteMappingAlgorithm. If the address direction fits, &lt;Pose&gt; in the internal and
        /// electrical names becomes the name of the sensor's pose, and their flags are recomputed.
        /// </summary>
        bool FindCase_MechanicalWithoutRobotTags_WithPoseSignalFunction(DnPlcSignalMappingEntry entry)
        {
            bool hasDiscordance = false;

            if (GeneralSignalMappingUtils.HasAllFlags(entry.MechanicalNameFlags, eDnMappingEntryMechanicalNameFlags.Valid) && (GeneralSignalMappingUtils.HasAllFlags(entry.MechanicalNameFlags, eDnMappingEntryMechanicalNameFlags.HasRobotTags) == false))
            {
                hasDiscordance = true;

                // The lookup uses the literal name, since there is no robot tag to expand.
                ITxPlcSignal signal = GetSignalFromHash(entry.MechanicalName);

                if (signal != null)
                {
                    TxPlcRobotPoseSensorSignal robotPoseSignal = signal as TxPlcRobotPoseSensorSignal;

                    if (robotPoseSignal == null)
                    {
                        AddNotificationError(entry, String.Format(ResString("SIGNAL_MAPPING_LOG_MSG_CANNOT_CHANGE_TO_POSE_SENSOR"), InQuotes(entry.MechanicalName)));
                    }
                    else
                    {
                        // FindRobot may return null; the entry then counts as a non-robot row in
                        // ExecuteMappingAlgorithm, and GetPose below yields null.
                        entry.Robot = FindRobot(robotPoseSignal);
                        entry.Signal = robotPoseSignal;

                        // A direction mismatch adds a notification, so name expansion is skipped
                        // for an entry that will not be applied.
                        bool hasIncompatibilities_I_Q = FindCase_RobotSignal_IQTypeDiscordance(robotPoseSignal, entry);

                        if (!hasIncompatibilities_I_Q)
                        {
                            bool hasInternalNamePoseTag = GeneralSignalMappingUtils.HasAllFlags(entry.InternalNameFlags, eDnMappingEntryInternalNameFlags.HasPoseTags);
                            bool hasElectricalNamePoseTag = GeneralSignalMappingUtils.HasAllFlags(entry.ElectricalNameFlags, eDnMappingEntryElectricalNameFlags.HasPoseTags);

                            if (hasInternalNamePoseTag || hasElectricalNamePoseTag)
                            {
                                ITxPose pose = GetPose(robotPoseSignal, entry.Robot);

                                if (pose != null)
                                {
                                    if (hasInternalNamePoseTag)
                                    {
                                        // For example, internal name "Int_<Pose>" with pose "Home"
                                        // becomes "Int_Home", because the tag match ignores case.
                                        string newName = GenerateNameByReplaceTag(entry.InternalName, "<Pose>", pose.Name);
                                        entry.InternalName = newName;
                                        entry.InternalNameFlags = GeneralSignalMappingUtils.GetInternalNameFlags(entry.InternalName);
                                    }

                                    if (hasElectricalNamePoseTag)
                                    {
                                        string newName = GenerateNameByReplaceTag(entry.ElectricalName, "<Pose>", pose.Name);
                                        entry.ElectricalName = newName;
                                        entry.ElectricalNameFlags = GeneralSignalMappingUtils.GetElectricalNameFlags(entry.ElectricalName);
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    AddNotificationError(entry, String.Format(ResString("SIGNAL_MAPPING_LOG_MSG_MISSING_ROBOT_TAG_SIGNAL_NAME"), InQuotes(entry.MechanicalName)));
                }
            }

            return hasDiscordance;
        }

        /// <summary>
        /// Finds the robot's sensor for the signal and returns its pose. Any failure yields null,
        /// which leaves pose tags unreplaced in the caller.
        /// </summary>
        ITxPose GetPose(TxPlcRobotPoseSensorSignal robotPoseSensorSignal, ITxRobot robot)
        {
            if ((robot != null) && (robotPoseSensorSignal != null))
            { 
                try
                {
                    ITxPlcRobotPoseSensor sensor = GetPoseSensor(robotPoseSensorSignal, robot);

                    if (sensor != null)
                        return TxPlcSensorEx.GetPose(sensor);
                }
                catch (Exception)
                { 
                    // Ignore
                }
            }

            return null;
        }

        /// <summary>
        /// Scans the robot's pose sensors and compares each sensor's signal by reference. Returns
        /// null when nothing matches or any call throws.
        /// </summary>
        ITxPlcRobotPoseSensor GetPoseSensor(TxPlcRobotPoseSensorSignal robotPoseSensorSignal, ITxRobot robot)
        {
            if ((robot != null) && (robotPoseSensorSignal != null))
            {
                try
                {
                    TxObjectList poseSensors = (robot as ITxDevice).PoseSensors;

                    foreach (ITxObject poseSensor in poseSensors)
                    {
                        if (poseSensor is ITxPlcRobotPoseSensor)
                        {
                            ITxPlcSignal sensorSignal = GetRobotPoseSensorSignal(poseSensor as ITxPlcRobotPoseSensor);

                            if (sensorSignal == robotPoseSensorSignal)
                            {
                                return poseSensor as ITxPlcRobotPoseSensor;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // Ignore
                }
            }

            return null;
        }

        /// <summary>
        /// Wraps TxPlcSensorEx.GetSignal so that a sensor whose signal cannot be read yields null
        /// instead of an exception.
        /// </summary>
        ITxPlcSignal GetRobotPoseSensorSignal(ITxPlcRobotPoseSensor poseSensor)
        {
            ITxPlcSignal signal = null;

            try
            {
                signal = TxPlcSensorEx.GetSignal(poseSensor);
            }
            catch (Exception)
            {
                signal = null;
            }

            return signal;
        }

        /// <summary>
        /// Follows the same sequence as the pose processor but with checks for default functions.
        /// Each per-robot copy is then checked by
        /// ProcessSplittedRobotSignalEntry_WithDefaultSignalFunction, which may attach
        /// notifications or preset Signal.
        /// </summary>
        ArrayList ProcessRobotSignalEntry_WithDefaultSignalFunction(DnPlcSignalMappingEntry entry)
        {
            bool resultAddEntry = false;

            if (FindCase_RobotTagsWithoutRobots(entry, out resultAddEntry))
            {
                if (resultAddEntry)
                    return new ArrayList(1) { entry };
                else
                    return null;
            }

            if (FindCase_EmptyMechanicalName(entry))
            {
                return new ArrayList(1) { entry }; 
            }

            if (FindCase_RobotTagsDiscordanceInNames(entry))
            {
                return new ArrayList(1) { entry }; 
            }

            if (FindCase_IncompatibleAddress_WithDefaultSignalFunction(entry))
            {
                return new ArrayList(1) { entry }; 
            }

            if (FindCase_MechanicalWithoutRobotTags_WithDefaultSignalFunction(entry))
            {
                return new ArrayList(1) { entry }; 
            }

            if (GeneralSignalMappingUtils.HasAllFlags(entry.MechanicalNameFlags, eDnMappingEntryMechanicalNameFlags.HasRobotTags) == false)
            {
                return null;
            }

            ArrayList result = new ArrayList(m_selectedRobots.Count);

            foreach (ITxRobot robot in m_selectedRobots)
            {
                DnPlcSignalMappingEntry newEntry = CreateRobotSignalEntry(entry, robot);
                // The check runs per copy, because the existing signal and whether the function is
                // taken can differ from robot to robot.
                ProcessSplittedRobotSignalEntry_WithDefaultSignalFunction(newEntry);
                result.Add(newEntry);
            }

            return result;
        }

        bool FindCase_IncompatibleAddress_WithDefaultSignalFunction(DnPlcSignalMappingEntry robotSignalEntry)
        {
            bool hasDiscordance = false;

            if (AreCompatible(robotSignalEntry.SignalAddressInfo.AddressType, robotSignalEntry.RobotSignalFunctionInfo.IQType) == false)
            {
                AddNotificationError(robotSignalEntry, String.Format(ResString("SIGNAL_MAPPING_LOG_MSG_DISCORDANCE_FUNCTION_I_Q_TYPE"), InQuotes(robotSignalEntry.Function), InQuotes(robotSignalEntry.Address)));
                hasDiscordance = true;
            }

            return hasDiscordance;
        }

        /// <summary>
        /// Checks one robot's copy. If no signal has the expanded mechanical name, creation is
        /// allowed only when the function is free on that robot, the internal name is valid and the
        /// type is not invalid. If a signal exists, it must be a robot signal with the right
        /// direction. It may take the function only if the function is free or already its own, it
        /// is compatible with it, and it holds no other unique function.
        /// </summary>
        void ProcessSplittedRobotSignalEntry_WithDefaultSignalFunction(DnPlcSignalMappingEntry robotSignalEntry)
        {
            if (robotSignalEntry.Robot == null)
                return;

            // Uses the expanded name, so "<Robot>_Start" copied for robot "r1" looks up
            // "r1_Start".
            ITxPlcSignal signal = GetSignalFromHash(robotSignalEntry.MechanicalName);

            ITxPlcRobotSignal uniqueFunctionRobotSignal = RobotSignalUtils.GetUniqueRobotSignal(robotSignalEntry.Robot, robotSignalEntry.RobotSignalFunctionInfo.Function);

            if (signal == null)
            {
                if (uniqueFunctionRobotSignal != null)
                {
                    AddNotificationError(robotSignalEntry, String.Format(ResString("SIGNAL_MAPPING_LOG_MSG_CANNOT_CREATE_FUNCTION_OCCUPIED"), InQuotes(robotSignalEntry.MechanicalName), InQuotes(robotSignalEntry.Function)));
                    return;
                }
                else
                {
                    if (GeneralSignalMappingUtils.HasAllFlags(robotSignalEntry.InternalNameFlags, eDnMappingEntryInternalNameFlags.Valid) == false)
                    {
                        AddNotificationError(robotSignalEntry, String.Format(ResString("SIGNAL_MAPPING_LOG_MSG_MISSING_INTERNAL_NAME"), InQuotes(robotSignalEntry.MechanicalName)));
                        return;
                    }

                    // A missing type is allowed because CreateDefaultRobotSignal then uses the
                    // function's default type.
                    switch (robotSignalEntry.SignalDataTypeInfo.State)
                    {
                        case eSignalDataTypeState.None:
                        case eSignalDataTypeState.Valid:
                            break;

                        case eSignalDataTypeState.Invalid:
                            AddNotificationError(robotSignalEntry, String.Format(ResString("SIGNAL_CREATION_LOG_MSG_TYPE_FORMAT"), InQuotes(robotSignalEntry.Type.ToUpper())));
                            return;
                    }

                }
            }
            else
            {
                ITxPlcRobotSignal oldRobotSignal = signal as ITxPlcRobotSignal;

                if (oldRobotSignal == null)
                {
                    AddNotificationError(robotSignalEntry, String.Format(ResString("SIGNAL_MAPPING_LOG_MSG_DISCORDANCE_SIGNAL_NOT_ROBOTIC"), InQuotes(robotSignalEntry.MechanicalName)));
                    return;
                }

                // Signal is preset even if the checks below fail; their notifications keep the
                // entry from being applied.
                robotSignalEntry.Signal = oldRobotSignal as ITxPlcSignal;

                bool hasIncompatibilities_I_Q = FindCase_RobotSignal_IQTypeDiscordance(oldRobotSignal, robotSignalEntry);

                if (!hasIncompatibilities_I_Q)
                {
                    if (uniqueFunctionRobotSignal != null)
                    {
                        if (oldRobotSignal != uniqueFunctionRobotSignal)
                        {
                            AddNotificationError(robotSignalEntry, String.Format(ResString("SIGNAL_MAPPING_LOG_MSG_CANNOT_MAP_FUNCTION_OCCUPIED"), InQuotes(robotSignalEntry.Function) ));
                        }
                    }

                    else if (RobotSignalUtils.IsCompatibleWithUniqueFunction(oldRobotSignal, robotSignalEntry.RobotSignalFunctionInfo.Function) == false)
                    {
                        AddNotificationError(robotSignalEntry, String.Format(ResString("SIGNAL_MAPPING_LOG_MSG_DISCORDANCE_MAP_TO_FUNCTION"), InQuotes(robotSignalEntry.MechanicalName), InQuotes(robotSignalEntry.Function) ));
                    }
                    else if (RobotSignalUtils.HasUniqueFunction(oldRobotSignal, robotSignalEntry.Robot))
                    {
                        AddNotificationError(robotSignalEntry, String.Format(ResString("SIGNAL_MAPPING_LOG_MSG_DISCORDANCE_ALREADY_HAS_FUNCTION"), InQuotes(robotSignalEntry.MechanicalName)));
                    }
                }
            }
        }

        /// <summary>
        /// Handles a default function on a plain mechanical name, which must match an existing
        /// robot signal. The signal's robot and the signal are stored on the entry, then the same
        /// direction and function checks as the per-robot path run. Returns true whenever that
        /// shape applies, so the entry is not expanded per robot.
        /// </summary>
        bool FindCase_MechanicalWithoutRobotTags_WithDefaultSignalFunction(DnPlcSignalMappingEntry entry)
        {
            bool hasDiscordance = false;

            if (GeneralSignalMappingUtils.HasAllFlags(entry.MechanicalNameFlags, eDnMappingEntryMechanicalNameFlags.Valid) && (GeneralSignalMappingUtils.HasAllFlags(entry.MechanicalNameFlags, eDnMappingEntryMechanicalNameFlags.HasRobotTags) == false))
            {
                hasDiscordance = true;

                ITxPlcSignal signal = GetSignalFromHash(entry.MechanicalName);

                if (signal != null)
                {
                    ITxPlcRobotSignal robotSignal = signal as ITxPlcRobotSignal;

                    if (robotSignal == null)
                    {
                        AddNotificationError(entry, String.Format(ResString("SIGNAL_MAPPING_LOG_MSG_NON_ROBOT_SIGNAL_WITH_FUNCTION"), InQuotes(entry.Function) ));
                    }
                    else
                    {
                        entry.Robot = FindRobot(robotSignal);
                        entry.Signal = robotSignal as ITxPlcSignal;

                         bool hasIncompatibilities_I_Q = FindCase_RobotSignal_IQTypeDiscordance(robotSignal, entry);

                        if (!hasIncompatibilities_I_Q)
                        {
                             ITxPlcRobotSignal uniqueFunctionRobotSignal = RobotSignalUtils.GetUniqueRobotSignal(entry.Robot, entry.RobotSignalFunctionInfo.Function);

                            if (uniqueFunctionRobotSignal != null)
                            {
                                if (robotSignal != uniqueFunctionRobotSignal)
                                {
                                    AddNotificationError(entry, String.Format(ResString("SIGNAL_MAPPING_LOG_MSG_CANNOT_MAP_FUNCTION_OCCUPIED"), InQuotes(entry.Function) ));
                                }
                            }
                            else if (RobotSignalUtils.IsCompatibleWithUniqueFunction(robotSignal, entry.RobotSignalFunctionInfo.Function) == false)
                            {
                                AddNotificationError(entry, String.Format(ResString("SIGNAL_MAPPING_LOG_MSG_DISCORDANCE_MAP_TO_FUNCTION"), InQuotes(entry.MechanicalName), InQuotes(entry.Function) ));
                            }
                            else if (RobotSignalUtils.HasUniqueFunction(robotSignal, entry.Robot))
                            {
                                AddNotificationError(entry, String.Format(ResString("SIGNAL_MAPPING_LOG_MSG_DISCORDANCE_ALREADY_HAS_FUNCTION"), InQuotes(entry.MechanicalName)));
                            }
                        }
                    }
                }
                else
                {
                    AddNotificationError(entry, String.Format(ResString("SIGNAL_MAPPING_LOG_MSG_MISSING_ROBOT_TAG_SIGNAL_NAME"), InQuotes(entry.MechanicalName)));
                }
            }

            return hasDiscordance;
        }

        /// <summary>
        /// Handles entries without a function that have a valid internal name or robot tags; the
        /// first guard repeats the caller's condition. Robot-tagged entries are copied per selected
        /// robot, and each copy is checked by ProcessSplittedRobotSignalEntry. A plain mechanical
        /// name with a valid internal name is checked against the existing signal instead.
        /// </summary>
        ArrayList ProcessRobotSignalEntry_WithoutFunction(DnPlcSignalMappingEntry entry)
        {
            bool hasEntryHashedInternalName = GeneralSignalMappingUtils.HasAllFlags(entry.InternalNameFlags, eDnMappingEntryInternalNameFlags.Valid);
            bool hasEntryMechanicalNameRobotTag = GeneralSignalMappingUtils.HasAllFlags(entry.MechanicalNameFlags, eDnMappingEntryMechanicalNameFlags.HasRobotTags);

            if ((hasEntryHashedInternalName == false) && (hasEntryMechanicalNameRobotTag == false))
            {
                return null;
            }

             bool resultAddEntry = false;
            if (FindCase_RobotTagsWithoutRobots(entry, out resultAddEntry))
            {
                if (resultAddEntry)
                    return new ArrayList(1) { entry };
                else
                    return null;
            }

            if (FindCase_EmptyMechanicalName(entry))
            {
                return new ArrayList(1) { entry }; 
            }

            if (FindCase_RobotTagsDiscordanceInNames(entry))
            {
                return new ArrayList(1) { entry }; 
            }

            if (FindCase_MechanicalWithoutRobotTags_ValidInternalName(entry))
            {
                return new ArrayList(1) { entry }; 
            }

            if (GeneralSignalMappingUtils.HasAllFlags(entry.MechanicalNameFlags, eDnMappingEntryMechanicalNameFlags.HasRobotTags) == false)
            {
                return null;
            }

            ArrayList result = new ArrayList(m_selectedRobots.Count);

            foreach (ITxRobot robot in m_selectedRobots)
            {
                DnPlcSignalMappingEntry newEntry = CreateRobotSignalEntry(entry, robot);
                // Unlike the default-function path, this per-copy check does not preset Signal, so
                // ExecuteMappingAlgorithm looks it up by name again.
                ProcessSplittedRobotSignalEntry(newEntry);
                result.Add(newEntry);
            }

            return result;
        }

        /// <summary>
        /// For one robot's copy, a missing signal needs a valid internal name to be created. An
        /// existing signal must be a robot signal whose input or output direction matches the
        /// address.
        /// </summary>
        void ProcessSplittedRobotSignalEntry(DnPlcSignalMappingEntry robotSignalEntry)
        {
            if (robotSignalEntry.Robot == null)
                return;

            ITxPlcSignal signal = GetSignalFromHash(robotSignalEntry.MechanicalName);

            if (signal == null)
            {
                bool hasEntryValidInternalName = GeneralSignalMappingUtils.HasAllFlags(robotSignalEntry.InternalNameFlags, eDnMappingEntryInternalNameFlags.Valid);

                if (hasEntryValidInternalName == false)
                {
                    AddNotificationError(robotSignalEntry, String.Format(ResString("SIGNAL_MAPPING_LOG_MSG_MISSING_INTERNAL_NAME"), InQuotes(robotSignalEntry.MechanicalName) ));
                    return;
                }
            }
            else
            {
                ITxPlcRobotSignal oldRobotSignal = signal as ITxPlcRobotSignal;

                if (oldRobotSignal == null)
                {
                    AddNotificationError(robotSignalEntry, String.Format(ResString("SIGNAL_MAPPING_LOG_MSG_DISCORDANCE_SIGNAL_NOT_ROBOTIC"), InQuotes(robotSignalEntry.MechanicalName) ));
                    return;
                }
                 // The result matters only through the notification the check may add.
                 bool hasIncompatibilities_I_Q = FindCase_RobotSignal_IQTypeDiscordance(oldRobotSignal, robotSignalEntry);
            }
        }

        /// <summary>
        /// Fires only when no robots are selected and the mechanical or electrical name has robot
        /// tags. The first such entry of a run gets the error and shouldAddEntry true, so it is
        /// logged. Later ones return true with shouldAddEntry false, and their callers drop them.
        /// </summary>
        bool FindCase_RobotTagsWithoutRobots(DnPlcSignalMappingEntry entry, out bool shouldAddEntry)
        {
            bool hasDiscordance = false;
            shouldAddEntry = false;
            
           
            if ((m_selectedRobots == null) || (m_selectedRobots.Count == 0))
            {
                if (GeneralSignalMappingUtils.HasAllFlags(entry.MechanicalNameFlags, eDnMappingEntryMechanicalNameFlags.HasRobotTags) || GeneralSignalMappingUtils.HasAllFlags(entry.ElectricalNameFlags, eDnMappingEntryElectricalNameFlags.HasRobotTags))
                {
                    hasDiscordance = true;

                    if (m_isMissingRobotSelectionReported == false)
                    {
                        m_isMissingRobotSelectionReported = true;

                        AddNotificationError(entry, ResString("SIGNAL_MAPPING_LOG_MSG_CREATE_NEED_LOADED_ROBOTS"));
                        shouldAddEntry = true;
                    }
                }
            }

            return hasDiscordance;
        }

        /// <summary>
        /// Reports a mechanical name with no flags set, which callers treat as an empty name.
        /// </summary>
        bool FindCase_EmptyMechanicalName(DnPlcSignalMappingEntry entry)
        {
            bool hasDiscordance = false;

            if (GeneralSignalMappingUtils.IsNoneFlag(entry.MechanicalNameFlags))
            {
                AddNotificationError(entry, ResString("SIGNAL_MAPPING_LOG_MSG_MECHANICAL_NAME_MISSING"));
                hasDiscordance = true;
            }

            return hasDiscordance;
        }

        /// <summary>
        /// Robot tags must be in both names or in neither, and this is checked only when both names
        /// are present. For example, mechanical name "&lt;Robot&gt;_M" with electrical name "E1" is
        /// an error.
        /// </summary>
        bool FindCase_RobotTagsDiscordanceInNames(DnPlcSignalMappingEntry entry)
        {
            bool hasDiscordance = false;

            if (GeneralSignalMappingUtils.IsNoneFlag(entry.MechanicalNameFlags) == false && GeneralSignalMappingUtils.IsNoneFlag(entry.ElectricalNameFlags) == false)
            {
                bool hasMechanicalNameRobotTag = GeneralSignalMappingUtils.HasAllFlags(entry.MechanicalNameFlags, eDnMappingEntryMechanicalNameFlags.HasRobotTags);
                bool hasElectricalNameRobotTag = GeneralSignalMappingUtils.HasAllFlags(entry.ElectricalNameFlags, eDnMappingEntryElectricalNameFlags.HasRobotTags);

                if (hasElectricalNameRobotTag != hasMechanicalNameRobotTag)
                {
                    hasDiscordance = true;

                    if (hasElectricalNameRobotTag)
                    {
                        AddNotificationError(entry, String.Format(ResString("SIGNAL_MAPPING_LOG_MSG_DISCORDANCE_ROBOT_TAG_ELECTRICAL_NAME"), InQuotes( entry.ElectricalName ), InQuotes(entry.MechanicalName) ));
                    }
                    else
                    {
                        AddNotificationError(entry, String.Format(ResString("SIGNAL_MAPPING_LOG_MSG_DISCORDANCE_ROBOT_TAG_SIGNAL_NAME"), InQuotes(entry.MechanicalName), InQuotes(entry.ElectricalName) ));
                    }
                }
            }

            return hasDiscordance;
        }

        /// <summary>
        /// A valid internal name on a plain mechanical name targets an existing robot signal. The
        /// signal must exist and be a robot signal; its robot is then found and its direction
        /// checked. Signal is not preset here, so the later lookup finds the signal by name again.
        /// </summary>
        bool FindCase_MechanicalWithoutRobotTags_ValidInternalName( DnPlcSignalMappingEntry entry)
        {
            bool hasDiscordance = false;

            if (GeneralSignalMappingUtils.HasAllFlags(entry.InternalNameFlags, eDnMappingEntryInternalNameFlags.Valid) && GeneralSignalMappingUtils.HasAllFlags(entry.MechanicalNameFlags, eDnMappingEntryMechanicalNameFlags.Valid ) && (GeneralSignalMappingUtils.HasAllFlags(entry.MechanicalNameFlags, eDnMappingEntryMechanicalNameFlags.HasRobotTags) == false))
            {
                hasDiscordance = true;

                ITxPlcSignal signal = GetSignalFromHash(entry.MechanicalName);

                if (signal != null)
                {
                    ITxPlcRobotSignal robotSignal = signal as ITxPlcRobotSignal;

                    if (robotSignal == null)
                    {
                        AddNotificationError(entry, String.Format(ResString("SIGNAL_MAPPING_LOG_MSG_INTERNAL_NAME_FOR_NONROBOT"), InQuotes(entry.InternalName) ));
                    }
                    else
                    {
                        // Setting Robot sends the entry through the robot branches of
                        // ExecuteMappingAlgorithm and ApplySingleMappingEntry, including the
                        // internal-name step.
                        entry.Robot = FindRobot(robotSignal);

                         bool hasIncompatibilities_I_Q = FindCase_RobotSignal_IQTypeDiscordance(robotSignal, entry);
                    }
                }
                else
                {
                    AddNotificationError(entry, String.Format(ResString("SIGNAL_MAPPING_LOG_MSG_MISSING_ROBOT_TAG_SIGNAL_NAME"), InQuotes(entry.MechanicalName) ));
                }
            }

            return hasDiscordance;
        }

        bool FindCase_RobotSignal_IQTypeDiscordance(ITxPlcRobotSignal robotSignal, DnPlcSignalMappingEntry robotSignalEntry)
        {
            bool hasDiscordance = false;

            switch (robotSignalEntry.SignalAddressInfo.AddressType)
            {
                case eSignalAddressType.I:
                {
                        if ((robotSignal is ITxPlcInputSignal) == false)
                        {
                            AddNotificationError(robotSignalEntry, String.Format(ResString("SIGNAL_MAPPING_LOG_MSG_DISCORDANCE_MAP_I_Q_TYPE"), InQuotes(robotSignalEntry.MechanicalName), InQuotes(robotSignalEntry.Address) ));
                            hasDiscordance = true;
                        }
                        break;
                }

                case eSignalAddressType.Q:
                    {
                        if ((robotSignal is ITxPlcOutputSignal) == false)
                        {
                            AddNotificationError(robotSignalEntry, String.Format(ResString("SIGNAL_MAPPING_LOG_MSG_DISCORDANCE_MAP_I_Q_TYPE"), InQuotes(robotSignalEntry.MechanicalName), InQuotes(robotSignalEntry.Address) ));
                            hasDiscordance = true;
                        }
                        break;
                    }
            }

            return hasDiscordance;
        }

        #endregion Find incompatibilities

        /// <summary>
        /// Returns "I", "M" or "Q" when the trimmed, upper-cased address starts with that letter,
        /// so " q0.1" gives "Q". Otherwise, and for a null or empty address, it returns "".
        /// </summary>
        string ExtractSignalTypeByAddress(string address)
        {
            if (!(string.IsNullOrEmpty(address)))
            {
                string addrInUpper = address.Trim().ToUpper();
                
                if (addrInUpper.StartsWith("I"))
                    return "I";
                else if (addrInUpper.StartsWith("M"))
                    return "M";
                else if (addrInUpper.StartsWith("Q"))
                    return "Q";
            }

            return string.Empty;
        }

        /// <summary>
        /// Picks the first robot among the signal's resources whose cached signal list contains the
        /// signal; returns null if there is none.
        /// </summary>
        ITxRobot FindRobot(ITxPlcRobotSignal robotSignal)
        {
            ITxRobot robot = null;

            if (robotSignal != null)
            { 
                TxObjectList users = TxEngineeringDataInternal.GetSignalResources(robotSignal as ITxObject);
                if (users != null)
                {
                    foreach (ITxObject user in users)
                    {
                        if ((user is ITxRobot) && (DoesBelongToRobot(robotSignal, user as ITxRobot)))
                        {
                            robot = user as ITxRobot;
                            break;
                        }
                    }
                }
            }

            return robot;
        }

        bool DoesBelongToRobot(ITxPlcRobotSignal robotSignal, ITxRobot robot)
        {
            TxObjectList cachedSignals = GetCachedRobotSignals(robot);

            if (cachedSignals != null && cachedSignals.Contains(robotSignal as ITxObject))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Caches each robot's device signal list on the first request. A failed read returns null
        /// without caching, so the next call tries again. Signals registered through
        /// AddSignalToHash extend the cached list.
        /// </summary>
        TxObjectList GetCachedRobotSignals(ITxRobot robot)
        {
            TxObjectList cachedRobotSignals = null;

            if (!m_robotToSignalsMap.ContainsKey(robot))
            {
                try
                {
                    cachedRobotSignals = (robot as ITxDevice).Signals;
                    m_robotToSignalsMap.Add(robot, cachedRobotSignals);
                }
                catch
                {
                    return null;
                }
            }
            else
            {
                cachedRobotSignals = m_robotToSignalsMap[robot] as TxObjectList;
            }

            return cachedRobotSignals;
        }

        /// <summary>
        /// Replaces every occurrence of searchTag, ignoring case. Null or empty text returns "",
        /// and an empty tag or null replacement returns the text unchanged.
        /// </summary>
        string GenerateNameByReplaceTag(string text, string searchTag, string replaceTag)
        {
            if (String.IsNullOrEmpty(text))
                return string.Empty;
            if (String.IsNullOrEmpty(searchTag) || replaceTag == null)
                return text;

            StringBuilder result = new StringBuilder();

            int prevFindStrIndex = -1;
            int textIndex = 0;

            // Trace for "R_<Robot>_x" with "<Robot>" and "r1": the tag is found at 2, so "R_" and
            // "r1" are appended and textIndex moves to 9. The next search fails, so "_x" is
            // appended and the loop ends with "R_r1_x". A tag at the very end sets textIndex to
            // the length, which ends the loop with nothing left to append.
            do
            {
                prevFindStrIndex = text.IndexOf(searchTag, textIndex, StringComparison.InvariantCultureIgnoreCase);

                // IndexOf from textIndex returns either -1 or an index of at least textIndex, so
                // this test separates found from not found.
                if (prevFindStrIndex >= textIndex)
                {
                    // include prefix
                    if (prevFindStrIndex > textIndex)
                    {
                        // Copies the text between the previous tag and this one; adjacent tags
                        // append nothing here.
                        result.Append(text.Substring(textIndex, prevFindStrIndex - textIndex));
                    }

                    // Replace
                    result.Append(replaceTag);

                    // Skip the old content
                    textIndex = prevFindStrIndex + searchTag.Length;
                }
                else
                {
                    // include suffix
                    result.Append(text.Substring(textIndex));
                }
            }
            while (prevFindStrIndex >= 0 && textIndex < text.Length);

            return result.ToString();
        }

        /// <summary>
        /// Copies a template entry for one robot. &lt;Robot&gt; is replaced by the robot name in
        /// the mechanical and electrical names only when their flags mark them Valid, and both flag
        /// sets are recomputed from the new text. Every other field is copied as it is, no
        /// notifications are carried over, and Robot is set to the given robot.
        /// </summary>
        DnPlcSignalMappingEntry CreateRobotSignalEntry(DnPlcSignalMappingEntry sourceEntry, ITxRobot robot)
        {
            DnPlcSignalMappingEntry newEntry = new DnPlcSignalMappingEntry();

            string robotName = robot.Name;

            newEntry.MechanicalName = GeneralSignalMappingUtils.HasAllFlags(sourceEntry.MechanicalNameFlags, eDnMappingEntryMechanicalNameFlags.Valid) ? GenerateNameByReplaceTag(sourceEntry.MechanicalName, "<Robot>", robotName) : sourceEntry.MechanicalName;
            newEntry.MechanicalNameFlags = GeneralSignalMappingUtils.GetMechanicalNameFlags(newEntry.MechanicalName);

            newEntry.ElectricalName = GeneralSignalMappingUtils.HasAllFlags(sourceEntry.ElectricalNameFlags, eDnMappingEntryElectricalNameFlags.Valid) ? GenerateNameByReplaceTag(sourceEntry.ElectricalName, "<Robot>", robotName) : sourceEntry.ElectricalName;
            newEntry.ElectricalNameFlags = GeneralSignalMappingUtils.GetElectricalNameFlags(newEntry.ElectricalName);

            newEntry.Type = sourceEntry.Type;
            newEntry.Address = sourceEntry.Address;
            newEntry.Comment = sourceEntry.Comment;
            newEntry.Location = sourceEntry.Location;
            newEntry.Row = sourceEntry.Row;
            newEntry.ExternalConnection = sourceEntry.ExternalConnection;
            newEntry.PlcResourceName = sourceEntry.PlcResourceName;
            newEntry.PlcConnection = sourceEntry.PlcConnection;
            newEntry.InternalName = sourceEntry.InternalName;
            newEntry.InternalNameFlags = sourceEntry.InternalNameFlags;
            newEntry.Ignored = sourceEntry.Ignored;

            newEntry.Robot = robot;
            newEntry.Function = sourceEntry.Function;
            newEntry.RobotSignalFunctionInfo = sourceEntry.RobotSignalFunctionInfo;
            newEntry.SignalAddressInfo = sourceEntry.SignalAddressInfo;
            newEntry.SignalDataTypeInfo = sourceEntry.SignalDataTypeInfo;

            return newEntry;
        }

        void ApplySignalInternalName(ITxPlcSignal signal, DnPlcSignalMappingEntry entry)
        {
            if ((entry.Robot != null) && (signal is ITxPlcRobotSignal))
            {
                // Only a valid internal name is written to PrivateName, and only for robot entries
                // on robot signals; a failure is logged.
                bool bHasNewInternalName = GeneralSignalMappingUtils.HasAllFlags(entry.InternalNameFlags, eDnMappingEntryInternalNameFlags.Valid);

                if (bHasNewInternalName)
                {
                    ITxPlcRobotSignal robotSignal = signal as ITxPlcRobotSignal;
                    try
                    {
                        robotSignal.PrivateName = entry.InternalName;
                    }
                    catch (Exception)
                    {
                        AddLogError(entry, String.Format(ResString("SIGNAL_CREATION_LOG_MSG_FAILED_TO_SET_INTERNAL_NAME"), InQuotes(entry.InternalName), InQuotes(signal.Name)));
                    }
                }
            }
        }

        /// <summary>
        /// Applies only to robot signals. The value must be "yes" or "no"; case is ignored but
        /// spaces are not, so " yes" is an error. It is written only when the IgnoreWaitSignals
        /// option was on at the start of the run; otherwise a warning is logged.
        /// </summary>
        void ApplySignalIgnoredValue(ITxPlcSignal signal, DnPlcSignalMappingEntry entry)
        {
            if ((signal is ITxPlcRobotSignal))
            {
                bool bHasNewIgoredValue = (!string.IsNullOrEmpty(entry.Ignored)) && (entry.Ignored.Trim().Length > 0);

                if (bHasNewIgoredValue)
                {
                    // Check the value is legal
                    bool parsedIgnoredVal = false;

                    string temp = entry.Ignored.ToLower();

                    if (temp == "yes")
                    {
                        parsedIgnoredVal = true;
                    }
                    else if (temp == "no")
                    {
                        parsedIgnoredVal = false;
                    }
                    else
                    {
                        AddLogError(entry, String.Format(ResString("SIGNAL_APPLY_LOG_MSG_CANNOT_SET_IGNORED"), InQuotes(entry.Ignored), InQuotes(signal.Name)));
                        return;
                    }

                    if (m_ignoreWaitSignals == false)
                    {
                        AddLogWarning(entry, String.Format(ResString("SIGNAL_APPLY_LOG_MSG_SKIP_IGNORED"), InQuotes(entry.Ignored), InQuotes(signal.Name) ));
                        return;
                    }

                    // value is legal and the system is eligible to support it so try to set it
                    ITxPlcRobotSignal robotSignal = signal as ITxPlcRobotSignal;

                    try
                    {
                        robotSignal.IgnoreInWaitForSignalOLPCommand = parsedIgnoredVal;
                    }
                    catch (Exception)
                    {
                        AddLogError(entry, String.Format(ResString("SIGNAL_APPLY_LOG_MSG_FAILED_TO_SET_IGNORED"), InQuotes(entry.Ignored), InQuotes(signal.Name) ));
                    }
                }
            }
        }

        /// <summary>
        /// Chooses how to create signals. The pose function creates pose sensors per pose, the
        /// listed default functions create one signal that holds the function, and None or missing
        /// function info creates a plain robot signal. Any other function creates nothing. Each
        /// signal returned is then registered through PostCreateRobotSignal.
        /// </summary>
        TxObjectList CreateRobotSignals(DnPlcSignalMappingEntry entry)
        {
            TxObjectList newlyCreatedSignals = null;

            bool createWithNoFuncation = false;

            if (entry.RobotSignalFunctionInfo != null)
            {
                switch (entry.RobotSignalFunctionInfo.Function)
                {
                    case eRobotSignalFunction.PoseSignal:
                        newlyCreatedSignals = CreateRobotPoseSignals(entry);
                        break;

                    case eRobotSignalFunction.StartingProgram:
                    case eRobotSignalFunction.ProgramNumber:
                    case eRobotSignalFunction.ProgramEmergencyStop:
                    case eRobotSignalFunction.ProgramPause:
                    case eRobotSignalFunction.EndingProgram:
                    case eRobotSignalFunction.MirrorProgramNumber:
                    case eRobotSignalFunction.ErrorProgramNumber:
                    case eRobotSignalFunction.RobotReady:
                    case eRobotSignalFunction.ConveyorTrigger1:
                    case eRobotSignalFunction.ConveyorPosition1:
                    case eRobotSignalFunction.ConveyorTrigger2:
                    case eRobotSignalFunction.ConveyorPosition2:
                    case eRobotSignalFunction.ConveyorTrigger3:
                    case eRobotSignalFunction.ConveyorPosition3:
                    case eRobotSignalFunction.ConveyorTrigger4:
                    case eRobotSignalFunction.ConveyorPosition4:
                        newlyCreatedSignals = CreateDefaultRobotSignal_AsList(entry);
                        break;

                        case eRobotSignalFunction.None:
                        createWithNoFuncation = true;
                        break;

                    default:
                        break;
                }
            }
            else
            {
                createWithNoFuncation = true;
            }

            if (createWithNoFuncation)
            {
                newlyCreatedSignals = CreateRobotSignalWithoutFunction_AsList(entry);
            }

            if (newlyCreatedSignals != null)
            {
                foreach (ITxPlcSignal createdSignal in newlyCreatedSignals)
                {
                    PostCreateRobotSignal(createdSignal, entry);
                }
            }
           
            return newlyCreatedSignals;
        }

        /// <summary>
        /// Wraps the single created signal in a one-element list, or returns null if creation
        /// failed.
        /// </summary>
        TxObjectList CreateDefaultRobotSignal_AsList(DnPlcSignalMappingEntry entry)
        {
            ITxPlcSignal signal = CreateDefaultRobotSignal(entry);

            if (signal != null)
            {
                TxObjectList list = new TxObjectList(1);
                list.Add(signal);
                return list;
            }

            return null;
        }

        /// <summary>
        /// Builds a single robot signal for a unique function. The direction comes from the
        /// function and must be Input or Output. The data type comes from the entry or the
        /// function's default, and the address is checked against the direction. The name is the
        /// electrical name when present, otherwise the mechanical name. If assigning the function
        /// fails, deleting the new signal is attempted and null is returned.
        /// </summary>
        ITxPlcSignal CreateDefaultRobotSignal(DnPlcSignalMappingEntry entry)
        {
            if ((entry.Robot == null) || (entry.RobotSignalFunctionInfo == null))
            {
                return null;
            }

            eRobotSignalIQType? signalIQType = null;

            switch (entry.RobotSignalFunctionInfo.IQType)
            {
                case eRobotSignalIQType.Input:
                case eRobotSignalIQType.Output:
                    {
                        signalIQType = entry.RobotSignalFunctionInfo.IQType;
                        break;
                    }
                default:
                    {
                        return null;                        
                    }
            }

            TxPlcSignalDataType? signalDataType = null;

            switch (entry.SignalDataTypeInfo.State)
            {
                case eSignalDataTypeState.None:
                    {
                        signalDataType = entry.RobotSignalFunctionInfo.DefaultDataType.Value;
                        break;
                    }
                case eSignalDataTypeState.Valid:
                    {
                        signalDataType = entry.SignalDataTypeInfo.DataType.Value;
                        break;
                    }
                default:
                    {
                        return null;
                    }
            }


            TxPlcSignalAddress signalAddress = null;

            switch (entry.SignalAddressInfo.AddressType)
            {
                case eSignalAddressType.Invalid:
                    {
                        AddLogError(entry, String.Format(ResString("SIGNAL_CREATION_LOG_MSG_FAILED_ADDRESS_FORMAT"), InQuotes(entry.Address)));
                        return null;                        
                    }

                case eSignalAddressType.None:
                case eSignalAddressType.I:
                case eSignalAddressType.Q:
                case eSignalAddressType.M:
                    {
                        // A missing address type (None) is compatible with both directions.
                        if (!AreCompatible(entry.SignalAddressInfo.AddressType, signalIQType.Value))
                        {
                            AddLogError(entry, String.Format(ResString("SIGNAL_MAPPING_LOG_MSG_DISCORDANCE_CREATE_I_Q_TYPE"), InQuotes(entry.MechanicalName), InQuotes(entry.Address) ));
                            return null;
                        }

                        switch (entry.SignalAddressInfo.ValueType)
                        {
                            case eSignalAddressValueType.None:
                                {
                                    // A parameterless TxPlcSignalAddress is used when no value is
                                    // given; ApplyCreatedRobotSignalAddress decides later whether
                                    // to apply it.
                                    signalAddress = new TxPlcSignalAddress();
                                    break;
                                }

                            case eSignalAddressValueType.Invalid:
                            case eSignalAddressValueType.OutOfLimits:
                                {
                                    AddLogError(entry, String.Format(ResString("SIGNAL_CREATION_LOG_MSG_FAILED_ADDRESS_FORMAT"), InQuotes(entry.Address)));
                                    return null;
                                }

                            case eSignalAddressValueType.Valid:
                                {
                                    signalAddress = new TxPlcSignalAddress(entry.SignalAddressInfo.ByteValue, entry.SignalAddressInfo.BitValue);
                                    break;
                                }
                        }

                        break;
                    }              
            }

            string name = GeneralSignalMappingUtils.IsNoneFlag(entry.ElectricalNameFlags) ? entry.MechanicalName : entry.ElectricalName;

            ITxPlcSignal signal = CreateRobotSignal(entry, signalIQType.Value, name, entry.InternalName, signalDataType.Value);

            if (signal == null)
            {
                return null;
            }

            try
            {
                // Assigns the function only after creation succeeded; a failure here starts the
                // delete branch below.
                RobotSignalUtils.SetUniqueRobotSignal(entry.Robot, signal as ITxPlcRobotSignal, entry.RobotSignalFunctionInfo.Function);
            }
            catch (Exception)
            {
                 AddLogError(entry, String.Format(ResString("SIGNAL_MAPPING_LOG_MSG_CANNOT_CREATE_WITH_FUNCTION"), InQuotes(name), InQuotes(entry.Function) ));

                try
                {
                    try
                    {
                        // A failing Delete is ignored, and signal is set to null in the finally
                        // block regardless, so the caller sees no signal.
                        signal.Delete();
                    }
                    catch
                    {
                    }
                }
                finally
                {
                    signal = null; 
                }
            }

            if (signal != null)
            {
                ApplyCreatedRobotSignalProperties(signal, entry, signalAddress);
            }

            return signal;
        }

        /// <summary>
        /// Input creates a from-robot signal and Output a to-robot signal in the current program.
        /// Any other type returns null without a message, while creation failures are logged.
        /// </summary>
        ITxPlcSignal CreateRobotSignal(DnPlcSignalMappingEntry entry, eRobotSignalIQType IQ_type, string name, string privateName, TxPlcSignalDataType dataType)
        {
            ITxPlcSignal signal = null;

            try
            {
                TxPlcProgram program = TxApplication.ActiveDocument.PlcProgramRoot.CurrentPlcProgram;

                switch (IQ_type)
                {
                    case eRobotSignalIQType.Input:
                        {
                            TxPlcFromRobotSignalCreationData signalCreationData = new TxPlcFromRobotSignalCreationData(name);
                            signalCreationData.PrivateName = privateName;
                            signalCreationData.DataType = dataType;

                            signal = program.CreateFromRobotSignal(signalCreationData);
                            break;
                        }

                    case eRobotSignalIQType.Output:
                        {
                            TxPlcToRobotSignalCreationData signalCreationData = new TxPlcToRobotSignalCreationData(name);
                            signalCreationData.PrivateName = privateName;
                            signalCreationData.DataType = dataType;

                            signal = program.CreateToRobotSignal(signalCreationData);
                            break;
                        }
                }
            }
            catch (Exception)
            {
                AddLogError(entry, String.Format(ResString("SIGNAL_CREATION_LOG_MSG_FAILED_TO_CREATE"), InQuotes(name) ));
            }

            return signal;
        }

        /// <summary>
        /// Input is compatible with I, M or None, and Output with Q, M or None; every other
        /// combination, such as Output with I, is false.
        /// </summary>
        bool AreCompatible(eSignalAddressType addressType, eRobotSignalIQType IQ_type)
        {
            switch (IQ_type)
            {
                case eRobotSignalIQType.Input:
                    return (addressType == eSignalAddressType.I || addressType == eSignalAddressType.None || addressType == eSignalAddressType.M);

                case eRobotSignalIQType.Output:
                    return (addressType == eSignalAddressType.Q || addressType == eSignalAddressType.None || addressType == eSignalAddressType.M);
            }

            return false;
        }

        /// <summary>
        /// Appends "&lt;Pose&gt;" when the text has no pose tag. So null becomes "&lt;Pose&gt;",
        /// and "Sig" becomes "Sig&lt;Pose&gt;", which expands to "SigHome" for pose "Home".
        /// </summary>
        string FormatStringWithPoseTag(string stringToFormat)
        {
            string result = stringToFormat;

            if (result == null)
            {
                result = "";
            }

            if (GeneralSignalMappingUtils.ContainsPoseTag(result) == false)
            {
                result += "<Pose>";
            }

            return result;
        }

        /// <summary>
        /// Creates or maps one pose-sensor signal per robot pose, and returns null for
        /// output-direction functions. A pose with a sensor is mapped only when the sensor's signal
        /// is named like the mechanical name with the pose substituted; it is then renamed and
        /// updated. A pose without a sensor gets a new one, named from the electrical or mechanical
        /// name with the pose substituted. The address is resolved once, on the first pose that
        /// needs creation, and an invalid address logs one error and stops creation for the
        /// remaining poses.
        /// </summary>
        TxObjectList CreateRobotPoseSignals(DnPlcSignalMappingEntry entry)
        {
            if (entry.Robot == null)
            {
                return null;
            }

            TxObjectList newlyCreatedSignals = new TxObjectList();

            eRobotSignalIQType IQ_type = entry.RobotSignalFunctionInfo.IQType;

            switch (IQ_type)
            {
                case eRobotSignalIQType.Output:
                    {
                        return null;
                    }
            }

            // Maps pose Id to sensor so each pose can be checked with one lookup; the Hashtable
            // indexer returns null for a missing key.
            Hashtable posesIdToPoseSensorHash = new Hashtable();
            TxObjectList poseSensors = (entry.Robot as ITxDevice).PoseSensors;

            foreach (ITxObject poseSensor in poseSensors)
            {
                if (poseSensor is ITxPlcRobotPoseSensor)
                {
                    ITxPose pose = TxPlcSensorEx.GetPose(poseSensor);
                    posesIdToPoseSensorHash.Add(pose.Id, poseSensor);
                }
            }

            // Every pose of the robot is visited, whether or not it already has a sensor.
            TxObjectList poses = (entry.Robot as ITxDevice).PoseList;

            // The first creation error discards the rest
            bool wasCreationSkipped = false;
            // Computed at most once per call and shared by every sensor created in it.
            TxPlcSignalAddress addressForCreatedSignals = null;

            foreach (ITxObject pose in poses)
            {
                // The electrical name is used when present; an empty one falls back to the
                // mechanical name.
                string unitedMechAndElecName = entry.ElectricalName;

                if (String.IsNullOrEmpty(unitedMechAndElecName))
                {
                    unitedMechAndElecName = entry.MechanicalName;
                }

                // Both names get a <Pose> tag if missing, then the tag is replaced with this
                // pose's name, so electrical name "E_<Pose>" and pose "Home" give "E_Home".
                string unitedMechAndElecNameWithPoseTag = FormatStringWithPoseTag(unitedMechAndElecName);
                string internalNameWithPoseTag = FormatStringWithPoseTag(entry.InternalName);
                string unitedMechAndElecNameWithPose = GenerateNameByReplaceTag(unitedMechAndElecNameWithPoseTag, "<Pose>", pose.Name);
                string internalNameWithPose = GenerateNameByReplaceTag(internalNameWithPoseTag, "<Pose>", pose.Name);

                ITxObject poseSensor = posesIdToPoseSensorHash[pose.Id] as ITxObject;

                if (poseSensor == null)
                {
                    // Evaluated only once per call: after the first pose that needs creation,
                    // either an address exists or the skip flag is set.
                    if ((addressForCreatedSignals == null) && (wasCreationSkipped == false))
                    {
                        switch (entry.SignalAddressInfo.ValueType)
                        {
                            case eSignalAddressValueType.None:
                                {
                                    addressForCreatedSignals = new TxPlcSignalAddress();
                                    break;
                                }

                            case eSignalAddressValueType.Invalid:
                            case eSignalAddressValueType.OutOfLimits:
                                {
                                    // Logged once, because the skip flag blocks any later
                                    // evaluation.
                                    AddLogError(entry, String.Format(ResString("SIGNAL_CREATION_LOG_MSG_FAILED_ADDRESS_FORMAT"), InQuotes(entry.Address)));
                                    wasCreationSkipped = true;
                                    break;
                                }

                            case eSignalAddressValueType.Valid:
                                {
                                    addressForCreatedSignals = new TxPlcSignalAddress(entry.SignalAddressInfo.ByteValue, entry.SignalAddressInfo.BitValue);
                                    break;
                                }
                        }
                    }

                    // Null here means the address was found invalid, now or for an earlier pose,
                    // so no sensor is created for this pose.
                    if (addressForCreatedSignals != null)
                    {
                        try
                        {
                            TxPlcRobotPoseSensorCreationData creationData = GenerateRobotPoseSensorCreationData(entry.Robot, pose as TxPose, unitedMechAndElecNameWithPose);
                            ITxPlcRobotPoseSensor newlyCreatedPoseSensor = entry.Robot.CreateRobotPoseSensor(creationData);
                            if (newlyCreatedPoseSensor != null)
                            {
                                // The new signal is read back from the sensor so its internal name
                                // and properties can be set.
                                ITxPlcSignal newlyCreatedPoseSignal = GetRobotPoseSensorSignal(newlyCreatedPoseSensor);

                                if (newlyCreatedPoseSignal != null)
                                {
                                    // A failure to set the internal name is ignored, and the
                                    // signal keeps the name given at creation.
                                    try
                                    {
                                        ((ITxPlcRobotSignal)newlyCreatedPoseSignal).PrivateName = internalNameWithPose;
                                    }
                                    catch
                                    {
                                        // Ignore
                                    }

                                    ApplyCreatedRobotSignalProperties(newlyCreatedPoseSignal, entry, addressForCreatedSignals);

                                    // Only signals read back from a new sensor are returned, and
                                    // only these are registered by the caller.
                                    newlyCreatedSignals.Add(newlyCreatedPoseSignal);
                                }
                            }
                        }
                        catch (Exception)
                        {
                            // A failing pose is logged and the loop moves on to the next pose.
                            AddLogError(entry, String.Format(ResString("SIGNAL_CREATION_LOG_MSG_FAILED_TO_CREATE_POSE_SENSOR_SIGNAL"), InQuotes(unitedMechAndElecName) ));
                        }
                    }
                }
                else
                {
                    ITxPlcSignal poseSensorSignal = GetRobotPoseSensorSignal(poseSensor as ITxPlcRobotPoseSensor);
                    string mechNameWithPose = FormatStringWithPoseTag(entry.MechanicalName);
                    mechNameWithPose = GenerateNameByReplaceTag(mechNameWithPose, "<Pose>", pose.Name);

                    // Only a sensor signal still carrying the expected mechanical name is treated
                    // as this row's; other existing sensors are left alone.
                    if (poseSensorSignal != null && poseSensorSignal.Name == mechNameWithPose)
                    {
                        // A matching existing sensor counts as a mapped signal, not a created one.
                        entry.LogInfo.MappedSignals.Add(poseSensorSignal);
                        string oldSignalName = poseSensorSignal.Name;

                        try
                        {
                            // The rename and the internal name share one try, so a failed rename
                            // also skips the internal name.
                            poseSensorSignal.Name = unitedMechAndElecNameWithPose;
                            (poseSensorSignal as ITxPlcRobotSignal).PrivateName = internalNameWithPose;
                        }
                        catch (Exception e)
                        {
                            AddLogError(entry, e.Message);
                        }

                        // An existing pose signal gets the address, the history comment and the
                        // ignored value as in ApplySingleMappingEntry, but no type or function
                        // change.
                        ApplySignalAddress(poseSensorSignal, entry);
                        ApplySignalComment(oldSignalName, poseSensorSignal, entry);
                        ApplySignalIgnoredValue(poseSensorSignal, entry);

                        if (CApSignalGeneralUtils.ExternalConnectionAvailability && entry.ExternalConnection != null && (!entry.ExternalConnection.Trim().Equals(String.Empty)))
                        {
                            poseSensorSignal.ExternalConnection = entry.ExternalConnection;
                        }

                        if (CApSignalGeneralUtils.PlcResourceAvailability && entry.PlcResourceName != null && (!entry.PlcResourceName.Trim().Equals(String.Empty)))
                        {
                            ITxObject targetPlcResource = null;
                            TxObjectList resources = m_plcResourceManager.GetPlcResourcesByName(entry.PlcResourceName);
                            if (resources != null && resources.Count > 0)
                            {
                                targetPlcResource = resources[0];
                            }

                            poseSensorSignal.PlcResource = targetPlcResource as ITxTcPlcResource;
                        }

                        if (CApSignalGeneralUtils.ExternalConnectionAvailability && entry.PlcConnection != null && (!entry.PlcConnection.Trim().Equals(String.Empty)))
                        {
                            // entry.PlcConnection enum  { TRUE = 1, FALSE = 2 }  and true false are used just for parsing
                            if (entry.PlcConnection.Equals("TRUE", StringComparison.InvariantCultureIgnoreCase))
                            {
                                poseSensorSignal.Active = true;
                            }
                            else
                            {
                                poseSensorSignal.Active = false;
                            }
                        }
                    }
                }
            }

            return newlyCreatedSignals;
        }

        /// <summary>
        /// Builds creation data for a pose sensor with the given name. The range around the pose
        /// comes from the robot's first driving joint: ±2 for a prismatic joint, otherwise ±2 times
        /// the constant below, marked as radians. A robot without driving joints keeps the creation
        /// data's own range.
        /// </summary>
        TxPlcRobotPoseSensorCreationData GenerateRobotPoseSensorCreationData(ITxRobot robot, TxPose pose, string robotPoseSensorName)
        {
            TxPlcRobotPoseSensorCreationData result = null;

            if ((robot != null) && (pose != null) && (robotPoseSensorName != null))
            {
                result = new TxPlcRobotPoseSensorCreationData(pose, robotPoseSensorName);

                TxObjectList drivingJoints = (robot as ITxDevice).DrivingJoints;

                if (drivingJoints.Count > 0)
                {
                    TxJoint joint = drivingJoints[0] as TxJoint;
                    double lowRange = 0;
                    double highRange = 0;

                    switch (joint.Type)
                    {
                        case TxJoint.TxJointType.ePrismatic:
                            {
                                lowRange = -2;
                                highRange = 2;
                                break;
                            }

                        case TxJoint.TxJointType.eRevolute:
                        default:
                            {
                                lowRange = -2.0 * 0.017453292519943295; // rad
                                highRange = 2.0 * 0.017453292519943295; // rad
                                break;
                            }    
                    }

                    result.LowRange = lowRange;
                    result.HighRange = highRange;
                }
            }

            return result;
        }

        TxObjectList CreateRobotSignalWithoutFunction_AsList(DnPlcSignalMappingEntry entry)
        {
            ITxPlcSignal signal = CreateRobotSignalWithoutFunction(entry);

            if (signal != null)
            {
                TxObjectList list = new TxObjectList(1);
                list.Add(signal);
                return list;
            }

            return null;
        }

        ITxPlcSignal CreateRobotSignalWithoutFunction(DnPlcSignalMappingEntry entry)
        {
            if (entry.Robot == null)
            {
                return null;
            }

            // The address is checked first, so a missing or bad address stops creation before the
            // type check.
            TxPlcSignalAddress signalAddress = GetSignalAddress_ForCreateWithoutFunction(entry);

            if (signalAddress == null)
                return null;


            bool isLegalType = false;
            TxPlcSignalDataType signalType = GetSignalType_ForCreateWithoutFunction(entry, out isLegalType);

            if (!isLegalType)
            {
                AddLogError(entry, String.Format(ResString("SIGNAL_CREATION_LOG_MSG_TYPE_FORMAT"), InQuotes(entry.Type.ToUpper())));
                return null;
            }

            ITxPlcSignal newlyCreatedSignal = null;

            string name = entry.ElectricalName;

            if (String.IsNullOrEmpty(name))
            {
                name = entry.MechanicalName;
            }


            string upperTrimmedAddress = entry.Address.Trim().ToUpper();

            TxPlcProgram program = TxApplication.ActiveDocument.PlcProgramRoot.CurrentPlcProgram;

            try
            {
                // The direction is read again from the address text: Q means to-robot.
                if (upperTrimmedAddress.StartsWith("Q"))
                {
                    TxPlcToRobotSignalCreationData signalCreationData = new TxPlcToRobotSignalCreationData(name);
                    signalCreationData.PrivateName = entry.InternalName;
                    signalCreationData.DataType = signalType;

                    newlyCreatedSignal = program.CreateToRobotSignal(signalCreationData);
                    // newlyCreatedSignal is set before the attach call, so if attaching throws,
                    // the error is logged and the signal still gets its properties and is
                    // returned.
                    entry.Robot.AddToRobotSignal((newlyCreatedSignal as TxPlcToRobotSignal));
                }
                else if (upperTrimmedAddress.StartsWith("I") || upperTrimmedAddress.StartsWith("M"))
                {
                    TxPlcFromRobotSignalCreationData signalCreationData = new TxPlcFromRobotSignalCreationData(name);
                    signalCreationData.PrivateName = entry.InternalName;
                    signalCreationData.DataType = signalType;

                    newlyCreatedSignal = program.CreateFromRobotSignal(signalCreationData);
                    entry.Robot.AddFromRobotSignal((newlyCreatedSignal as TxPlcFromRobotSignal));
                }
            }
            catch (Exception)
            {
                AddLogError(entry, String.Format(ResString("SIGNAL_CREATION_LOG_MSG_FAILED_TO_CREATE"), InQuotes(name) ));
            }

            if (newlyCreatedSignal != null)
            {
                ApplyCreatedRobotSignalProperties(newlyCreatedSignal, entry, signalAddress);
            }

            return newlyCreatedSignal;
        }

        /// <summary>
        /// Shared by the three creation paths. The comment is set to the entry's text directly,
        /// without the "Ex:" history used for renames. Then the ignored value, the address, the
        /// external connection, the resource and the active flag are applied.
        /// </summary>
        void ApplyCreatedRobotSignalProperties(ITxPlcSignal createdSignal, DnPlcSignalMappingEntry entry, TxPlcSignalAddress address)
        {
            if ((createdSignal == null) || (entry == null))
            {
                return;
            }

            ApplySignalComment(createdSignal, entry);
            ApplySignalIgnoredValue(createdSignal, entry);

            if (address != null)
            {
                ApplyCreatedRobotSignalAddress(createdSignal, entry, address);
            }

            if (CApSignalGeneralUtils.ExternalConnectionAvailability && entry.ExternalConnection != null && (!entry.ExternalConnection.Trim().Equals(String.Empty)))
            {
                createdSignal.ExternalConnection = entry.ExternalConnection;
            }

            if (CApSignalGeneralUtils.PlcResourceAvailability && entry.PlcResourceName != null && (!entry.PlcResourceName.Trim().Equals(String.Empty)))
            {
                ITxObject targetPlcResource = null;
                TxObjectList resources = m_plcResourceManager.GetPlcResourcesByName(entry.PlcResourceName);
                if (resources != null && resources.Count > 0)
                {
                    targetPlcResource = resources[0];
                }

                createdSignal.PlcResource = targetPlcResource as ITxTcPlcResource;
            }

            if (CApSignalGeneralUtils.ExternalConnectionAvailability && entry.PlcConnection != null && (!entry.PlcConnection.Trim().Equals(String.Empty)))
            {
                // entry.PlcConnection enum  { TRUE = 1, FALSE = 2 }  and true false are used just for parsing
                if (entry.PlcConnection.Equals("TRUE", StringComparison.InvariantCultureIgnoreCase))
                {
                    createdSignal.Active = true;
                }
                else
                {
                    createdSignal.Active = false;
                }
            }
        }

        /// <summary>
        /// Applies the address only when its byte part is not -1; a failing assignment is logged.
        /// </summary>
        void ApplyCreatedRobotSignalAddress(ITxPlcSignal createdSignal, DnPlcSignalMappingEntry entry, TxPlcSignalAddress address)
        {
            if ((createdSignal == null) || (entry == null) || (address == null))
            {
                return;
            }

            int byteVal;
            int bitVal;
            address.GetAddress(out byteVal, out bitVal);
            
            if (byteVal != -1)
            {
                try
                {
                    createdSignal.Address = address;
                }
                catch (Exception)
                {
                    AddLogError(entry, String.Format(ResString("SIGNAL_CREATION_LOG_MSG_FAILED_TO_SET_ADDRESS"), InQuotes(entry.Address), InQuotes(createdSignal.Name)) ); 
                 }
            }
        }

        /// <summary>
        /// Unlike ApplySignalType, a missing type is illegal here. The eTypeBool returned with
        /// isLegalType false is not used by the caller.
        /// </summary>
        TxPlcSignalDataType GetSignalType_ForCreateWithoutFunction(DnPlcSignalMappingEntry entry, out bool isLegalType)
        {
            isLegalType = false;
            TxPlcSignalDataType signalType = TxPlcSignalDataType.eTypeBool;

            switch (entry.SignalDataTypeInfo.State)
            {
                case eSignalDataTypeState.None:
                case eSignalDataTypeState.Invalid:
                    {
                        isLegalType = false;
                        break;
                    }

                case eSignalDataTypeState.Valid:
                    {
                        isLegalType = true;
                        signalType = entry.SignalDataTypeInfo.DataType.Value;
                        break;
                    }
            }

            return signalType;
        }

        /// <summary>
        /// Overload used for created signals: it overwrites the comment with the entry's text and
        /// logs any failure.
        /// </summary>
        void ApplySignalComment(ITxPlcSignal signal, DnPlcSignalMappingEntry entry)
        {
            try
            {
                signal.Comment = entry.Comment;
            }
            catch (Exception )
            {
                AddLogError(entry, String.Format(ResString("SIGNAL_CREATION_LOG_MSG_FAILED_TO_SET_COMMENT"), InQuotes(entry.Comment), InQuotes(signal.Name)));
            }
        }

        /// <summary>
        /// Logs an error and returns null when the address has no I, Q or M type or is malformed. A
        /// type letter without a value yields a parameterless address.
        /// </summary>
        TxPlcSignalAddress GetSignalAddress_ForCreateWithoutFunction(DnPlcSignalMappingEntry entry)
        {
            TxPlcSignalAddress address = null;

            switch (entry.SignalAddressInfo.AddressType)
            {
                case eSignalAddressType.None:
                    {
                        AddLogError(entry, String.Format(ResString("SIGNAL_CREATION_LOG_MSG_FAILED_I_Q_TYPE_NOT_FOUND"), InQuotes(entry.MechanicalName), InQuotes(entry.Address) ));
                        break;
                    }

                case eSignalAddressType.Invalid:
                {
                    AddLogError(entry, String.Format(ResString("SIGNAL_CREATION_LOG_MSG_FAILED_ADDRESS_FORMAT"), InQuotes(entry.Address)));
                    break;
                }

                case eSignalAddressType.I:
                case eSignalAddressType.Q:
                case eSignalAddressType.M:
                    {
                        switch (entry.SignalAddressInfo.ValueType)
                        {
                            case eSignalAddressValueType.None:
                                {
                                    address = new TxPlcSignalAddress();
                                    break;
                                }

                            case eSignalAddressValueType.Invalid:
                            case eSignalAddressValueType.OutOfLimits:
                                {
                                    AddLogError(entry, String.Format(ResString("SIGNAL_CREATION_LOG_MSG_FAILED_ADDRESS_FORMAT"), InQuotes(entry.Address)));
                                    break;
                                }

                            case eSignalAddressValueType.Valid:
                                {
                                    address = new TxPlcSignalAddress(entry.SignalAddressInfo.ByteValue, entry.SignalAddressInfo.BitValue);
                                    break;
                                }
                        }

                        break;
                    }           
            }


            return address;
        }

        /// <summary>
        /// Wraps text in double quotes for messages; null concatenates as empty, so the result is
        /// two quotes.
        /// </summary>
        string InQuotes(string text)
        {
            return "\"" + text + "\"";
        }

        /// <summary>
        /// Looks up a string in the resource table; ResourceManager.GetString returns null for an
        /// unknown key.
        /// </summary>
        string ResString(string name)
        {
            return m_ResouceManager.GetString(name);
        }

        //////////////////////// ACCESSORS ////////////////////////////////////

        public ArrayList LogLines
        {
            // Log lines and statistics come from the log manager that the runs fill.
            get { return m_MappingLog.LogLines; }
        }

        public DnPlcSignalMappingLogStatistics Statistics
        {
            get { return m_MappingLog.Statistics; }
        }

        //////////////////////// FIELDS ////////////////////////////////////

        Hashtable m_SingnalsInProgramHT = new Hashtable();
        // Used to check if signals in the input file are in the program even when the white spaces before or after the name are different
        Hashtable m_TrimmedNameToSignalHT = new Hashtable();
        // final list of signals after input file parse
        ArrayList m_InputFileMappingEntries = new ArrayList();

        /// <summary>
        /// Used as a set of the electrical names assigned in this run; only the keys matter and
        /// every value is null.
        /// </summary>
        Hashtable m_ElectricalNamesThatWereMappedTo = new Hashtable();

        /// <summary>
        /// Collects entry logs and fatal errors; ApplyMapping writes it to the log file after each
        /// executed run.
        /// </summary>
        DnPlcLogManager m_MappingLog = new DnPlcLogManager();
        string m_LogFileExtension = "_mapping.txt"; // file name = original file name + "extention"
        ResourceManager m_ResouceManager;

        string m_MsgBoxCaption;

        /// <summary>
        /// Stays null unless PlcResourceAvailability was true at construction.
        /// </summary>
        CApPlcResourceManager m_plcResourceManager;

        /// <summary>
        /// Maps a robot to its device signal list. GetCachedRobotSignals fills it on demand and
        /// AddSignalToHash extends it; ApplyMapping does not clear it.
        /// </summary>
        Hashtable m_robotToSignalsMap = new Hashtable();

        /// <summary>
        /// Set by HandlePreselection and null until Initialize runs.
        /// </summary>
        List<ITxRobot> m_selectedRobots;
        /// <summary>
        /// Reset at the start of each ExecuteMappingAlgorithm call.
        /// </summary>
        bool m_isMissingRobotSelectionReported;

        /// <summary>
        /// Copied from TxOptionsEx.IgnoreWaitSignals at the start of each ApplyMapping call.
        /// </summary>
        bool m_ignoreWaitSignals;
    }
}
