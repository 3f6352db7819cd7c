/*
 * Supplies WPF-side pieces for the expression editor. One is a one-way multi-value converter that
 * merges several operand collections into one sequence sorted by name. The other is a plain
 * operator element whose Index the builder compares with, and casts to, TxPlcExpressionOperator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.Plc;
using Tecnomatix.Engineering.Ui.WPF;

namespace SolroTor.PlcExpression
{
    public class CApPlcExpressionOperandsConverter : System.Windows.Data.IMultiValueConverter
    {
         #region IMultiValueConverter Members

        /// <summary>
        /// Values that are not enumerable are skipped. The result is deferred, so casting, merging
        /// and sorting happen when the target enumerates it, and an element that is not an
        /// ITxExpressionOperand throws InvalidCastException at that point.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            IEnumerable<ITxExpressionOperand> operands = new List<ITxExpressionOperand>();
          
            for (int i = 0; i < values.Length; i++)
            {
                if (values[i] is System.Collections.IEnumerable)
                {
                    IEnumerable<ITxExpressionOperand> ops = (values[i] as System.Collections.IEnumerable).Cast<ITxExpressionOperand>();
                    if (ops != null)
                    {
                        operands = operands.Concat(ops);
                    }
                }
            }

            // OrderBy is stable, so operands with equal names keep the order of the bound
            // collections.
            return operands.OrderBy(x => x.Name);
        }

        /// <summary>
        /// The converter is one-way; writing back from the target always throws.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }

    public class CApPlcExpressionOperator : ITxExpressionOperator
    {
        /// <summary>
        /// Operators show in blue unless a caller sets TextColor.
        /// </summary>
        System.Windows.Media.Color m_textColor = System.Windows.Media.Colors.Blue;

        public int Index
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public System.Windows.Media.Color TextColor
        {
            get
            {
                return m_textColor;
            }
            set
            {
                m_textColor = value;
            }
        }

        public string Caption
        {
            get { return Name; }
        }
    }
}
