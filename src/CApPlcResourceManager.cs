/*
 * Builds a snapshot map from name to the ITxTcPlcResource objects under the active document's
 * physical root and answers lookups by name. Initialize builds the map through
 * ReinitializePlcResources, which collects objects with FindPlcResources and groups them by Name.
 * Uninitialize drops the map. GetPlcResourcesByName therefore returns null before Initialize,
 * after Uninitialize, and for a null, empty or unknown name. Objects added or renamed after
 * Initialize are not seen until Initialize is called again.
 */
using System.Collections.Generic;
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.Plc;

namespace SolroTor
{
    class CApPlcResourceManager
    {
        /// <summary>
        /// Null while uninitialized; once built, each key holds every resource that had that Name
        /// when the map was built.
        /// </summary>
        private Dictionary<string, TxObjectList> m_nameToPlcResourcesListMap;

        #region ITxPlcResourceManager Members

        internal CApPlcResourceManager()
        {
        }

        internal void Initialize()
        {
            ReinitializePlcResources();
        }

        internal void Uninitialize()
        {
            UninitializePlcResources();
        }

        internal bool IsPlcResource(ITxObject obj)
        {
            bool retVal = false;
            if (obj != null)
            {
                retVal = (obj is ITxTcPlcResource);
            }

            return retVal;
        }

        internal TxObjectList GetPlcResourcesByName(string name)
        {
            TxObjectList resObjList = null;
            if (!string.IsNullOrEmpty(name) && m_nameToPlcResourcesListMap != null && m_nameToPlcResourcesListMap.ContainsKey(name))
                resObjList = m_nameToPlcResourcesListMap[name];
            return resObjList;
        }

        #endregion

        private void ReinitializePlcResources()
        {
            // Drops any existing map first, so a repeated Initialize reflects only the current
            // document.
            if (m_nameToPlcResourcesListMap != null)
                UninitializePlcResources();
            m_nameToPlcResourcesListMap = new Dictionary<string, TxObjectList>();
            TxObjectList plcResObjList = FindPlcResources();
            if (plcResObjList != null)
            {
                foreach (ITxObject obj in plcResObjList)
                {
                    // Add the object to the object dictionary
                    string objName = obj.Name;
                    // Duplicate names are kept rather than overwritten: two resources both named
                    // "X" give one entry "X" whose list holds both.
                    if (m_nameToPlcResourcesListMap.ContainsKey(objName))
                    {
                        m_nameToPlcResourcesListMap[objName].Add(obj);
                    }
                    else
                    {
                        TxObjectList objList = new TxObjectList(1);
                        objList.Add(obj);
                        m_nameToPlcResourcesListMap.Add(objName, objList);
                    }
                }
            }
        }

        private void UninitializePlcResources()
        {            
            m_nameToPlcResourcesListMap = null;
        }

        private TxObjectList FindPlcResources()
        {
            TxObjectList plcResObjList = null;
            TxTypeFilter filter = new TxTypeFilter(typeof(ITxTcPlcResource));
            // The type filter already restricts results to ITxTcPlcResource, and IsPlcResource
            // repeats that test while also skipping nulls. A null result leaves the return value
            // null, which the caller treats as an empty map.
            TxObjectList objList = TxApplication.ActiveDocument.PhysicalRoot.GetAllDescendants(filter);
            if (objList != null)
            {
                plcResObjList = new TxObjectList();
                foreach (ITxTcPlcResource obj in objList)
                {
                    if (IsPlcResource(obj))
                    {
                        plcResObjList.Add(obj);
                    }

                }
            }
            return plcResObjList;
        }
    }
}
