// Placeholder until the LB editor command (DnCopLBEditorCmd.cs, still out of the build) comes in: the
// editor window takes its logic behavior off the command's list of those in editing when it closes.
// Delete this file when DnCopLBEditorCmd.cs is brought into the build; that file holds the same list.
using System.Collections.Generic;
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.Plc;

namespace SolroTor
{
    /// <summary>
    /// The part of the LB editor command that the editor window uses: the logic behaviors in editing.
    /// </summary>
    public class CCopLBEditorCmd
    {
        private static List<TxPlcLogicBehavior> m_LBsInEditing = new List<TxPlcLogicBehavior>();

        /// <summary>
        /// Gets the logic behaviors that an editor window has open.
        /// </summary>
        public static List<TxPlcLogicBehavior> LBsInEditing
        {
            get { return m_LBsInEditing; }
        }
    }
}
