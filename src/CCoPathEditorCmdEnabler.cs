/*
 * Command enabler that always reports true, so the command is never disabled.
 */
namespace SolroTor
{
    using Tecnomatix.Engineering;

    public class CCoPathEditorCmdEnabler : ITxCommandEnabler
    {
        public bool Enable
        {
            get
            {
                return true;
            }
        }
    }
}
