/*
 * Creates PLC move-to-pose signals, pose sensors and, when asked, device operations for a device's
 * poses, and sorts selected devices by pose count and by whether a pose is named "HOME".
 * GenerateSignalsAndOrOperations keeps only the given poses that belong to the device. It then
 * adds a signal and a sensor for each pose that lacks them and, if requested, a device operation
 * for every ordered pair of distinct poses. All of those operations go into one compound operation
 * named by the localized "GENERATEDOPS" string. That compound operation is looked up under the
 * line operation when a line simulation study is loaded, or under the operation root otherwise,
 * and is created if it is missing. The other public helpers work on their own; every member is
 * static, and the private constructor prevents instances.
 */
using System.Collections;
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.PrivateImplementationDetails;
using System;
using System.Text;
using System.Reflection;
using System.Resources;

namespace SolroTor
{
	internal sealed class CApCreateDeviceOperationsSignalsHandler
	{
		private CApCreateDeviceOperationsSignalsHandler()
        {
        }

		/// <summary>
		/// Exact, case-sensitive comparison with "HOME"; an empty list gives false.
		/// </summary>
		private static bool IsDeviceConsistHOMEPose(TxObjectList poseList)
        {
			bool isConsistHOME = false;
			foreach (TxPose pose in poseList)
			{
				if (pose.Name == "HOME")
				{
					isConsistHOME = true;
					break;
				}
			}
			return isConsistHOME;
        }
		
		/// <summary>
		/// Checks only direct children of the operation root and returns the first compound
		/// operation that reports being a line operation, or null if there is none.
		/// </summary>
		private static TxCompoundOperation GetLineOperation()
		{
			TxOperationRoot root = TxApplication.ActiveDocument.OperationRoot;
			TxCompoundOperation lineOperation = null;
			foreach (ITxObject obj in root)
			{
				if (obj is ITxOperation)
				{
					TxCompoundOperation op = obj as TxCompoundOperation;
					EngineeringInternalExtension.TxOperationEx opEx = new EngineeringInternalExtension.TxOperationEx(obj as ITxOperation);
					if (op != null && opEx.IsLineOperation())
					{
						lineOperation = op;
						break;
					}
				}
			}
			return lineOperation;
		}
		
		// Get the compound operation which exist or create a new one an return it
		private static TxCompoundOperation GetGeneralCompoundOperation()
		{
			ITxObjectCollection operationCollection = null;
			TxCompoundOperation compoundOperation = null;
			if (IsLineSimulationStudyLoaded())
			{
				operationCollection = GetLineOperation();
			}
			else
			{
				operationCollection = TxApplication.ActiveDocument.OperationRoot;
			}
			if (operationCollection != null)
			{
				TxTypeFilter opTypeFilter = new TxTypeFilter(typeof(TxCompoundOperation));
				// Searches the whole subtree. The loop does not break, so if several compound
				// operations have the name, the last one listed is kept.
				TxObjectList opObjectList = operationCollection.GetAllDescendants(opTypeFilter);
				ResourceManager resourceManager = new ResourceManager("SolroTor.SolroTorResources", Assembly.GetExecutingAssembly());
				string opName = resourceManager.GetString("GENERATEDOPS");
				foreach (var currentOp in opObjectList)
				{
					TxCompoundOperation compoundOp = currentOp as TxCompoundOperation;
					if (compoundOp != null)
					{
						if (compoundOp.Name == opName)
						{
							compoundOperation = compoundOp;
						}
					}
				}
				if (compoundOperation == null)
				{
					// When IsTcAnyPlatform is true, the new compound operation is created through
					// the first TxTcOperation descendant. If there is none, null is returned and
					// no operations are created.
					if (TxTcUtilities.IsTcAnyPlatform)
					{
						TxTypeFilter typeFilter = new TxTypeFilter();
						typeFilter.AddIncludedType(typeof(TxTcOperation));
						TxObjectList executiveLineList = operationCollection.GetAllDescendants(typeFilter);
						if (executiveLineList.Count > 0)
						{
							ITxOperationCreation operationCreationData = executiveLineList[0] as ITxOperationCreation;
							TxCompoundOperationCreationData compOpCreationData = new TxCompoundOperationCreationData(opName);
							compoundOperation = operationCreationData.CreateCompoundOperation(compOpCreationData);
						}
						else
						{
							return null;
						}
					}
					else
					{
						TxCompoundOperationCreationData compOpCreationData = new TxCompoundOperationCreationData(opName);
						// Creates the compound operation directly under the root or under the line
						// operation, whichever was searched.
						if (operationCollection is TxOperationRoot)
						{
							TxOperationRoot root = operationCollection as TxOperationRoot;
							compoundOperation = root.CreateCompoundOperation(compOpCreationData);
						}
						else if (operationCollection is TxCompoundOperation)
						{
							TxCompoundOperation parent = operationCollection as TxCompoundOperation;
							compoundOperation = parent.CreateCompoundOperation(compOpCreationData);
						}
					}
				}
			}
			return compoundOperation;
		}

		// Simulation Study specific method
		private static bool IsLineSimulationStudyLoaded()
		{
			return TxApplication.ActiveDocument.PlatformGlobalServicesProvider.IsDataLoaded() && EngineeringInternalExtension.TxEngineeringDataInternal.GlobalGetPartsMode() == EngineeringInternalExtension.TxTbmModeEnum.eTxTbmLine;
		}

		private static bool IsOperationExists(ITxDevice device, TxPose sourcePose, TxPose targetPose)
        {
			bool found = false;
			ITxSimulatedObject simDevice = device as ITxSimulatedObject;
			if (simDevice != null)
			{
				foreach (ITxObject simulatingOperation in simDevice.SimulatingOperations)
				{
					TxDeviceOperation deviceOp = simulatingOperation as TxDeviceOperation;
					// Operations missing a source or target pose are ignored. Direction matters:
					// an existing A-to-B operation does not count as B-to-A.
					if (deviceOp != null && deviceOp.SourcePose != null && deviceOp.TargetPose != null)
					{
						if (deviceOp.SourcePose.Equals(sourcePose) && deviceOp.TargetPose.Equals(targetPose))
						{
							found = true;
							break;
						}
					}
				}
			}
			return found;
        }
		
		private static bool CreateDeviceOperations(ITxDevice device, TxObjectList poseList)
        {
			TxCompoundOperation compoundOperation = GetGeneralCompoundOperation();
				
			if (compoundOperation != null)
			{
				foreach (TxPose sourcePose in poseList)
				{
					foreach (TxPose targetPose in poseList)
					{
						// Do not create operation between the same poses and between 2 operations which were already created.
						if (!targetPose.Equals(sourcePose)  && !IsOperationExists(device, sourcePose, targetPose))
						{
							TxDeviceOperationCreationData opCreationData = new TxDeviceOperationCreationData();
							// For example, device "Cyl1" going from HOME to EXTEND gives
							// "Cyl1_from_HOME_to_EXTEND".
							opCreationData.Name = device.Name + "_from_" + sourcePose.Name + "_to_" + targetPose.Name;
							opCreationData.SourcePose = sourcePose;
							opCreationData.TargetPose = targetPose;
							opCreationData.Device = device;
							opCreationData.Duration = 5;
							// Pairs the compound operation refuses are skipped silently, and the
							// method still returns true.
							if (compoundOperation.CanCreateDeviceOperation(opCreationData))
							{
								compoundOperation.CreateDeviceOperation(opCreationData);
							}
						}
					}
				}
			}
			else
			{
				// False only when no compound operation could be found or created.
				return false;
			}

			return true;
        }

		private static void CreateDeviceSignals(ITxDevice device, TxObjectList poseList)
        {
			foreach (TxPose pose in poseList)
			{
				// Single Signal per Pose
				if (pose.MoveToPoseSignal == null)
				{
					string poseSignalName = device.Name + "_to_" + pose.Name;
					TxPlcMoveToPoseSignalCreationData moveToPoseSignalCreationData = new TxPlcMoveToPoseSignalCreationData(poseSignalName, pose);
					TxPlcProgram plcProgram = TxApplication.ActiveDocument.PlcProgramRoot.CurrentPlcProgram;
					TxPlcMoveToPoseSignal moveToPoseSignal = plcProgram.CreateMoveToPoseSignal(moveToPoseSignalCreationData);
				}
				// Multiple sensors but should be one for each pose
				if (!deviceHasSensorForPose(device, pose))
				{
					string sensorName = device.Name + "_at_" + pose.Name;
					TxPlcDevicePoseSensorCreationData posSensorCreation = new TxPlcDevicePoseSensorCreationData(pose, sensorName);
					// The sensor range depends on the first driving joint. A prismatic joint gets
					// -2.0 to 2.0 as given; any other type treats 2 as degrees and converts it,
					// giving about ±0.0349 radians. Without a driving joint, the creation data's
					// defaults are kept.
					TxObjectList devicesJointsList = device.DrivingJoints;
					if (devicesJointsList.Count > 0)
					{
						TxJoint dj = devicesJointsList[0] as TxJoint;
						if (dj != null)
						{
							double defaultLowLimit = -2.0;
							double defaultHighLimit = 2.0;
							if (dj.Type == TxJoint.TxJointType.Prismatic)
							{
								posSensorCreation.LowRange = defaultLowLimit;
								posSensorCreation.HighRange = defaultHighLimit;
							}
							else
							{
								posSensorCreation.LowRange = (defaultLowLimit / 180.0) * Math.PI;
								posSensorCreation.HighRange = (defaultHighLimit / 180.0) * Math.PI;
							}
						}
					}
					var posSensor = device.CreatePoseSensor(posSensorCreation);
				}
			}
		}

		private static bool deviceHasSensorForPose(ITxDevice device, TxPose pose)
		{
			TxObjectList sensors = device.Sensors;
			if (sensors != null)
			{
				foreach (var currentSensor in sensors)
				{
					TxPlcDevicePoseSensor poseSensor = currentSensor as TxPlcDevicePoseSensor;
					if (poseSensor != null)
					{
						TxPose samplePose = poseSensor.Pose;
						// Matches by pose name, not by object, so a sensor on a different pose
						// with the same name counts as present.
						if (samplePose != null && samplePose.Name == pose.Name)
							return true;
					}
				}
			}
			return false;
		}

		private static void FilterExistingPoses(ITxDevice device, TxObjectList poseList, ref TxObjectList existingPoseList)
        {
			foreach (TxPose p in poseList)
			{
				// Poses that are not in the device's own PoseList are dropped; the rest keep the
				// input order.
				if (device.PoseList.Contains(p))
				{
					existingPoseList.Add(p);
				}
			}
        }

		public static bool GenerateSignalsAndOrOperations(ITxDevice device, TxObjectList poseList, bool createOperations)
        {
			TxObjectList existingPoseList = new TxObjectList();
			FilterExistingPoses(device, poseList, ref existingPoseList);

			CreateDeviceSignals(device, existingPoseList);

			bool success = true;
			if (createOperations)
				success = CreateDeviceOperations(device, existingPoseList);
			
			return success;
		}
		
		public static void SeparateDevicesByPoses(TxObjectList selection, ref TxObjectList devicesForMultiSelection, ref TxObjectList devicesForSingleSelection)
		{
			// Find all devices with (HOME + EXTEND) or (EXTEND)
			foreach (ITxDevice device in selection)
			{

				// Two poses without HOME (for example EXTEND and RETRACT) go to the multi list,
				// and two with HOME go to the single list. Three poses go to the multi list only
				// when one is HOME. Any other count goes to the single list.
				if (device.PoseList.Count == 2)
				{
					if (!IsDeviceConsistHOMEPose(device.PoseList))
					{
						devicesForMultiSelection.Add(device);
					}
					else
					{
						devicesForSingleSelection.Add(device);
					}
				}
				// All devices with 3 poses such as EXTEND, RETRACT + HOME
				else if (device.PoseList.Count == 3)
				{
					if (IsDeviceConsistHOMEPose(device.PoseList))
					{
						devicesForMultiSelection.Add(device);
					}
					else
					{
						devicesForSingleSelection.Add(device);
					}
				}
				else
				{
					devicesForSingleSelection.Add(device);
				}
			}            
		}

		public static string[] GenerateWarningMessage(TxObjectList devices)
        {
			ArrayList warningMessageList = new ArrayList();
			foreach(ITxDevice device in devices)
			{
				// Device "Cyl1" with three poses, one of them HOME, gives "Cyl1 - 3,1 HOME".
				string str = device.Name + " - " + device.PoseList.Count.ToString();
				if (IsDeviceConsistHOMEPose(device.PoseList))
				{
					str += ",1 HOME";
				}
				warningMessageList.Add(str);
			}
			return (string[])warningMessageList.ToArray(System.Type.GetType("System.String"));
		}
		public static void JumpToPose(ITxDevice device, TxPose pose)
        {
			// Sets the pose data as the device's current pose, then refreshes the display so the
			// change is shown.
			device.CurrentPose = pose.PoseData;
			TxApplication.RefreshDisplay();
        }
        /// <summary>
        /// Get all poses exclude HOME.
        ///  returns true if HOME pose found
        /// </summary>
        public static bool GetPosesWithoutHOME(TxObjectList poseList, out TxObjectList poseListWithoutHOME)
        {
			poseListWithoutHOME = new TxObjectList();
			bool isHomePoseFound = false;
			// With two poses the input list itself is returned, HOME included, and the flag only
			// reports whether HOME is present. With three poses a new list without poses named
			// HOME is built. Any other count gives an empty list and false.
			if (poseList.Count == 2)
			{
				isHomePoseFound = IsDeviceConsistHOMEPose(poseList);
				poseListWithoutHOME = poseList;
			}
			else if (poseList.Count == 3)
			{
				foreach (TxPose pose in poseList)
				{
					if (pose.Name != "HOME")
					{
						poseListWithoutHOME.Add(pose);
					}
					else
					{
						isHomePoseFound = true;
					}
				}
			}

			return isHomePoseFound;            
        }
	}
}
