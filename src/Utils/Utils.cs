namespace SolroTor.Utils
{
    /// <summary>
    /// The namespace of the plug-in's shared helpers, which the conveyor window imports; it holds none yet.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}
