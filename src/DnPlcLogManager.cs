/*
 * Gathers signal-mapping entries, sorts their signals and notifications into per-robot and
 * robot-less statistics, and writes the result as a text report. Callers add entries (optionally
 * after PreallocateLogEntries), may record a fatal error, then call PostProcessLogEntres to
 * rebuild m_statistics before WriteLogToFile reads it. WriteLogToFile writes a header and a
 * summary, then an errors section and a warnings section only when the statistics report counts
 * above zero. All labels and sentence templates are fetched by key from a resource set. AddLine
 * and LogLines keep a separate list of raw lines that the report never reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Resources;
using System.IO;
using System.Collections;

namespace SolroTor
{
	public class DnPlcLogManager
	{
		#region Private

		/// <summary>
		/// Lines accepted by AddLine, stored untyped; nothing in the report writing reads this
		/// list.
		/// </summary>
		ArrayList m_LogLines = null;

		/// <summary>
		/// Base name of the resource set that ResourceManager loads from this class's assembly;
		/// every report label and format string is looked up by key in it.
		/// </summary>
		const string resFileName = "SolroTor.SolroTorResources";

		/// <summary>
		/// Holds a single message: each AddFatalError call overwrites the previous one, and
		/// WriteSummary prints it last when it is not null.
		/// </summary>
		string m_fatalError;

		private List<DnPlcSignalMappingEntry> m_logEntries =
			new List<DnPlcSignalMappingEntry>();

		/// <summary>
		/// Replaced by a fresh instance on each PostProcessLogEntres call, so references taken
		/// earlier through Statistics go stale after that call.
		/// </summary>
		private DnPlcSignalMappingLogStatistics m_statistics =
			new DnPlcSignalMappingLogStatistics();

		#endregion Private

		#region Constructor

		public DnPlcLogManager()
		{
			m_LogLines = new System.Collections.ArrayList();
		}

		#endregion Constructor

		#region Log Entries

		/// <summary>
		/// Swaps in a new empty list of the given capacity; entries added before are dropped, not
		/// copied, and a negative capacity makes the List constructor throw
		/// ArgumentOutOfRangeException.
		/// </summary>
		public void PreallocateLogEntries(int newCapacity)
		{
			m_logEntries = new List<DnPlcSignalMappingEntry>(newCapacity);
		}
		/// <summary>
		/// Empties the list in place, so a list obtained from LogEntries empties too; m_statistics
		/// keeps the old totals until PostProcessLogEntres runs again.
		/// </summary>
		public void ClearLogEntries()
		{
			m_logEntries.Clear();
		}

		public void AddLogEntry(DnPlcSignalMappingEntry entry)
		{
			m_logEntries.Add(entry);
		}

		/// <summary>
		/// Returns the live list, not a copy, so caller changes reach the next
		/// PostProcessLogEntres.
		/// </summary>
		public List<DnPlcSignalMappingEntry> LogEntries
		{
			get
			{
				return m_logEntries;
			}
		}

		public void AddFatalError(string message)
		{
			m_fatalError = message;
		}

		#endregion Log Entries

		#region Statistics

		/// <summary>
		/// Starts from a new statistics object so repeated calls never double-count. Entries with a
		/// robot add mapped and created signals to that robot's summary; entries without one add
		/// only their mapped signals to AdditionalMappedSignals, so their created signals are
		/// recorded nowhere. Severities other than the three handled cases are ignored.
		/// </summary>
		public void PostProcessLogEntres()
		{
			m_statistics = new DnPlcSignalMappingLogStatistics();

			foreach (DnPlcSignalMappingEntry entry in m_logEntries)
			{
				DnPlcSignalMappingSummaryRobot summaryRobot = null;

				if (entry.Robot != null)
				{
					// signal has Robot

					summaryRobot = m_statistics.GetSummaryRobot_OnDemand(entry.Robot);
					// entry.LogInfo is dereferenced without a check, so every entry is expected to
					// carry one.
					summaryRobot.MappedSignals.AddRange(entry.LogInfo.MappedSignals);
					summaryRobot.CreatedSignals.AddRange(entry.LogInfo.CreatedSignals);
				}
				else
				{
					// signal does Not have Robot

					m_statistics.AdditionalMappedSignals.AddRange(entry.LogInfo.MappedSignals);
				}

				// Entries with null Notifications contribute signals but no messages.
				if (entry.Notifications != null)
				{
					foreach (DnPlcSignalMappingEntryNotification notif in entry.Notifications)
					{
						switch (notif.Severity)
						{
							case DnPlcSignalMappingEntryNotification.eSeverity.Error:
								if (summaryRobot != null)
								{
									// signal has Robot

									summaryRobot.Errors.Add(notif.Text);
								}
								else
								{
									// signal does Not have Robot

									m_statistics.AdditionalErrors.Add(notif.Text);
								}

								break;

							case DnPlcSignalMappingEntryNotification.eSeverity.Warning:
								if (summaryRobot != null)
								{
									// signal has Robot

									summaryRobot.Warnings.Add(notif.Text);
								}
								else
								{
									// signal does Not have Robot

									m_statistics.AdditionalWarnings.Add(notif.Text);
								}

								break;

							// With a robot, syntax errors are merged into that robot's Errors, so
							// SyntaxErrors only ever holds robot-less ones.
							case DnPlcSignalMappingEntryNotification.eSeverity.SyntaxError:
								if (summaryRobot != null)
								{
									// signal has Robot

									summaryRobot.Errors.Add(notif.Text);
								}
								else
								{
									// signal does Not have Robot

									m_statistics.SyntaxErrors.Add(notif.Text);
								}

								break;
						}
					}
				}
			}
		}

		#endregion Statistics

		#region Search

		/// <summary>
		/// Null, empty and whitespace-only lines are discarded; accepted lines are stored
		/// untrimmed.
		/// </summary>
		public void AddLine(string line)
		{
			if (line != null && !line.Trim().Equals(""))
				m_LogLines.Add(line);
		}
		#endregion Search

		#region Run Results File

		/// <summary>
		/// FileMode.Create overwrites an existing file. The errors and warnings sections each get
		/// two blank lines before them and are skipped entirely when their count is zero.
		/// </summary>
		public void WriteLogToFile(string logFilePath)
		{
			FileStream fileStream = new FileStream(logFilePath, FileMode.Create);
			StreamWriter writer = new StreamWriter(fileStream);

			ResourceManager rm = new ResourceManager(resFileName, this.GetType().Assembly);

			WriteHeader(writer, rm, logFilePath);
			writer.WriteLine();

			WriteSummary(writer, rm);

			if (m_statistics.ErrorsCount > 0)
			{
				writer.WriteLine();
				writer.WriteLine();

				WriteErrors(writer, rm);
			}

			if (m_statistics.WarningsCount > 0)
			{
				writer.WriteLine();
				writer.WriteLine();

				WriteWarnings(writer, rm);
			}

			writer.Flush();
			writer.Close();
			fileStream.Close();
		}

		private void WriteHeader(
			StreamWriter writer,
			ResourceManager rm,
			string logFilePath)
		{
			writer.WriteLine("==============================================================================");

			writer.WriteLine(rm.GetString("SIGNAL_MAPPING_LOG_HEADER_A"));
			// The STORED_AT template receives the file path as its {0} argument.
			writer.WriteLine("\t" + string.Format(rm.GetString("SIGNAL_MAPPING_LOG_HEADER_STORED_AT"), logFilePath));
			// Date and time are formatted in the current culture from two separate reads of
			// DateTime.Now.
			writer.WriteLine("\t" + rm.GetString("SIGNAL_MAPPING_LOG_HEADER_B") + " " +
				System.DateTime.Now.ToShortDateString()  + " " +
				System.DateTime.Now.ToLongTimeString());

			writer.WriteLine("==============================================================================");
		}

		private void WriteSummary(
			StreamWriter writer,
			ResourceManager rm)
		{
			string summaryHeader = rm.GetString("SIGNAL_MAPPING_LOG_SUMMARY");
			// Underline matches the header's length, e.g. a 7-character header gets "======="
			// above and below.
			string headerUnderscore = RepeatString("=", summaryHeader.Length);

			writer.WriteLine(headerUnderscore);
			writer.WriteLine(summaryHeader);
			writer.WriteLine(headerUnderscore);

			// get index of longest contents part of sentence per robot

			List<int> maxStrLength = GetRobotSentenceMaxNumbers();

			// produce sentences per robot

			List<List<string>> sentencePartsForRobot = new List<List<string>>();

			// Rendered widths of parts 0 to 3 across all robots; indexes 0 to 2 take every robot
			// into account, index 3 only robots whose warning count was split off into part 4.
			List<int> maxStrLengthForColumnForRobotSentences = new List<int>()
			{ 0, 0, 0, 0 }; // go only to max of 3

			// Each robot yields six parts: 0 name, 1 created, 2 mapped, 3 errors text (up to the
			// warning number when split), 4 warning number onward, 5 closing.
			foreach (DnPlcSignalMappingSummaryRobot smRobot in m_statistics.SummaryRobots)
			{
				// Six empty slots let parts be assigned by index; part 4 stays empty unless the
				// split below happens.
				List<string> robotSentenceParts = new List<string>(6) { "", "", "", "", "", "" };

				// robot name

				robotSentenceParts[0] = string.Format(
					"{0} {1}: ",
					rm.GetString("SIGNAL_MAPPING_LOG_ROBOT"),
					smRobot.Robot.Name);

				// created signals

				string createdSignal_CurrStr =
					FormatRobotSentenceNumber(
						smRobot.CreatedSignals.Count,
						maxStrLength[0]);

				// Counts are left-padded to the digit width of the largest count over all robots,
				// e.g. largest 120 and count 7 give "  7". Exactly one picks the singular
				// template; zero or more picks the plural one.
				if (smRobot.CreatedSignals.Count == 1)
				{
					robotSentenceParts[1] = string.Format(
						rm.GetString("SIGNAL_MAPPING_LOG_ONE_SIGNAL_WAS_CREATED"),
						createdSignal_CurrStr);
				}
				else
				{
					robotSentenceParts[1] = string.Format(
						rm.GetString("SIGNAL_MAPPING_LOG_NUMBER_OF_SIGNALS_WERE_CREATED"),
						createdSignal_CurrStr);
				}

				// mapped signals

				string mappedSignal_CurrStr =
					FormatRobotSentenceNumber(
						smRobot.MappedSignals.Count,
						maxStrLength[1]);

				if (smRobot.MappedSignals.Count == 1)
				{
					robotSentenceParts[2] = string.Format(
						rm.GetString("SIGNAL_MAPPING_LOG_ONE_SIGNAL_WAS_MAPPED"),
						mappedSignal_CurrStr);
				}
				else
				{
					robotSentenceParts[2] = string.Format(
						rm.GetString("SIGNAL_MAPPING_LOG_NUMBER_OF_SIGNALS_WERE_MAPPED"),
						mappedSignal_CurrStr);
				}

				// errors & warnings

				string errors_CurrStr =
					FormatRobotSentenceNumber(
						smRobot.Errors.Count,
						maxStrLength[2]);
				// Warning counts are padded the same way against the largest warning count.
				string ccWarnings_CurrStr =
					FormatRobotSentenceNumber(
						smRobot.Warnings.Count,
						maxStrLength[3]);

				// The template depends on warnings being 0, 1 or more and errors being 1 or not;
				// with no warnings the warning string goes unused.
				if (smRobot.Warnings.Count == 0)
				{
					if (smRobot.Errors.Count == 1)
					{
						robotSentenceParts[3] = string.Format(
							rm.GetString("SIGNAL_MAPPING_LOG_ONE_ERROR_FOUND"),
							errors_CurrStr);
					}
					else
					{
						robotSentenceParts[3] = string.Format(
							rm.GetString("SIGNAL_MAPPING_LOG_NUMBER_OF_ERRORS_FOUND"),
							errors_CurrStr);
					}
				}
				else if (smRobot.Warnings.Count == 1)
				{
					if (smRobot.Errors.Count == 1)
					{
						robotSentenceParts[3] = string.Format(
							rm.GetString("SIGNAL_MAPPING_LOG_ONE_ERROR_AND_ONE_WARNING_FOUND"),
							errors_CurrStr,
							ccWarnings_CurrStr);
					}
					else
					{
						robotSentenceParts[3] = string.Format(
							rm.GetString("SIGNAL_MAPPING_LOG_SOME_ERRORS_AND_ONE_WARNING_FOUND"),
							errors_CurrStr,
							ccWarnings_CurrStr);
					}
				}
				else
				{
					if (smRobot.Errors.Count == 1)
					{
						robotSentenceParts[3] = string.Format(
							rm.GetString("SIGNAL_MAPPING_LOG_ONE_ERROR_AND_SOME_WARNINGS_FOUND"),
							errors_CurrStr,
							ccWarnings_CurrStr);
					}
					else
					{
						robotSentenceParts[3] = string.Format(
							rm.GetString("SIGNAL_MAPPING_LOG_NUMBER_OF_ERRORS_AND_WARNINGS_FOUND"),
							errors_CurrStr,
							ccWarnings_CurrStr);
					}
				}

				// correcting errors & warnings sentence part

				if (smRobot.Warnings.Count > 0)
				{
					// number of warnings was attached, so correct it too

					int ccWaningLastIndex = robotSentenceParts[3].LastIndexOf(ccWarnings_CurrStr);

					// The sentence is cut at the last occurrence of the padded warning number,
					// e.g. "2 errors and 3 warnings found" becomes "2 errors and " plus "3
					// warnings found", so warning numbers line up. An index of 0 or -1 (not found)
					// leaves it whole.
					if (ccWaningLastIndex > 0)
					{
						string robotSentenceParts_Str1 = robotSentenceParts[3].Substring(0, ccWaningLastIndex);
						string robotSentenceParts_Str2 = robotSentenceParts[3].Substring(ccWaningLastIndex);

						robotSentenceParts[3] = robotSentenceParts_Str1;
						robotSentenceParts[4] = robotSentenceParts_Str2;
					}
				}

				// dot at end

				bool hasNotifications =
					smRobot.Errors.Count > 0 || smRobot.Warnings.Count > 0;

				// Robots with any error or warning get the see-below hint inside parentheses
				// before the final period.
				string seeBelowForDetailsStr = hasNotifications ?
					rm.GetString("SIGNAL_MAPPING_LOG_SEE_BELOW_FOR_DETAILS") : null;

				robotSentenceParts[5] = (seeBelowForDetailsStr != null ?
					" (" + seeBelowForDetailsStr + ")." : ".");

				// check for max overall length of each sentence part

				int newLength;
				// Only parts 0 to 2 are always padded, so only their widths are measured here.
				for (int robotSenenceIndex = 0; robotSenenceIndex < 3; robotSenenceIndex++)
				{
					newLength = robotSentenceParts[robotSenenceIndex].Length;

					if (newLength >
						maxStrLengthForColumnForRobotSentences[robotSenenceIndex])
					{
						maxStrLengthForColumnForRobotSentences[robotSenenceIndex] =
							newLength;
					}
				}

				// An unsplit part 3 ends the sentence and is never padded, so only split sentences
				// count toward column 3.
				if (robotSentenceParts[4].Length > 0)
				{
					newLength = robotSentenceParts[3].Length;

					if (newLength >
						maxStrLengthForColumnForRobotSentences[3])
					{
						maxStrLengthForColumnForRobotSentences[3] =
							newLength;
					}
				}

				// add to general list

				sentencePartsForRobot.Add(robotSentenceParts);
			}

			// loop on sentences

			foreach (List<string> summarySentenceParts in sentencePartsForRobot)
			{
				// Joins the six parts into one output line, padding parts to their column widths
				// so columns align between robots.
				StringBuilder strBuilder = new StringBuilder();

				for (int partIndex = 0; partIndex < summarySentenceParts.Count; partIndex++)
				{
					string currPartStr = summarySentenceParts[partIndex];

					switch (partIndex)
					{
						case 0: // robot
							currPartStr = GetStringWithAddedInternvals(
								currPartStr,
								maxStrLengthForColumnForRobotSentences[0]);
							break;

						// The ", " separator is appended before padding, which is why the target
						// width is the column maximum plus 2.
						case 1: // created signals
							currPartStr = currPartStr + ", ";

							currPartStr = GetStringWithAddedInternvals(
								currPartStr,
								maxStrLengthForColumnForRobotSentences[1] + 2);
							break;

						case 2: // mapped signals
							currPartStr = currPartStr + ", ";

							currPartStr = GetStringWithAddedInternvals(
								currPartStr,
								maxStrLengthForColumnForRobotSentences[2] + 2);
							break;

						case 3: // errors
							// Padding only split sentences aligns the warning numbers; unsplit
							// ones stay unpadded to avoid spaces before the closing part.
							if (summarySentenceParts[4].Length > 0)
							{
								currPartStr = GetStringWithAddedInternvals(
									currPartStr,
									maxStrLengthForColumnForRobotSentences[3]);
							}
							break;

						case 4: // errors & warnings
							// no adding internvals
							break;

						case 5: // dot at end
							// no adding internvals
							break;
					}

					strBuilder.Append(currPartStr);
				}

				// write out to file

				writer.WriteLine(strBuilder.ToString());
			}

			// write sentece for general

			bool hasAdditionalSections = sentencePartsForRobot.Count > 0;
			string initialAdds = string.Empty;

			// With robot lines present, a heading introduces the robot-less block and each line is
			// prefixed with " - "; otherwise the lines appear bare. Both formats append the
			// period.
			if (hasAdditionalSections)
			{
				writer.WriteLine();

				string sentence_INTITAL_ADDS =
					rm.GetString("SIGNAL_MAPPING_LOG_SUMMARY_ADDITIONAL");

				writer.WriteLine(sentence_INTITAL_ADDS);

				initialAdds = " - {0}.";
			}
			else
			{
				initialAdds = "{0}.";
			}

			// mapped signals (Without Robot)

			string mappedSignals_CUurrStr = null;
			// Robot-less counts are written unpadded, since they form no column.
			if (m_statistics.AdditionalMappedSignals.Count == 1)
			{
				mappedSignals_CUurrStr = string.Format(
					rm.GetString("SIGNAL_MAPPING_LOG_ONE_SIGNAL_WAS_MAPPED"),
					m_statistics.AdditionalMappedSignals.Count);
			}
			else
			{
				mappedSignals_CUurrStr = string.Format(
					rm.GetString("SIGNAL_MAPPING_LOG_NUMBER_OF_SIGNALS_WERE_MAPPED"),
					m_statistics.AdditionalMappedSignals.Count);
			}

			writer.WriteLine(string.Format(
				initialAdds,
				mappedSignals_CUurrStr));

			// errors count (Without Robot)

			string errors_CUurrStr = null;
			if (m_statistics.AdditionalErrors.Count == 1)
			{
				errors_CUurrStr = string.Format(
					rm.GetString("SIGNAL_MAPPING_LOG_ONE_ERROR_FOUND"),
					m_statistics.AdditionalErrors.Count);
			}
			else
			{
				errors_CUurrStr = string.Format(
					rm.GetString("SIGNAL_MAPPING_LOG_NUMBER_OF_ERRORS_FOUND"),
					m_statistics.AdditionalErrors.Count);
			}

			writer.WriteLine(string.Format(
				initialAdds,
				errors_CUurrStr));

			// warnigs count (Without Robot)

			string warnings_CUurrStr = null;
			if (m_statistics.AdditionalWarnings.Count == 1)
			{
				warnings_CUurrStr = string.Format(
					rm.GetString("SIGNAL_MAPPING_LOG_ONE_WARNING_FOUND"),
					m_statistics.AdditionalWarnings.Count);
			}
			else
			{
				warnings_CUurrStr = string.Format(
					rm.GetString("SIGNAL_MAPPING_LOG_NUMBER_OF_WARNINGS_FOUND"),
					m_statistics.AdditionalWarnings.Count);
			}

			writer.WriteLine(string.Format(
				initialAdds,
				warnings_CUurrStr));

			// syntax errors

			string syntaxErrors_CUurrStr = null;
			// Syntax errors use summary-specific template keys, unlike the other lines in this
			// block.
			if (m_statistics.SyntaxErrors.Count == 1)
			{
				syntaxErrors_CUurrStr = string.Format(
					rm.GetString("SIGNAL_MAPPING_LOG_SUMMARY_ONE_SYNTAX_ERROR_FOUND"),
					m_statistics.SyntaxErrors.Count);
			}
			else
			{
				syntaxErrors_CUurrStr = string.Format(
					rm.GetString("SIGNAL_MAPPING_LOG_SUMMARY_SYNTAX_ERRORS_FOUND"),
					m_statistics.SyntaxErrors.Count);
			}

			writer.WriteLine(string.Format(
				initialAdds,
				syntaxErrors_CUurrStr));

			// fatal error

			if (m_fatalError != null)
			{
				// A recorded fatal error closes the summary after a blank line.
				writer.WriteLine();
				writer.WriteLine(m_fatalError);
			}
		}

		private void WriteErrors(
			StreamWriter writer,
			ResourceManager rm)
		{
			string errorHeader = rm.GetString("SIGNAL_MAPPING_LOG_ERRORS");
			string headerUnderscore = RepeatString("=", errorHeader.Length);

			writer.WriteLine(headerUnderscore);
			writer.WriteLine(errorHeader);
			writer.WriteLine(headerUnderscore);

			// wasFirst becomes true once any block is written, so a blank line separates blocks
			// but never precedes the first one. Block order is syntax errors, then per-robot
			// errors, then robot-less errors.
			bool wasFirst = false;
			if (m_statistics.SyntaxErrors.Count > 0)
			{
				// syntax errors

				string syntaxErrorsHeader = rm.GetString("SIGNAL_MAPPING_LOG_SYNTAX_ERRORS");
				writer.WriteLine(syntaxErrorsHeader);

				foreach (string syntaxError in m_statistics.SyntaxErrors)
				{
					writer.WriteLine(syntaxError);
				}

				wasFirst = true;
			}

			foreach (DnPlcSignalMappingSummaryRobot smRobot in m_statistics.SummaryRobots)
			{
				// Robots without errors get no heading.
				if (smRobot.Errors.Count > 0)
				{
					if (wasFirst)
						writer.WriteLine();

					string robotHeader = string.Format(
						"{0} {1}: ",
						rm.GetString("SIGNAL_MAPPING_LOG_ROBOT"),
						smRobot.Robot.Name);
					writer.WriteLine(robotHeader);

					foreach (string error in smRobot.Errors)
					{
						writer.WriteLine(error);
					}

					wasFirst = true;
				}
			}

			// write general

			if (m_statistics.AdditionalErrors.Count > 0)
			{
				if (wasFirst)
					writer.WriteLine();

				string generalHeader = rm.GetString("SIGNAL_MAPPING_LOG_GENERAL");
				writer.WriteLine(generalHeader);

				foreach (string error in m_statistics.AdditionalErrors)
				{
					writer.WriteLine(error);
				}

				wasFirst = true;
			}
		}

		private void WriteWarnings(
			StreamWriter writer,
			ResourceManager rm)
		{
			string warningHeader = rm.GetString("SIGNAL_MAPPING_LOG_WARNINGS");
			string headerUnderscore = RepeatString("=", warningHeader.Length);

			writer.WriteLine(headerUnderscore);
			writer.WriteLine(warningHeader);
			writer.WriteLine(headerUnderscore);

			// Same layout as WriteErrors, minus the syntax-error block.
			bool wasFirst = false;
			foreach (DnPlcSignalMappingSummaryRobot smRobot in m_statistics.SummaryRobots)
			{
				if (smRobot.Warnings.Count > 0)
				{
					if (wasFirst)
						writer.WriteLine();

					string robotHeader = string.Format(
						"{0} {1}: ",
						rm.GetString("SIGNAL_MAPPING_LOG_ROBOT"),
						smRobot.Robot.Name);
					writer.WriteLine(robotHeader);

					foreach (string warning in smRobot.Warnings)
					{
						writer.WriteLine(warning);
					}

					wasFirst = true;
				}
			}

			// write general

			if (m_statistics.AdditionalWarnings.Count > 0)
			{
				if (wasFirst)
					writer.WriteLine();

				string generalHeader = rm.GetString("SIGNAL_MAPPING_LOG_GENERAL");
				writer.WriteLine(generalHeader);

				foreach (string warning in m_statistics.AdditionalWarnings)
				{
					writer.WriteLine(warning);
				}

				wasFirst = true;
			}
		}

		#endregion Run Results File

		#region Help Methods

		/// <summary>
		/// Returns an empty string when count is zero or negative.
		/// </summary>
		private string RepeatString(string s, int count)
		{
			StringBuilder builder = new StringBuilder();

			for (int cnter = 0; cnter < count; cnter++)
			{
				builder.Append(s);
			}

			return builder.ToString();
		}

		/// <summary>
		/// Pads on the right up to maxLength and never truncates, e.g. a 10-character string with
		/// maxLength 14 gains 4 spaces.
		/// </summary>
		private string GetStringWithAddedInternvals(string s, int maxLength)
		{
			int spaceCount = maxLength - s.Length;
			if (spaceCount > 0)
			{
				return s + RepeatString(" ", spaceCount);
			}
			return s;
		}

		/// <summary>
		/// Same as GetStringWithAddedInternvals but pads on the left, which right-aligns numbers.
		/// </summary>
		private string GetStringWithAddedInternvals_InFront(string s, int maxLength)
		{
			int spaceCount = maxLength - s.Length;
			if (spaceCount > 0)
			{
				return RepeatString(" ", spaceCount) + s;
			}
			return s;
		}

		/// <summary>
		/// Returns the largest counts themselves (created, mapped, errors, warnings), not widths;
		/// FormatRobotSentenceNumber turns them into digit widths. With no robots all four stay 0.
		/// </summary>
		private List<int> GetRobotSentenceMaxNumbers()
		{
			List<int> maxStrLength = new List<int>()
			{ 0, 0, 0, 0 };

			// find sizes of longest contents-part of sentence per robot

			foreach (DnPlcSignalMappingSummaryRobot smRobot in m_statistics.SummaryRobots)
			{
				if (smRobot.CreatedSignals.Count > maxStrLength[0])
					maxStrLength[0] = smRobot.CreatedSignals.Count;

				if (smRobot.MappedSignals.Count > maxStrLength[1])
					maxStrLength[1] = smRobot.MappedSignals.Count;

				if (smRobot.Errors.Count > maxStrLength[2])
					maxStrLength[2] = smRobot.Errors.Count;

				if (smRobot.Warnings.Count > maxStrLength[3])
					maxStrLength[3] = smRobot.Warnings.Count;
			}

			return maxStrLength;
		}

		/// <summary>
		/// Width is the digit count of maxNumber, e.g. number 5 with maxNumber 42 gives " 5"; a
		/// number as wide or wider is returned unchanged.
		/// </summary>
		private string FormatRobotSentenceNumber(int number, int maxNumber)
		{
			return GetStringWithAddedInternvals_InFront(
				number.ToString(),
				maxNumber.ToString().Length);
		}

		#endregion Help Methods

		#region Public Properties

		/// <summary>
		/// Exposes the live ArrayList that AddLine fills.
		/// </summary>
		public System.Collections.ArrayList LogLines
		{
			get { return m_LogLines; }
		}
		/// <summary>
		/// Returns whichever statistics instance the last PostProcessLogEntres call built.
		/// </summary>
		public DnPlcSignalMappingLogStatistics Statistics
		{
			get { return m_statistics; }
		}

		#endregion
	}
}
