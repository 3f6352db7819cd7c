// Stand-in for the host's WPF API (Tecnomatix.Engineering.Ui.WPF, UiInternalControls, the host's icon
// manager); not the product's code. An object edit box, the status-bar message kinds, the registry
// serializer of a window's settings and the icons of objects.
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.Ui;
using Tecnomatix.Engineering.Ui.WPF;

namespace Tecnomatix.Engineering.Ui.WPF
{
    /// <summary>The kinds of message a status bar shows.</summary>
    public enum StatusBarMessageTypes
    {
        None,
        Good,
        Error
    }

    /// <summary>A box that holds one object: a name typed and confirmed (Enter, or leaving the box)
    /// goes through the validator; the host's part calls <see cref="Pick"/> for a pick. An empty or
    /// invalid text leaves the box without an object; <see cref="Picked"/> tells whether a picked
    /// object was valid.</summary>
    public class TxObjEditBoxControl : UserControl
    {
        public static readonly DependencyProperty ObjectProperty = DependencyProperty.Register("Object", typeof(ITxObject),
            typeof(TxObjEditBoxControl), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnObjectChanged));

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string),
            typeof(TxObjEditBoxControl), new PropertyMetadata("", (d, e) => ((TxObjEditBoxControl)d).m_textBox.Text = (string)e.NewValue ?? ""));

        private readonly TextBox m_textBox = new TextBox();
        private ITxValidator m_validator;

        public TxObjEditBoxControl()
        {
            Content = m_textBox;
            m_textBox.LostFocus += (sender, e) => TypeObject();
            m_textBox.KeyDown += (sender, e) =>
            {
                if (e.Key == Key.Enter)
                {
                    TypeObject();
                }
            };
        }

        public event TxObjEditBoxCtrl_PickedEventHandler Picked;

        /// <summary>The object in the box; null when none.</summary>
        public ITxObject Object
        {
            get { return (ITxObject)GetValue(ObjectProperty); }
            set { SetValue(ObjectProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public void SetValidator(ITxValidator validator)
        {
            m_validator = validator;
        }

        /// <summary>The user picks the object in the host (null: nothing); an object the validator refuses
        /// leaves the box as it was.</summary>
        public void Pick(ITxObject obj)
        {
            string errorMessage;
            bool valid = obj != null && (m_validator == null || m_validator.IsValidObject(obj, out errorMessage));
            if (valid)
            {
                Object = obj;
            }
            Picked?.Invoke(this, new TxObjEditBoxCtrl_PickedEventArgs { Object = obj, IsValidObjectPicked = valid });
        }

        private static void OnObjectChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TxObjEditBoxControl box = (TxObjEditBoxControl)d;
            ITxObject obj = e.NewValue as ITxObject;
            string text = obj == null ? "" : box.m_validator != null ? box.m_validator.GetText(obj) : obj.Name;
            if (box.Text != text)
            {
                box.Text = text;
            }
        }

        private void TypeObject()
        {
            string errorMessage;
            string text = m_textBox.Text;
            ITxObject typed = null;
            if (text.Trim().Length > 0 && m_validator != null && m_validator.IsValidText(text, out errorMessage))
            {
                typed = m_validator.GetObject(text);
            }
            if (text != Text)
            {
                Pick(typed);
            }
            Object = typed;
        }
    }

    /// <summary>The host's windows are shown over its main window.</summary>
    public partial class TxWindow
    {
        /// <summary>Shows the window modally; the stand-in host has no main window to own it.</summary>
        public bool? ShowDialog(bool setOwner)
        {
            return ShowDialog();
        }
    }
}

namespace UiInternalControls
{
    /// <summary>Marks a property that <see cref="TxRegistrySerializer{T}"/> keeps in the registry.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class TxRegistrySerializableAttribute : Attribute
    {
    }

    /// <summary>Keeps the marked properties of a window's settings under the host's registry key, in a
    /// subkey named after the window's type; values are stored as text.</summary>
    public class TxRegistrySerializer<T> where T : new()
    {
        private readonly string m_keyPath;

        public TxRegistrySerializer(TxWindow window)
        {
            m_keyPath = TxApplication.RegistryPath + "\\" + window.GetType().Name;
        }

        /// <summary>New settings with the stored values of the marked properties that have one.</summary>
        public T Deserialize()
        {
            T settings = new T();
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(m_keyPath))
            {
                if (key != null)
                {
                    foreach (PropertyInfo property in MarkedProperties())
                    {
                        string text = key.GetValue(property.Name) as string;
                        if (text != null)
                        {
                            property.SetValue(settings, Convert.ChangeType(text, property.PropertyType, System.Globalization.CultureInfo.InvariantCulture));
                        }
                    }
                }
            }
            return settings;
        }

        public void Serialize(T settings)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(m_keyPath))
            {
                foreach (PropertyInfo property in MarkedProperties())
                {
                    object value = property.GetValue(settings);
                    key.SetValue(property.Name, Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture) ?? "");
                }
            }
        }

        private static PropertyInfo[] MarkedProperties()
        {
            return Array.FindAll(typeof(T).GetProperties(), p => p.IsDefined(typeof(TxRegistrySerializableAttribute), true));
        }
    }
}

namespace EngineeringInternalExtension
{
    /// <summary>The icons of the study's objects. The stand-in has no icon files: every object gets a
    /// blank 16 x 16 image.</summary>
    public class TxIconManager
    {
        private static readonly TxIconManager s_instance = new TxIconManager();
        private ImageSource m_blank;

        public static TxIconManager the()
        {
            return s_instance;
        }

        public ImageSource GetObjectImageSource(ITxObject obj)
        {
            if (m_blank == null)
            {
                m_blank = BitmapSource.Create(16, 16, 96, 96, PixelFormats.Bgra32, null, new byte[16 * 16 * 4], 16 * 4);
            }
            return m_blank;
        }
    }
}
