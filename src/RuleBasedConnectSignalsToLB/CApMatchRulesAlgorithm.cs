/*
 * Matches signals to the entry and exit pins of LBs in two stages and writes the chosen signals
 * into each pin's MatchedObjects. A parallel pass over the LBs first keeps, per LB, the signals
 * whose path rule matches (FilterSignalsForLB), optionally reusing cached results. It then narrows
 * each pin to the signals whose pin rule matches and that pass CanAutoMatch. A serial PostProcess
 * assigns the matches: every candidate when MatchAll is set, otherwise the best one chosen by
 * CompareMatch, while a set shared across all LBs keeps one signal from being given to more than
 * one exit. Path-level results stay on each LB's MatchRulesInfo as a cache that
 * UpdateLBMatchRulesInfoCache patches from signal changes, while pin-level results are dropped
 * once applied.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Tecnomatix.Engineering;
using System.Threading.Tasks;

namespace SolroTor.RuleBasedConnectSignalsToLB
{
    public class CApMatchRulesAlgorithm
    {
        private IEnumerable<CApLBModel> _lbs;
        private IEnumerable<CApSignalModel> _signals;
        private CApRulesApp _rules;
        /// <summary>
        /// When true, an LB's existing MatchRulesInfo is kept between runs and rebuilt only if it
        /// is missing or marked Skipped. When false, every run clears it first, so
        /// FilterSignalsForLB refilters every LB against all signals.
        /// </summary>
        private bool _useLBMatchRulesInfoCache;

        /// <summary>
        /// The enumerables are stored as given and enumerated again on every call, including once
        /// in parallel and once serially within Execute.
        /// </summary>
        public CApMatchRulesAlgorithm(IEnumerable<CApLBModel> lbs, IEnumerable<CApSignalModel> signals, CApRulesApp rules, bool useLBMatchRulesInfoCache)
        {
            _lbs = lbs;
            _signals = signals;
            _rules = rules;
            _useLBMatchRulesInfoCache = useLBMatchRulesInfoCache;
        }

        /// <summary>
        /// Runs the full matching pass and leaves each pin's MatchedObjects holding its result.
        /// Each parallel iteration writes only to its own LB and that LB's pins. The bookkeeping
        /// shared across LBs is left to PostProcess, which runs after all iterations have finished.
        /// </summary>
        public void Execute()
        {
            Parallel.ForEach(_lbs, (lb) =>
            {
                if (!_useLBMatchRulesInfoCache)
                {
                    // Not using the LB match info, leaving it to null, will trigger the update in FilterSignalsForLB().
                    lb.MatchRulesInfo = null;
                }

                // Try skip LB to speed the process.
                if ((!_rules.MatchAll) && SkipLBForAutoMatch(lb))
                {
                    // A fresh info marked Skipped replaces any cached one, so a later cached run
                    // sees Skipped and refilters this LB. PostProcess clears the pins of Skipped
                    // LBs.
                    lb.MatchRulesInfo = new CApLBMatchRulesInfo();
                    lb.MatchRulesInfo.Skipped = true;
                    return;
                }

                // Continue on all other LBs.
                FilterSignalsForLB(lb);

                // Pins are examined only when at least one signal passed the LB's path rule.
                // Otherwise their MatchRulesInfo is not set here, and PostProcessPin treats a null
                // info as no match.
                if (lb.MatchRulesInfo != null && lb.MatchRulesInfo.MatchedSignals.Count > 0)
                {
                    foreach (CApLBEntryModel entry in lb.Entries)
                    {
                        this.ProcessPin(lb, entry);
                    }

                    foreach (CApLBExitModel exit in lb.Exits)
                    {
                        this.ProcessPin(lb, exit);
                    }
                }
            });

            // PostProcess runs serially because the set of signals claimed by exits is shared
            // across LBs, so its result depends on the order in which _lbs yields them.
            this.PostProcess();
        }

        /// <summary>
        /// Runs only the LB-level path filtering and returns the signal-to-LB map built from it.
        /// There is no skip check for already-connected LBs, and pin state is left untouched.
        /// </summary>
        public Dictionary<CApSignalModel, List<CApLBModel>> CalculateMatchedSignalsToLBs()
        {
            Parallel.ForEach(_lbs, (lb) =>
            {
                if (!_useLBMatchRulesInfoCache)
                {
                    // Not using the LB match info, leaving it to null, will trigger the update in FilterSignalsForLB().
                    lb.MatchRulesInfo = null;
                }

                FilterSignalsForLB(lb);
            });

            return GetMatchedSignalsToLBs();
        }

        /// <summary>
        /// Builds the map from the MatchRulesInfo already on the LBs, without rematching. LBs with
        /// no info are ignored, signals that match no LB get no key, and each list keeps the order
        /// of _lbs.
        /// </summary>
        public Dictionary<CApSignalModel, List<CApLBModel>> GetMatchedSignalsToLBs()
        {
            Dictionary<CApSignalModel, List<CApLBModel>> result = new Dictionary<CApSignalModel, List<CApLBModel>>();
            foreach (CApLBModel lb in _lbs)
            {
                if (lb.MatchRulesInfo != null)
                {
                    foreach (CApMatchRulesSignal matchSignal in lb.MatchRulesInfo.MatchedSignals)
                    {
                        CApSignalModel signalModel = matchSignal.SignalModel;
                        if (!result.ContainsKey(signalModel))
                        {
                            result.Add(signalModel, new List<CApLBModel>(1));
                        }
                        result[signalModel].Add(lb);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Patches the cached path-level matches after signals were deleted, created or renamed, so
        /// the next cached run need not refilter every LB. It does nothing when there is no change
        /// or caching is off, since a non-cached run rebuilds every LB's info anyway.
        /// </summary>
        public void UpdateLBMatchRulesInfoCache(CApRBCSignalsChange change)
        {
            if (change == null || !_useLBMatchRulesInfoCache)
            {
                return;
            }

            Parallel.ForEach(_lbs, (lb) =>
                {
                    UpdateLBMatchRulesInfoCache(lb, change);
                });
        }

        /// <summary>
        /// An LB is skipped only when every entry and exit already has a connection or a created
        /// object. An LB with no pins at all is also skipped, because both loops fall through to
        /// true.
        /// </summary>
        private bool SkipLBForAutoMatch(CApLBModel lb)
        {
            foreach (CApLBEntryModel entry in lb.Entries)
            {
                if (!SkipPinForAutoMatch(entry))
                {
                    return false;
                }
            }

            foreach (CApLBExitModel exit in lb.Exits)
            {
                if (!SkipPinForAutoMatch(exit))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// A pin counts as already handled when it has any connected object or any created object.
        /// </summary>
        private bool SkipPinForAutoMatch(CApLBPinModel pin)
        {
            if (pin.ConnectedObjects.Count > 0)
            {
                return true;
            }

            if (pin.CreatedObjects.Count > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Rebuilds the LB's info by running every signal's path rule against the LB. A non-null
        /// result means the signal passed, and it is kept together with that result for the pin
        /// stage. A cached info is reused only when caching is on and it is not a Skipped
        /// placeholder, whose empty list would otherwise hide every match.
        /// </summary>
        private void FilterSignalsForLB(CApLBModel lb)
        {
            if (_useLBMatchRulesInfoCache && lb.MatchRulesInfo != null && !lb.MatchRulesInfo.Skipped)
            {
                // The LB is already filtered. No need to refilter it.
                return;
            }

            lb.MatchRulesInfo = new CApLBMatchRulesInfo();
            foreach (CApSignalModel signal in _signals)
            {
                CApRulesAppMatchResult result = _rules.MatchPathRule(lb, signal);
                if (result != null)
                {
                    lb.MatchRulesInfo.MatchedSignals.Add(new CApMatchRulesSignal(signal, result));
                }
            }
        }

        /// <summary>
        /// Collects the pin-level candidates. For each signal that passed the LB's path rule and
        /// passes CanAutoMatch, the pin rule is run on top of the path result, and non-null results
        /// are stored on the pin for PostProcessPin. Any earlier pin info is replaced.
        /// </summary>
        private void ProcessPin(CApLBModel lb, CApLBPinModel pin)
        {
            if (lb.MatchRulesInfo == null || lb.MatchRulesInfo.Skipped)
            {
                return;
            }

            pin.MatchRulesInfo = new CApMatchRulesInfo();

            foreach (CApMatchRulesSignal matchSignal in lb.MatchRulesInfo.MatchedSignals)
            {
                if (CanAutoMatch(pin, matchSignal.SignalModel))
                {
                    CApRulesAppMatchResult result = _rules.MatchPinRule(matchSignal.MatchResult, pin, matchSignal.SignalModel);
                    if (result != null)
                    {
                        pin.MatchRulesInfo.MatchedSignals.Add(new CApMatchRulesSignal(matchSignal.SignalModel, result));
                    }
                }
            }
        }

        /// <summary>
        /// Filters signals before the pin rule is run, and data types must be equal. Without
        /// MatchAll, a pin that already has a connection or created object takes no new signal.
        /// With MatchAll, the pin may take more, but not a signal it is already connected to. An
        /// exit never takes a signal that IsConnectedToExit reports as already on an exit.
        /// </summary>
        private bool CanAutoMatch(CApLBPinModel pin, CApSignalModel signal)
        {
            if (pin.DataType != signal.DataType)
            {
                return false;
            }

            if (!_rules.MatchAll)
            {
                if (pin.ConnectedObjects.Count > 0)
                {
                    return false;
                }

                if (pin.CreatedObjects.Count > 0)
                {
                    return false;
                }
            }
            else
            {
                if (pin.ConnectedObjects.Contains(signal))
                {
                    return false;
                }
            }

            if (pin is CApLBExitModel && signal.IsConnectedToExit)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Turns the pin candidates into MatchedObjects, LB by LB and pin by pin, in enumeration
        /// order. Pins of Skipped LBs are cleared rather than processed. The set holds the ids of
        /// signals already given to an exit, so an exit processed earlier wins a contested signal.
        /// Entries are never limited by this set.
        /// </summary>
        private void PostProcess()
        {
            HashSet<string> matchedToExitsSignalsIdHash = new HashSet<string>();

            foreach (CApLBModel lb in _lbs)
            {
                if (lb.MatchRulesInfo != null && lb.MatchRulesInfo.Skipped)
                {
                    foreach (CApLBEntryModel entry in lb.Entries)
                    {
                        entry.MatchedObjects.ClearEx();
                    }
                    foreach (CApLBExitModel exit in lb.Exits)
                    {
                        exit.MatchedObjects.ClearEx();
                    }
                    continue;
                }

                foreach (CApLBEntryModel entry in lb.Entries)
                {
                    this.PostProcessPin(lb, matchedToExitsSignalsIdHash, entry);
                }
                foreach (CApLBExitModel exit in lb.Exits)
                {
                    this.PostProcessPin(lb, matchedToExitsSignalsIdHash, exit);
                }
            }
        }

        /// <summary>
        /// Applies one pin's candidates, and a pin with no info gets its matches cleared. For
        /// exits, a signal whose id is already in the set is passed over, and any signal given to
        /// this exit is added to the set. Across the whole pass, each signal id therefore ends on
        /// at most one exit.
        /// </summary>
        private void PostProcessPin(CApLBModel lb, HashSet<string> matchedToExitsSignalsIdHash, CApLBPinModel pin)
        {
            if (pin.MatchRulesInfo == null)
            {
                pin.MatchedObjects.ClearEx();
                return;
            }

            if (_rules.MatchAll)
            {
                // Every surviving candidate is kept, in the order the pin rule produced them.
                bool checkExit = pin is CApLBExitModel;
                List<IConnectionModel> lst = new List<IConnectionModel>();

                foreach (CApMatchRulesSignal matchSignal in pin.MatchRulesInfo.MatchedSignals)
                {
                    if (!checkExit || !matchedToExitsSignalsIdHash.Contains(matchSignal.SignalModel.SignalId))
                    {
                        lst.Add(matchSignal.SignalModel);
                        if (checkExit)
                        {
                            matchedToExitsSignalsIdHash.Add(matchSignal.SignalModel.SignalId);
                        }
                    }
                }

                pin.MatchedObjects.ClearEx();
                if (lst.Count > 0)
                {
                    pin.MatchedObjects.AddRange(lst);
                }
            }
            else
            {
                bool checkExit = pin is CApLBExitModel;
                // Without MatchAll a single winner is kept. CompareMatch must return 1 for a
                // candidate to replace the current one, so on a tie the earlier candidate in the
                // list stays.
                CApMatchRulesSignal selected = null;

                foreach (CApMatchRulesSignal matchSignal in pin.MatchRulesInfo.MatchedSignals)
                {
                    string signalId = matchSignal.SignalModel.SignalId;

                    if (!checkExit || !matchedToExitsSignalsIdHash.Contains(signalId))
                    {
                        if (selected != null)
                        {
                            int compareResult = CompareMatch(matchSignal, selected);
                            if (compareResult == 1)
                            {
                                selected = matchSignal;
                            }
                        }
                        else
                        {
                            selected = matchSignal;
                        }
                    }
                }

                if (selected != null)
                {
                    string selectedSignalId = selected.SignalModel.SignalId;
                    if (checkExit)
                    {
                        matchedToExitsSignalsIdHash.Add(selectedSignalId);
                    }

                    // If the pin already holds exactly this signal (compared by reference), the
                    // collection is left alone, so an unchanged result causes no clear and re-add.
                    bool isMatchAlreadySet = (pin.MatchedObjects.Count == 1 && pin.MatchedObjects[0] == selected.SignalModel);
                    if (!isMatchAlreadySet)
                    {
                        pin.MatchedObjects.ClearEx();
                        pin.MatchedObjects.Add(selected.SignalModel);
                    }
                }
                else
                {
                    pin.MatchedObjects.ClearEx();
                }
            }

            // Release the memory of the MatchRulesInfo, we don't need it anymore.
            pin.MatchRulesInfo = null;
        }

        /// <summary>
        /// Ranks two candidates for the same pin: it returns 1 when s1 is better, -1 when s2 is
        /// better, and 0 when neither wins. The checks run in order and the first that differs
        /// decides: having pin info, having path info, having a pin lookup, a longer combined first
        /// range in the pin lookup, more path lookups, a pin starting nearer the LB's end, and
        /// finally a pin ending nearer the end of its text. When both lack one of the first three
        /// parts, the result is 0 without looking further.
        /// </summary>
        private int CompareMatch(CApMatchRulesSignal s1, CApMatchRulesSignal s2)
        {
            CApRuleMatchPinInfo s1_pinInfo = s1.MatchResult.PinInfo;
            CApRuleMatchPinInfo s2_pinInfo = s2.MatchResult.PinInfo;

            if (s1_pinInfo != null && s2_pinInfo == null)
            {
                return 1;
            }
            if (s1_pinInfo == null && s2_pinInfo != null)
            {
                return -1;
            }
            if (s1_pinInfo == null && s2_pinInfo == null)
            {
                return 0;
            }

            CApRuleMatchLBPathInfo s1_pathInfo = s1.MatchResult.LBPathInfo;
            CApRuleMatchLBPathInfo s2_pathInfo = s2.MatchResult.LBPathInfo;

            if (s1_pathInfo != null && s2_pathInfo == null)
            {
                return 1;
            }
            if (s1_pathInfo == null && s2_pathInfo != null)
            {
                return -1;
            }
            if (s1_pathInfo == null && s2_pathInfo == null)
            {
                return 0;
            }

            CApRuleLookupOutput s1_pinLookup = s1_pinInfo.Lookup;
            CApRuleLookupOutput s2_pinLookup = s2_pinInfo.Lookup;

            if (s1_pinLookup != null && s2_pinLookup == null)
            {
                return 1;
            }
            if (s1_pinLookup == null && s2_pinLookup != null)
            {
                return -1;
            }
            if (s1_pinLookup == null && s2_pinLookup == null)
            {
                return 0;
            }

            // Priority to matches that matched more.
            CApRuleTextRange s1_pinInSignal_total = s1_pinLookup.TotalFirstRange;
            CApRuleTextRange s2_pinInSignal_total = s2_pinLookup.TotalFirstRange;

            if (s1_pinInSignal_total.Count > s2_pinInSignal_total.Count)
            {
                return 1;
            }
            if (s1_pinInSignal_total.Count < s2_pinInSignal_total.Count)
            {
                return -1;
            }

            // Priority to matches with more path rules (lookups).
            if (s1_pathInfo.LookupsCount > s2_pathInfo.LookupsCount)
            {
                return 1;
            }
            if (s1_pathInfo.LookupsCount < s2_pathInfo.LookupsCount)
            {
                return -1;
            }

            CApRuleSubString s1_pinInSignal = s1_pinInfo.PinInSignal;
            CApRuleSubString s2_pinInSignal = s2_pinInfo.PinInSignal;

            CApRuleSubString s1_lbInSignal = s1_pathInfo.LBInSignal;
            CApRuleSubString s2_lbInSignal = s2_pathInfo.LBInSignal;

            // This is the end of the LB inside the signal text, one past its last character. For
            // example, an LB at Start 2, Count 4 ends at 6, so a pin starting at 7 is 1 away and
            // beats a pin starting at 10, which is 4 away.
            int s1_lb_end = s1_lbInSignal.Range.Start + s1_lbInSignal.Range.Count;
            int s2_lb_end = s2_lbInSignal.Range.Start + s2_lbInSignal.Range.Count;

            // Priority to the pin to be closest to the LB.
            int s1_distFromLBEndInSignal = s1_pinInSignal.Range.Start - s1_lb_end;
            int s2_distFromLBEndInSignal = s2_pinInSignal.Range.Start - s2_lb_end;

            if (s1_distFromLBEndInSignal < s2_distFromLBEndInSignal)
            {
                return 1;
            }
            if (s1_distFromLBEndInSignal > s2_distFromLBEndInSignal)
            {
                return -1;
            }

            // Priority to the pin that ends closest to the end of the signal.
            s1_distFromLBEndInSignal = s1_pinInSignal.Text.Length - (s1_pinInSignal.Range.Start + s1_pinInSignal.Range.Count);
            // This counts the characters remaining after the pin's match. For a text of length 12
            // and a pin at Start 8, Count 3, 1 character is left. A pin ending exactly at the end
            // scores 0 and wins.
            s2_distFromLBEndInSignal = s2_pinInSignal.Text.Length - (s2_pinInSignal.Range.Start + s2_pinInSignal.Range.Count);

            if (s1_distFromLBEndInSignal < s2_distFromLBEndInSignal)
            {
                return 1;
            }
            if (s1_distFromLBEndInSignal > s2_distFromLBEndInSignal)
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Applies one change set to one LB. Deleted signals are removed only from an existing
        /// info. A created or renamed signal that now passes the path rule gets an info created if
        /// the LB had none. A renamed signal's old entry is removed first, so it appears once with
        /// its new result, and one that no longer passes is dropped. Changes other than NameChanged
        /// are ignored here.
        /// </summary>
        private void UpdateLBMatchRulesInfoCache(CApLBModel lb, CApRBCSignalsChange change)
        {
            if (lb.MatchRulesInfo != null)
            {
                // Remove signals the was deleted.
                foreach (CApSignalModel signalModel in change.DeletedSignals)
                {
                    lb.MatchRulesInfo.Remove(signalModel);
                }
            }

            // Add created signals that match
            foreach (CApSignalModel signalModel in change.CreatedSignals)
            {
                CApRulesAppMatchResult result = _rules.MatchPathRule(lb, signalModel);
                if (result != null)
                {
                    if (lb.MatchRulesInfo == null)
                    {
                        lb.MatchRulesInfo = new CApLBMatchRulesInfo();
                    }

                    // Add
                    lb.MatchRulesInfo.MatchedSignals.Add(new CApMatchRulesSignal(signalModel, result));
                }
            }


            // Check changed signals.
            foreach (CApRBCChangedSignal changedSignal in change.ChangedSignals)
            {
                if (changedSignal.Change == CApRBCChangedSignal.ChangeType.NameChanged)
                {
                    CApRulesAppMatchResult result = _rules.MatchPathRule(lb, changedSignal.Signal);
                    if (result != null)
                    {
                        if (lb.MatchRulesInfo == null)
                        {
                            lb.MatchRulesInfo = new CApLBMatchRulesInfo();
                        }

                        // Remove and Add
                        lb.MatchRulesInfo.Remove(changedSignal.Signal);
                        lb.MatchRulesInfo.MatchedSignals.Add(new CApMatchRulesSignal(changedSignal.Signal, result));
                    }
                    else
                    {
                        // Remove only
                        if (lb.MatchRulesInfo != null)
                        {
                            lb.MatchRulesInfo.Remove(changedSignal.Signal);
                        }
                    }
                }
            }
        }
    }
}
