/*
 * Multi-binding converter that decides whether the OK button is enabled. values must hold, in
 * order, a bool for a valid expression type, the expression, the result signal and a bool for
 * forcing a result signal. For example, (true, null, null, false) gives true, and (true, expr,
 * null, true) gives false.
 */
using System;
using System.Windows.Data;
using Tecnomatix.Engineering;

namespace SolroTor.ExpressionEditors
{
    public class OKButtonIsEnabledConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool isValidExpressionType = (bool)values[0];
            TxPlcExpression expression = values[1] as TxPlcExpression;
            ITxPlcSignal resultSignal = values[2] as ITxPlcSignal;
            bool forceResultSignal = (bool)values[3];

            return isValidExpressionType && (forceResultSignal == false ||
                        (expression != null && (expression.ToString() != "" && resultSignal != null))); 
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only one-way binding is supported.
            throw new NotSupportedException();
        }

        #endregion
    }
}
