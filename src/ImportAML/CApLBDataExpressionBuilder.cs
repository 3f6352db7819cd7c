/*
 * Declares an empty class with no members or behavior.
 */
using IcException = System.Runtime.InteropServices.COMException;

using Ic = Tecnomatix.Engineering;
using InCm = Tecnomatix.Engineering.Plc;

namespace SolroTor.ImportAML
{
    class CApLBDataExpressionBuilder
    {
    }
}
