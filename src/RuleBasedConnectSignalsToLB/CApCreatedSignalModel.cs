/*
 * Carries a signal's name, data type and signal type with no address, for use both as a signal
 * entry and as a connection target; every value is fixed at construction.
 */
using System;
using Tecnomatix.Engineering;

namespace SolroTor.RuleBasedConnectSignalsToLB
{
    public class CApCreatedSignalModel : ISignalModel, IConnectionModel
    {
        public CApCreatedSignalModel(
            string name,
            TxPlcSignalDataType dataType,
            SignalType type)
        {
            this.Name = name;
            this.DataType = dataType;
            this.DataTypeString = CApRBCUtils.ToString(this.DataType);
            this.Type = type;
            // AddressComparer tests for this same marker, so these models sort after addressed
            // signals when the order is ascending.
            this.AddressString = "No Address";
        }
        public string Name { get; private set; }

        public TxPlcSignalDataType DataType { get; private set; }

        public string DataTypeString { get; private set; }

        public string Comment { get; private set; }

        public SignalType Type { get; private set; }

        public string AddressString { get; private set; }        
    }
}
