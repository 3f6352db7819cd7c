/*
 * List item that carries an extra object Tag next to its text; the pose dialog creates these from
 * pose names.
 */
using System.Windows.Forms;

namespace SolroTor
{
    public class DataListViewItem : ListViewItem
    {
        private object _tag;
        public object Tag
        {
            get { return _tag; }
            set { _tag = value; }
        }

        public DataListViewItem(string text)
            : base(text)
        {
        }
    }
}
