/*
 * Renames the signals and sensors of resources so that each name starts with its resource's
 * current name. For TxPlcPropertyProjector resources, every signal in the GetSignals table is
 * renamed, with the table key as a fallback suffix. Other resources have their GetResourceSignals
 * list renamed. RenameResourcesSensors does the same for GetDeviceSensors lists. Each rename keeps
 * the part of the old name from a known extension onward and puts the new resource name in front
 * of it.
 */
using System;
using System.Collections.Generic;
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.Plc;
using EngineeringInternalExtension;

namespace SolroTor
{
    public class CApRenameObject
    {
        /// <summary>The extensions that follow the resource's name in the names of its signals and sensors.</summary>
        private static readonly string[] m_signalNameExtensions =
        {
            "_at_", "_to_", "_start_", "_end_", "_emergencyStop", "_errorProgramNumber", "_mirrorProgramNumber",
            "_programEnded", "_programNumber", "_robotReady", "_startProgram", "_programPause", "_ConvStart", "_ConvPos"
        };

        public CApRenameObject()
        {
        }

        public void RenameResourcesSignals(ref TxObjectList resourcesList)
        {
            for (int i = 0; i < resourcesList.Count; i++)
            {
                // Projectors take the hashtable path, and continue skips the generic signal list
                // for them.
                if (resourcesList[i] is TxPlcPropertyProjector)
                {
                    TxPlcPropertyProjector resource = resourcesList[i] as TxPlcPropertyProjector;
                    System.Collections.Hashtable propertySignalsTable = resource.GetSignals();
                    // Each hashtable key is a property name and each value is the signal object;
                    // the key is used only when the signal's name contains no known extension.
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
                // This compares the exact runtime type, so only plain TxGroup objects are skipped;
                // types derived from TxGroup still have their sensors renamed.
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
                // An empty property name means that a signal with no known extension keeps its
                // name unchanged.
                RenameObjectByObject(ref sig, ref obj, "");
            }
        }

        private void RenameObjectByObject(ref ITxObject renamedObj, ref ITxObject obj, string propertyName)
        {
            // The cut is at the extension found last, so an extension inside the old resource name
            // is passed over.
            int endOfSignal = -1;
            foreach (string extension in m_signalNameExtensions)
            {
                // IndexOf gives each extension's first position, and the loop keeps the largest of
                // these. For "Cell_to_A_at_B", "_to_" is at 4 and "_at_" is at 9, so endOfSignal
                // is 9 and the kept tail is "_at_B".
                endOfSignal = Math.Max(endOfSignal, renamedObj.Name.IndexOf(extension));
            }
            // Extract old lb name sub string till the appropirate signal name extension and
            // Concatenate it after the new resource name 
            if (endOfSignal >= 0)
            {
                // Example: resource "R2" and signal "R1_start_Pos" give endOfSignal 2, Remove(0,
                // 2) gives "_start_Pos", and the result is "R2_start_Pos".
                renamedObj.Name = obj.Name + renamedObj.Name.Remove(0, endOfSignal);
            }
            else
            {
                // Without an extension, property "Speed" on resource "R2" gives "R2_Speed".
                if (propertyName.Length > 0)
                    renamedObj.Name = obj.Name + "_" + propertyName;
            }
        }

    }
}
