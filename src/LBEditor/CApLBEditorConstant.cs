/*
 * Edits one constant of the LB and keeps its Value, held as an untyped object, in step with an
 * ITxPlcLogicBehaviorConstant model object. A new constant starts at false or zero for its
 * hardware type. A loaded one takes the model value through GetValueByType. UpdateModel writes a
 * new TxPlcValue when Value differs from the model value, converting numbers through double.
 * NeedUpdateModel compares by parsing both sides' text with the parser for the hardware type.
 */
using System;
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.Plc;

namespace SolroTor.LBEditor
{
    internal class CApLBEditorConstant : CApLBEditorLBElement
    {
        #region C'tor
        // C'tor
        public CApLBEditorConstant(CApLBEditorLB lb, string name, TxPlcHardwareType hwType)
            : base(lb, name, hwType)
        {
            // Only the slot for hwType is set, to false or zero. A hardware type outside these
            // seven leaves the TxPlcValue untouched.
            TxPlcValue value = new TxPlcValue();
            switch (hwType)
            {
                case TxPlcHardwareType.Bool:
                    value.BooleanValue = false;
                    break;
                case TxPlcHardwareType.Byte:
                    value.ByteValue = 0;
                    break;
                case TxPlcHardwareType.Word:
                    value.WordValue = 0;
                    break;
                case TxPlcHardwareType.DWord:
                    value.DWordValue = 0;
                    break;
                case TxPlcHardwareType.Int:
                    value.IntValue = 0;
                    break;
                case TxPlcHardwareType.DInt:
                    value.DIntValue = 0;
                    break;
                case TxPlcHardwareType.Real:
                    value.RealValue = 0;
                    break;
            }
            // Value is stored in the form GetValueByType returns, so a fresh constant starts in
            // the same form that a loaded one gets.
            Value = value.GetValueByType(hwType);
        }

        public CApLBEditorConstant(CApLBEditorLB lb, ITxPlcLogicBehaviorConstant constant)
            : base(lb, constant)
        {
            // The model's own hardware type selects which slot of the model value is read.
            Value = constant.Value.GetValueByType(constant.HardwareType);
        }
        #endregion

        #region Properties
        // Type
        public override ElementTypes Type
        {
            get { return ElementTypes.Constant; }
        }

        // Value
        public object Value { get; set; }
        #endregion

        #region Methods
        // UpdateModel
        public override void UpdateModel()
        {
            ITxPlcLogicBehaviorConstant constant = ModelElement as ITxPlcLogicBehaviorConstant;

            // The base update runs before the value is compared, after the cast above.
            base.UpdateModel();

            object modelValue = constant.Value.GetValueByType(constant.HardwareType);
            // A new value is built and written only when object.Equals reports that the boxed
            // values differ.
            if (!object.Equals(modelValue, Value))
            {
                TxPlcValue value = new TxPlcValue();
                double numericValue = 0;
                if (HWType != TxPlcHardwareType.Bool)
                {
                    // Value is turned into text and parsed as a double, so it may hold a string or
                    // any numeric type. Example: "12" becomes 12.0, while text that is not a
                    // number makes double.Parse throw.
                    numericValue = double.Parse(Value.ToString());
                }

                switch (HWType)
                {
                    case TxPlcHardwareType.Bool:
                        value.BooleanValue = (bool)Value;
                        break;
                    case TxPlcHardwareType.Byte:
                        // Each cast drops any fraction. For example, 3.7 stored as Word becomes 3.
                        // The Byte slot is assigned through a ushort cast.
                        value.ByteValue = (ushort)numericValue;
                        break;
                    case TxPlcHardwareType.Word:
                        value.WordValue = (ushort)numericValue;
                        break;
                    case TxPlcHardwareType.DWord:
                        value.DWordValue = (uint)numericValue;
                        break;
                    case TxPlcHardwareType.Int:
                        value.IntValue = (short)numericValue;
                        break;
                    case TxPlcHardwareType.DInt:
                        value.DIntValue = (int)numericValue;
                        break;
                    case TxPlcHardwareType.Real:
                        value.RealValue = (float)numericValue;
                        break;
                }

                // The whole TxPlcValue is replaced rather than one field being changed on the
                // model's existing value.
                constant.Value = value;
            }
        }


        // NeedUpdateModel
        public override bool NeedUpdateModel
        {
            get
            {
                bool retVal = base.NeedUpdateModel;
                if ((retVal == false) && LB.IsInModeling)
                {
                    ITxPlcLogicBehaviorConstant constant = ModelElement as ITxPlcLogicBehaviorConstant;
                    if (constant != null)
                    {
                        // A different hardware type on the model is enough on its own to need an
                        // update.
                        if (constant.HardwareType != HWType)
                        {
                            retVal = true;
                        }
                        else
                        {
                            object modelValue = constant.Value.GetValueByType(constant.HardwareType);
                            // Each case parses both texts with the type's parser. If either parse
                            // fails, the result stays false. Example: model 5 and Value "5" parse
                            // equal, so no update is needed.
                            switch (constant.HardwareType)
                            {
                                case TxPlcHardwareType.Bool:
                                    bool b, v;
                                    if (bool.TryParse(modelValue.ToString(), out b) &&
                                        bool.TryParse(Value.ToString(), out v))
                                    {
                                        retVal = b != v;
                                    }
                                    break;
                                case TxPlcHardwareType.Byte:
                                    ushort bb, vb;
                                    if (ushort.TryParse(modelValue.ToString(), out bb) &&
                                        ushort.TryParse(Value.ToString(), out vb))
                                    {
                                        retVal = bb != vb;
                                    }
                                    break;
                                case TxPlcHardwareType.DInt:
                                    int bd, vd;
                                    if (int.TryParse(modelValue.ToString(), out bd) &&
                                        int.TryParse(Value.ToString(), out vd))
                                    {
                                        retVal = bd != vd;
                                    }
                                    break;
                                case TxPlcHardwareType.DWord:
                                    uint bdw, vdw;
                                    if (uint.TryParse(modelValue.ToString(), out bdw) &&
                                        uint.TryParse(Value.ToString(), out vdw))
                                    {
                                        retVal = bdw != vdw;
                                    }
                                    break;
                                case TxPlcHardwareType.Int:
                                    short bi, vi;
                                    if (short.TryParse(modelValue.ToString(), out bi) &&
                                        short.TryParse(Value.ToString(), out vi))
                                    {
                                        retVal = bi != vi;
                                    }
                                    break;
                                case TxPlcHardwareType.Real:
                                    float br, vr;
                                    if (float.TryParse(modelValue.ToString(), out br) &&
                                        float.TryParse(Value.ToString(), out vr))
                                    {
                                        // Both texts are parsed as float and compared exactly, so
                                        // the comparison is made at float precision.
                                        retVal = br != vr;
                                    }
                                    break;
                                case TxPlcHardwareType.Word:
                                    ushort bw, vw;
                                    if (ushort.TryParse(modelValue.ToString(), out bw) &&
                                        ushort.TryParse(Value.ToString(), out vw))
                                    {
                                        retVal = bw != vw;
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                }
                return retVal;
            }
        }
        #endregion
    }
}
