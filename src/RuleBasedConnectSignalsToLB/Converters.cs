/*
 * WPF converters for drawing a pin and its list of connections: a margin for the pin's signal
 * area, rounded corners for connection rows, and an icon for each kind of connection. All are
 * one-way and ConvertBack throws. SignalCornerRadiusConvertor relies on
 * SignalBorderConvertorHelper, which treats a pin's connected, matched and created objects as one
 * ordered sequence, so only the first and last rows overall are rounded.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;

namespace SolroTor.RuleBasedConnectSignalsToLB
{
    /// <summary>
    /// value must be a boxed double and parameter the string "True" or "False", otherwise
    /// bool.Parse or the cast throws. With "True" the left margin is -value and the right is 12.
    /// For example, value 30 with "False" gives Thickness(12, 0, -31, 0).
    /// </summary>
    public class PinSignalMarginConvertor : IValueConverter
    {
        private const double Offset = 12.0;
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (bool.Parse(parameter as string))
                return new Thickness(-((double)value), 0, Offset, 0);
            else
                return new Thickness(Offset, 0, (-((double)value)) - 1, 0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public static class SignalBorderConvertorHelper
    {
        /// <summary>
        /// Empty lists are skipped, so with no connected objects and matched objects starting with
        /// X, X counts as first. Comparison is by reference, since == on an interface type does not
        /// call Equals.
        /// </summary>
        public static bool IsFirstElementInFirstList(IConnectionModel connection, IEnumerable<IEnumerable<IConnectionModel>> allConnectionsList)
        {
            if (connection == null || allConnectionsList == null) return false;

            foreach (var item in allConnectionsList)
            {
                if (item.Count() == 0)
                    continue;

                return item.First() == connection;
            }

            return false;
        }

        /// <summary>
        /// Mirror of the method above: the lists are walked backwards and the last item of the last
        /// non-empty list is compared.
        /// </summary>
        public static bool IsLastElementInLastList(IConnectionModel connection, IEnumerable<IEnumerable<IConnectionModel>> allConnectionsList)
        {
            if (connection == null || allConnectionsList == null) return false;

            foreach (var item in allConnectionsList.Reverse())
            {
                if (item.Count() == 0)
                    continue;

                return item.Last() == connection;
            }

            return false;

        }

        public static IEnumerable<IEnumerable<IConnectionModel>> GetAllConnectionsList(CApLBPinModel pin)
        {
            // A null pin yields null, which both position helpers treat as not first and not last.
            if (pin == null) return null;

            List<IEnumerable<IConnectionModel>> allConnectionsList = new List<IEnumerable<IConnectionModel>>();

            //--------------------------------------------------------
            //---------   IMPORTANT  -------- IMPORTANT --------------
            //--------------------------------------------------------
            //!!! Attention !!! The same order has to be as in xaml
            allConnectionsList.Add(pin.ConnectedObjects);
            allConnectionsList.Add(pin.MatchedObjects);
            allConnectionsList.Add(pin.CreatedObjects);
            //--------------------------------------------------------

            return allConnectionsList;
        }
    }

    /// <summary>
    /// values[0] is the row's connection and values[1] its pin. A pin with a single connection in
    /// all three lists makes that row both first and last, so all four corners get radius 7.
    /// </summary>
    public class SignalCornerRadiusConvertor : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            IConnectionModel connection = values[0] as IConnectionModel;
            IEnumerable<IEnumerable<IConnectionModel>> allConnectionsList = SignalBorderConvertorHelper.GetAllConnectionsList(values[1] as CApLBPinModel);

            bool isFirstInFirstList = SignalBorderConvertorHelper.IsFirstElementInFirstList(connection, allConnectionsList);
            bool isLastInLastList = SignalBorderConvertorHelper.IsLastElementInLastList(connection, allConnectionsList);

            if (isFirstInFirstList && isLastInLastList)
                return new CornerRadius(7.0);
            else if (isFirstInFirstList)
                return new CornerRadius(7.0, 7.0, 0, 0);
            else if (isLastInLastList)
                return new CornerRadius(0, 0, 7.0, 7.0);
            else
                return new CornerRadius(0.0);

        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Internal entries and exits map to fixed packaged images, created signals to an input or
    /// output image by Type, and existing signals to the application's icon for the signal. Any
    /// other value, including null, returns null.
    /// </summary>
    public class ConnectionToImageConvertor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            IConnectionModel connection = value as IConnectionModel;

            if (connection is CApLBInternalEntryModel)
                return new global::System.Windows.Media.Imaging.BitmapImage(new Uri(@"/SolroTor;component/RuleBasedConnectSignalsToLB/Resources/InternalEntry.png", UriKind.Relative));

            if (connection is CApLBInternalExitModel)
                return new global::System.Windows.Media.Imaging.BitmapImage(new Uri(@"/SolroTor;component/RuleBasedConnectSignalsToLB/Resources/InternalExit.png", UriKind.Relative));

            if (connection is CApCreatedSignalModel)
            {
                CApCreatedSignalModel createdSignal = connection as CApCreatedSignalModel;
                switch (createdSignal.Type)
                {
                    case SignalType.Input:
                        return new global::System.Windows.Media.Imaging.BitmapImage(new Uri(@"/SolroTor;component/RuleBasedConnectSignalsToLB/Resources/InputSignal.png", UriKind.Relative));
                    case SignalType.Output:
                        return new global::System.Windows.Media.Imaging.BitmapImage(new Uri(@"/SolroTor;component/RuleBasedConnectSignalsToLB/Resources/OutputSignal.png", UriKind.Relative));
                }
            }

            if (connection is CApSignalModel)
            {
                CApSignalModel signal = connection as CApSignalModel;
                return EngineeringInternalExtension.TxIconManager.the().GetObjectImageSource(signal.Signal);
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
