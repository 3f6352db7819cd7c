// Stand-in for the host application's internal extension API (EngineeringInternalExtension) and its
// COM model library (EMPMODELLib); not the product's code.
using System.Linq;
using Tecnomatix.Engineering;

namespace EngineeringInternalExtension
{
    public static class TxEngineeringDataInternal
    {
        /// <summary>The sensors of a device; null for an object that is not a device.</summary>
        public static TxObjectList GetDeviceSensors(this ITxObject obj)
        {
            ITxDevice device = obj as ITxDevice;
            return device == null ? null : device.Sensors;
        }

        /// <summary>The signals of the current PLC program that belong to the resource;
        /// null in a study without the PLC aspect.</summary>
        public static TxObjectList GetResourceSignals(this ITxObject obj)
        {
            TxPlcProgramRoot root = TxApplication.ActiveDocument.PlcProgramRootOrNull;
            if (root == null || root.CurrentPlcProgram == null)
            {
                return null;
            }
            TxObjectList signals = root.CurrentPlcProgram.GetAllDescendants(new TxTypeFilter(typeof(TxPlcSignalBase)));
            return new TxObjectList(signals.Where(s => ((TxPlcSignalBase)s).Resource == obj));
        }
    }

    public static class TxViewersManagerEx
    {
        public static void SetActiveViewer(TxViewerControl viewer)
        {
            TxApplication.ViewersManager.ActiveViewer = viewer;
        }
    }
}

namespace EMPMODELLib
{
    /// <summary>A tool prototype of the study's database.</summary>
    public interface EmpToolPrototype
    {
    }
}
