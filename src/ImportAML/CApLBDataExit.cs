/*
 * Output variable of a function block, one per variable under outputVars, with an added Expression
 * text property.
 */
using IcException = System.Runtime.InteropServices.COMException;

using Ic = Tecnomatix.Engineering;
using InCm = Tecnomatix.Engineering.Plc;
namespace SolroTor.ImportAML
{
    using InCmEx = EngineeringInternalExtension.Plc;
    using Tecnomatix.Engineering;
    using Tecnomatix.Engineering.Plc;

    class CApLBDataExit : CApLBDataVariable
    {
        public string Expression { get; set; }


    }
}
