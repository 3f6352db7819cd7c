/*
 * Collects report messages into four lists by ReportType, writes them as a text report to
 * ReportInfo.txt in the temp folder, and opens it in Notepad. Start time, end time and external
 * source are static, so all instances share them, and they must be set before OpenReportLog to
 * appear. OpenReportLog writes the report sections in this order: a header, created signals with a
 * count line, connected signals with a count line, warnings, errors, and a final summary. The
 * summary form depends on whether any signal was connected. All labels and format strings come
 * from CApReportStrings.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;

namespace SolroTor
{
    public class CApReportLog
    {

        /// <summary>
        /// Errors are kept in insertion order, and duplicates are allowed.
        /// </summary>
        private ArrayList m_errors;
        /// <summary>
        /// Warnings are kept in insertion order without duplicates, because InsertMessage skips a
        /// warning already present.
        /// </summary>
        private ArrayList m_warning;
        private ArrayList m_successfullyCreatedSignals;
        private ArrayList m_successfullyConnectedSignals;
        /// <summary>
        /// Process object used once per OpenReportLog to launch Notepad on the report file.
        /// </summary>
        private Process m_notePad;
        private string m_tempFileName;

        /// <summary>
        /// Static fields shared by every instance: setting StartTime on one report changes it for
        /// all of them.
        /// </summary>
        private static string m_startTime;
        private static string m_endTime;
        private static string m_externalSource; 
        
        public static string StartTime
        {
            get { return m_startTime; }
            set { m_startTime = value; }
        }
        public static string EndTime
        {
            get { return m_endTime; }
            set { m_endTime = value; }
        }
        public static string ExternalSource
        {
            get { return m_externalSource; }
            set { m_externalSource = value; }
        }

        public enum ReportType
        {
            ERROR,
            WARNING,
            CREATE_SUCCESEDED,
            CONNECT_SUCCESEDED
        }
   
        public CApReportLog()
        {
            m_errors = new ArrayList();
            m_warning = new ArrayList();
            m_successfullyCreatedSignals = new ArrayList();
            m_successfullyConnectedSignals = new ArrayList();
            m_notePad = new Process();
            // Every report goes to the same fixed file name, and StreamWriter overwrites it, so
            // each OpenReportLog replaces the previous report.
            m_tempFileName = System.IO.Path.GetTempPath() + "\\ReportInfo.txt";            
        }

        /// <summary>
        /// Only warnings are deduplicated: adding the same warning twice keeps one copy, while
        /// adding the same error twice keeps two. A value outside the four cases is ignored. Return
        /// and break have the same effect here, because nothing follows the switch.
        /// </summary>
        public void InsertMessage(string reportMessage, ReportType type)
        {
            switch (type)
            {
                case ReportType.ERROR:
                {                    
                    m_errors.Add(reportMessage);
                    return;
                }
                case ReportType.WARNING:
                {
                    if (!m_warning.Contains(reportMessage))
                        m_warning.Add(reportMessage);
                    break;
                }
                case ReportType.CREATE_SUCCESEDED:
                {
                    m_successfullyCreatedSignals.Add(reportMessage);
                    return;
                }
                case ReportType.CONNECT_SUCCESEDED:
                {
                    m_successfullyConnectedSignals.Add(reportMessage);
                    break;
                }
                default:
                    break;
            }       
        }
   
        public virtual string FormatMessage(string message, string logicResource, string leg, string signalName, string signalType,
                                    string address, string externalConOrPlcResource, string comment)
        {
            // The seven values fill placeholders {0} to {6} in the message; a message using {7} or
            // higher makes String.Format throw FormatException.
            return String.Format(message, logicResource, leg, signalName, signalType, address, externalConOrPlcResource, comment);
        }
   
        public void OpenReportLog()
        {
            // The using block closes and flushes the file before Notepad is started, so Notepad
            // reads the complete report.
            using (TextWriter tw = new StreamWriter(m_tempFileName))
            {
                tw.WriteLine(m_externalSource);
                tw.WriteLine(String.Format(CApReportStrings.startTime, m_startTime));
                tw.WriteLine(String.Format(CApReportStrings.endTime, m_endTime));
                tw.WriteLine("");
                tw.WriteLine(CApReportStrings.SUCCEDED);
                tw.WriteLine("");

                tw.WriteLine(CApReportStrings.createdSignals);
                tw.WriteLine("");
                
                WriteGroupInReportFile(tw, m_successfullyCreatedSignals);
                // Exactly one created signal selects the singular sentence; zero or several select
                // the plural sentence with the count, for example 3.
                if (m_successfullyCreatedSignals.Count == 1)
                {
                    tw.WriteLine(String.Format(CApReportStrings.oneSignalWasSuccessfullyCreated, m_successfullyCreatedSignals.Count));
                }
                else
                {
                    tw.WriteLine(String.Format(CApReportStrings.signalsWereSuccessfullyCreated, m_successfullyCreatedSignals.Count));
                }
                tw.WriteLine("");
                tw.WriteLine(CApReportStrings.connectedSignals);
                tw.WriteLine("");
                
                WriteGroupInReportFile(tw, m_successfullyConnectedSignals);
                if (m_successfullyConnectedSignals.Count == 1)
                {
                    tw.WriteLine(String.Format(CApReportStrings.oneSignalWasSuccessfullyConnected, m_successfullyConnectedSignals.Count));
                }
                else
                {
                    tw.WriteLine(String.Format(CApReportStrings.signalsWereSuccessfullyConnected, m_successfullyConnectedSignals.Count));
                }
                tw.WriteLine("");
                tw.WriteLine(CApReportStrings.WARNINGS);
                tw.WriteLine("");
                WriteGroupInReportFile(tw, m_warning);
                tw.WriteLine("");
                tw.WriteLine(CApReportStrings.ERRORS);
                tw.WriteLine("");

                WriteGroupInReportFile(tw, m_errors);
                tw.WriteLine("");
                tw.WriteLine(CApReportStrings.FINAL);
                tw.WriteLine("");
                          
                            
                // Singular or plural labels for the summary: 1 error gives reportError, while 0 or
                // 2 errors give reportErrors; warnings work the same way.
                string strErrors;
                if(m_errors.Count == 1)
                    strErrors = CApReportStrings.reportError;
                else
                    strErrors = CApReportStrings.reportErrors;
                string strWarnings;
                if(m_warning.Count == 1)
                    strWarnings = CApReportStrings.reportWarning;
                else
                    strWarnings = CApReportStrings.reportWarnings;
                // The failed summary is chosen whenever no signal was connected, whatever the
                // error count; for example, 5 created, 0 connected and 0 errors still gives
                // finalFailedReport.
                if (m_successfullyConnectedSignals.Count == 0)
                {                   
                    tw.WriteLine(String.Format(CApReportStrings.finalFailedReport, m_errors.Count.ToString(),strErrors, m_warning.Count.ToString(),strWarnings));
                }
                else
                {                    
                    tw.WriteLine(String.Format(CApReportStrings.finalSuccessfulReport, m_errors.Count.ToString(), strErrors, m_warning.Count.ToString(), strWarnings));
                }
            }
            m_notePad.StartInfo.FileName = "notepad.exe";
            m_notePad.StartInfo.Arguments = m_tempFileName;
            // Start launches Notepad with the file path as its argument; Close then releases this
            // Process object's resources without waiting for Notepad or closing it.
            m_notePad.Start();                 
            m_notePad.Close();
        }

        private void WriteGroupInReportFile(TextWriter writer, ArrayList group)
        {
                    // Each entry is cast to string and written on its own line; an empty list
                    // writes nothing.
                    foreach(string line in group)
                    {
                        writer.WriteLine(line);
                    }
        }
    }
}
