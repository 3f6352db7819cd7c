// Stand-in, for Mono (which has no WPF), of WPF's window and of the control types that a window class of
// the plug-in holds in its fields; not WPF. They are empty: nothing is shown. They let a logic class test
// whether an object is such a window (a type test loads the window class and the types of its fields).
namespace System.Windows
{
    public class Window
    {
    }
}

namespace System.Windows.Markup
{
    /// <summary>The interface by which compiled XAML hooks the event setters of its styles.</summary>
    public interface IStyleConnector
    {
        void Connect(int connectionId, object target);
    }
}

namespace System.Windows.Controls
{
    public class UserControl
    {
    }

    public class ListView
    {
    }

    public class GridViewColumn
    {
    }

    public class GridViewColumnHeader
    {
    }

    public class ColumnDefinition
    {
    }

    public class RowDefinition
    {
    }

    public class TextBox
    {
    }

    public class ComboBox
    {
    }

    public class Button
    {
    }

    public class ToolTip
    {
    }
}

namespace System.Windows.Documents
{
    public abstract class Adorner
    {
    }
}
