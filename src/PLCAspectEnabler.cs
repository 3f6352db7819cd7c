/*
 * Reports whether the active document has a PLC program root; the result is true only when
 * PlcProgramRootOrNull returns an object.
 */
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.Plc;

namespace SolroTor
{
    sealed class PLCAspectEnabler
    {
        /// <summary>
        /// The private constructor prevents instances; callers use only the static method.
        /// </summary>
        private PLCAspectEnabler()
        {
        }

        public static bool ActivePLCAspect()
        {
            bool retVal = false;
            TxPlcProgramRoot plcPrograms = TxApplication.ActiveDocument.PlcProgramRootOrNull;
            if (plcPrograms != null)
                retVal = true;

            return retVal;
        }
    }
}
