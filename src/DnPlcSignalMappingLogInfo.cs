using System.Collections.Generic;
using Tecnomatix.Engineering;

namespace SolroTor
{
    /// <summary>
    /// Note: Not including a reference to the line, because thats the parent.
    /// </summary>
    public class DnPlcSignalMappingLogInfo
    {
        private List<ITxPlcSignal> m_mappedSignals = new List<ITxPlcSignal>(1);
        private List<ITxPlcSignal> m_createdSignals = new List<ITxPlcSignal>(1);

        public DnPlcSignalMappingLogInfo()
        {
        }

        public List<ITxPlcSignal> MappedSignals
        {
            get
            {
                return m_mappedSignals;
            }
        }

        public List<ITxPlcSignal> CreatedSignals
        {
            get
            {
                return m_createdSignals;
            }
        }
    }
}//namespace
