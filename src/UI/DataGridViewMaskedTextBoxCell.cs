/*
 * A grid cell that is edited through a masked text box (DataGridViewMaskedTextBoxControl); the
 * cell keeps the mask.
 */
using System;
using System.Windows.Forms;

namespace UI {
  public class DataGridViewMaskedTextBoxCell : DataGridViewTextBoxCell {
    public string Mask = "";

    public override Type EditType {
      get { return typeof( DataGridViewMaskedTextBoxControl ); }
    }

    public override object Clone() {
      DataGridViewMaskedTextBoxCell cell = (DataGridViewMaskedTextBoxCell)base.Clone();
      cell.Mask = Mask;
      return cell;
    }
  }
}
