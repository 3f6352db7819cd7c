/*
 * Keeps one conveyor's jog state ready for binding in the jog window: current position, zero
 * point, jog limits, auto-limit flags and window title. Changes go out through the extension
 * wrapper or through SetCurrentPosition, which runs inside an undo transaction. Conveyor and
 * simulation-player events come back through handlers that refresh the cached fields and raise
 * PropertyChanged or the custom events. RegisterEvents must be called after construction and
 * Unregisterevents before the object is dropped. _ignorePositionChangeEvent mutes the position
 * handler while this class moves the conveyor itself.
 */
using SolroTor.GenericConceptualConveyor.ConveyorJog.Resources;
using EngineeringInternalExtension;
using EngineeringInternalExtension.DataTypes.Plc;
using System;
using System.Linq;
using System.ComponentModel;
using Tecnomatix.Engineering;
using System.Windows.Input;
using System.Windows.Forms;
using Tecnomatix.Engineering.DataTypes.Plc;

namespace SolroTor.GenericConceptualConveyor.ConveyorJog
{
	public class CApCJConveyorJogData : INotifyPropertyChanged
	{
		ITxPlcGenericConveyor _conveyor;
		/// <summary>
		/// Extension wrapper over the same conveyor. Zero position, limit recalculation, auto limit
		/// and position snapshots all go through it.
		/// </summary>
		TxPlcGenericConceptualConveyorEx _conveyorEx;

		private double _conveyorPosition;
		private bool _closedConveyorCurve;
		private double _conveyorCurveLenght;
		private double _minConveyorJogPosition;
		private double _maxConveyorJogPosition;
		private string _name;
		private double _zeroPositionPoint;
        private const double MAX_CONVEYOR_LIMIT = 999999.0;
        private ICommand _jumpToPositionCommand;
		private bool _autoLimit;
		private bool _isAutoLimitEnabled;
		/// <summary>
		/// Set only around moves made by this class, so that _conveyor_CurrentPositionChanged
		/// returns at once instead of re-reading state in the middle of the change.
		/// </summary>
		private bool _ignorePositionChangeEvent;
		private bool _ignoreZeroPositionSetterActions;

		/// <summary>
		/// Caches the conveyor's state once. Later changes reach these fields only through the
		/// event handlers, so RegisterEvents must follow.
		/// </summary>
		public CApCJConveyorJogData(ITxPlcGenericConveyor conveyor)
		{
			_conveyorEx = new TxPlcGenericConceptualConveyorEx(conveyor);
			_conveyor = conveyor;

			_conveyorPosition = conveyor.CurrentPosition;
			_zeroPositionPoint = _conveyorEx.ZeroPosition;
			_closedConveyorCurve = conveyor.IsClosed;
			_conveyorCurveLenght = conveyor.Length;
			// Closed curves can never use auto limit: the enable flag is the negation of IsClosed,
			// and AutoLimit is then forced to false whatever the conveyor stores.
			_isAutoLimitEnabled = !_closedConveyorCurve;
			_autoLimit = _isAutoLimitEnabled ? conveyor.AutoLimit : false;

			defineConveyorSliderRange();

			_name = StringTable.CONVEYOR_JOG_WINDOW_TITLE + " - " + _conveyor.Name;
		}

		public bool IsSimulationRunning
		{
			get { return !TxApplication.ActiveDocument.SimulationPlayer.IsSimulationRunning(); }
		}
		public double ConveyorPosition
		{
			get
			{
				return _conveyorPosition;
			}
			// Only a real change moves the conveyor. The value is not clamped here, so callers
			// such as ConditionalJumpToPosition trim it first. Because the field is updated before
			// the move, the change handler finds no difference unless the conveyor reports a
			// different value.
			set
			{
				if (_conveyorPosition != value)
				{
					_conveyorPosition = value;
					SetCurrentPosition(_conveyorPosition);
					NotifyPositionChanged();
				}
			}
		}

		public bool ClosedConveyorCurve
		{
			get { return _closedConveyorCurve; }
		}
		public double ConveyorCurveLenght
		{
			get { return _conveyorCurveLenght; }
		}
		public double MaxConveyorJogPosition
		{
			get { return _maxConveyorJogPosition; }
		}
		public double MinConveyorJogPosition
		{
			get { return _minConveyorJogPosition; }
		}
		public string Name
		{
			get { return _name; }
			set
			{
				_name = value;
				NotifyPropertyChanged("Name");
			}
		}
		public double ZeroPosition
		{
			get
			{
				return _zeroPositionPoint;
			}
			// The cached _zeroPositionPoint is not written here. _conveyor_CurrentPositionChanged
			// adopts the new value when it sees the wrapper's ZeroPosition differ from the cache,
			// and then raises the zero and range notifications.
			set
			{
				if (_zeroPositionPoint != value)
				{
					_conveyorEx.ZeroPosition = value;
				}
			}
		}
		public bool IgnoreZeroPositionSetterActions
		{
			get { return _ignoreZeroPositionSetterActions; }
			set { _ignoreZeroPositionSetterActions = value; }
		}
		public ICommand JumpToPositionCommand
		{
			get
			{
				if (_jumpToPositionCommand == null)
				{
					_jumpToPositionCommand = new CommandHandler(positionDataObject => JumpToPosition(positionDataObject), true);
				}
				return _jumpToPositionCommand;
			}
		}
		public bool AutoLimit
		{
			get
			{
				return _autoLimit;
			}
			// Toggling recalculates the conveyor's limits, copies them into the slider range and
			// pulls the position inside that range. PropertyChanged for AutoLimit is raised even
			// when the value did not change, so bound controls re-read it either way.
			set
			{
				if (_autoLimit != value)
				{
					_autoLimit = value;
					_conveyorEx.InitAutoLimit(_autoLimit);
					_conveyorEx.UpdateLimits();
					defineConveyorSliderRange();

					// Example: the new range is 0..100 and the position is 120. The trim gives
					// 100, the conveyor is moved there with the handler muted, and the cache takes
					// whatever position the conveyor then reports.
					double safeValue = TrimInsideJogLimits(_conveyorPosition);
					if (safeValue != _conveyorPosition)
					{
						_ignorePositionChangeEvent = true;
						SetCurrentPosition(safeValue);
						_conveyorPosition = _conveyor.CurrentPosition;
						_ignorePositionChangeEvent = false;
					}

					NotifyConveyorJogPositionRangeChanged();
					NotifyPositionChanged();
				}
				NotifyPropertyChanged("AutoLimit");
			}
		}
       /// <summary>
       /// Recomputes the limits and copies them into the jog range, like defineConveyorSliderRange,
       /// but raises no range or position notification.
       /// </summary>
       public void UpdateConveyorLimits()
        {
            _conveyorEx.UpdateLimits();

            _minConveyorJogPosition = _conveyor.LowerLimit;
            _maxConveyorJogPosition = _conveyor.UpperLimit;
        }
        public bool IsAutoLimitEnabled
		{
			get
			{
				return _isAutoLimitEnabled;
			}
			// Disabling also switches AutoLimit off through its setter, which recalculates the
			// limits and may clamp the position. Enabling leaves AutoLimit as it is.
			set
			{
				if (_isAutoLimitEnabled != value)
				{
					_isAutoLimitEnabled = value;
					if (!_isAutoLimitEnabled)
					{
						AutoLimit = false;
					}
				}
				NotifyPropertyChanged("IsAutoLimitEnabled");
			}
		}

		//This bullshit is needed because we have to round all the values back to us by 5 digits after the decimal point
		//so that double values of 5.49999999999999   to be rounded to 5.5000 which user will see.
		//Otherwise when using FLexGrid values (ConveyorPosition and MinConveyorJogPosition) are shown as rounded 5.500
		//But upon clicking the SET button they give 5.49999999999999 to the conveyor.
		// So if conveyor was at 3.5  and  user selects All Sections in the grid. that 5.49999999999999 is less then the limit min which is 5.5
		//And he will limit the conveyor in the middle of the section, rather then at it's end.
		public double Formatted_Position
		{
			get { return FormatLinearValue(ConveyorPosition); }
		}
		public double Formatted_MinPosition
		{
			get { return FormatLinearValue(MinConveyorJogPosition); }
		}
		public double Formatted_MaxPosition
		{
			get { return FormatLinearValue(MaxConveyorJogPosition); }
		}
		/// <summary>
		/// Converts an internal linear value into the user's units by dividing by LinearMultiplier,
		/// then rounds to the configured digits. Example: 1234.567 with multiplier 10 and 2 digits
		/// gives 123.4567, which becomes 123.46.
		/// </summary>
		public double GetDisplayValue(double realValue)
        {
			double displayValue = realValue;
            displayValue /= TxApplication.Options.Units.LinearMultiplier;
            displayValue = Math.Round(displayValue, TxApplication.Options.Units.LinearDigitsAfterDecimalPoint);
            return displayValue;
        }
		/// <summary>
		/// Builds the "F" plus digits format, for example "F2", so the text always shows exactly
		/// the configured number of decimals.
		/// </summary>
		public string GetFormattedLinearValue(double value)
		{
			double displayValue = GetDisplayValue(value);
			string linearFormatString = GetFormattedLinearString();
			return displayValue.ToString(linearFormatString);
		}
		/// <summary>
		/// positionData must not be null. The target is clamped into the jog range. Only a clamp
		/// that is visible after rounding prompts the user, and answering No leaves the conveyor
		/// where it is. trimOccured still reports the trim when the user declines.
		/// </summary>
		public void ConditionalJumpToPosition(TxPlcGenericConceptualConveyorPositionData positionData, out bool trimOccured)
		{
			bool jump = true;
			double safeValue = TrimInsideJogLimits(positionData.Position, out trimOccured);
			if(trimOccured)
			{
				DialogResult choice = AskWhetherToJumpToClosestLimit(positionData);
				if(choice == DialogResult.No)
				{
					jump = false;
				}
			}
			if(jump)
			{
				ConveyorPosition = safeValue;
			}
		}
		private string GetFormattedLinearString()
        {
			string linearFormatString = "F";
			linearFormatString += TxApplication.Options.Units.LinearDigitsAfterDecimalPoint.ToString();
			return linearFormatString;
		}
		/// <summary>
		/// Copies whatever limits the conveyor currently holds. Callers that need fresh limits run
		/// _conveyorEx.UpdateLimits first.
		/// </summary>
		private void defineConveyorSliderRange()
		{
			_minConveyorJogPosition = _conveyor.LowerLimit;
			_maxConveyorJogPosition = _conveyor.UpperLimit;
		}
		/// <summary>
		/// Target of JumpToPositionCommand. The command parameter is cast with as, so anything that
		/// is not a position data object arrives as null.
		/// </summary>
		private void JumpToPosition(object positonDataObject)
		{
			TxPlcGenericConceptualConveyorPositionData positionData = positonDataObject as TxPlcGenericConceptualConveyorPositionData;

			bool trimOccured = false;
			ConditionalJumpToPosition(positionData, out trimOccured);
		}

		/// <summary>
		/// Each move becomes a single undo step. The display is refreshed before the transaction
		/// closes so the 3D view shows the new position.
		/// </summary>
		void SetCurrentPosition(double position)
		{
			TxApplication.ActiveUndoManager.StartTransaction();
			_conveyor.CurrentPosition = position;
			TxApplication.RefreshDisplay();
			TxApplication.ActiveUndoManager.EndTransaction();
		}

		/// <summary>
		/// The label becomes "Name" (12.50), or just (12.50) when the name is empty, with the
		/// number in display units. A null positionData leaves the label empty. The window title is
		/// used as the caption.
		/// </summary>
		public DialogResult AskWhetherToJumpToClosestLimit(TxPlcGenericConceptualConveyorPositionData positionData)
		{
			string msgBoxAsk = StringTable.CONVEYOR_JOG_ASK_WHETHER_TO_JUMP_TO_CLOSEST_LIMIT;

			string positionName = string.Empty;
			if (positionData != null)
			{
				if (positionData.Name.Length > 0)
				{
					positionName = "\"" + positionData.Name + "\" ";
				}
				string positionNumber = "(" + GetFormattedLinearValue(positionData.Position) + ")";
				positionName += positionNumber;
			}

			string message = string.Format(msgBoxAsk, positionName);
			return TxMessageBox.ShowModal(message, Name, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
		}

		private void _conveyor_NameChanged(object sender, TxObject_NameChangedEventArgs args)
		{
			Name = StringTable.CONVEYOR_JOG_WINDOW_TITLE + " - " + _conveyor.Name;
		}
		private void _conveyor_Deleted(object sender, TxObject_DeletedEventArgs args)
		{
			NotifyConveyorDeleted();
		}
		/// <summary>
		/// Checked in this order: a changed zero point refreshes position, limits and range and
		/// then returns. A changed position updates the cache and may flag exceeded limits.
		/// Otherwise only stale limits are flagged.
		/// </summary>
		private void _conveyor_CurrentPositionChanged(object sender, TxPlcGenericConveyor_CurrentPositionChangedEventArgs args)
		{
			if (_ignorePositionChangeEvent)
			{
				return;
			}

			// A new zero point shifts every position value, so the limits and the jog range are
			// recomputed before listeners are told.
			if (_conveyorEx.ZeroPosition != _zeroPositionPoint)
			{
				_conveyorPosition = _conveyor.CurrentPosition;
				_zeroPositionPoint = _conveyorEx.ZeroPosition;
				_conveyorEx.UpdateLimits();
				defineConveyorSliderRange();
				NotifyConveyorJogPositionRangeChanged();
				NotifyPropertyChanged("ConveyorPosition");
				NotifyZeroPositionChanged();
				return;
			}
			if (_conveyorPosition != _conveyor.CurrentPosition)
			{

				_conveyorPosition = _conveyor.CurrentPosition;
				// Example: with a range of 0..50, an external move to 60 raises
				// ExceedLimitsPositionChanged and then PositionChanged. A move to 30 raises only
				// PositionChanged, unless the wrapper reports stale limits.
				if (_conveyorPosition > _maxConveyorJogPosition || _conveyorPosition < _minConveyorJogPosition || _conveyorEx.NeedToUpdateLimits)
				{
					NotifyExceedLimitsPositionChanged();
				}
				NotifyPositionChanged();

				return;
			}
			if (_conveyorEx.NeedToUpdateLimits)
			{
				NotifyExceedLimitsPositionChanged();
			}
		}
		private void SimulationPlayer_SimulationCleared(object sender, TxSimulationPlayer_SimulationClearedEventArgs args)
		{
			//This code is called, on conversion of to/from Combine and Spread conveyor.
			//It can create a problem if the until then longest curve was removed, and last is shorted then the conveyor.
			//Because simulation will reset which will trigger refresh of conveyor.
			//Starting from version 12, converting conveyor to and from
			//Combine and Spread conveyor, it will reset the simulation

			//AUTO LIMIT PROBLEM
			AutoRefreshConveyorLimits();
		}

		private void SimulationPlayer_SegmentSimulationCleared(object sender, TxSimulationPlayer_SegmentSimulationClearedEventArgs args)
		{
			//AUTO LIMIT PROBLEM
			AutoRefreshConveyorLimits();
		}

		private void SimulationPlayer_SimulationStopped(object sender, TxSimulationPlayer_SimulationStoppedEventArgs args)
		{
			//AUTO LIMIT PROBLEM
			AutoRefreshConveyorLimits();
			NotifyPropertyChanged("IsSimulationRunning");
		}

		private void SimulationPlayer_Started(object sender, TxSimulationPlayer_StartedEventArgs args)
		{
			NotifyPropertyChanged("IsSimulationRunning");
		}
		private void SimulationPlayer_SimulationStartedForward(object sender, TxSimulationPlayer_SimulationStartedForwardEventArgs args)
		{
			NotifyPropertyChanged("IsSimulationRunning");
		}
		private void SimulationPlayer_SimulationStartedBackward(object sender, TxSimulationPlayer_SimulationStartedBackwardEventArgs args)
		{
			NotifyPropertyChanged("IsSimulationRunning");
		}
		private void SimulationPlayer_SimulationEndedBackward(object sender, TxSimulationPlayer_SimulationEndedBackwardEventArgs args)
		{
			//AUTO LIMIT PROBLEM
			AutoRefreshConveyorLimits();
			NotifyPropertyChanged("IsSimulationRunning");
		}

		private void SimulationPlayer_SimulationEndedForward(object sender, TxSimulationPlayer_SimulationEndedForwardEventArgs args)
		{
			//AUTO LIMIT PROBLEM
			AutoRefreshConveyorLimits();
			NotifyPropertyChanged("IsSimulationRunning");
		}

		/// <summary>
		/// Open curves only. Subscribers to ExceedLimitsPositionChanged decide how to recheck the
		/// limits after the simulation resets or ends.
		/// </summary>
		private void AutoRefreshConveyorLimits()
		{
			if (!_closedConveyorCurve)
			{
				NotifyExceedLimitsPositionChanged();
			}
		}

		/// <summary>
		/// Uses the simulation player of the document active at call time. Unregisterevents removes
		/// exactly these handlers, so calling this twice without unregistering would deliver every
		/// event twice.
		/// </summary>
		public void RegisterEvents()
		{
			_conveyor.CurrentPositionChanged += _conveyor_CurrentPositionChanged;
			_conveyor.Deleted += _conveyor_Deleted;
			_conveyor.NameChanged += _conveyor_NameChanged;

			TxApplication.ActiveDocument.SimulationPlayer.Started += SimulationPlayer_Started;
			TxApplication.ActiveDocument.SimulationPlayer.SimulationStopped += SimulationPlayer_SimulationStopped;
			TxApplication.ActiveDocument.SimulationPlayer.SimulationStartedForward += SimulationPlayer_SimulationStartedForward;
			TxApplication.ActiveDocument.SimulationPlayer.SimulationStartedBackward += SimulationPlayer_SimulationStartedBackward;
			TxApplication.ActiveDocument.SimulationPlayer.SimulationCleared += SimulationPlayer_SimulationCleared;
			TxApplication.ActiveDocument.SimulationPlayer.SegmentSimulationCleared += SimulationPlayer_SegmentSimulationCleared;
			TxApplication.ActiveDocument.SimulationPlayer.SimulationEndedBackward += SimulationPlayer_SimulationEndedBackward;
			TxApplication.ActiveDocument.SimulationPlayer.SimulationEndedForward += SimulationPlayer_SimulationEndedForward;
			
		}

		public void Unregisterevents()
		{
			_conveyor.CurrentPositionChanged -= _conveyor_CurrentPositionChanged;
			_conveyor.Deleted -= _conveyor_Deleted;
			_conveyor.NameChanged -= _conveyor_NameChanged;

			TxApplication.ActiveDocument.SimulationPlayer.Started -= SimulationPlayer_Started;
			TxApplication.ActiveDocument.SimulationPlayer.SimulationStopped -= SimulationPlayer_SimulationStopped;
			TxApplication.ActiveDocument.SimulationPlayer.SimulationStartedForward -= SimulationPlayer_SimulationStartedForward;
			TxApplication.ActiveDocument.SimulationPlayer.SimulationStartedBackward -= SimulationPlayer_SimulationStartedBackward;
			TxApplication.ActiveDocument.SimulationPlayer.SimulationCleared -= SimulationPlayer_SimulationCleared;
			TxApplication.ActiveDocument.SimulationPlayer.SegmentSimulationCleared -= SimulationPlayer_SegmentSimulationCleared;
			TxApplication.ActiveDocument.SimulationPlayer.SimulationEndedBackward -= SimulationPlayer_SimulationEndedBackward;
			TxApplication.ActiveDocument.SimulationPlayer.SimulationEndedForward -= SimulationPlayer_SimulationEndedForward;
		}

		/// <summary>
		/// Maps a 3D point to a position along the curve. GenericConceptualConveyorGetPointOnCurve
		/// is the inverse and is used to place the zero-point marker.
		/// </summary>
		public double GenericConceptualConveyorGetPositionOnCurve(TxVector pointOnCurve)
		{
			return _conveyorEx.GenericConceptualConveyorGetPositionOnCurve(pointOnCurve);
		}
		public TxVector GenericConceptualConveyorGetPointOnCurve(double pointOnCurve)
		{
			return _conveyorEx.GenericConceptualConveyorGetPointOnCurve(pointOnCurve);
		}

		/// <summary>
		/// The snapshot is applied with the handler muted, so the intermediate change events are
		/// ignored. Position and limits are then re-read by hand and the range and position
		/// notifications are raised.
		/// </summary>
		public void ResetConveyorState()
		{
			_ignorePositionChangeEvent = true;
			_conveyorEx.ApplyPositionSnapshot();
			_ignorePositionChangeEvent = false;
			_conveyorPosition = _conveyor.CurrentPosition;
            _conveyorEx.UpdateLimits();
			defineConveyorSliderRange();
			ConveyorJogPositionRangeChanged(this);
			NotifyPositionChanged();
		}

		//If we invalidate conveyor while applying snapshot, (applying value) we may enter new position change cycle
		//So we ignore the update position and wait to set it manually where needed.
		public double TrimInsideJogLimits(double value)
		{
			// Clamps to the range [Min, Max]. Example with range 5.5..20: 3 becomes 5.5, 25
			// becomes 20 and 10 stays 10.
			if (value < MinConveyorJogPosition)
				return MinConveyorJogPosition;
			if (value > MaxConveyorJogPosition)
				return MaxConveyorJogPosition;
			return value;
		}
		// The system has some small floating point error, so we should ignore it. if it happens user will not get the warning.
		public double TrimInsideJogLimits(double value, out bool trimOccured)
		{
			double safeValue = TrimInsideJogLimits(value);
			if (safeValue == value)
			{
				trimOccured = false;
			}
			else
			{
				// A clamp counts only if the values still differ after rounding to 5 digits. For
				// example, 5.499999999 clamped to 5.5 rounds to 5.5 on both sides, so no trim is
				// reported.
				trimOccured = FormatLinearValue(value) == FormatLinearValue(safeValue) ? false : true;
			}

			return safeValue;
		}
		/// <summary>
		/// Fixed at 5 digits regardless of the unit settings. GetDisplayValue is the one that uses
		/// the configured digits.
		/// </summary>
		public static double FormatLinearValue(double value)
		{
			return Math.Round(value, 5); //Values of less then 1 are displayed with extra 0 like 0.915000000001 .
		}
		public event PropertyChangedEventHandler PropertyChanged;
		protected void NotifyPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		public delegate void PositionChangedEventHandler(object sender);
		public event PositionChangedEventHandler PositionChanged;
		/// <summary>
		/// Raises PropertyChanged for ConveyorPosition as well as PositionChanged, so both bindings
		/// and direct subscribers see every move.
		/// </summary>
		protected void NotifyPositionChanged()
		{
			NotifyPropertyChanged("ConveyorPosition");
			if (PositionChanged != null)
			{
				PositionChanged(this);
			}
		}
		public delegate void ConveyorDeletedEventHandler(object sender);
		public event ConveyorDeletedEventHandler ConveyorDeleted;
		protected void NotifyConveyorDeleted()
		{
			if (ConveyorDeleted != null)
			{
				ConveyorDeleted(this);
			}
		}
		public delegate void ConveyorJogPositionRangeChangedEventHandler(object sender);
		public event ConveyorDeletedEventHandler ConveyorJogPositionRangeChanged;
		protected void NotifyConveyorJogPositionRangeChanged()
		{
			if (ConveyorJogPositionRangeChanged != null)
			{
				ConveyorJogPositionRangeChanged(this);
			}
		}
		public delegate void ZeroPositionChangedEventHandler(object sender);
		public event ZeroPositionChangedEventHandler ZeroPositionChanged;
		/// <summary>
		/// Raises both PropertyChanged for ZeroPosition and the ZeroPositionChanged event.
		/// </summary>
		protected void NotifyZeroPositionChanged()
		{
			NotifyPropertyChanged("ZeroPosition");
			if (ZeroPositionChanged != null)
			{
				ZeroPositionChanged(this);
			}
		}
		/// <summary>
		/// Removes the snapshot only while the conveyor is still a valid object. Otherwise the
		/// snapshot is left untouched.
		/// </summary>
		public void RemovePositionSnapshot()
		{
			if (_conveyorEx != null && _conveyor != null && _conveyor.IsValid()) //This fails after LS command is done. Invalid object in program.
			{
				_conveyorEx.RemovePositionSnapshot();
			}
		}

		public delegate void NotifyExceedLimitsPositionChangedEventHandler(object sender);
		public event NotifyExceedLimitsPositionChangedEventHandler ExceedLimitsPositionChanged;
		/// <summary>
		/// Only raises the event. Each subscriber decides whether and how to recompute the limits.
		/// </summary>
		protected void NotifyExceedLimitsPositionChanged()
		{
			if (ExceedLimitsPositionChanged != null)
			{
				ExceedLimitsPositionChanged(this);
			}
		}

	}
}
