using System.Collections.Generic;

namespace SolroTor.RuleBasedConnectSignalsToLB
{
    /// <summary>
    /// The verdicts of the list filters on one signal or internal pin. A null verdict means the filter
    /// has not judged the item.
    /// </summary>
    public class ConnectionFilterInfo
    {
        /// <summary>
        /// True when the item matches at least one logic behavior of the matches-only filter.
        /// </summary>
        public bool IsMatchedToLB
        {
            get { return MatchedLBs != null && MatchedLBs.Count > 0; }
        }

        /// <summary>
        /// The logic behaviors the item matches; null when the matches-only filter found none.
        /// </summary>
        public List<CApLBModel> MatchedLBs { get; set; }

        /// <summary>
        /// The verdict of the name filter.
        /// </summary>
        public bool? MatchesName { get; set; }

        /// <summary>
        /// The verdict of the resource filter.
        /// </summary>
        public bool? MatchesResource { get; set; }

        /// <summary>
        /// The verdict of the input/output filter.
        /// </summary>
        public bool? MatchesIO { get; set; }

        /// <summary>
        /// Removes the logic behavior from the matched ones.
        /// </summary>
        /// <returns>True if the item matched it</returns>
        public bool RemoveMatchedToLB(CApLBModel lb)
        {
            return MatchedLBs != null && MatchedLBs.Remove(lb);
        }
    }
}
