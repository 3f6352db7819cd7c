/*
 * Immutable message attached to a mapping entry: a severity of Warning, Error or SyntaxError plus
 * text, both fixed by the constructor in readonly fields.
 */
namespace SolroTor
{
    public class DnPlcSignalMappingEntryNotification
    {
        public enum eSeverity
        {
            Warning,
            Error,
            SyntaxError
        };

        public readonly DnPlcSignalMappingEntryNotification.eSeverity Severity;
        public readonly string Text;

        public DnPlcSignalMappingEntryNotification(DnPlcSignalMappingEntryNotification.eSeverity severity, string text)
        {
            Severity = severity;
            Text = text;
        }
    }

}
