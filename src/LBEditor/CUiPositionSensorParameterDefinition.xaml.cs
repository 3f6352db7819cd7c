/*
 * A WPF user control for editing the position sensor parameter that is currently selected in the
 * editor view model, which it finds as the resource "lbEditorVM". The constructor sets up an
 * object grid: where objects can be picked from, which types it accepts, and a single object
 * column. When the control loads, the grid is filled from the parameter's object list and the
 * tolerance box is bound to the parameter. After each pick or row deletion, the parameter's list
 * is rebuilt from the grid, with appearances replaced by their origin part or skid. The file also
 * holds a one-way boolean-negating converter.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.Ui;
using Tecnomatix.Planning;

namespace SolroTor.LBEditor
{
    /// <summary>
    /// Interaction logic for CUiPositionSensorParameterDefinition.xaml
    /// </summary>
    public partial class CUiPositionSensorParameterDefinition : UserControl
    {
        public CUiPositionSensorParameterDefinition()
        {
            // InitializeComponent assigns the XAML-named elements, so it must run before
            // InitObjectList touches m_InterferenceObjects.
            InitializeComponent();

            //Init the Object List
            InitObjectList();
        }

        #region Initializations

        //-------------------------------------------
        // m_InterferenceObjects_Picked
        //-------------------------------------------
        private void m_InterferenceObjects_Picked(object sender, TxObjGridCtrl_PickedEventArgs args)
        {
            // The whole list is rebuilt from the grid rather than only the picked object being
            // appended.
            updateSensorParamLists();
        }

        //-------------------------------------------
        // InitObjectList
        //-------------------------------------------
        private void InitObjectList()
        {
            // Setup the pickable types
            TxPickProvider[] pickableTypes = { TxPickProvider.Active3DViewports,
                                                 TxPickProvider.TxManagersTreeControl
                                               };

            // Objects can be picked from the active 3D viewports or from the managers tree.
            m_InterferenceObjects.SetPickProviders(pickableTypes);

            // Setup the Validator
            TxTypeFilter typeFilter = new TxTypeFilter();
            // The validator accepts only objects of these five types; accepted appearances are
            // translated back to their origins in updateSensorParamLists.
            typeFilter.AddIncludedType(typeof(ITxComponent));
            typeFilter.AddIncludedType(typeof(TxCompoundPart));
            typeFilter.AddIncludedType(typeof(ITxPartAppearance));
            typeFilter.AddIncludedType(typeof(ITxSkidAppearance));
            typeFilter.AddIncludedType(typeof(ITxPlanningPart));

            m_InterferenceObjects.SetValidator(new TxTypeFilterValidator(typeFilter));


            // Setup the columns
            var objectColumnData = new TxGridColumnData();
            // The column header text comes from the "OBJECTS" key in the
            // SolroTor.SolroTorResources resources of this assembly.
            var resourceManager = new System.Resources.ResourceManager("SolroTor.SolroTorResources", this.GetType().Assembly);
            objectColumnData.Init(resourceManager.GetString("OBJECTS"), TxGridColumnType.Object);

            var columnDataCollection = new TxGridColumnDataCollection();
            columnDataCollection.AddItem(objectColumnData);


            // Setup the DescriptionStructure
            var dataDescriptionStructure = new TxGridDescription();
            dataDescriptionStructure.SetData(columnDataCollection, 0);

            // Init the grid
            m_InterferenceObjects.Init(dataDescriptionStructure);
        }


        //-------------------------------------------
        // UserControl_Loaded
        //-------------------------------------------
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The lookup happens on Loaded because TryFindResource searches the element's
            // ancestors, which are only reachable once the control is in the tree; a null result
            // skips straight to focusing the grid.
            CApLBEditorLBEditor lbEditorVM = this.TryFindResource("lbEditorVM") as CApLBEditorLBEditor;
            if (lbEditorVM != null)
            {
                CApLBEditorPositionSensorParameter posSensorParam = lbEditorVM.SelectedElement as CApLBEditorPositionSensorParameter;
                if (posSensorParam != null)
                {
                    // The grid receives a list object distinct from the parameter's ObjectsList; a
                    // null or empty input leaves the grid empty.
                    TxObjectList objects = new TxObjectList();
                    TxObjectList inputObjects = posSensorParam.ObjectsList;
                    if (inputObjects != null && inputObjects.Count > 0)
                    {
                        objects.AddRange(inputObjects);
                    }

                    m_InterferenceObjects.Objects = objects;
                    // The tolerance box edits the parameter's tolerance.
                    this.nbTolerance.SetBinding(C1.WPF.C1NumericBox.ValueProperty, new System.Windows.Data.Binding("Tolerance") { Source = posSensorParam, Mode = System.Windows.Data.BindingMode.TwoWay });
                }
            }

            // Focus is given to the grid even when no view model or position sensor parameter was
            // found.
            m_InterferenceObjects.Focus();
        }

        #endregion


        //-------------------------------------------
        // m_InterferenceObjects_RowDeleted
        //-------------------------------------------
        private void m_InterferenceObjects_RowDeleted(object sender, TxObjGridCtrl_RowDeletedEventArgs args)
        {
            // Deleting a row resyncs the parameter's list so the removed object drops out of it.
            updateSensorParamLists();
        }

        //-------------------------------------------
        // updateSensorParamLists
        //-------------------------------------------
        private void updateSensorParamLists()
        {
            // Nothing is written unless the view model exists and its selected element is a
            // position sensor parameter.
            CApLBEditorLBEditor lbEditorVM = this.TryFindResource("lbEditorVM") as CApLBEditorLBEditor;
            if (lbEditorVM != null)
            {
                CApLBEditorPositionSensorParameter posSensorParam = lbEditorVM.SelectedElement as CApLBEditorPositionSensorParameter;
                if (posSensorParam != null)
                {
                    TxObjectList objects = new TxObjectList();
                    // For example, a grid holding one part appearance and one component produces a
                    // list with that appearance's OriginPart followed by the component itself.
                    foreach (ITxObject obj in m_InterferenceObjects.Objects)
                    {
                        if (obj is ITxPartAppearance)
                        {
                            objects.Add((obj as ITxPartAppearance).OriginPart);
                        }
                        else if (obj is ITxSkidAppearance)
                        {
                            objects.Add((obj as ITxSkidAppearance).OriginSkid);
                        }
                        else
                        {
                            objects.Add(obj);
                        }
                    }

                    // The assignment replaces the parameter's previous list entirely rather than
                    // merging into it.
                    posSensorParam.ObjectsList = objects;
                }
            }
        }
    }

    /// <summary>
    /// Negates a boolean for one-way bindings; it cannot convert back.
    /// </summary>
    public class InverseBooleanConverter : System.Windows.Data.IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only an exact bool target is accepted, so a bool? target throws; the cast below also
            // throws if value is null or not a bool.
            if (targetType != typeof(bool))
                throw new InvalidOperationException("The target must be a boolean");

            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Because ConvertBack always throws, this converter must not be used in two-way
            // bindings.
            throw new NotSupportedException();
        }

        #endregion
    }
}
