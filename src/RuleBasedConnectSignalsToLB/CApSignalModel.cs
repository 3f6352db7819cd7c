/*
 * Wraps a controller signal as a bindable model that caches the signal's name, comment, address
 * text, data type, direction, connected exit and resources. Each Update method re-reads one value
 * from the signal and most of them raise PropertyChanged. The pin models toggle IsMatchedToExit
 * and ClearConnectedExit to show pending edits. CApLBInternalPinModel is a base for non-signal
 * connection objects and decides whether one may connect to a given logic block.
 */
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.Plc;
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using EngineeringInternalExtension;

namespace SolroTor.RuleBasedConnectSignalsToLB
{
    public class CApSignalModel : INotifyPropertyChanged, ISignalModel, IConnectionModel
    {
        /// <summary>
        /// Every cached value is read once from the signal. Later changes to the signal show up
        /// only when the matching Update method is called.
        /// </summary>
        public CApSignalModel(TxPlcSignalBase signal)
        {
            Signal = signal;
            UpdateName();
            UpdateComment();
            UpdateAddresString();

            UpdateDataType();
            UpdateSignalType();

            UpdateConnectedExit();

            UpdateSignalId();

            UpdateResources();

            IsMatchedToExit = false;

            FilterInfo = new ConnectionFilterInfo();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public TxPlcSignalBase Signal { get; private set; }

        public string SignalId { get; private set; }
        public string Name { get; set; }
        public TxPlcSignalDataType DataType { get; set; }
        public string DataTypeString { get; private set; }
        public string Comment { get; private set; }
        public string AddressString { get; private set; }

        public SignalType Type { get; set; }

        public ITxPlcLogicBehaviorExit ConnectedExit { get; private set; }
        public bool IsConnectedToExit { get; private set; }
        public bool IsMatchedToExit { get; set; }
        public ConnectionFilterInfo FilterInfo { get; private set; }
        public TxObjectList Resources { get; private set; }

        public void UpdateName()
        {
            Name = Signal.Name;
            NotifyPropertyChanged("Name");
        }

        public void UpdateComment()
        {
            Comment = Signal.Comment;
            NotifyPropertyChanged("Comment");
        }

        public void UpdateAddresString()
        {
            AddressString = GetAddressString();
            NotifyPropertyChanged("AddressString");
        }

        /// <summary>
        /// Example: byte 12, bit 3 on a Bool signal gives "12.3". The same address on any other
        /// type gives "12". A negative byte address, or a Bool signal for which
        /// GetSignalIsInitializedAddress returns true, gives "No Address".
        /// </summary>
        private string GetAddressString()
        {
            string result = "No Address";
            int byteAddress = 0;
            int bitAddress = 0;
            Signal.Address.GetAddress(out byteAddress, out bitAddress);
            if (byteAddress >= 0)
            {
                result = byteAddress.ToString();
                if (Signal.DataType == TxPlcSignalDataType.Bool)
                {
                    bool isInitializedAddress = TxEngineeringDataInternal.GetSignalIsInitializedAddress(Signal);
                    if (isInitializedAddress)
                    {
                        result = "No Address";
                    }
                    else
                    {
                        result += ".";
                        result += bitAddress.ToString();
                    }
                }
            }

            return result;
        }

        public void UpdateDataType()
        {
            DataType = Signal.DataType;
            DataTypeString = CApRBCUtils.ToString(DataType);
            NotifyPropertyChanged("DataTypeString");
        }

        /// <summary>
        /// Anything that is not an input signal is classed as an output.
        /// </summary>
        private void UpdateSignalType()
        {
            if (Signal is ITxPlcInputSignal)
                Type = SignalType.Input;
            else
                Type = SignalType.Output;
        }

        /// <summary>
        /// Reads the live connection from the signal, undoing any earlier ClearConnectedExit.
        /// </summary>
        public void UpdateConnectedExit()
        {
            ConnectedExit = Signal.ConnectedLBExit;
            IsConnectedToExit = ConnectedExit != null;
            NotifyPropertyChanged("IsConnectedToExit");
        }

        /// <summary>
        /// Changes only this model and leaves Signal untouched.
        /// </summary>
        public void ClearConnectedExit()
        {
            ConnectedExit = null;
            IsConnectedToExit = false;
            NotifyPropertyChanged("IsConnectedToExit");
        }

        private void UpdateSignalId()
        {
            SignalId = Signal.Id;
        }

        /// <summary>
        /// If the lookup throws or returns null, an empty list is used, so Resources is never null
        /// after this method.
        /// </summary>
        public void UpdateResources()
        {
            TxObjectList resources = null;
            try
            {
                resources = TxEngineeringDataInternal.GetSignalResources(Signal);
            }
            catch
            {
            }

            if (resources != null)
                this.Resources = resources;
            else
                this.Resources = new TxObjectList(0);
        }
    }

    /// <summary>
    /// Base for connection objects that belong to a logic resource instead of being controller
    /// signals. Subclasses fill in the protected properties.
    /// </summary>
    public abstract class CApLBInternalPinModel : INotifyPropertyChanged, IConnectionModel
    {
        public CApLBInternalPinModel()
        {
            FilterInfo = new ConnectionFilterInfo();
        }

        public string Name { get; protected set; }
        public TxPlcSignalDataType DataType { get; protected set; }
        public string DataTypeString { get; protected set; }
        public string Comment { get; protected set; }
        public ITxPlcLogicResource Resource { get; protected set; }
        public string ResourceName { get; protected set; }
        public ConnectionFilterInfo FilterInfo { get; private set; }

        /// <summary>
        /// True only when the block's resource sits directly inside a logic resource that is the
        /// same object as this pin's Resource. A block nested deeper, or one whose parent is not a
        /// logic resource, yields false.
        /// </summary>
        public bool CanConnectToLB(CApLBModel lb)
        {
            ITxPlcLogicResource lbResource = lb.LB.Resource;

            if (lbResource.Collection is ITxPlcLogicResource lbParentResource && lbParentResource == Resource)
                return true;

            return false;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
