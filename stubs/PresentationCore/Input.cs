// Stand-in, for Mono (which has no WPF), of the WPF mouse cursor that the plug-in's logic classes set
// while they work; not WPF. There is no screen: the cursor is only remembered.
namespace System.Windows.Input
{
    public sealed class Cursor
    {
        internal Cursor(string name)
        {
            Name = name;
        }

        internal string Name { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }

    public static class Cursors
    {
        public static Cursor Wait { get; } = new Cursor("Wait");
    }

    public static class Mouse
    {
        /// <summary>The cursor shown over the whole application; null for each element's own.</summary>
        public static Cursor OverrideCursor { get; set; }

        public static void UpdateCursor()
        {
        }
    }
}

namespace System.Windows
{
    /// <summary>The effects of a drag and drop (a window keeps the current one).</summary>
    [Flags]
    public enum DragDropEffects
    {
        None = 0,
        Copy = 1,
        Move = 2,
        Link = 4,
        Scroll = int.MinValue,
        All = Copy | Move | Scroll
    }
}
