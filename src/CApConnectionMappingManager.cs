/*
 * Reads connection rows from an Excel file and, for each row, finds the named logic-behavior
 * resource and pin in the active document. It then reuses or creates a PLC input or output signal,
 * connects it to that entry or exit, and writes the outcome to a report log. A caller builds the
 * manager with the Excel path, calls Initialize to build name lookups for resources and existing
 * signals and to read the rows, then calls CreateAndConnectExternalSignals and ShowReport;
 * Uninitialize forwards to the PLC resource manager. The name-to-object hashtables are shared
 * state that grows during the run, so a signal created for one row is found and reused by later
 * rows naming it. The static address helpers also validate address cells when bad rows are
 * reported.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.Plc;
using Tecnomatix.Engineering.PrivateImplementationDetails;
using EngineeringInternalExtension;
using TxTcUtilities = Tecnomatix.Engineering.PrivateImplementationDetails.TxTcUtilities;

namespace SolroTor
{
    /// <summary>
    /// Class that Connect External elements to PlantSimulation PLC Logic behavior elements.
    /// </summary>
    public class CApConnectionMappingManager
    {
        /// <summary>
        /// Direction of a signal, used both for the type column of a mapping row and for existing
        /// signals as classified by getSignalType. UNDEFINED lets the leg decide, so an entry gets
        /// an output signal and an exit an input signal. ILLEGAL is what getSignalType returns for
        /// a signal implementing neither interface, and it is printed as Illegal when a bad row is
        /// reported.
        /// </summary>
        public enum SignalType
        {
            INPUT,
            OUTPUT,
            UNDEFINED,
            ILLEGAL,
        }

        /// <summary>
        /// Excel path given to the constructor; it is only used in Initialize, where it is copied
        /// to the static CApExcelReader.PathToExcel just before the rows are read.
        /// </summary>
        private String m_pathToExcelSource;
        /// <summary>
        /// Rows read from the Excel file, each a ConnectionMapping with resource, pin and signal
        /// name plus optional type, address, external connection, comment and PLC resource name. It
        /// stays null until Initialize reaches the read, and CreateAndConnectExternalSignals
        /// iterates it directly.
        /// </summary>
        ArrayList m_connectionMapping; // ConnectionMapping
        /// <summary>
        /// Resources with a logic behavior that are not ITxDevice, keyed by resource name; when
        /// several share a name, the first one found is kept and the rest are ignored.
        /// </summary>
        Hashtable m_nameToLB;   // the name of the LB -> LB (with exits and entries)
        /// <summary>
        /// Resources with a logic behavior that are ITxDevice, keyed the same way; a name present
        /// in both this table and the one above makes a row apply to both resources.
        /// </summary>
        Hashtable m_nameToSD;   // the name of the SD -> SD (with exits and entries)
        /// <summary>
        /// Input signals of the current PLC program keyed by name, first one found winning; signals
        /// created for rows are added here and in the output table too, so a later row naming the
        /// same signal reuses it instead of creating another.
        /// </summary>
        Hashtable m_nameToInputSignal; //the name of the signal -> Input signal with that name
        Hashtable m_nameToOutputSignal; //the name of the signal -> Output signal with that name
        /// <summary>
        /// Key is the resource name followed directly by the pin name with no separator, value is
        /// the signal name; it records legs connected during this run so a second row reaching the
        /// same leg is reported as a duplicate.
        /// </summary>
        Hashtable m_legToSignal;  //resource name + pin name -> signal name;
        CApReportLog m_reportLog;
        /// <summary>
        /// Created only when CApSignalGeneralUtils.PlcResourceAvailability is true; every use in
        /// this class sits behind that same check, since otherwise the field is null.
        /// </summary>
        CApPlcResourceManager m_plcResourceManager;

        /// <summary>
        /// Constructor for the CApConnectionMappingManager class
        /// </summary>
        /// <param name="pathToExcelSource">The file path to the Excel file that configures the connections mapping</param>
        public CApConnectionMappingManager(String pathToExcelSource)
        {
            // Only empty tables and the report log are set up here; the document and the Excel
            // file are not read until Initialize.
            this.m_pathToExcelSource = pathToExcelSource;
            m_nameToLB = new Hashtable();
            m_nameToSD = new Hashtable();
            m_nameToInputSignal = new Hashtable();
            m_nameToOutputSignal = new Hashtable();
            m_reportLog = new CApReportLog();
            m_legToSignal = new Hashtable();

            if (CApSignalGeneralUtils.PlcResourceAvailability)
            {
                m_plcResourceManager = new CApPlcResourceManager();
            }
        }

        /// <summary>
        /// This method Initialize the members before the signals are created and connected
        /// </summary>
        public void Initialize()
        {
            try
            {
                // Resources and existing signals are collected before the rows are read, so the
                // lookups reflect the document at this call. Any exception in these steps,
                // including the Excel read, becomes a single ERROR report line, leaving the tables
                // and the row list as far as they got.
                InitNameToLogicBehaviorMapping();
                InitNameSignalMapping();
                if (CApSignalGeneralUtils.PlcResourceAvailability)
                {
                    m_plcResourceManager.Initialize();
                }
                // PathToExcel is static on CApExcelReader, so it is set right before
                // GetConnectionMapping, which reads from it; row and header problems come back in
                // mappingErrors and are turned into report lines next.
                CApExcelReader.PathToExcel = this.m_pathToExcelSource;
                List<CApExcelReader.MappingError> mappingErrors;
                CApExcelReader.GetConnectionMapping(out m_connectionMapping, out mappingErrors);
                // We need to write the error and warnings to the log
                WriteWarningDataToLog(mappingErrors);
            }
            catch (Exception ex)
            {
                m_reportLog.InsertMessage(ex.Message, CApReportLog.ReportType.ERROR);
            }
        }

        public void Uninitialize()
        {
            // Mirrors the guarded call in Initialize; without the flag the PLC resource manager
            // was never created.
            if (CApSignalGeneralUtils.PlcResourceAvailability)
            {
                m_plcResourceManager.Uninitialize();
            }
        }

        /// <summary>
        /// Method that creates the external signals and connect them to the PlantSimulation PLC Logic behavior elements
        /// </summary>
        /// <seealso cref="AddonConnectExternalSignals.AddonConnectExternalSignals"/>
        public void CreateAndConnectExternalSignals()
        {
            try
            {
                //Check the existance of a LB or a SmartDevice.
                bool elementsExists = PLCAspectEnabler.ActivePLCAspect();
                // An active PLC aspect alone is not enough: the scan below also requires a logic
                // resource under the physical root whose LogicBehavior is non-null, and it stops
                // at the first one. A resource whose LogicBehavior access throws is skipped, as in
                // InitNameToLogicBehaviorMapping.
                if (elementsExists)
                {
                    ITxTypeFilter typeFilter = new TxTypeFilter(typeof(Tecnomatix.Engineering.Plc.ITxPlcLogicResource)); 
                    TxObjectList resources = TxApplication.ActiveDocument.PhysicalRoot.GetAllDescendants(typeFilter);

                    // Reset so the flag turns true only from the scan; if no resource qualifies,
                    // the run ends with the NoLBsError message and no row is processed.
                    elementsExists = false;
                    foreach (Tecnomatix.Engineering.Plc.ITxPlcLogicResource resource in resources)
                    {
                        try
                        {
                            if (resource.LogicBehavior != null)
                            {
                                elementsExists = true;
                                break;
                            }
                        }
                        catch (Exception)
                        {
                            
                        }
                    }
                }

                if (elementsExists == false)
                {
                    m_reportLog.InsertMessage(CApReportStrings.NoLBsError, CApReportLog.ReportType.ERROR);
                }
                else
                {
                    // Best-performance mode wraps all signal creation and connection, and the
                    // finally block ends it even when a row throws; such an exception stops the
                    // whole loop and is reported once as an application error by the outer catch.
                    TxPerformanceModeEx mode = new TxPerformanceModeEx(TxPerformanceModeType.BestPerformance);
                    try
                    {
                        TxApplicationEx.PerformanceModeManager().BeginMode(mode);
                        // Rows are handled in file order, so when two rows name the same new
                        // signal, the first creates it and the second finds it in the name tables
                        // and only reconfigures and connects it.
                        foreach (ConnectionMapping externalElement in m_connectionMapping)
                        {
                            bool isLegDefinedOnResource = false;

                            // Check in the LB resource
                            if (m_nameToLB.ContainsKey(externalElement.ResourceName) == true)
                            {
                                ITxPlcLogicResource logicBehaviorResource = (ITxPlcLogicResource)m_nameToLB[externalElement.ResourceName];
                                CreateAndConnectSignals(logicBehaviorResource, externalElement);
                                isLegDefinedOnResource = true;
                            }

                            // The device table is checked independently of the one above: when the
                            // name exists in both, a duplicate-resource warning is logged, yet the
                            // row is still applied to the device resource as well, so the signal
                            // is offered to both resources.
                            if (m_nameToSD.ContainsKey(externalElement.ResourceName) == true)
                            {
                                if (isLegDefinedOnResource)
                                {
                                    String errorDesc = m_reportLog.FormatMessage(CApReportStrings.duplicatedResources, externalElement.ResourceName, "", "", "", "", "", "");
                                    m_reportLog.InsertMessage(errorDesc, CApReportLog.ReportType.WARNING);
                                }
                                ITxPlcLogicResource logicBehaviorResource = (ITxPlcLogicResource)m_nameToSD[externalElement.ResourceName];
                                CreateAndConnectSignals(logicBehaviorResource, externalElement);
                                isLegDefinedOnResource = true;
                            }

                            // Reached only when the name is in neither table; this includes
                            // resources without a logic behavior, and names differing only in
                            // case, since the Hashtable keys use default string equality.
                            if (isLegDefinedOnResource == false)
                            {
                                String errorDesc = m_reportLog.FormatMessage(CApReportStrings.resourceIsNotExist, externalElement.ResourceName, "", "", "", "", "", "");
                                m_reportLog.InsertMessage(errorDesc, CApReportLog.ReportType.WARNING);
                            }
                        }
                    }
                    finally
                    {
                        TxApplicationEx.PerformanceModeManager().EndMode(mode);
                    }
                    
                }
            }
            catch (Exception ex)
            {
                // The exception details go to the application log, while the report gets only the
                // generic application error text.
                TxApplication.LogWriter.WriteExceptionLine(ex);
                String errorDesc = CApReportStrings.applicationError;
                m_reportLog.InsertMessage(errorDesc, CApReportLog.ReportType.ERROR);
            }
        }

        /// <summary>
        /// Method for opening the report window after the running of the command
        /// </summary>
        /// <seealso cref="AddonConnectExternalSignals.AddonConnectExternalSignals"/>
        public void ShowReport()
        {
            // Only opens the log gathered so far; called before CreateAndConnectExternalSignals it
            // would show just the messages from Initialize.
            m_reportLog.OpenReportLog();
        }

        /// <summary>
        /// Initialize the PlcSignals from the current PlcProgram 
        /// </summary>
        private void InitNameSignalMapping()
        {
            // Reads only the current PLC program of the active document. Each signal is classified
            // by getSignalType; signals that are neither input nor output are left out of both
            // tables, and for a repeated name only the first signal in GetSignals order is kept.
            TxPlcProgram program = TxApplication.ActiveDocument.PlcProgramRoot.CurrentPlcProgram;

            ITxTypeFilter typeFilter = new TxTypeFilter();
            typeFilter.AddIncludedType(typeof(Tecnomatix.Engineering.ITxPlcSignal));

            TxObjectList signal = program.GetSignals(typeFilter);

            for (int i = 0; i < signal.Count; i++)
            {
                if (signal[i] != null)
                {
                    if (getSignalType((Tecnomatix.Engineering.ITxPlcSignal)signal[i]) == SignalType.INPUT)
                    {
                        if (!m_nameToInputSignal.ContainsKey(signal[i].Name))
                        {
                            m_nameToInputSignal.Add(signal[i].Name, signal[i]);
                        }
                    }
                    else if (getSignalType((Tecnomatix.Engineering.ITxPlcSignal)signal[i]) == SignalType.OUTPUT)
                    {
                        if (!m_nameToOutputSignal.ContainsKey(signal[i].Name))
                        {
                            m_nameToOutputSignal.Add(signal[i].Name, signal[i]);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Initializes the mapping from resources name to LB and SD
        /// </summary>
        private void InitNameToLogicBehaviorMapping()
        {
            // Resources without a logic behavior are skipped, and a resource whose LogicBehavior
            // access throws is silently passed over by the empty catch, so neither ever becomes a
            // target for a row.
            ITxTypeFilter typeFilter = new TxTypeFilter(typeof(Tecnomatix.Engineering.Plc.ITxPlcLogicResource));
            TxObjectList resources = TxApplication.ActiveDocument.PhysicalRoot.GetAllDescendants(typeFilter);

            foreach (Tecnomatix.Engineering.Plc.ITxPlcLogicResource resource in resources)
            {
                try
                {
                    // For checking the existance of LB, cast it to something that access the LB
                    if (resource.LogicBehavior != null)
                    {
                        // Check if this is a SD and if so insert to relevant hash table
                        ITxDevice dev = resource as ITxDevice;
                        // The table is chosen by a type test alone, so a device always goes to the
                        // device table even when a non-device resource with the same name is
                        // already in the other one; that is what later triggers the
                        // duplicate-resource warning.
                        if (dev != null)
                        {
                            if (!m_nameToSD.ContainsKey(resource.Name))
                            {
                                m_nameToSD.Add(resource.Name, resource);
                            }
                        }
                        else
                        {
                            if (!m_nameToLB.ContainsKey(resource.Name))
                            {
                                m_nameToLB.Add(resource.Name, resource);
                            }
                        }
                    }
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Connects an existing Signal To a leg element of an LB behavior element.
        /// </summary>
        /// <param name="signal">The signal that should be connected.</param>
        /// <param name="element">The legs that the signal should be connected to.</param>
        /// <param name="externalElement">The signal data from the excel.</param>
        /// <param name="appCreatedSignal">True if the signal was created by the application. Otherwise
        /// the method will check if this signal is already connected to the leg </param>
        /// <returns>True if the connection was valid</returns>
        private bool ConnectLegSignal(TxPlcSignalBase signal, ITxPlcLogicBehaviorElement element,
            ConnectionMapping externalElement, bool appCreatedSignal)
        {
            // The result starts false and becomes true only after the platform reports the signal
            // as connected to an LB entry or exit, or when the signal is already on this leg; a
            // null signal returns false without any report line.
            bool connected = false;
            if (signal != null)
            {
                TxPlcSignalDataType legType;
                bool isLegalType;
                // The leg's hardware type name is mapped to a signal data type. Example: a leg
                // typed Int gives Int, and a Bool signal is then refused with a type-mismatch
                // warning before anything is connected. A hardware type with no mapping, such as
                // NoHardware, skips this check.
                ConvertStringToSignalDataType(element.HardwareType.ToString(), out legType, out isLegalType);
                if (isLegalType &&
                        signal.DataType != legType)
                {
                    String errorDesc = m_reportLog.FormatMessage(CApReportStrings.typeMismatch, "", externalElement.ResourceName + "_" + element.Name, signal.Name, "", "", "", "");
                    m_reportLog.InsertMessage(errorDesc, CApReportLog.ReportType.WARNING);
                    return connected;
                }

                // Only signals that existed before the run take this check, since a signal just
                // made by CreateLegSignal cannot already be on the leg. A signal found in the
                // leg's ConnectedSignals counts as success with a warning and is not connected
                // again.
                if (!appCreatedSignal)
                {
                    // We need to check if the signal already connected to the resource
                    bool isAlreadyConnected = false;
                    TxPlcSignalBase[] resourceSignals = null;

                    if ((element) is TxPlcLogicBehaviorEntry)
                    {
                        resourceSignals = ((element) as TxPlcLogicBehaviorEntry).ConnectedSignals;
                    }
                    else if ((element) is TxPlcLogicBehaviorExit)
                    {
                        resourceSignals = ((element) as TxPlcLogicBehaviorExit).ConnectedSignals;
                    }

                    if(resourceSignals != null)
                    {
                        foreach (TxPlcSignalBase resourceSignal in resourceSignals)
                        {
                            if (signal == resourceSignal)
                            {
                                isAlreadyConnected = true;
                                break;
                            }
                        }
                    }

                    if (isAlreadyConnected)
                    {
                        String errorDesc = m_reportLog.FormatMessage(CApReportStrings.signalAlreadyOkConnected, "", externalElement.ResourceName + "_" + externalElement.PinName, signal.Name, "", "", "", "");
                        m_reportLog.InsertMessage(errorDesc, CApReportLog.ReportType.WARNING);
                        connected = true;
                        return connected;
                    }
                }

                // An entry with real hardware accepts only one signal, so an already connected one
                // refuses the request. An entry with NoHardware skips that test and ConnectSignal
                // is tried anyway; success is judged by IsConnectedToLBEntry afterwards, and any
                // exception counts as failure.
                if ((element) is TxPlcLogicBehaviorEntry)
                {
                    if (element.HardwareType != TxPlcHardwareType.NoHardware &&
                        (element as TxPlcLogicBehaviorEntry).IsConnected)
                    {
                        String errorDesc = m_reportLog.FormatMessage(CApReportStrings.thereIsconnectedSignalToLeg, externalElement.ResourceName + "_" + element.Name, "", "", "", "", "", "");
                        m_reportLog.InsertMessage(errorDesc, CApReportLog.ReportType.WARNING);
                        connected = false;
                    }
                    else
                    {
                        try
                        {
                            ((ITxPlcLogicBehaviorEntry)element).ConnectSignal(signal);
                            if (signal.IsConnectedToLBEntry)
                            {
                                connected = true;
                            }
                        }
                        catch
                        {
                            connected = false;
                        }
                    }
                }
                else if ((element) is TxPlcLogicBehaviorExit)
                {
                    // For exits the test is on the signal rather than the leg: a signal already
                    // connected to any LB exit is refused. Unlike the entry branch, an exception
                    // from ConnectSignal here is not caught and propagates to the callers.
                    if (signal.IsConnectedToLBExit == false)
                    {
                        ((ITxPlcLogicBehaviorExit)element).ConnectSignal(signal);
                        if (signal.IsConnectedToLBExit)
                        {
                            connected = true;
                        }
                    }
                    else
                    {
                        String errorDesc = m_reportLog.FormatMessage(CApReportStrings.signalIsConnectedToexit, "", "", signal.Name, "", "", "", "");
                        m_reportLog.InsertMessage(errorDesc, CApReportLog.ReportType.WARNING);
                        connected = false;
                    }
                }
            }
            return connected;
        }

        /// <summary>
        /// Create a given signal and sets its attributes.
        /// </summary>
        /// <param name="signalName">The name of the signal</param>
        /// <param name="element">The leg (entry or exit) from the LB that the signal will be connected to</param>
        /// <param name="signal">Output the created signal. This can be valid signal even the method returns false (for instance 
        /// when a non valid signal leg is defined).</param>
        /// <param name="externalElment">The signal data from the excel.</param>
        /// <returns>True if the signal has been connected to the leg. False otherwise.</returns>
        private bool CreateLegSignal(String signalName, ITxPlcLogicBehaviorElement element, out ITxPlcSignal signal, ConnectionMapping externalElment)
        {
            // A signal is only created when none with this name, and with the row's type unless
            // the row is untyped, is already connected to the leg; if one is, nothing is made and
            // false comes back with that signal in the out parameter. A row typed ILLEGAL matches
            // neither branch below, so nothing is created and false is returned.
            bool isConnected = false;
            SignalType signalType = externalElment.SignalType;
            signal = GetSignalByName(signalName, signalType, element);

            if (signal == null)
            {
                // An entry is an "input" signal which means it connected to an output signal inside of the LB
                // So the connection behind the scene is signal->entry (the arrow directs to the entry)
                if (signalType == SignalType.OUTPUT ||
                    (signalType == SignalType.UNDEFINED &&
                    element is ITxPlcLogicBehaviorEntry))
                {
                   // Output signal for an OUTPUT row, or for an untyped row on an entry. The
                   // creation data is filled from the row before CreatePlcOutputSignal is called,
                   // and the input branch further down repeats the same steps with input types.
                   TxPlcOutputSignalCreationData signalCreationData = new TxPlcOutputSignalCreationData(signalName);

                    TxPlcSignalDataType signalDataType;
                    bool isLegalType;
                    // The data type comes from the leg's hardware type; for an unmapped hardware
                    // type the creation data keeps its own default, the signal is still created,
                    // and it is then reported as an illegal leg type and left unconnected.
                    ConvertStringToSignalDataType(element.HardwareType.ToString(), out signalDataType, out isLegalType);

                    if (isLegalType)
                    {
                        signalCreationData.DataType = signalDataType;
                    }

                    // An address such as 3.2 on a non-Bool leg is not set and only flagged for a
                    // warning after creation, while 3.0 passes because the refusal needs a bit
                    // above zero. An address whose word is below zero, as for a no-address string,
                    // is left unset, and an unparsable string is dropped with no warning.
                    bool illegalAddress = false;

                    if (externalElment.Address != null)
                    {
                        TxPlcSignalAddress address = GetValidSignalAddressFromString(externalElment.Address);
                        if (address != null)
                        {
                            int wordAddress = -1;
                            int bitAddress = -1;
                            address.GetAddress(out wordAddress, out bitAddress);
                            if (wordAddress >= 0)
                            {
                                if (bitAddress > 0 && signalCreationData.DataType != TxPlcSignalDataType.Bool)
                                {
                                    illegalAddress = true;
                                }
                                else
                                {
                                    signalCreationData.Address = address;
                                }
                            }
                        }
                    }

                    // The external connection text is copied only when that feature is available;
                    // a null cell leaves the creation data unchanged.
                    if (CApSignalGeneralUtils.ExternalConnectionAvailability)
                    {
                        if (externalElment.ExternalConnection != null)
                        {
                            signalCreationData.ExternalConnection = externalElment.ExternalConnection;
                        }
                    }

                    if (externalElment.Comment != null)
                    {
                        signalCreationData.Comment = externalElment.Comment;
                    }

                    if (CApSignalGeneralUtils.PlcResourceAvailability &&
                        externalElment.PlcResourceName != null)
                    {
                        ITxObject plcResource = null;
                        TxObjectList plcResources = m_plcResourceManager.GetPlcResourcesByName(externalElment.PlcResourceName);
                        if ((plcResources != null) && (plcResources.Count > 0))
                        {
                            plcResource = plcResources[0];
                        }
                    }

                    TxPlcProgram program = TxApplication.ActiveDocument.PlcProgramRoot.CurrentPlcProgram;

                    TxPlcOutputSignal createdTxSignal = program.CreatePlcOutputSignal(signalCreationData);

                    if (createdTxSignal != null)
                    {
                        // The new signal starts inactive; it is made active again only when it
                        // carries a non-empty external connection off the Tc platform, or, on the
                        // Tc platform, when the named PLC resource is found.
                        createdTxSignal.Active = false;

                        // Everything below, including connecting the leg and recording the name,
                        // happens only for a leg type that maps to a signal data type.
                        if (isLegalType)
                        {
                            // If there is exernal connection, 
                            // set the signal to active in order to write this new external connection to the suite.
                            if (!createdTxSignal.ExternalConnection.Equals("") && TxTcUtilities.IsTcAnyPlatform == false)
                            {
                                createdTxSignal.Active = true;
                            }

                            if (illegalAddress)
                            {
                                String errorDesc = m_reportLog.FormatMessage(CApReportStrings.signalAddressCanNotBeSet, "", "", externalElment.SignalName, "", externalElment.Address, "", "");
                                m_reportLog.InsertMessage(errorDesc, CApReportLog.ReportType.WARNING);
                            }

                            if (CApSignalGeneralUtils.PlcResourceAvailability)
                            {
                                if (externalElment.PlcResourceName != null)
                                {
                                    ITxObject plcResource = null;
                                    // Only the first PLC resource returned for the name is used.
                                    // When none is found, PlcResource is still assigned, with
                                    // null, because the assignment sits outside the lookup check.
                                    TxObjectList plcResources = m_plcResourceManager.GetPlcResourcesByName(externalElment.PlcResourceName);
                                    if (plcResources != null && plcResources.Count > 0)
                                    {
                                        plcResource = plcResources[0];
                                        if (TxTcUtilities.IsTcAnyPlatform)
                                        {
                                            createdTxSignal.Active = true;
                                        }
                                    }

                                    createdTxSignal.PlcResource = plcResource as ITxTcPlcResource;
                                }
                            }

                            // Recording the new signal lets later rows with the same name reuse
                            // it. Add does not collide, because CreateAndConnectLegSignal only
                            // reaches this method when the name is in neither signal table.
                            m_nameToOutputSignal.Add(signalName, createdTxSignal);
                            signal = createdTxSignal;
                            isConnected = ConnectLegSignal(createdTxSignal, element, externalElment, true);
                        }
                        else
                        {
                            // With an unmapped leg type the created signal stays in the program
                            // but is neither recorded nor connected, and the out parameter keeps
                            // the null from GetSignalByName, so the caller reports that the signal
                            // could not be created.
                            String errorDesc = m_reportLog.FormatMessage(CApReportStrings.ilegalLegType, "", element.Name, "", "", "", "", "");
                            m_reportLog.InsertMessage(errorDesc, CApReportLog.ReportType.WARNING);

                            if (illegalAddress)
                            {
                                errorDesc = m_reportLog.FormatMessage(CApReportStrings.signalAddressCanNotBeSet, "", "", externalElment.SignalName, "", externalElment.Address, "", "");
                                m_reportLog.InsertMessage(errorDesc, CApReportLog.ReportType.WARNING);
                            }
                        }
                    }
                }
                else if (signalType == SignalType.INPUT ||
                    (signalType == SignalType.UNDEFINED &&
                    element is ITxPlcLogicBehaviorExit))
                {
                    // Mirror of the output branch for INPUT rows and untyped rows on an exit;
                    // address, external connection, comment, PLC resource and activation follow
                    // the same rules, and the new signal goes into the input table.
                    TxPlcInputSignalCreationData signalCreationData = new TxPlcInputSignalCreationData(signalName);

                    TxPlcSignalDataType signalDataType;
                    bool isLegalType;
                    ConvertStringToSignalDataType(element.HardwareType.ToString(), out signalDataType, out isLegalType);

                    if (isLegalType)
                    {
                        signalCreationData.DataType = signalDataType;
                    }

                    bool illegalAddress = false;

                    if (externalElment.Address != null)
                    {
                        TxPlcSignalAddress address = GetValidSignalAddressFromString(externalElment.Address);
                        if (address != null)
                        {
                            int wordAddress = -1;
                            int bitAddress = -1;
                            address.GetAddress(out wordAddress, out bitAddress);
                            if (wordAddress >= 0)
                            {
                                if (bitAddress > 0 && signalCreationData.DataType != TxPlcSignalDataType.Bool)
                                {
                                    illegalAddress = true;
                                }
                                else
                                {
                                    signalCreationData.Address = address;
                                }
                            }
                        }
                    }

                    if (CApSignalGeneralUtils.ExternalConnectionAvailability)
                    {
                        if (externalElment.ExternalConnection != null)
                        {
                            signalCreationData.ExternalConnection = externalElment.ExternalConnection;
                        }
                    }

                    if (externalElment.Comment != null)
                    {
                        signalCreationData.Comment = externalElment.Comment;
                    }

                    if (CApSignalGeneralUtils.PlcResourceAvailability &&
                        externalElment.PlcResourceName != null)
                    {
                        ITxObject plcResource = null;
                        TxObjectList plcResources = m_plcResourceManager.GetPlcResourcesByName(externalElment.PlcResourceName);
                        if ((plcResources != null) && (plcResources.Count > 0))
                        {
                            plcResource = plcResources[0];
                        }
                    }

                    TxPlcProgram program = TxApplication.ActiveDocument.PlcProgramRoot.CurrentPlcProgram;

                    TxPlcInputSignal createdTxSignal = program.CreatePlcInputSignal(signalCreationData);

                    if (createdTxSignal != null)
                    {

                        createdTxSignal.Active = false;
                        if (isLegalType)
                        {
                            // If there is exernal connection, 
                            // set the signal to active in order to write this new external connection to the suite.
                            if (! createdTxSignal.ExternalConnection.Equals("") && TxTcUtilities.IsTcAnyPlatform == false)
                            {
                                createdTxSignal.Active = true;
                            }

                            if (illegalAddress)
                            {
                                String errorDesc = m_reportLog.FormatMessage(CApReportStrings.signalAddressCanNotBeSet, "", "", externalElment.SignalName, "", externalElment.Address, "", "");
                                m_reportLog.InsertMessage(errorDesc, CApReportLog.ReportType.WARNING);
                            }

                            if (CApSignalGeneralUtils.PlcResourceAvailability)
                            {
                                if (externalElment.PlcResourceName != null)
                                {
                                    ITxObject plcResource = null;
                                    TxObjectList plcResources = m_plcResourceManager.GetPlcResourcesByName(externalElment.PlcResourceName);
                                    if (plcResources != null && plcResources.Count > 0)
                                    {
                                        plcResource = plcResources[0];
                                        if (TxTcUtilities.IsTcAnyPlatform)
                                        {
                                            createdTxSignal.Active = true;
                                        }
                                    }

                                    createdTxSignal.PlcResource = plcResource as ITxTcPlcResource;
                                }
                            }
                            m_nameToInputSignal.Add(signalName, createdTxSignal);
                            signal = createdTxSignal;
                            isConnected = ConnectLegSignal(createdTxSignal, element, externalElment, true);
                        }
                        else
                        {
                            String errorDesc = m_reportLog.FormatMessage(CApReportStrings.ilegalLegType, "", element.Name, "", "", "", "", "");
                            m_reportLog.InsertMessage(errorDesc, CApReportLog.ReportType.WARNING);

                            if (illegalAddress)
                            {
                                errorDesc = m_reportLog.FormatMessage(CApReportStrings.signalAddressCanNotBeSet, "", "", externalElment.SignalName, "", externalElment.Address, "", "");
                                m_reportLog.InsertMessage(errorDesc, CApReportLog.ReportType.WARNING);
                            }
                        }
                    }
                }
            }
            // Only ConnectLegSignal can make this true; an existing matching signal on the leg, an
            // unmapped leg type and a failed connection all return false, and the out parameter
            // lets the caller tell them apart.
            return isConnected;
        }

        /// <summary>
        /// Create external signals and connect them to LB behavior elements.
        /// </summary>
        /// <param name="logicBehaviorResource">The resource that should contains the leg element</param>
        /// <param name="externalElement">The signal data from the excel.</param>
        private void CreateAndConnectSignals(ITxPlcLogicResource logicBehaviorResource, ConnectionMapping externalElement)
        {
            // The pin name is looked up among both the entries and the exits of the resource's
            // logic behavior, by exact case-sensitive name.
            ITxPlcLogicBehaviorElement entry = GetEntryByName(externalElement.PinName, logicBehaviorResource);
            ITxPlcLogicBehaviorElement exit = GetExitByName(externalElement.PinName, logicBehaviorResource);
            // With no leg of that name only a warning is logged, and no signal is created for the
            // row.
            if (entry == null && exit == null)
            {
                String errorDesc = m_reportLog.FormatMessage(CApReportStrings.legIsNotExists, externalElement.ResourceName, externalElement.PinName, externalElement.SignalName, "", "", "", "");
                m_reportLog.InsertMessage(errorDesc, CApReportLog.ReportType.WARNING);
                return;
            }
            
            // A name matching both an entry and an exit is applied to both legs with the same row,
            // entry first. For an untyped row with no existing signal, the entry gets a new output
            // signal that then sits in the output table, so the exit reuses that signal instead of
            // getting an input signal.
            if (entry != null)
            {
                CreateAndConnectLegSignal(entry, externalElement);
            }
            if (exit != null)
            {
                CreateAndConnectLegSignal(exit, externalElement);
            }
        }

        /// <summary>
        /// Create an external signals and connect it to LB behavior leg element.
        /// </summary>
        /// <param name="element">The logic behavior element (entry or exits) that should be connected to the signal</param>
        /// <param name="externalElement">The signal data from the excel.</param>
        private void CreateAndConnectLegSignal(ITxPlcLogicBehaviorElement element, ConnectionMapping externalElement)
        {
            if (element != null)
            {
                ITxPlcSignal signal;
                String errorDesc;
                // Both tables are read by the row's signal name; a missing key gives null from the
                // Hashtable indexer, so either value may be null.
                TxPlcSignalBase newInputSignal = (TxPlcSignalBase)m_nameToInputSignal[externalElement.SignalName];
                TxPlcSignalBase newOutputSignal = (TxPlcSignalBase)m_nameToOutputSignal[externalElement.SignalName];
                TxPlcSignalBase targetNewSignal = null;
                bool foundDifferentType = false;

                // A typed row takes the signal of its own type; if only the other type exists, the
                // row is refused with an error and nothing changes. Example: a row typed INPUT for
                // S1 while the program has only an output S1 stops here. An untyped row prefers
                // the input signal, then the output, and a row typed ILLEGAL also lands in that
                // last branch.
                if (externalElement.SignalType == SignalType.INPUT)
                {
                    if (newInputSignal != null)
                    {
                        targetNewSignal = newInputSignal;
                    }
                    else if (newOutputSignal != null)
                    {
                        foundDifferentType = true;
                    }
                }
                else if (externalElement.SignalType == SignalType.OUTPUT)
                {
                    if (newOutputSignal != null)
                    {
                        targetNewSignal = newOutputSignal;
                    }
                    else if (newInputSignal != null)
                    {
                        foundDifferentType = true;
                    }
                }
                else //SignalType.UNDEFINED
                {
                    if (newInputSignal != null)
                    {
                        targetNewSignal = newInputSignal;
                    }
                    else
                    {
                        targetNewSignal = newOutputSignal;
                    }
                }
                if (foundDifferentType)
                {
                    errorDesc = m_reportLog.FormatMessage(CApReportStrings.foundSignalButWithDifferentType, "", externalElement.ResourceName + "_" + element.Name, externalElement.SignalName, "", "", "", "");
                    m_reportLog.InsertMessage(errorDesc, CApReportLog.ReportType.ERROR);
                    return;
                }
                else if(targetNewSignal != null)
                {
                    // An existing signal is reconfigured from the row before connecting: made
                    // inactive, then given the address, external connection, comment and PLC
                    // resource where the row has them, and reactivated under the same conditions
                    // as a newly created signal. These changes remain even if the connection below
                    // fails.
                    targetNewSignal.Active = false;
                    // If the signal address is illegal, it will be ignored.
                    if (externalElement.Address != null)
                    { 
                        TxPlcSignalAddress address = GetValidSignalAddressFromString(externalElement.Address);
                        if (address != null)
                        {
                            int wordAddress = -1;
                            int bitAddress = -1;
                            address.GetAddress(out wordAddress, out bitAddress);
                            if (wordAddress >= 0)
                            {
                                // Unlike the creation path, a bit address on a non-Bool signal is
                                // warned about right away and the signal keeps its previous
                                // address; a string that does not parse is dropped with no
                                // message.
                                if (bitAddress > 0 && targetNewSignal.DataType != TxPlcSignalDataType.Bool)
                                {
                                    errorDesc = m_reportLog.FormatMessage(CApReportStrings.signalAddressCanNotBeSet, "", "", externalElement.SignalName, "", externalElement.Address, "", "");
                                    m_reportLog.InsertMessage(errorDesc, CApReportLog.ReportType.WARNING);
                                }
                                else
                                {
                                    targetNewSignal.Address = address;
                                }
                            }
                        }
                    }

                    if (CApSignalGeneralUtils.ExternalConnectionAvailability && externalElement.ExternalConnection != null)
                    {
                        targetNewSignal.ExternalConnection = externalElement.ExternalConnection;
                        if (!targetNewSignal.ExternalConnection.Equals("") && TxTcUtilities.IsTcAnyPlatform == false)
                        {
                            targetNewSignal.Active = true;
                        }
                    }

                    if (externalElement.Comment != null)
                    {
                        targetNewSignal.Comment = externalElement.Comment;
                    }

                    if (CApSignalGeneralUtils.PlcResourceAvailability)
                    {
                        if (externalElement.PlcResourceName != null)
                        {
                            ITxObject plcResource = null;
                            TxObjectList plcResources = m_plcResourceManager.GetPlcResourcesByName(externalElement.PlcResourceName);
                            if (plcResources != null && plcResources.Count > 0)
                            {
                                plcResource = plcResources[0];
                                if (TxTcUtilities.IsTcAnyPlatform)
                                {
                                    targetNewSignal.Active = true;
                                }
                            }

                            targetNewSignal.PlcResource = plcResource as ITxTcPlcResource;
                        }
                    }

                    // Passing false makes ConnectLegSignal first check whether the signal is
                    // already on this leg, which it reports as success.
                    if (ConnectLegSignal(targetNewSignal, element, externalElement, false))
                    {
                        // A second successful row for the same resource and pin logs a
                        // duplicated-leg warning and removes the recorded entry instead of keeping
                        // either signal name; the connected message is still written.
                        if (m_legToSignal.ContainsKey(externalElement.ResourceName + externalElement.PinName))
                        {
                            errorDesc = m_reportLog.FormatMessage(CApReportStrings.duplicatedLegDetected, externalElement.ResourceName + "_" + element.Name, "", "", "", "", "", "");
                            m_reportLog.InsertMessage(errorDesc, CApReportLog.ReportType.WARNING);
                            m_legToSignal.Remove(externalElement.ResourceName + externalElement.PinName);
                        }
                        else
                        {
                            m_legToSignal.Add(externalElement.ResourceName + externalElement.PinName, targetNewSignal.Name);
                        }
                        errorDesc = m_reportLog.FormatMessage(CApReportStrings.signalWasConnected, "", externalElement.ResourceName + "_" + element.Name, externalElement.SignalName, "", "", "", "");
                        m_reportLog.InsertMessage(errorDesc, CApReportLog.ReportType.CONNECT_SUCCESEDED);
                    }
                    else
                    {
                        errorDesc = m_reportLog.FormatMessage(CApReportStrings.signalCanotBeConnected, "", externalElement.ResourceName + "_" + element.Name, externalElement.SignalName, "", "", "", "");
                        m_reportLog.InsertMessage(errorDesc, CApReportLog.ReportType.ERROR);
                    }

                }
                else if (CreateLegSignal(externalElement.SignalName, element, out signal, externalElement))
                {
                    // The signal was created and connected; the first signal recorded for a leg
                    // key is kept, with no duplicate warning on this path.
                    if (!m_legToSignal.ContainsKey(externalElement.ResourceName + externalElement.PinName))
                    {
                        m_legToSignal.Add(externalElement.ResourceName + externalElement.PinName, signal.Name);
                    }
                    errorDesc = m_reportLog.FormatMessage(CApReportStrings.signalWasCreated, "", "", externalElement.SignalName, "", "", "", "");
                    m_reportLog.InsertMessage(errorDesc, CApReportLog.ReportType.CREATE_SUCCESEDED);
                    errorDesc = m_reportLog.FormatMessage(CApReportStrings.signalWasConnected, "", externalElement.ResourceName + "_" + externalElement.PinName, externalElement.SignalName, "", "", "", "");
                    m_reportLog.InsertMessage(errorDesc, CApReportLog.ReportType.CONNECT_SUCCESEDED);
                }
                else
                {
                    // A non-null signal means one was found on the leg or created without being
                    // connected, and both are reported as created but not connected. A null signal
                    // means nothing was created, as for an ILLEGAL row or an unmapped leg type.
                    if (signal != null)
                    {
                        errorDesc = m_reportLog.FormatMessage(CApReportStrings.signalWasCreated, "", "", externalElement.SignalName, "", "", "", "");
                        m_reportLog.InsertMessage(errorDesc, CApReportLog.ReportType.CREATE_SUCCESEDED);
                        errorDesc = m_reportLog.FormatMessage(CApReportStrings.signalCanotBeConnected, "", externalElement.ResourceName + "_" + externalElement.PinName, externalElement.SignalName, "", "", "", "");
                        m_reportLog.InsertMessage(errorDesc, CApReportLog.ReportType.ERROR);
                    }
                    else
                    {

                        errorDesc = m_reportLog.FormatMessage(CApReportStrings.signalCanNotBeCreated, "", "", externalElement.SignalName, "", "", "", "");
                        m_reportLog.InsertMessage(errorDesc, CApReportLog.ReportType.ERROR);
                    }
                }
            }
        }


        /// <summary>
        /// Get the entry with the given name that is contained in a given LB
        /// </summary>
        /// <param name="entryName">The name of the entry</param>
        /// <param name="lb">The LB that should contains the entry</param>
        /// <returns>The entry with the given name from the given LB</returns>
        private ITxPlcLogicBehaviorEntry GetEntryByName(String entryName, ITxPlcLogicResource lb)
        {
            // Linear search by exact name; with several entries of the same name the first in
            // Entries wins. A null resource gives null, but LogicBehavior itself is not checked,
            // so this relies on the tables holding only resources that had one at Initialize.
            if (lb != null)
            {
                foreach (ITxPlcLogicBehaviorEntry entry in lb.LogicBehavior.Entries)
                {
                    if (entry.Name == entryName)
                    {
                        return entry;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Get the exit with the given name that is contained in a given LB
        /// </summary>
        /// <param name="exitName">The name of the exit</param>
        /// <param name="lb">The LB that should contains the exit</param>
        /// <returns>The exit with the given name from the given LB</returns>
        private ITxPlcLogicBehaviorExit GetExitByName(String exitName, ITxPlcLogicResource lb)
        {
            if (lb != null)
            {
                foreach (ITxPlcLogicBehaviorExit exit in lb.LogicBehavior.Exits)
                {
                    if (exit.Name == exitName)
                    {
                        return exit;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Gets a PlC Signal with the given name and type that is connected to a LB behavior elements
        /// </summary>
        /// <param name="signalName">The name of the signal</param>
        /// <param name="signalType">The type of the signal defined as input/output signal</param>
        /// <param name="element">The element that the signal is connected to</param>
        /// <returns></returns>
        private ITxPlcSignal GetSignalByName(String signalName, SignalType signalType, ITxPlcLogicBehaviorElement element)
        {
            // Exits are searched before entries. A name match counts only if the row is untyped or
            // the signal's own type equals the row's type, so a row typed OUTPUT ignores an input
            // signal of that name on the leg.
            if (element != null)
            {
                if (element is ITxPlcLogicBehaviorExit)
                {
                    ITxPlcLogicBehaviorExit exit = element as ITxPlcLogicBehaviorExit;
                    if (exit != null)
                    {
                        foreach (ITxPlcSignal signal in exit.ConnectedSignals)
                        {
                            if (signal.Name == signalName)
                            {
                                if (signalType == SignalType.UNDEFINED ||
                                    getSignalType(signal) == signalType)
                                {
                                    return signal;
                                }
                            }
                        }
                    }
                    
                }
                if (element is ITxPlcLogicBehaviorEntry)
                {
                    ITxPlcLogicBehaviorEntry entry = element as ITxPlcLogicBehaviorEntry;
                    if (entry != null)
                    {
                        foreach (ITxPlcSignal signal in entry.ConnectedSignals)
                        {
                            if (signal.Name == signalName)
                            {
                                if (signalType == SignalType.UNDEFINED ||
                                    getSignalType(signal) == signalType)
                                {
                                    return signal;
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Converts a string that represent the data type of a signal to a format signals data type
        /// </summary>
        /// <param name="typeStr">A string that represents the data type</param>
        /// <param name="type">The type object that will be output</param>
        /// <param name="isLegalType">True when the given typeStr is defined in enum</param>
        private void ConvertStringToSignalDataType(String typeStr, out TxPlcSignalDataType type, out bool isLegalType)
        {
            // Matching ignores surrounding spaces and case, so the hardware name Dint becomes
            // DINT. Any other name, for example NoHardware giving NOHARDWARE, sets isLegalType
            // false and leaves type as Bool; callers read type only when isLegalType is true.
            String normalizedType = typeStr.Trim().ToUpper();
            type = TxPlcSignalDataType.Bool;
            isLegalType = true;
            switch (normalizedType)
            {
                case "BOOL":
                    type = TxPlcSignalDataType.Bool;
                    break;
                case "BYTE":
                    type = TxPlcSignalDataType.Byte;
                    break;
                case "DINT":
                    type = TxPlcSignalDataType.Dint;
                    break;
                case "DWORD":
                    type = TxPlcSignalDataType.Dword;
                    break;
                case "INT":
                    type = TxPlcSignalDataType.Int;
                    break;
                case "REAL":
                    type = TxPlcSignalDataType.Real;
                    break;
                case "WORD":
                    type = TxPlcSignalDataType.Word;
                    break;
                default:
                    isLegalType = false;
                    break;
            }
        }

                 
        /// <summary>
        /// This method wrtie the read warings to log
        /// </summary>
        /// <param name="errors">A list with the errors</param>
        /// <returns></returns>
        private void WriteWarningDataToLog(List<CApExcelReader.MappingError> errors)
        {
            // Turns reader errors into report lines. Invalid rows are shown field by field with
            // placeholders: Missing for an empty name or null cell, None for a blank optional
            // cell, Illegal for a bad type or address. The seven FormatMessage arguments are
            // resource, pin, signal, type, address, external connection or PLC resource, and
            // comment, in that order.
            String resourceStr;
            String pinStr;
            String signalStr;
            String signalTypeStr;
            String addressStr;
            // These two start as null because each is filled only under its feature flag; only the
            // one matching the chosen message format is passed, so with both features off the
            // external connection argument is null.
            String externalConnectionStr = null;
            String commentStr;
            String errorDesc;
            String plcResourceStr = null;

            if (errors != null)
            {
                foreach (CApExcelReader.MappingError error in errors)
                {
                    // Data holds a ConnectionMapping for InvalidRow errors and the column name
                    // string for header errors, so the cast to use depends on Type.
                    if (error.Type == CApExcelReader.MappingError.eType.InvalidRow)
                    {
                        ConnectionMapping externalElement = error.Data as ConnectionMapping;

                        if (externalElement.ResourceName == "")
                        {
                            resourceStr = "Missing";
                        }
                        else
                        {
                            resourceStr = externalElement.ResourceName;
                        }

                        if (externalElement.PinName == "")
                        {
                            pinStr = "Missing";
                        }
                        else
                        {
                            pinStr = externalElement.PinName;
                        }


                        if (externalElement.SignalName == "")
                        {
                            signalStr = "Missing";
                        }
                        else
                        {
                            signalStr = externalElement.SignalName;
                        }
                        // UNDEFINED prints as an empty type, since a row may leave the type open;
                        // INPUT and OUTPUT print their enum names.
                        if (externalElement.SignalType == SignalType.ILLEGAL)
                        {
                            signalTypeStr = "Illegal";
                        }
                        else if (externalElement.SignalType == SignalType.UNDEFINED)
                        {
                            signalTypeStr = "";
                        }
                        else
                        {
                            signalTypeStr = externalElement.SignalType.ToString();
                        }
                        // Example: a null address shows Missing, a cell parsed to an address whose
                        // word is below zero shows No Address, 1.5 shows as written, and 1.9 shows
                        // Illegal because the bit must be from 0 to 7.
                        if (externalElement.Address == null)
                        {
                            addressStr = "Missing";
                        }
                        else
                        {
                            Boolean isNoAddress = false;
                            if (IsValidSignalAddress(externalElement.Address, out isNoAddress))
                            {
                                if (isNoAddress)
                                {
                                    addressStr = "No Address";
                                }
                                else
                                {
                                    addressStr = externalElement.Address;
                                }
                            }
                            else
                            {
                                addressStr = "Illegal";
                            }
                        }

                        // Same Missing and None scheme as the comment and PLC resource columns,
                        // used only when external connections are available.
                        if (CApSignalGeneralUtils.ExternalConnectionAvailability)
                        {
                            if (externalElement.ExternalConnection == null)
                            {
                                externalConnectionStr = "Missing";
                            }
                            else if (externalElement.ExternalConnection.Length == 0)
                            {
                                externalConnectionStr = "None";
                            }
                            else
                            {
                                externalConnectionStr = externalElement.ExternalConnection;
                            }
                        }

                        if (externalElement.Comment == null)
                        {
                            commentStr = "Missing";
                        }
                        else if (externalElement.Comment.Length == 0)
                        {
                            commentStr = "None";
                        }
                        else
                        {
                            commentStr = externalElement.Comment;
                        }

                        if (CApSignalGeneralUtils.PlcResourceAvailability)
                        {
                            if (externalElement.PlcResourceName == null)
                            {
                                plcResourceStr = "Missing";
                            }
                            else if (externalElement.PlcResourceName.Length == 0)
                            {
                                plcResourceStr = "None";
                            }
                            else
                            {
                                plcResourceStr = externalElement.PlcResourceName;
                            }
                        }
                        // With PLC resources available the TC message format is used, carrying the
                        // PLC resource in the slot where the other format carries the external
                        // connection.
                        if (CApSignalGeneralUtils.PlcResourceAvailability)
                        {
                            errorDesc = m_reportLog.FormatMessage(CApReportStrings.incorrectFormatWithSignalTypeTC, resourceStr, pinStr, signalStr, signalTypeStr, addressStr, plcResourceStr, commentStr);
                        }
                        else
                        {
                            errorDesc = m_reportLog.FormatMessage(CApReportStrings.incorrectFormatWithSignalType, resourceStr, pinStr, signalStr, signalTypeStr, addressStr, externalConnectionStr, commentStr);
                        }
                        m_reportLog.InsertMessage(errorDesc, CApReportLog.ReportType.ERROR);
                    }
                    else // In Missing/duplicated needs to find out what is missing
                    {
                        // Header errors are reported with the column name from Data; any other
                        // error type yields no report line.
                        errorDesc = null;

                        switch (error.Type)
                        {
                            case CApExcelReader.MappingError.eType.MissingHeader:
                                 errorDesc = string.Format(CApReportStrings.mandatoryColumnMissing, (error.Data as string));
                                 break;
                            case CApExcelReader.MappingError.eType.DuplicatedHeader:
                                errorDesc = string.Format(CApReportStrings.columnDuplicated, (error.Data as string));
                                break;
                            default:
                                break;
                        }
                        if (errorDesc != null)
                        {
                            m_reportLog.InsertMessage(errorDesc, CApReportLog.ReportType.ERROR); 
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Return the signal type of a PlcSignal
        /// </summary>
        /// <param name="signal">The PlcSigmal</param>
        /// <returns>The type of the signal (input, output or illegal)</returns>
        private SignalType getSignalType(ITxPlcSignal signal)
        {
            // Input is tested first, so an object implementing both interfaces counts as INPUT;
            // one implementing neither is ILLEGAL and is left out of the signal tables.
            SignalType type = SignalType.ILLEGAL;

            if (signal is ITxPlcInputSignal)
            {
                return SignalType.INPUT;
            }
            if (signal is ITxPlcOutputSignal)
            {
                return SignalType.OUTPUT;
            }

            return type;
        }

        /// <summary>
        /// Check if a given String can be translated to a valid PLCAddress
        /// </summary>
        /// <param name="addressStr">The String that contains the definition of the address</param>
        /// <param name="isNoAddress">True if the word is a string that means no address is available
        /// e.g.: "No Address", "" </param>
        /// <returns>True if the given String is a valid PLC address</returns>
        internal static Boolean IsValidSignalAddress(String addressStr, out Boolean isNoAddress)
        {
            // Valid means the string parses as an address or is a no-address string; isNoAddress
            // is true only for a valid string whose parsed word is below zero. A null string gives
            // false for both.
            Boolean valid = false;
            isNoAddress = false;
            if (addressStr != null)
            {
                TxPlcSignalAddress address = GetValidSignalAddressFromString(addressStr);
                if (address != null)
                {
                    valid = true;
                    int word = -1;
                    int bit = -1;
                    address.GetAddress(out word, out bit);
                    if (word < 0)
                    {
                        isNoAddress = true;
                    }

                }

            }
            return valid;
        }

        /// <summary>
        /// Convert the given String to a valid PlcSignalAddress if possible
        /// </summary>
        /// <param name="addressStr">The text that contains the address, e.g: 0, 1.5</param>
        /// <returns>TxPlcSignalAddress object representing the given address string 
        /// or null indicating that the given String is not a valid representation</returns>
        internal static TxPlcSignalAddress GetValidSignalAddressFromString(String addressStr)
        {
            // A no-address string gives an empty TxPlcSignalAddress; otherwise the trimmed text
            // must be word or word.bit, with word from 0 to 65535 and bit from 0 to 7. Examples:
            // 12 gives word 12, 1.5 gives word 1 bit 5, while 1.8, 70000 and 1.2.3 give null.
            TxPlcSignalAddress address = null;
            if (addressStr != null)
            {
                if (IsNoAddressString(addressStr))
                {
                    // empty Address
                    address = new TxPlcSignalAddress();
                }
                else
                {
                    int word = -1;
                    int bit = -1;
                    // int.TryParse accepts a sign, so -1 parses but the range check rejects it; an
                    // empty part, as in 5., fails TryParse and gives null.
                    String[] addressSplittedByDot = addressStr.Trim().Split('.');
                    // Exactly one dot means word and bit, no dot means a word alone, and more dots
                    // fall through, leaving null.
                    if (addressSplittedByDot.Length == 2)
                    {
                        if (int.TryParse(addressSplittedByDot[0], out word) &&
                            int.TryParse(addressSplittedByDot[1], out bit) && word >= 0 && word <= 65535 && bit >= 0 && bit <= 7)
                        {
                            address = new TxPlcSignalAddress(word, bit);

                        }
                    }
                    else if (addressSplittedByDot.Length == 1)
                    {
                        if (int.TryParse(addressSplittedByDot[0], out word) &&
                            word >= 0 && word <= 65535)
                        {
                            address = new TxPlcSignalAddress(word);
                        }
                    }
                }
            }
            return address;
        }

        /// <summary>
        /// Verifies if the input address informs that no address is required
        /// </summary>
        private static Boolean IsNoAddressString(String address)
        {
            // Trimmed text counts as no address when it is empty, equals
            // CApReportStrings.signalNoAddress, or equals No Address, all ignoring case; a null
            // string is not a no-address string.
            Boolean isNoAddress = false;
            if (address != null)
            {
                String addressString = address.Trim();

                if ((addressString.Length == 0)
                   || addressString.Equals(CApReportStrings.signalNoAddress,
                                            StringComparison.InvariantCultureIgnoreCase)
                   || addressString.Equals("No Address",
                                             StringComparison.InvariantCultureIgnoreCase))
                {
                    isNoAddress = true;
                }
            }
            return isNoAddress;

        }
    }
} //Closes the SolroTor namespace
