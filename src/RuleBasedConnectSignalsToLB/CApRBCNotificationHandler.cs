using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SolroTor.RuleBasedConnectSignalsToLB.Resources;

namespace SolroTor.RuleBasedConnectSignalsToLB
{
    /// <summary>
    /// Reports the results of an algorithm: writes them to the log file, then tells the user the summary
    /// and offers to open the log.
    /// </summary>
    public class CApRBCNotificationHandler
    {
        /// <summary>
        /// The algorithm whose results are reported.
        /// </summary>
        public enum eScenario
        {
            ConnectSignals
        }

        /// <summary>
        /// One action of the algorithm and how it ended.
        /// </summary>
        public class Result
        {
            public enum eStatus
            {
                ConnectToEntrySuccess,
                ConnectToEntryFailiure,
                ConnectToExitSuccess,
                ConnectToExitFailiure,
                AlreadyConnectedToExit,
                DisconnectFromEntrySuccess,
                DisconnectFromEntryFailiure,
                DisconnectFromExitSuccess,
                DisconnectFromExitFailiure,
                CreateEntrySignalSuccess,
                CreateEntrySignalFailiure,
                CreateExitSignalSuccess,
                CreateExitSignalFailiure
            }

            /// <param name="status">How the action ended</param>
            /// <param name="parameters">The logic behavior's name, the pin's name, the connection's name
            /// and the logic behavior model</param>
            public Result(eStatus status, object[] parameters)
            {
                Status = status;
                Params = parameters;
            }

            public eStatus Status { get; private set; }

            public object[] Params { get; private set; }

            /// <summary>
            /// True for an action that was done.
            /// </summary>
            public bool IsSuccess
            {
                get
                {
                    switch (Status)
                    {
                        case eStatus.ConnectToEntrySuccess:
                        case eStatus.ConnectToExitSuccess:
                        case eStatus.DisconnectFromEntrySuccess:
                        case eStatus.DisconnectFromExitSuccess:
                        case eStatus.CreateEntrySignalSuccess:
                        case eStatus.CreateExitSignalSuccess:
                            return true;
                        default:
                            return false;
                    }
                }
            }

            /// <summary>
            /// True for an action left undone on purpose (the signal is connected to another exit).
            /// </summary>
            public bool IsWarning
            {
                get { return Status == eStatus.AlreadyConnectedToExit; }
            }
        }

        /// <summary>
        /// The log file, in the temp folder.
        /// </summary>
        public static readonly string LogFilePath = Path.Combine(Path.GetTempPath(), "RuleBasedConnectSignalsToLBLog.txt");

        private readonly eScenario m_scenario;
        private readonly List<Result> m_results;
        private readonly IApRBCMessageUtils m_messageUtils;
        private CApRBCLogWriter m_logWriter;
        private string m_message;
        private MessageBoxIcon m_icon;

        public CApRBCNotificationHandler(eScenario scenario, List<Result> results, IApRBCMessageUtils messageUtils)
        {
            m_scenario = scenario;
            m_results = results;
            m_messageUtils = messageUtils;
        }

        /// <summary>
        /// Writes the results to the log file: the header, the successful actions, the warnings, the
        /// errors, the summary and the final line. A section without results is left out.
        /// </summary>
        public void SaveLog()
        {
            m_logWriter = new CApRBCLogWriter(LogFilePath, m_messageUtils);
            m_logWriter.WriteSection(CApRBCLogWriter.eSection.Header, StringTable.CommandName,
                DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), Environment.UserName);

            WriteResults(CApRBCLogWriter.eSection.SuccessfullActions, m_results.Where(x => x.IsSuccess));
            WriteResults(CApRBCLogWriter.eSection.Warnings, m_results.Where(x => x.IsWarning));
            WriteResults(CApRBCLogWriter.eSection.Errors, m_results.Where(x => !x.IsSuccess && !x.IsWarning));

            m_logWriter.WriteEmptyLine();
            m_logWriter.WriteSection(CApRBCLogWriter.eSection.Summary, SuccessCount.ToString(), (m_results.Count - SuccessCount).ToString());
            m_logWriter.WriteSection(CApRBCLogWriter.eSection.Final);
            m_logWriter.Close();
        }

        /// <summary>
        /// Builds the summary message and its icon: an error icon when an action failed, a warning icon
        /// when one was left undone, else an information icon.
        /// </summary>
        public void PrepareNotification()
        {
            m_message = string.Format(StringTable.LogSectionSummary, SuccessCount, m_results.Count - SuccessCount) +
                        Environment.NewLine + Environment.NewLine + StringTable.MsgOpenLog;

            if (m_results.Any(x => !x.IsSuccess && !x.IsWarning))
            {
                m_icon = MessageBoxIcon.Error;
            }
            else if (m_results.Any(x => x.IsWarning))
            {
                m_icon = MessageBoxIcon.Warning;
            }
            else
            {
                m_icon = MessageBoxIcon.Information;
            }
        }

        /// <summary>
        /// Shows the summary message and opens the log if the user wants it.
        /// </summary>
        public void Notify()
        {
            if (m_logWriter != null && m_message != null)
            {
                m_logWriter.Show(StringTable.CommandName, m_message, m_icon);
            }
        }

        /// <summary>
        /// Releases the log writer and forgets the message.
        /// </summary>
        public void Clear()
        {
            if (m_logWriter != null)
            {
                m_logWriter.Dispose();
                m_logWriter = null;
            }
            m_message = null;
        }

        private int SuccessCount
        {
            get { return m_results.Count(x => x.IsSuccess); }
        }

        private void WriteResults(CApRBCLogWriter.eSection section, IEnumerable<Result> results)
        {
            if (results.Any())
            {
                m_logWriter.WriteEmptyLine();
                m_logWriter.WriteSection(section);
                foreach (Result result in results)
                {
                    m_logWriter.WriteAlgorithmResult(result);
                }
            }
        }
    }
}
