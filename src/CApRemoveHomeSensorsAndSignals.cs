/*
 * Deletes objects whose name ends with "_HOME" from each given resource's sensors or signals. Both
 * public methods get a per-resource list from GetDeviceSensors or GetResourceSignals, skip null
 * lists and pass each list to one private routine. That routine checks each name's suffix and
 * deletes the objects that match.
 */
using System;
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.Plc;
using EngineeringInternalExtension;
using System.Windows.Forms;

namespace SolroTor
{
    public class CApRemoveHomeSensorsAndSignals
    {
        public CApRemoveHomeSensorsAndSignals()
        {
        }

        /// <summary>
        /// The resource list is only read; although it is passed by ref, it is never reassigned or
        /// changed.
        /// </summary>
        public void RemoveResourcesHomeSensors(ref TxObjectList resourcesList)
        {
            for (int i = 0; i < resourcesList.Count; i++)
            {
                TxObjectList sensorsList = resourcesList[i].GetDeviceSensors();
                if (sensorsList != null)
                {
                    RemoveHomeSensorsAndSignals(ref sensorsList);                    
                }
            }
        }

        public void RemoveResourcesHomeSignals(ref TxObjectList resourcesList)
        {
            for (int i = 0; i < resourcesList.Count; i++)
            {
                TxObjectList signalsList = resourcesList[i].GetResourceSignals();
                if (signalsList != null)
                {
                    RemoveHomeSensorsAndSignals(ref signalsList);                   
                }
            }
        }

        private void RemoveHomeSensorsAndSignals(ref TxObjectList objList)
        {
            ITxObject HOMESignalObj;
            for (int j = 0; j < objList.Count; j++)
            {
                HOMESignalObj = objList[j];
                // EndsWith(string) is case-sensitive, so "Clamp_HOME" is deleted while
                // "Clamp_home" and "Clamp_HOME_1" are kept.
                if (HOMESignalObj.Name.EndsWith("_HOME"))
                {
                    HOMESignalObj.Delete();
                }
            }
        }
    }
}
