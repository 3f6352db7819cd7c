/*
 * Describes one expander in the editor panel: its header, row, default and current expansion,
 * content control and enabled flag. The current expansion is stored in the editor's tab data for
 * the selected element's type, keyed by header text.
 */
using System;
using System.Windows.Controls;

namespace SolroTor.LBEditor
{
    public class CApLBEditorExpanderData
    {
        public string Header { get; set; }
        public int Row { get; set; }
        public bool IsExpandedByDefault { get; set; }

        public bool IsExpanded
        {
            get
            {
                bool rIsExpanded = this.IsExpandedByDefault;
                // Finds the editor view model through the content control's resources, so Content
                // must be set before IsExpanded is read or written.
                CApLBEditorLBEditor lEditor = this.Content.FindResource("lbEditorVM") as CApLBEditorLBEditor;
                if (lEditor != null && lEditor.SelectedElement != null)
                {
                    CApTabData lTabData = lEditor.GetTabDataByType(lEditor.SelectedElement.Type);
                    if (lTabData.ExpandersStates.ContainsKey(this.Header))
                    {
                        rIsExpanded = lTabData.ExpandersStates[this.Header];
                    }
                }
                return rIsExpanded;
            }
            set
            {
                CApLBEditorLBEditor lEditor = this.Content.FindResource("lbEditorVM") as CApLBEditorLBEditor;
                if (lEditor != null && lEditor.SelectedElement != null)
                {
                    CApTabData lTabData = lEditor.GetTabDataByType(lEditor.SelectedElement.Type);
                    if (lTabData.ExpandersStates.ContainsKey(this.Header))
                    {
                        lTabData.ExpandersStates[this.Header] = value;
                    }
                    else
                    {
                        // A header not yet seen in this tab gets a new entry. Writes made with no
                        // editor or no selection are dropped.
                        lTabData.ExpandersStates.Add(this.Header, value);
                    }
                }
            }
        }

        public UserControl Content { get; set; }
        public bool IsEnabled { get; set; }

        public CApLBEditorExpanderData()
        {
            IsEnabled = true;
        }

    }
}
