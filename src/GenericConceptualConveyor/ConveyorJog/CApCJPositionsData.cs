/*
 * The named positions of one conveyor, as the jog window lists them: the conveyor's own position data
 * objects, so a name edited in the grid is the conveyor's name. A position is found by its name or by
 * its value (compared rounded, as the jog data rounds positions).
 */
using System.Collections.Generic;
using System.Linq;
using EngineeringInternalExtension.DataTypes.Plc;
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.DataTypes.Plc;

namespace SolroTor.GenericConceptualConveyor.ConveyorJog
{
    public class CApCJPositionsData
    {
        private readonly TxPlcGenericConceptualConveyorEx _conveyorEx;

        public CApCJPositionsData(ITxPlcGenericConveyor conveyor)
        {
            _conveyorEx = new TxPlcGenericConceptualConveyorEx(conveyor);
        }

        public List<TxPlcGenericConceptualConveyorPositionData> Positions
        {
            get { return _conveyorEx.Positions; }
        }

        /// <summary>The position of that name; null when there is none.</summary>
        public TxPlcGenericConceptualConveyorPositionData GetPosition(string name)
        {
            return Positions.FirstOrDefault(position => position.Name == name);
        }

        /// <summary>The first position at that value; null when there is none.</summary>
        public TxPlcGenericConceptualConveyorPositionData GetPosition(double position)
        {
            return Positions.FirstOrDefault(p => CApCJConveyorJogData.FormatLinearValue(p.Position) == CApCJConveyorJogData.FormatLinearValue(position));
        }

        /// <summary>Gives the conveyor's position the name of the given one: the position itself when it
        /// is one of the conveyor's, else the one that had the old name. An empty name is refused.</summary>
        public void UpdatePositionName(string oldName, TxPlcGenericConceptualConveyorPositionData position)
        {
            TxPlcGenericConceptualConveyorPositionData stored = Positions.Contains(position) ? position : GetPosition(oldName);
            if (stored != null && !string.IsNullOrEmpty(position.Name))
            {
                stored.Name = position.Name;
            }
        }
    }
}
