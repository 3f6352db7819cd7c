/*
 * Backs the rule-based connection dialog. It holds the logic-block models, the signal list and the
 * internal-pin list, plus commands that match, connect, disconnect and create signals. Each
 * command's enablement is re-queried from collection and item change events. The matches-only,
 * name, resource and I/O filters each write a verdict or match list into every item's FilterInfo;
 * Filter then installs one predicate per default collection view that demands every active filter
 * pass. BeginFilter/EndFilter batch those refreshes, and PerformActionsOnSignalsChanged recomputes
 * only what a signal change affects. Column widths, pane ratios and rule options move between
 * window, settings object and registry through the Apply, Synchronize, Load and Store methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Forms;
using SolroTor.RuleBasedConnectSignalsToLB.Resources;
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.Plc;
using Tecnomatix.Engineering.Ui.WPF;
using UiInternalControls;

namespace SolroTor.RuleBasedConnectSignalsToLB
{
	/// <summary>
	/// One instance serves one dialog. It owns every collection and command the window binds to.
	/// Filter state lives in the fields here and in the FilterInfo of each signal and internal pin.
	/// </summary>
	public class CApRBCMainViewModel : INotifyPropertyChanged
	{
		/// <summary>
		/// The steps run in a fixed order. The apps are initialized before their lists are read.
		/// All handlers are attached before LBs is filled, so the additions reach
		/// LBs_CollectionChanged. Persistent settings reach the rules app before any LB model
		/// exists.
		/// </summary>
		public CApRBCMainViewModel( IEnumerable<TxPlcLogicBehavior> logicBehaviors )
		{
			MessageUtils = new CApRBCMessageUtils();
			SelectionEvents = new CARBCSelectionEvents();

			SignalsApp = new CApRBCSignalsApp( this );
			SignalsApp.Initialize();

			InternalsApp = new CApRBCInternalsApp();
			InternalsApp.Initialize();

			// Signals and Internals have private setters and are assigned only here, so the
			// handlers subscribed below stay attached for the model's whole life.
			Signals = SignalsApp.GetAllSignals();
			Internals = InternalsApp.GetAllInternals();
			LBs = new ExtendedObservableCollection<CApLBModel>();
			SelectedLBs = new ObservableCollection<CApLBModel>();
			AutoMatchRulesApp = new CApRulesApp();
			PersistentSettings = new CUiRBCPersistentSettings();

			// Builds the three I/O filter choices before the window binds to them; the
			// IOFilter_Items getter would otherwise build them lazily.
			InitIOFilterItems();

			// Any change in the signal list re-queries every command whose can-execute reads
			// Signals. It also recomputes whether each filter may be enabled, so an emptied list
			// disables, and thereby resets, the name, resource and I/O filters.
			Signals.CollectionChanged += ( x, y ) => MatchCommand.RaiseCanExecuteChanged();
			Signals.CollectionChanged += ( x, y ) => MatchSelectedLBsCommand.RaiseCanExecuteChanged();
			Signals.CollectionChanged += ( x, y ) => DisconnectAllCommand.RaiseCanExecuteChanged();
			Signals.CollectionChanged += ( x, y ) => DisconnectSelectedLBsCommand.RaiseCanExecuteChanged();
			Signals.CollectionChanged += ( x, y ) => ShowMatchesToAllLBsCommand.RaiseCanExecuteChanged();
			Signals.CollectionChanged += ( x, y ) => ShowMatchesToSelectedLBsCommand.RaiseCanExecuteChanged();
			Signals.CollectionChanged += ( x, y ) => UpdateState_MatchesOnlyFilter();
			Signals.CollectionChanged += ( x, y ) => UpdateState_NameFilter();
			Signals.CollectionChanged += ( x, y ) => UpdateState_ResourceFilter();
			Signals.CollectionChanged += ( x, y ) => UpdateState_IOFilter();

			// Item property changes go through LBs_ItemPropertyChanged, which re-queries only the
			// commands tied to the property that changed.
			LBs.ItemPropertyChanged += LBs_ItemPropertyChanged;
			LBs.CollectionChanged += ( x, y ) => MatchCommand.RaiseCanExecuteChanged();
			LBs.CollectionChanged += ( x, y ) => ApplyCommand.RaiseCanExecuteChanged();
			LBs.CollectionChanged += ( x, y ) => DisconnectAllCommand.RaiseCanExecuteChanged();
			LBs.CollectionChanged += ( x, y ) => CreateSignalsCommand.RaiseCanExecuteChanged();
			LBs.CollectionChanged += ( x, y ) => ResetCommand.RaiseCanExecuteChanged();
			LBs.CollectionChanged += ( x, y ) => ShowMatchesToAllLBsCommand.RaiseCanExecuteChanged();
			LBs.CollectionChanged += ( x, y ) => UpdateState_MatchesOnlyFilter();
			// Attached after the re-query lambdas, so for one change those lambdas run first and
			// the models are initialized or uninitialized last.
			LBs.CollectionChanged += LBs_CollectionChanged;

			// Selection changes only re-query commands here; matches for the selection are
			// recomputed through UpdateMatchesOnlyFilter_OnSelectedLBCollectionChanged, which is
			// public and not subscribed in this constructor.
			SelectedLBs.CollectionChanged += ( x, y ) => RemoveLBsCommand.RaiseCanExecuteChanged();
			SelectedLBs.CollectionChanged += ( x, y ) => DisconnectSelectedLBsCommand.RaiseCanExecuteChanged();
			SelectedLBs.CollectionChanged += ( x, y ) => MatchSelectedLBsCommand.RaiseCanExecuteChanged();
			SelectedLBs.CollectionChanged += ( x, y ) => CreateSignalsSelectedLBsCommand.RaiseCanExecuteChanged();
			SelectedLBs.CollectionChanged += ( x, y ) => ShowMatchesToSelectedLBsCommand.RaiseCanExecuteChanged();

			// CanAddLBs reads the current application selection, so the add command must be
			// re-queried whenever that selection changes.
			SelectionEvents.SelectionChanged += (x,y) => AddLBsCommand.RaiseCanExecuteChanged();

			// With a null window only the general options (rules path, partial match, match all)
			// reach the rules app; layout settings wait for LoadPersistentSettings.
			ApplyPersistentSettings( null );

			// Each logic behavior is wrapped in a model that keeps a back-reference to this view
			// model.
			CApRBCUtils.AddRange( LBs, logicBehaviors.Select( x => new CApLBModel( this, x ) ) );

			// Sets the initial enabled state of the three list filters from whether any signal or
			// internal pin exists.
			UpdateState_NameFilter();
			UpdateState_ResourceFilter();
			UpdateState_IOFilter();
		}

		/// <summary>
		/// Add initializes new models and Remove uninitializes old ones. Every other action
		/// (replace, move, reset) runs both steps, removal first, and each step skips a null item
		/// list.
		/// </summary>
		void LBs_CollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
		{
			switch ( e.Action )
			{
				case NotifyCollectionChangedAction.Add:
					LBs_OnAdded( e );
					break;
				case NotifyCollectionChangedAction.Remove:
					LBs_OnRemoved( e );
					break;
				default:
					LBs_OnRemoved( e );
					LBs_OnAdded( e );
					break;
			}
		}

		void LBs_OnAdded( NotifyCollectionChangedEventArgs e )
		{
			if ( e.NewItems == null )
				return;

			foreach ( CApLBModel lbModel in e.NewItems )
			{
				lbModel.Initialize();
			}
		}

		void LBs_OnRemoved( NotifyCollectionChangedEventArgs e )
		{
			if ( e.OldItems == null )
				return;

			// Only AllLBs mode computes match lists from the whole LBs collection, so only then
			// can a removed LB still appear in a signal's or pin's MatchedLBs.
			bool onMatchActive = ( MatchesOnlyFilter == ShowMatchesOnlyType.AllLBs );

			foreach ( CApLBModel lbModel in e.OldItems )
			{
				if ( onMatchActive && ClearFilteredMatches( lbModel ) )
				{
					// Recorded in a field because the removal arrives as an event; RemoveLBs
					// clears it before removing and reads it afterwards to decide on a single
					// Filter call.
					_shouldRefreshFilter = true;
				}

				// Uninitialize runs for every removed model, whether or not any match list
				// referred to it.
				lbModel.Uninitialize();
			}
		}

		void LBs_ItemPropertyChanged( object sender, PropertyChangedEventArgs e )
		{
			// Connection-state properties affect apply, disconnect and reset; CanCreateSignal
			// affects only the two create-signal commands; any other property name re-queries
			// nothing.
			if ( e.PropertyName == "IsMatched" ||
				 e.PropertyName == "IsConnected" ||
				 e.PropertyName == "IsDisconnected" ||
				 e.PropertyName == "HasCreatedSignal" )
			{
				ApplyCommand.RaiseCanExecuteChanged();
				DisconnectAllCommand.RaiseCanExecuteChanged();
				DisconnectSelectedLBsCommand.RaiseCanExecuteChanged();
				ResetCommand.RaiseCanExecuteChanged();
			}
			else if ( e.PropertyName == "CanCreateSignal" )
			{
				CreateSignalsCommand.RaiseCanExecuteChanged();
				CreateSignalsSelectedLBsCommand.RaiseCanExecuteChanged();
			}
		}

		public ObservableCollection<CApSignalModel> Signals { get; private set; }
		public ObservableCollection<CApLBInternalPinModel> Internals { get; private set; }
		public ExtendedObservableCollection<CApLBModel> LBs { get; private set; }
		public ObservableCollection<CApLBModel> SelectedLBs { get; set; }
		public CApRulesApp AutoMatchRulesApp { get; private set; }
		public CApRBCSignalsApp SignalsApp { get; private set; }
		public CApRBCInternalsApp InternalsApp { get; private set; }
		public IApRBCMessageUtils MessageUtils { get; set; }
		public CARBCSelectionEvents SelectionEvents { get; private set; }

		public string SignalsCount
		{
			// Bound header text, recomputed on every read; NotifySignalsCount must be raised after
			// filtering so the shown count follows the view.
			get { return ConnectionsCount( Signals ); }
		}

		public string InternalsCount
		{
			get { return ConnectionsCount( Internals ); }
		}

		/// <summary>
		/// For a ListCollectionView the text is visible over total, so 12 of 40 signals shown gives
		/// "(12/40):". Otherwise the text is only the total, such as "40".
		/// </summary>
		private string ConnectionsCount( ICollection source )
		{
			ListCollectionView filteredView = CollectionViewSource.GetDefaultView( source ) as ListCollectionView;

			if ( filteredView == null )
				return source.Count.ToString();

			return "(" + filteredView.Count.ToString() + "/" + source.Count.ToString() + "):";
		}

		private void NotifyConnectionsCount()
		{
			NotifySignalsCount();
			NotifyInternalsCount();
		}

		private void NotifySignalsCount()
		{
			NotifyPropertyChanged( "SignalsCount" );
		}

		private void NotifyInternalsCount()
		{
			NotifyPropertyChanged( "InternalsCount" );
		}

		/// <summary>
		/// Passed to every CApMatchRulesAlgorithm built here. It becomes true after a match run or
		/// a matches-only calculation, and false when the rules change or a signal change cannot be
		/// patched into the cache.
		/// </summary>
		private bool UseLBMatchRulesInfoCache
		{
			get
			{
				return _useLBMatchRulesInfoCache;
			}
			set
			{
				if ( _useLBMatchRulesInfoCache != value )
				{
					_useLBMatchRulesInfoCache = value;
				}
			}
		}
		private bool _useLBMatchRulesInfoCache;

		/// <summary>
		/// Called when the rules change. Cached per-LB rule info is dropped so later algorithms
		/// start with the flag false, and an active matches-only filter is recalculated at once.
		/// </summary>
		public void PerformActionsOnLBMatchRulesChanged()
		{
			UseLBMatchRulesInfoCache = false;
			ClearLBMatchRulesInfoCache();

			if ( MatchesOnlyFilter_IsActive )
			{
				UpdateMatchesOnlyFilter();
			}
		}

		public void PerformActionsOnSignalsChanged( CApRBCSignalsChange change )
		{
			// Nothing to do for a null change or one with no created, deleted or changed signals.
			if ( change == null ||
				 change.CreatedSignals.Count + change.DeletedSignals.Count + change.ChangedSignals.Count == 0 )
				return;

			if ( change.DeletedSignals.Count > 0 )
			{
				// Deleted signals are stripped from every LB before any cache or filter is
				// recalculated.
				RemoveDeletedSignalsFromLBs( change.DeletedSignals );
			}

			// All three updates always run, since each result goes into its own variable; each
			// returns true only when it recalculated something.
			bool hasLBMatchRulesChanged = UpdateLBMatchRulesCache( change );
			bool hasNameFilterChanged = UpdateNameFilteredSignals( change );
			bool hasIOFilterChanged = UpdateIOFilteredSignals( change );

			// A recalculation forces a view refresh only when the filter it feeds is active.
			bool shouldRefreshMatchFilter = ( hasLBMatchRulesChanged && MatchesOnlyFilter_IsActive );
			bool shouldRefreshNameFilter = ( hasNameFilterChanged && NameFilter_IsActive );
			bool shouldRefreshIOFilter = ( hasIOFilterChanged && IOFilter_IsActive );

			if ( shouldRefreshMatchFilter || shouldRefreshNameFilter || shouldRefreshIOFilter )
			{
				// Between BeginFilter and EndFilter, calls to Filter return early, so the work
				// below ends in exactly one refresh under one wait cursor.
				BeginFilter();

				if ( shouldRefreshMatchFilter )
				{
					// Match lists are rebuilt for signals only, over the selection or all LBs
					// according to the current mode; internal-pin match lists are left as they
					// are.
					ObservableCollection<CApLBModel> lbsToFilter =
						( MatchesOnlyFilter == ShowMatchesOnlyType.SelectedLBs ) ?
						SelectedLBs :
						LBs;

					FilterMatchesOnlySignals( lbsToFilter );
				}

				EndFilter();
			}
			else
			{
				// With no refresh, Filter never runs and never notifies the counts, so the count
				// text is raised here whenever the number of signals changed.
				if ( change.CreatedSignals.Count + change.DeletedSignals.Count > 0 )
				{
					NotifySignalsCount();
				}
			}
		}

		/// <summary>
		/// Adds, deletions and renames touch the per-LB rule cache; other change types leave it.
		/// When the matches-only filter is active and a cache is in use, the algorithm patches the
		/// cache with the change. Otherwise the cache is discarded and the flag cleared. The method
		/// returns true whenever the cache was touched in either way.
		/// </summary>
		private bool UpdateLBMatchRulesCache( CApRBCSignalsChange change )
		{
			bool result = false;

			bool shouldUpdateCache = false;

			if ( change.CreatedSignals.Count + change.DeletedSignals.Count > 0 ||
				 change.ContainsChangedSignal( CApRBCChangedSignal.ChangeType.NameChanged ) )
			{
				shouldUpdateCache = true;
			}

			if ( shouldUpdateCache )
			{
				// Patching needs both a cache in use and an active filter to consume it; in every
				// other case the cache is discarded, and later algorithms get the flag false.
				if ( MatchesOnlyFilter_IsActive && UseLBMatchRulesInfoCache )
				{
					CApMatchRulesAlgorithm algorithm = new CApMatchRulesAlgorithm( LBs,
																				   SignalsApp.GetAllSignals(),
																				   AutoMatchRulesApp,
																				   UseLBMatchRulesInfoCache );

					CApRBCUtils.StartWaitCursor();
					algorithm.UpdateLBMatchRulesInfoCache( change );
					CApRBCUtils.EndWaitCursor();

					// Keeps the algorithm object reachable until after its update call has
					// returned.
					GC.KeepAlive( algorithm );
				}
				else
				{
					UseLBMatchRulesInfoCache = false;
					ClearLBMatchRulesInfoCache();
				}

				result = true;
			}

			return result;
		}

		/// <summary>
		/// Only created and renamed signals get a fresh MatchesName; verdicts of other signals stay
		/// valid because the pattern has not changed. The method computes nothing and returns false
		/// while the name filter is inactive.
		/// </summary>
		private bool UpdateNameFilteredSignals( CApRBCSignalsChange change )
		{
			bool result = false;
			bool shouldCalculate = false;

			if ( NameFilter_IsActive )
			{
				if ( change.CreatedSignals.Count > 0 ||
					 change.ContainsChangedSignal( CApRBCChangedSignal.ChangeType.NameChanged ) )
				{
					shouldCalculate = true;
				}
			}

			if ( shouldCalculate )
			{
				if ( change.CreatedSignals.Count > 0 )
				{
					CalculateSignalsMatchesName( change.CreatedSignals );
				}

				// Add new matches to signals that have a changed name.
				List<CApSignalModel> changedNameSignals = new List<CApSignalModel>( change.ChangedSignals.Count );

				foreach( CApRBCChangedSignal changedSignal in change.ChangedSignals )
				{
					if ( changedSignal.Change != CApRBCChangedSignal.ChangeType.NameChanged )
						continue;

					changedNameSignals.Add( changedSignal.Signal );
				}

				if ( changedNameSignals.Count > 0 )
				{
					// Distinct makes a signal listed in several NameChanged entries get tested
					// once.
					CalculateSignalsMatchesName( changedNameSignals.Distinct() );
				}

				result = true;
			}

			return result;
		}

		/// <summary>
		/// Only newly created signals get a verdict. With IOFilter set to "Input", for example, a
		/// created output signal gets MatchesIO false and stays hidden after the refresh.
		/// </summary>
		private bool UpdateIOFilteredSignals( CApRBCSignalsChange change )
		{
			bool result = false;
			bool shouldCalculate = false;

			if ( IOFilter_IsActive )
			{
				if ( change.CreatedSignals.Count > 0 )
				{
					shouldCalculate = true;
				}
			}

			if ( shouldCalculate )
			{
				CalculateSignalsMatchesIO( change.CreatedSignals );

				result = true;
			}

			return result;
		}

		/// <summary>
		/// Setting MatchRulesInfo to null on every LB discards the whole per-LB rule cache.
		/// </summary>
		private void ClearLBMatchRulesInfoCache()
		{
			if ( LBs == null )
				return;

			foreach ( CApLBModel lb in LBs )
			{
				lb.MatchRulesInfo = null;
			}
		}

		private void RemoveDeletedSignalsFromLBs( IEnumerable<CApSignalModel> deletedSignals )
		{
			// Count() enumerates the sequence once; an empty sequence skips the walk over all LBs.
			if ( deletedSignals == null || deletedSignals.Count() == 0 )
				return;

			foreach ( CApLBModel lb in LBs )
			{
				lb.RemoveDeletedSignals( deletedSignals );
			}
		}

		/// <summary>
		/// Holds the pin or pin connection the user acted on. A pin parameter re-queries
		/// DisconnectPin and CreateSignalForPin. A pin-connection parameter re-queries
		/// DisconnectPinSignal and CreateSignalForPin. Null re-queries nothing.
		/// </summary>
		public IApRBCommandParams CommandParams
		{
			get
			{
				return _commandParams;
			}
			set
			{
				_commandParams = value;

				if ( PinCommandParams != null )
				{
					DisconnectPinCommand.RaiseCanExecuteChanged();
					CreateSignalForPinCommand.RaiseCanExecuteChanged();
				}
				else if ( PinConnectionCommandParams != null )
				{
					DisconnectPinSignalCommand.RaiseCanExecuteChanged();
					CreateSignalForPinCommand.RaiseCanExecuteChanged();
				}
			}
		}
		private IApRBCommandParams _commandParams;

		/// <summary>
		/// Typed views of CommandParams through as; each returns null when the stored parameter is
		/// of the other kind or is null.
		/// </summary>
		public CApRBPinCommandParams PinCommandParams
		{
			get { return _commandParams as CApRBPinCommandParams; }
		}

		public CApRBPinConnectionCommandParams PinConnectionCommandParams
		{
			get { return _commandParams as CApRBPinConnectionCommandParams; }
		}

		public event PropertyChangedEventHandler PropertyChanged;
		public void NotifyPropertyChanged( string propertyName )
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if ( handler != null )
			{
				handler( this, new PropertyChangedEventArgs( propertyName ) );
			}
		}

		/// <summary>
		/// The import runs only while FirstImportTried is false. A failed import shows a modal
		/// error that combines the import message with a prompt to choose a valid rules path, and
		/// then the method returns normally.
		/// </summary>
		public void ImportRulesIfNeeded()
		{
			if ( !AutoMatchRulesApp.FirstImportTried )
			{
				AutoMatchRulesApp.ImportRulesIfNeeded();

				if ( AutoMatchRulesApp.ImportInfo != null && AutoMatchRulesApp.ImportInfo.ImportFailed )
				{
					string content = String.Format( StringTable.MsgFailedToImportRules, AutoMatchRulesApp.ImportInfo.Message ) +
									 Environment.NewLine + Environment.NewLine +
									 StringTable.MsgSelectValidRulesPath;

					MessageUtils.ShowModal( content,
											StringTable.CommandName,
											MessageBoxButtons.OK,
											MessageBoxIcon.Error );
				}
			}
		}

		/// <summary>
		/// Every command property here follows one pattern: it is created on first read with its
		/// execute and can-execute delegates, then cached in its backing field. The constructor's
		/// event lambdas read these properties, so a command may first be created when a collection
		/// changes.
		/// </summary>
		public CApRBCommand ApplyCommand
		{
			get
			{
				if ( _applyCommand == null )
				{
					_applyCommand = new CApRBCommand( () => ConnectMatchedSignals(),
													  () => CanApply() );
				}

				return _applyCommand;
			}
		}
		private CApRBCommand _applyCommand;

		public void ConnectMatchedSignals()
		{
			// The algorithm sees every LB; which ones it connects is decided by each model's own
			// matched state.
			CApRBCConnectAlgorithm connectAlgorithm = new CApRBCConnectAlgorithm( LBs, MessageUtils );

			CApRBCUtils.StartWaitCursor();
			connectAlgorithm.Execute();

			// If the algorithm reports a change for the chosen filter resource, only the signal
			// resource verdicts are recomputed and the views refreshed, still under the wait
			// cursor.
			if ( ResourceFilter_IsActive )
			{
				ITxPlcLogicResource filterResource = ResourceFilterObject as ITxPlcLogicResource;

				if ( filterResource != null && connectAlgorithm.IsChanged( filterResource ) )
				{
					ApplySignalsResourceFilter( Signals );
					Filter();
				}
			}

			CApRBCUtils.EndWaitCursor();

			// Notify runs after the wait cursor has ended.
			connectAlgorithm.Notify();
			GC.KeepAlive( connectAlgorithm );
		}

		/// <summary>
		/// Apply is possible when at least one LB reports CanApply; FirstOrDefault stops at the
		/// first such LB.
		/// </summary>
		private bool CanApply()
		{
			CApLBModel lb = LBs.FirstOrDefault( x => x.CanApply );
			return lb != null;
		}

		public CApRBCommand MatchCommand
		{
			get
			{
				if ( _matchCommand == null )
				{
					_matchCommand = new CApRBCommand( () => AutoMatchSignals(),
													  () => CanMatch() );
				}

				return _matchCommand;
			}
		}
		private CApRBCommand _matchCommand;

		/// <summary>
		/// Matches all LBs against the full signal list from SignalsApp. The cache flag is then
		/// set, so every later algorithm built here is told to use the cache.
		/// </summary>
		public void AutoMatchSignals()
		{
			CApMatchRulesAlgorithm matchAlgorithm = new CApMatchRulesAlgorithm( LBs,
																				SignalsApp.GetAllSignals(),
																				AutoMatchRulesApp,
																				UseLBMatchRulesInfoCache );
			CApRBCUtils.StartWaitCursor();
			matchAlgorithm.Execute();
			CApRBCUtils.EndWaitCursor();

			GC.KeepAlive( matchAlgorithm );

			UseLBMatchRulesInfoCache = true;
		}

		/// <summary>
		/// Reads only LBs and Signals counts, which is why the command is re-queried from both
		/// collections' change events.
		/// </summary>
		private bool CanMatch()
		{
			return ( LBs.Count > 0 && Signals.Count > 0 );
		}

		public CApRBCommand MatchSelectedLBsCommand
		{
			get
			{
				if ( _matchSelectedLBsCommand == null )
				{
					_matchSelectedLBsCommand = new CApRBCommand( () => MatchSelectedLBsSignals(),
																 () => CanMatchSelectedLBsSignals() );
				}

				return _matchSelectedLBsCommand;
			}
		}
		private CApRBCommand _matchSelectedLBsCommand;

		/// <summary>
		/// Same as AutoMatchSignals but limited to the selected LBs; the signals are still the full
		/// list.
		/// </summary>
		public void MatchSelectedLBsSignals()
		{
			CApMatchRulesAlgorithm matchAlgorithm = new CApMatchRulesAlgorithm( SelectedLBs,
																				SignalsApp.GetAllSignals(),
																				AutoMatchRulesApp,
																				UseLBMatchRulesInfoCache );
			CApRBCUtils.StartWaitCursor();
			matchAlgorithm.Execute();
			CApRBCUtils.EndWaitCursor();

			GC.KeepAlive( matchAlgorithm );

			UseLBMatchRulesInfoCache = true;
		}

		private bool CanMatchSelectedLBsSignals()
		{
			return ( SelectedLBs.Count > 0 && Signals.Count > 0 );
		}

		public CApRBCommand DisconnectAllCommand
		{
			get
			{
				if ( _disconnectAllCommand == null )
				{
					_disconnectAllCommand = new CApRBCommand( () => DisconnectAllSignals(),
															  () => CanDisconnectAllSignals() );
				}

				return _disconnectAllCommand;
			}
		}
		private CApRBCommand _disconnectAllCommand;

		/// <summary>
		/// LBs whose internal connections would be cut are collected first. If there are any, the
		/// user is asked to open their components for modeling, and they are opened on Yes.
		/// Disconnect then runs on all LBs, since the prompt's answer is not consulted here.
		/// </summary>
		public void DisconnectAllSignals()
		{
			IEnumerable<ITxPlcLogicResource> lbsForModeling = CApRBCUtils.GetLBsForModeling_ToDisconnectCurrentInternals( LBs );

			if ( lbsForModeling.Count() > 0 )
			{
				ProcessLBEquipmentsForModeling( lbsForModeling, LBModificationType.DisconnectInternals );
			}

			CApRBCDisconnectUtils.Disconnect( LBs );
		}

		/// <summary>
		/// True as soon as one LB reports CanDisconnect; re-queried on LB item and collection
		/// changes and on Signals changes.
		/// </summary>
		private bool CanDisconnectAllSignals()
		{
			CApLBModel lb = LBs.FirstOrDefault( x => x.CanDisconnect );
			return lb != null;
		}

		public CApRBCommand DisconnectSelectedLBsCommand
		{
			get
			{
				if ( _disconnectSelectedLBsCommand == null )
				{
					_disconnectSelectedLBsCommand = new CApRBCommand( () => DisconnectSelectedLBsSignals(),
																	  () => CanDisconnectSelectedLBsSignals() );
				}

				return _disconnectSelectedLBsCommand;
			}
		}
		private CApRBCommand _disconnectSelectedLBsCommand;

		/// <summary>
		/// Same sequence as DisconnectAllSignals, restricted to the current selection.
		/// </summary>
		public void DisconnectSelectedLBsSignals()
		{
			IEnumerable<ITxPlcLogicResource> lbsForModeling = CApRBCUtils.GetLBsForModeling_ToDisconnectCurrentInternals( SelectedLBs );

			if ( lbsForModeling.Count() > 0 )
			{
				ProcessLBEquipmentsForModeling( lbsForModeling, LBModificationType.DisconnectInternals );
			}

			CApRBCDisconnectUtils.Disconnect( SelectedLBs );
		}

		private bool CanDisconnectSelectedLBsSignals()
		{
			CApLBModel lb = SelectedLBs.FirstOrDefault( x => x.CanDisconnect );
			return lb != null;
		}

		public CApRBCommand DisconnectPinCommand
		{
			get
			{
				if ( _disconnectPinCommand == null )
				{
					_disconnectPinCommand = new CApRBCommand( () => DisconnectPinSignals(),
															  () => CanDisconnectPinSignals() );
				}

				return _disconnectPinCommand;
			}
		}
		private CApRBCommand _disconnectPinCommand;

		/// <summary>
		/// The single pin is wrapped in a list so the same modeling lookup used for whole LBs
		/// applies. Nothing happens when the current parameter is not a pin parameter.
		/// </summary>
		public void DisconnectPinSignals()
		{
			if ( PinCommandParams != null )
			{
				List<CApLBPinModel> pins = new List<CApLBPinModel>( 1 ) { PinCommandParams.Pin };
				IEnumerable<ITxPlcLogicResource> lbsForModeling = CApRBCUtils.GetLBsForModeling_ToDisconnectCurrentInternals( pins );

				if ( lbsForModeling.Count() > 0 )
				{
					ProcessLBEquipmentsForModeling( lbsForModeling, LBModificationType.DisconnectInternals );
				}

				CApRBCDisconnectUtils.Disconnect( PinCommandParams.Pin );
			}
		}

		private bool CanDisconnectPinSignals()
		{
			return ( PinCommandParams != null && PinCommandParams.Pin.CanDisconnect );
		}

		public CApRBCommand DisconnectPinSignalCommand
		{
			get
			{
				if ( _disconnectPinSignalCommand == null )
				{
					_disconnectPinSignalCommand = new CApRBCommand( () => DisconnectSignalFromPin(),
																	() => CanDisconnectSignalFromPin() );
				}

				return _disconnectPinSignalCommand;
			}
		}
		private CApRBCommand _disconnectPinSignalCommand;

		/// <summary>
		/// Only a connection to an internal pin goes through the modeling lookup and prompt; any
		/// other connection goes straight to Disconnect.
		/// </summary>
		public void DisconnectSignalFromPin()
		{
			if ( PinConnectionCommandParams != null )
			{
				if ( PinConnectionCommandParams.Connection is CApLBInternalPinModel )
				{
					CApLBInternalPinModel internalPin = PinConnectionCommandParams.Connection as CApLBInternalPinModel;
					IEnumerable<ITxPlcLogicResource> lbsForModeling = CApRBCUtils.GetLBsForModeling_ToConnectOrDisconnectInternal( internalPin );

					if ( lbsForModeling.Count() > 0 )
					{
						ProcessLBEquipmentsForModeling( lbsForModeling, LBModificationType.DisconnectInternals );
					}
				}

				CApRBCDisconnectUtils.Disconnect( PinConnectionCommandParams.Pin, PinConnectionCommandParams.Connection );
			}
		}

		/// <summary>
		/// All three parts must be present; the setter of CommandParams re-queries this when a
		/// pin-connection parameter arrives.
		/// </summary>
		private bool CanDisconnectSignalFromPin()
		{
			return ( PinConnectionCommandParams != null &&
					 PinConnectionCommandParams.Pin != null &&
					 PinConnectionCommandParams.Connection != null );
		}

		public CApRBCommand AddLBsCommand
		{
			get
			{
				if ( _addLBsCommand == null )
				{
					_addLBsCommand = new CApRBCommand( () => AddLBs(),
													   () => CanAddLBs() );
				}

				return _addLBsCommand;
			}
		}
		private CApRBCommand _addLBsCommand;

		/// <summary>
		/// Adds each selected logic behavior that is not already present, comparing the wrapped LB
		/// by reference, so adding the same selection twice adds nothing the second time.
		/// </summary>
		private void AddLBs()
		{
			IEnumerable<TxPlcLogicBehavior> logicBehaviors = CApRBCSelectionUtils.GetSelectedLogicBehaviors();
			bool shouldRefreshFilter = false;

			foreach ( TxPlcLogicBehavior lb in logicBehaviors )
			{
				CApLBModel alreadyAddedLB = LBs.FirstOrDefault( x => x.LB == lb );

				if ( alreadyAddedLB == null )
				{
					LBs.Add( new CApLBModel( this, lb ) );
					shouldRefreshFilter = true;
				}
			}

			// Only AllLBs mode computes matches from the whole LBs collection, so only then is the
			// filter recalculated after additions.
			if ( shouldRefreshFilter && ( MatchesOnlyFilter == ShowMatchesOnlyType.AllLBs ) )
			{
				UpdateMatchesOnlyFilter();
			}
		}

		/// <summary>
		/// Queries the application selection on every re-query, which SelectionEvents triggers.
		/// </summary>
		private bool CanAddLBs()
		{
			return ( CApRBCSelectionUtils.GetSelectedLogicBehaviors().Count() > 0 );
		}

		public CApRBCommand RemoveLBsCommand
		{
			get
			{
				if ( _removeLBsCommand == null )
				{
					_removeLBsCommand = new CApRBCommand( () => RemoveLBs(),
														  () => CanRemoveLBs() );
				}

				return _removeLBsCommand;
			}
		}
		private CApRBCommand _removeLBsCommand;
		/// <summary>
		/// Set by LBs_OnRemoved when a removed LB was dropped from some match list; reset and read
		/// only by RemoveLBs.
		/// </summary>
		private bool _shouldRefreshFilter;

		private void RemoveLBs()
		{
			// A snapshot list is iterated, so the loop is unaffected by any change to SelectedLBs
			// while LBs shrinks.
			List<CApLBModel> lbsToRemove = SelectedLBs.ToList();
			_shouldRefreshFilter = false;

			foreach ( CApLBModel lb in lbsToRemove )
			{
				LBs.Remove( lb );
			}

			// One Filter call after all removals, and only if some match list actually lost an LB.
			if ( _shouldRefreshFilter )
			{
				Filter();
			}
		}

		private bool CanRemoveLBs()
		{
			return ( SelectedLBs.Count() > 0 );
		}

		public CApRBCommand CreateSignalsCommand
		{
			get
			{
				if ( _createSignalsCommand == null )
				{
					_createSignalsCommand = new CApRBCommand( () => CreateSignals(),
															  () => CanCreateSignals() );
				}

				return _createSignalsCommand;
			}
		}
		private CApRBCommand _createSignalsCommand;

		public void CreateSignals()
		{
			CreateSignals( LBs );
		}

		/// <summary>
		/// True as soon as any LB reports CanCreateSignal; an empty LBs collection gives false.
		/// </summary>
		private bool CanCreateSignals()
		{
			foreach ( CApLBModel lb in LBs )
			{
				if ( lb.CanCreateSignal )
					return true;
			}

			return false;
		}

		public CApRBCommand CreateSignalsSelectedLBsCommand
		{
			get
			{
				if ( _createSignalsSelectedLBsCommand == null )
				{
					_createSignalsSelectedLBsCommand = new CApRBCommand( () => CreateSignalsSelectedLBs(),
																		 () => CanCreateSignalsSelectedLBs() );
				}

				return _createSignalsSelectedLBsCommand;
			}
		}
		private CApRBCommand _createSignalsSelectedLBsCommand;

		public void CreateSignalsSelectedLBs()
		{
			CreateSignals( SelectedLBs );
		}

		private bool CanCreateSignalsSelectedLBs()
		{
			foreach ( CApLBModel lb in SelectedLBs )
			{
				if ( lb.CanCreateSignal )
					return true;
			}

			return false;
		}

		public CApRBCommand CreateSignalForPinCommand
		{
			get
			{
				if ( _createSignalForPinCommand == null )
				{
					_createSignalForPinCommand = new CApRBCommand( () => CreateSignalForPin(),
																   () => CanCreateSignalForPin() );
				}

				return _createSignalForPinCommand;
			}
		}
		private CApRBCommand _createSignalForPinCommand;

		public void CreateSignalForPin()
		{
			// Adds one planned signal for the pin in the current pin parameter; the command is
			// enabled only when that pin reports CanCreateSignal.
			CreateSignal( PinCommandParams.Pin );
		}

		private bool CanCreateSignalForPin()
		{
			return ( PinCommandParams != null && PinCommandParams.Pin.CanCreateSignal );
		}

		/// <summary>
		/// For every LB, each entry and then each exit that allows it gets a planned signal; pins
		/// that cannot take one are skipped.
		/// </summary>
		private void CreateSignals( IEnumerable<CApLBModel> lbs )
		{
			foreach ( CApLBModel lb in lbs )
			{
				foreach ( CApLBEntryModel entry in lb.Entries )
				{
					if ( entry.CanCreateSignal )
					{
						CreateSignal( entry );
					}
				}

				foreach ( CApLBExitModel exit in lb.Exits )
				{
					if ( exit.CanCreateSignal )
					{
						CreateSignal( exit );
					}
				}
			}
		}

		private void CreateSignal( CApLBPinModel pin )
		{
			// The planned name is the LB name, an underscore and the pin name, so pin "Start" on
			// LB "Conveyor1" gives "Conveyor1_Start". It takes the pin's data type and default
			// signal type.
			CApCreatedSignalModel createdSignal = new CApCreatedSignalModel( String.Format( "{0}_{1}",
																							pin.LB.Name,
																							pin.Name ),
																			 pin.DataType,
																			 pin.DefaultSignalType );
			// The planned signal goes only into the pin's CreatedObjects; nothing is added to
			// Signals here.
			pin.CreatedObjects.Add( createdSignal );
		}

		public CApRBCommand ResetCommand
		{
			get
			{
				if ( _resetCommand == null )
				{
					_resetCommand = new CApRBCommand( () => Reset(),
													  () => CanReset() );
				}

				return _resetCommand;
			}
		}
		private CApRBCommand _resetCommand;

		/// <summary>
		/// Resets each LB model; through CanReset the command is enabled exactly when Apply is.
		/// </summary>
		public void Reset()
		{
			foreach ( CApLBModel lb in LBs )
			{
				lb.Reset();
			}
		}

		private bool CanReset()
		{
			return CanApply();
		}

		/// <summary>
		/// The Settings_ properties notify only on an actual change, so writing the same value
		/// again raises nothing.
		/// </summary>
		public string Settings_RulesPath
		{
			get
			{
				return _settings_rulesPath;
			}
			set
			{
				if ( _settings_rulesPath != value )
				{
					_settings_rulesPath = value;
					NotifyPropertyChanged( "Settings_RulesPath" );
				}
			}
		}
		/// <summary>
		/// Starts at the rules app's default import path until something else is written.
		/// </summary>
		private string _settings_rulesPath = CApRulesApp.DefaultImportPath;

		public bool Settings_IsValidRulesPath
		{
			get
			{
				return _settings_isValidRulesPath;
			}
			set
			{
				if ( _settings_isValidRulesPath != value )
				{
					_settings_isValidRulesPath = value;
					NotifyPropertyChanged( "Settings_IsValidRulesPath" );
				}
			}
		}
		/// <summary>
		/// Starts true, so no invalid-path state shows before a path has been checked.
		/// </summary>
		private bool _settings_isValidRulesPath = true;

		public string Settings_StatusMessage
		{
			get
			{
				return _settings_statusMessage;
			}
			set
			{
				if ( _settings_statusMessage != value )
				{
					_settings_statusMessage = value;
					NotifyPropertyChanged( "Settings_StatusMessage" );
				}
			}
		}
		private string _settings_statusMessage = String.Empty;

		public StatusBarMessageTypes Settings_StatusMessageType
		{
			get
			{
				return _settings_statusMessageType;
			}
			set
			{
				if ( _settings_statusMessageType != value )
				{
					_settings_statusMessageType = value;
					NotifyPropertyChanged( "Settings_StatusMessageType" );
				}
			}
		}
		private StatusBarMessageTypes _settings_statusMessageType;

		public bool Settings_AllowPartialLBMatch
		{
			get
			{
				return _settings_allowPartialLBMatch;
			}
			set
			{
				if ( _settings_allowPartialLBMatch != value )
				{
					_settings_allowPartialLBMatch = value;
					NotifyPropertyChanged( "Settings_AllowPartialLBMatch" );
				}
			}
		}
		/// <summary>
		/// Starts true; the persisted partial-match option is applied to AutoMatchRulesApp, not to
		/// this property.
		/// </summary>
		private bool _settings_allowPartialLBMatch = true;

		public bool Settings_MatchAll
		{
			get
			{
				return _settings_MatchAll;
			}
			set
			{
				if ( _settings_MatchAll != value )
				{
					_settings_MatchAll = value;
					NotifyPropertyChanged( "Settings_MatchAll" );
				}
			}
		}
		private bool _settings_MatchAll;

		public CUiRBCPersistentSettings PersistentSettings { get; private set; }

		/// <summary>
		/// Reads the settings through a registry serializer tied to the window and replaces
		/// PersistentSettings with the result. It then pushes them into the rules app and, for the
		/// main window, into the layout.
		/// </summary>
		public void LoadPersistentSettings( TxWindow window )
		{
			var serializer = new TxRegistrySerializer<CUiRBCPersistentSettings>( window );

			PersistentSettings = serializer.Deserialize();
			ApplyPersistentSettings( window );
		}

		/// <summary>
		/// Copies the live layout and rule options into PersistentSettings before writing, so the
		/// stored values match the window as it is now; skipped when no settings object exists.
		/// </summary>
		public void StorePersistentSettings( TxWindow window )
		{
			if ( PersistentSettings != null )
			{
				SynchronizePersistentSettings( window );

				var serializer = new TxRegistrySerializer<CUiRBCPersistentSettings>( window );
				serializer.Serialize( PersistentSettings );
			}
		}

		/// <summary>
		/// General options are always applied. The layout parts are applied only when the window is
		/// a CUiRBCMainWindow, so the constructor's null call affects only the rules app.
		/// </summary>
		public void ApplyPersistentSettings( TxWindow window )
		{
			if ( PersistentSettings == null )
				return;

			ApplyPersistentSettings_General();

			CUiRBCMainWindow mainWindow = window as CUiRBCMainWindow;
			if ( mainWindow == null )
				return;

			ApplyPersistentSettings_MainWindow( mainWindow );
		}

		public void ApplyPersistentSettings_General()
		{
			// The stored path becomes the initial path; the path actually in use is read back from
			// ActualRulesPath when synchronizing.
			AutoMatchRulesApp.InitialRulesPath = PersistentSettings.RulesPath;
			AutoMatchRulesApp.AllowPartialLBMatch = PersistentSettings.AllowPartialLBMatch;
			AutoMatchRulesApp.MatchAll = PersistentSettings.MatchAll;
		}

		public void ApplyPersistentSettings_MainWindow( CUiRBCMainWindow mw )
		{
			ApplyPersistentSettings_LBsView( mw );
			ApplyPersistentSettings_SignalsView( mw );
			ApplyPersistentSettings_LBsToSignalsRatio( mw );
			ApplyPersistentSettings_InternalsView( mw );
			ApplyPersistentSettings_SignalsToInternalsRatio( mw );
		}

		public void ApplyPersistentSettings_LBsView( CUiRBCMainWindow mw )
		{
			// Indices 0 to 4 are cast to the five LB column kinds. A missing column or info, or a
			// stored width of zero or less, leaves the column's current width.
			for ( int columnIndex = 0; columnIndex < 5; columnIndex++ )
			{
				CUiRBCPersistentSettings.LBsColumnType columnType = (CUiRBCPersistentSettings.LBsColumnType) columnIndex;
				GridViewColumn viewColumn = mw.GetColumn( columnType );
				CUiRBCPersistentSettings.ColumnInfo columnInfo = PersistentSettings.GetColumnInfo( columnType );

				if ( viewColumn != null && columnInfo != null )
				{
					if ( columnInfo.Width > 0 )
					{
						viewColumn.Width = columnInfo.Width;
					}
				}
			}
		}

		public void ApplyPersistentSettings_SignalsView( CUiRBCMainWindow mw )
		{
			// Same scheme for the four signal column kinds, indices 0 to 3.
			for ( int columnIndex = 0; columnIndex < 4; columnIndex++ )
			{
				CUiRBCPersistentSettings.SignalsColumnType columnType = (CUiRBCPersistentSettings.SignalsColumnType) columnIndex;
				GridViewColumn viewColumn = mw.GetColumn( columnType );
				CUiRBCPersistentSettings.ColumnInfo columnInfo = PersistentSettings.GetColumnInfo( columnType );

				if ( viewColumn != null && columnInfo != null )
				{
					if ( columnInfo.Width > 0 )
					{
						viewColumn.Width = columnInfo.Width;
					}
				}
			}
		}

		public void ApplyPersistentSettings_LBsToSignalsRatio( CUiRBCMainWindow mw )
		{
			ColumnDefinition lbsColumn = mw.GetViewColumnDefinition( CUiRBCMainWindow.ViewColumnType.LBs );
			ColumnDefinition signalsColumn = mw.GetViewColumnDefinition( CUiRBCMainWindow.ViewColumnType.Signals );

			if ( lbsColumn != null && signalsColumn != null )
			{
				// The stored ratio is the LB pane's share of the combined width and is used only
				// when strictly between 0 and 1. A value of 0.3 gives star widths 0.3 and 0.7, a
				// 30/70 split at any window size.
				double lbsColumnRatio = PersistentSettings.LBsViewRatio;

				if ( lbsColumnRatio > 0 && lbsColumnRatio < 1 )
				{
					double signalsColumnRatio = 1 - lbsColumnRatio;

					lbsColumn.Width = new System.Windows.GridLength( lbsColumnRatio, System.Windows.GridUnitType.Star );
					signalsColumn.Width = new System.Windows.GridLength( signalsColumnRatio, System.Windows.GridUnitType.Star );
				}
			}
		}

		public void ApplyPersistentSettings_InternalsView( CUiRBCMainWindow mw )
		{
			// Same scheme for the four internal-pin column kinds, indices 0 to 3.
			for ( int columnIndex = 0; columnIndex < 4; columnIndex++ )
			{
				CUiRBCPersistentSettings.InternalsColumnType columnType = (CUiRBCPersistentSettings.InternalsColumnType) columnIndex;
				GridViewColumn viewColumn = mw.GetColumn( columnType );
				CUiRBCPersistentSettings.ColumnInfo columnInfo = PersistentSettings.GetColumnInfo( columnType );

				if ( viewColumn != null && columnInfo != null )
				{
					if ( columnInfo.Width > 0 )
					{
						viewColumn.Width = columnInfo.Width;
					}
				}
			}
		}

		public void ApplyPersistentSettings_SignalsToInternalsRatio( CUiRBCMainWindow mw )
		{
			RowDefinition signalsRow = mw.GetSignalsViewRowDefinition( CUiRBCMainWindow.SignalsViewRowType.Signals );
			RowDefinition internalsRow = mw.GetSignalsViewRowDefinition( CUiRBCMainWindow.SignalsViewRowType.Internals );

			if ( signalsRow != null && internalsRow != null )
			{
				// The same star sizing applied vertically: a stored 0.6 gives the signals row 0.6*
				// and the internals row 0.4*.
				double signalsRowRatio = PersistentSettings.SignalsViewRatio;

				if ( signalsRowRatio > 0 && signalsRowRatio < 1 )
				{
					double internalsRowRatio = 1 - signalsRowRatio;

					signalsRow.Height = new System.Windows.GridLength( signalsRowRatio, System.Windows.GridUnitType.Star );
					internalsRow.Height = new System.Windows.GridLength( internalsRowRatio, System.Windows.GridUnitType.Star );
				}
			}
		}

		/// <summary>
		/// Mirrors ApplyPersistentSettings: general options always, layout only when the window is
		/// a CUiRBCMainWindow.
		/// </summary>
		public void SynchronizePersistentSettings( TxWindow window )
		{
			if ( PersistentSettings == null )
				return;

			SynchronizePersistentSettings_General();

			CUiRBCMainWindow mainWindow = window as CUiRBCMainWindow;
			if ( mainWindow == null )
				return;

			SynchronizePersistentSettings_MainWindow( mainWindow );
		}

		public void SynchronizePersistentSettings_General()
		{
			// Stores ActualRulesPath, the path in use, not InitialRulesPath, so the next session
			// starts from it.
			PersistentSettings.RulesPath = AutoMatchRulesApp.ActualRulesPath;
			PersistentSettings.AllowPartialLBMatch = AutoMatchRulesApp.AllowPartialLBMatch;
			PersistentSettings.MatchAll = AutoMatchRulesApp.MatchAll;
		}

		public void SynchronizePersistentSettings_MainWindow( CUiRBCMainWindow mw )
		{
			SynchronizePersistentSettings_LBsView( mw );
			SynchronizePersistentSettings_SignalsView( mw );
			SynchronizePersistentSettings_LBsToSignalsRatio( mw );
			SynchronizePersistentSettings_InternalsView( mw );
			SynchronizePersistentSettings_SignalsToInternalsRatio( mw );
		}

		public void SynchronizePersistentSettings_LBsView( CUiRBCMainWindow mw )
		{
			// Captures rendered widths; a column whose ActualWidth is 0 keeps its previously
			// stored width.
			for ( int columnIndex = 0; columnIndex < 5; columnIndex++ )
			{
				CUiRBCPersistentSettings.LBsColumnType columnType = (CUiRBCPersistentSettings.LBsColumnType) columnIndex;
				GridViewColumn viewColumn = mw.GetColumn( columnType );
				CUiRBCPersistentSettings.ColumnInfo columnInfo = PersistentSettings.GetColumnInfo( columnType );

				if ( viewColumn != null && columnInfo != null )
				{
					if ( viewColumn.ActualWidth > 0 )
					{
						columnInfo.Width = viewColumn.ActualWidth;
					}
				}
			}

			// The string form is rebuilt after the loop so it matches the updated column info that
			// gets serialized.
			PersistentSettings.LBsColumnsString = PersistentSettings.CalculateLBsColumnsString();
		}

		public void SynchronizePersistentSettings_SignalsView( CUiRBCMainWindow mw )
		{
			for ( int columnIndex = 0; columnIndex < 4; columnIndex++ )
			{
				CUiRBCPersistentSettings.SignalsColumnType columnType = (CUiRBCPersistentSettings.SignalsColumnType) columnIndex;
				GridViewColumn viewColumn = mw.GetColumn( columnType );
				CUiRBCPersistentSettings.ColumnInfo columnInfo = PersistentSettings.GetColumnInfo( columnType );

				if ( viewColumn != null && columnInfo != null )
				{
					if ( viewColumn.ActualWidth > 0 )
					{
						columnInfo.Width = viewColumn.ActualWidth;
					}
				}
			}

			PersistentSettings.SignalsColumnsString = PersistentSettings.CalculateSignalsColumnsString();
		}

		public void SynchronizePersistentSettings_LBsToSignalsRatio( CUiRBCMainWindow mw )
		{
			ColumnDefinition lbsColumn = mw.GetViewColumnDefinition( CUiRBCMainWindow.ViewColumnType.LBs );
			ColumnDefinition signalsColumn = mw.GetViewColumnDefinition( CUiRBCMainWindow.ViewColumnType.Signals );

			if ( lbsColumn != null && signalsColumn != null )
			{
				// The LB pane's share of the combined rendered width is stored, so 300 and 700
				// pixels give 0.3; a zero total leaves the old ratio.
				double lbsColumnWidth = lbsColumn.ActualWidth;
				double signalsColumnWidth = signalsColumn.ActualWidth;
				double totalWidth = lbsColumnWidth + signalsColumnWidth;

				if ( totalWidth > 0 )
				{
					double lbsColumnRatio = ( ( lbsColumnWidth / totalWidth ));
					PersistentSettings.LBsViewRatio = lbsColumnRatio;
				}
			}
		}

		public void SynchronizePersistentSettings_InternalsView( CUiRBCMainWindow mw )
		{
			for ( int columnIndex = 0; columnIndex < 4; columnIndex++ )
			{
				CUiRBCPersistentSettings.InternalsColumnType columnType = (CUiRBCPersistentSettings.InternalsColumnType) columnIndex;
				GridViewColumn viewColumn = mw.GetColumn( columnType );
				CUiRBCPersistentSettings.ColumnInfo columnInfo = PersistentSettings.GetColumnInfo( columnType );

				if ( viewColumn != null && columnInfo != null )
				{
					if ( viewColumn.ActualWidth > 0 )
					{
						columnInfo.Width = viewColumn.ActualWidth;
					}
				}
			}

			PersistentSettings.InternalsColumnsString = PersistentSettings.CalculateInternalsColumnsString();
		}

		public void SynchronizePersistentSettings_SignalsToInternalsRatio( CUiRBCMainWindow mw )
		{
			RowDefinition signalsRow = mw.GetSignalsViewRowDefinition( CUiRBCMainWindow.SignalsViewRowType.Signals );
			RowDefinition internalsRow = mw.GetSignalsViewRowDefinition( CUiRBCMainWindow.SignalsViewRowType.Internals );

			if ( signalsRow != null && internalsRow != null )
			{
				// The signals row's share of the combined rendered height is stored only when the
				// internals row has a non-zero height. For example, 240 and 160 give 0.6.
				double signalsRowHeight = signalsRow.ActualHeight;
				double internalsRowHeight = internalsRow.ActualHeight;

				if ( internalsRowHeight > 0 )
				{
					double totalHeight = signalsRowHeight + internalsRowHeight;

					if ( totalHeight > 0 )
					{
						double signalsViewRatio = ( ( signalsRowHeight / totalHeight ));
						PersistentSettings.SignalsViewRatio = signalsViewRatio;
					}
				}
			}
		}

		/// <summary>
		/// Nesting depth of BeginFilter/EndFilter; while it is above zero, Filter returns without
		/// touching the views.
		/// </summary>
		private int _updateFilterCounter;

		private void BeginFilter()
		{
			// Only the outermost call starts the wait cursor. Begin, Begin, End, End moves the
			// counter 0, 1, 2, 1, 0, and only the last End runs Filter and ends the cursor.
			if ( _updateFilterCounter == 0 )
			{
				CApRBCUtils.StartWaitCursor();
			}

			++_updateFilterCounter;
		}

		private void EndFilter()
		{
			// An End with no matching Begin is ignored, because the counter never goes below zero.
			if ( _updateFilterCounter > 0 )
			{
				--_updateFilterCounter;

				if ( _updateFilterCounter == 0 )
				{
					Filter();
					CApRBCUtils.EndWaitCursor();
				}
			}
		}

		private void Filter()
		{
			if ( _updateFilterCounter > 0 )
				return;

			// Assigning a new predicate makes the WPF view re-evaluate its items; the counts are
			// notified afterwards so they read the new visible totals.
			FilterSignals();
			FilterInternals();
			NotifyConnectionsCount();
		}

		private void FilterSignals()
		{
			ICollectionView filteredView = CollectionViewSource.GetDefaultView( Signals );

			if ( filteredView == null )
				return;

			// The active states are captured now, so the predicate keeps using them until the next
			// Filter call; any filter change must be followed by Filter to take effect.
			bool active_matchFilter = MatchesOnlyFilter_IsActive;
			bool active_nameFilter = NameFilter_IsActive;
			bool active_resourceFilter = ResourceFilter_IsActive;
			bool active_ioFilter = IOFilter_IsActive;

			filteredView.Filter = item =>
            {
				// An item passes only if every active filter accepts it; a null verdict counts as
				// a rejection while its filter is active.
				ConnectionFilterInfo filterInfo = ( item as CApSignalModel ).FilterInfo;

				if ( active_matchFilter )
				{
					if ( !filterInfo.IsMatchedToLB )
						return false;
				}

				if ( active_nameFilter )
				{
					if ( !filterInfo.MatchesName.HasValue ||
						 !filterInfo.MatchesName.Value )
						return false;
				}

				if ( active_resourceFilter )
				{
					if ( !filterInfo.MatchesResource.HasValue ||
						 !filterInfo.MatchesResource.Value )
						return false;
				}

				if ( active_ioFilter )
				{
					if ( !filterInfo.MatchesIO.HasValue ||
						 !filterInfo.MatchesIO.Value )
						return false;
				}

				return true;
            };
		}

		private void FilterInternals()
		{
			ICollectionView filteredView = CollectionViewSource.GetDefaultView( Internals );

			if ( filteredView == null )
				return;

			bool active_matchFilter = MatchesOnlyFilter_IsActive;
			bool active_nameFilter = NameFilter_IsActive;
			bool active_resourceFilter = ResourceFilter_IsActive;
			bool active_ioFilter = IOFilter_IsActive;

			filteredView.Filter = item =>
            {
				// Same predicate scheme for internal pins, reading each pin's FilterInfo.
				ConnectionFilterInfo filterInfo = ( item as CApLBInternalPinModel ).FilterInfo;

				if ( active_matchFilter )
				{
					if ( !filterInfo.IsMatchedToLB )
						return false;
				}

				if ( active_nameFilter )
				{
					if ( !filterInfo.MatchesName.HasValue ||
						 !filterInfo.MatchesName.Value )
						return false;
				}

				if ( active_resourceFilter )
				{
					if ( !filterInfo.MatchesResource.HasValue ||
						 !filterInfo.MatchesResource.Value )
						return false;
				}

				if ( active_ioFilter )
				{
					if ( !filterInfo.MatchesIO.HasValue ||
						 !filterInfo.MatchesIO.Value )
						return false;
				}

				return true;
            };
		}

		/// <summary>
		/// Setting a different mode recomputes or clears the match lists at once. Setting the same
		/// mode does nothing, which is why the Show commands call ApplyMatchesOnlyFilter directly
		/// in that case.
		/// </summary>
		public ShowMatchesOnlyType MatchesOnlyFilter
		{
			get
			{
				return _matchesOnlyFilter;
			}
			set
			{
				if ( _matchesOnlyFilter != value )
				{
					_matchesOnlyFilter = value;
					NotifyPropertyChanged( "MatchesOnlyFilter" );

					UpdateMatchesOnlyFilter();
				}
			}
		}
		private ShowMatchesOnlyType _matchesOnlyFilter;

		/// <summary>
		/// Disabling while SelectedLBs mode is chosen drops the mode to None, which clears the
		/// match lists through the MatchesOnlyFilter setter.
		/// </summary>
		public bool MatchesOnlyFilter_IsEnabledToSelectedLBs
		{
			get
			{
				return _matchedOnlyFilter_isEnabledToSelectedLBs;
			}
			set
			{
				if ( _matchedOnlyFilter_isEnabledToSelectedLBs != value )
				{
					_matchedOnlyFilter_isEnabledToSelectedLBs = value;
					NotifyPropertyChanged( "MatchesOnlyFilter_IsEnabledToSelectedLBs" );

					if ( !_matchedOnlyFilter_isEnabledToSelectedLBs &&
						 MatchesOnlyFilter == ShowMatchesOnlyType.SelectedLBs )
					{
						MatchesOnlyFilter = ShowMatchesOnlyType.None;
					}
				}
			}
		}
		private bool _matchedOnlyFilter_isEnabledToSelectedLBs;

		/// <summary>
		/// Same rule for AllLBs mode: disabling while that mode is chosen falls back to None.
		/// </summary>
		public bool MatchesOnlyFilter_IsEnabledToAllLBs
		{
			get
			{
				return _matchedOnlyFilter_isEnabledToAllLBs;
			}
			set
			{
				if ( _matchedOnlyFilter_isEnabledToAllLBs != value )
				{
					_matchedOnlyFilter_isEnabledToAllLBs = value;
					NotifyPropertyChanged( "MatchesOnlyFilter_IsEnabledToAllLBs" );

					if ( !_matchedOnlyFilter_isEnabledToAllLBs &&
						 MatchesOnlyFilter == ShowMatchesOnlyType.AllLBs )
					{
						MatchesOnlyFilter = ShowMatchesOnlyType.None;
					}
				}
			}
		}
		private bool _matchedOnlyFilter_isEnabledToAllLBs;

		public bool MatchesOnlyFilter_IsActive
		{
			get
			{
				return ( MatchesOnlyFilter != ShowMatchesOnlyType.None );
			}
		}

		/// <summary>
		/// Enablement of the two modes follows the Show commands' can-execute, which needs LBs (or
		/// a selection) plus at least one signal or internal pin.
		/// </summary>
		private void UpdateState_MatchesOnlyFilter()
		{
			MatchesOnlyFilter_IsEnabledToSelectedLBs = ShowMatchesToSelectedLBsCommand.CanExecute( null );
			MatchesOnlyFilter_IsEnabledToAllLBs = ShowMatchesToAllLBsCommand.CanExecute( null );
		}

		/// <summary>
		/// Refreshes enablement first. If SelectedLBs mode is still chosen and enabled, matches are
		/// recomputed for the current selection.
		/// </summary>
		public void UpdateMatchesOnlyFilter_OnSelectedLBCollectionChanged()
		{
			UpdateState_MatchesOnlyFilter();

			if ( MatchesOnlyFilter_IsEnabledToSelectedLBs &&
				 MatchesOnlyFilter == ShowMatchesOnlyType.SelectedLBs )
			{
				ShowMatchesToSelectedLBsCommand.Execute( null );
			}
		}

		private void UpdateMatchesOnlyFilter()
		{
			// Active modes recompute the match lists; None clears them.
			if ( MatchesOnlyFilter_IsActive )
			{
				ApplyMatchesOnlyFilter( MatchesOnlyFilter );
			}
			else
			{
				UnfilterMatchesOnly();
			}
		}

		private void ApplyMatchesOnlyFilter( ShowMatchesOnlyType scenario )
		{
			// None leaves lbsToFilter null, and an empty selection or LB list also ends in
			// UnfilterMatchesOnly, so an empty scope clears all match lists.
			IEnumerable<CApLBModel> lbsToFilter = null;

			switch ( scenario )
			{
				case ShowMatchesOnlyType.SelectedLBs:
					lbsToFilter = SelectedLBs;
					break;
				case ShowMatchesOnlyType.AllLBs:
					lbsToFilter = LBs;
					break;
			}

			if ( lbsToFilter != null && lbsToFilter.Count() > 0 )
			{
				FilterMatchesOnly( lbsToFilter );
			}
			else
			{
				UnfilterMatchesOnly();
			}
		}

		/// <summary>
		/// Computes the signal and internal match lists for the given LBs, then refreshes the views
		/// once under a wait cursor; a null or empty LB set clears the matches instead.
		/// </summary>
		private void FilterMatchesOnly( IEnumerable<CApLBModel> lbs )
		{
			if ( lbs == null || lbs.Count() == 0 )
			{
				UnfilterMatchesOnly();
			}
			else
			{
				CApRBCUtils.StartWaitCursor();

				FilterMatchesOnlySignals( lbs );
				FilterMatchesOnlyInternals( lbs );

				Filter();
				CApRBCUtils.EndWaitCursor();
			}
		}

		/// <summary>
		/// The algorithm maps each matched signal to its LBs. All previous signal matches are
		/// cleared before the new lists are assigned, so a signal absent from the map ends with
		/// MatchedLBs null. Nothing is cleared when no signals exist.
		/// </summary>
		private void FilterMatchesOnlySignals( IEnumerable<CApLBModel> lbs )
		{
			ObservableCollection<CApSignalModel> signals = SignalsApp.GetAllSignals();

			if ( signals != null && signals.Count > 0 )
			{
				CApMatchRulesAlgorithm matchAlgorithm = new CApMatchRulesAlgorithm( lbs,
																					signals,
																					AutoMatchRulesApp,
																					UseLBMatchRulesInfoCache );

				Dictionary<CApSignalModel, List<CApLBModel>> matchedSignalsToLBs = matchAlgorithm.CalculateMatchedSignalsToLBs();

				GC.KeepAlive( matchAlgorithm );

				// From here on, algorithms built by this view model get the cache flag set.
				UseLBMatchRulesInfoCache = true;
				ClearFilteredSignalMatches();

				foreach (KeyValuePair<CApSignalModel, List<CApLBModel>> pair in matchedSignalsToLBs)
				{
					CApSignalModel signal = pair.Key;
					List<CApLBModel> matchedLBs = pair.Value;

					signal.FilterInfo.MatchedLBs = matchedLBs;
				}
			}
		}

		/// <summary>
		/// Uses CanConnectToLB rather than the rules algorithm; old internal matches are cleared
		/// before the new lists are assigned.
		/// </summary>
		private void FilterMatchesOnlyInternals( IEnumerable<CApLBModel> lbs )
		{
			ObservableCollection<CApLBInternalPinModel> internals = InternalsApp.GetAllInternals();

			if ( internals != null && internals.Count > 0 )
			{
				Dictionary<CApLBInternalPinModel, List<CApLBModel>> matchedInternalsToLBs = CalculateMatchedInternalsToLBs( lbs );

				ClearFilteredInternalMatches();

				foreach ( KeyValuePair<CApLBInternalPinModel, List<CApLBModel>> pair in matchedInternalsToLBs )
				{
					CApLBInternalPinModel internalPin = pair.Key;
					List<CApLBModel> matchedLBs = pair.Value;

					internalPin.FilterInfo.MatchedLBs = matchedLBs;
				}
			}
		}

		/// <summary>
		/// Pairs every internal pin with every LB it can connect to. A pin connectable to LB1 and
		/// LB3 maps to [LB1, LB3] in the order of lbs, and a pin connectable to none is absent.
		/// Costs pins times LBs calls to CanConnectToLB.
		/// </summary>
		public Dictionary<CApLBInternalPinModel, List<CApLBModel>> CalculateMatchedInternalsToLBs( IEnumerable<CApLBModel> lbs )
		{
			Dictionary<CApLBInternalPinModel, List<CApLBModel>> result = new Dictionary<CApLBInternalPinModel, List<CApLBModel>>();
			ObservableCollection<CApLBInternalPinModel> internals = InternalsApp.GetAllInternals();

			if ( internals != null && internals.Count > 0 )
			{
				foreach ( CApLBInternalPinModel internalPin in internals )
				{
					foreach ( CApLBModel lb in lbs )
					{
						if ( internalPin.CanConnectToLB( lb ) )
						{
							if ( !result.ContainsKey( internalPin ) )
							{
								result.Add( internalPin, new List<CApLBModel>( 1 ) );
							}

							result[ internalPin ].Add( lb );
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Clears the match lists on every signal and internal pin, then refreshes the views under
		/// a wait cursor.
		/// </summary>
		private void UnfilterMatchesOnly()
		{
			CApRBCUtils.StartWaitCursor();

			ClearFilteredSignalMatches();
			ClearFilteredInternalMatches();

			Filter();
			CApRBCUtils.EndWaitCursor();
		}

		private void ClearFilteredSignalMatches()
		{
			if ( Signals == null )
				return;

			foreach ( CApSignalModel signalModel in Signals )
			{
				signalModel.FilterInfo.MatchedLBs = null;
			}
		}

		private void ClearFilteredInternalMatches()
		{
			if ( Internals == null )
				return;

			foreach ( CApLBInternalPinModel internalModel in Internals )
			{
				internalModel.FilterInfo.MatchedLBs = null;
			}
		}

		/// <summary>
		/// Both clear calls always run; the result is true when either one removed the LB from at
		/// least one match list.
		/// </summary>
		private bool ClearFilteredMatches( CApLBModel lb )
		{
			bool result = false;

			if ( ClearFilteredSignalMatches( lb ) )
			{
				result = true;
			}

			if ( ClearFilteredInternalMatches( lb ) )
			{
				result = true;
			}

			return result;
		}

		/// <summary>
		/// Returns true if RemoveMatchedToLB reports a removal for any signal; the loop goes on
		/// past the first hit so every signal is cleaned.
		/// </summary>
		private bool ClearFilteredSignalMatches( CApLBModel lb )
		{
			bool result = false;

			if ( Signals == null )
				return result;

			foreach ( CApSignalModel signalModel in Signals )
			{
				if ( signalModel.FilterInfo.RemoveMatchedToLB( lb ) )
				{
					result = true;
				}
			}

			return result;
		}

		private bool ClearFilteredInternalMatches( CApLBModel lb )
		{
			// Same as the signal variant, over the internal pins.
			bool result = false;

			if ( Internals == null )
				return result;

			foreach ( CApLBInternalPinModel internalModel in Internals )
			{
				if ( internalModel.FilterInfo.RemoveMatchedToLB( lb ) )
				{
					result = true;
				}
			}

			return result;
		}

		public CApRBCommand ShowMatchesToAllLBsCommand
		{
			get
			{
				if ( _showMatchesToAllLBsCommand == null )
				{
					_showMatchesToAllLBsCommand = new CApRBCommand( () => ShowMatchesToAllLBs(),
																	() => CanShowMatchesToAllLBs() );
				}

				return _showMatchesToAllLBsCommand;
			}
		}
		private CApRBCommand _showMatchesToAllLBsCommand;

		/// <summary>
		/// A new mode goes through the setter. When AllLBs is already chosen the setter would not
		/// fire, so the filter is recomputed directly, for example after a rematch.
		/// </summary>
		public void ShowMatchesToAllLBs()
		{
			if ( MatchesOnlyFilter != ShowMatchesOnlyType.AllLBs )
			{
				MatchesOnlyFilter = ShowMatchesOnlyType.AllLBs;
			}
			else
			{
				ApplyMatchesOnlyFilter( ShowMatchesOnlyType.AllLBs );
			}
		}

		/// <summary>
		/// Needs at least one LB and at least one signal or internal pin, since the match lists
		/// cover both.
		/// </summary>
		private bool CanShowMatchesToAllLBs()
		{
			return ( LBs != null && LBs.Count > 0 &&
					 ( ( Signals != null && Signals.Count > 0 )
					   ||
					   ( Internals != null && Internals.Count > 0 ) ) );
		}

		public CApRBCommand ShowMatchesToSelectedLBsCommand
		{
			get
			{
				if ( _showMatchesToSelectedLBsCommand == null )
				{
					_showMatchesToSelectedLBsCommand = new CApRBCommand( () => ShowMatchesToSelectedLBs(),
																	     () => CanShowMatchesToSelectedLBs() );
				}

				return _showMatchesToSelectedLBsCommand;
			}
		}
		private CApRBCommand _showMatchesToSelectedLBsCommand;

		/// <summary>
		/// Same as ShowMatchesToAllLBs for the selection: a mode change goes through the setter, a
		/// repeat recomputes directly.
		/// </summary>
		public void ShowMatchesToSelectedLBs()
		{
			if ( MatchesOnlyFilter != ShowMatchesOnlyType.SelectedLBs )
			{
				MatchesOnlyFilter = ShowMatchesOnlyType.SelectedLBs;
			}
			else
			{
				ApplyMatchesOnlyFilter( ShowMatchesOnlyType.SelectedLBs );
			}
		}

		private bool CanShowMatchesToSelectedLBs()
		{
			// Needs a non-empty selection and at least one signal or internal pin.
			return ( SelectedLBs != null && SelectedLBs.Count > 0 &&
					 ( ( Signals != null && Signals.Count > 0 )
					   ||
					   ( Internals != null && Internals.Count > 0 ) ) );
		}

		public string NameFilter
		{
			get
			{
				return _nameFilter;
			}
			set
			{
				// The pattern is rebuilt before the change is announced and applied, so
				// UpdateNameFilter tests names against the new pattern.
				if ( _nameFilter != value )
				{
					_nameFilter = value;
					BuildNameFilterRegEx();
					NotifyPropertyChanged( "NameFilter" );

					UpdateNameFilter();
				}
			}
		}
		private string _nameFilter = String.Empty;
		private Regex _nameFilterRegEx;

		/// <summary>
		/// Disabling clears the text, which through the NameFilter setter removes all name verdicts
		/// and refreshes the views.
		/// </summary>
		public bool NameFilter_IsEnabled
		{
			get
			{
				return _nameFilter_isEnabled;
			}
			set
			{
				if ( _nameFilter_isEnabled != value )
				{
					_nameFilter_isEnabled = value;
					NotifyPropertyChanged( "NameFilter_IsEnabled" );

					if ( !_nameFilter_isEnabled )
					{
						NameFilter = String.Empty;
					}
				}
			}
		}
		private bool _nameFilter_isEnabled = true;

		public bool NameFilter_IsActive
		{
			get
			{
				return !String.IsNullOrEmpty( NameFilter );
			}
		}

		/// <summary>
		/// Enabled while there is anything to filter; it is recomputed on every Signals change and
		/// at construction, not on Internals changes.
		/// </summary>
		private void UpdateState_NameFilter()
		{
			NameFilter_IsEnabled = ( ( Signals != null && Signals.Count > 0 )
									 ||
									 ( Internals != null && Internals.Count > 0 ) );
		}

		/// <summary>
		/// Turns the wildcard text into an anchored, case-insensitive pattern that matches anywhere
		/// in the name. A leading * is added if missing, Regex.Escape protects every other
		/// character, then \* becomes .* and \? becomes a single dot.
		/// </summary>
		private void BuildNameFilterRegEx()
		{
			string regex = _nameFilter.Trim();
			if ( String.IsNullOrEmpty( regex ) )
			{
				_nameFilterRegEx = null;
				return;
			}

			if ( !regex.StartsWith( "*" ) )
			{
				regex = '*' + regex;
			}

			// Example: "ab?c" becomes "*ab?c", escapes to "\*ab\?c" and ends as "^.*ab.c.*$",
			// which matches "XAbZc1".
			string finalRegEx = @"^" + Regex.Escape( regex ).Replace( @"\*", ".*" ).Replace( @"\?", "." ) + ".*$";
			_nameFilterRegEx = new Regex( finalRegEx, RegexOptions.IgnoreCase );
		}

		private void UpdateNameFilter()
		{
			if ( NameFilter_IsActive )
			{
				ApplyNameFilter();
			}
			else
			{
				UnfilterName();
			}
		}

		private void ApplyNameFilter()
		{
			CApRBCUtils.StartWaitCursor();

			ApplySignalsNameFilter( Signals );
			ApplyInternalsNameFilter( Internals );

			Filter();

			CApRBCUtils.EndWaitCursor();
		}

		/// <summary>
		/// Builds the pattern lazily when it is missing and trims the name before matching; with no
		/// pattern every name fails.
		/// </summary>
		private bool IsMatchingName( string name )
		{
			if ( _nameFilterRegEx == null )
			{
				BuildNameFilterRegEx();
			}

			return ( _nameFilterRegEx != null && _nameFilterRegEx.IsMatch( name.Trim() ) );
		}

		/// <summary>
		/// Name verdicts on all signals are cleared before those for the given signals are
		/// computed, so signals outside the argument end with null.
		/// </summary>
		private void ApplySignalsNameFilter( IEnumerable<CApSignalModel> signals )
		{
			if ( signals == null )
				return;

			ClearFilteredSignals_ByName();
			CalculateSignalsMatchesName( signals );
		}

		/// <summary>
		/// Writes a true or false verdict per signal; PerformActionsOnSignalsChanged also calls it
		/// on created and renamed signals alone, leaving other verdicts untouched.
		/// </summary>
		private void CalculateSignalsMatchesName( IEnumerable<CApSignalModel> signals )
		{
			if ( signals == null )
				return;

			foreach ( CApSignalModel signalModel in signals )
			{
				signalModel.FilterInfo.MatchesName = IsMatchingName( signalModel.Name );
			}
		}

		private void ApplyInternalsNameFilter( IEnumerable<CApLBInternalPinModel> internals )
		{
			if ( internals == null )
				return;

			ClearFilteredInternals_ByName();
			CalculateInternalsMatchesName( internals );
		}

		private void CalculateInternalsMatchesName( IEnumerable<CApLBInternalPinModel> internals )
		{
			if ( internals == null )
				return;

			foreach ( CApLBInternalPinModel internalModel in internals )
			{
				internalModel.FilterInfo.MatchesName = IsMatchingName( internalModel.Name );
			}
		}

		/// <summary>
		/// Clears every name verdict on both lists and refreshes the views under a wait cursor.
		/// </summary>
		private void UnfilterName()
		{
			CApRBCUtils.StartWaitCursor();

			ClearFilteredSignals_ByName();
			ClearFilteredInternals_ByName();

			Filter();
			CApRBCUtils.EndWaitCursor();
		}

		private void ClearFilteredSignals_ByName()
		{
			if ( Signals == null )
				return;

			foreach ( CApSignalModel signalModel in Signals )
			{
				signalModel.FilterInfo.MatchesName = null;
			}
		}

		private void ClearFilteredInternals_ByName()
		{
			if ( Internals == null )
				return;

			foreach ( CApLBInternalPinModel internalModel in Internals )
			{
				internalModel.FilterInfo.MatchesName = null;
			}
		}

		public ITxObject ResourceFilterObject
		{
			get
			{
				return _resourceFilterObject;
			}
			set
			{
				// Choosing a different object recomputes resource verdicts and refreshes the
				// views; null deactivates the filter and clears them.
				if ( _resourceFilterObject != value )
				{
					_resourceFilterObject = value;
					NotifyPropertyChanged( "ResourceFilterObject" );

					UpdateResourceFilter();
				}
			}
		}
		private ITxObject _resourceFilterObject = null;

		public bool ResourceFilter_IsEnabled
		{
			get
			{
				return _resourceFilter_isEnabled;
			}
			set
			{
				if ( _resourceFilter_isEnabled != value )
				{
					_resourceFilter_isEnabled = value;
					NotifyPropertyChanged( "ResourceFilter_IsEnabled" );

					// Disabling clears the chosen object, which removes the resource verdicts
					// through the ResourceFilterObject setter.
					if ( !_resourceFilter_isEnabled )
					{
						ResourceFilterObject = null;
					}
				}
			}
		}
		private bool _resourceFilter_isEnabled = true;

		public bool ResourceFilter_IsActive
		{
			get
			{
				return ( ResourceFilterObject != null );
			}
		}

		private void UpdateState_ResourceFilter()
		{
			// Enabled while any signal or internal pin exists; an empty Signals and Internals pair
			// disables and resets it.
			ResourceFilter_IsEnabled = ( ( Signals != null && Signals.Count > 0 )
										||
										( Internals != null && Internals.Count > 0 ) );
		}

		private void UpdateResourceFilter()
		{
			if ( ResourceFilter_IsActive )
			{
				ApplyResourceFilter();
			}
			else
			{
				UnfilterResource();
			}
		}

		private void ApplyResourceFilter()
		{
			CApRBCUtils.StartWaitCursor();

			ApplySignalsResourceFilter( Signals );
			ApplyInternalsResourceFilter( Internals );			

			Filter();

			CApRBCUtils.EndWaitCursor();
		}

		/// <summary>
		/// Verdicts on all signals are cleared before the given ones are computed;
		/// ConnectMatchedSignals calls this alone to refresh signal verdicts.
		/// </summary>
		private void ApplySignalsResourceFilter( IEnumerable<CApSignalModel> signals )
		{
			if ( signals == null )
				return;

			ClearFilteredSignals_ByResource();
			CalculateSignalsMatchesResource( signals );
		}

		private bool IsMatchingResource( CApSignalModel signalModel )
		{
			// A signal passes when the chosen object is among its Resources.
			if ( signalModel.Resources.Contains( ResourceFilterObject ) )
				return true;
			
			return false;
		}

		private void CalculateSignalsMatchesResource( IEnumerable<CApSignalModel> signals )
		{
			if ( signals == null )
				return;

			foreach ( CApSignalModel signalModel in signals )
			{
				signalModel.FilterInfo.MatchesResource = IsMatchingResource( signalModel );
			}
		}

		private void ApplyInternalsResourceFilter( IEnumerable<CApLBInternalPinModel> internals )
		{
			if ( internals == null )
				return;

			ClearFilteredInternals_ByResource();
			CalculateInternalsMatchesResource( internals );
		}

		private bool IsMatchingResource( CApLBInternalPinModel internalPin )
		{
			// An internal pin has one Resource, compared with == against the chosen object.
			if ( ResourceFilterObject == internalPin.Resource )
				return true;

			return false;
		}

		private void CalculateInternalsMatchesResource( IEnumerable<CApLBInternalPinModel> internals )
		{
			if ( internals == null )
				return;

			foreach ( CApLBInternalPinModel internalModel in internals )
			{
				internalModel.FilterInfo.MatchesResource = IsMatchingResource( internalModel );
			}
		}

		private void UnfilterResource()
		{
			CApRBCUtils.StartWaitCursor();

			ClearFilteredSignals_ByResource();
			ClearFilteredInternals_ByResource();

			Filter();
			CApRBCUtils.EndWaitCursor();
		}

		private void ClearFilteredSignals_ByResource()
		{
			if ( Signals == null )
				return;

			foreach ( CApSignalModel signalModel in Signals )
			{
				signalModel.FilterInfo.MatchesResource = null;
			}
		}

		private void ClearFilteredInternals_ByResource()
		{
			if ( Internals == null )
				return;

			foreach ( CApLBInternalPinModel internalModel in Internals )
			{
				internalModel.FilterInfo.MatchesResource = null;
			}
		}

		private void InitIOFilterItems()
		{
			// Builds three key and display-text pairs in a fixed order: All, Input, Output. The
			// keys drive the filter logic; the display texts come from the string table.
			_ioFilterItems = new List<KeyValuePair<String, String>>( 3 );
			_ioFilterItems.Add( new KeyValuePair<String, String>( FilterIOKey_All, StringTable.FilterIOAllSignals ) );
			_ioFilterItems.Add( new KeyValuePair<String, String>( FilterIOKey_Input, StringTable.FilterIOInputSignals ) );
			_ioFilterItems.Add( new KeyValuePair<String, String>( FilterIOKey_Output, StringTable.FilterIOOutputSignals ) );
		}

		public string IOFilter
		{
			get
			{
				return _ioFilter;
			}
			set
			{
				if ( _ioFilter != value )
				{
					// A new key recomputes the I/O verdicts and refreshes, or clears them when the
					// key is All.
					_ioFilter = value;
					NotifyPropertyChanged( "IOFilter" );

					UpdateIOFilter();
				}
			}
		}
		/// <summary>
		/// IOFilter holds one of these keys; All means the filter is inactive.
		/// </summary>
		private const string FilterIOKey_All = "All";
		private const string FilterIOKey_Input = "Input";
		private const string FilterIOKey_Output = "Output";
		private string _ioFilter = FilterIOKey_All;

		public IList<KeyValuePair<String, String>> IOFilter_Items
		{
			get
			{
				if ( _ioFilterItems == null )
				{
					InitIOFilterItems();
				}

				return _ioFilterItems;
			}
		}
		private IList<KeyValuePair<string, string>> _ioFilterItems;

		public bool IOFilter_IsEnabled
		{
			get
			{
				return _ioFilter_isEnabled;
			}
			set
			{
				if ( _ioFilter_isEnabled != value )
				{
					_ioFilter_isEnabled = value;
					NotifyPropertyChanged( "IOFilter_IsEnabled" );

					// Disabling resets the choice to All, which clears the I/O verdicts through
					// the IOFilter setter.
					if ( !_ioFilter_isEnabled )
					{
						IOFilter = FilterIOKey_All;
					}
				}
			}
		}
		private bool _ioFilter_isEnabled = true;

		public bool IOFilter_IsActive
		{
			get
			{
				return ( IOFilter != FilterIOKey_All );
			}
		}

		private void UpdateState_IOFilter()
		{
			IOFilter_IsEnabled = ( ( Signals != null && Signals.Count > 0 )
								   ||
								   ( Internals != null && Internals.Count > 0 ) );
		}

		private void UpdateIOFilter()
		{
			if ( IOFilter_IsActive )
			{
				ApplyIOFilter();
			}
			else
			{
				UnfilterIO();
			}
		}

		private void ApplyIOFilter()
		{
			CApRBCUtils.StartWaitCursor();

			ApplySignalsIOFilter( Signals );
			ApplyInternalsIOFilter( Internals );

			Filter();

			CApRBCUtils.EndWaitCursor();
		}

		private void ApplySignalsIOFilter( IEnumerable<CApSignalModel> signals )
		{
			if ( signals == null )
				return;

			ClearFilteredSignals_ByIO();
			CalculateSignalsMatchesIO( signals );
		}

		private bool IsMatchingIO( CApSignalModel signalModel )
		{
			// The Input and Output keys compare the signal's type; any other key, including All,
			// accepts the signal.
			switch ( _ioFilter )
			{
				case FilterIOKey_Input:
					return ( signalModel.Type == SignalType.Input );
				case FilterIOKey_Output:
					return ( signalModel.Type == SignalType.Output );
			}

			return true;
		}

		private void CalculateSignalsMatchesIO( IEnumerable<CApSignalModel> signals )
		{
			if ( signals == null )
				return;

			foreach ( CApSignalModel signalModel in signals )
			{
				signalModel.FilterInfo.MatchesIO = IsMatchingIO( signalModel );
			}
		}

		private void ApplyInternalsIOFilter( IEnumerable<CApLBInternalPinModel> internals )
		{
			if ( internals == null )
				return;

			ClearFilteredInternals_ByIO();
			CalculateInternalsMatchesIO( internals );
		}

		private bool IsMatchingIO( CApLBInternalPinModel internalPin )
		{
			// Internal pins get their direction from their subclass: entries count as input, exits
			// as output.
			switch ( _ioFilter )
			{
				case FilterIOKey_Input:
					return ( internalPin is CApLBInternalEntryModel );
				case FilterIOKey_Output:
					return ( internalPin is CApLBInternalExitModel );
			}

			return true;
		}

		private void CalculateInternalsMatchesIO( IEnumerable<CApLBInternalPinModel> internals )
		{
			if ( internals == null )
				return;

			foreach ( CApLBInternalPinModel internalModel in internals )
			{
				internalModel.FilterInfo.MatchesIO = IsMatchingIO( internalModel );
			}
		}

		/// <summary>
		/// Clears every I/O verdict on both lists and refreshes the views under a wait cursor.
		/// </summary>
		private void UnfilterIO()
		{
			CApRBCUtils.StartWaitCursor();

			ClearFilteredSignals_ByIO();
			ClearFilteredInternals_ByIO();

			Filter();
			CApRBCUtils.EndWaitCursor();
		}

		private void ClearFilteredSignals_ByIO()
		{
			if ( Signals == null )
				return;

			foreach ( CApSignalModel signalModel in Signals )
			{
				signalModel.FilterInfo.MatchesIO = null;
			}
		}

		private void ClearFilteredInternals_ByIO()
		{
			if ( Internals == null )
				return;

			foreach ( CApLBInternalPinModel internalModel in Internals )
			{
				internalModel.FilterInfo.MatchesIO = null;
			}
		}

		/// <summary>
		/// Returns true with no prompt for an empty list. Otherwise it asks the user: on Yes it
		/// opens every listed component and returns true, on No it opens nothing and returns false.
		/// </summary>
		public bool ProcessLBEquipmentsForModeling( IEnumerable<ITxPlcLogicResource> lbsForModeling, LBModificationType modificationType )
		{
			if ( lbsForModeling.Count() == 0 )
			{
				return true;
			}
			else if ( AskToOpenLBEquipmentsForModeling( lbsForModeling, modificationType ) )
			{
				OpenLBEquipmentsForModeling( lbsForModeling );

				return true;
			}

			return false;
		}
 
		public enum LBModificationType
		{
			ConnectInternals,
			DisconnectInternals,
		};

		/// <summary>
		/// None is the default value of the backing field, so the matches-only filter starts
		/// inactive.
		/// </summary>
		public enum ShowMatchesOnlyType
		{
			None,
			SelectedLBs,
			AllLBs,
		};

		/// <summary>
		/// One component gives a message naming it. Several give their names joined by ", " and
		/// ended with a full stop, such as "LB_A, LB_B.". The modification type picks the connect
		/// or disconnect wording. If no message was built, the method returns true without asking.
		/// </summary>
		private bool AskToOpenLBEquipmentsForModeling( IEnumerable<ITxPlcLogicResource> lbsForModeling, LBModificationType modificationType )
		{
			string modelComponentsMessage = null;
			int components_count = lbsForModeling.Count();
			string messageFormat_wishToSetComponentsToModeling;

			if ( components_count == 1 )
			{
				string componentName = lbsForModeling.First().Name;
				messageFormat_wishToSetComponentsToModeling = StringTable.MsgWishToSetComponentToModeling;

				switch ( modificationType )
				{
					case LBModificationType.ConnectInternals:
						modelComponentsMessage = String.Format( StringTable.MsgModelingComponentToConnectInternals + Environment.NewLine +
																Environment.NewLine + messageFormat_wishToSetComponentsToModeling,
																componentName );
						break;

					case LBModificationType.DisconnectInternals:
						modelComponentsMessage = String.Format( StringTable.MsgModelingComponentToDisconnectInternals + Environment.NewLine +
																Environment.NewLine + messageFormat_wishToSetComponentsToModeling,
																componentName );
						break;
				}
			}
			else
			{
				StringBuilder sb = new StringBuilder();
				messageFormat_wishToSetComponentsToModeling = StringTable.MsgWishToSetComponentsToModeling;

				foreach ( ITxPlcLogicResource lbForModeling in lbsForModeling )
				{
					if ( sb.Length > 0 )
					{
						sb.Append( ", " );
					}

					sb.Append( lbForModeling.Name );
				}

				switch ( modificationType )
				{
					case LBModificationType.ConnectInternals:
						modelComponentsMessage = String.Format( StringTable.MsgModelingComponentsToConnectInternals + Environment.NewLine +
																"{0}." + Environment.NewLine + Environment.NewLine +
																messageFormat_wishToSetComponentsToModeling,
																sb );
						break;

					case LBModificationType.DisconnectInternals:
						modelComponentsMessage = String.Format( StringTable.MsgModelingComponentsToDisconnectInternals + Environment.NewLine +
																"{0}." + Environment.NewLine + Environment.NewLine +
																messageFormat_wishToSetComponentsToModeling,
																sb );
						break;
				}
			}

			if ( !String.IsNullOrEmpty( modelComponentsMessage ) )
			{
				DialogResult result = MessageUtils.ShowModal( modelComponentsMessage,
															  StringTable.CommandName,
															  MessageBoxButtons.YesNo,
															  MessageBoxIcon.Question );
				// Only an explicit Yes allows opening; No returns false.
				return ( result == DialogResult.Yes );
			}

			return true;
		}

		/// <summary>
		/// Opens each component in turn under a single wait cursor.
		/// </summary>
		private void OpenLBEquipmentsForModeling( IEnumerable<ITxPlcLogicResource> lbsForModeling )
		{
			CApRBCUtils.StartWaitCursor();

			foreach (ITxPlcLogicResource lbForModeling in lbsForModeling)
			{
				CApRBCUtils.OpenLBForModeling( lbForModeling );
			}
			
			CApRBCUtils.EndWaitCursor();
		}
	}
}
