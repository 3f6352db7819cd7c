/*
 * Turns a bound TxPlcExpression into a font weight name. The result is "Bold" when the expression
 * string is not empty and "Normal" for empty expressions, null values and any other object.
 * ConvertBack always returns null.
 */
namespace SolroTor.GenericConceptualConveyor
{
    public class ConditionExpressionConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                Tecnomatix.Engineering.TxPlcExpression expression = value as Tecnomatix.Engineering.TxPlcExpression;
                if (expression != null)
                {
                    if (expression.ExpressionString != "")
                    {
                        return "Bold";
                    }
                    else
                    {
                        return "Normal";
                    }
                }
            }
            return "Normal";
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
