using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.Plc;
using Tecnomatix.Engineering.PrivateImplementationDetails;
using EngineeringInternalExtension;
using System.Threading;

namespace SolroTor.LBEditor
{
    /// <summary>
    /// An editor class for logic behavior elements
    /// </summary>
    public class CApLBEditorLB : CApLBEditorElement
    {
        private ObservableCollection<CApLBEditorLBElement> m_entries;       // the collection of entries
        private ObservableCollection<CApLBEditorLBElement> m_exits;         // the collection of exits
        private ObservableCollection<CApLBEditorLBElement> m_params;        // the collection of parameters
        private ObservableCollection<CApLBEditorLBElement> m_consts;        // the collection of constants
        private ObservableCollection<CApLBEditorLBElement> m_actions;       // the collection of actions
        private ObservableCollection<CApLBEditorLBElement> m_errorParams;   // the collection of all error parameters

        // List of all deleted elements from the current user editing. This list is used when updating the logic behavior,
        // in order to propagate the deletion to the model of the logic. When the user deletes an element this element is added to the m_deletedElements list.
        private List<CApLBEditorLBElement> m_deletedElements;

        private ObservableCollection<TxPlcLogicBehaviorInternalEntryParameter> m_parentEquipmentInternalEntries;        // a collection of all the parent equipment logic behavior internal entries
        private ObservableCollection<TxPlcLogicBehaviorInternalExitParameter> m_parentEquipmentInternalExits;            // a collection of all the parent equipment logic behavior internal exits

        // This is a workaround for the property index update, as the INotifyPropertyChanged does not work for this kind of property
        private bool m_skipParameterIndexUpdate = false;

        // linear and angular units fields
        private TxLinearUnitEnumEx m_linearUnit;
        private TxAngularUnitEnumEx m_angularUnit;

        // password state 
        LBPasswordState m_passwordState;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="lb"> In: The processed logic behavior element</param>
        public CApLBEditorLB(TxPlcLogicBehavior lb)
        {
            // init the deleted elements list
            m_deletedElements = new List<CApLBEditorLBElement>();

            // save the logic behavior element
            ModelElement = lb;

            // init the list
            AutomaticallyCreatedSignals = new List<TxPlcSignalBase>();

            if (IsSubEquipment == true)
            {
                // we need to follow the parent's logic behavior internals changes as a way to update
                // the internal entries/exits selection
                ITxPlcLogicResource logicResource = ModelElement.Resource.Collection as ITxPlcLogicResource;
                logicResource.LogicBehavior.InternalParameterAdded += new TxPlcLogicBehavior_InternalParameterAddedEventHandler(LogicBehavior_InternalParameterAdded);
                logicResource.LogicBehavior.InternalParameterRemoved += new TxPlcLogicBehavior_InternalParameterRemovedEventHandler(LogicBehavior_InternalParameterRemoved);
            }

            // get the Logic Behavior name
            Name = lb.Resource.Name;

            // get the Logic Behavior description
            Description = lb.Description;

            // get the Logic Behavior time critical option
            try
            {
                IsTimeCritical = ModelElement.IsTimeCritical;
                IsErrorParametersEnabled = ModelElement.IsErrorParametersEnabled;
            }
            catch (TxLogicBehaviorLockedWithPasswordException)
            {
            }

            // get the Logic Behavior units
            TxLinearUnitEnumEx linearUnit;
            TxAngularUnitEnumEx angularUnit;
            TxLogicBehaviorEx.GetLogicBehaviorUnits(lb, out linearUnit, out angularUnit);
            LinearUnit = linearUnit;
            AngularUnit = angularUnit;

            // update the logic behavior password state
            if (lb.IsPasswordSet() == true)
            {
                if (lb.IsLockedWithPassword() == true)
                {
                    PasswordState = LBPasswordState.WithPasswordLocked;
                }
                else
                {
                    PasswordState = LBPasswordState.WithPasswordUnlocked;
                }
            }
            else
            {
                PasswordState = LBPasswordState.NoPassword;
            }

            // init the encryption expander view model
            EncryptionExpanderStrings = new CApEncryptionExpanderStrings();
        }

        /// <summary>
        /// Get the element type
        /// </summary>
        public override ElementTypes Type { get { return ElementTypes.LB; } }

        /// <summary>
        /// Get the model element
        /// </summary>
        public TxPlcLogicBehavior ModelElement { get; private set; }

        /// <summary>
        /// check if the element is a device
        /// </summary>
        public bool IsDevice { get { return (ModelElement.Resource is ITxDevice); } }

        /// <summary>
        /// check if the element is a gripper
        /// </summary>
        public bool IsGripper { get { return (ModelElement.Resource is ITxGripper); } }

        /// <summary>
        /// check if the element is in modeling
        /// </summary>
        public bool IsInModeling { get { return (ModelElement.Resource as ITxComponent).IsOpenForModeling; } }

        /// <summary>
        /// check if the logic behavior is of compound equipment
        /// </summary>
        public bool IsCompoundEquipment { get { return (ModelElement.Resource as ITxComponent).IsEquipment; } }

        /// <summary>
        /// check if the logic behavior is of equipment inside a compound
        /// </summary>
        public bool IsSubEquipment
        {
            get
            {
                var parentEquipment = ModelElement.Resource.Collection as ITxPlcLogicResource;
                return ((parentEquipment != null) && (parentEquipment.LogicBehavior != null));
            }
        }

        /// <summary>
        /// get the declared joints
        /// </summary>
        public List<TxJoint> Joints
        {
            get
            {
                List<TxJoint> jointsList = new List<TxJoint>();
                if (IsDevice == true)
                {
                    TxObjectList jonitsColl = (ModelElement.Resource as ITxDevice).DrivingJoints;
                    foreach (ITxObject iterJoint in jonitsColl)
                    {
                        jointsList.Add(iterJoint as TxJoint);
                    }
                }
                return jointsList;
            }
        }

        /// <summary>
        /// get the declared poses
        /// </summary>
        public List<TxPose> Poses
        {
            get
            {
                List<TxPose> posesList = new List<TxPose>();
                if (IsDevice == true)
                {
                    TxObjectList posesColl = (ModelElement.Resource as ITxDevice).PoseList;
                    foreach (ITxObject iterPose in posesColl)
                    {
                        if ((iterPose as TxPose).IsAtInstance == false)
                        {
                            posesList.Add(iterPose as TxPose);
                        }
                    }
                }
                return posesList;
            }
        }

        /// <summary>
        /// get the declared frames
        /// </summary>
        public List<TxFrame> Frames
        {
            get
            {
                List<TxFrame> framesList = new List<TxFrame>();
                if (ModelElement.Resource is ITxObjectCollection)
                {
                    TxObjectList allFrames = (ModelElement.Resource as ITxObjectCollection).GetAllDescendants(new TxTypeFilter(typeof(TxFrame)));
                    foreach (ITxObject iterFrame in allFrames)
                    {
                        framesList.Add(iterFrame as TxFrame);
                    }
                }
                return framesList;
            }
        }

        /// <summary>
        /// get the entries
        /// </summary>
        public ObservableCollection<CApLBEditorLBElement> Entries
        {
            get
            {
                if (m_entries == null)
                {
                    // init the entries list
                    m_entries = new ObservableCollection<CApLBEditorLBElement>();
                    m_entries.CollectionChanged += OnCollectionChanged;

                    // iterate all model entries and add them to the view list
                    foreach (ITxPlcLogicBehaviorEntry iterEntry in ModelElement.Entries)
                    {
                        CApLBEditorLBElement entryViewItem = new CApLBEditorEntry(this, iterEntry);
                        m_entries.Add(entryViewItem);
                        entryViewItem.ValidityChanged += OnValidityChanged;
                    }
                }

                return m_entries;
            }
        }

        /// <summary>
        /// get the exits
        /// </summary>
        public ObservableCollection<CApLBEditorLBElement> Exits
        {
            get
            {
                if (m_exits == null)
                {
                    // init the exits list
                    m_exits = new ObservableCollection<CApLBEditorLBElement>();
                    m_exits.CollectionChanged += OnCollectionChanged;

                    // iterate all model exits and add them to the view list
                    foreach (ITxPlcLogicBehaviorExit iterExit in ModelElement.Exits)
                    {
                        CApLBEditorLBElement exitViewItem = new CApLBEditorExit(this, iterExit);
                        m_exits.Add(exitViewItem);
                        exitViewItem.ValidityChanged += OnValidityChanged;
                    }
                }
                return m_exits;
            }
        }

        /// <summary>
        /// get the parameters
        /// </summary>
        public ObservableCollection<CApLBEditorLBElement> Parameters
        {
            get
            {
                if (m_params == null)
                {
                    // init the parameters list
                    m_params = new ObservableCollection<CApLBEditorLBElement>();
                    m_params.CollectionChanged += OnCollectionChanged;

                    // iterate all model parameters and add them to the view list
                    int paramIndex = 0;
                    ITxPlcLogicBehaviorParameter[] modelParams = null;
                    try
                    {
                        modelParams = ModelElement.Parameters;
                    }
                    catch (TxLogicBehaviorLockedWithPasswordException)
                    {
                    }

                    for (int iter = 0; (modelParams != null) && iter < modelParams.Count(); iter++)
                    {
                        ITxPlcLogicBehaviorParameter iterParam = modelParams[iter];
                        if (iterParam is TxPlcLogicBehaviorExpressionValueParameter)
                        {
                            CApLBEditorLBElement valueParameterViewItem = new CApLBEditorExpressionValueParamater(this, iterParam as TxPlcLogicBehaviorExpressionValueParameter, paramIndex++);
                            m_params.Add(valueParameterViewItem);
                            (valueParameterViewItem as CApLBEditorParameter).ParameterIndexUpdated += this.ParameterIndexUpdated;
                            valueParameterViewItem.ValidityChanged += OnValidityChanged;
                        }
                        else if (iterParam is TxPlcLogicBehaviorJointDistanceSensorParameter)
                        {
                            CApLBEditorLBElement jointDistanceSensorParameterViewItem = new CApLBEditorJointDistanceSensorParameter(this, iterParam as TxPlcLogicBehaviorJointDistanceSensorParameter, paramIndex++);
                            m_params.Add(jointDistanceSensorParameterViewItem);
                            (jointDistanceSensorParameterViewItem as CApLBEditorParameter).ParameterIndexUpdated += this.ParameterIndexUpdated;
                            jointDistanceSensorParameterViewItem.ValidityChanged += OnValidityChanged;
                        }
                        else if (iterParam is TxPlcLogicBehaviorAtPoseSensorParameter)
                        {
                            CApLBEditorLBElement valueSensorParameterViewItem = new CApLBEditorJointValueSensorParameter(this, iterParam as TxPlcLogicBehaviorAtPoseSensorParameter, paramIndex++);
                            m_params.Add(valueSensorParameterViewItem);
                            (valueSensorParameterViewItem as CApLBEditorParameter).ParameterIndexUpdated += this.ParameterIndexUpdated;
                            valueSensorParameterViewItem.ValidityChanged += OnValidityChanged;
                        }
                        else if (iterParam is TxPlcLogicBehaviorPositionSensorParameter)
                        {
                            CApLBEditorLBElement positionSensorParameterViewItem = new CApLBEditorPositionSensorParameter(this, iterParam as TxPlcLogicBehaviorPositionSensorParameter, paramIndex++);
                            m_params.Add(positionSensorParameterViewItem);
                            (positionSensorParameterViewItem as CApLBEditorParameter).ParameterIndexUpdated += this.ParameterIndexUpdated;
                            positionSensorParameterViewItem.ValidityChanged += OnValidityChanged;
                        }
                        else if (iterParam is TxPlcLogicBehaviorInternalEntryParameter)
                        {
                            CApLBEditorLBElement internalEntryParameterViewItem = new CApLBEditorInternalEntryParameter(this, iterParam as TxPlcLogicBehaviorInternalEntryParameter);
                            m_params.Add(internalEntryParameterViewItem);
                            internalEntryParameterViewItem.ValidityChanged += OnValidityChanged;
                        }
                        else if (iterParam is TxPlcLogicBehaviorInternalExitParameter)
                        {
                            CApLBEditorLBElement internalExitParameterViewItem = new CApLBEditorInternalExitParameter(this, iterParam as TxPlcLogicBehaviorInternalExitParameter, paramIndex++);
                            m_params.Add(internalExitParameterViewItem);
                            (internalExitParameterViewItem as CApLBEditorParameter).ParameterIndexUpdated += this.ParameterIndexUpdated;
                            internalExitParameterViewItem.ValidityChanged += OnValidityChanged;
                        }
                    }
                }

                return m_params;
            }
        }

        /// <summary>
        /// Parameter updated event handler.
        /// </summary>
        void ParameterIndexUpdated(object sender, ParameterIndexUpdatedEventArgs e)
        {
            if (!m_skipParameterIndexUpdate)
            { 
                foreach (CApLBEditorParameter iter in m_params)
                {
                    m_skipParameterIndexUpdate = true;
                    
                    if (e.OldIndex < e.NewIndex)
                    {
                        if ((iter.Index > e.OldIndex) && (iter.Index <= e.NewIndex))
                        {
                            iter.Index--;
                        }
                    }
                    else if (e.OldIndex > e.NewIndex)
                    {
                        if ((iter.Index < e.OldIndex) && (iter.Index >= e.NewIndex))
                        {
                            iter.Index++;
                        }
                    }

                    m_skipParameterIndexUpdate = false;
                } 
            }
           
        }

        /// <summary>
        /// Update indexes after deleting a parameter.
        /// </summary>
        private void UpdateParametersIndexes() 
        {
            var sortedParams = from CApLBEditorParameter x in Parameters orderby x.Index ascending select x;
            int counter = 1;

            foreach (CApLBEditorParameter param in sortedParams)
            {
                if (param.Index >= counter)
                {
                    param.Index = counter;
                    counter++;
                }
            }
        }

        /// <summary>
        /// get the constants
        /// </summary>
        public ObservableCollection<CApLBEditorLBElement> Constants
        {
            get
            {
                if (m_consts == null)
                {
                    // init the constants list
                    m_consts = new ObservableCollection<CApLBEditorLBElement>();
                    m_consts.CollectionChanged += OnCollectionChanged;

                    // iterate all model constants and add them to the view list
                    ITxPlcLogicBehaviorConstant[] modelConsts = null;
                    try
                    {
                        modelConsts = ModelElement.Constants;
                    }
                    catch (TxLogicBehaviorLockedWithPasswordException)
                    {
                    }
                    for (int iter = 0; (modelConsts != null) && iter < modelConsts.Count(); iter++)
                    {
                        ITxPlcLogicBehaviorConstant iterConst = modelConsts[iter];
                        CApLBEditorLBElement constantViewItem = new CApLBEditorConstant(this, iterConst);
                        m_consts.Add(constantViewItem);
                        constantViewItem.ValidityChanged += OnValidityChanged;
                    }
                }

                return m_consts;
            }
        }

        /// <summary>
        /// get the actions
        /// </summary>
        public ObservableCollection<CApLBEditorLBElement> Actions
        {
            get
            {
                if (m_actions == null)
                {
                    // init the actions list
                    m_actions = new ObservableCollection<CApLBEditorLBElement>();
                    m_actions.CollectionChanged += OnCollectionChanged;

                    // iterate all model actions and add them to the view list
                    ITxPlcLogicBehaviorAction[] modelActions = null;
                    try
                    {
                        modelActions = ModelElement.Actions;
                    }
                    catch (TxLogicBehaviorLockedWithPasswordException)
                    {
                    }
                    for (int iter = 0; (modelActions != null) && iter < modelActions.Count(); iter++)
                    {
                        ITxPlcLogicBehaviorAction iterAction = modelActions[iter];
                        CApLBEditorLBElement actionViewItem = new CApLBEditorAction(this, iterAction);
                        m_actions.Add(actionViewItem);
                        actionViewItem.ValidityChanged += OnValidityChanged;
                    }
                }

                return m_actions;
            }
        }

        /// <summary>
        /// get the error parameters of this logic behavior
        /// </summary>
        public ObservableCollection<CApLBEditorLBElement> ErrorParameters
        {
            get
            {
                if (m_errorParams == null)
                {
                    // init the error parameters list
                    m_errorParams = new ObservableCollection<CApLBEditorLBElement>();

                    // iterate all model error parameters and add them to the view list
                    UpdateErrorParams();
                }

                return m_errorParams;
            }
        }

        /// <summary>
        /// get the parent equipment Logic Behavior internal entries
        /// </summary>
        public ObservableCollection<TxPlcLogicBehaviorInternalEntryParameter> ParentEquipentInternalEntries
        {
            get 
            {
                if (m_parentEquipmentInternalEntries == null)
                {
                    // init the internal entries list
                    m_parentEquipmentInternalEntries = new ObservableCollection<TxPlcLogicBehaviorInternalEntryParameter>();

                    // iterate all model internal entries and add them to the list
                    UpdateParentEquipmentInternals();
                }

                return m_parentEquipmentInternalEntries;
            }
        }


        /// <summary>
        /// get the parent equipment Logic Behavior internal exits
        /// </summary>
        public ObservableCollection<TxPlcLogicBehaviorInternalExitParameter> ParentEquipentInternalExits
        {
            get
            {
                if (m_parentEquipmentInternalExits == null)
                {
                    // init the internal exits list
                    m_parentEquipmentInternalExits = new ObservableCollection<TxPlcLogicBehaviorInternalExitParameter>();

                    // iterate all model internal exits and add them to the list
                    UpdateParentEquipmentInternals();
                }

                return m_parentEquipmentInternalExits;
            }
        }

        /// <summary>
        /// get or set the units of this Logic Behavior linear fields according to TxLinearUnitEnumEx
        /// </summary>
        public TxLinearUnitEnumEx LinearUnit
        {
            get { return m_linearUnit; }
            set 
            {
                m_linearUnit = value;

                // Due to an OM bug the expanders content would reset when notified and therfor the binding had to be set a bit later.
                // Binding completely with Mode = OneTwoWay & UpdateSourceTrigger = PropertyChanged would cause the expanders content
                // to reset when the radio buttons are changed. 
                Thread thr = new Thread(() => { Thread.Sleep(1); NotifyPropertyChanged("LinearUnit"); });
                thr.Start();
            }
        }

        /// <summary>
        /// get or set the units of this Logic Behavior angular fields according to TxAngularUnitEnumEx
        /// </summary>
        public TxAngularUnitEnumEx AngularUnit
        {
            get { return m_angularUnit; }
            set 
            {
                m_angularUnit = value;

                // Due to an OM bug the expanders content would reset when notified and therfor the binding had to be set a bit later.
                // Binding completely with Mode = OneTwoWay & UpdateSourceTrigger = PropertyChanged would cause the expanders content
                // to reset when the radio buttons are changed. 
                Thread thr = new Thread(() => { Thread.Sleep(1); NotifyPropertyChanged("AngularUnit"); });
                thr.Start();
            }
        }

        /// <summary>
        /// get or set the value of this logic behavior time critical option
        /// </summary>
        public bool IsTimeCritical { get; set; }

        /// <summary>
        /// get or set the value of this logic behavior error parameters option
        /// </summary>
        public bool IsErrorParametersEnabled { get; set; }

        /// <summary>
        /// get the list of all signals that were automatically created by the plugin due to
        /// modeling changes 
        /// </summary>
        internal List<TxPlcSignalBase> AutomaticallyCreatedSignals { get; set; }

        internal CApEncryptionExpanderStrings EncryptionExpanderStrings { get; private set; }

        /// <summary>
        /// Get or set the password state - None, Set And Unlocked, Set And Locked
        /// </summary>
        public LBPasswordState PasswordState 
        {
            get
            {
                return m_passwordState;
            }
            private set
            {
                m_passwordState = value;
                NotifyPropertyChanged("PasswordState");
                NotifyPropertyChanged("IsUnlocked");
            }
        }

        /// <summary>
        /// Checks if the password is valid (Associated Logic Behavior Resource Class TxPlcLogicBehavior)
        /// </summary>
        /// <param name="password">Password string to be checked.</param>
        /// <returns>Indicates password is valid or not</returns>
        public bool IsPasswordValid(string password)
        {
            return TxPlcLogicBehavior.IsValidPassword(password);
        }

        /// <summary>
        /// Checks if the logic behavior is unlocked.
        /// </summary>
        /// <returns>Logic behavior is unlocked or not</returns>
        public bool IsUnlocked
        {
            get
            {
                return !ModelElement.IsLockedWithPassword();
            }
        }

        /// <summary>
        /// Sets the password of the logic behavior
        /// </summary>
        /// <param name="password">string in TxPlcLogicBehavior format.</param>
        /// <returns>Indicates password set or not</returns>
        public bool SetPassword(string password)
        {
            if (!ModelElement.IsPasswordSet())
            {
                if (TxPlcLogicBehavior.IsValidPassword(password))
                {
                    ModelElement.SetPassword(password);

                    // reset the passwords fields
                    EncryptionExpanderStrings.NewPassword = "";
                    EncryptionExpanderStrings.ConfirmNewPassword = "";

                    // update the UI controls
                    PasswordState = LBPasswordState.WithPasswordUnlocked;
                    
                    return true;
                }
            }

            // The password was not set
            return false;
        }

        /// <summary>
        /// Changes the password of the logic behavior
        /// </summary>
        /// <param name="password">string in TxPlcLogicBehavior format.</param>
        /// <returns>Indicates password changed or not</returns>
        public bool ChangePassword(string password)
        {
            if (ModelElement.IsPasswordSet())
            {
                if (!ModelElement.IsLockedWithPassword())
                {
                    if (TxPlcLogicBehavior.IsValidPassword(password))
                    {
                        ModelElement.ChangePassword(password);

                        // The password was changed
                        return true;
                    }
                }
            }

            // The password was not changed
            return false;
        }

        /// <summary>
        /// Unlocks (not permanently) a Logic Behavior which is password protected and locked.
        /// </summary>
        /// <param name="password">string in TxPlcLogicBehavior format.</param>
        /// <returns>Indicates it was unlocked or not</returns>
        public bool Unlock(string password)
        {
            if (ModelElement.IsLockedWithPassword())
            {
                if (ModelElement.CheckPassword(password))
                {
                    ModelElement.UnlockWithPassword(password);

                    PasswordState = LBPasswordState.WithPasswordUnlocked;

                    return true;
                }

                return false;
            }

            return false;
        }

        /// <summary>
        /// Deletes password protection from Logic behavior and Unlocks it permanently.
        /// </summary>
        /// <returns>Indicates Password was deleted or not</returns>
        public bool DeletePassword()
        {
            if (ModelElement.IsPasswordSet())
            {
                if (!ModelElement.IsLockedWithPassword())
                {
                    ModelElement.DeletePassword();

                    EncryptionExpanderStrings.Password = "";
                    EncryptionExpanderStrings.ConfirmPassword = "";

                    PasswordState = LBPasswordState.NoPassword;

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Adding a new element
        /// </summary>
        /// <param name="elemType">The type of the element</param>
        /// <param name="hwType">The Hardware type of the element</param>
        public void AddElement(ElementTypes elemType, TxPlcHardwareType hwType)
        {
            string defaultName = null;
            CApLBEditorLBElement newItem;

            switch (elemType)
            {
                case ElementTypes.Entry:
                    defaultName = "entry";
                    defaultName += GetPostfixForName(defaultName);
                    newItem = new CApLBEditorEntry(this, defaultName, hwType);
                    Entries.Add(newItem);
                    newItem.ValidityChanged += OnValidityChanged;
                    break;

                case ElementTypes.Exit:
                    defaultName = "exit";
                    defaultName += GetPostfixForName(defaultName);
                    newItem = new CApLBEditorExit(this, defaultName, hwType);
                    Exits.Add(newItem);
                    newItem.ValidityChanged += OnValidityChanged;
                    break;

                case ElementTypes.Constant:
                    defaultName = "const";
                    defaultName += GetPostfixForName(defaultName);
                    newItem = new CApLBEditorConstant(this, defaultName, hwType);
                    Constants.Add(newItem);
                    newItem.ValidityChanged += OnValidityChanged;
                    break;

                case ElementTypes.Parameter:
                    defaultName = "param";
                    defaultName += GetPostfixForName(defaultName);
                    int counter = (from CApLBEditorLBElement x in Parameters where (x as CApLBEditorParameter).Index >= 1 select x).Count();
                    CApLBEditorParameter parameter = new CApLBEditorExpressionValueParamater(this, defaultName, counter, hwType);
                    parameter.ParameterIndexUpdated += this.ParameterIndexUpdated;
                    parameter.ValidityChanged += OnValidityChanged;
                    Parameters.Add(parameter);
                    break;

                case ElementTypes.InternalEntry:
                    defaultName = "int_entry";
                    defaultName += GetPostfixForName(defaultName);
                    CApLBEditorParameter internalEntryParameter = new CApLBEditorInternalEntryParameter(this, defaultName, hwType);
                    internalEntryParameter.ParameterIndexUpdated += this.ParameterIndexUpdated;
                    internalEntryParameter.ValidityChanged += OnValidityChanged;
                    Parameters.Add(internalEntryParameter);
                    break;
                case ElementTypes.InternalExit:
                    defaultName = "int_exit";
                    defaultName += GetPostfixForName(defaultName);
                    int counter2 = (from CApLBEditorLBElement x in Parameters where (x as CApLBEditorParameter).Index >= 1 select x).Count();
                    CApLBEditorParameter internalExitParameter = new CApLBEditorInternalExitParameter(this, defaultName, counter2, hwType);
                    internalExitParameter.ParameterIndexUpdated += this.ParameterIndexUpdated;
                    internalExitParameter.ValidityChanged += OnValidityChanged;
                    Parameters.Add(internalExitParameter);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Adding a new element
        /// </summary>
        /// <param name="sensorType">The type of the sensor</param>
        public void AddElement(SensorsTypes sensorType)
        {
            string defaultName = null;

            switch (sensorType)
            {
                case SensorsTypes.JointValueSensor:
                    // Add a joint value sensor
                    defaultName = "jvs_parameter";
                    defaultName += GetPostfixForName(defaultName);
                    int counter = (from CApLBEditorLBElement x in Parameters where (x as CApLBEditorParameter).Index >= 1 select x).Count();
                    CApLBEditorParameter valueSensorParameter = new CApLBEditorJointValueSensorParameter(this, defaultName, counter);
                    valueSensorParameter.ParameterIndexUpdated += this.ParameterIndexUpdated;
                    valueSensorParameter.ValidityChanged += OnValidityChanged;
                    Parameters.Add(valueSensorParameter);
                    break;

                case SensorsTypes.JointDistanceSensor:
                    // Add a joint distance sensor
                    defaultName = "jds_parameter";
                    defaultName += GetPostfixForName(defaultName);
                    int counter3 = (from CApLBEditorLBElement x in Parameters where (x as CApLBEditorParameter).Index >= 1 select x).Count();
                    CApLBEditorParameter distanceSensorParameter = new CApLBEditorJointDistanceSensorParameter(this, defaultName, counter3);
                    distanceSensorParameter.ParameterIndexUpdated += this.ParameterIndexUpdated;
                    distanceSensorParameter.ValidityChanged += OnValidityChanged;
                    Parameters.Add(distanceSensorParameter);
                    break;

                case SensorsTypes.PositionSensor:
                    // Add a position sensor
                    defaultName = "ps_parameter";
                    defaultName += GetPostfixForName(defaultName);
                    int counter4 = (from CApLBEditorLBElement x in Parameters where (x as CApLBEditorParameter).Index >= 1 select x).Count();
                    CApLBEditorParameter positionSensorParameter = new CApLBEditorPositionSensorParameter(this, defaultName, counter4);
                    positionSensorParameter.ParameterIndexUpdated += this.ParameterIndexUpdated;
                    positionSensorParameter.ValidityChanged += OnValidityChanged;
                    Parameters.Add(positionSensorParameter);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Adding a new element
        /// </summary>
        /// <param name="actionType">The type of the action</param>
        public void AddElement(ActionTypes actionType)
        {
            string defaultName = null;

            switch (actionType)
            {
                case ActionTypes.MoveJoint:
                    // Add a move joint action element
                    defaultName = "mj_action";
                    break;

                case ActionTypes.MoveToPose:
                    // Add a move to pose action element
                    defaultName = "mtp_action";
                    break;

                case ActionTypes.JumpJoint:
                    // Add a jump joint action element
                    defaultName = "jump_action";
                    break;

                case ActionTypes.JointVelocityControlled:
                    // Add a joint velocity controlled action element
                    defaultName = "jvc_action";
                    break;

                case ActionTypes.JointAccelerationControlled:
                    // Add a joint acceleration controlled action element
                    defaultName = "jac_action";
                    break;

                case ActionTypes.MoveJointToValue:
                    // Add a move joint to value action element
                    defaultName = "mjv_action";
                    break;

                case ActionTypes.Grip:
                    // Add a grip action element
                    defaultName = "grip_action";
                    break;

                case ActionTypes.Release:
                    // Add a release action element
                    defaultName = "release_action";
                    break;

                default:
                    break;
            }

            if (defaultName != null)
            {
                defaultName += GetPostfixForName(defaultName);
                CApLBEditorLBElement acionElement = new CApLBEditorAction(this, defaultName, actionType);
                Actions.Add(acionElement);
                acionElement.ValidityChanged += OnValidityChanged;
            }
        }

        /// <summary>
        /// Event handler for ValidityChanged event
        /// </summary>
        /// <param name="sender">The element that raises the event</param>
        /// <param name="e">Event arguments</param>
        protected void OnValidityChanged(object sender, ValidityChangedEventArgs e)
        {
            if (e.OldValue != e.NewValue)
            {
                if (IsValid != e.NewValue)
                {
                    UpdateValidity();
                }
            }
        }

        /// <summary>
        /// handle LB validity
        /// </summary>
        public override void UpdateValidity()
        {
            foreach (ElementTypes iterType in Enum.GetValues(typeof(ElementTypes)))
            {
                IEnumerable<CApLBEditorLBElement> elements = GetElementsByType(iterType);
                if (elements != null)
                {
                    foreach (CApLBEditorLBElement iterElem in elements)
                    {
                        if (iterElem.IsValid == false)
                        {
                            IsValid = false;
                            return;
                        }
                    }
                }
            }

            IsValid = true;
        }

        /// <summary>
        /// update the model of the logic behavior and of all its elements
        /// </summary>
        public override void UpdateModel()
        {
            // handle creation and deletion
            DeleteElementsFromModel();
            AddNewElementsToModel();

            // handle modifications
            foreach (ElementTypes iterType in Enum.GetValues(typeof(ElementTypes)))
            {
                IEnumerable<CApLBEditorLBElement> elements = GetElementsByType(iterType);
                if (elements != null)
                {
                    foreach (CApLBEditorLBElement iterElem in elements)
                    {
                        iterElem.UpdateModel();
                    }
                }
            }

            // clear the is new indications
            ClearIsNewIndications();

            // update the error params
            UpdateErrorParams();

            // clear the automatically create signals as they should now have a model
            AutomaticallyCreatedSignals.Clear();

            // update resource values
            if (Name != ModelElement.Resource.Name)
            {
                ModelElement.Resource.Name = Name;
            }

            // update resource values
            if (Description != ModelElement.Description)
            {
                ModelElement.Description = Description;
            }

            try
            {
                // update resource values
                if (IsTimeCritical != ModelElement.IsTimeCritical)
                {
                    ModelElement.IsTimeCritical = IsTimeCritical;
                }

                // update error parameter option
                if (IsErrorParametersEnabled != ModelElement.IsErrorParametersEnabled)
                {
                    ModelElement.IsErrorParametersEnabled = IsErrorParametersEnabled;
                }
            }
            catch (TxLogicBehaviorLockedWithPasswordException)
            {
            }

            TxLinearUnitEnumEx orgLinUnit;
            TxAngularUnitEnumEx orgAngUnit;
            TxLogicBehaviorEx.GetLogicBehaviorUnits(ModelElement,
                                                    out orgLinUnit,
                                                    out orgAngUnit);

            if (LinearUnit != orgLinUnit || AngularUnit != orgAngUnit)
            {
                TxLogicBehaviorEx.SetLogicBehaviorUnits(ModelElement,
                                                        LinearUnit,
                                                        AngularUnit);
            }
        }

        public override bool NeedUpdateModel
        {
            get
            {
                bool needUpdateModel = false;

                // Were the time critical or error parameters options changed ?
                try
                {
                    if (IsTimeCritical != ModelElement.IsTimeCritical || IsErrorParametersEnabled != ModelElement.IsErrorParametersEnabled)
                    {
                        needUpdateModel = true;
                    }
                }
                catch (TxLogicBehaviorLockedWithPasswordException)
                {
                }

                // Were signals automatically created ?
                if (needUpdateModel == false && AutomaticallyCreatedSignals.Count > 0)
                {
                    needUpdateModel = true;
                }

                // Was Authoring Logic Behavior level : Name / Type  elements changed
                if (needUpdateModel == false && IsInModeling == true)
                {
                    if ((CApLBEditorServices.ContainsNeedUpdateCriteria(NeedUpdateCriteriaTypes.SkipResourceName) == false && Name != ModelElement.Resource.Name) ||
                        (CApLBEditorServices.ContainsNeedUpdateCriteria(NeedUpdateCriteriaTypes.SkipResourceDescription) == false && Description != ModelElement.Description) ||
                        (NeedDeleteElementsFromModel || NeedAddNewElementsToModel))
                    {
                        needUpdateModel = true;
                    }
                }

                // iterate all LB Elements but LBElementTypes.LB
                if (needUpdateModel == false)
                {                    
                    foreach (ElementTypes iterType in Enum.GetValues(typeof(ElementTypes)))
                    {
                        IEnumerable<CApLBEditorLBElement> elements = GetElementsByType(iterType);
                        if (elements != null)
                        {
                            foreach (CApLBEditorLBElement iterElem in elements)
                            {
                                if ((iterElem.ModelElement != null) && (iterElem.NeedUpdateModel == true))
                                {
                                    needUpdateModel = true;
                                    break;
                                }
                            }
                        }
                    }
                }

                return needUpdateModel;
            }
        }
        
        
        /// <summary>
        /// Update all the expressions of all this logic behavior elements. 
        /// Search for oldText and if appeared replace it with newText.
        /// </summary>
        /// <param name="oldText"> The expression that text should be change</param>
        /// <param name="newText"> The expression new text</param>
        public void UpdateAllElementsPlcExpressions(string oldText, string newText)
        {
            foreach (ElementTypes iterType in Enum.GetValues(typeof(ElementTypes)))
            {
                IEnumerable<CApLBEditorLBElement> elements = GetElementsByType(iterType);
                if (elements != null)
                {
                    foreach (CApLBEditorLBElement iterElem in elements)
                    {
                        iterElem.UpdateAllExpressions(oldText, newText);
                    }
                }
            }
        }

        /// <summary>
        /// get the relevant list of elements according to the element type
        /// </summary>
        /// <param name="elemType">The desired type</param>
        public ObservableCollection<CApLBEditorLBElement> GetElementsByType(ElementTypes elemType)
        {
            switch (elemType)
            {
                case ElementTypes.Entry:
                    return Entries;

                case ElementTypes.Exit:
                    return Exits;

                case ElementTypes.Parameter:
                    return Parameters;

                case ElementTypes.Constant:
                    return Constants;

                case ElementTypes.Action:
                    return Actions;

                default:
                    return null;
            }
        }

        /// <summary>
        /// get the relevant list of types according to the element type
        /// </summary>
        /// <param name="elemType">The desired type</param>
        public List<object> GetAvailableTypes(ElementTypes elemType)
        {
            List<object> types = new List<object>();
            List<object> hwTypes = new List<object>();
            foreach (TxPlcHardwareType iter in Enum.GetValues(typeof(TxPlcHardwareType)))
            {
                hwTypes.Add(iter);
            }

            switch (elemType)
            {
                case ElementTypes.Parameter:
                    types = hwTypes;

                    // if we have poses, we can support joint value sensors
                    if (IsDevice == true)
                    {
                        if (Poses.Count > 0)
                        {
                            types.Add(SensorsTypes.JointValueSensor);
                        }
                        if ((from CApLBEditorLBElement x in Parameters where x is CApLBEditorJointDistanceSensorParameter select x).Count() < Joints.Count)
                        {
                            types.Add(SensorsTypes.JointDistanceSensor);
                        }
                    }
                    types.Add(SensorsTypes.PositionSensor);

                    return types;

                case ElementTypes.Action:
                    types.Add(ActionTypes.MoveJoint);
                    if (Poses.Count > 0)
                    {
                        types.Add(ActionTypes.MoveToPose);
                    }
                    types.Add(ActionTypes.JumpJoint);
                    if ((from CApLBEditorLBElement x in Actions where (((x as CApLBEditorAction).ActionType == ActionTypes.JointVelocityControlled) || ((x as CApLBEditorAction).ActionType == ActionTypes.MoveJointToValue) || ((x as CApLBEditorAction).ActionType == ActionTypes.JointAccelerationControlled)) select x).Count() < Joints.Count)
                    {
                        types.Add(ActionTypes.JointVelocityControlled);
                        types.Add(ActionTypes.JointAccelerationControlled);
                        types.Add(ActionTypes.MoveJointToValue);
                    }
                    if (IsGripper == true)
                    {
                        types.Add(ActionTypes.Grip);
                        types.Add(ActionTypes.Release);
                    }

                    return types;

                default:
                    return hwTypes;
            }
        }

        /// <summary>
        /// uninitialize this element
        /// </summary>
        public override void Uninitialize()
        {
            if (IsSubEquipment == true)
            {
                TxPlcLogicBehavior parentLogicBehavior = (ModelElement.Resource.Collection as ITxPlcLogicResource).LogicBehavior;
                parentLogicBehavior.InternalParameterAdded -= LogicBehavior_InternalParameterAdded;
                parentLogicBehavior.InternalParameterRemoved -= LogicBehavior_InternalParameterRemoved;
            }

            foreach (ElementTypes iterType in Enum.GetValues(typeof(ElementTypes)))
            {
                IEnumerable<CApLBEditorLBElement> elements = GetElementsByType(iterType);
                if (elements != null)
                {
                    foreach (CApLBEditorLBElement iterElem in elements)
                    {
                        iterElem.Uninitialize();
                    }
                }
            }

            base.Uninitialize();
        }

        /// <summary>
        /// handler for a collection change
        /// </summary>
        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            bool listChanged = false;
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (CApLBEditorLBElement iter in e.OldItems)
                {
                    m_deletedElements.Add(iter);
                    if (((iter is CApLBEditorParameter) == true) && ((iter as CApLBEditorParameter).Index >= 0))
                    {
                        listChanged = true;
                    }
                    iter.Uninitialize();
                }
            }

            if (listChanged == true)
            {
                UpdateParametersIndexes();
            }
        }

        /// <summary>
        /// Get element by name
        /// </summary>
        /// <param name="name">Name of the element</param>
        public CApLBEditorLBElement GetElementByName(string name)
        {
            foreach (ElementTypes iterType in Enum.GetValues(typeof(ElementTypes)))
            {
                IEnumerable<CApLBEditorLBElement> elements = GetElementsByType(iterType);
                if (elements != null)
                {
                    List<CApLBEditorLBElement> items = (from CApLBEditorLBElement x in elements where x.Name == name select x).ToList();
                    if (items.Count > 0)
                    {
                        return items[0];
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Get first available postfix for the element name.
        /// </summary>
        /// <param name="name">Name of the element</param>
        public string GetPostfixForName(string name)
        {
            bool needToCheckAgain = false;
            int counter = 1;

            while (needToCheckAgain == false)
            {
                needToCheckAgain = true;
                string temp = name + counter.ToString();
                foreach (ElementTypes iterType in Enum.GetValues(typeof(ElementTypes)))
                {
                    IEnumerable<CApLBEditorLBElement> elements = GetElementsByType(iterType);
                    if (elements != null)
                    {
                        foreach (CApLBEditorLBElement element in elements)
                        {
                            if (element.Name == temp)
                            {
                                counter++;
                                needToCheckAgain = false;
                                break;
                            }
                        }                       
                    }
                }
            }

            return counter.ToString();
        }

        /// <summary>
        /// update the addition to the model
        /// </summary>
        private void AddNewElementsToModel()
        {
            // handle creation of new entries
            foreach (CApLBEditorLBElement entryIter in Entries)
            {
                if (entryIter.ModelElement == null)
                {
                    var creationData = new TxPlcLogicBehaviorEntryCreationData(entryIter.Name);
                    creationData.HardwareType = entryIter.HWType;
                    entryIter.ModelElement = ModelElement.CreateEntry(creationData);
                }
            }

            // handle creation of new exits
            foreach (CApLBEditorLBElement exitIter in Exits)
            {
                if (exitIter.ModelElement == null)
                {
                    var creationData = new TxPlcLogicBehaviorExitCreationData();
                    creationData.Name = exitIter.Name;
                    creationData.HardwareType = exitIter.HWType;
                    exitIter.ModelElement = ModelElement.CreateExit(creationData);
                }
            }

            // handle creation of new parameters
            foreach (CApLBEditorLBElement paramIter in Parameters)
            {
                if (paramIter.ModelElement == null)
                {
                    if (paramIter is CApLBEditorExpressionValueParamater)
                    {
                        TxPlcLogicBehaviorExpressionValueParameterCreationData paramData = new TxPlcLogicBehaviorExpressionValueParameterCreationData();
                        paramData.Name = paramIter.Name;
                        paramData.HardwareType = paramIter.HWType;
                        paramIter.ModelElement = ModelElement.CreateParameter(paramData);
                    }
                    else if (paramIter is CApLBEditorJointDistanceSensorParameter)
                    {
                        TxPlcLogicBehaviorJointDistanceSensorParameterCreationData paramData = new TxPlcLogicBehaviorJointDistanceSensorParameterCreationData();
                        paramData.Name = paramIter.Name;
                        CApLBEditorJointDistanceSensorParameter distanceSensor = paramIter as CApLBEditorJointDistanceSensorParameter;
                        TxPlcLogicBehaviorJointDistanceSensorData sensorData = new TxPlcLogicBehaviorJointDistanceSensorData();
                        sensorData.Joint = distanceSensor.Joint;
                        paramData.SensorData = sensorData;
                        paramIter.ModelElement = ModelElement.CreateParameter(paramData);
                    }
                    else if (paramIter is CApLBEditorPositionSensorParameter)
                    {
                        TxPlcLogicBehaviorPositionSensorParameterCreationData paramData = new TxPlcLogicBehaviorPositionSensorParameterCreationData();
                        paramData.Name = paramIter.Name;
                        CApLBEditorPositionSensorParameter position = paramIter as CApLBEditorPositionSensorParameter;
                        TxPlcLogicBehaviorPositionSensorData posData = new TxPlcLogicBehaviorPositionSensorData();
                        if (position.ObjectsList != null && position.ObjectsList.Count > 0)
                        {
                            posData.Objects = position.ObjectsList;
                        }
                        posData.Tolerance = position.Tolerance;
                        paramData.SensorData = posData;
                        paramIter.ModelElement = ModelElement.CreateParameter(paramData);
                    }
                    else if (paramIter is CApLBEditorJointValueSensorParameter)
                    {
                        TxPlcLogicBehaviorAtPoseSensorParameterCreationData paramData = new TxPlcLogicBehaviorAtPoseSensorParameterCreationData();
                        paramData.Name = paramIter.Name;
                        CApLBEditorJointValueSensorParameter value = paramIter as CApLBEditorJointValueSensorParameter;
                        TxPlcLogicBehaviorAtPoseSensorData sensorData = new TxPlcLogicBehaviorAtPoseSensorData();
                        if (value.SensorApplyToType == SensorApplyToType.ToJoint)
                        {
                            sensorData.Joint = value.Joint;
                        }
                        else
                        {
                            sensorData.Pose = value.Pose;
                        }
                        paramData.SensorData = sensorData;
                        paramIter.ModelElement = ModelElement.CreateParameter(paramData);
                    }

                    if (paramIter is CApLBEditorInternalEntryParameter)
                    {
                        var paramData = new TxPlcLogicBehaviorInternalEntryParameterCreationData();
                        paramData.Name = paramIter.Name;
                        paramData.HardwareType = paramIter.HWType;
                        paramIter.ModelElement = ModelElement.CreateParameter(paramData);
                    }

                    if (paramIter is CApLBEditorInternalExitParameter)
                    {
                        var paramData = new TxPlcLogicBehaviorInternalExitParameterCreationData();
                        paramData.Name = paramIter.Name;
                        paramData.HardwareType = paramIter.HWType;
                        paramIter.ModelElement = ModelElement.CreateParameter(paramData);
                    }
                }
            }

            // handle creation of new constants
            foreach (CApLBEditorConstant constIter in Constants)
            {
                if (constIter.ModelElement == null)
                {
                    var paramData = new TxPlcLogicBehaviorConstantCreationData();
                    paramData.Name = constIter.Name;
                    paramData.HardwareType = constIter.HWType;
                    constIter.ModelElement = ModelElement.CreateConstant(paramData);
                }
            }

            // handle creation of desired actions
            foreach (CApLBEditorAction actionIter in Actions)
            {
                if (actionIter.ModelElement == null)
                {
                    ITxPlcLogicBehaviorActionCreationData creationData;
                    switch (actionIter.ActionType)
                    {
                        case ActionTypes.MoveJoint:
                            creationData = new TxPlcLogicBehaviorMoveJointActionCreationData();
                            creationData.Name = actionIter.Name;
                            (creationData as TxPlcLogicBehaviorMoveJointActionCreationData).Joint = actionIter.ApplyTo as TxJoint;
                            actionIter.ModelElement = ModelElement.CreateAction(creationData);
                            break;

                        case ActionTypes.MoveToPose:
                            creationData = new TxPlcLogicBehaviorMoveToPoseActionCreationData();
                            creationData.Name = actionIter.Name;
                            (creationData as TxPlcLogicBehaviorMoveToPoseActionCreationData).Pose = actionIter.ApplyTo as TxPose;
                            actionIter.ModelElement = ModelElement.CreateAction(creationData);
                            break;

                        case ActionTypes.JointVelocityControlled:
                            creationData = new TxPlcLogicBehaviorJointVelocityControlledActionCreationData();
                            creationData.Name = actionIter.Name;
                            (creationData as TxPlcLogicBehaviorJointVelocityControlledActionCreationData).Joint = actionIter.ApplyTo as TxJoint;
                            actionIter.ModelElement = ModelElement.CreateAction(creationData);
                            break;

                        case ActionTypes.JointAccelerationControlled:
                            creationData = new TxPlcLogicBehaviorJointAccelerationControlledActionCreationData();
                            creationData.Name = actionIter.Name;
                            (creationData as TxPlcLogicBehaviorJointAccelerationControlledActionCreationData).Joint = actionIter.ApplyTo as TxJoint;
                            actionIter.ModelElement = ModelElement.CreateAction(creationData);
                            break;

                        case ActionTypes.MoveJointToValue:
                            creationData = new TxPlcLogicBehaviorMoveJointToValueActionCreationData();
                            creationData.Name = actionIter.Name;
                            (creationData as TxPlcLogicBehaviorMoveJointToValueActionCreationData).Joint = actionIter.ApplyTo as TxJoint;
                            actionIter.ModelElement = ModelElement.CreateAction(creationData);
                            break;

                        case ActionTypes.JumpJoint:
                            creationData = new TxPlcLogicBehaviorJumpJointActionCreationData();
                            creationData.Name = actionIter.Name;
                            (creationData as TxPlcLogicBehaviorJumpJointActionCreationData).Joint = actionIter.ApplyTo as TxJoint;
                            actionIter.ModelElement = ModelElement.CreateAction(creationData);
                            break;

                        case ActionTypes.Grip:
                            creationData = new TxPlcLogicBehaviorGripActionCreationData();
                            creationData.Name = actionIter.Name;
                            (creationData as TxPlcLogicBehaviorGripActionCreationData).frame = actionIter.ApplyTo as TxFrame;
                            actionIter.ModelElement = ModelElement.CreateAction(creationData);
                            break;

                        case ActionTypes.Release:
                            creationData = new TxPlcLogicBehaviorReleaseActionCreationData();
                            creationData.Name = actionIter.Name;
                            (creationData as TxPlcLogicBehaviorReleaseActionCreationData).frame = actionIter.ApplyTo as TxFrame;
                            actionIter.ModelElement = ModelElement.CreateAction(creationData);
                            break;

                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Is there any added element 
        /// </summary>
        private bool NeedAddNewElementsToModel
        {
            get
            {
                bool needAddNewElementsToModel = false;

                // handle creation of new entries
                foreach (CApLBEditorLBElement entryIter in Entries)
                {
                    if (entryIter.ModelElement == null)
                    {
                        needAddNewElementsToModel = true;
                        break;
                    }
                }

                // handle creation of new exits
                if (needAddNewElementsToModel == false)
                {
                    foreach (CApLBEditorLBElement exitIter in Exits)
                    {
                        if (exitIter.ModelElement == null)
                        {
                            needAddNewElementsToModel = true;
                            break;
                        }
                    }
                }

                // handle creation of new parameters
                if (needAddNewElementsToModel == false)
                {
                    foreach (CApLBEditorLBElement paramIter in Parameters)
                    {
                        if (paramIter.ModelElement == null)
                        {
                            needAddNewElementsToModel = true;
                            break;
                        }
                    }
                }

                // handle creation of new constants
                if (needAddNewElementsToModel == false)
                {
                    foreach (CApLBEditorConstant constIter in Constants)
                    {
                        if (constIter.ModelElement == null)
                        {
                            needAddNewElementsToModel = true;
                            break;
                        }
                    }
                }

                // handle creation of desired actions
                if (needAddNewElementsToModel == false)
                {
                    foreach (CApLBEditorAction actionIter in Actions)
                    {
                        if (actionIter.ModelElement == null)
                        {
                            needAddNewElementsToModel = true;
                            break;
                        }
                    }
                }

                return needAddNewElementsToModel;
            }
        }

        /// <summary>
        /// update the deletitions from the model
        /// </summary>
        private void DeleteElementsFromModel()
        {
            // handle deletion of I/O elements - we check if they are not null (opposed to NeedDeleteElementsFromModel
            // and NeedUpdateModel implementations) because the delete list is global and clears all elements
            foreach (CApLBEditorLBElement iter in m_deletedElements)
            {
                if (iter.ModelElement != null)
                {
                    if (iter is CApLBEditorEntry)
                    {
                        ModelElement.RemoveEntry(iter.ModelElement as ITxPlcLogicBehaviorEntry);
                    }
                    if (iter is CApLBEditorExit)
                    {
                        ModelElement.RemoveExit(iter.ModelElement as ITxPlcLogicBehaviorExit);
                    }
                    if (iter is CApLBEditorConstant)
                    {
                        ModelElement.RemoveConstant(iter.ModelElement as ITxPlcLogicBehaviorConstant);
                    }
                    if (iter is CApLBEditorParameter)
                    {
                        ModelElement.RemoveParameter(iter.ModelElement as ITxPlcLogicBehaviorParameter);
                    }
                    if (iter is CApLBEditorAction)
                    {
                        ModelElement.RemoveAction(iter.ModelElement as ITxPlcLogicBehaviorAction);
                    }
                }
            }

            // clear the list
            m_deletedElements.Clear();
        }

        /// <summary>
        /// Is there any deleted element 
        /// </summary>
        private bool NeedDeleteElementsFromModel
        {
            get
            {
                bool needDeleteElementsFromModel = false;
                
                foreach (CApLBEditorLBElement iter in m_deletedElements)
                {
                    if (iter.ModelElement != null)
                    {
                        needDeleteElementsFromModel = true;
                        break;
                    }
                }

                return needDeleteElementsFromModel;
            }
        }

        /// <summary>
        /// clear the is new indication from elements that were added by the user
        /// </summary>
        private void ClearIsNewIndications()
        {
            // iterate all elements
            foreach (ElementTypes iterType in Enum.GetValues(typeof(ElementTypes)))
            {
                // get the relevant element collection from the view
                IEnumerable<CApLBEditorLBElement> elements = GetElementsByType(iterType);
                if (elements != null)
                {
                    // get all new elements
                    List<CApLBEditorLBElement> addedItems = (from CApLBEditorLBElement x in elements where x.IsNew select x).ToList();

                    // clear the IsNew indication
                    foreach (CApLBEditorLBElement iterElem in addedItems)
                    {
                        iterElem.IsNew = false;
                    }
                }
            }
        }

        /// <summary>
        /// update the error parameters view elements
        /// </summary>
        private void UpdateErrorParams()
        {
            ErrorParameters.Clear();
            ITxPlcLogicBehaviorParameter[] modelErrParams = null;
            try
            {
                modelErrParams = TxLogicBehaviorEx.GetErrorParameters(ModelElement);
            }
            catch (TxLogicBehaviorLockedWithPasswordException)
            {
            }


            for (int iter = 0; (modelErrParams != null) && iter < modelErrParams.Count(); iter++)
            {
                ITxPlcLogicBehaviorParameter iterParam = modelErrParams[iter];
                CApLBEditorLBElement valueParameterViewItem = new CApLBEditorErrorParameter(this, iterParam as TxPlcLogicBehaviorErrorParameter);
                ErrorParameters.Add(valueParameterViewItem);
            }
        }

        /// <summary>
        /// update the parent interals
        /// </summary>
        private void UpdateParentEquipmentInternals()
        {
            ParentEquipentInternalEntries.Clear();
            ParentEquipentInternalExits.Clear();

            TxPlcLogicBehavior parentLogicBehavior = (ModelElement.Resource.Collection as ITxPlcLogicResource).LogicBehavior;
            ITxPlcLogicBehaviorParameter[] modelInternals = null;
            try
            {
                modelInternals = parentLogicBehavior.Parameters;
            }
            catch (TxLogicBehaviorLockedWithPasswordException)
            {
            }
            for (int iter = 0; (modelInternals != null) && iter < modelInternals.Count(); iter++)
            {
                ITxPlcLogicBehaviorParameter iterParam = modelInternals[iter];
                if ((iterParam is TxPlcLogicBehaviorInternalEntryParameter) && (!m_parentEquipmentInternalEntries.Contains(iterParam as TxPlcLogicBehaviorInternalEntryParameter)))
                {
                    ParentEquipentInternalEntries.Add(iterParam as TxPlcLogicBehaviorInternalEntryParameter);
                }
                if ((iterParam is TxPlcLogicBehaviorInternalExitParameter) && (!m_parentEquipmentInternalExits.Contains(iterParam as TxPlcLogicBehaviorInternalExitParameter)))
                {
                    ParentEquipentInternalExits.Add(iterParam as TxPlcLogicBehaviorInternalExitParameter);
                }
            }
        }

        /// <summary>
        /// delete connections to internal entries and exits which do not exist any more
        /// </summary>
        private void UpdateElementsConnectedToDeletedInternals()
        {
            // we go over the entries
            foreach (CApLBEditorEntry iter in Entries)
            {
                List<TxPlcLogicBehaviorInternalExitParameter> internals = new List<TxPlcLogicBehaviorInternalExitParameter>();
                foreach (var internalIter in iter.ConnectedInternals)
                {
                    if (!ParentEquipentInternalExits.Contains(internalIter))
                    {
                        internals.Add(internalIter);
                    }
                }
                foreach (var internalIter in internals)
                {
                    iter.ConnectedInternals.Remove(internalIter);
                }
                internals.Clear();
            }

            // we go over the exits
            foreach (CApLBEditorExit iter in Exits)
            {
                List<TxPlcLogicBehaviorInternalEntryParameter> internals = new List<TxPlcLogicBehaviorInternalEntryParameter>();
                foreach (var internalIter in iter.ConnectedInternals)
                {
                    if (!ParentEquipentInternalEntries.Contains(internalIter))
                    {
                        internals.Add(internalIter);
                    }
                }
                foreach (var internalIter in internals)
                {
                    iter.ConnectedInternals.Remove(internalIter);
                }
                internals.Clear();
            }
        }

        /// <summary>
        /// Handling remove of internal event
        /// </summary>
        void LogicBehavior_InternalParameterRemoved(object sender, TxPlcLogicBehavior_InternalParameterRemovedEventArgs args)
        {
            UpdateParentEquipmentInternals();
            UpdateElementsConnectedToDeletedInternals();
        }

        /// <summary>
        /// Handling add of internal event
        /// </summary>
        void LogicBehavior_InternalParameterAdded(object sender, TxPlcLogicBehavior_InternalParameterAddedEventArgs args)
        {
            UpdateParentEquipmentInternals();
        }
    }
}
