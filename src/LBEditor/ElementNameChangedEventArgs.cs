namespace SolroTor.LBEditor
{
    using System;

    /// <summary>
    /// Contains the net parameter name changed event arguments.
    /// </summary>
    public class ElementNameChangedEventArgs : EventArgs
    {
        #region Properties
        /// <summary>
        /// Gets or sets the element old name.
        /// </summary>
        public String OldName { get; set; }

        /// <summary>
        /// Gets or sets the element new name.
        /// </summary>
        public String NewName { get; set; }

        #endregion
    }
}
