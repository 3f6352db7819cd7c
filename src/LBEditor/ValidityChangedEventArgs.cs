namespace SolroTor.LBEditor
{
    using System;

    /// <summary>
    /// Contains the net parameter validity changed event arguments.
    /// </summary>
    public class ValidityChangedEventArgs : EventArgs
    {
        #region Properties

        /// <summary>
        /// Gets or sets the old validity.
        /// </summary>
        public bool OldValue { get; set; }

        /// <summary>
        /// Gets or sets the new validity.
        /// </summary>
        public bool NewValue { get; set; }
        #endregion
    }
}
