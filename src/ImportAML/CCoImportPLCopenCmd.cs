/*
 * Provides the toolbar command that runs a PLCopen XML import inside one undo transaction. Execute
 * opens a command logger, passes it to CApImportAMLManager to run the import and closes the
 * logger, while the finally ends the transaction even when the import throws. Display texts come
 * from the SolroTor resources, and enabling is left to a CCoImportPLCopenCmdEnabler created once
 * with the command.
 */
using System;
using System.Linq;
using System.Text;
using System.Resources;
using System.Reflection;

using Tecnomatix.Engineering;

namespace SolroTor.ImportAML
{
    using IcException = System.Runtime.InteropServices.COMException;
    
    using Ic = Tecnomatix.Engineering;
    using InCm = Tecnomatix.Engineering.Plc;

    /// <summary>
    /// Command that imports logic blocks from a PLCopen XML file.
    /// </summary>
    public sealed class CCoImportPLCopenCmd : TxButtonCommand
    {
        CCoImportPLCopenCmdEnabler m_enabler;

        public CCoImportPLCopenCmd()
            : base()
        {
            m_enabler = new CCoImportPLCopenCmdEnabler();
        }

        /// <summary>
        /// If the import throws, LogCommandEnd and Close are skipped, because the finally only ends
        /// the transaction.
        /// </summary>
        public override void Execute(object cmdParams)
        {
            TxApplication.ActiveUndoManager.StartTransaction();
            try
            {
                // Logging ON
                SolroTor.ImportAML.CApImportAMLLogger.CommandLogger logger = new SolroTor.ImportAML.CApImportAMLLogger.CommandLogger(Name);
                // The logger is opened under the current operating-system user name.
                logger.Open(System.Environment.UserName);
                logger.LogCommandStart();

                ImportAML.CApImportAMLManager importAMLManager = new ImportAML.CApImportAMLManager(logger);
                importAMLManager.ImportPLCopenXML();
                // Logging OFF
                logger.LogCommandEnd();
                logger.Close();
            }
            finally
            {
                TxApplication.ActiveUndoManager.EndTransaction();
            }
        }


        public override string Category
        {
            get
            {
                return GetResourceManager().GetString("IMPORT_PLCOPEN_CATEGORY");
            }
        }

        public override string Name
        {
            get
            {
                return GetResourceManager().GetString("IMPORT_PLCOPEN_NAME");
            }
        }

        public override string Bitmap
        {
            get
            {
                return GetResourceManager().GetString("IMPORT_PLCOPEN_BITMAP");
            }
        }

        public override string LargeBitmap
        {
            get
            {
                return GetResourceManager().GetString("IMPORT_PLCOPEN_LARGEBITMAP");
            }
        }

        public override string Tooltip
        {
            get
            {
                return GetResourceManager().GetString("IMPORT_PLCOPEN_TOOLTIP");
            }
        }

        public override string Description
        {
            get
            {
                return GetResourceManager().GetString("IMPORT_PLCOPEN_DESCRIPTION");
            }
        }

        /// <summary>
        /// Returns the same enabler instance every time, so its cached selection state persists
        /// between queries.
        /// </summary>
        public override ITxCommandEnabler CommandEnabler
        {
            get
            {
                return m_enabler;
            }
        }

        /// <summary>
        /// A new ResourceManager is built on every call; each property reads its key from the
        /// SolroTor.SolroTorResources resources embedded in this assembly.
        /// </summary>
        private ResourceManager GetResourceManager()
        {
            return new ResourceManager("SolroTor.SolroTorResources", this.GetType().Assembly);
        }
    }
}
