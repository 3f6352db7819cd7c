/*
 * Aligns two texts against an ordered table of rule pairs, where each pair's first collection is
 * matched in one text and its second in the other. Lookup walks the pairs from a start index and
 * records every place where both sides match together. It lets each pair match again on the text
 * after its previous match, and it makes the numbers found on both sides agree before accepting a
 * match. The result lists the matching pair indexes with their substrings and offers their
 * combined ranges. Unless partial matches are allowed, unmatched text before or after the combined
 * first range must also appear in the matching unmatched part of the second text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace SolroTor.RuleBasedConnectSignalsToLB
{
    /// <summary>
    /// One table row: the collection matched in the first text and the collection matched in the
    /// second.
    /// </summary>
    public class CApRuleLookupPair
    {
        public CApRuleLookupPair()
        {
        }

        public CApRuleLookupPair(CApRuleStringCollection first, CApRuleStringCollection second)
        {
            this.First = first;
            this.Second = second;
        }

        public CApRuleStringCollection First { get; set; }
        public CApRuleStringCollection Second { get; set; }

        /// <summary>
        /// Shows "first  &lt;-&gt;  second", or an empty string when either side is missing.
        /// </summary>
        public override string ToString()
        {
            StringBuilder result = new StringBuilder();
            if (First != null && Second != null)
            {
                result.Append(First.ToString());
                result.Append("  <->  ");
                result.Append(Second.ToString());
            }
            return result.ToString();
        }
    }

    /// <summary>
    /// Describes one lookup: the index of the first table pair to try, and the two substrings (each
    /// a text plus a range) that bound where matching happens.
    /// </summary>
    public class CApRuleLookupInput
    {
        public CApRuleLookupInput(int lookupStart)
        {
            this.LookupStart = lookupStart;
        }

        public CApRuleLookupInput(int lookupStart, CApRuleSubString first, CApRuleSubString second)
        {
            this.LookupStart = lookupStart;
            this.First = first;
            this.Second = second;
        }

        /// <summary>
        /// Copies each substring into a new CApRuleSubString with the same text and range values,
        /// so Lookup can move the copy's ranges without touching the caller's.
        /// </summary>
        public CApRuleLookupInput(CApRuleLookupInput other)
        {
            // Copy members.
            this.LookupStart = other.LookupStart;
            if (other.First != null)
            {
                this.First = new CApRuleSubString(other.First.Text, other.First.Range.Start, other.First.Range.Count);
            }
            if (other.Second != null)
            {
                this.Second = new CApRuleSubString(other.Second.Text, other.Second.Range.Start, other.Second.Range.Count);
            }
        }

        public int LookupStart { get; set; }
        public CApRuleSubString First { get; set; }
        public CApRuleSubString Second { get; set; }
    }

    /// <summary>
    /// One match found by Lookup: the index of the table pair that matched, and the matched
    /// substrings located in the original first and second texts.
    /// </summary>
    public class CApRuleLookupPairOutput
    {
        public readonly int LookupMatched;
        public readonly CApRuleSubString FirstResult;
        public readonly CApRuleSubString SecondResult;

        public CApRuleLookupPairOutput(int lookupMatched, CApRuleSubString firstResult, CApRuleSubString secondResult)
        {
            this.LookupMatched = lookupMatched;
            this.FirstResult = firstResult;
            this.SecondResult = secondResult;
        }

        /// <summary>
        /// Formats the output as [index][first][second].
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            string ELEMENT_STR_FORMAT = "[{0}]";

            sb.Append(string.Format(ELEMENT_STR_FORMAT, this.LookupMatched.ToString()));
            sb.Append(string.Format(ELEMENT_STR_FORMAT, this.FirstResult.ToString()));
            sb.Append(string.Format(ELEMENT_STR_FORMAT, this.SecondResult.ToString()));

            return sb.ToString();
        }
    }

    /// <summary>
    /// All pair matches of one lookup, in the order they were found.
    /// </summary>
    public class CApRuleLookupOutput
    {
        public readonly List<CApRuleLookupPairOutput> PairOutputs;

        public CApRuleLookupOutput()
        {
            this.PairOutputs = new List<CApRuleLookupPairOutput>(1);
        }

        public CApRuleLookupOutput(CApRuleLookupPairOutput pairOutput)
        {
            this.PairOutputs = new List<CApRuleLookupPairOutput>(1) { pairOutput };
        }

        public CApRuleLookupOutput(List<CApRuleLookupPairOutput> pairOutputs)
        {
            this.PairOutputs = pairOutputs;
        }

        /// <summary>
        /// Joins the pair outputs with "+".
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            bool isFirst = true;
            foreach (CApRuleLookupPairOutput outPair in this.PairOutputs)
            {
                if (!isFirst)
                {
                    sb.Append("+");
                }
                sb.Append(outPair.ToString());

                isFirst = false;
            }

            return sb.ToString();
        }

        /// <summary>
        /// The smallest span of the first text that covers every pair output with a non-negative
        /// start, or null when there are no outputs. For outputs at Start 2, Count 3 and Start 7,
        /// Count 2, the last covered indexes are 4 and 8, so the span is Start 2, Count 7.
        /// </summary>
        public CApRuleTextRange TotalFirstRange
        {
            get
            {
                if (this.PairOutputs == null || this.PairOutputs.Count == 0)
                {
                    return null;
                }

                int minStart = -1;
                int maxEnd = -1;

                foreach (CApRuleLookupPairOutput pairOutput in this.PairOutputs)
                {
                    int start = pairOutput.FirstResult.Range.Start;
                    if (start >= 0)
                    {
                        int end = start + pairOutput.FirstResult.Range.Count - 1;

                        if (minStart == -1 || start <= minStart)
                        {
                            minStart = start;
                        }

                        if (end > maxEnd)
                        {
                            maxEnd = end;
                        }
                    }
                }

                return new CApRuleTextRange(minStart, maxEnd - minStart + 1);
            }
        }

        /// <summary>
        /// The same span, computed over the second text's results.
        /// </summary>
        public CApRuleTextRange TotalSecondRange
        {
            get
            {
                if (this.PairOutputs == null || this.PairOutputs.Count == 0)
                {
                    return null;
                }

                int minStart = -1;
                int maxEnd = -1;

                foreach (CApRuleLookupPairOutput pairOutput in this.PairOutputs)
                {
                    int start = pairOutput.SecondResult.Range.Start;
                    if (start >= 0)
                    {
                        int end = start + pairOutput.SecondResult.Range.Count - 1;

                        if (minStart == -1 || start <= minStart)
                        {
                            minStart = start;
                        }

                        if (end > maxEnd)
                        {
                            maxEnd = end;
                        }
                    }
                }

                return new CApRuleTextRange(minStart, maxEnd - minStart + 1);
            }
        }

        /// <summary>
        /// The lowest pair index among the outputs, or -1 when there are none.
        /// </summary>
        public int TotalLookupMatched_First
        {
            get
            {
                if (this.PairOutputs == null || this.PairOutputs.Count == 0)
                {
                    return -1;
                }

                int result = -1;

                foreach (CApRuleLookupPairOutput pairOutput in this.PairOutputs)
                {
                    int matched = pairOutput.LookupMatched;
                    if (result == -1 || matched < result)
                    {
                        result = matched;
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// The highest pair index among the outputs, or -1 when there are none.
        /// </summary>
        public int TotalLookupMatched_Last
        {
            get
            {
                if (this.PairOutputs == null || this.PairOutputs.Count == 0)
                {
                    return -1;
                }

                int result = -1;

                foreach (CApRuleLookupPairOutput pairOutput in this.PairOutputs)
                {
                    int matched = pairOutput.LookupMatched;
                    if (result == -1 || matched > result)
                    {
                        result = matched;
                    }
                }

                return result;
            }
        }
    }

    /// <summary>
    /// Ordered rule pairs searched by Lookup. AllowPartialMatch decides whether text left unmatched
    /// at either end of the first input is tolerated.
    /// </summary>
    public class CApRuleLookupTable
    {
        public CApRuleLookupTable(bool allowPartialMatch)
        {
            this.Pairs = new List<CApRuleLookupPair>();
            this.AllowPartialMatch = allowPartialMatch;
        }

        public CApRuleLookupTable(List<CApRuleLookupPair> pairs, bool allowPartialMatch)
        {
            this.Pairs = pairs;
            this.AllowPartialMatch = allowPartialMatch;
        }

        public List<CApRuleLookupPair> Pairs { get; set; }
        public bool AllowPartialMatch { get; set; }

        /// <summary>
        /// Returns null when the start index is outside the table, when no pair matches, when
        /// matched numbers cannot be reconciled, or when strict mode rejects the leftover text.
        /// Both input substrings must be set, since their text and ranges are read directly. Pairs
        /// are tried in order, and a pair that matches is retried on the text after its match until
        /// it fails; then the next pair is tried.
        /// </summary>
        public CApRuleLookupOutput Lookup(CApRuleLookupInput input)
        {
            if (input.LookupStart < 0 || input.LookupStart >= this.Pairs.Count)
            {
                return null;
            }

            // The caller's texts and ranges are kept, so results point into the original texts and
            // strict checks compare against the original ranges.
            string firstText = input.First.Text;
            CApRuleTextRange firstTextInitialRange = input.First.Range;

            string secondText = input.Second.Text;
            CApRuleTextRange secondTextInitialRange = input.Second.Range;


            // Create output instance.
            CApRuleLookupOutput output = new CApRuleLookupOutput();

            // Copy the input so it won't be modified, first and second are not copied by reference.
            CApRuleLookupInput sandbox = new CApRuleLookupInput(input);
            CApRuleSubString sandboxFirst = sandbox.First;
            CApRuleSubString sandboxSecond = sandbox.Second;

            bool foundEndOfText = false;

            for (int i = input.LookupStart; i < this.Pairs.Count; i++)
            {
                CApRuleLookupPair pair = this.Pairs[i];

                CApRuleStringMatchResult firstResult = pair.First.Match(sandboxFirst);
                if (firstResult != null)
                {
                    CApRuleStringMatchResult secondResult = pair.Second.Match(sandboxSecond);
                    if (secondResult != null)
                    {
                        // A match. Check if ended...
                        foundEndOfText = (firstResult.Range.Start + firstResult.Range.Count) >= (firstTextInitialRange.Start + firstTextInitialRange.Count);
                        // The end check just above uses the first result's range before
                        // MatchAndFixResults may shorten it, and the output built next records the
                        // shortened ranges. For a first range Start 0, Count 10 and a result Start
                        // 7, Count 3, 10 >= 10, so the match is recorded and the loop stops.
                        if (MatchAndFixResults(sandbox, firstResult, secondResult))
                        {
                            CApRuleLookupPairOutput match = new CApRuleLookupPairOutput(i, new CApRuleSubString(firstText, firstResult.Range.Start, firstResult.Range.Count),
                                                                                        new CApRuleSubString(secondText, secondResult.Range.Start, secondResult.Range.Count));
                            output.PairOutputs.Add(match);

                            if (foundEndOfText)
                            {
                                // We reached the end of text, no need to do the extra rule lookup below, we have all what we need.
                                break;
                            }

                            // Move over the sandbox so future matches won't be limited by this unnecessarily.
                            int oldDiff = firstResult.Range.Start - sandboxFirst.Range.Start;
                            // Only the consumed part is cut off, and the range end stays put. For
                            // a sandbox Start 0, Count 10 and a result Start 2, Count 3, oldDiff
                            // is 2 and the sandbox becomes Start 5, Count 5.
                            sandboxFirst.Range.Start = firstResult.Range.Start + firstResult.Range.Count;
                            sandboxFirst.Range.Count -= (oldDiff + firstResult.Range.Count);

                            oldDiff = secondResult.Range.Start - sandboxSecond.Range.Start;
                            sandboxSecond.Range.Start = secondResult.Range.Start + secondResult.Range.Count;
                            sandboxSecond.Range.Count -= (oldDiff + secondResult.Range.Count);

                            // Start again in the same earlier place (All those rules are required for each region).
                            i--;
                        }
                        else
                        {
                            // Match found, couldn't be fixed. Force an ending.
                            return null;
                        }
                    }
                }
            }

            // Without partial matching, the combined ranges are checked against the original input
            // ranges, not against the shrunk sandbox.
            if (output.PairOutputs.Count > 0)
            {
                if (!this.AllowPartialMatch)
                {
                    // Check if there is a different start or end that does not fit.
                    CApRuleTextRange totalFirstRange = output.TotalFirstRange;
                    CApRuleTextRange totalSecondRange = output.TotalSecondRange;

                    if (!IsValidStart(input.First, totalFirstRange, input.Second, totalSecondRange))
                    {
                        return null;
                    }

                    if (!IsValidEnd(input.First, totalFirstRange, input.Second, totalSecondRange))
                    {
                        return null;
                    }
                }

                return output;
            }

            return null;
        }

        /// <summary>
        /// Accepts the combined first range when it starts at the input's start. When it begins
        /// later, the skipped prefix of the first text must appear inside the second text's own
        /// skipped prefix window. For a first input at 0 and a combined start of 3, the 3-character
        /// prefix is searched for in the second text between its input start and its combined
        /// start. A combined start before the input start, or no skipped prefix in the second text,
        /// is rejected.
        /// </summary>
        private bool IsValidStart(CApRuleSubString s1, CApRuleTextRange s1_sub, CApRuleSubString s2, CApRuleTextRange s2_sub)
        {
            int s1_diffStart = s1_sub.Start - s1.Range.Start;
            if (s1_diffStart == 0)
            {
                // It's fine if s1 is the same.
                return true;
            }

            if (s1_diffStart > 0)
            {
                int s2_diffStart = s2_sub.Start - s2.Range.Start;
                if (s2_diffStart > 0)
                {
                    // The left over from the match.
                    string leftOver = s1.Text.Substring(s1.Range.Start, s1_diffStart);

                    // Find the left over in s2.
                    int foundIdx = s2.Text.IndexOf(leftOver, s2.Range.Start, s2_diffStart, CApRBCUtils.StringComparison());
                    if (foundIdx >= 0)
                    {
                        // It's fine if we have the same left over.
                        return true;
                    }
                }
            }

            return false;
        }


        /// <summary>
        /// Mirrors IsValidStart for the text after the combined ranges. The first text's unmatched
        /// suffix must be found within the second text's unmatched suffix, which begins right after
        /// the second combined range.
        /// </summary>
        private bool IsValidEnd(CApRuleSubString s1, CApRuleTextRange s1_sub, CApRuleSubString s2, CApRuleTextRange s2_sub)
        {
            int s1_diffEnd = (s1.Range.Start + s1.Range.Count) - (s1_sub.Start + s1_sub.Count);
            if (s1_diffEnd == 0)
            {
                // It's fine if s1 is the same.
                return true;
            }

            if (s1_diffEnd > 0)
            {
                int s2_diffEnd = (s2.Range.Start + s2.Range.Count) - (s2_sub.Start + s2_sub.Count);
                if (s2_diffEnd > 0)
                {
                    // The left over from the match.
                    string leftOver = s1.Text.Substring(s1_sub.Start + s1_sub.Count, s1_diffEnd);

                    // Find the left over in s2.
                    int foundIdx = s2.Text.IndexOf(leftOver, s2_sub.Start + s2_sub.Count, s2_diffEnd, CApRBCUtils.StringComparison());
                    if (foundIdx >= 0)
                    {
                        // It's fine if we have the same left over.
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Reconciles the numbers found by the two matches. If neither side has numbers the match
        /// passes, and if only one side has them it fails. Otherwise numbers are paired by position
        /// up to the shorter list, and each pair must pass MatchAndFixNumber, which can shorten the
        /// second number. Extra numbers on the longer side are not compared.
        /// </summary>
        private bool MatchAndFixResults(CApRuleLookupInput input, CApRuleStringMatchResult r1, CApRuleStringMatchResult r2)
        {
            List<CApRuleNumber> numbers1 = r1.Numbers;
            List<CApRuleNumber> numbers2 = r2.Numbers;

            if (numbers1 == null && numbers2 == null)
            {
                return true;
            }

            if (numbers1 != null && numbers2 != null)
            {
                // Check numbers
                int numCount = numbers1.Count < numbers2.Count ? numbers1.Count : numbers2.Count;
                // A result range is trimmed only when the match ends with a number and that number
                // is the last one compared, so any characters dropped from it sat at the end of
                // the matched range.
                bool numbers1_Ended = r1.EndsWithNumber && (numbers1.Count == numCount);
                bool numbers2_Ended = r2.EndsWithNumber && (numbers2.Count == numCount);

                for (int i = 0; i < numCount; i++)
                {
                    CApRuleNumber number1 = numbers1[i];
                    CApRuleNumber number2 = numbers2[i];

                    int number1_OldTotalCount = number1.TotalCount;
                    int number2_OldTotalCount = number2.TotalCount;

                    // Check and fix number.
                    if (!this.MatchAndFixNumber(input.First.Text, number1, input.Second.Text, number2))
                    {
                        return false;
                    }

                    if (i == (numCount - 1))
                    {
                        // Update the result range to remove the modifier part that was removed, only if the match is at the end if text.
                        if (numbers1_Ended)
                        {
                            // The characters removed by the fix, taken from the drop in
                            // TotalCount, are cut from the end of the result range.
                            int removed = number1_OldTotalCount - number1.TotalCount;
                            if (removed > 0)
                            {
                                r1.Range.Count -= removed;
                            }
                        }
                        if (numbers2_Ended)
                        {
                            int removed = number2_OldTotalCount - number2.TotalCount;
                            if (removed > 0)
                            {
                                r2.Range.Count -= removed;
                            }
                        }
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks one number pair. Number parts must be equal, or equal after trimming, or the
        /// second's trimmed part must start with the first's. In that last case the second number
        /// is cut to end after the first's digits, loses its modifier, and the pair passes.
        /// Modifiers must match only when both are non-empty.
        /// </summary>
        private bool MatchAndFixNumber(string t1, CApRuleNumber n1, string t2, CApRuleNumber n2)
        {
            // This code is used only when there is a match of string boundaries including numbers.

            // Create CApRuleNumberString to get the modifier part.
            CApRuleNumberString ns1 = new CApRuleNumberString(t1, n1);
            CApRuleNumberString ns2 = new CApRuleNumberString(t2, n2);

            // Removing B50 with DI_B500_1.
            // ns1.NumberPart = 50, ns2.NumberPart = 500.
            // To make them match we will need to remove "0" in ns2.NumberPart.

            // Check number part.
            if (!(ns1.NumberPart.Equals(ns2.NumberPart)))
            {
                string ns1_NumberPartTrimmed = ns1.TrimmedNumberPart;
                string ns2_NumberPartTrimmed = ns2.TrimmedNumberPart;
                if (!(ns1_NumberPartTrimmed.Equals(ns2_NumberPartTrimmed)))
                {
                    // Check if u can start with
                    if (ns2_NumberPartTrimmed.StartsWith(ns1_NumberPartTrimmed))
                    {
                        // Following the example above, if trimming leaves 50 and 500 unchanged,
                        // IndexOf gives 0, so NumberPart_Count becomes 2 and the trailing 0 is no
                        // longer part of the number.
                        n2.NumberPart_Count = ns2.NumberPart.IndexOf(ns1_NumberPartTrimmed) + ns1_NumberPartTrimmed.Length;
                        n2.ModifierPart_Count = 0;
                        return true;
                    }

                    // Not trimmed numbers matches.
                    return false;
                }
            }

            // Check modifier part.
            if (ns1.ModifierPart.Length == 0 || ns2.ModifierPart.Length == 0)
            {
                return true;
            }

            return ns1.ModifierPart.Equals(ns2.ModifierPart);
        }
    }
}
