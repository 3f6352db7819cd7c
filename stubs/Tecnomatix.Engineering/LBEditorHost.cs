// Stand-in for the host application's API that the logic behavior editor's views call (Tecnomatix.Engineering,
// EngineeringInternalExtension, Tecnomatix.Planning); not the product's code. The modeling working space is
// the component that the study has open for modeling; a running simulation pauses; the host keeps the
// user's settings under a registry path of its own.
using Tecnomatix.Engineering;

namespace Tecnomatix.Engineering
{
    /// <summary>A part made of parts.</summary>
    public class TxCompoundPart : TxObjectCollection
    {
        public TxCompoundPart(string name) : base(name)
        {
        }
    }

    /// <summary>An appearance of a part in a line study: it stands for its origin part.</summary>
    public interface ITxPartAppearance : ITxObject
    {
        ITxObject OriginPart { get; }
    }

    /// <summary>An appearance of a skid in a line study: it stands for its origin skid.</summary>
    public interface ITxSkidAppearance : ITxObject
    {
        ITxObject OriginSkid { get; }
    }

    public partial class TxDocument
    {
        /// <summary>The component open for modeling; none at first.</summary>
        public ITxComponent CurrentModelingWorkingSpace { get; internal set; }
    }

    public partial class TxSimulationPlayer
    {
        /// <summary>Stops the running simulation where it is.</summary>
        public void Pause()
        {
            Running = false;
        }
    }
}

namespace EngineeringInternalExtension
{
    public static partial class TxApplicationEx
    {
        /// <summary>The registry path (under the current user) of the host's settings.</summary>
        public static string ConfigurationPath
        {
            get { return @"Software\SolroTorHostStandIn"; }
        }
    }

    public static class TxDocumentEx
    {
        /// <summary>Makes the component the active document's modeling working space.</summary>
        public static void SetCurrentModelingWorkingSpace(ITxComponent component)
        {
            TxApplication.ActiveDocument.CurrentModelingWorkingSpace = component;
        }
    }
}

namespace Tecnomatix.Planning
{
    /// <summary>A part of the planning data.</summary>
    public interface ITxPlanningPart : ITxObject
    {
    }
}
