// Stand-in for the host application's internal extension API (EngineeringInternalExtension) and its
// COM model library (EMPMODELLib); not the product's code.
using System;
using System.Collections.Generic;
using System.Linq;
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.Plc;

namespace EngineeringInternalExtension
{
    public enum TxTbmModeEnum
    {
        MODE_APPLICATION,
        eTxTbmModeParts,
        PlcMes = eTxTbmModeParts,
        eTxTbmLine,
        TX_SIM = eTxTbmLine,
        ttmeTbmm = eTxTbmLine,
        Line_Simulation = eTxTbmLine,
        TX_TBM_PARTS_MODE_LINE_SIMULATIONS = eTxTbmLine,
        tx_separate_vers = MODE_APPLICATION
    }

    public enum TxPerformanceModeType
    {
        BestPerformance,
        Tree,
        TxPerformanceModeDefault,
        TX_ALL_NO_RESPONSE,
        BatchChanges,
        CreationOfSignals,
        UndoManager,
        TxNoEditingPerformanceMode,
        TxNoUiPerformanceMode
    }


    public partial class TxPerformanceModeEx
    {
        public TxPerformanceModeEx(TxPerformanceModeType type)
        {
            Type = type;
        }

        public TxPerformanceModeType Type { get; private set; }
    }

    /// <summary>Performance modes begin and end; it counts those open.</summary>
    public partial class TxPerformanceModeManager
    {
        public int OpenModes { get; private set; }

        public void BeginMode(TxPerformanceModeEx mode)
        {
            OpenModes++;
            RaiseModeBegin(mode);
        }

        public void EndMode(TxPerformanceModeEx mode)
        {
            OpenModes--;
            RaiseModeEnd(mode);
        }
    }

    public static partial class TxApplicationEx
    {
        private static readonly TxPerformanceModeManager s_performanceModeManager = new TxPerformanceModeManager();

        public static TxPerformanceModeManager PerformanceModeManager()
        {
            return s_performanceModeManager;
        }
    }

    public static class TxAssemblyInfoEx
    {
        /// <summary>Whether the Excel automation library can be loaded.</summary>
        public static bool IsExcelInstalled(bool showMessage, string message)
        {
            try
            {
                System.Reflection.Assembly.Load("Microsoft.Office.Interop.Excel");
                return true;
            }
            catch (System.IO.IOException)
            {
                return false;
            }
        }
    }

    public enum TxLinearUnitEnumEx
    {
        eTxLinearUnitEnumMillimeter,
        eTxLinearUnitEnumCentimeter,
        eTxLinearUnitEnumMeter,
        eTxLinearUnitEnumInch,
        eTxLinearUnitEnumFeet,
        TxLinearUnitEx_Millimeter = eTxLinearUnitEnumMillimeter,
        TxLinearUnitEx_Centimeter = eTxLinearUnitEnumCentimeter,
        TxLinearUnitEx_Meter = eTxLinearUnitEnumMeter,
        TxLinearUnitEx_Inch = eTxLinearUnitEnumInch,
        TxLinearUnitEx_Foot = eTxLinearUnitEnumFeet,
        eTxLinearUnitEnumDecimeter,
        eTxLinearUnitEnumMicron,
        eTxLinearUnitEnumYard,
        TxLinearUnitEnum_Millimeters = eTxLinearUnitEnumMillimeter,
        TxLinearUnitEnum_Centimeters = eTxLinearUnitEnumCentimeter,
        TxLinearUnitEnum_Meters = eTxLinearUnitEnumMeter,
        TxLinearUnitEnum_Decimeters = eTxLinearUnitEnumDecimeter,
        TxLinearUnitEnum_Microns = eTxLinearUnitEnumMicron,
        TxGeneralLinearUnit_Millimeters = eTxLinearUnitEnumMillimeter,
        TxGeneralLinearUnit_Meters = eTxLinearUnitEnumMeter,
        TxGeneralLinearUnit_Inches = eTxLinearUnitEnumInch,
        TxGeneralLinearUnit_Feet = eTxLinearUnitEnumFeet,
        TxGeneralLinearUnit_Yard = eTxLinearUnitEnumYard,
        Millimeter = eTxLinearUnitEnumMillimeter,
        Meter = eTxLinearUnitEnumMeter,
        Inch = eTxLinearUnitEnumInch,
        Foot = eTxLinearUnitEnumFeet,
        Micron = eTxLinearUnitEnumMicron
    }

    public enum TxAngularUnitEnumEx
    {
        eTxAngularUnitEnumDegree,
        eTxAngularUnitEnumRadian,
        TxAngularUnitEx_Degree = eTxAngularUnitEnumDegree,
        TxAngularUnitEx_Radian = eTxAngularUnitEnumRadian,
        TxAngularUnitEnum_Degrees = eTxAngularUnitEnumDegree,
        TxAngularUnitEnum_Radians = eTxAngularUnitEnumRadian,
        TxGeneralAngularUnit_Degrees = eTxAngularUnitEnumDegree,
        TxGeneralAngularUnit_Radians = eTxAngularUnitEnumRadian,
        Degree = eTxAngularUnitEnumDegree,
        Radian = eTxAngularUnitEnumRadian
    }

    /// <summary>The do-not-show-again answers; the stand-in keeps none, so there is nothing to forget.</summary>
    public static class TxDoNotShowThisMessageAgainMessageBoxEx
    {
        public static void CleanRegistry(string id)
        {
        }
    }

    /// <summary>Connects a new resource to the study's database and layout; the stand-in's study
    /// holds every object it creates already.</summary>
    public static class TxComponentEx
    {
        public static void ConnectComponentToDatabase(ITxObject component)
        {
        }
    }

    /// <summary>Makes a resource a logic resource; every stand-in component is one already.</summary>
    public static class TxLogicResourceEx
    {
        public static void ConnectLogicResource(ITxObject resource)
        {
        }
    }

    /// <summary>Resources of the team-center platform; the stand-in host is not on it.</summary>
    public static class TxTcUtilities
    {
        public static bool CanCreateTcResource(ITxObjectCollection collection, DataTypes.TxTcResourceCreationDataEx data)
        {
            return false;
        }

        public static ITxObject CreateTcResource(ITxObjectCollection collection, DataTypes.TxTcResourceCreationDataEx data)
        {
            throw new TxException("The host is not on the team-center platform.");
        }
    }

    public static class TxLogicBehaviorEx
    {
        /// <summary>The units of the logic behaviour; those of the host's options until it is given its own.</summary>
        public static void GetLogicBehaviorUnits(TxPlcLogicBehavior logicBehavior, out TxLinearUnitEnumEx linearUnit, out TxAngularUnitEnumEx angularUnit)
        {
            linearUnit = (TxLinearUnitEnumEx?)logicBehavior.LinearUnit ?? (TxLinearUnitEnumEx)(int)TxApplication.Options.Units.LinearUnit;
            angularUnit = (TxAngularUnitEnumEx?)logicBehavior.AngularUnit ?? (TxAngularUnitEnumEx)(int)TxApplication.Options.Units.AngularUnit;
        }

        /// <summary>The error parameters of the logic behaviour while they are enabled. Hidden while the
        /// logic is locked with its password.</summary>
        public static ITxPlcLogicBehaviorParameter[] GetErrorParameters(TxPlcLogicBehavior logicBehavior)
        {
            return logicBehavior.ErrorParameters;
        }

        public static void SetLogicBehaviorUnits(TxPlcLogicBehavior logicBehavior, TxLinearUnitEnumEx linearUnit, TxAngularUnitEnumEx angularUnit)
        {
            logicBehavior.LinearUnit = linearUnit;
            logicBehavior.AngularUnit = angularUnit;
        }
    }

    public class TxOperationEx
    {
        private readonly ITxOperation m_operation;

        public TxOperationEx(ITxOperation operation)
        {
            m_operation = operation;
        }

        /// <summary>The stand-in's studies have no line operations.</summary>
        public bool IsLineOperation()
        {
            return false;
        }
    }

    public static partial class TxEngineeringDataInternal
    {
        /// <summary>The mode the active study is open in.</summary>
        public static TxTbmModeEnum GlobalGetPartsMode()
        {
            return TxApplication.ActiveDocument.Mode;
        }

        /// <summary>Whether a resource, a logic behaviour or an operation uses the signal.</summary>
        public static bool GetSignalIsInUse(ITxPlcSignal signal)
        {
            return GetSignalResources(signal).Count > 0 || TxApplication.ActiveDocument.OperationRoot
                .GetAllDescendants(new TxTypeFilter(typeof(TxStartedOperation))).Any(o => ((TxStartedOperation)o).StartingSignal == signal);
        }

        /// <summary>The resources the signal belongs to or whose logic behaviour it is connected to.</summary>
        public static TxObjectList GetSignalResources(ITxObject signal)
        {
            TxPlcSignalBase plcSignal = (TxPlcSignalBase)signal;
            IEnumerable<ITxObject> owners = plcSignal.ConnectedElements.Select(e => e.Collection.Collection);
            return new TxObjectList(new[] { plcSignal.Resource }.Concat(owners).Where(r => r != null).Distinct());
        }

        public static void WriteErrorMessageToLog(string message)
        {
            Console.Error.WriteLine(message);
        }

        /// <summary>The study's resources are its components.</summary>
        public static bool ObjectIsResourceInstance(this ITxObject obj)
        {
            return obj is TxComponent;
        }

        public static bool ObjectIsConceptualConveyor(this ITxObject obj)
        {
            return obj is TxPlcConveyor;
        }

        public static bool ObjectIsConceptualSkid(this ITxObject obj)
        {
            return obj is TxConceptualSkid;
        }

        /// <summary>The stand-in's studies hold no sensor resources.</summary>
        public static bool ObjectIsSensor(this ITxObject obj)
        {
            return false;
        }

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
    using EMPTYPELIBRARYLib;

    /// <summary>The database records of the study's planning objects, by internal id.</summary>
    internal static class EmpRegistry
    {
        private static readonly Dictionary<int, TxPlanningObject> s_objects = new Dictionary<int, TxPlanningObject>();

        public static void Add(TxPlanningObject planningObject)
        {
            s_objects[((ITxEmsServicesProvider)planningObject.PlatformServicesProvider).InternalId] = planningObject;
        }

        public static TxPlanningObject Get(int internalId)
        {
            TxPlanningObject planningObject;
            if (!s_objects.TryGetValue(internalId, out planningObject))
            {
                throw new ArgumentException("No object with the id " + internalId + ".");
            }
            return planningObject;
        }
    }

    public interface EmpToolPrototype
    {
        EmpObjectKey GetThreeDRep(ref EmpContext context, ref EmpObjectKey prototype);
    }

    /// <summary>A tool prototype; its 3D representation has the same id in the stand-in.</summary>
    public class EmpToolPrototypeClass : EmpToolPrototype
    {
        public EmpObjectKey GetThreeDRep(ref EmpContext context, ref EmpObjectKey prototype)
        {
            EmpRegistry.Get(prototype.objectId);
            return new EmpObjectKey { objectId = prototype.objectId };
        }
    }

    public interface EmpThreeDRep
    {
        string get_Filename(ref EmpContext context, ref EmpObjectKey threeDRep);
    }

    public class EmpThreeDRepClass : EmpThreeDRep
    {
        /// <summary>The file name of the 3D data, relative to the system root, '#' separated.</summary>
        public string get_Filename(ref EmpContext context, ref EmpObjectKey threeDRep)
        {
            return EmpRegistry.Get(threeDRep.objectId).Component.ThreeDFileName;
        }
    }
}

namespace EMPTYPELIBRARYLib
{
    public struct EmpObjectKey
    {
        public int objectId;
    }

    public struct EmpContext
    {
        public int sessionId;
    }
}

namespace Tecnomatix.Engineering.PrivateImplementationDetails
{
    public enum TxDnFeatureToggleContent
    {
        TX_DN_USE_SIGNAL_PROTECTION,
        EnablePlcSupport,
        EnablePlcSignalExportForAllSignals
    }

    public static class TxFeatureManager
    {
        /// <summary>The stand-in host has none of the features that can be toggled on.</summary>
        public static bool CheckFeature(TxDnFeatureToggleContent feature)
        {
            return false;
        }
    }

    public static class TxTcUtilities
    {
        /// <summary>The stand-in host is not on the team-center platform.</summary>
        public static bool IsTcAnyPlatform { get { return false; } }
    }
}

namespace EngineeringInternalExtension.DataTypes
{
    /// <summary>What a team-center resource is created as.</summary>
    public class TxTcResourceCreationDataEx
    {
        public TxTcResourceCreationDataEx(string name, string type)
        {
            Name = name;
            Type = type;
        }

        public string Name { get; set; }

        public string Type { get; set; }
    }
}

namespace EngineeringInternalExtension.CommandParameters
{
    using Tecnomatix.Engineering;

    /// <summary>The parameters of the host's new-resource command; it writes the resource it made back.</summary>
    public class TxNewPartResourceParametersEx
    {
        public string Type { get; set; }

        public string TypeNiceName { get; set; }

        public ITxObject CreatedObject { get; set; }
    }
}

namespace EngineeringInternalExtension.Options
{
    public static class TxOptionsEx
    {
        /// <summary>Whether robot programs ignore wait-for-signal commands (the host's part sets it).</summary>
        public static bool IgnoreWaitSignals { get; set; }
    }
}

// Namespaces that the plug-in imports but takes nothing from.
namespace EngineeringInternalExtension.ModelObjects
{
    internal static class NamespaceHolder
    {
    }
}

namespace EngineeringInternalExtension.Utilities
{
    using System.Windows.Forms;
    using Tecnomatix.Engineering;

    /// <summary>A message box the user can tell not to show again; the stand-in always shows it.</summary>
    public static class TxDoNotShowAgainMessageBox
    {
        public static DialogResult Show(string text, string caption, string id)
        {
            return TxMessageBox.Show(text, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
        }
    }
}

namespace EngineeringInternalExtension.Plc
{
    internal static class NamespaceHolder
    {
    }
}

namespace DnCommandLicenser
{
    internal static class NamespaceHolder
    {
    }
}

namespace Tecnomatix.Engineering.ButtonCommandsPlugin
{
    internal static class NamespaceHolder
    {
    }
}
