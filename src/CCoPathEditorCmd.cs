/*
 * Adds a toolbar command that brings up a Path Editor viewer. On execution it first looks for an
 * existing Path Editor viewer that is hidden and shows it. Only if none is hidden does it open a
 * new instance and make it the active viewer. Display strings come from the SolroTor resource
 * class, icons from embedded resource names, and availability from an enabler that keeps the
 * command enabled.
 */
namespace SolroTor
{
    using System.Collections.Generic;
    using Tecnomatix.Engineering;
    using EngineeringInternalExtension;

    public class CCoPathEditorCmd : TxButtonCommand
    {
        /// <summary>
        /// Created once per command object and returned on every read of CommandEnabler.
        /// </summary>
        private CCoPathEditorCmdEnabler m_enabler = new CCoPathEditorCmdEnabler();

        public override string Bitmap
        {
            get
            {
                return "PathEditor.Resources.PathEditor.bmp";
            }
        }
        public override string LargeBitmap
        {
            get
            {
                return "PathEditor.Resources.PathEditor_LARGE.png";
            }
        }

        /// <see cref="TxTreeKeyCommand.Category"/>
        public override string Category
        {
            get
            {
                return SolroTorResources.PATH_EDITOR_CATEGORY;
            }
        }

        /// <see cref="TxButtonCommand.CommandEnabler"/>
        public override ITxCommandEnabler CommandEnabler
        {
            get
            {
                return m_enabler;
            }
        }

        /// <see cref="TxTreeKeyCommand.Description"/>
        public override string Description
        {
            get
            {
                return SolroTorResources.PATH_EDITOR_DESCRIPTION;
            }
        }

        /// <see cref="TxTreeKeyCommand.Tooltip"/>
        public override string Tooltip
        {
            get
            {
                return SolroTorResources.PATH_EDITOR_TOOLTIP;
            }
        }

        /// <see cref="TxTreeKeyCommand.Name"/>
        public override string Name
        {
            get
            {
                return SolroTorResources.PATH_EDITOR_NAME;
            }
        }

        public override void Execute(object cmdParams)
        {
            // The viewer list comes from the viewers manager on each run, so viewers opened by
            // earlier runs are included.
            List<ITxPathEditorViewer> viewers = TxApplication.ViewersManager.PathEditorViewers;

            // Stops at the first hidden viewer. If the list is empty, or every viewer is already
            // visible, the loop falls through and a new instance is opened, so each such click
            // adds another viewer.
            foreach (ITxPathEditorViewer viewerInterface in viewers)
            {
                TxViewerControl viewer = viewerInterface as TxViewerControl;

                if (!TxApplication.ViewersManager.IsViewerVisible(viewer))
                {
                    TxApplication.ViewersManager.ShowViewer(viewer, true);
                    // Returning here skips opening a new instance; the shown viewer is not made
                    // the active viewer.
                    return;
                }
            }

            // Open PathEditor viewer instance
            TxViewerControl newViewer = TxApplication.ViewersManager.OpenViewerInstance("Path Editor");

            // OpenViewerInstance may return null, in which case no viewer is activated.
            if (newViewer != null)
            {
                TxViewersManagerEx.SetActiveViewer(newViewer);
            }
        }
    }
}
