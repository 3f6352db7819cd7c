/*
 * Holds one signal connection mapping as plain get/set properties: the resource, category, pin and
 * signal names, the signal type, and the address, external connection, comment and PLC resource
 * name. No property checks or changes the values it is given.
 */
namespace SolroTor
{
    public class ConnectionMapping
    {
        // variables
        private string m_address;
        /// <summary>
        /// Address, ExternalConnection, Comment and PlcResourceName have no initializer, so they
        /// read as null until set, unlike the name fields below.
        /// </summary>
        private string m_externalConnection;
        private string m_comment;
        private string m_plcResourceName;

        /// <summary>
        /// These names start as empty strings, so they are never null unless a caller assigns null.
        /// </summary>
        private string m_resourceName = "";
        private string m_categoryName = "";
        private string m_pinName = "";
        private string m_signalName = "";
        /// <summary>
        /// Starts as UNDEFINED until a signal type is assigned.
        /// </summary>
        private CApConnectionMappingManager.SignalType m_signalType = CApConnectionMappingManager.SignalType.UNDEFINED;

        //ctor
        public ConnectionMapping()
        {
        }

        // properties
        public string ResourceName
        {
            get { return m_resourceName; }
            set { m_resourceName = value; }
        }

        public string CategoryName
        {
            get { return m_categoryName; }
            set { m_categoryName = value; }
        }

        public string PinName
        {
            get { return m_pinName; }
            set { m_pinName = value; }
        }

        public string SignalName
        {
            get { return m_signalName; }
            set { m_signalName = value; }
        }

        public CApConnectionMappingManager.SignalType SignalType
        {
            get { return m_signalType; }
            set { m_signalType = value; }
        }

        public string Address
        {
            get { return m_address; }
            set { m_address = value; }
        }

        public string ExternalConnection
        {
            get { return m_externalConnection; }
            set { m_externalConnection = value; }
        }

        public string Comment
        {
            get { return m_comment; }
            set { m_comment = value; }
        }

        public string PlcResourceName
        {
            get { return m_plcResourceName; }
            set { m_plcResourceName = value; }
        }
    }
}
