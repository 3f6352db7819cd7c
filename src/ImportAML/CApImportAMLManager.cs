/*
 * Imports logic blocks from a PLCopen XML file into the current study. The interactive path has
 * the user pick a file and parses it into a list of CApLBData. It then takes the target resource
 * scope from the current selection, hands the list to CApLBCreator, and reports the outcome in
 * message boxes or an error window. A second entry point runs the same parse-and-create chain for
 * a given file and scope with no dialogs: it makes that scope the active selection for the run and
 * restores the previous selection afterwards. All user-facing text comes from the
 * SolroTorResources resource set, and progress goes to the logger.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Resources;
using System.Collections;

using Tecnomatix.Engineering;
using Tecnomatix.Engineering.PrivateImplementationDetails;
using Tecnomatix.Engineering.Utilities;
using static SolroTor.ImportAML.CApImportAMLLogger;

namespace SolroTor.ImportAML
{
    public class CApImportAMLManager
    {
        /// <summary>
        /// Supplies the localized titles and messages for every dialog and error table; both
        /// constructors bind it to the same resource set in this assembly.
        /// </summary>
        private ResourceManager resMgr;
        private readonly ILogger logger;

        #region Constructor
        /// <summary>
        /// The parameterless form creates its own DummyCommandLogger instead of taking a logger
        /// from the caller.
        /// </summary>
        public CApImportAMLManager()
        {
            logger = new DummyCommandLogger();
            resMgr = new ResourceManager("SolroTor.SolroTorResources", this.GetType().Assembly);
        }

        public CApImportAMLManager(ILogger _logger)
        {
            logger = _logger;
            resMgr = new ResourceManager("SolroTor.SolroTorResources", this.GetType().Assembly);
        }
        #endregion

        #region Public Method
        public void ImportPLCopenXML()
        {
            string xmlFile;
            IList<CApLBData> LBList;

            // The && short-circuits, so parsing runs only after a file was chosen. A false from
            // either step ends the import, and the parse step has already shown its own error by
            // then.
            if (BrowsePLCopenXML(out xmlFile) && ParsePLCopenXML(xmlFile, out LBList))
            {
                // When IsTcAnyPlatform is true and no single selected object is an
                // ITxObjectCollection, this is null, and the import then ends without creating
                // anything or showing a message.
                ITxObjectCollection resourceScope = this.GetSelectedResourceScope();
                if ((resourceScope != null) && (LBList != null))
                {
                    // A file that parses but yields zero entries is not treated as an error; the
                    // user gets an informational notice naming the file.
                    if (LBList.Count != 0)
                    {
                        CreateLBs(LBList, resourceScope);
                    }
                    else
                    {
                        string msg = string.Format(resMgr.GetString("IMPORT_PLCOPEN_NO_LBS_FOUND"), Path.GetFileName(xmlFile));
                        TxMessageBox.Show(msg, resMgr.GetString("IMPORT_PLCOPEN_NAME"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                }
            }
        }
        #endregion

        #region Test Method
        public bool ImportPLCopenXMLTest(string xmlFile, ITxObjectCollection resourceScope)
        {
            // Captures the current selection so it can be put back at the end, whatever the
            // outcome.
            TxObjectList prevActiveSelection = TxApplication.ActiveSelection.GetAllItems();
            IList<CApLBData> LBList;
            bool success = true;
            try
            {
                {
                    TxObjectList selectionList = new TxObjectList();
                    selectionList.Add(resourceScope);
                    // The given scope becomes the active selection while the import runs, just as
                    // the interactive path reads its scope from the selection.
                    TxApplication.ActiveSelection.SetItems(selectionList);
                }

                CApPLCopenParser PLCopenParser = new CApPLCopenParser();

                success = PLCopenParser.Load(xmlFile);
                if (success)
                {
                    LBList = PLCopenParser.LBList;
                    // OverwriteExistingLB tells the creator to overwrite instead of prompting,
                    // unlike the AskUser mode used in CreateLBs.
                    CApLBCreator LBCreator = new CApLBCreator(logger, LBList, resourceScope, CApLBImportToExistingLBAction.OverwriteExistingLB);
                    LBCreator.execute();
                }
            }
            catch (Exception)
            {
                // Any exception from loading or creating becomes a false result; nothing is
                // rethrown, so the selection restore below still runs.
                success = false;
            }

            TxApplication.ActiveSelection.SetItems(prevActiveSelection);

            // True only when Load succeeded and nothing threw; the creator's per-block result
            // lists are not examined.
            return success;
        }
        #endregion

        #region Private Method
        private bool BrowsePLCopenXML(out string xmlFile)
        {
            logger.LogMessage(new InformationalMessage("+BrowsePLCopenXML"));

            // This is the Microsoft.Win32 dialog, whose ShowDialog returns a nullable bool, hence
            // the comparison with true. A cancelled dialog gives false or null, and both count as
            // no selection.
            Microsoft.Win32.OpenFileDialog ofd = new Microsoft.Win32.OpenFileDialog();
            ofd.CheckFileExists = true;
            ofd.CheckPathExists = true;
            ofd.DefaultExt = ".xml";
            ofd.Filter = "PLCopen xml|*.xml|All Files|*.*";
            ofd.Multiselect = false;
            ofd.Title = resMgr.GetString("IMPORT_PLCOPEN_NAME");
            if ((ofd.ShowDialog() == true))
            {
                xmlFile = ofd.FileName;
                logger.LogMessage(new InformationalMessage(string.Format("-BrowsePLCopenXML: '{0}'", xmlFile)));
                return true;
            }
            else
            {
                // The out parameter must be assigned on every path; this null is not used, because
                // the caller stops on false.
                xmlFile = null;
                logger.LogMessage(new InformationalMessage(string.Format("-BrowsePLCopenXML: no PLCopen XML file was selected.")));
                return false;
            }
        }

        private bool ParsePLCopenXML(string xmlFile, out IList<CApLBData> LBList)
        {
            // Starting at null makes the final return false on both the rejected-file branch and
            // the exception branch.
            LBList = null;
            logger.LogMessage(new InformationalMessage(string.Format("+ParsePLCopenXML('{0}')", Path.GetFileName(xmlFile))));

            try
            {
                CApPLCopenParser PLCopenParser = new CApPLCopenParser();

                // When Load returns false, the user sees the localized invalid-file message, and
                // the parser's own ErrorMessage is logged after it for detail.
                if (PLCopenParser.Load(xmlFile))
                {
                    LBList = PLCopenParser.LBList;
                }
                else
                {
                    string msg = string.Format(resMgr.GetString("IMPORT_PLCOPEN_INVALID_XML"), Path.GetFileName(xmlFile));
                    TxMessageBox.Show(msg, resMgr.GetString("IMPORT_PLCOPEN_NAME"), MessageBoxButtons.OK, MessageBoxIcon.Error);

                    logger.LogMessage(new ErrorMessage(msg));
                    logger.LogMessage(new ErrorMessage(PLCopenParser.ErrorMessage));
                }
            }
            catch (Exception ex)
            {
                string msg = string.Format(resMgr.GetString("IMPORT_PLCOPEN_INVALID_XML"), Path.GetFileName(xmlFile));
                TxMessageBox.Show(msg + "\n\r" + ex.Message, resMgr.GetString("IMPORT_PLCOPEN_NAME"), MessageBoxButtons.OK, MessageBoxIcon.Error);

                logger.LogMessage(new ErrorMessage(msg), ex);
            }

            if (LBList != null)
            {
                logger.LogMessage(new InformationalMessage(string.Format("-ParsePLCopenXML('{0}'): found {1} logic resources.", Path.GetFileName(xmlFile), LBList.Count)));
            }

            // Success means a list was obtained, so an empty list still returns true and lets the
            // caller report that nothing was found.
            return (LBList != null);
        }

        /// <summary>
        /// Takes the scope from the selection only when exactly one object is selected. Outside
        /// IsTcAnyPlatform that object must be a TxCompoundResource or a TxComponent with
        /// IsEquipment set. Otherwise, for example with two objects selected or one component that
        /// is not equipment, the physical root is used. Under IsTcAnyPlatform any single object is
        /// accepted and cast to ITxObjectCollection, which yields null if it is not one, and there
        /// is no fallback.
        /// </summary>
        private ITxObjectCollection GetSelectedResourceScope()
        {
            ITxObjectCollection resourceScope = null;
            var selection = TxApplication.ActiveSelection.GetItems();
            bool isTcAnyPlatform = TxTcUtilities.IsTcAnyPlatform;
            if (selection != null && selection.Count == 1)
            {
                var sel0 = selection[0];
                if (isTcAnyPlatform || sel0 is TxCompoundResource || (sel0 is TxComponent && (sel0 as TxComponent).IsEquipment))
                {
                    resourceScope = sel0 as ITxObjectCollection;
                }
            }

            // Default resources scope in Process Simulate only. In TC it should be null
            if (!isTcAnyPlatform && resourceScope == null)
            {
                resourceScope = TxApplication.ActiveDocument.PhysicalRoot;
            }

            return resourceScope;
        }

        /// <summary>
        /// Builds the scope label for the CreateLBs log line. Outside IsTcAnyPlatform the physical
        /// root is shown as "PhysicalRoot". If reading the name throws, for example on a null
        /// scope, the catch returns the empty string or the name already read, so this call does
        /// not throw.
        /// </summary>
        private string GetResourceScopeName(ITxObjectCollection resourceScope)
        {
            string resourceScopeName = "";
            try
            {
                resourceScopeName = resourceScope.Name;
                bool isTcAnyPlatform = TxTcUtilities.IsTcAnyPlatform;
                if (!isTcAnyPlatform && resourceScope == TxApplication.ActiveDocument.PhysicalRoot)
                {
                    resourceScopeName = "PhysicalRoot";
                }
            }
            catch
            {
                // Do nothing
            }
            return resourceScopeName;
        }

        private void CreateLBs(IList<CApLBData> LBList, ITxObjectCollection resourceScope)
        {
            logger.LogMessage(new InformationalMessage(string.Format("+CreateLBs count={0} resourceScope={1}", LBList.Count, GetResourceScopeName(resourceScope))));

            try
            {
                // AskUser lets the creator consult the user about logic blocks that already exist.
                // Its result lists (created, overwritten, skipped, duplicate, failed, partially
                // imported) drive all the reporting below.
                CApLBCreator LBCreator = new CApLBCreator(logger, LBList, resourceScope, CApLBImportToExistingLBAction.AskUser);
                LBCreator.execute();
                string msg = string.Format("-CreateLBs: duplicateLBs={0} failedLBs={1} createdLBs={2} overwrittenLBs={3} skippedLBs={4} partiallyImportedLBs={5}.",
                                            LBCreator.DuplicateLBs.Count,
                                            LBCreator.FailedLBs.Count,
                                            LBCreator.CreatedLBs.Count,
                                            LBCreator.OverwrittenLBs.Count,
                                            LBCreator.SkippedLBs.Count,
                                            LBCreator.PartiallyImportedLBs.Count);
                logger.LogMessage(new InformationalMessage(msg));
                logger.WriteMessages();

                // Skipped blocks alone are not errors: a run where some blocks are skipped and the
                // rest created ends in the success message. Skipped names appear as warnings only
                // when something else went wrong.
                bool hasErrors = (LBCreator.DuplicateLBs.Count != 0) || (LBCreator.FailedLBs.Count != 0) || (LBCreator.PartiallyImportedLBs.Count != 0);

                if (hasErrors)
                {
                    // Each Hashtable key is a localized heading, and its value is the array of
                    // entries listed under that heading in TxErrorWindow.
                    Hashtable errorsTable = new Hashtable();

                    if (LBCreator.FailedLBs.Count != 0)
                        errorsTable.Add(resMgr.GetString("IMPORT_PLCOPEN_SOME_LBS_FAILED"), LBCreator.FailedLBs.ToArray());

                    if (LBCreator.DuplicateLBs.Count != 0)
                        errorsTable.Add(resMgr.GetString("IMPORT_PLCOPEN_DUPLICATE_LBS"), LBCreator.DuplicateLBs.ToArray());

                    Hashtable warningsTable = new Hashtable();

                    if (LBCreator.SkippedLBs.Count != 0)
                        warningsTable.Add(resMgr.GetString("IMPORT_PLCOPEN_SKIPPED_LBS"), LBCreator.SkippedLBs.ToArray());

                    // Each partially imported block gets its own warning heading, formatted with
                    // its name, which holds that block's own list of entries.
                    foreach (string lbName in LBCreator.PartiallyImportedLBs.Keys)
                    {
                        msg = string.Format(resMgr.GetString("IMPORT_PLCOPEN_PARTIALLY_IMPORTED_LB"), lbName);

                        warningsTable.Add(msg, LBCreator.PartiallyImportedLBs[lbName].ToArray());
                    }

                    TxErrorWindow.ShowDialog(resMgr.GetString("IMPORT_PLCOPEN_NAME"),
                                             resMgr.GetString("IMPORT_PLCOPEN_PARTIAL_SUCCESS"),
                                             errorsTable,
                                             warningsTable,
                                             true);
                }
                else
                {
                    // Created and overwritten both count as success. A count of exactly one gives
                    // the singular text. Any other count goes through the formatted plural text,
                    // including zero when every block was skipped; for example, 2 created plus 1
                    // overwritten shows 3.
                    int succeededLBs = LBCreator.CreatedLBs.Count + LBCreator.OverwrittenLBs.Count;
                    msg = succeededLBs == 1 ? resMgr.GetString("IMPORT_PLCOPEN_SUCCEEDED1") : string.Format(resMgr.GetString("IMPORT_PLCOPEN_SUCCEEDED"), LBCreator.CreatedLBs.Count + LBCreator.OverwrittenLBs.Count);
                    TxMessageBox.Show(msg, resMgr.GetString("IMPORT_PLCOPEN_NAME"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch (Exception ex)
            {
                // Any exception during creation or reporting ends here; the user sees the
                // localized failure text followed by the exception message, and both are logged.
                string msg = resMgr.GetString("IMPORT_PLCOPEN_FAILED");
                TxMessageBox.Show(msg + "\n\r" + ex.Message, resMgr.GetString("IMPORT_PLCOPEN_NAME"), MessageBoxButtons.OK, MessageBoxIcon.Error);

                logger.LogMessage(new ErrorMessage(msg), ex);
            }
        }
        #endregion
    }
}
