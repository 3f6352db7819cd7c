// Stand-in for the host application's planning API (Tecnomatix.Engineering, Tecnomatix.Planning); not the
// product's code. A planning object is a component's record in the study's database.
using Tecnomatix.Planning;

namespace Tecnomatix.Engineering
{
    public interface ITxPlatformServicesProvider
    {
    }

    public interface ITxEmsServicesProvider
    {
        int InternalId { get; }
    }

    internal class TxEmsServicesProvider : ITxPlatformServicesProvider, ITxEmsServicesProvider
    {
        public int InternalId { get; set; }
    }

    public partial class TxPlanningObject : TxObject
    {
        private static int s_lastInternalId;

        /// <param name="component">The component that the planning object represents.</param>
        /// <param name="planningType">The planning type, such as PmToolPrototype.</param>
        public TxPlanningObject(TxComponent component, string planningType, TxPlanningObjectType objectType)
            : base(component.Name)
        {
            Component = component;
            PlanningType = planningType;
            PlanningObjectType = objectType;
            PlatformServicesProvider = new TxEmsServicesProvider { InternalId = ++s_lastInternalId };
            component.PlanningRepresentation = this;
            EMPMODELLib.EmpRegistry.Add(this);
        }

        internal TxComponent Component { get; private set; }

        public string PlanningType { get; private set; }

        public TxPlanningObjectType PlanningObjectType { get; private set; }

        public ITxPlatformServicesProvider PlatformServicesProvider { get; private set; }

        public bool IsDerivedFromPlanningType(string planningType)
        {
            return PlanningType == planningType;
        }
    }

    public class TxLocalStorage
    {
        public void ReloadFromLibrary()
        {
        }
    }
}

namespace Tecnomatix.Planning
{
    public enum TxPlanningObjectType
    {
        Prototype,
        Resource
    }
}
