/*
 * Static helpers for the signal-to-LB connection tool: ObservableCollection extensions, WPF
 * visual-tree searches, a nesting wait cursor, exception-swallowing file checks, PLC data-type
 * text, and LB equipment queries. The LB queries find which parent equipment must be opened for
 * modeling before internal pins can be connected or disconnected. A resource is kept only if it is
 * LB equipment that is not yet open for modeling but can be opened, and results are de-duplicated
 * with Distinct. The wait-cursor state lives in two static fields, so StartWaitCursor and
 * EndWaitCursor calls must be paired.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using EngineeringInternalExtension;
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.Plc;
using Tecnomatix.Planning;

namespace SolroTor.RuleBasedConnectSignalsToLB
{
    public static class CApRBCUtils
    {
        #region Constants
        public const string NoAddressString = "No Address";
        public const double ColumnHeaderMinWidth = 40;
        #endregion Constants

        #region Fields
        /// <summary>
        /// Holds the cursor that was active before the outermost StartWaitCursor, so the matching
        /// last EndWaitCursor can restore it.
        /// </summary>
        private static Cursor _oldCursor;
        /// <summary>
        /// Nesting depth of wait-cursor requests. Zero means these helpers have not overridden the
        /// cursor.
        /// </summary>
        private static int _waitCursorCounter = 0;

        #endregion //Fields


        #region Collection Utils

        /// <summary>
        /// A null range is a no-op. Items are added one at a time, so observers get one Add
        /// notification per item.
        /// </summary>
        public static void AddRange<T>(this ObservableCollection<T> collection, IEnumerable<T> range)
        {
            if (range == null)
            {
                return;
            }

            foreach (var item in range)
            {
                collection.Add(item);
            }
        }

        /// <summary>
        /// Removes items one by one from the end. Observers therefore receive a Remove notification
        /// per item instead of the single Reset that Clear raises.
        /// </summary>
        public static void ClearEx<T>(this ObservableCollection<T> collection)
        {
            int count = collection.Count;
            if (count > 0)
            {
                // Remove last first: For better performance
                for (int i = count - 1; i >= 0; --i)
                {
                    collection.RemoveAt(i);
                }
            }
        }

        #endregion //Collection Utils


        #region Find Visual

        // Used to find the PGrid object that is the data context of a visual row
        public static T FindChild<T>(DependencyObject current) where T : DependencyObject
        {
            // The starting element is itself tested first. The search is pre-order, and the first
            // match in child order wins.
            if (current is T)
            {
                return (T)current;
            }

            // Depth first through every child; a leaf that is not a T ends its branch.
            int cnt = VisualTreeHelper.GetChildrenCount(current);
            for (int i = 0; i < cnt; ++i)
            {
                T found = FindChild<T>(VisualTreeHelper.GetChild(current, i));
                if (found != null)
                {
                    return found;
                }
            }

            // Null here, since T is constrained to a reference type.
            return default(T);
        }


        // Used to find the image-with-text item that was clicked in order to get its data = connection.
        public static T FindAncestor<T>(DependencyObject current) where T : DependencyObject
        {
            // Tests current itself before its visual parents. The loop stops when GetParent
            // reports no parent at the root.
            do
            {
                if (current is T)
                {
                    return (T)current;
                }

                current = VisualTreeHelper.GetParent(current);
            } while (current != null);

            return default(T);
        }


        // Used to find the data context of the row whose checkbox is clicked
        // Used to call the IsEnabled getter on each header summary checkbox in order to update its color
        public static T FindAncestorWithDataContext<T>(DependencyObject current) where T : class
        {
            // Elements whose DataContext is null or of another type are skipped rather than ending
            // the search. The nearest element whose DataContext is a T wins.
            do
            {
                if (current is FrameworkElement)
                {
                    T result = (current as FrameworkElement).DataContext as T;
                    if (result != null)
                    {
                        return result;
                    }
                }

                current = VisualTreeHelper.GetParent(current);
            } while (current != null);

            return default(T);
        }
        #endregion //Find Visual

        #region Connections - Stuff
        /// <summary>
        /// Filters by runtime type and keeps the input order. The result is a materialized list,
        /// not a lazy query.
        /// </summary>
        public static IEnumerable<T> ExtractConnections<T>(IEnumerable<IConnectionModel> connections) where T : IConnectionModel
        {
            List<T> list = new List<T>();
            foreach (var connection in connections)
            {
                if (connection is T)
                {
                    list.Add((T)connection);
                }
            }

            return list;
        }
        #endregion //Connections - Stuff


        #region Mouse
        /// <summary>
        /// Only the outermost call saves and replaces the cursor. Example: Start, Start, End, End
        /// sets Wait once and restores the saved cursor only at the second End.
        /// </summary>
        public static void StartWaitCursor()
        {
            _waitCursorCounter++;
            if (_waitCursorCounter == 1)
            {
                _oldCursor = Mouse.OverrideCursor;
                Mouse.OverrideCursor = Cursors.Wait;
                Mouse.UpdateCursor();
            }
        }

        public static void EndWaitCursor()
        {
            // Extra End calls made at zero are ignored, so the counter never goes negative.
            if (_waitCursorCounter > 0)
            {
                _waitCursorCounter--;
                if (_waitCursorCounter == 0)
                {
                    Mouse.OverrideCursor = _oldCursor;
                    Mouse.UpdateCursor();
                    _oldCursor = null;
                }
            }
        }
        #endregion Mouse

        #region Files

        /// <summary>
        /// Any exception is treated as the file not existing.
        /// </summary>
        public static bool FileExists(string fullPath)
        {
            try
            {
                return File.Exists(fullPath);
            }
            catch { }

            return false;
        }


        /// <summary>
        /// Returns the directory part only when that directory exists. A path without a directory
        /// part, or any exception, gives null.
        /// </summary>
        public static string GetExistingDirectory(string fullPath)
        {
            try
            {
                string directory = Path.GetDirectoryName(fullPath);
                if (Directory.Exists(directory))
                {
                    return directory;
                }
            }
            catch { }

            return null;
        }


        /// <summary>
        /// Gives the bare file name only when the full path names an existing file; otherwise null.
        /// </summary>
        public static string GetExistingFileName(string fullPath)
        {
            try
            {
                if (FileExists(fullPath))
                {
                    return Path.GetFileName(fullPath);
                }
            }
            catch { }

            return null;
        }
        #endregion Files

        #region Stuff

        /// <summary>
        /// One shared choice of comparison, invariant culture and case-insensitive, for callers
        /// comparing names.
        /// </summary>
        public static StringComparison StringComparison()
        {
            return System.StringComparison.InvariantCultureIgnoreCase;
        }


        /// <summary>
        /// Data types without a case here yield an empty string.
        /// </summary>
        public static string ToString(TxPlcSignalDataType dataType)
        {
            var result = string.Empty;

            switch (dataType)
            {
                case TxPlcSignalDataType.Boolean: result = "BOOL"; break;
                case TxPlcSignalDataType.Byte: result = "BYTE"; break;
                case TxPlcSignalDataType.Word: result = "WORD"; break;
                case TxPlcSignalDataType.DWord: result = "DWORD"; break;
                case TxPlcSignalDataType.Int: result = "INT"; break;
                case TxPlcSignalDataType.DInt: result = "DINT"; break;
                case TxPlcSignalDataType.Real: result = "REAL"; break;
                case TxPlcSignalDataType.LWord: result = "LWORD"; break;
                case TxPlcSignalDataType.SInt: result = "SINT"; break;
                case TxPlcSignalDataType.LInt: result = "LINT"; break;
                case TxPlcSignalDataType.LReal: result = "LREAL"; break;
                case TxPlcSignalDataType.USInt: result = "USINT"; break;
                case TxPlcSignalDataType.UInt: result = "UINT"; break;
                case TxPlcSignalDataType.UDInt: result = "UDINT"; break;
                case TxPlcSignalDataType.ULInt: result = "ULINT"; break;
                case TxPlcSignalDataType.Char: result = "CHAR"; break;
            }
            return result;
        }


        /// <summary>
        /// A plain numeric cast: the result is the data-type member with the same underlying value
        /// as the hardware type.
        /// </summary>
        public static TxPlcSignalDataType ToSignalDataType(TxPlcHardwareType hwType)
        {
            return (TxPlcSignalDataType)hwType;
        }

        #endregion Stuff


        #region LB Stuff

        /// <summary>
        /// All three conditions must hold: the resource is a component, has a LogicBehavior, and is
        /// marked as equipment.
        /// </summary>
        public static bool IsLBEquipment(ITxPlcLogicResource resource)
        {
            return resource is ITxComponent && resource.LogicBehavior != null &&
                   (resource as ITxComponent).IsEquipment;
        }


        /// <summary>
        /// A resource counts as sub-equipment when its Collection is a logic resource that has a
        /// LogicBehavior.
        /// </summary>
        public static bool IsLBSubEquipment(ITxPlcLogicResource resource)
        {
            ITxPlcLogicResource parent = resource.Collection as ITxPlcLogicResource;
            return parent != null && parent.LogicBehavior != null;
        }

        public static bool IsLBOpenForModeling(ITxPlcLogicResource resource)
        {
            return resource is ITxComponent && (resource as ITxComponent).IsOpenForModeling;
        }


        /// <summary>
        /// Returns the parent's LogicBehavior.Resource, not the parent collection itself. Null when
        /// the resource is not sub-equipment.
        /// </summary>
        public static ITxPlcLogicResource GetParentLBEquipment(ITxPlcLogicResource subEquipmentLB)
        {
            if (IsLBSubEquipment(subEquipmentLB))
            {
                ITxPlcLogicResource parentResource = subEquipmentLB.Collection as ITxPlcLogicResource;
                if (parentResource != null)
                {
                    TxPlcLogicBehavior parentLogicBehavior = parentResource.LogicBehavior;
                    if (parentLogicBehavior != null)
                    {
                        return parentLogicBehavior.Resource;
                    }
                }
            }

            return null;
        }


        /// <summary>
        /// True only when opening is both needed and possible. Equipment already open, or one that
        /// cannot be opened, gives false.
        /// </summary>
        public static bool NeedModeling_ToConnectOrDisconnectInternals(ITxPlcLogicResource parentEquipment)
        {
            if (IsLBEquipment(parentEquipment) &&
                 !IsLBOpenForModeling(parentEquipment) &&
                 CanOpenLBForModeling(parentEquipment)
                )
            {
                return true;
            }

            return false;
        }

        public static bool CanOpenLBForModeling(ITxPlcLogicResource resource)
        {
            return resource is ITxComponent && (resource as ITxComponent).CanOpenForModeling;
        }


        /// <summary>
        /// Already open returns true without acting. An exception from SetModelingScope is
        /// swallowed, and the result comes from re-checking the open state afterwards.
        /// </summary>
        public static bool OpenLBForModeling(ITxPlcLogicResource resource)
        {
            if (IsLBOpenForModeling(resource))
            {
                return true;
            }

            if (CanOpenLBForModeling(resource))
            {
                ITxComponent component = resource as ITxComponent;
                if (component != null)
                {
                    try
                    {
                        component.SetModelingScope();
                    }
                    catch { }

                    return IsLBOpenForModeling(resource);
                }
            }

            return false;
        }


        /// <summary>
        /// LBs with no entries and no exits are skipped. Distinct collapses a parent shared by
        /// several LBs into one result.
        /// </summary>
        public static IEnumerable<ITxPlcLogicResource> GetLBsForModeling_ToConnectInternals(IEnumerable<CApLBModel> lbs)
        {
            List<ITxPlcLogicResource> list = new List<ITxPlcLogicResource>();

            foreach (var lb in lbs)
            {
                // Connections can only be done if there are any
                if (lb.Entries.Count > 0 || lb.Exits.Count > 0)
                {
                    ITxPlcLogicResource parentEquipment = GetParentLBEquipment(lb.LB.Resource);

                    if (parentEquipment != null && NeedModeling_ToConnectOrDisconnectInternals(parentEquipment))
                    {
                        list.Add(parentEquipment);
                    }
                }
            }

            return list.Distinct();
        }

        /// <summary>
        /// Same check per pin, reaching the resource through the pin's owning LB model.
        /// </summary>
        public static IEnumerable<ITxPlcLogicResource> GetLBsForModeling_ToConnectInternals(IEnumerable<CApLBPinModel> pins)
        {
            List<ITxPlcLogicResource> list = new List<ITxPlcLogicResource>();

            foreach (var pin in pins)
            {
                ITxPlcLogicResource parentEquipment = GetParentLBEquipment(pin.LB.LB.Resource);

                if (parentEquipment != null && NeedModeling_ToConnectOrDisconnectInternals(parentEquipment))
                {
                    list.Add(parentEquipment);
                }
            }

            return list.Distinct();
        }

        /// <summary>
        /// Combines the results for both the entry pins and the exit pins of every LB.
        /// </summary>
        public static IEnumerable<ITxPlcLogicResource> GetLBsForModeling_ToDisconnectCurrentInternals(IEnumerable<CApLBModel> lbs)
        {
            List<ITxPlcLogicResource> list = new List<ITxPlcLogicResource>();

            foreach (var lb in lbs)
            {
                var parentEquipments = GetLBsForModeling_ToDisconnectCurrentInternals(lb.Entries);
                list.AddRange(parentEquipments);

                var exits = GetLBsForModeling_ToDisconnectCurrentInternals(lb.Exits);
                list.AddRange(exits);
            }

            return list.Distinct();
        }

        // Find LBs that may need modeling in order to disconnect their internal pins.
        public static IEnumerable<ITxPlcLogicResource> GetLBsForModeling_ToDisconnectCurrentInternals(IEnumerable<CApLBPinModel> pins)
        {
            List<ITxPlcLogicResource> list = new List<ITxPlcLogicResource>();

            foreach (var pin in pins)
            {
                // Looks at what each pin is already connected to. Only internal-pin connections
                // can require modeling.
                var parentEquipments = GetLBsForModeling_ToConnectOrDisconnectInternals(pin.ConnectedObjects);
                list.AddRange(parentEquipments);
            }

            return list.Distinct();
        }


        /// <summary>
        /// Keeps only the internal-pin connections before checking them.
        /// </summary>
        public static IEnumerable<ITxPlcLogicResource> GetLBsForModeling_ToConnectOrDisconnectInternals(IEnumerable<IConnectionModel> anyTypeConnections)
        {
            return GetLBsForModeling_ToConnectOrDisconnectInternals(ExtractConnections<CApLBInternalPinModel>(anyTypeConnections));
        }

        public static IEnumerable<ITxPlcLogicResource> GetLBsForModeling_ToConnectOrDisconnectInternals(IEnumerable<CApLBInternalPinModel> internalPins)
        {
            List<ITxPlcLogicResource> list = new List<ITxPlcLogicResource>();

            // Find LBs that may need modeling in order to connect or disconnect their internal pins.
            foreach (CApLBInternalPinModel pin in internalPins)
            {
                var parentEquipments = GetLBsForModeling_ToConnectOrDisconnectInternal(pin);
                if (parentEquipments != null)
                {
                    list.AddRange(parentEquipments);
                }
            }

            return list.Distinct();
        }



        /// <summary>
        /// Checks the internal pin's own resource, not a parent. Returns a list of zero or one
        /// element, never null.
        /// </summary>
        public static IEnumerable<ITxPlcLogicResource> GetLBsForModeling_ToConnectOrDisconnectInternal(CApLBInternalPinModel internalPin)
        {
            ITxPlcLogicResource resource = internalPin.Resource;
            if (resource != null && NeedModeling_ToConnectOrDisconnectInternals(resource))
            {
                return new List<ITxPlcLogicResource>(1) { resource };
            }

            return new List<ITxPlcLogicResource>(0);
        }


        #endregion //LB Stuff

        #region Names
        /// <summary>
        /// Planning objects that are not loaded are named through TxPlanningObjectEx, and a
        /// TxException there yields null. Loaded planning objects and all other objects use Name
        /// directly.
        /// </summary>
        public static string GetObjectName(ITxObject obj)
        {
            string empObjectName = null;

            if (obj is ITxPlanningObject)
            {
                ITxPlanningObject planningObject = obj as ITxPlanningObject;
                if (planningObject.IsObjectLoaded())
                {
                    empObjectName = obj.Name;
                }
                else
                { // Avoid dummy stacking connection that has no name
                    var planningObjectEx = new TxPlanningObjectEx(planningObject);
                    try
                    {
                        empObjectName = planningObjectEx.Name;
                    }
                    catch (TxException)
                    {
                        empObjectName = null;
                    }
                }
            }
            else
            {
                empObjectName = obj.Name;
            }

            return empObjectName;
        }

        #endregion //Names
    }
}
