using System.Windows.Forms;
using SolroTor.ExportPLCSIMSignals.Resources;

namespace SolroTor.ExportPLCSIMSignals
{
    internal class CApGeneralUtils
    {
        #region internal data
        /// <summary>
        /// this enumerator stores the different info types which can be exported/imported
        /// </summary>
        internal enum eColumnDataType
        {
            None,

            /// <summary>
            /// mechanic resource name, which is not always the display name
            /// </summary>
            MechanicalName,
            /// <summary>
            /// electrical name which is normally the ladder name
            /// </summary>
            ElectricalName,
            /// <summary>
            /// internal name. may be used for simulation programming purp.
            /// </summary>
            InternalName,
            /// <summary>
            /// function of the signal
            /// </summary>
            Function,
            /// <summary>
            /// hardware type of the signal
            /// </summary>
            HardwareType,
            /// <summary>
            /// address of the signal
            /// </summary>
            Address,
            /// <summary>
            /// comment
            /// </summary>
            Comment,
            /// <summary>
            /// external connection
            /// </summary>
            ExternalConnection,
            /// <summary>
            /// plc connection
            /// </summary>
            PlcConnection,
            /// <summary>
            /// plc resource
            /// </summary>
            PlcResource,
        }
        #endregion internal data
    }
}
