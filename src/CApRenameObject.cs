using System;
using System.Collections.Generic;
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.Plc;
using EngineeringInternalExtension;

namespace SolroTor
{
    public class CApRenameObject
    {
        public CApRenameObject()
        {
        }

        public void RenameResourcesSignals(ref TxObjectList resourcesList)
        {
            for (int i = 0; i < resourcesList.Count; i++)
            {
                if (resourcesList[i] is TxPlcPropertyProjector)
                {
                    TxPlcPropertyProjector resource = resourcesList[i] as TxPlcPropertyProjector;
                    System.Collections.Hashtable propertySignalsTable = resource.GetSignals();
                    foreach (System.Collections.DictionaryEntry d in propertySignalsTable)
                    {
                        string key = d.Key as string;
                        ITxObject obj = d.Value as ITxObject;
                        ITxObject res = resourcesList[i];
                        RenameObjectByObject(ref obj, ref res, key);
                    }
                    continue;
                }

                TxObjectList signalsList = resourcesList[i].GetResourceSignals();
                if (signalsList != null)
                {
                    ITxObject res = resourcesList[i];
                    RenameObjectsListByObject(ref signalsList, ref res);
                }
            }
        }

        public void RenameResourcesSensors(ref TxObjectList resourcesList)
        {
            for (int i = 0; i < resourcesList.Count; i++)
            {
                if (resourcesList[i].GetType() != typeof(TxGroup))
                {
                    TxObjectList sensorsList = resourcesList[i].GetDeviceSensors();
                    if (sensorsList != null)
                    {
                        ITxObject res = resourcesList[i];
                        RenameObjectsListByObject(ref sensorsList, ref res);
                    }
                }
            }
        }
       
        private void RenameObjectsListByObject(ref TxObjectList objList, ref ITxObject obj)
        {
            for (int j = 0; j < objList.Count; j++)
            {
                ITxObject sig = objList[j];
                RenameObjectByObject(ref sig, ref obj, "");
            }
        }

        private void RenameObjectByObject(ref ITxObject renamedObj, ref ITxObject obj, string propertyName)
        {
            int endOfSignal = renamedObj.Name.IndexOf("_at_");
            endOfSignal = Math.Max(endOfSignal, renamedObj.Name.IndexOf("_to_"));
            endOfSignal = Math.Max(endOfSignal, renamedObj.Name.IndexOf("_start_"));
            endOfSignal = Math.Max(endOfSignal, renamedObj.Name.IndexOf("_end_"));
            endOfSignal = Math.Max(endOfSignal, renamedObj.Name.IndexOf("_emergencyStop"));
            endOfSignal = Math.Max(endOfSignal, renamedObj.Name.IndexOf("_errorProgramNumber"));
            endOfSignal = Math.Max(endOfSignal, renamedObj.Name.IndexOf("_mirrorProgramNumber"));
            endOfSignal = Math.Max(endOfSignal, renamedObj.Name.IndexOf("_programEnded"));
            endOfSignal = Math.Max(endOfSignal, renamedObj.Name.IndexOf("_programNumber"));
            endOfSignal = Math.Max(endOfSignal, renamedObj.Name.IndexOf("_robotReady"));
            endOfSignal = Math.Max(endOfSignal, renamedObj.Name.IndexOf("_startProgram"));
            endOfSignal = Math.Max(endOfSignal, renamedObj.Name.IndexOf("_programPause"));
            endOfSignal = Math.Max(endOfSignal, renamedObj.Name.IndexOf("_ConvStart"));
            endOfSignal = Math.Max(endOfSignal, renamedObj.Name.IndexOf("_ConvPos"));
            // Extract old lb name sub string till the appropirate signal name extension and
            // Concatenate it after the new resource name 
            if (endOfSignal >= 0)
            {
                renamedObj.Name = obj.Name + renamedObj.Name.Remove(0, endOfSignal);
            }
            else
            {
                if (propertyName.Length > 0)
                    renamedObj.Name = obj.Name + "_" + propertyName;
            }
        }

    }
}
