/*
 * Collects the outcome of a mapping run: one per-robot bucket of mapped signals, created signals,
 * errors and warnings, plus run-wide lists of syntax errors, additional errors, additional
 * warnings and additional mapped signals. Buckets are found or made through
 * GetSummaryRobot_OnDemand, which keeps at most one bucket per robot reference. The count and
 * combined-list properties are recomputed from the underlying lists on every read, so they reflect
 * the current contents. The combined lists are new lists, while the plain list properties hand out
 * the live lists for callers to fill.
 */
using System.Collections.Generic;
using Tecnomatix.Engineering;

namespace SolroTor
{
    /// <summary>
    /// Per-robot bucket; the robot is fixed at construction and the four lists are created empty
    /// and exposed by reference for callers to add to.
    /// </summary>
    public class DnPlcSignalMappingSummaryRobot
    {
        private ITxRobot m_robot;
        private List<ITxPlcSignal> m_mappedSignals = new List<ITxPlcSignal>(1);
        private List<ITxPlcSignal> m_createdSignals = new List<ITxPlcSignal>(1);
        private List<string> m_errors = new List<string>(1);
        private List<string> m_warnings = new List<string>(1);

        public DnPlcSignalMappingSummaryRobot(ITxRobot robot)
        {
            m_robot = robot;
        }

        public ITxRobot Robot
        {
            get
            {
                return m_robot;
            }
        }

        public List<ITxPlcSignal> MappedSignals
        {
            get
            {
                return m_mappedSignals;
            }
        }

        public List<ITxPlcSignal> CreatedSignals
        {
            get
            {
                return m_createdSignals;
            }
        }

        public List<string> Errors
        {
            get
            {
                return m_errors;
            }
        }

        public List<string> Warnings
        {
            get
            {
                return m_warnings;
            }
        }
    }

    public class DnPlcSignalMappingLogStatistics
    {
        /// <summary>
        /// Kept in creation order, which decides the order of per-robot messages in the combined
        /// lists.
        /// </summary>
        private List<DnPlcSignalMappingSummaryRobot> m_summaryRobots = new List<DnPlcSignalMappingSummaryRobot>();
        private List<string> m_syntaxErrors = new List<string>();
        private List<string> m_additionalErrors = new List<string>();
        private List<string> m_additionalWarnings = new List<string>();
        /// <summary>
        /// Not merged into any combined property here; it is read separately from the per-robot
        /// MappedSignals.
        /// </summary>
        private List<ITxPlcSignal> m_additionalMappedSignals = new List<ITxPlcSignal>(1);

        public DnPlcSignalMappingLogStatistics()
        {
        }

        public List<DnPlcSignalMappingSummaryRobot> SummaryRobots
        {
            get
            {
                return m_summaryRobots;
            }
        }

        /// <summary>
        /// Sums the error counts of all buckets on each read, so the cost grows with the number of
        /// robots.
        /// </summary>
        public int SummaryRobotsErrorsCount
        {
            get
            {
                int count = 0;

                foreach (DnPlcSignalMappingSummaryRobot summaryRobot in m_summaryRobots)
                {
                    count += summaryRobot.Errors.Count;
                }

                return count;
            }
        }

        public List<string> SummaryRobotsErrors
        {
            get
            {
                // Sized up front from the count so AddRange does not regrow the list; the result
                // is a copy, so adding to it leaves the buckets unchanged.
                List<string> errors = new List<string>(SummaryRobotsErrorsCount);

                foreach (DnPlcSignalMappingSummaryRobot summaryRobot in m_summaryRobots)
                {
                    errors.AddRange(summaryRobot.Errors);
                }

                return errors;
            }
        }

        public int SummaryRobotsWarningsCount
        {
            get
            {
                int count = 0;

                foreach (DnPlcSignalMappingSummaryRobot summaryRobot in m_summaryRobots)
                {
                    count += summaryRobot.Warnings.Count;
                }

                return count;
            }
        }

        public List<string> SummaryRobotsWarnings
        {
            get
            {
                // Same scheme as SummaryRobotsErrors, applied to warnings.
                List<string> warnings = new List<string>(SummaryRobotsWarningsCount);

                foreach (DnPlcSignalMappingSummaryRobot summaryRobot in m_summaryRobots)
                {
                    warnings.AddRange(summaryRobot.Warnings);
                }

                return warnings;
            }
        }

        /// <summary>
        /// Will create on demand.
        /// </summary>
        public DnPlcSignalMappingSummaryRobot GetSummaryRobot_OnDemand(ITxRobot robot)
        {
            // Linear search comparing with ==, which for interface-typed operands is reference
            // equality; a null robot matches an existing bucket made for null.
            foreach (DnPlcSignalMappingSummaryRobot summaryRobot in m_summaryRobots)
            {
                if (summaryRobot.Robot == robot)
                {
                    return summaryRobot;
                }
            }

            // No match: a new bucket is appended, so calling twice with the same robot returns the
            // same bucket and leaves one entry.
            DnPlcSignalMappingSummaryRobot newSummaryRobot = new DnPlcSignalMappingSummaryRobot(robot);
            m_summaryRobots.Add(newSummaryRobot);
            return newSummaryRobot;
        }

        public int ErrorsCount
        {
            get
            {
                // Example: one syntax error, robots with 2 and 3 errors and no additional errors
                // give 1 + 5 + 0 = 6.
                return m_syntaxErrors.Count + SummaryRobotsErrorsCount + m_additionalErrors.Count;
            }
        }

        public List<string> Errors
        {
            get
            {
                // Order is syntax errors, then each robot's errors in bucket order, then
                // additional errors; in the example above the syntax error comes first, followed
                // by the 2 and then the 3 robot errors.
                List<string> errors = new List<string>(ErrorsCount);
                errors.AddRange(m_syntaxErrors);
                errors.AddRange(SummaryRobotsErrors);
                errors.AddRange(m_additionalErrors);
                return errors;
            }
        }

        public int WarningsCount
        {
            get
            {
                // There is no syntax-warning list, so warnings come only from the buckets and the
                // additional list.
                return SummaryRobotsWarningsCount + m_additionalWarnings.Count;
            }
        }

        public List<string> Warnings
        {
            get
            {
                List<string> warnings = new List<string>(WarningsCount);
                warnings.AddRange(SummaryRobotsWarnings);
                warnings.AddRange(m_additionalWarnings);
                return warnings;
            }
        }

        /// <summary>
        /// Returns the live list; adding here changes ErrorsCount and Errors on their next read.
        /// </summary>
        public List<string> SyntaxErrors
        {
            get
            {
                return m_syntaxErrors;
            }
        }

        public List<string> AdditionalErrors
        {
            get
            {
                return m_additionalErrors;
            }
        }

        public List<string> AdditionalWarnings
        {
            get
            {
                return m_additionalWarnings;
            }
        }

        public List<ITxPlcSignal> AdditionalMappedSignals
        {
            get
            {
                return m_additionalMappedSignals;
            }
        }
    }
}//namespace
