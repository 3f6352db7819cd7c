/*
 * Expander data extended with the name of a property it binds to.
 */
namespace SolroTor.LBEditor
{
    class CApLBEditorGenericExpanderData : CApLBEditorExpanderData
    {
        public string BindingPropertyName { get; set; }
    }
}
