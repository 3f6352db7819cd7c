/*
 * Holds rule-matching results as a list pairing each matched signal with its rule result, used for
 * pins and, with an added Skipped flag, for LBs.
 */
using System.Collections.Generic;
using Tecnomatix.Engineering;

namespace SolroTor.RuleBasedConnectSignalsToLB
{
    public class CApMatchRulesInfo
    {
        public readonly List<CApMatchRulesSignal> MatchedSignals;

        public CApMatchRulesInfo()
        {
            this.MatchedSignals = new List<CApMatchRulesSignal>(1);
        }

        /// <summary>
        /// Removes every entry for the signal, compared by reference. Walking backwards keeps
        /// RemoveAt from shifting entries that have not yet been visited.
        /// </summary>
        public void Remove(CApSignalModel signalModel)
        {
            for (int i = this.MatchedSignals.Count - 1; i >= 0; i--)
            {
                if (this.MatchedSignals[i].SignalModel == signalModel)
                {
                    this.MatchedSignals.RemoveAt(i);
                }
            }
        }
    };

    public class CApLBMatchRulesInfo : CApMatchRulesInfo
    {
        public CApLBMatchRulesInfo()
            : base()
        {
            this.Skipped = false;
        }

        /// <summary>
        /// Set on an info created for an LB the algorithm skipped, whose signal list is therefore
        /// not a path-filter result.
        /// </summary>
        public bool Skipped { get; set; }
    };

    /// <summary>
    /// Pairs a signal with the rule result that matched it, so later stages can use that result
    /// without rematching.
    /// </summary>
    public class CApMatchRulesSignal
    {
        public readonly CApSignalModel SignalModel;
        public readonly CApRulesAppMatchResult MatchResult;

        public CApMatchRulesSignal(CApSignalModel signalModel, CApRulesAppMatchResult matchResult)
        {
            this.SignalModel = signalModel;
            this.MatchResult = matchResult;
        }
    }
}
