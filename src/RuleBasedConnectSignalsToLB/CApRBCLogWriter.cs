/*
 * Records in a report file how signals were connected to or disconnected from logic block entries
 * and exits, and then lets the user open that file. A caller creates the writer with a report path
 * and writes section headings and one formatted line per algorithm result. It finishes with Show,
 * which closes the file and then asks, through the message utility, whether to open it. Close and
 * Dispose each check their own flag, so calling either one twice reaches the wrapped writer only
 * once.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using SolroTor.RuleBasedConnectSignalsToLB.Resources;
using EngineeringInternalExtension;

namespace SolroTor.RuleBasedConnectSignalsToLB
{
	/// <summary>
	/// CApRBCLogWriter is a wrapper class to simplify the creation of a report file.
	/// </summary>
	public class CApRBCLogWriter : IDisposable
	{
		#region Inner Class

		/// <summary>
		/// Selects what WriteSection writes: Header and Summary fill a format string from the given
		/// parameters, and every other section writes a fixed heading.
		/// </summary>
		public enum eSection
		{
			Header,
			SuccessfullActions,
			Warnings,
			Errors,
			Final,
			Summary
		}

		#endregion

		#region Data Members

		private readonly TxReportWriterEx	_writer;

		/// <summary>
		/// Tracked apart from _isClosed because Dispose and Close each call a different method on
		/// the wrapped writer.
		/// </summary>
		private bool						_isDisposed;
		private bool						_isClosed;

		/// <summary>
		/// Used only by Show to ask the question; a null constructor argument falls back to a new
		/// CApRBCMessageUtils, so Show always has something to ask with.
		/// </summary>
		private IApRBCMessageUtils			_messageUtils;


		#endregion

		#region C'Tor & D'Tor

		public CApRBCLogWriter(string reportFile, IApRBCMessageUtils messageUtils)
		{
			_writer = new TxReportWriterEx(reportFile);

			_messageUtils = messageUtils ?? new CApRBCMessageUtils();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// The wrapped writer is disposed only on the first call with disposing true. _isDisposed
		/// is set either way, so later calls do nothing.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!_isDisposed && disposing)
				_writer.Dispose();

			_isDisposed = true;
		}

		#endregion

		#region Public API

		public void Close()
		{
			if (!_isClosed)
			{
				_writer.Close();

				_isClosed = true;
			}
		}

		public void Show(string caption, string message, MessageBoxIcon msgIcon)
		{
			// The report is closed before the prompt, so no further lines can be added once the
			// user may open it.
			if (!_isClosed)
				Close();

			// Show metni ile acmak istenip istenmedigini soruyoruzs
			var res = _messageUtils.ShowModal(message, caption, MessageBoxButtons.YesNo, msgIcon);
			if (res == DialogResult.Yes)
			{
				var file = _writer.ReportFileFullPath;
				// The file is started only if it exists on disk; Process.Start then opens it with
				// the program the shell links to its file type. A No answer does nothing.
				var fileInfo = new FileInfo(file);
				if (fileInfo.Exists)
					Process.Start(file);
			}
		}
        
		public void WriteLine(string text)
		{
			_writer.WriteLine(text);
		}

		public void WriteEmptyLine()
		{
			_writer.WriteLine(string.Empty);
		}

		public void WriteLineWithCurrentTime(string text)
		{
			_writer.WriteLineWithCurrentTime(text);
		}

		/// <summary>
		/// Each listed status writes one line from its format string, filled with Params[1] and
		/// Params[2]. Params must therefore hold at least three entries or indexing throws, and any
		/// status without a case writes nothing.
		/// </summary>
		public void WriteAlgorithmResult(CApRBCNotificationHandler.Result result)
		{
			switch (result.Status)
			{
				case CApRBCNotificationHandler.Result.eStatus.ConnectToEntrySuccess:
					WriteLine(string.Format(StringTable.LogConnectToEntrySuccess,result.Params[1],result.Params[2]));
					break;
				case CApRBCNotificationHandler.Result.eStatus.ConnectToExitSuccess:
					WriteLine(string.Format(StringTable.LogConnectToExitSuccess,result.Params[1], result.Params[2]));
					break;
				case CApRBCNotificationHandler.Result.eStatus.ConnectToEntryFailiure:
					WriteLine(string.Format(StringTable.LogConnectToEntryFailiure,result.Params[1], result.Params[2]));
					break;
				case CApRBCNotificationHandler.Result.eStatus.ConnectToExitFailiure:
					WriteLine(string.Format(StringTable.LogConnectToExitFailiure,result.Params[1], result.Params[2]));
					break;
				case CApRBCNotificationHandler.Result.eStatus.AlreadyConnectedToExit:
					WriteLine(string.Format(StringTable.LogAlreadyConnectedToExit,result.Params[1], result.Params[2]));
					break;
				case CApRBCNotificationHandler.Result.eStatus.DisconnectFromEntrySuccess:
					WriteLine(string.Format(StringTable.LogDisconnectFromEntrySuccess,result.Params[1], result.Params[2]));
					break;
				case CApRBCNotificationHandler.Result.eStatus.DisconnectFromExitSuccess:
					WriteLine(string.Format(StringTable.LogDisconnectFromExitSuccess,result.Params[1], result.Params[2]));
					break;
				case CApRBCNotificationHandler.Result.eStatus.DisconnectFromEntryFailiure:
					WriteLine(string.Format(StringTable.LogDisconnectFromEntryFailiure,result.Params[1], result.Params[2]));
					break;
				case CApRBCNotificationHandler.Result.eStatus.DisconnectFromExitFailiure:
					WriteLine(string.Format(StringTable.LogDisconnectFromExitFailiure, result.Params[1], result.Params[2]));
					break;
				case CApRBCNotificationHandler.Result.eStatus.CreateEntrySignalSuccess:
					WriteLine(string.Format(StringTable.LogCreatedEntrySignalSuccess,result.Params[1], result.Params[2]));
					break;
				case CApRBCNotificationHandler.Result.eStatus.CreateExitSignalSuccess:
					WriteLine(string.Format(StringTable.LogCreatedExitSignalSuccess,result.Params[1], result.Params[2]));
					break;
				case CApRBCNotificationHandler.Result.eStatus.CreateEntrySignalFailiure:
					WriteLine(string.Format(StringTable.LogCreatedEntrySignalFailiure,result.Params[1], result.Params[2]));
					break;
				case CApRBCNotificationHandler.Result.eStatus.CreateExitSignalFailiure:
					WriteLine(string.Format(StringTable.LogCreatedExitSignalFailiure,result.Params[1], result.Params[2]));
					break;
			}
		}

		public void WriteSection(eSection section, params string[] parameters)
		{
			switch (section)
			{
				case eSection.Header:
					// Needs exactly three parameters; null or any other count writes nothing, not
					// even the separators. With three, the heading sits between two lines of 74
					// '=' characters.
					if (parameters != null && parameters.Length == 3)
					{
						var sep = new string('=', 74);
						WriteLine(sep);
						WriteLine(string.Format(StringTable.LogSectionHeader, parameters[0], parameters[1], parameters[2]));
						WriteLine(sep);
					}
					break;

				case eSection.SuccessfullActions:
					WriteLine(StringTable.LogSectionSuccessActions);
					break;

				case eSection.Warnings:
					WriteLine(StringTable.LogSectionWarnings);
					break;

				case eSection.Errors:
					WriteLine(StringTable.LogSectionErrors);
					break;

				case eSection.Final:
					WriteLine(StringTable.LogSectionFinal);
					break;

				case eSection.Summary:
					// Needs exactly two parameters, which fill LogSectionSummary in order; null or
					// any other count writes nothing.
					if (parameters != null && parameters.Length == 2)
						WriteLine(string.Format(StringTable.LogSectionSummary, parameters[0], parameters[1]));
					break;
			}
		}
		#endregion
	}
}
