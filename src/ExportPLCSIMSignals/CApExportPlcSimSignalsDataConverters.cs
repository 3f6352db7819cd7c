using System;
using System.Windows.Data;
using SolroTor.ExportPLCSIMSignals.Resources;

namespace SolroTor.ExportPLCSIMSignals
{
    #region converters

    /// <summary>
    /// Converter class which converts empty server names to Local Server name 
    /// and shows just the machine name for server names
    /// </summary>
    public class ServerTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
                                        object parameter, System.Globalization.CultureInfo culture)
        {
            string empty_server = CUiExportPlcSimSignalsResourceTable.LOCAL_SERVER;
            
            string server = value as string;
            if( server == null || server.Equals(""))
                return empty_server;

            return value;

        }

        public object ConvertBack(object value, Type targetType,
                                   object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// Converter class which converts port 0 with 'Missing Port' string
    /// </summary>
    public class PortConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
                                        object parameter, System.Globalization.CultureInfo culture)
        {
            string missingPort = CUiExportPlcSimSignalsResourceTable.MISSING_PORT;

            int port = (int)value;
            if(port <= 0)
                return missingPort;

            return value;
        }

        public object ConvertBack(object value, Type targetType,
                                   object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    #endregion
}
