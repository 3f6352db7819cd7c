/*
 * Defines the XML shape of a module export and builds it from live PLC modules. The export holds
 * one list of module views, each with its expression entries stored as text, and one list of the
 * signal definitions that those expressions and their result signals use. The parameterless
 * constructors are there for XmlSerializer, which needs them to read a file back.
 */
using EngineeringInternalExtension;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Tecnomatix.Engineering;

namespace SolroTor.ImportExportModules
{
    [Serializable]
    [XmlRoot("ExportModulesData")]
    public class ExportModulesData
    {
        #region public members
        /// <summary>
        /// Written as an attribute on the root element.
        /// </summary>
        [XmlAttribute]
        public string Version = "1";
        public List<PlcSignal> SignalsList { get; set; }
        public List<PlcModule> PlcModules { get; set; }
        #endregion

        public ExportModulesData() { }

        /// <summary>
        /// Signals are added in order of first use. Whether a signal counts as already present
        /// depends on how PlcSignal defines equality, since List.Contains uses Equals.
        /// </summary>
        public ExportModulesData(IEnumerable<ITxPlcModule> modules)
        {
            var modulesSelection = modules.Select(txPlcModule => PlcModule.CreateModuleView(txPlcModule));
            this.PlcModules = new List<PlcModule>(modulesSelection);
            this.SignalsList = new List<PlcSignal>();
            foreach (ITxPlcModule module in modules)
            {
                foreach (ITxPlcModuleEntry moduleEntry in module.PlcEntries)
                {
                    if (moduleEntry is ITxPlcModuleExpression)
                    {
                        var expression = moduleEntry as ITxPlcModuleExpression;
                        var signalsList = expression.Expression.GetSignalsFromExpression();
                        // The filter is evaluated lazily while AddRange consumes it, so it also
                        // sees signals added earlier from the same expression.
                        var signalsToAddList = signalsList.Where(signal => !SignalsList.Contains(new PlcSignal(signal as ITxPlcSignal)));
                        this.SignalsList.AddRange(signalsToAddList.Select(signal => new PlcSignal(signal as ITxPlcSignal)));
                        if (expression.ResultSignal != null)
                        {
                            var plcSignal = new PlcSignal(expression.ResultSignal);
                            if (!this.SignalsList.Contains(plcSignal))
                            {
                                this.SignalsList.Add(plcSignal);
                            }
                        }
                    }
                }
            }
        }

    }

    public class PlcModule
    {
        #region public members
        //class members
        [XmlAttribute]
        public string Name { get; set; }

        public string Comment { get; set; }

        public List<ResultSignal> EntriesList { get; set; }
        #endregion

        public PlcModule() {}

        public static PlcModule CreateModuleView(ITxPlcModule plcModule) 
        {
            return new PlcModule(plcModule);
        }

        /// <summary>
        /// Keeps only entries that are ITxPlcModuleExpression; other entry kinds are not exported.
        /// </summary>
        private PlcModule(ITxPlcModule plcModule)
        {
            this.Name = plcModule.Name;
            this.Comment = plcModule.Comment;
            this.EntriesList = new List<ResultSignal>();
            foreach (ITxPlcModuleEntry moduleEntry in plcModule.PlcEntries)
            {
                if (moduleEntry is ITxPlcModuleExpression)
                {
                    var expression = moduleEntry as ITxPlcModuleExpression;
                    this.EntriesList.Add(new ResultSignal(expression));
                }
            }
        }
     }

    public class ResultSignal
    {
        //class members
        [XmlAttribute]
        public string Name {get; set;}
        public string Expression { get; set; }

        public ResultSignal() {}

        /// <summary>
        /// Stores the result signal's name and the expression as text; ImportModules parses that
        /// text again with the expression builder.
        /// </summary>
        public ResultSignal(ITxPlcModuleExpression moduleEntry)
        {
            if (moduleEntry.ResultSignal != null)
            {
                this.Name = moduleEntry.ResultSignal.Name;
            }
            else
            {
                // A missing result signal is exported under the DELETED_SIGNAL name. On import,
                // that name fails the signal-list check unless SignalsList holds a signal with
                // that name.
                this.Name = SolroTorResources.DELETED_SIGNAL;
            }
            this.Expression = moduleEntry.Expression.ToString();
        }
    }
}
