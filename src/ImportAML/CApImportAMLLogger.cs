/*
 * Collects import messages in memory and writes them to a log file named per command and per user.
 * Each message carries a type and its creation time. A MessageCatalog stores messages and writes
 * each as a time-stamped line with an Error or Warning prefix. CommandLogger opens the file in a
 * folder read from the current user's registry, with the temp folder as default, buffers messages,
 * and writes them on WriteMessages, on LogMessage with an exception, or on Close.
 * DummyCommandLogger accepts the same ILogger calls and does nothing.
 */
using System;
using System.Text.RegularExpressions;
using System.IO;
using System.Collections.Generic;
using Microsoft.Win32;
using Tecnomatix.Engineering;
using EmsLogger = Tecnomatix.Engineering.TxApplication;

// ReSharper disable once CheckNamespace
namespace SolroTor.ImportAML
{
    public class CApImportAMLLogger
    {
        #region Class: Message

        public abstract class Message
        {
            public MessageType _type;
            /// <summary>
            /// Set once in the constructor from local time, so it records when the message was
            /// created, not when it was written.
            /// </summary>
            public readonly DateTime _timeStamp;

            #region Methods

            abstract public String getDescription();

            public Message(MessageType type)
            {
                _type = type;
                _timeStamp = System.DateTime.Now;
            }

            #endregion
            #region Properties

            public bool isError { get { return _type == MessageType.Error; } }
            public bool isWarning { get { return _type == MessageType.Warning; } }
            public bool isInformation { get { return _type == MessageType.Information; } }

            #endregion

            public DateTime getTimeStamp()
            {
                return _timeStamp;
            }
        }
        public class SimpleMessage : Message
        {
            private String _description;

            public SimpleMessage(MessageType type, String description)
                : base(type)
            {
                _description = description;
            }

            public override String getDescription()
            {
                return _description;
            }
        }
        public class InformationalMessage : SimpleMessage
        {
            public InformationalMessage(String description)
                : base(MessageType.Information, description)
            {
            }
        }

        public class WarningMessage : SimpleMessage
        {
            public WarningMessage(String description)
                : base(MessageType.Warning, description)
            {
            }
        }

        public class ErrorMessage : SimpleMessage
        {
            public ErrorMessage(String description)
                : base(MessageType.Error, description)
            {
            }
        }

        public class MessageCatalog
        {
            #region Data

            /// <summary>
            /// Created on the first addMessage; IsEmpty and the counters treat a null list the same
            /// as an empty one.
            /// </summary>
            private List<Message> _messages;

            #endregion

            #region Methods

            public MessageCatalog()
            {
            }

            public void addMessage(Message message)
            {
                if (_messages == null )
                {
                    _messages = new List<Message>();
                }
                _messages.Add(message);
            }

            public void Clear()
            {
                if (_messages != null)
                {
                    _messages.Clear();
                }
            }

            /// <summary>
            /// Information messages get no prefix, so a warning is written as "&lt;timestamp&gt;:
            /// Warning: &lt;description&gt;". The exception line, if any, follows all messages and
            /// uses the current time. The catalog is not cleared here; the caller does that.
            /// </summary>
            public void logToStream(TextWriter writer, Exception exc)
            {
                if(!IsEmpty)
                {
                    foreach(Message message in _messages)
                    {
                        String msgPrefix = "";

                        if(message.isError)
                        {
                            msgPrefix = "Error: ";
                        }
                        else if(message.isWarning)
                        {
                            msgPrefix = "Warning: ";
                        }

                        msgPrefix += message.getDescription();

                        writer.WriteLine(string.Format("{0}: {1}", message.getTimeStamp(), msgPrefix));
                    }
                }

                if (exc != null)
                {
                    writer.WriteLine(string.Format("{0}: Exception: {1}", System.DateTime.Now, exc.Message));
                }
            }

            public void logToStream(TextWriter writer)
            {
                logToStream(writer, null);
            }

            #endregion

            #region Properties

            public bool IsEmpty
            {
                get
                {
                    return _messages == null || _messages.Count == 0;
                }
            }

            public int NumberOfMessages
            {
                get
                {
                    if (_messages == null)
                    {
                        return 0;
                    }
                    return _messages.Count;
                }
            }

            public int Errors
            {
                get
                {
                    int cnt = 0;

                    if (_messages != null)
                    {
                        foreach(Message message in _messages)
                        {
                            if(message.isError)
                            {
                                cnt++;
                            }
                        }
                    }
                    return cnt;
                }
            }

            public int Warnings
            {
                get
                {
                    int cnt = 0;

                    if (_messages != null)
                    {
                        foreach (Message message in _messages)
                        {
                            if (message.isWarning)
                            {
                                cnt++;
                            }
                        }
                    }
                    return cnt;
                }
            }
            #endregion
        }

        public class CommandLogger : ILogger
        {
            public CommandLogger(String _cmdName)
            {
                cmdName = _cmdName;

                messageCatalog = new MessageCatalog();
            }

            #region Methods

            /// <summary>
            /// Closing first writes any pending messages to the previous file. The name is built as
            /// "&lt;command&gt;-&lt;user&gt;.log" in the log folder. An existing file is appended
            /// to, so runs accumulate in one file.
            /// </summary>
            public void Open(String userName)
            {
                Close();
                logFileName = GetLogFile(String.Format("{0}-{1}.log", cmdName, userName));

                try
                {
                    if (File.Exists(logFileName))
                    {
                        logFileWriter = File.AppendText(logFileName);
                    }
                    else
                    {
                        logFileWriter = File.CreateText(logFileName);
                    }
                }
                catch
                {
                    // When the file cannot be opened, output goes to the standard error stream
                    // instead, and isOpen still returns true.
                    logFileWriter = System.Console.Error;
                }
            }

            public bool isOpen()
            {
                return logFileWriter != null;
            }

            /// <summary>
            /// Messages are cleared after writing so the next call writes only newer ones. While no
            /// writer is open, nothing is written and messages stay buffered.
            /// </summary>
            public void WriteMessages()
            {
                if (logFileWriter != null)
                {
                    messageCatalog.logToStream(logFileWriter);
                    messageCatalog.Clear();
                    logFileWriter.Flush();
                }
            }

            public void WriteMessages(Exception exc)
            {
                if (logFileWriter != null)
                {
                    messageCatalog.logToStream(logFileWriter, exc);
                    messageCatalog.Clear();
                    logFileWriter.Flush();
                }
            }

            /// <summary>
            /// Pending messages are written before the writer is closed; the catalog object itself
            /// is kept for a later Open.
            /// </summary>
            public void Close()
            {
                if (logFileWriter != null)
                {
                    if (!messageCatalog.IsEmpty)
                    {
                        WriteMessages();
                    }

                    logFileWriter.Close();
                    logFileWriter = null;
                }
            }

            public void LogCommandStart()
            {
                LogMessage(new InformationalMessage(String.Format("++++++++++++++++++++'{0}'++++++++++++++++++++", cmdName)));
            }

            public void LogCommandEnd()
            {
                LogMessage(new InformationalMessage(String.Format("--------------------'{0}'--------------------", cmdName)));
            }

            #endregion

            #region ILogger Members

            /// <summary>
            /// Only buffers the message; it reaches the file on the next WriteMessages or Close.
            /// </summary>
            public void LogMessage(Message message)
            {
                messageCatalog.addMessage(message);
            }

            /// <summary>
            /// Writes immediately, including the buffered messages and the exception's message
            /// text.
            /// </summary>
            public void LogMessage(Message message, Exception exc)
            {
                messageCatalog.addMessage(message);
                WriteMessages(exc);
            }

            #endregion

            #region Data

            private String cmdName;
            private String logFileName;
            private TextWriter logFileWriter;

            private MessageCatalog messageCatalog;

            #endregion

        }

        public class DummyCommandLogger : ILogger
        {
            #region ILogger Members

            public void LogMessage(CApImportAMLLogger.Message message)
            {
            }

            public void LogMessage(CApImportAMLLogger.Message message, Exception exc)
            {
            }

            public void WriteMessages()
            {
            }

            public void WriteMessages(Exception exc)
            {
            }

            #endregion

        }
        #endregion
        #region Types

        /// <summary>
        /// Error is 0, so a MessageType left at its default value counts as an error.
        /// </summary>
        public enum MessageType
        {
            Error = 0,
            Warning,
            Information
        }

        public interface ILogger
        {
            void LogMessage(Message message);
            void LogMessage(Message message, Exception exc);
            void WriteMessages();
            void WriteMessages(Exception exc);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Reads LogFolder under the application's registry path. If the value is missing, the temp
        /// path is used and stored there, creating the key if needed, so later calls return the
        /// same folder. The key is opened writable so the value can be set.
        /// </summary>
        public static string GetLogFolder()
        {
            String folderName = null;
            RegistryKey regKey = Registry.CurrentUser.OpenSubKey(TxApplication.RegistryPath + @"\PLC\ImportAML", true);
            if (regKey != null)
            {
                folderName = regKey.GetValue("LogFolder") as string;
            }

            if (folderName == null)
            {
                folderName = System.IO.Path.GetTempPath();
                if (regKey == null)
                {
                    regKey = Registry.CurrentUser.CreateSubKey(TxApplication.RegistryPath + @"\PLC\ImportAML");
                }

                if(regKey != null)
                {
                    regKey.SetValue("LogFolder", folderName);
                }
            }

            if (regKey != null)
            {
                regKey.Close();
            }

            return folderName;

        }

        public static String GetLogFile(String name)
        {
            return System.IO.Path.Combine(GetLogFolder(), GetValidFileName(name));
        }

        /// <summary>
        /// Null becomes an empty string. Each / \ ? * | : &lt; &gt; and double quote is replaced by
        /// an underscore, so "a:b?c" becomes "a_b_c".
        /// </summary>
        public static string GetValidFileName(string fileName)
        {
            if (fileName == null)
            {
                return "";
            }

            Regex illegalInFileName = new Regex(@"[\/\\\?\*\|\:\<\>""]");
            return illegalInFileName.Replace(fileName, "_");
        }
        #endregion
    }
}
