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

            if( values[0].ToString().Equals( "{DependencyProperty.UnsetValue}" ) )
            {
                return "";
            }

            double selectedPosition = System.Convert.ToDouble( values[0] );

            var positions = values[ 1 ] as System.Collections.Generic.List<TxPlcGenericConceptualConveyorPositionData>;
            if( positions != null )
            {
                foreach( var position in positions )
                {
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
                returnValue = new TxPlcGenericConceptualConveyorPositionData( value as string, 0 );
            }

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
