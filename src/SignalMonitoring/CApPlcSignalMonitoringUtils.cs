using C1.WPF.FlexGrid;
using COMMANDPARAMSLib;
using SolroTor.PlcExpression;
using EngineeringInternalExtension;
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.Ui;
using Tecnomatix.Engineering.Ui.WPF;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Tecnomatix.Engineering.Plc;

namespace SolroTor.SignalMonitoring
{
    /// <summary>
    /// Plc Signal Monitoring utilities
    /// </summary>
    public static class CApPlcSignalMonitoringUtils
    {
        /// <summary>
        /// Variable set to true if styling(text color, background) is applied on list items.
        /// </summary>
        public static bool APPLY_STYLES = false;

        /// <summary>
        /// Variable set to true if refresh is applied on list items.
        /// </summary>
        public static bool APPLY_REFRESH = true;
        
        /// <summary>
        ///  Gets expression operands list.
        /// </summary>
        /// <param name="expression">TxPlcExpression</param>
        /// <returns>List of operands</returns>
        public static IEnumerable<ITxExpressionOperand> GetOperands(ITxExpression expression)
        {
            TxPlcExpression plcExpression = expression as TxPlcExpression;
            IEnumerable<ITxExpressionOperand> expressions = new List<ITxExpressionOperand>();
            if (plcExpression != null)
            {
                TxObjectList signals = plcExpression.GetSignalsFromExpression();
                expressions = CApPlcExpressionElementsFactory.Instance.Signals.Where(x => signals.Contains((x as CApPlcExpressionSignalOperand).Object as ITxObject));
            }
            return expressions;
        }

        /// <summary>
        /// Gets the value of the PlcExpression as a string.
        /// </summary>
        /// <param name="expression">The PlcExpression to get the value from.</param>
        /// <returns>The value of the expression, formatted according to its type.</returns>
        public static string GetExpressionValue(TxPlcExpression expression)
        {
            string value = string.Empty;
            switch (expression.GetValueTypeFromExpression())
            {
                case TxPlcHardwareType.Bool:
                    value = expression.GetValueFromExpression().BooleanValue.ToString();
                    break;
                case TxPlcHardwareType.Byte:
                    value = expression.GetValueFromExpression().ByteValue.ToString();
                    break;
                case TxPlcHardwareType.DInt:
                    value = expression.GetValueFromExpression().DIntValue.ToString();
                    break;
                case TxPlcHardwareType.DWord:
                    value =  expression.GetValueFromExpression().DWordValue.ToString();
                    break;
                case TxPlcHardwareType.Int:
                    value = expression.GetValueFromExpression().IntValue.ToString();
                    break;
                case TxPlcHardwareType.Real:
                    value = expression.GetValueFromExpression().RealValue.ToString();
                    break;
                case TxPlcHardwareType.Word:
                    value = expression.GetValueFromExpression().WordValue.ToString();
                    break;
                case TxPlcHardwareType.TX_CHAR:
                    {
                        if (expression.GetValueFromExpression().CharValue <= 0)
                        {
                            value = "";
                        }
                        else
                        {
                            value = Convert.ToChar(expression.GetValueFromExpression().CharValue).ToString();
                        }
                    }
                    break;
                case TxPlcHardwareType.TX_LINT:
                    value = expression.GetValueFromExpression().LIntValue.ToString();
                    break;
                case TxPlcHardwareType.TX_LREAL:
                    value = expression.GetValueFromExpression().LRealValue.ToString();
                    break;
                case TxPlcHardwareType.TX_LWORD:
                    value = expression.GetValueFromExpression().LWordNumericValue.ToString();
                    break;
                case TxPlcHardwareType.TX_SINT:
                    value = expression.GetValueFromExpression().SIntValue.ToString();
                    break;
                case TxPlcHardwareType.TX_UDINT:
                    value = expression.GetValueFromExpression().UDIntValue.ToString();
                    break;
                case TxPlcHardwareType.TX_UINT:
                    value = expression.GetValueFromExpression().UIntValue.ToString();
                    break;
                case TxPlcHardwareType.TX_ULINT:
                    value = expression.GetValueFromExpression().ULIntValue.ToString();
                    break;
                case TxPlcHardwareType.TX_USINT:
                    value = expression.GetValueFromExpression().USIntValue.ToString();
                    break;
            }
            return value;
        }

        /// <summary>
        /// Converts an API like a TX_Signal to a TxObject like a TxPlcSignal.
        /// </summary>
        /// <param name="apiObj">TX_Signal object</param>
        /// <returns>CTXIDTxPlcSignal object</returns>
        public static ITxObject GetTxObjectFromApiObj(ITApiObj apiObj)
        {
            string txId_str = null;
            apiObj.DumpToString(ref txId_str);
            ITxObject obj = null;

            if (txId_str != null)
            {
                obj = TxConvertor.tID2Object(txId_str);
            }
            return obj;
        }

        /// <summary>
        /// Creates a PlcExpression from a single signal.
        /// </summary>
        /// <param name="signal">The PlcSignal used by the PlcExpression.</param>
        /// <returns>The created expression.</returns>
        public static TxPlcExpression CreateSignalExpression(ITxPlcSignal signal)
        {
            TxPlcExpression expression = null;
            var builder = new TxPlcExpressionBuilder();
            if (builder.TryAdd(signal))
            {
                expression = builder.Expression;
            }
            return expression;
        }

        public static TxPlcExpression CreateLBElementExpression(ITxPlcLogicBehaviorElement lbElement)
        {
            TxPlcExpression expression = null;
            TxPlcExpressionBuilder builder = new TxPlcExpressionBuilder();

            if (lbElement is ITxPlcLogicBehaviorConstant)
            {
                if (builder.TryAdd(lbElement as ITxPlcLogicBehaviorConstant))
                {
                    expression = builder.Expression;
                }
            }
            else if (lbElement is ITxPlcLogicBehaviorEntry)
            {
                if (builder.TryAdd(lbElement as ITxPlcLogicBehaviorEntry))
                {
                    expression = builder.Expression;
                }
            }
            else if (lbElement is ITxPlcLogicBehaviorParameter)
            {
                if (builder.TryAdd(lbElement as ITxPlcLogicBehaviorParameter))
                {
                    expression = builder.Expression;
                }
            }

            return expression;
        }
    }

    /// <summary>
    /// Enabler for the Plc Signal Monitoring browser menu.
    /// </summary>
    public class CCoSignalMonitoringCmdEnabler : ITxCommandEnabler
    {
        /// <summary>
        /// Enable 
        /// </summary>
        public bool Enable
        {
            get
            {
                bool enable = false;

                if (TxApplication.ActiveDocument.PlatformGlobalServicesProvider.IsDataLoaded() &&    // data loaded
                    TxEngineeringDataInternal.GlobalGetPartsMode() == TxTbmModeEnum.ttmeTbmm)   // tbm mode selected
                {
                    enable = true;
                }
                return enable;
            }
        }
    }

    /// <summary>
    /// Converter that multiplies an int by 19 and uses it to indent a left margin by that much.
    /// </summary>
    public class LevelToIndentConverter : IValueConverter
    {
        const double c_IndentSize = 19.0;

        /// <summary>
        /// Multiplies an int by 19 and uses it to indent a left margin by that much.
        /// </summary>
        /// <param name="o">An int specifying the level.</param>
        /// <param name="type">Ignored.</param>
        /// <param name="parameter">Ignored.</param>
        /// <param name="culture">Ignored.</param>
        /// <returns>A Thickness with the modified margins.</returns>
        public object Convert(object o, Type type, object parameter, System.Globalization.CultureInfo culture)
        {
            return new Thickness((int)o * c_IndentSize, 0, 0, 0);
        }

        /// <summary>
        /// No implementation.
        /// </summary>
        /// <param name="o"></param>
        /// <param name="type"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object o, Type type, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class AddButtonEnabledConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool selectedSignalIsBool = (bool)values[0];
            TxPlcExpression txPlcExpression = values[1] as TxPlcExpression;

            return selectedSignalIsBool && txPlcExpression != null && txPlcExpression.ToString() != "";
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class RemoveButtonEnabledConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values[0] is CApPlcExpressionData)
            {
                CApPlcExpressionData appPlcExpData = values[0] as CApPlcExpressionData;

                return appPlcExpData != null && appPlcExpData.ParentData == null; 
            }
            return false;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
