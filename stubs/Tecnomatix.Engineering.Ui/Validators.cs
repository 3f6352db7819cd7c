// Stand-in for the host application's WinForms controls (Tecnomatix.Engineering.Ui); not the product's code.
using System.Linq;

namespace Tecnomatix.Engineering.Ui
{
    /// <summary>Turns the text a user types into an object and checks picked objects.</summary>
    public interface ITxValidator
    {
        ITxObject GetObject(string text);
        string GetText(ITxObject obj);
        bool IsValidObject(ITxObject obj, out string errorMessage);
        bool IsValidText(string text, out string errorMessage);
    }

    /// <summary>Accepts the objects that pass the filter; a text names such an object.</summary>
    public class TxTypeFilterValidator : ITxValidator
    {
        private readonly ITxTypeFilter m_filter;

        public TxTypeFilterValidator(ITxTypeFilter filter)
        {
            m_filter = filter;
        }

        public ITxObject GetObject(string text)
        {
            return TxApplication.ActiveDocument.GetObjectsByName(text).FirstOrDefault(m_filter.DoesPassFilter);
        }

        public string GetText(ITxObject obj)
        {
            return obj.Name;
        }

        public bool IsValidObject(ITxObject obj, out string errorMessage)
        {
            bool valid = m_filter.DoesPassFilter(obj);
            errorMessage = valid ? null : "Invalid object";
            return valid;
        }

        public bool IsValidText(string text, out string errorMessage)
        {
            bool valid = GetObject(text) != null;
            errorMessage = valid ? null : "Invalid object";
            return valid;
        }
    }

    public enum TxPickLevel
    {
        All,
        PL_ITEM = All,
        TxPickLevel_Item = All,
        tx_pick_conveyor_curve
    }

    public enum TxValidatorType
    {
        NoValidation,
        VT_NONE = NoValidation
    }

    public enum TxGridColumnType
    {
        TG_COLUMN_OBJECT,
        String_t,
        Object = TG_COLUMN_OBJECT
    }

    public class TxGridColumnData
    {
        public string Title { get; private set; }

        public void Init(string title, TxGridColumnType type)
        {
            Title = title;
        }
    }

    public class TxGridColumnDataCollection : System.Collections.Generic.List<TxGridColumnData>
    {
        public void AddItem(TxGridColumnData column)
        {
            Add(column);
        }
    }

    public class TxGridDescription
    {
        public TxGridColumnDataCollection Columns { get; private set; }

        public void SetData(TxGridColumnDataCollection columns, int fixedColumns)
        {
            Columns = columns;
        }
    }
}

namespace Tecnomatix.Engineering.Ui.Controls
{
    // A namespace that the plug-in imports but takes nothing from.
    internal static class NamespaceHolder
    {
    }
}

namespace Tecnomatix.Engineering.Ui.DataSource
{
    // A namespace that the plug-in imports but takes nothing from.
    internal static class NamespaceHolder
    {
    }
}

namespace Tecnomatix.Engineering.Ui.Grids
{
    // A namespace that the plug-in imports but takes nothing from.
    internal static class NamespaceHolder
    {
    }
}
