/*
 * WPF binding converters that translate between conveyor position data and position names for the
 * jog UI. SelectedPositionDataValueConverter maps a numeric position plus a list of position data
 * to the name of the matching entry. Going back, it turns a name into a new position data object
 * for the third binding source. PositionNameValueConverter does the same one-to-one for a single
 * position object, and PositionDataListValueConverter reuses it to turn a sequence of positions
 * into a list of names.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using SolroTor.GenericConceptualConveyor.ConveyorJog.Resources;

using Tecnomatix.Engineering.DataTypes.Plc;

namespace SolroTor.GenericConceptualConveyor.ConveyorJog
{
    public class SelectedPositionDataValueConverter : IMultiValueConverter
    {
        #region IMultiValueConverter member
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            string returnValue = null;

            // WPF passes DependencyProperty.UnsetValue while a source is not yet resolved; its
            // text is checked so the target shows an empty string instead of the value being
            // converted to a number.
            if( values[0].ToString().Equals( "{DependencyProperty.UnsetValue}" ) )
            {
                return "";
            }

            // Throws if the first value cannot be converted to double; values[1] is expected to be
            // the list of position data.
            double selectedPosition = System.Convert.ToDouble( values[0] );

            var positions = values[ 1 ] as System.Collections.Generic.List<TxPlcGenericConceptualConveyorPositionData>;
            if( positions != null )
            {
                foreach( var position in positions )
                {
                    // Positions are compared by their formatted text rather than as doubles, so
                    // two values that format to the same string count as a match; the first match
                    // wins, and null is returned when nothing matches or the list is missing.
                    if( CApCJConveyorJogData.FormatLinearValue( position.Position ) ==
                        CApCJConveyorJogData.FormatLinearValue( selectedPosition ) )
                    {
                        returnValue = position.Name;
                        break;
                    }
                }
            }

            return returnValue;
        }


        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            TxPlcGenericConceptualConveyorPositionData returnValue = null;

            if( value != null )
            {
                // A new position data object is built from the name alone with 0 as the second
                // argument; a value that is not a string gives a null name.
                returnValue = new TxPlcGenericConceptualConveyorPositionData( value as string, 0 );
            }

            // Only the third bound source receives the result; the first two keep their values.
            return new object[] { Binding.DoNothing, Binding.DoNothing, returnValue };          //satisfy the IMultiValueConverter interface
        }
        #endregion IMultiValueConverter member
    }

    public class PositionNameValueConverter : IValueConverter
    {
        #region IValueConverter Members
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string returnValue = null;

            var positionData = value as TxPlcGenericConceptualConveyorPositionData;
            if( positionData != null )
            {
                returnValue = positionData.Name;
            }

            return returnValue;
        }


        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            TxPlcGenericConceptualConveyorPositionData returnValue = null;

            if( value != null )
            {
                returnValue = new TxPlcGenericConceptualConveyorPositionData( value as string, 0 );
            }

            return returnValue;
        }
        #endregion IValueConverter Members
    }
}

namespace SolroTor.GenericConceptualConveyor.ConveyorJog
{
    /// <summary>
    /// The names of a list of positions, for the positions combobox (its selected value is a name).
    /// </summary>
    public class PositionDataListValueConverter : IValueConverter
    {
        private readonly PositionNameValueConverter _nameConverter = new PositionNameValueConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var positions = value as System.Collections.Generic.IEnumerable<TxPlcGenericConceptualConveyorPositionData>;
            // Each element goes through the name converter, so a null element yields a null name;
            // a value that is not a sequence of position data gives null.
            return positions == null ? null : System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(positions,
                position => (string)_nameConverter.Convert(position, typeof(string), parameter, culture)));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The name list is one-way; edits on the target are never pushed back to the source.
            return Binding.DoNothing;
        }
    }
}
