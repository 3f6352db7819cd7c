/*
 * Builds and caches, in one lazily created instance, the operators, functions and signal operands
 * that an expression editor offers. The private constructor subscribes to document load and
 * unload. Initialize then fills the three lists and subscribes to the current control program's
 * signal-added event, and every signal it picks up gets rename and delete handlers. Added, renamed
 * and deleted signals are mirrored into the Signals collection, each followed by a PropertyChanged
 * for "Signals". Loading a document reruns Initialize and replaces all three lists, while
 * unloading detaches the signal handlers and drops Signals.
 */
using SolroTor.LBEditor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.Ui.WPF;
using System.Windows.Media;
using Tecnomatix.Engineering.Plc;
using Tecnomatix.Engineering.PrivateImplementationDetails;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Collections;

namespace SolroTor.PlcExpression
{
    public class CApPlcExpressionElementsFactory : INotifyPropertyChanged
    {
        /// <summary>
        /// The single shared instance, created on the first read of Instance and never reset, so
        /// document changes are handled by reinitializing it rather than replacing it.
        /// </summary>
        private static CApPlcExpressionElementsFactory m_instance;

        public static CApPlcExpressionElementsFactory Instance
        {
            get
            {
                // The instance is constructed before Initialize is called, so the document events
                // are already hooked when the lists are filled.
                if (m_instance == null)
                {
                    m_instance = new CApPlcExpressionElementsFactory();
                    m_instance.Initialize();
                }

                return m_instance;
            }
        }

        /// <summary>
        /// A fixed list whose Index runs from 0 to 12 in insertion order, rebuilt the same way on
        /// every Initialize.
        /// </summary>
        public List<ITxExpressionOperator> Operators { get; set; }

        /// <summary>
        /// Built-in functions from the enum, followed by the user functions installed when
        /// Initialize ran; a user function installed later appears only after the next Initialize.
        /// </summary>
        public IEnumerable<ITxExpressionOperand> Functions { get; set; }

        /// <summary>
        /// Mirrors the signals of the current control program; it is null between Uninitialize and
        /// the next Initialize.
        /// </summary>
        public ObservableCollection<ITxExpressionOperand> Signals { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        private CApPlcExpressionElementsFactory()
        {
            RegisterDocumentEvents();
        }

        public void Initialize()
        {
            this.Operators = GetOperators();
            this.Functions = GetFunctions();
            this.Signals = GetSignals();
            // Per-signal rename and delete handlers are attached inside GetSignals, so only the
            // program-level add handler is attached here.
            RegisterSignalsEvents();
        }

        public void Uninitialize()
        {
            // Handlers are detached while Signals still holds the operands, because
            // UnRegisterSignalsvents walks that collection to find each signal.
            UnRegisterSignalsvents();
            this.Signals = null;
        }

        private static List<ITxExpressionOperator> GetOperators()
        {
            List<ITxExpressionOperator> operators = new List<ITxExpressionOperator>();
            operators.Add(new CApPlcExpressionOperator() { Index = 0, Name = "AND" });
            operators.Add(new CApPlcExpressionOperator() { Index = 1, Name = "OR" });
            operators.Add(new CApPlcExpressionOperator() { Index = 2, Name = "NOT" });
            operators.Add(new CApPlcExpressionOperator() { Index = 3, Name = "XOR" });
            operators.Add(new CApPlcExpressionOperator() { Index = 4, Name = "-" });
            operators.Add(new CApPlcExpressionOperator() { Index = 5, Name = "+" });
            operators.Add(new CApPlcExpressionOperator() { Index = 6, Name = "*" });
            operators.Add(new CApPlcExpressionOperator() { Index = 7, Name = "/" });
            operators.Add(new CApPlcExpressionOperator() { Index = 8, Name = ">" });
            operators.Add(new CApPlcExpressionOperator() { Index = 9, Name = "<" });
            operators.Add(new CApPlcExpressionOperator() { Index = 10, Name = "=" });
            // Only the parentheses set TextColor, to black; the other operators keep the default
            // of CApPlcExpressionOperator.
            operators.Add(new CApPlcExpressionOperator() { Index = 11, Name = "(", TextColor = Colors.Black });
            operators.Add(new CApPlcExpressionOperator() { Index = 12, Name = ")", TextColor = Colors.Black });
            return operators;
        }

        private static IEnumerable<ITxExpressionOperand> GetFunctions()
        {
            List<ITxExpressionOperand> functions = new List<ITxExpressionOperand>();
            foreach (int func in Enum.GetValues(typeof(TxPlcExpressionFunctionType)))
            {
                int numOfParameters = 0;
                // EdgeDetection and Negation take one parameter, LatchSet and LatchReset take two,
                // and any other enum value keeps zero.
                switch (func)
                {
                    case (int)(TxPlcExpressionFunctionType.EdgeDetection):
                    case (int)(TxPlcExpressionFunctionType.Negation):
                        numOfParameters = 1;
                        break;
                    case (int)(TxPlcExpressionFunctionType.LatchReset):
                    case (int)(TxPlcExpressionFunctionType.LatchSet):
                        numOfParameters = 2;
                        break;
                }
                // The enum member name becomes the display name and its numeric value the Index,
                // and every built-in shares the Boolean category text from the editor's resources.
                functions.Add(new CApPlcExpressionFunctionOperand() 
                { 
                    Name = ((TxPlcExpressionFunctionType)func).ToString(), 
                    Index = func, 
                    NumOfParameters = numOfParameters,
                    Category = CApLBEditorServices.GetResourceManager().GetString("CATEGORY_BOOLEAN")
                });
            }

            // The utility returns its results through ref object parameters, so the names arrive
            // in an ArrayList and each count arrives as a boxed value that is unboxed to int.
            object userFunctionNames = new ArrayList();
            TxLogicBehaviorUserFunctionUtilities.GetInstance().GetInstalledUserFunctionModulesNames(ref userFunctionNames);

            foreach (string s in userFunctionNames as ArrayList)
            {
                object paramsNum = 0;
                TxLogicBehaviorUserFunctionUtilities.GetInstance().GetUserFunctionParametersNum(s, ref paramsNum);
                // User functions get no Index or Category and are flagged IsUserFunction, which
                // sets them apart from the built-ins.
                functions.Add(new CApPlcExpressionFunctionOperand() { Name = s, NumOfParameters = (int)paramsNum, IsUserFunction = true });
            }

            return functions;
        }

        private ObservableCollection<ITxExpressionOperand> GetSignals()
        {
            ObservableCollection<ITxExpressionOperand> signals = new ObservableCollection<ITxExpressionOperand>();
            // Reads only the active document's current program, so signals of other documents are
            // never listed.
            TxPlcProgram program = TxApplication.ActiveDocument.PlcProgramRoot.CurrentPlcProgram;
            if (program == null)
            {
                return signals;
            }
            // The filter keeps only ITxPlcSignal objects, so the cast in the foreach holds for
            // every entry.
            TxTypeFilter filter = new TxTypeFilter(typeof(ITxPlcSignal));
            TxObjectList signalsList = program.GetSignals(filter);
            foreach (ITxPlcSignal signal in signalsList)
            {
                signals.Add(new CApPlcExpressionSignalOperand() { Name = signal.Name, Object = signal });
                // Each listed signal gets rename and delete handlers, so its operand can be kept
                // in step with it.
                RegisterSignalEvents(signal);
            }

            return signals;
        }

        private void RegisterDocumentEvents()
        {
            // Registered once, from the private constructor; the unloading handler is attached to
            // the document that is active at that moment.
            TxApplication.DocumentCollection.DocumentLoaded += new TxDocumentCollection_DocumentLoadedEventHandler(DocumentCollection_DocumentLoaded);
            TxApplication.ActiveDocument.Unloading += new TxDocument_UnloadingEventHandler(ActiveDocument_Unloading);
        }

        private void RegisterSignalsEvents()
        {
            TxPlcProgram program = TxApplication.ActiveDocument.PlcProgramRoot.CurrentPlcProgram;
            if (program != null)
            {
                // With no current program, no add handler is attached, and signals added later are
                // not picked up until the next Initialize.
                program.SignalAdded += new TxPlcProgram_SignalAddedEventHandler(program_SignalAdded);
            }
        }

        private void UnRegisterSignalsvents()
        {
            TxPlcProgram program = TxApplication.ActiveDocument.PlcProgramRoot.CurrentPlcProgram;
            if (program != null)
            {
                // Removing a newly created delegate detaches the earlier one, because delegate
                // equality compares target and method.
                program.SignalAdded -= new TxPlcProgram_SignalAddedEventHandler(program_SignalAdded);
            }

            foreach (ITxExpressionOperand operand in Signals)
            {
                ITxPlcSignal signal = operand.Object as ITxPlcSignal;
                if (signal != null)
                {
                    UnRegisterSignalEvents(signal);
                }
            }
        }

        private void RegisterSignalEvents(ITxPlcSignal signal)
        {
            signal.NameChanged += new TxObject_NameChangedEventHandler(OnSignal_NameChanged);
            signal.Deleted += new TxObject_DeletedEventHandler(OnSignal_Deleted);
        }

        private void UnRegisterSignalEvents(ITxPlcSignal signal)
        {
            signal.NameChanged -= new TxObject_NameChangedEventHandler(OnSignal_NameChanged);
            signal.Deleted -= new TxObject_DeletedEventHandler(OnSignal_Deleted);
        }

        private void program_SignalAdded(object sender, TxPlcProgram_SignalAddedEventArgs args)
        {
            ITxPlcSignal signal = (ITxPlcSignal)args.AddedSignal;
            if (signal != null)
            {
                // The new operand is appended at the end, after the signals read during
                // Initialize.
                this.Signals.Add(new CApPlcExpressionSignalOperand() { Name = signal.Name, Object = signal } );
                RegisterSignalEvents(signal);
            }
            // Raised on every add event, even when the added object is not a signal.
            NotifyPropertyChanged("Signals");
        }

        private void OnSignal_Deleted(object sender, TxObject_DeletedEventArgs args)
        {
            if (sender is ITxPlcSignal)
            {
                // Finds the operand whose Object is the deleted signal; removing it from the
                // ObservableCollection also raises CollectionChanged for bound views.
                CApPlcExpressionSignalOperand operand = this.Signals.Where(x => x.Object == sender).ToList().First() as CApPlcExpressionSignalOperand;
                if (operand != null)
                {
                    this.Signals.Remove(operand);
                }
                // Detached after the removal, so a deleted signal no longer calls back into this
                // instance.
                UnRegisterSignalEvents(sender as ITxPlcSignal);
            }
            NotifyPropertyChanged("Signals");
        }

        private void OnSignal_NameChanged(object sender, TxObject_NameChangedEventArgs args)
        {
            if (sender is ITxPlcSignal)
            {
                // Uses the same lookup as on delete, but only the operand's Name is updated, so
                // the operand keeps its place in the collection.
                CApPlcExpressionSignalOperand operand = this.Signals.Where(x => x.Object == sender).ToList().First() as CApPlcExpressionSignalOperand;
                if (operand != null)
                {
                    operand.Name = (sender as ITxPlcSignal).Name;
                }
            }
            NotifyPropertyChanged("Signals");
        }

        private void DocumentCollection_DocumentLoaded(object sender, TxDocumentCollection_DocumentLoadedEventArgs args)
        {
            // Rebuilds operators, functions and signals for the loaded document and subscribes to
            // the add event of its current program.
            Initialize();
        }

        private void ActiveDocument_Unloading(object sender, TxDocument_UnloadingEventArgs args)
        {
            Uninitialize();
        }

        protected void NotifyPropertyChanged(String info)
        {
            // Raises the event only when at least one listener is attached; with none, the call
            // does nothing.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}
