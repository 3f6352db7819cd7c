/*
 * Matches a signal name against an LB's location by finding each of the LB's parent names, and
 * then the LB name itself, inside the signal name. Each part is found either as literal text or
 * through the path lookup table. On success the matched parts are stored in io.LBPathInfo and true
 * is returned; on failure io is left unchanged.
 */
using System.Collections.Generic;
using EngineeringInternalExtension;

namespace SolroTor.RuleBasedConnectSignalsToLB
{
  public class CApLookupPathRule : IApRule
  {
    private CApRuleLookupTable _pathLookupTable;

    public CApLookupPathRule(CApRuleLookupTable pathLookupTable)
    {
      _pathLookupTable = pathLookupTable;
    }

    /// <summary>
    /// An empty signal name or LB name gives no match. Parent names are tried in order: misses
    /// before the first hit are skipped, but after a hit the first miss ends the scan. Example:
    /// signal 'ST10_R01', parents ['ST10'], LB 'R01' finds 'ST10' at 0 and then the LB at 5, so
    /// LBPathInfo gets 2 entries and the substring at 5 of length 3.
    /// </summary>
    public bool Match(CApRuleMatchIO io)
    {
      string signalName = io.Signal.Name;
      if (signalName.Length == 0)
      {
        return false;
      }
      List<CApRuleLookupOutput> pathListOutput = null;
      CApRuleLookupInput input = new CApRuleLookupInput(0, null, new CApRuleSubString(signalName));

      CApRuleTextRange stringRange = input.Second.Range;
      bool searchOnlyLBName = false;
      int firstMatchedStart = -1;
      foreach (string parentName in io.LB.ParentNames)
      {
        if (parentName.Length == 0)
        {
          continue;
        }

        int foundAt = -1;
        int foundLen = 0;
        CApRuleLookupOutput foundRes = null;
        // Literal search first, within the current range of the signal, using the comparison from
        // CApRBCUtils; a miss returns -1, which fails the test below.
        foundAt = signalName.IndexOf(parentName, stringRange.Start, stringRange.Count, CApRBCUtils.StringComparison());
        if (foundAt >= stringRange.Start)
        {
          foundLen = parentName.Length;
          CApRuleLookupPairOutput lookupPairRes = new CApRuleLookupPairOutput(-1, new CApRuleSubString(parentName), new CApRuleSubString(signalName, foundAt, foundLen));
          foundRes = new CApRuleLookupOutput(lookupPairRes);
        }
        else
        {
          // Otherwise the table is asked for this parent name within the signal; on a hit, its
          // first-side match position becomes the LookupStart of later lookups.
          input.First = new CApRuleSubString(parentName);
          foundRes = _pathLookupTable.Lookup(input);
          if(foundRes != null)
          {
            CApRuleTextRange secondRange = foundRes.TotalSecondRange;
            foundAt = secondRange.Start;
            foundLen = secondRange.Count;
            int firstLookupMatched = foundRes.TotalLookupMatched_First;
            input.LookupStart = firstLookupMatched;
            // firstMatchedStart keeps only the position from a table hit that is also the first
            // hit overall; the LB name lookup reuses it.
            if(!searchOnlyLBName)
            {
              firstMatchedStart = firstLookupMatched;
            }
          }
        }

        if(foundRes != null)
        {
          // The next search starts where this part begins, not where it ends, and runs to the end
          // of the signal.
          stringRange.Start = foundAt;
          stringRange.Count = signalName.Length - stringRange.Start;
          if (null == pathListOutput)
          {
            pathListOutput = new List<CApRuleLookupOutput>(io.LB.ParentNames.Count + 1);
          }
          pathListOutput.Add(foundRes);
          if (!searchOnlyLBName)
          {
            searchOnlyLBName = true;
          }
        }
        else if(searchOnlyLBName)
        {
          //there may be other patterns of this lookup to match LB name, but we stop here
          break;
        }
      }

      string lbFullName = io.LB.Name;
      if (lbFullName.Length == 0)
      {
        return false;
      }

      // The LB name is searched from the start of the first matched parent, or from 0 when no
      // parent matched.
      int initialStringStart = null != pathListOutput && pathListOutput.Count > 0 ? pathListOutput[0].TotalSecondRange.Start : 0;

      int lbNameInString = signalName.IndexOf(lbFullName, initialStringStart, CApRBCUtils.StringComparison());
      if (lbNameInString >= initialStringStart)
      {
        if (null == pathListOutput)
        {
          pathListOutput = new List<CApRuleLookupOutput>(1);
        }
        CApRuleLookupPairOutput lookupPairRes = new CApRuleLookupPairOutput(-1, new CApRuleSubString(lbFullName), new CApRuleSubString(signalName, lbNameInString, lbFullName.Length));
        CApRuleLookupOutput lbLookupRes = new CApRuleLookupOutput(lookupPairRes);
        pathListOutput.Add(lbLookupRes);
        io.LBPathInfo = new CApRuleMatchLBPathInfo(pathListOutput.Count, new CApRuleSubString(signalName, lbNameInString, lbFullName.Length));
        return true;
      }
      else
      {
        // When the LB name is not literal text in the signal, the table is asked with the LB name
        // and the rest of the signal from that start; a miss there discards all parent matches and
        // returns false.
        input.LookupStart = firstMatchedStart >= 0 ? firstMatchedStart : 0;
        input.First = new CApRuleSubString(lbFullName);
        input.Second = new CApRuleSubString(signalName, initialStringStart, signalName.Length - initialStringStart);

        CApRuleLookupOutput output = _pathLookupTable.Lookup(input);
        if (null != output)
        {
          if (null == pathListOutput)
          {
            pathListOutput = new List<CApRuleLookupOutput>(1);
          }
          pathListOutput.Add(output);
          io.LBPathInfo = new CApRuleMatchLBPathInfo(pathListOutput.Count, new CApRuleSubString(signalName, output.TotalSecondRange));
          return true;
        }
      }
      return false;
    }
  }
}
