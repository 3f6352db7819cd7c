/*
 * Orders signal models by their address for a sorted list. Both addresses are parsed as decimals
 * and compared, and the "No Address" marker ranks after any real address. The constructor's
 * direction sets a sign that flips the whole result, so in descending order the marker entries
 * come first.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;



namespace SolroTor.RuleBasedConnectSignalsToLB
{
    public class AddressComparer : IComparer
    {
        private const string NoAddress = "No Address";
        private int directionMultiplier;

        public AddressComparer(ListSortDirection direction)
        {
            if (direction == ListSortDirection.Descending)
                directionMultiplier = -1;
            else
                directionMultiplier = 1;
        }

        public int Compare(object x, object y)
        {
            CApSignalModel xModel = x as CApSignalModel;
            CApSignalModel yModel = y as CApSignalModel;
            if (xModel != null && yModel != null)
            {
                return directionMultiplier * CompareAddressString(xModel.AddressString, yModel.AddressString);
            }
            return 0;
        }

        private int CompareAddressString(string x, string y)
        {
            if (x == NoAddress)
            {
                if (y == NoAddress)
                    return 0;
                else
                    return 1;
            }
            if (y == NoAddress)
                return -1;
            decimal xNum;
            // An address that is not a decimal makes the pair compare equal. Compare also returns
            // equal when either object is not a signal model.
            if (!decimal.TryParse(x, out xNum))
                return 0;
            decimal yNum;
            if (!decimal.TryParse(y, out yNum))
                return 0;
            return decimal.Compare(xNum, yNum);
        }
    }
}
