// ReSharper disable once CheckNamespace
namespace SolroTor.ImportAML
{
    using Tecnomatix.Engineering;

    /// <summary>
    /// Extends the base variable with an expression string and an integer index.
    /// </summary>
    internal class CApLBDataParameter : CApLBDataVariable
    {
        public string Expression { get; set; }

        public int Index { get; set; }
    }
}
