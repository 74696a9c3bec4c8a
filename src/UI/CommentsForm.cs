/*
 * Lists comments of one type at a time: the drop-down above the dictionary grid filters the load
 * query and stamps new rows with the chosen type.
 */
namespace UI {
  using System;
  using System.Collections.Generic;
  using System.Windows.Forms;

  using DataModel;

  public class CommentsForm : DictionaryForm {

    private ComboBox cobTypes_ = null;

    public CommentsForm( TableFormat f )
      : base( f ) {
      cobTypes_ = new ComboBox();
      cobTypes_.DropDownStyle = ComboBoxStyle.DropDownList;
      cobTypes_.Dock = DockStyle.Fill;
      cobTypes_.ValueMember = "Key";
      cobTypes_.DisplayMember = "Value";
      foreach( KeyValuePair<Comment.Type, string> c in Comment.Types ) {
        cobTypes_.Items.Add( c );
      }
      // Setting the first item before the handler is attached avoids a refresh during
      // construction, and it ensures that SelectedItem is never null when it is cast later. If
      // Comment.Types is empty, this line throws ArgumentOutOfRangeException.
      cobTypes_.SelectedIndex = 0;
      cobTypes_.SelectedIndexChanged += new EventHandler( cobTypes__changed );
      TableLayout.Controls.Add( cobTypes_, 0, 0 );
      TableLayout.RowStyles[0].SizeType = SizeType.AutoSize;
    }

    void cobTypes__changed( object sender, EventArgs e ) {
      RefreshDictionary();
    }

    protected override string LoadQuery( TableFormat format ) {
      KeyValuePair<Comment.Type,string> c = (KeyValuePair<Comment.Type,string>)cobTypes_.SelectedItem;
      // The enum key is formatted as a number. For a table named T and a type whose key is 2, the
      // query is "select * from T where type= 2".
      return string.Format( "select * from {0} where type= {1}",format.Name, (int)c.Key );
    }

    public override void InitValues( int row ) {
      KeyValuePair<Comment.Type, string> c = (KeyValuePair<Comment.Type, string>)cobTypes_.SelectedItem;
      // A new row gets the type currently selected in the filter, so it still matches the query
      // that loaded the grid.
      Grid.Rows[row].Cells["type"].Value = (int)c.Key;
    }

  }
}
