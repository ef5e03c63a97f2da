// Replacement of Bentley.APModeling.Controls.DataGridViewCollectionEditColumn: a grid column whose cells
// hold a list of values as one text, the items separated by ", "; the cell edits that text.
using System.Windows.Forms;

namespace Bentley.APModeling.Controls
{
    public class DataGridViewCollectionEditColumn : DataGridViewColumn
    {
        public DataGridViewCollectionEditColumn() : base(new DataGridViewTextBoxCell())
        {
        }
    }
}
