/*
 * Keeps one open jog window per conveyor, so the jog command cannot open a second one. Add stores
 * the pair and subscribes to the window's Closed event. When the window closes, the handler
 * unsubscribes, finds the conveyor by scanning for the window and removes the entry, which lets
 * Contains report false again.
 */
using System.Collections.Generic;
using Tecnomatix.Engineering;

namespace SolroTor.GenericConceptualConveyor.ConveyorJog
{
    internal static class CApConveyorJogManager
    {
        private static Dictionary<ITxPlcGenericConveyor, CUiCJConveyorJogWindow> _conveyorToJogWindowMap = new Dictionary<ITxPlcGenericConveyor, CUiCJConveyorJogWindow>();

        internal static bool Contains(ITxPlcGenericConveyor conveyor)
        {
            return _conveyorToJogWindowMap.ContainsKey(conveyor);
        }

        internal static void Add(ITxPlcGenericConveyor conveyor, CUiCJConveyorJogWindow window)
        {
            // A conveyor already present keeps its first window; the new window is neither stored
            // nor subscribed.
            if (!_conveyorToJogWindowMap.ContainsKey(conveyor))
            {
                _conveyorToJogWindowMap.Add(conveyor, window);
                RegisterForEvents(window);
            }
        }

		internal static void CloseWindowIfOpened(ITxPlcGenericConveyor conveyor)
		{
			if (_conveyorToJogWindowMap.ContainsKey(conveyor))
			{
				// Closing raises Closed, whose handler removes the entry, so the map is not edited
				// here.
				_conveyorToJogWindowMap[conveyor].Close();
			}
		}
		
		private static void RegisterForEvents(CUiCJConveyorJogWindow window)
        {
            window.Closed += window_Closed;
        }

        private static void UnregisterForEvents(CUiCJConveyorJogWindow window)
        {
            window.Closed -= window_Closed;
        }

        private static ITxPlcGenericConveyor FindKey(CUiCJConveyorJogWindow window)
        {
            // A linear scan over the values, since the map is keyed by conveyor; returns null when
            // the window is not stored.
            var item = _conveyorToJogWindowMap.GetEnumerator();

            while (item.MoveNext())
            {
                if (item.Current.Value == window)
                {
                    return item.Current.Key;
                }
            }

            return null;
        }

        private static void window_Closed(object sender, System.EventArgs e)
        {
            var window = sender as CUiCJConveyorJogWindow;
            UnregisterForEvents(window);
            var key = FindKey(window);

            if (key != null)
            {
                _conveyorToJogWindowMap.Remove(key);
            }
        }
    }
}
