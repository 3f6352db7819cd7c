/*
 * Holds the data of one signal-mapping row: the raw text fields read for it, the robot and PLC
 * signal resolved from them, three info objects, three name-flag values and any notifications
 * raised while processing it. The name, type, address, comment and location setters turn null into
 * an empty string, while the other string setters store exactly what they get. Notifications start
 * as null, and a list is created only by the first AddNotification call. The LogInfo object is
 * built together with the entry and its reference cannot be replaced, so its signal lists are
 * filled in place.
 */
using System;
using System.Collections.Generic;
using Tecnomatix.Engineering;

namespace SolroTor
{
    public class DnPlcSignalMappingEntry
    {
        /// <summary>
        /// Marker Row value for an entry not yet tied to a row; the constructor sets it, so Row
        /// reads -1 until a caller assigns a real row number.
        /// </summary>
        public const int UNINITIALIZED_ROW = -1;

        private string m_type;
        private string m_MechanicalName;
        private string m_ElectricalName;
        private string m_adress;
        private string m_comment;
        private string m_Location;
        private int m_row;
        private string m_externalConnection;
        private string m_plcResourceName;
        private string m_plcConnection;
        private string m_internalName;
        private ITxRobot m_robot;
        /// <summary>
        /// Stays null until AddNotification runs or the Notifications setter assigns a list.
        /// </summary>
        private List<DnPlcSignalMappingEntryNotification> m_notifications;
        private string m_ignored;
        private string m_function;// will contain an eRobotSignalFunction. This member exists to preserve original string, even if an unknown "eRobotSignalFunction".
        private ITxPlcSignal m_signal;

        private RobotSignalFunctionInfo m_robotSignalFunctionInfo;
        private SignalAddressInfo m_signalAddressInfo;
        private SignalDataTypeInfo m_signalDataTypeInfo;
        private eDnMappingEntryMechanicalNameFlags m_mechanicalNameFlags;
        private eDnMappingEntryElectricalNameFlags m_electricalNameFlags;
        private eDnMappingEntryInternalNameFlags m_internalNameFlags;

        /// <summary>
        /// Created with the entry and exposed only through a getter, so all log data for this entry
        /// lands in this one instance.
        /// </summary>
        private DnPlcSignalMappingLogInfo m_logInfo = new DnPlcSignalMappingLogInfo();

        public DnPlcSignalMappingEntry()
        {
            // Only Row gets an explicit start value; every string field starts null and each flag
            // field holds its enum's zero value until set.
            m_row = DnPlcSignalMappingEntry.UNINITIALIZED_ROW;
        }

        /// <summary>
        /// Disable this property from having "null" values.
        /// </summary>
        public string MechanicalName
        {
            get
            {
                return m_MechanicalName;
            }

            // A null input is stored as an empty string, so after any assignment the getter does
            // not return null; before the first assignment the field is still null.
            set
            {
                if (null == value)
                {
                    m_MechanicalName = "";
                }
                else
                {
                    m_MechanicalName = value;
                }
            }
        }//prop

        /// <summary>
        /// Disable this property from having "null" values.
        /// </summary>
        public string ElectricalName
        {
            get
            {
                return m_ElectricalName;
            }

            set
            {
                if (null == value)
                {
                    m_ElectricalName = "";
                }
                else
                {
                    m_ElectricalName = value;
                }
            }
        }//prop

        /// <summary>
        /// Same null-to-empty rule as the name properties, applied to the type text.
        /// </summary>
        public string Type
        {
            get
            {
                return m_type;
            }
            set
            {
                if (null == value)
                {
                    m_type = "";
                }
                else
                {
                    m_type = value;
                }
            }
        }

        /// <summary>
        /// Disable this property from having "null" values.
        /// </summary>
        public string Address
        {
            get
            {
                return m_adress;
            }
            set
            {
                if (null == value)
                {
                    m_adress = "";
                }
                else
                {
                    m_adress = value;
                }
            }
        }

        /// <summary>
        /// Disable this property from having "null" values.
        /// </summary>
        public string Comment
        {
            get
            {
                return m_comment;
            }
            set
            {
                if (null == value)
                {
                    m_comment = "";
                }
                else
                {
                    m_comment = value;
                }
            }
        }

        /// <summary>
        /// Disable this property from having "null" values.
        /// </summary>
        public string Location
        {
            get
            {
                return m_Location;
            }
            set
            {
                if (null == value)
                {
                    m_Location = "";
                }
                else
                {
                    m_Location = value;
                }
            }
        }

        /// <summary>
        /// Plain storage; compare against UNINITIALIZED_ROW to tell whether a row was assigned.
        /// </summary>
        public int Row
        {
            get
            {
                return m_row;
            }
            set
            {
                m_row = value;
            }
        }

        /// <summary>
        /// Unlike the name, type, address, comment and location properties, this and the following
        /// plain string properties keep a null value as given.
        /// </summary>
        public string ExternalConnection
        {
            get
            {
                return m_externalConnection;
            }
            set
            {
                m_externalConnection = value;
            }
        }

        public string PlcResourceName
        {
            get
            {
                return m_plcResourceName;
            }
            set
            {
                m_plcResourceName = value;
            }
        }

        public string PlcConnection
        {
            get
            {
                return m_plcConnection;
            }
            set
            {
                m_plcConnection = value;
            }
        }

        public string InternalName
        {
            get
            {
                return m_internalName;
            }
            set
            {
                m_internalName = value;
            }
        }

        public string Ignored
        {
            get
            {
                return m_ignored;
            }
            set
            {
                m_ignored = value;
            }
        }

        /// <summary>
        /// Will contain an eRobotSignalFunction.
        /// This member exists to preserve original string, even if an
        /// unknown "eRobotSignalFunction".
        /// </summary>
        public string Function
        {
            get
            {
                return m_function;
            }
            set
            {
                m_function = value;
            }
        }

        /// <summary>
        /// Pointer to a signal, if it was found. Might be null.
        /// </summary>
        public ITxPlcSignal Signal
        {
            get
            {
                return m_signal;
            }
            set
            {
                m_signal = value;
            }
        }

        /// <summary>
        /// Pointer to a robot, if it was found. Might be null!
        /// </summary>
        public ITxRobot Robot 
        { 
            get
            {
                return m_robot;
            }
            set
            {
                m_robot = value;
            }
        }

        /// <summary>
        /// Can return null when no notification was ever added; the setter can also replace or
        /// clear the whole list.
        /// </summary>
        public List<DnPlcSignalMappingEntryNotification> Notifications
        {
            get
            {
                return m_notifications;
            }
            set
            {
                m_notifications = value;
            }
        }

        /// <summary>
        /// Appends one new notification per call, creating the list on first use; the same severity
        /// and text given twice yield two entries.
        /// </summary>
        public void AddNotification(DnPlcSignalMappingEntryNotification.eSeverity severity, string text)
        {
            if (null == m_notifications)
            {
                // Starts with room for one item; List grows on later Add calls.
                m_notifications = new List<DnPlcSignalMappingEntryNotification>(1);
            }

            m_notifications.Add(new DnPlcSignalMappingEntryNotification(severity, text));
        }

        /// <summary>
        /// These three info objects are stored as given, with no link kept to the Function, Address
        /// or Type text.
        /// </summary>
        public RobotSignalFunctionInfo RobotSignalFunctionInfo
        {
            get
            {
                return m_robotSignalFunctionInfo;
            }
            set
            {
                m_robotSignalFunctionInfo = value;
            }
        }

        public SignalAddressInfo SignalAddressInfo
        {
            get
            {
                return m_signalAddressInfo;
            }
            set
            {
                m_signalAddressInfo = value;
            }
        }

        public SignalDataTypeInfo SignalDataTypeInfo
        {
            get
            {
                return m_signalDataTypeInfo;
            }
            set
            {
                m_signalDataTypeInfo = value;
            }
        }

        /// <summary>
        /// The three flag properties are plain storage with no checks on the assigned values.
        /// </summary>
        public eDnMappingEntryMechanicalNameFlags MechanicalNameFlags
        {
            get
            {
                return m_mechanicalNameFlags;
            }
            set
            {
                m_mechanicalNameFlags = value;
            }
        }

        public eDnMappingEntryElectricalNameFlags ElectricalNameFlags
        {
            get
            {
                return m_electricalNameFlags;
            }
            set
            {
                m_electricalNameFlags = value;
            }
        }

        public eDnMappingEntryInternalNameFlags InternalNameFlags
        {
            get
            {
                return m_internalNameFlags;
            }
            set
            {
                m_internalNameFlags = value;
            }
        }

        /// <summary>
        /// Read-only reference to the instance made at construction; its lists can be changed
        /// through it, but the object itself cannot be swapped.
        /// </summary>
        public DnPlcSignalMappingLogInfo LogInfo
        {
            get
            {
                return m_logInfo;
            }
        }
    }
}
