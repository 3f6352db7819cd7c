/*
 * Runs the jog window for the conveyor that is first in the active selection. On construction it
 * stores a position snapshot and refreshes the limits. It then builds the jog data, the list of
 * named positions and a drawn marker for the zero point on the conveyor curve. Choosing a named
 * position goes through ConditionalJumpToPosition. The pick command arms a one-shot listener whose
 * hit sets a new zero position and moves the marker. OnWindowClosing undoes this setup.
 */
using SolroTor.GenericConceptualConveyor.ConveyorJog.Resources;
using System;
using System.Linq;
using Tecnomatix.Engineering;
using System.ComponentModel;
using System.Windows.Input;

using System.Windows.Forms;
using System.Windows.Controls;
using Tecnomatix.Engineering.Ui;
using System.Windows.Markup;
using Tecnomatix.Engineering.Visualization;
using EngineeringInternalExtension;
using EngineeringInternalExtension.DataTypes.Plc;
using System.Timers;
using System.Windows;
using Tecnomatix.Engineering.DataTypes.Plc;

namespace SolroTor.GenericConceptualConveyor.ConveyorJog
{
	public class CApCJConveyorJogViewModel : INotifyPropertyChanged
	{
		ITxPlcGenericConveyor _conveyor;
		CApCJConveyorJogData _conveyorJogData;
		CApCJPositionsData _positionsData;
		TxPlcGenericConceptualConveyorPositionData _selectedPosition;
		ICommand _pickPointCommand;
		TxPickListener _pickListener;
		CApGCCControlPointDrawer _zeroPositionPointDraw;
		private bool _ignoreSetSelectedPosition;
		private bool _attachCompoundToSkidsMode;

		/// <summary>
		/// The selection must not be empty, because GetItems()[0] is read directly. If the first
		/// item is not a conveyor, every member besides the pick listener stays null.
		/// </summary>
		public CApCJConveyorJogViewModel()
		{
			_pickListener = new TxPickListener();
			_pickListener.PickLevel = TxPickLevel.tx_pick_conveyor_curve;
			
			_conveyor = TxApplication.ActiveSelection.GetItems()[0] as ITxPlcGenericConveyor;

			if (_conveyor != null)
			{
				// The snapshot is taken before the limits are recalculated, so ResetConveyorState
				// returns the conveyor to its state before the window changed anything.
				StoreConveyorState();
				UpdateConveyorLimits();
				_conveyorJogData = new CApCJConveyorJogData(_conveyor);
				_conveyorJogData.RegisterEvents();
				_conveyorJogData.ConveyorJogPositionRangeChanged += _conveyorJogData_ConveyorJogPositionRangeChanged;

				_positionsData = new CApCJPositionsData(_conveyor);

				ITx1Dimensional curve =  _conveyor.PathCurve.Curve as ITx1Dimensional;
                CApGenericConceptualConveyorControlPoint zeroPositionPoint = new CApGenericConceptualConveyorControlPoint(curve);
				// The marker starts at the 3D point of the stored zero position on the conveyor's
				// path curve.
				zeroPositionPoint.Point = new TxVector(_conveyorJogData.GenericConceptualConveyorGetPointOnCurve(_conveyorJogData.ZeroPosition));
				
				_zeroPositionPointDraw = new CApGCCControlPointDrawer(zeroPositionPoint,CApGCCControlPointDrawer.ControlPointDrawerState.Active);
				_zeroPositionPointDraw.Invalidate(true);
			}
		}
		private void _conveyorJogData_ConveyorJogPositionRangeChanged(object sender)
		{
			NotifyPropertyChanged("PositionsData");
		}
		/// <summary>
		/// Assumes a conveyor was found at construction, since the jog data and the marker are used
		/// without checks. The snapshot is dropped here, so Reset no longer works after closing.
		/// </summary>
		public void OnWindowClosing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			_conveyorJogData.Unregisterevents();
			_conveyorJogData.ConveyorJogPositionRangeChanged -= _conveyorJogData_ConveyorJogPositionRangeChanged;
			_conveyorJogData.RemovePositionSnapshot();

			UnsubscribeForPickListener();
			_zeroPositionPointDraw.Clear();
			TxApplication.RefreshDisplay();
		}
		/// <summary>
		/// A temporary wrapper is enough here, because the jog data's separate wrapper later
		/// applies and removes this same snapshot.
		/// </summary>
		public void StoreConveyorState()
		{
			TxPlcGenericConceptualConveyorEx _conveyorEx = new TxPlcGenericConceptualConveyorEx(_conveyor);
			_conveyorEx.StorePositionSnapshot();
		}
		public void ResetConveyorState()
		{
			_conveyorJogData.ResetConveyorState();
		}

		/// <summary>
		/// index must be within the list, since ElementAt throws otherwise. An empty or null name
		/// keeps the old name, but the list is still told about the position.
		/// </summary>
		public void UpdatePositionName(int index, string newName)
		{
			TxPlcGenericConceptualConveyorPositionData position = _positionsData.Positions.ElementAt(index);
			string oldName = position.Name;
			if (!string.IsNullOrEmpty(newName))
			{
				position.Name = newName;
			}
			_positionsData.UpdatePositionName(oldName, position);
		}
		public void UpdateConveyorLimits()
		{
			TxPlcGenericConceptualConveyorEx _conveyorEx = new TxPlcGenericConceptualConveyorEx(_conveyor);
			_conveyorEx.UpdateLimits();
		}

		public CApCJConveyorJogData ConveyorJogData
		{
			get
			{
				return _conveyorJogData;
			}
			set
			{
				_conveyorJogData = value;
				NotifyPropertyChanged("ConveyorJogData");
			}
		}
		public CApCJPositionsData PositionsData
		{
			get
			{
				return _positionsData;
			}
			set
			{
				_positionsData = value;
				NotifyPropertyChanged("PositionsData");
			}
		}
		public TxPlcGenericConceptualConveyorPositionData SelectedPosition
		{
			get
			{
				return _selectedPosition;
			}
			// Looks up the chosen entry by name and jumps to it. Null clears the selection without
			// moving the conveyor. On a trim, the selection becomes whichever position matches the
			// actual conveyor position, if any. If that is not the chosen entry, the list is
			// re-announced with this setter muted so the combobox drops the choice.
			set
			{
				if (_ignoreSetSelectedPosition)
				{
					return;
				}
				//If user selects a position that is outside the limits, if he closes the dialog then limits will be cut, and the position 
				//Will not fit any real position. So we instead still look for the desired position object, but jump to a limit.
				TxPlcGenericConceptualConveyorPositionData desiredPosition = null;
				bool trimOccured = false;
				if(value != null)
				{
					desiredPosition = PositionsData.GetPosition(value.Name);
					ConveyorJogData.ConditionalJumpToPosition(desiredPosition, out trimOccured);
				}
				//If the position has wrong limits,lets check again if we jumped to a real position, in which case still look for the position
				if (trimOccured)
				{
					TxPlcGenericConceptualConveyorPositionData realPosition = PositionsData.GetPosition(ConveyorJogData.ConveyorPosition);
					_selectedPosition = realPosition;
					NotifyPropertyChanged("SelectedPosition");
					if (!IsEqualPositionByName(realPosition, desiredPosition))
					{
						_ignoreSetSelectedPosition = true;
						NotifyPropertyChanged("PositionsData"); //This is to reset the selection in combobox. if we select something manually
						_ignoreSetSelectedPosition = false;     //And it exceeds limits.
					}
				}
				else
				{
					_selectedPosition = desiredPosition;
					NotifyPropertyChanged("SelectedPosition");
				}
			}
		}
		public bool AttachCompoundToSkidsMode
		{
			get
			{
				return _attachCompoundToSkidsMode;
			}
			set
			{
				_attachCompoundToSkidsMode = value;
				NotifyPropertyChanged("AttachCompoundToSkidsMode");
			}
		}
		/// <summary>
		/// True for every parts mode other than tx_separate_vers.
		/// </summary>
		public Boolean IsInLSMode
		{
			get
			{
				return !(TxEngineeringDataInternal.GlobalGetPartsMode() == TxTbmModeEnum.tx_separate_vers);
			}
		}
		public ICommand PickPointCommand
		{
			get
			{
				if (_pickPointCommand == null)
				{
					_pickPointCommand = new CommandHandler(point => PickPoint(point), true);
				}
				return _pickPointCommand;
			}
		}
		/// <summary>
		/// Unsubscribing first means repeated clicks never attach a second Picked handler.
		/// </summary>
		public void PickPoint(object point)
		{
			UnsubscribeForPickListener();
			SubscribeForPickListener();
		}
		private void SubscribeForPickListener()
		{
			_pickListener.Picked += _pickListener_Picked;
		}
		public void UnsubscribeForPickListener()
		{
			_pickListener.Picked -= _pickListener_Picked;
		}
		protected void _pickListener_Picked(object sender, TxPickListener_PickedEventArgs args) //Args will be null if window closes abruptly so don't add _isClosing variable.
		{
			// Picks without a location keep the listener armed. The first pick that has a location
			// sets the zero point and disarms the listener.
			if (args.Location != null)
			{
				UpdateZeroPositionPoint(args.Location.Translation);
				UnsubscribeForPickListener();
			}
		}

		private void UpdateZeroPositionPoint(TxVector pointOnCurve)
		{
			_conveyorJogData.ZeroPosition = _conveyorJogData.GenericConceptualConveyorGetPositionOnCurve(pointOnCurve);

			//We cant' call NotifyPropertyChanged here because the wpf zeroPosition and ConveyorPosition sliders will trigger to updat with
			//Old jog max min limits, and then go to new ones, causing the zeroPosition overide. 
			//Instead we will update them by our hand in viewModel when positionPoint update is triggered.
			_zeroPositionPointDraw.ControlPoint.Point = _conveyorJogData.GenericConceptualConveyorGetPointOnCurve(_conveyorJogData.ZeroPosition);
			_zeroPositionPointDraw.Invalidate(true);
		}

		/// <summary>
		/// Compares by name only. If either side is null the result is false, so two nulls do not
		/// count as equal.
		/// </summary>
		private bool IsEqualPositionByName(TxPlcGenericConceptualConveyorPositionData pos1, TxPlcGenericConceptualConveyorPositionData pos2)
		{
			if (pos1 != null && pos2 != null && pos1.Name == pos2.Name)
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// Moves the marker to the current ZeroPosition and redraws it, without changing the zero
		/// value itself.
		/// </summary>
		public void UpdateZeroPosition()
		{
			_zeroPositionPointDraw.ControlPoint.Point = _conveyorJogData.GenericConceptualConveyorGetPointOnCurve(_conveyorJogData.ZeroPosition);
			_zeroPositionPointDraw.Invalidate(true);
		}
		public event PropertyChangedEventHandler PropertyChanged;
		protected void NotifyPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
