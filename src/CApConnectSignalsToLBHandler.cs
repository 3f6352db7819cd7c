/*
 * Connects signals of the current PLC program to the entries and exits of a logic resource's
 * behavior by matching names without regard to case, and records every failure as a localized
 * warning line. For each entry or exit, the plain methods first look for a signal whose name
 * contains the resource name joined to the entry or exit name. If none is found, they look for a
 * signal containing both names separately. The translation-table variants run the same two
 * searches for each PLC name the program translates the entry or exit name to, and then for the
 * untranslated name. Entries match output and display signals, and exits match input and key
 * signals. Warnings build up in one string across all calls on the same instance, are read through
 * GetWarningMessages, and are never cleared here.
 */
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.Plc;
using System;
using System.Collections;
using System.Text;
using System.Reflection;
using System.Resources;

namespace SolroTor
{
	public class CApConnectSignalsToLBHandler
	{
		/// <summary>
		/// Loaded from SolroTor.SolroTorResources in this assembly; each warning key read from it
		/// is filled in with String.Format.
		/// </summary>
		private System.Resources.ResourceManager m_ResourceManager;
		/// <summary>
		/// Starts empty, and every warning is appended after a "\n", so a non-empty result always
		/// begins with a newline.
		/// </summary>
		private string m_warningMessages;

		public CApConnectSignalsToLBHandler()
        {
			m_warningMessages = "";
			m_ResourceManager = new System.Resources.ResourceManager("SolroTor.SolroTorResources", this.GetType().Assembly);
        }

		public void ConnectResourceEntries(ITxPlcLogicResource resource)
        {
			// A resource without a logic behavior is skipped without any warning.
			if (resource.LogicBehavior != null)
			{
				ITxPlcLogicBehaviorEntry[] entryArray = resource.LogicBehavior.Entries;
				for (int i = 0; i < entryArray.Length; ++i)
				{
					// Resource "Clamp1" with entry "Open" gives "Clamp1Open", which matches a
					// signal named "clamp1open_out" because the search is a case-insensitive
					// substring test.
					string name = resource.Name + entryArray[i].Name;
					TxPlcOutputSignalBase matchingOutputSignal = FindMatchingSignalForEntry(name);
					if (matchingOutputSignal != null)
					{
						ConnectSignalToEntry(matchingOutputSignal, entryArray[i]);
					}
					else
					{
						// Fallback search: both names may appear anywhere in the signal name, for
						// example "Clamp1_Open".
						matchingOutputSignal = FindMatchingSignalForEntry(resource.Name, entryArray[i].Name);
						if (matchingOutputSignal != null)
						{
							ConnectSignalToEntry(matchingOutputSignal, entryArray[i]);
						}
						else
						{
							string msg = m_ResourceManager.GetString("CONNECT_SIGNALS_TO_LB_NO_SIGNAL_FOUND_FOR_ENTRY");
							m_warningMessages += "\n" + String.Format(msg, entryArray[i].Name, resource.Name);
						}
					}
				}
			}
		}

		public void ConnectResourceExits(ITxPlcLogicResource resource)
        {
			if (resource.LogicBehavior != null)
			{
				ITxPlcLogicBehaviorExit[] exitArray = resource.LogicBehavior.Exits;
				for (int i = 0; i < exitArray.Length; ++i)
				{
					// Same two-step search as for entries, but against input and key signals.
					string name = resource.Name + exitArray[i].Name;
					TxPlcInputSignalBase matchingInputSignal = FindMatchingSignalForExit(name);
					if (matchingInputSignal != null)
					{
						ConnectSignalToExit(matchingInputSignal, exitArray[i]);
					}
					else
					{
						matchingInputSignal = FindMatchingSignalForExit(resource.Name, exitArray[i].Name);
						if (matchingInputSignal != null)
						{
							ConnectSignalToExit(matchingInputSignal, exitArray[i]);
						}
						else
						{
							string msg = m_ResourceManager.GetString("CONNECT_SIGNALS_TO_LB_NO_SIGNAL_FOUND_FOR_EXIT");
							m_warningMessages += "\n" + String.Format(msg, exitArray[i].Name, resource.Name);
						}
					}
				}
			}
		}

		public void ConnectResourceEntriesTranslationTable(ITxPlcLogicResource resource)
        {
			if (resource.LogicBehavior != null)
			{
				ITxPlcLogicBehaviorEntry[] entryArray = resource.LogicBehavior.Entries;
				// Initialize the PLC program
				TxPlcProgram plcProgram = TxApplication.ActiveDocument.PlcProgramRoot.CurrentPlcProgram;
				for (int i = 0; i < entryArray.Length; ++i)
				{
					bool found = false;
					// translate the Entry name to possible PLC names
					string[] possNamesArray = plcProgram.TranslateNameToPlc(entryArray[i].Name);
					ArrayList possNamesList = new ArrayList();
					for (int j = 0; j < possNamesArray.Length; j++)
					{
						possNamesList.Add(possNamesArray[j]);
					}
					// add the Entry name also for a case where the translation table doesn't exist
					possNamesList.Add(entryArray[i].Name);
					// find a suitable signal name in the PLC
					for (int j = 0; j < possNamesList.Count; j++)
					{
						// Each candidate is tried in the joined form first and then in the
						// two-part form, and the search stops at the first signal that matches.
						// found is then true even if ConnectSignalToEntry only records an "already
						// connected" or "cannot connect" warning.
						string name = resource.Name + possNamesList[j];
						TxPlcOutputSignalBase matchingOutputSignal = FindMatchingSignalForEntry(name);
						if (matchingOutputSignal != null)
						{
							ConnectSignalToEntry(matchingOutputSignal, entryArray[i]);
							found = true;
							break;
						}
						else
						{
							matchingOutputSignal = FindMatchingSignalForEntry(resource.Name, (string)possNamesList[j]);
							if (matchingOutputSignal != null)
							{
								ConnectSignalToEntry(matchingOutputSignal, entryArray[i]);
								found = true;
								break;
							}
						}
					}
					// Added only when no candidate name matched any signal at all.
					if (!found)
					{
						string msg = m_ResourceManager.GetString("CONNECT_SIGNALS_TO_LB_NO_TRANSLATION_FOUND_FOR_ENTRY");
						m_warningMessages += "\n" + String.Format(msg, entryArray[i].Name, resource.Name);
					}
				}
			}
		}

		public void ConnectResourceExitsTranslationTable(ITxPlcLogicResource resource)
        {
			if (resource.LogicBehavior != null)
			{
				ITxPlcLogicBehaviorExit[] exitArray = resource.LogicBehavior.Exits;
				// Initialize the PLC program
				TxPlcProgram plcProgram = TxApplication.ActiveDocument.PlcProgramRoot.CurrentPlcProgram;
				for (int i = 0; i < exitArray.Length; ++i)
				{
					bool found = false;
					// translate the Exit name to possible PLC names
					string[] possNamesArray = plcProgram.TranslateNameToPlc(exitArray[i].Name);
					ArrayList possNamesList = new ArrayList();
					for (int j = 0; j < possNamesArray.Length; j++)
					{
						possNamesList.Add(possNamesArray[j]);
					}
					// add the Exit name also for a case where the translation table doesn't exist
					possNamesList.Add(exitArray[i].Name);
					// find a suitable signal name in the PLC
					for (int j = 0; j < possNamesList.Count; j++)
					{
						// Same candidate order as for entries, checked against input and key
						// signals.
						string name = resource.Name + possNamesList[j];
						TxPlcInputSignalBase matchingInputSignal = FindMatchingSignalForExit(name);
						if (matchingInputSignal != null)
						{
							found = true;
							ConnectSignalToExit(matchingInputSignal, exitArray[i]);
							break;
						}
						else
						{
							matchingInputSignal = FindMatchingSignalForExit(resource.Name, (string)possNamesList[j]);
							if (matchingInputSignal != null)
							{
								found = true;
								ConnectSignalToExit(matchingInputSignal, exitArray[i]);
								break;
							}
						}
					}
					if (!found)
					{
						string msg = m_ResourceManager.GetString("CONNECT_SIGNALS_TO_LB_NO_TRANSLATION_FOUND_FOR_EXIT");
						m_warningMessages += "\n" + String.Format(msg, exitArray[i].Name, resource.Name);
					}
				}
			}
        }

		/// <summary>
		/// Returns every warning collected since this instance was constructed.
		/// </summary>
		public string GetWarningMessages()
        {
			return m_warningMessages;
        }

		// Private methods

		private TxPlcOutputSignalBase FindMatchingSignalForEntry(string name)
        {
			// Entry lookups consider only output and display signals; each is treated as
			// TxPlcOutputSignalBase in the loop.
			TxTypeFilter tf = new TxTypeFilter();
			tf.AddIncludedType(typeof(TxPlcOutputSignal));
			tf.AddIncludedType(typeof(TxPlcDisplaySignal));
			TxPlcProgram plcProgram = TxApplication.ActiveDocument.PlcProgramRoot.CurrentPlcProgram;

			TxObjectList outputDisplaySignals = plcProgram.GetSignals(tf);
			// Returns the first signal in GetSignals order whose name contains the search text, so
			// when several names contain it, that order decides the result.
			foreach(TxPlcOutputSignalBase signal in outputDisplaySignals)
            {
				// ignore cases
				string sName = signal.Name.ToLower();
				// Both sides are lowercased to make the test case-insensitive. An empty name
				// matches the first signal, because IndexOf("") returns 0.
				if (sName.IndexOf(name.ToLower()) >= 0)
                {
					return signal;
                }
            }
			return null;
        }

		private TxPlcOutputSignalBase FindMatchingSignalForEntry(string firstName, string secondName)
        {
			TxTypeFilter tf = new TxTypeFilter();
			tf.AddIncludedType(typeof(TxPlcOutputSignal));
			tf.AddIncludedType(typeof(TxPlcDisplaySignal));
			TxPlcProgram plcProgram = TxApplication.ActiveDocument.PlcProgramRoot.CurrentPlcProgram;
			
			TxObjectList outputDisplaySignals = plcProgram.GetSignals(tf);
			foreach(TxPlcOutputSignalBase signal in outputDisplaySignals)
            {
				// ignore cases
				string sName = signal.Name.ToLower();
				// Each name only has to occur somewhere in the signal name; order and overlap are
				// not checked.
				if (sName.IndexOf(firstName.ToLower()) >= 0 && sName.IndexOf(secondName.ToLower()) >= 0)
                {
					return signal;
                }
            }
			return null;
        }
	
		private void ConnectSignalToEntry(TxPlcOutputSignalBase signal, ITxPlcLogicBehaviorEntry entry)
        {
			// A signal already connected to an entry is not connected again; only a warning naming
			// the signal is recorded.
			if (!signal.IsConnectedToLBEntry)
			{
				// Any exception from ConnectSignal becomes a warning, so the caller's loop goes on
				// to the remaining entries.
				try
				{
					entry.ConnectSignal(signal);
				}
				catch (Exception)
				{
					string msg = m_ResourceManager.GetString("CONNECT_SIGNALS_TO_LB_SIGNAL_CANNOT_CONNECT_TO_ENTRY");
					m_warningMessages += "\n" + String.Format(msg, signal.Name, entry.Name);
				}
			}
			else
			{
				string msg = m_ResourceManager.GetString("CONNECT_SIGNALS_TO_LB_SIGNAL_ALREADY_CONNECTED");
				m_warningMessages += "\n" + String.Format(msg, signal.Name);
			}
        }
		private TxPlcInputSignalBase FindMatchingSignalForExit(string name)
        {
			TxTypeFilter tf = new TxTypeFilter();
			// Exit lookups consider only input and key signals.
			tf.AddIncludedType(typeof(TxPlcInputSignal));
			tf.AddIncludedType(typeof(TxPlcKeySignal));
			TxPlcProgram plcProgram = TxApplication.ActiveDocument.PlcProgramRoot.CurrentPlcProgram;
			
			TxObjectList inputSignals = plcProgram.GetSignals(tf);
			foreach(TxPlcInputSignalBase signal in inputSignals)
            {
				// ignore cases
				string sName = signal.Name.ToLower();
				if (sName.IndexOf(name.ToLower()) >= 0)
                {
					return signal;
                }
            }
			return null;
        }

		/// <summary>
		/// Two-part variant for exits: both names must occur in the signal name, in any order.
		/// </summary>
		private TxPlcInputSignalBase FindMatchingSignalForExit(string firstName, string secondName)
        {
			TxTypeFilter tf = new TxTypeFilter();
			tf.AddIncludedType(typeof(TxPlcInputSignal));
			tf.AddIncludedType(typeof(TxPlcKeySignal));
			TxPlcProgram plcProgram = TxApplication.ActiveDocument.PlcProgramRoot.CurrentPlcProgram;
			
			TxObjectList inputSignals = plcProgram.GetSignals(tf);
			foreach(TxPlcInputSignalBase signal in inputSignals)
            {
				// ignore cases
				string sName = signal.Name.ToLower();
				if (sName.IndexOf(firstName.ToLower()) >= 0 && sName.IndexOf(secondName.ToLower()) >= 0)
                {
					return signal;
                }
            }
			return null;
        }

		private void ConnectSignalToExit(TxPlcInputSignalBase signal, ITxPlcLogicBehaviorExit exit)
        {
			// Mirrors ConnectSignalToEntry with the branches swapped: an already-connected signal
			// gives a warning instead of a connection attempt.
			if (signal.IsConnectedToLBExit)
            {
				string msg = m_ResourceManager.GetString("CONNECT_SIGNALS_TO_LB_SIGNAL_IS_CONNECTED_FOR_EXIT");
				m_warningMessages += "\n" + String.Format(msg, signal.Name);
            }
			else
			{
				try
				{
					exit.ConnectSignal(signal);
				}
				catch (Exception)
				{
					string msg = m_ResourceManager.GetString("CONNECT_SIGNALS_TO_LB_SIGNAL_CANNOT_CONNECT_TO_EXIT");
					m_warningMessages += "\n" + String.Format(msg, signal.Name, exit.Name);
				}
			}
		}
	}

	
}
