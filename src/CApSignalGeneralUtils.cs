/*
 * Decides once, when the type is first used, which of two PLC signal features are available.
 * External connections are available only when IsTcAnyPlatform is false, and PLC resources only
 * when it is true. The two flags are therefore always opposite and stay fixed for the life of the
 * process.
 */
using EMPMODELLib;
using EMPTYPELIBRARYLib;
using COMMANDPARAMSLib;
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.Plc;
using APIOBJLib;

namespace SolroTor
{
    internal class CApSignalGeneralUtils
    {        

        #region Fields

        private static bool m_externalConnectionAvailability;

        private static bool m_plcResourceAvailability;

        #endregion        

        #region Constructors

        /// <summary>
        /// This static constructor runs before the first read of either property, so both getters
        /// always return the values set here.
        /// </summary>
        static CApSignalGeneralUtils()
        {
            bool isTC = Tecnomatix.Engineering.PrivateImplementationDetails.TxTcUtilities.IsTcAnyPlatform;
            
            m_externalConnectionAvailability = !isTC;
            m_plcResourceAvailability = isTC;
        }

        #endregion
                 

        #region Getters

        internal static bool ExternalConnectionAvailability
        {
            get { return m_externalConnectionAvailability; }
        }

        internal static bool PlcResourceAvailability
        {
            get { return m_plcResourceAvailability; }
        }

        #endregion
       
    }
}
