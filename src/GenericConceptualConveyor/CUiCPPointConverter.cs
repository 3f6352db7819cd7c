/*
 * Provides WPF binding converters that turn control point data into display text, tooltips and
 * icons. The point and orientation converters format a TxVector as three comma-separated numbers,
 * dividing by the application's linear or angular unit multiplier and rounding to its configured
 * digits. The skid converter joins skid names. The two multi-value converters scan their bound
 * values for a control point type and a skid list, check whether the first skid has a conveying
 * frame, and pick a tooltip string or an image resource from that. All five are one-way: each
 * ConvertBack returns null.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;
using Tecnomatix.Engineering;
using System.Windows.Media.Imaging;
using System.Collections.Generic;
using SolroTor.GenericConceptualConveyor.Resources;
using Tecnomatix.Engineering.DataTypes.Plc;

namespace SolroTor.GenericConceptualConveyor
{
    public class PointConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any value that is not a TxVector, including null, yields an empty string.
            string point = string.Empty;
            if (value != null)
            {
                TxVector vector = value as TxVector;
                if (vector != null)
                {
                    int precision = TxApplication.Options.Units.LinearDigitsAfterDecimalPoint;
                    double multiplier = TxApplication.Options.Units.LinearMultiplier;
                    string stringValue = vector.ToString();
                    // Each axis is divided by the multiplier and then rounded; for example, X =
                    // 254 with multiplier 25.4 and precision 1 gives "10". Invariant culture keeps
                    // the decimal separator a dot, so it cannot be confused with the ", " between
                    // axes.
                    point = (Math.Round((vector.X / multiplier), precision)).ToString(CultureInfo.InvariantCulture.NumberFormat) + ", " + (Math.Round((vector.Y / multiplier), precision)).ToString(CultureInfo.InvariantCulture.NumberFormat) + ", " + (Math.Round((vector.Z / multiplier), precision)).ToString(CultureInfo.InvariantCulture.NumberFormat);
                }
            }
            return point;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    public class ControlPointOrientationConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string orientations = string.Empty;
            if (value != null)
            {
                TxVector vector = value as TxVector;
                if (vector != null)
                {
                    int precision = TxApplication.Options.Units.AngularDigitsAfterDecimalPoint;
                    double multiplier = TxApplication.Options.Units.AngularMultiplier;
                    string stringValue = vector.ToString();
                    // Uses the same formatting as PointConverter but with the angular multiplier
                    // and digits; for example, X = 3.14159 with multiplier 1 and 2 digits gives
                    // "3.14".
                    orientations = (Math.Round((vector.X/multiplier), precision)).ToString(CultureInfo.InvariantCulture.NumberFormat) + ", " + (Math.Round((vector.Y / multiplier), precision)).ToString(CultureInfo.InvariantCulture.NumberFormat) + ", " + (Math.Round((vector.Z / multiplier), precision)).ToString(CultureInfo.InvariantCulture.NumberFormat);
                }
            }
            return orientations;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    public class PointSkidConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string skids = string.Empty;
            if (value != null)
            {
                List<TxPlcControlPointSkidData> skidsList = value as List<TxPlcControlPointSkidData>;
                if (skidsList != null)
                {
                    // The result starts with three spaces, and names are joined by a comma with no
                    // space: skids A and B give "   A,B". An empty list still returns the three
                    // spaces.
                    skids = "   ";
                    for (int i = 0; i < skidsList.Count; i++)
                    {
                        skids += skidsList[i].SkidObject.Name;
                        // No comma is added after the last name.
                        if (i < skidsList.Count - 1 && skidsList.Count > 1)
                        {
                            skids += ",";
                        }
                    }
                }
            }
            return skids;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    public class ControlPointToolTipTypeConverter : IMultiValueConverter
    {
        public object Convert(object[] values, System.Type targetType,
           object parameter, System.Globalization.CultureInfo culture)
        {
            string toolTipMessage = string.Empty;
            string skidName = "";
            bool conveyingFrame = true;
            // Stays at the enum's zero value when no bound value is a control point type.
            TxConveyorControlPointType type = new TxConveyorControlPointType();
            List<TxPlcControlPointSkidData> skid = null;
            TxFrame conveyingFrameObject = null;

            // Values may arrive in any order, and the last value of each kind wins. Once a skid
            // list is found, the frame check repeats for every later value. A missing frame sets
            // conveyingFrame to false, and nothing sets it back to true.
            for (int i = 0; i < values.Length; i++)
            {
                if (values[i] is TxConveyorControlPointType)
                {
                    type = (TxConveyorControlPointType)values[i];
                }
                if (values[i] is List<TxPlcControlPointSkidData>)
                {
                    skid = (List<TxPlcControlPointSkidData>)values[i];
                }
                // Only the first skid is checked for a conveying frame, and its name is the one
                // shown in the error tooltip.
                if (skid != null && skid.Count > 0)
                {
                    conveyingFrameObject = EngineeringInternalExtension.TxEngineeringDataInternal.GetConceptualSkidConveyingFrame(skid[0].SkidObject);
                    skidName = skid[0].SkidObject.Name;
                    if (conveyingFrameObject == null)
                    {
                        conveyingFrame = false;
                    }
                }
            }

            // Any type other than the three handled here leaves the tooltip empty.
            switch (type)
            {
                case TxConveyorControlPointType.ControlPoint:
                    toolTipMessage = StringTable.CONTROL_POINT;
                    break;
                case TxConveyorControlPointType.DestroySkidPoint:
                    // The error tooltip is the missing-frame text with the skid name appended
                    // directly.
                    if (!conveyingFrame)
                    {
                        toolTipMessage = StringTable.SKID_MISSING_CONVEYING_FRAMRE_ERROR_TOOLTIP + skidName;
                    }
                    else
                    {
                        toolTipMessage = StringTable.DESTROY_CONTROLPOINT;
                    }
                    break;
                case TxConveyorControlPointType.NewSkidPoint:
                    if (!conveyingFrame)
                    {
                        toolTipMessage = StringTable.SKID_MISSING_CONVEYING_FRAMRE_ERROR_TOOLTIP + skidName;
                    }
                    else
                    {
                        toolTipMessage = StringTable.GENERATE_SKID_CONTROLPOINT;
                    }
                    break;
            }
            return toolTipMessage;
        }

        public object[] ConvertBack(object value, Type[] targetTypes,
           object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    public class ControlPointTypeConverter : IMultiValueConverter
    {
        public object Convert(object[] values, System.Type targetType,
           object parameter, System.Globalization.CultureInfo culture)
        {
            string path = string.Empty;
            bool conveyingFrame = true;
            TxConveyorControlPointType type = new TxConveyorControlPointType();
            List<TxPlcControlPointSkidData> skid = null;
            TxFrame conveyingFrameObject = null;
            for (int i = 0; i < values.Length; i++)
            {
                if (values[i] is TxConveyorControlPointType)
                {
                    type = (TxConveyorControlPointType)values[i];
                }
                if (values[i] is List<TxPlcControlPointSkidData>)
                {
                    skid = (List<TxPlcControlPointSkidData>)values[i];
                }
                if (skid != null && skid.Count > 0)
                {
                    conveyingFrameObject = EngineeringInternalExtension.TxEngineeringDataInternal.GetConceptualSkidConveyingFrame(skid[0].SkidObject);
                    if (conveyingFrameObject == null)
                    {
                        conveyingFrame = false;
                    }
                }
            }
            // Any type not listed leaves the path empty.
            switch (type)
            {
                case TxConveyorControlPointType.ControlPoint:
                    // Relative resource paths into the SolroTor assembly; the Error images are
                    // used when the first skid has no conveying frame.
                    path = "/SolroTor;component/GenericConceptualConveyor/Resources/ControlPoint.png";
                    break;
                case TxConveyorControlPointType.DestroySkidPoint:
                    if (!conveyingFrame)
                    {
                        path = "/SolroTor;component/GenericConceptualConveyor/Resources/DeleteSkidAppError.png";
                    }
                    else
                    {
                        path = "/SolroTor;component/GenericConceptualConveyor/Resources/DeleteSkidApp.png";
                    }
                    break;
                case TxConveyorControlPointType.NewSkidPoint:
                    if (!conveyingFrame)
                    {
                        path = "/SolroTor;component/GenericConceptualConveyor/Resources/GenerateSkidAppError.png";
                    }
                    else
                    {
                        path = "/SolroTor;component/GenericConceptualConveyor/Resources/GenerateSkidApp.png";
                    }
                    break;
            }
            // A new BitmapImage is created on every conversion.
            BitmapImage image = new BitmapImage(new Uri(path, UriKind.Relative));
            return image;
        }

        public object[] ConvertBack(object value, Type[] targetTypes,
           object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
