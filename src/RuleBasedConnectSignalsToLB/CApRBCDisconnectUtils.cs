using System.Collections.Generic;
using System.Linq;

namespace SolroTor.RuleBasedConnectSignalsToLB
{
    /// <summary>
    /// Marks disconnections in the pin models only: a connected object moves to the pin's
    /// DisconnectedObjects, and a matched or planned one is dropped. Apply disconnects in the study.
    /// </summary>
    public static class CApRBCDisconnectUtils
    {
        /// <summary>
        /// Disconnects every entry and exit of the logic behaviors.
        /// </summary>
        public static void Disconnect(IEnumerable<CApLBModel> lbs)
        {
            foreach (CApLBModel lb in lbs)
            {
                foreach (CApLBEntryModel entry in lb.Entries)
                {
                    Disconnect(entry);
                }

                foreach (CApLBExitModel exit in lb.Exits)
                {
                    Disconnect(exit);
                }
            }
        }

        /// <summary>
        /// Disconnects everything connected, matched or planned on the pin.
        /// </summary>
        public static void Disconnect(CApLBPinModel pin)
        {
            IEnumerable<IConnectionModel> connections = pin.ConnectedObjects
                .Concat(pin.MatchedObjects)
                .Concat(pin.CreatedObjects)
                .ToList();

            foreach (IConnectionModel connection in connections)
            {
                Disconnect(pin, connection);
            }
        }

        /// <summary>
        /// Disconnects one connection of the pin.
        /// </summary>
        public static void Disconnect(CApLBPinModel pin, IConnectionModel connection)
        {
            if (pin.ConnectedObjects.Remove(connection) && !pin.DisconnectedObjects.Contains(connection))
            {
                pin.DisconnectedObjects.Add(connection);
            }

            pin.MatchedObjects.Remove(connection);
            pin.CreatedObjects.Remove(connection);
        }
    }
}
