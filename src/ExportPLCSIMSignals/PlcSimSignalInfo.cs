/*
 * Holds one exported signal row as strings, plus a flag telling whether its type and area allow an
 * address.
 */
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.TxCommandParamsWrapper;
using APIOBJLib;
using COMMANDPARAMSLib;
using EngineeringInternalExtension.DataTypes;
using EngineeringInternalExtension;
using EMPMODELLib;
using System.Windows.Controls;

namespace SolroTor.ExportPLCSIMSignals
{
    internal class PlcSimSignalInfo
    {
        internal string Name { get; set; }

        internal string HardwareType { get; set; }

        internal string Address { get; set; }

        internal string Comment { get; set; }

        internal string ExternalConnection { get; set; }

        internal string PlcConnection { get; set; }

        internal string PlcResource { get; set; }

        /// <summary>
        /// False for arrays, unsupported types and data block areas; Address is then left unset.
        /// </summary>
        internal bool ValidHardwareType { get; set; }
    }
}
