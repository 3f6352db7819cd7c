// Stand-in for the host application's window settings (Tecnomatix.Engineering.Ui.WPF); not the
// product's code. Values are kept as text, as a registry keeps them, per window class and key for the
// host session.
using System.Collections.Generic;
using System.Windows;

namespace Tecnomatix.Engineering.Ui.WPF
{
    public static class TxWindowSettings
    {
        private static readonly Dictionary<string, object> s_values = new Dictionary<string, object>();

        public static void StoreWindowValue(Window window, string key, object value)
        {
            s_values[window.GetType().FullName + "/" + key] = value == null ? null : value.ToString();
        }

        /// <summary>The text stored under the key; null when none is.</summary>
        public static void RestoreWindowValue(Window window, string key, out object value)
        {
            s_values.TryGetValue(window.GetType().FullName + "/" + key, out value);
        }
    }
}
