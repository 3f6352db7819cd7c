/*
 * Backs one editor tab that lists the logic block's elements of a single type. It takes the live
 * element collection from the block view model and re-raises Types whenever that collection
 * changes. Header, icon and device/modeling flags are read through from the block view model or
 * editor services on every get, so only the grid info is stored here. The two lock properties
 * combine the block's lock state with this tab's type, and they are raised only through
 * NotifyPropertyChangedIsUnlocked, which the owner must call after the block's lock state changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Documents;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace SolroTor.LBEditor
{
    class CApElementTabData : CApTabData, INotifyPropertyChanged
    {
        private CApLBEditorGridInfo m_elementsGridInfo = new CApLBEditorGridInfo();

        public CApElementTabData(CApLBEditorLB lbVM, ElementTypes elemType)
            : base(lbVM, elemType)
        {
            // The handler is attached to the collection obtained at construction; any add, remove
            // or reset on it makes the view re-read Types.
            Elements = m_lbVM.GetElementsByType(elemType);
            Elements.CollectionChanged += Elements_CollectionChanged; 
        }

        private void Elements_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            this.NotifyPropertyChanged("Types");
        }

        public override string Header
        {
            get
            {
                string result = "";
                // An explicitly set header wins, and an empty string still counts as set; only a
                // null base header falls back to the type's name from the editor services.
                if (base.Header != null)
                {
                    result = base.Header;
                }
                else
                {
                    result = CApLBEditorServices.GetName(Type);
                }
                return result;
            }
            set
            {
                base.Header = value;
            }
        }

        public System.Windows.Media.Imaging.BitmapSource Image
        {
            get
            {
                return CApLBEditorServices.GetBitmapSourceByType(Type);
            }
        }

        public bool IsDevice
        {
            get
            {
                return m_lbVM.IsDevice;
            }
        }

        public bool IsInModeling
        {
            get
            {
                return m_lbVM.IsInModeling;
            }
        }

        public bool IsCompoundEquipment
        {
            get
            {
                return m_lbVM.IsCompoundEquipment;
            }
        }

        public bool IsUnlocked
        {
            get
            {
                // When the block is locked, Constant, Parameter and Action tabs become read-only
                // and every other type stays editable; an unlocked block is always editable.
                if (!m_lbVM.IsUnlocked)
                {
                    switch (Type)
                    {
                        case ElementTypes.Constant:
                        case ElementTypes.Parameter:
                        case ElementTypes.Action:
                            return false;
                        default:
                            return true;
                    }
                }
                return true;
            }
        }

        public bool IsUnlockedForEntriesExits
        {
            get
            {
                if (!m_lbVM.IsUnlocked)
                {
                    // When the block is locked, entry and exit types give false, while Constant,
                    // Parameter and Action break out to the final true. For example, a locked
                    // Parameter tab gives IsUnlocked false but IsUnlockedForEntriesExits true.
                    switch (Type)
                    {
                        case ElementTypes.Entry:
                        case ElementTypes.Exit:
                        case ElementTypes.InternalEntry:
                        case ElementTypes.InternalExit:
                            return false;
                        case ElementTypes.Constant:
                        case ElementTypes.Parameter:
                        case ElementTypes.Action:
                            break;
                        default:
                            return true;
                    }
                }
                return true;
            }
        }

        public void NotifyPropertyChangedIsUnlocked()
        {
            this.NotifyPropertyChanged("IsUnlocked");
            this.NotifyPropertyChanged("IsUnlockedForEntriesExits");
        }

        public List<object> Types
        {
            get
            {
                return m_lbVM.GetAvailableTypes(Type);
            }
        }

        public ObservableCollection<CApLBEditorLBElement> Elements { get; set; }


        public CApLBEditorGridInfo ElementsGridInfo 
        {
            get
            {
                return m_elementsGridInfo;
            }
            set
            {
                // Only a different reference raises the change, so assigning the same object again
                // stays silent.
                if (m_elementsGridInfo != value)
                {
                    m_elementsGridInfo = value;
                    NotifyPropertyChanged("ElementsGridInfo");
                }
            }
        }

        protected void NotifyPropertyChanged(String info)
        {
            // With no subscriber attached, the change is dropped without raising.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
