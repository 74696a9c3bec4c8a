/*
 * Defines a grid column whose cells edit through a mask. The template cell holds the Mask, and
 * setting Mask on the column copies the value to the template and to every cell already in the
 * attached grid.
 */
using System;
using System.Windows.Forms;

namespace UI {
  /// <summary>
  /// Represents a column of DataGridViewMaskedTextBoxCell
  /// </summary>
  public class DataGridViewMaskedTextBoxColumn : DataGridViewColumn {
    public DataGridViewMaskedTextBoxColumn()
      : base( new DataGridViewMaskedTextBoxCell() ){
    }

    /// <summary>
    /// Template must be a DataGridViewMaskedTextBoxCell
    /// </summary>
    public override DataGridViewCell CellTemplate {
      get { return base.CellTemplate; }
      // A non-null template is accepted only if it is a DataGridViewMaskedTextBoxCell. Otherwise
      // InvalidCastException is thrown. Null passes straight through.
      set {
        // prevent inserting another
        if( value != null &&
           !typeof( DataGridViewMaskedTextBoxCell ).IsAssignableFrom( value.GetType() ) ) {
          throw new InvalidCastException( "Must be a DataGridViewMaskedTextBoxCell" );
        }
        base.CellTemplate = value;
      }
    }

    public override Object Clone() {
      DataGridViewMaskedTextBoxColumn clone = (DataGridViewMaskedTextBoxColumn)base.Clone();
      clone.Mask = this.Mask;
      // The clone gets its own copy of the template cell, so changing the clone's Mask does not
      // change this column's template.
      clone.CellTemplate = (DataGridViewMaskedTextBoxCell)this.CellTemplate.Clone();
      return clone;
    }

    private DataGridViewMaskedTextBoxCell MaskedTextCellTemplate {
      // This cast throws if the template is some other cell type.
      get { return (DataGridViewMaskedTextBoxCell)this.CellTemplate; }
    }

    public string Mask {
      get {
        // this also serves as a check that the template is not null
        if( this.MaskedTextCellTemplate == null ) {
          throw new InvalidOperationException( "DataGridViewColumn: CellTemplate required" );
        }
        return this.MaskedTextCellTemplate.Mask;
      }
      set {
        // Reading Mask here throws InvalidOperationException when no template is set, so setting
        // Mask also requires a template.
        if( this.Mask != value ) {
          // update template cell
          this.MaskedTextCellTemplate.Mask = value;
          if( this.DataGridView != null ) {
            // update cells if attached
            DataGridViewRowCollection rows = this.DataGridView.Rows;
            int count = rows.Count;
            for( int rowIndex = 0; rowIndex < count; rowIndex++ ) {
              // SharedRow reads the row without unsharing it. Cells in this column that are not
              // masked cells are skipped.
              DataGridViewMaskedTextBoxCell cell
                = rows.SharedRow( rowIndex ).Cells[this.Index]
                  as DataGridViewMaskedTextBoxCell;
              if( cell != null ) {
                cell.Mask = value;
              }
            }
          }
        }
      }
    }
  }
}
