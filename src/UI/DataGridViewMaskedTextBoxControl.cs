/*
 * Implements a MaskedTextBox that DataGridView hosts as the editing control for masked cells. The
 * grid hands it the grid and the row index, applies the cell style (which also copies the current
 * cell's mask), and reads Text back as the formatted value. Every text change marks the control as
 * changed and the grid's current cell as dirty.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Design;

namespace UI {
  public class DataGridViewMaskedTextBoxControl : MaskedTextBox, IDataGridViewEditingControl {
    private DataGridView dataGridView;
    private int rowIndex;
    private bool valueChanged = false;

    #region IDataGridViewEditingControl Members

    /// <summary>
    /// Returns the formatted value of the editing control.
    /// </summary>
    /// <param name="context"></param>
    /// <returns></returns>
    public object GetEditingControlFormattedValue( DataGridViewDataErrorContexts context ) {
      // The context is ignored. The result is always the control's Text.
      return EditingControlFormattedValue;
    }

    public void ApplyCellStyleToEditingControl
      ( DataGridViewCellStyle dataGridViewCellStyle ) {
      this.Font = dataGridViewCellStyle.Font;
      this.ForeColor = dataGridViewCellStyle.ForeColor;
      this.BackColor = dataGridViewCellStyle.BackColor;
      // The mask comes from the grid's current cell, so the edited cell must be the current one. A
      // cell of another type leaves the previous mask in place.
      DataGridViewMaskedTextBoxCell cell
        = dataGridView.CurrentCell as DataGridViewMaskedTextBoxCell;
      if( cell != null ) {
        Mask = cell.Mask;
      }
    }

    public int EditingControlRowIndex {
      get {
        return rowIndex;
      }
      set {
        rowIndex = value;
      }
    }

    /// <summary>
    /// Let the DataGridView know if the control handles the key itself
    /// </summary>
    /// <param name="key"></param>
    /// <param name="dataGridViewWantsInputKey"></param>
    /// <returns></returns>
    public bool EditingControlWantsInputKey
    ( Keys key, bool dataGridViewWantsInputKey ) {
      // the control handles left, right, home and end
      switch( key & Keys.KeyCode ) {
        case Keys.Left:
        case Keys.Right:
        case Keys.Home:
        case Keys.End:
          return true;
        default:
          return false;
      }
    }

    public void PrepareEditingControlForEdit( bool selectAll ) {
      if( selectAll )
        this.SelectAll();
      else {
        // When the text is not selected, the caret is placed at the start with nothing selected.
        this.SelectionStart = 0;
        this.SelectionLength = 0;
      }
    }

    public bool RepositionEditingControlOnValueChange {
      get {
        // The grid keeps the control in place when its value changes.
        return false;
      }
    }

    public object EditingControlFormattedValue {
      get {
        return this.Text;
      }
      set {
        // Values that are not strings, including null, are ignored and leave the text unchanged.
        if( value is String ) {
          this.Text = (string)value;
        }
      }
    }

    public DataGridView EditingControlDataGridView {
      get {
        return dataGridView;
      }
      set {
        dataGridView = value;
      }
    }

    /// <summary>
    /// Whether the value of the editing control has changed.
    /// </summary>
    public bool EditingControlValueChanged {
      get {
        return valueChanged;
      }
      set {
        valueChanged = value;
      }
    }

    /// <summary>
    /// Cursor for when the mouse is hovering over the control within the cell
    /// </summary>
    public Cursor EditingPanelCursor {
      get { return base.Cursor; }
    }

    #endregion

    protected override void OnTextChanged( EventArgs e ) {
      base.OnTextChanged( e );

      // The flag stays true until the grid resets it through the setter.
      EditingControlValueChanged = true;
      // Let the DataGridView know about the value change
      if (EditingControlDataGridView != null) {
        // The cell is only marked dirty; the grid takes the text in when editing ends, and
        // cancelling the edit keeps the old value. Before a grid is assigned, a change only sets
        // the flag.
        EditingControlDataGridView.NotifyCurrentCellDirty( true );
      }
    }
  }

}
