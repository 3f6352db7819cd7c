// Stand-in for the host application's command API (Tecnomatix.Engineering); not the product's code.
using System;

namespace Tecnomatix.Engineering
{
    /// <summary>A command that the host can run.</summary>
    public interface ITxCommand
    {
        void Execute(object cmdParams);
    }

    /// <summary>Tells the host whether a command's button is enabled.</summary>
    public interface ITxCommandEnabler
    {
        bool Enable { get; }
    }

    /// <summary>A command the host shows as a button. Texts default to empty; a command
    /// without an enabler is always enabled, one without a licence check is licensed.</summary>
    public abstract class TxButtonCommand : ITxCommand
    {
        public abstract void Execute(object cmdParams);
        public virtual string Name { get { return ""; } }
        public virtual string Category { get { return ""; } }
        public virtual string Bitmap { get { return ""; } }
        public virtual string LargeBitmap { get { return ""; } }
        public virtual string Description { get { return ""; } }
        public virtual string Tooltip { get { return ""; } }
        public virtual ITxCommandEnabler CommandEnabler { get { return null; } }
        public virtual bool Licensed { get { return true; } }
    }

    /// <summary>A command that stays enabled while the host is in a semi-modal mode.</summary>
    public interface ITxSemiModalCommandBehavior
    {
        bool StayEnabledInSemiModalMode { get; }
    }

    /// <summary>The host's licences. The stand-in holds none: every licence is false.</summary>
    public static class TxCommandLicenser
    {
        public static bool CreateDeviceStartSignalLicense { get { return false; } }
        public static bool CreateFlowStartSignalsLicense { get { return false; } }
        public static bool CreateNonsimStartSignalLicense { get { return false; } }
        public static bool CreateRobotStartSignalsLicense { get { return false; } }
        public static bool AddLBToResourceLicense { get { return false; } }
        public static bool AutomaticConnectSignalsToLBLicense { get { return false; } }
        public static bool CopyLBLogicLicense { get { return false; } }
        public static bool CreateDeviceOperationSignalsLicense { get { return false; } }
        public static bool CreateLBPoseActionSensorsLicense { get { return false; } }
        public static bool ImportToLBLicense { get { return false; } }
        public static bool ConnectionMappingLicense { get { return false; } }
        public static bool ModuleEditorLicense { get { return false; } }
        public static bool ImportExportModuleLicense { get { return false; } }
        public static bool NewLogicResourceLicense { get { return false; } }
        public static bool LBEditorLicense { get { return false; } }
        public static bool SignalMonitoringLicense { get { return false; } }
        public static bool DefineAsGenericConceptualConveyorLicense { get { return false; } }
        public static bool ExportPlcSimAdvancedSignalsLicense { get { return false; } }
    }

    /// <summary>An error raised by the host.</summary>
    public class TxException : Exception
    {
        public TxException(string message) : base(message)
        {
        }
    }
}
