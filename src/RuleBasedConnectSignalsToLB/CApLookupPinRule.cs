using System;
using EngineeringInternalExtension;

namespace SolroTor.RuleBasedConnectSignalsToLB
{
  public class CApLookupPinRule : IApRule
  {
    private CApRuleLookupTable _pinLookupTable;

    public CApLookupPinRule(CApRuleLookupTable pinLookupTable)
    {
      _pinLookupTable = pinLookupTable;
    }

    public bool Match(CApRuleMatchIO io)
    {
      string pinName = io.Pin.Name;
      string signalName = io.Signal.Name;

      //we process after LB path info is matched
      int signalAfterLBNameIndex = io.LBPathInfo != null ? io.LBPathInfo.LBInSignal.Range.Start + io.LBPathInfo.LBInSignal.Range.Count : 0;

      //besides the first string is not a name but a category of names (all pin names are PPI001 for example)
      //there may be problems with look in the pin name only otherwise
      int pinNameInString = signalName.IndexOf(pinName, signalAfterLBNameIndex, CApRBCUtils.StringComparison());
      if (pinNameInString >= 0)
      {
        CApRuleLookupPairOutput lookupPairRes = new CApRuleLookupPairOutput(-1, new CApRuleSubString(pinName), new CApRuleSubString(signalName, pinNameInString, pinName.Length));
        CApRuleLookupOutput output = new CApRuleLookupOutput(lookupPairRes);
        io.PinInfo = new CApRuleMatchPinInfo(output, new CApRuleSubString(signalName, pinNameInString, pinName.Length));
        return true;
      }

      CApRuleSubString first = new CApRuleSubString(pinName);
      CApRuleSubString second = new CApRuleSubString(signalName, signalAfterLBNameIndex, signalName.Length - signalAfterLBNameIndex);

      CApRuleLookupInput input = new CApRuleLookupInput(0, first, second);
      CApRuleLookupOutput res = _pinLookupTable.Lookup(input);
      if (null != res)
      {
        io.PinInfo = new CApRuleMatchPinInfo(res, new CApRuleSubString(signalName, res.TotalSecondRange));
        return true;
      }
      return false;
    }
  }
}
