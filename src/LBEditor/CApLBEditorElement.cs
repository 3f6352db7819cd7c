using System;
using System.ComponentModel;

namespace SolroTor.LBEditor
{
    /// <summary>
    /// The base of the editor's view models of a logic behavior and of its elements: a name, a description
    /// and a validity, each change of which is told to bindings and listeners.
    /// </summary>
    public abstract class CApLBEditorElement : INotifyPropertyChanged
    {
        #region Members

        /// <summary>
        /// The name of the element.
        /// </summary>
        protected string m_name;

        string m_description;
        bool m_isValid = true;

        #endregion

        #region Events

        /// <summary>
        /// Raised when a property changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised when the validity changes.
        /// </summary>
        public event ValidityChangedEventHandler ValidityChanged;

        /// <summary>
        /// Raised when the name changes.
        /// </summary>
        public event ElementNameChangedEventHandler ElementNameChanged;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the type of the element.
        /// </summary>
        public abstract ElementTypes Type { get; }

        /// <summary>
        /// Gets or sets the name of the element.
        /// </summary>
        public virtual string Name
        {
            get { return m_name; }
            set
            {
                if (m_name != value)
                {
                    m_name = value;
                    NotifyPropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// Gets or sets the description of the element.
        /// </summary>
        public string Description
        {
            get { return m_description; }
            set
            {
                if (m_description != value)
                {
                    m_description = value;
                    NotifyPropertyChanged("Description");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the element is valid; a change raises <see cref="ValidityChanged"/>.
        /// </summary>
        public bool IsValid
        {
            get { return m_isValid; }
            protected set
            {
                if (m_isValid != value)
                {
                    ValidityChangedEventArgs args = new ValidityChangedEventArgs();
                    args.OldValue = m_isValid;
                    args.NewValue = value;
                    m_isValid = value;
                    NotifyPropertyChanged("IsValid");
                    if (ValidityChanged != null)
                    {
                        ValidityChanged(this, args);
                    }
                }
            }
        }

        /// <summary>
        /// Gets whether the element differs from the model element it edits.
        /// </summary>
        public virtual bool NeedUpdateModel
        {
            get { return false; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Recomputes the validity of the element.
        /// </summary>
        public virtual void UpdateValidity()
        {
        }

        /// <summary>
        /// Writes the element into the model element it edits.
        /// </summary>
        public virtual void UpdateModel()
        {
        }

        /// <summary>
        /// Lets go of the element's subscriptions; the element is no longer shown.
        /// </summary>
        public virtual void Uninitialize()
        {
        }

        /// <summary>
        /// Tells bindings that a property changed.
        /// </summary>
        /// <param name="propertyName">The name of the property</param>
        protected void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Tells listeners that the name changed.
        /// </summary>
        /// <param name="oldName">The name before</param>
        /// <param name="newName">The name now</param>
        protected void FireElementNameChanged(string oldName, string newName)
        {
            if (ElementNameChanged != null)
            {
                ElementNameChangedEventArgs args = new ElementNameChangedEventArgs();
                args.OldName = oldName;
                args.NewName = newName;
                ElementNameChanged(this, args);
            }
        }

        #endregion
    }
}
