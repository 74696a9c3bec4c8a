/*
 * Edits one employee through a control table built from an XML layout. DateFieldTable asks this
 * form for each member's value through events and reports edits back; the form writes them to the
 * database and clears e.Cancel only when a save succeeds. The employee is looked up from employeeId on
 * every access, so LoadEmployee switches the whole form by changing that id and refilling.
 * AddEmployee builds the ordered list behind the prior and next buttons. blockSignals suppresses
 * saving while events are wired and while the table fills.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using System.Xml;
using System.IO;
using Sql;

using Common;

using SELRABEX;

namespace UI {
public class EmployeeForm : Form {

  #region Data members

  ToolTip tt = new ToolTip();
  /// <summary>
  /// Stays 0 until LoadEmployee. The employee property calls Employee.Get with it on every use.
  /// </summary>
  uint employeeId = 0;
  
  TableLayoutFormat tableFormat = null;
  DateFieldTable tbl = new DateFieldTable();

  Employee employee {
    get { return Employee.Get( employeeId ); }
  }

  List<uint> employees_ = new List<uint>();
  DateTime dt_ = DateTime.Now.Date;
  PictureBox photo = null;

  /// <summary>
  /// True only when both the layout and the table were built. LoadEmployee refuses to load
  /// otherwise.
  /// </summary>
  bool ok = false;

  private bool blockSignals = false;
#endregion

  #region Methods

  public EmployeeForm() {
    //
    // Required for Windows Form Designer support
    //
    InitializeComponent();

    tableFormat = new TableLayoutFormat();
    // If either step fails, no events are wired, no photo is added, and the form stays empty.
    if( LoadTableFormat() && tbl.Make( tableFormat, layoutTable, DBUtils.OpenConnection ) ) {
      MakeEvents();
      
      // A photo is added only when the layout contains a tblPhoto panel.
      TableLayoutPanel photoPanel = tbl.@get( "tblPhoto" ) as TableLayoutPanel;
      if( photoPanel != null ) {
        photo = new PictureBox();
        photo.SizeMode = PictureBoxSizeMode.StretchImage;
        photo.BackColor = Color.Red;
        photoPanel.Controls.Add( photo, 0, 0 );
      }
      ok = true;
      Logger.Trace( "Employee - ok" );
    }
  }

  /// <param name="id">personal id of employee</param>
  public bool LoadEmployee( uint id ) {
    if( ok ) {
      employeeId = id;
      return Fill();
    }
    return false;
  }

  private bool LoadTableFormat() {
    // This is a relative path, so it resolves against the process's current directory.
    string fName = "employeeform_ro.xml";

    if( File.Exists( fName ) ) {
      string x = File.ReadAllText( fName );
      XmlTextReader reader = new XmlTextReader( x, XmlNodeType.Document, null );
      // With no resolver, external resources referenced by the XML are not fetched.
      reader.XmlResolver = null;
      while( reader.Read() ) {
        if( reader.Name.ToUpper() == "TABLE"
            && XmlNodeType.Element == reader.NodeType ) {
          // Scanning continues past any TABLE element that fails to load. The first one that loads
          // is used.
          if( tableFormat.LoadXml( reader ) ) {
            Text = "Employee's data edit form";

            CellLayoutFormat cell = tableFormat.GetCell( "ExpiredValues" );
            if( cell != null ) {
              TableLayoutFormat ft = cell.Table;
              if( ft != null ) {
                // A header row and then one row per Employee.ExpiredInfo entry are appended before
                // tbl.Make builds the controls from this format.
                ft.Rows.Add( Employee.ExpiredInfo.HeaderRowFormat );
                foreach( Employee.ExpiredInfo info in Employee.ExpiredInfo.Info.Values ) {
                  ft.Rows.Add( info.RowFormat );
                }
              }
            }
            return true;
          }
        }
      }
    }
    return false;
  }

  string left( string text, int len ) {
    // Returns at most len characters; for example, "abcdef" with len 3 gives "abc".
    if( text.Length > len )
      return text.Substring( 0, len );
    return text;
  }

  #region events
  private void MakeEvents() {
    blockSignals = true;
    tbl.GetDateMember += new DateFieldTable.GetDateEvent( tbl_GetDateMember );
    tbl.SetDateMember += new DateFieldTable.SetDateEvent( tbl_SetDateMember );
    tbl.GetTextMember += new DateFieldTable.GetTextEvent( tbl_GetTextMember );
    tbl.SetValueMember += new DateFieldTable.SetValueEvent( tbl_SetValueMember );
    tbl.GetValueMember += new DateFieldTable.GetValueEvent( tbl_GetValueMember );
    tbl.ClickButtonMember += new DateFieldTable.ClickButton( tbl_ClickButtonMember );
    tbl.GetIdListMember += new global::DateFieldTable.GetIdListEvent( tbl_GetIdListMember );
    tbl.SetIdListMember += new global::DateFieldTable.SetIdListEvent( tbl_SetIdListMember );

    // Both buttons share one handler, which reads the target id from the Tag that Fill sets.
    tbl.get( "btnPriorEmployee" ).Click += new EventHandler( btnChangeEmployee_Click );
    tbl.get( "btnNextEmployee" ).Click += new EventHandler( btnChangeEmployee_Click );
    tbl.get( "btnChart" ).Click += new EventHandler( OpenChart );
    blockSignals = false;
  }

  void OpenChart( object sender, EventArgs e ) {
    EmployeeChartForm form = new EmployeeChartForm( employee );
    form.ShowDialog();
  }

  void tbl_GetIdListMember( object sender, global::DateFieldTable.GetIdListArgs e ) {
    // The member is stored as comma-separated ids, so "3,,7" gives [3, 7]. A non-numeric entry
    // makes Convert.ToUInt32 throw.
    string [] ids = employee.getString( e.Member ).Split( new char[]{','}, StringSplitOptions.RemoveEmptyEntries );
    e.Value = new List<uint>();
    foreach( string s in ids )
      e.Value.Add( Convert.ToUInt32( s ) );
  }

  void tbl_SetIdListMember( object sender, global::DateFieldTable.SetIdListArgs e ) {
    if( e.Member.Length > 0 && !blockSignals ) {
      List< uint > ids = new List<uint>();
      // A null list is saved as an empty string.
      if( e.NewValue != null )
        ids = e.NewValue;

      List<string> strids = new List<string>();
      foreach( uint id in ids )
        strids.Add( id.ToString() );

      IDbConnection conn = DBUtils.OpenConnection;
      IDbTransaction tr = DBUtils.BeginTransaction( conn );
      string mess = "";
      // The ids are joined back, so [3, 7] becomes "3,7".
      if( employee.UpdateMember( conn, tr, e.Member, string.Join( ",", strids.ToArray() ), ref mess ) ) {
        tr.Commit();
        e.Cancel = false;
      }
      else {
        tr.Rollback();
        MessageBox.Show( mess );
      }
    }
  }
  
  void tbl_ClickButtonMember( object sender, DateFieldTable.ClickButtonArgs e ) {
    // For a non-applicant, the date buttons show the enrollment history read-only, then refill the
    // table.
    if( e.Member == "EnrollDate" || e.Member == "DischargeDate" ) {
      if( employee.ApplicationDate == null ) {
        StateDataItemForm editForm = new StateDataItemForm( employee.Id, employee.Profile, typeof( Employee.EnrollItem ), Employee.EnrollItem.Titles, new Employee.EnrollItem.Factory() );
        editForm.ReadOnly = true;
        editForm.ShowDialog();
        tbl.FillMembers();
      }
    }
    else if( e.Member == "application" ) {
      if( employee.ApplicationDate != null ) {

        // The application button acts only for applicants, and only after confirmation and a
        // chosen date.
        if( MessageBox.Show( "Would you like to remove this employee from applicants?", "Enrollment of applicant", 
            MessageBoxButtons.YesNo ) == DialogResult.Yes) {
          Utils.Dialog.AskDate ask = new Utils.Dialog.AskDate();
          ask.Text = "Employee Enrollment Date";
          ask.Date = DTime.Today;
          if( ask.ShowDialog() != DialogResult.OK )
            return;

          string mess = "";
          // A single batch: {0} is the current time, {1} the personal id, and {2} the chosen
          // enrollment date. It removes the application row, stamps app_changed and inserts the
          // enrollment row.
          string q = "delete from personal__dep_application where department = 3 and employee = {1};"
            + "update personal__employees set app_changed = {0} where id = {1};"
            + "insert into personal__dep_enroll(date,employee,department) values({2},{1},3);";
          q = string.Format( q,
            SqlMacros.SqlValue( DateTime.Now ),
            employee.PersonalId,
            SqlMacros.SqlValue( ask.Date ) );

          IDbConnection conn = DBUtils.OpenConnection;
          IDbTransaction tr = CMN.DB.BeginTransaction( conn );
          bool okay = CMN.DB.ExecuteOnRow( conn, tr, q, ref mess );

          FTPData.OutboxMessage message = new FTPData.OutboxMessage( "selrabex_enroll",
          "employee", employee.PersonalId, "current", DTime.Today, "from", ask.Date );
          // The outbox message is created only if the SQL succeeded. Both share one transaction,
          // so any failure rolls back all of it.
          okay = okay ? FTPData.CreateOutboxMessage( conn, tr, "TELBELIA", message, ref mess ) : okay;

          if( !okay ) {
            tr.Rollback();
            MessageBox.Show( mess );
          }
          else {
            tr.Commit();
            // The local application value is cleared and the enrollment items are reloaded, so the
            // refill and CheckApplicant treat the employee as enrolled.
            employee.@set( "application", null );
            Employee.EnrollItem.Load( DBUtils.OpenConnection, null );
            tbl.FillMembers();
            CheckApplicant();
          }

        }
      }
    }
  }

  void tbl_GetValueMember( object sender, DateFieldTable.GetValueArgs e ) {
    if( e.Member.Length > 0 ) {
      if( e.Member.StartsWith( "exval_" ) )
        e.Value = employee.ExpiredValues.getValue(e.Member);
      else {
        e.Value = employee.getValue( e.Member );
      }
    }
  }

  void btnChangeEmployee_Click( object sender, EventArgs e ) {
    Button b = sender as Button;
    if( b != null && b.Tag != null ) {
      // The Tag holds the neighbouring id set by Fill.
      uint id = Convert.ToUInt32( b.Tag );
      LoadEmployee( id );
    }
  }

  void tbl_SetValueMember( object sender, DateFieldTable.SetValueArgs e ) {
    if( e.Member.Length > 0 && !blockSignals ) {

      if( e.Member.StartsWith( "exval_" ) ) {
        // Member names have the form exval_<id>_<field>; for example, "exval_12_date" gives id 12
        // and field "date". Any other number of parts is ignored and the edit is not accepted.
        string [] key = e.Member.Split( new char[] { '_' } );
        if( key.Length == 3 ) {
          uint id = Convert.ToUInt32( key[1] );
          Employee.ExpiredValue val = employee.ExpiredValues.getItem( id ) as Employee.ExpiredValue;
          // If no record exists for this id, a new one is created for this employee.
          if( val == null ) {
            val = new Employee.ExpiredValue( id, employee.Id );
          }
          // The old field value is restored in memory if the save fails.
          object saved = val.@get( key[2] );
          val.@set( key[2], e.NewValue );
          if( val.DBSaveMessage( DBUtils.OpenConnection ) ) {
            e.Cancel = false;
            // The record, which may be new, is stored, and only the exval_ controls are refilled.
            employee.ExpiredValues[ id ] = val;
            tbl.FillMembers( "exval_" );
          }
          else
            val.@set( key[2], saved );

        }

      }
      else {
        IDbConnection conn = DBUtils.OpenConnection;
        IDbTransaction tr = DBUtils.BeginTransaction( conn );

        string mess = "";
        // Other members are saved in a transaction. On failure it is rolled back, a message is
        // shown, and e.Cancel is left as it was.
        bool okay = employee.UpdateMember( conn, tr, e.Member, e.NewValue, ref mess );

        if( okay ) {
          tr.Commit();
          e.Cancel = false;
          // The visit checkboxes are rechecked after each plain save.
          CheckApplicant();
        }
        else {
          tr.Rollback();
          MessageBox.Show( mess );
        }
      }
    }
  }

  private void CheckApplicant() {
	  ((tbl.get("chkSupervisoryVisit") as CheckBox)).Enabled = employee.ApplicationDate == null;
	  ((tbl.get("chkSELRABEXVisit") as CheckBox)).Enabled = employee.ApplicationDate == null;
	  ((tbl.get("chkAdminVisit") as CheckBox)).Enabled = employee.ApplicationDate == null;
  }

  void tbl_GetTextMember( object sender, DateFieldTable.GetTextArgs e ) {
    if( e.Member.Length > 0 ) {
      // A value that is not a string gives null.
      e.Text = employee.@get( e.Member ) as string;
    }
  }

  void tbl_SetDateMember( object sender, DateFieldTable.SetDateArgs e ) {
    string mess = "";

    if( e.Member.Length > 0 && !blockSignals ) {
      if( e.Member.StartsWith( "exval_" ) ) {
        string [] key = e.Member.Split( new char[] { '_' } );
        if( key.Length == 3 ) {
          uint id = Convert.ToUInt32( key[1] );
          Employee.ExpiredValue val = employee.ExpiredValues.getItem( id ) as Employee.ExpiredValue;
          if( val == null ) {
            val = new Employee.ExpiredValue( id, employee.Id );
          }

          // This local ok hides the form's ok field.
          bool ok = true;
          // Clearing the date deletes the whole record and removes it from the collection. Any
          // other field is saved as in tbl_SetValueMember.
          if( key[2] == "date" && e.NewValue == null ) {
            ok = val.DBDeleteMessage( DBUtils.OpenConnection );
            if( ok ) {
              employee.ExpiredValues.Remove( id );
              e.Cancel = false;
            }
          }
          else {
            object saved = val.@get( key[2] );
            val.@set( key[2], e.NewValue );
            ok = val.DBSaveMessage( DBUtils.OpenConnection );
            if( ok ) {
              e.Cancel = false;
              employee.ExpiredValues[ id ] = val;
            }
            else
              val.@set( key[2], saved );
          }
            // The exval_ controls are refilled whether the save succeeded or not, so they show the
            // stored state.
            tbl.FillMembers( "exval_" );
        }
      }
      else {
        IDbConnection conn = DBUtils.OpenConnection;
        IDbTransaction tr = DBUtils.BeginTransaction( conn );

        if( employee.UpdateMember( conn, tr, e.Member, e.NewValue, ref mess ) ) {
          tr.Commit();
          e.Cancel = false;
        }
        else {
          tr.Rollback();
          MessageBox.Show( mess );
        }
      }
    }
  }

  void tbl_GetDateMember( object sender, DateFieldTable.GetDateArgs e ) {
    if( e.Member.Length > 0 ) {
      if( e.Member.StartsWith( "exval_" ) ) {
        // A value that is not a DTime gives null.
        e.date = employee.ExpiredValues.getValue(e.Member) as DTime;
      }
      else {
        e.date = employee.@get( e.Member ) as DTime;
      }
    }
  }

  private void ResetPhoto() {
    if( photo != null ) {
      photo.Width = 200;
      photo.Image = EmpPicture.Get( employee.Id );
      if( photo.Image != null ) {
        // The width is fixed and the height follows the aspect ratio: a 400x300 image gives
        // 200*300/400 = 150. With no image, the previous height is kept.
        photo.Height = photo.Width * photo.Image.Height / photo.Image.Width;
      }
    }
  }

  private bool Fill() {
    // Set events raised by the fill itself are not saved.
    blockSignals = true;
    tbl.FillMembers();
    ResetPhoto();
    blockSignals = false;

    // Both buttons are disabled first, then enabled from the neighbours. If the id is not in the
    // list, IndexOf returns -1, so prior stays off and next points to employees_[0].
    tbl.get( "btnPriorEmployee" ).Enabled = false;
    tbl.get( "btnNextEmployee" ).Enabled = false;
    if( employees_.Count > 0 ) {
      int index = employees_.IndexOf( employee.Id );
      if( index > 0 ) {
        tbl.get( "btnPriorEmployee" ).Enabled = true;
        tbl.get( "btnPriorEmployee" ).Tag = employees_[ index - 1];
      }
      if( index < employees_.Count - 1 ) {
        tbl.get( "btnNextEmployee" ).Enabled = true;
        tbl.get( "btnNextEmployee" ).Tag = employees_[ index + 1 ];
      }
    }
	CheckApplicant();
    return true;
  }
  
  #endregion
  
    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing ) {
      // Disposes the designer-created components, if any.
      if( disposing && ( components != null ) ) {
        components.Dispose();
      }
      base.Dispose( disposing );
    }
  
   public void AddEmployee(uint id) {
    // Duplicates are allowed; navigation uses the first occurrence.
    employees_.Add( id );
   }
    #endregion

    private void InitializeComponent() {
      this.layoutTable = new System.Windows.Forms.TableLayoutPanel();
      this.SuspendLayout();
      // 
      // layoutTable
      // 
      this.layoutTable.AutoSize = true;
      this.layoutTable.ColumnCount = 1;
      this.layoutTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
      this.layoutTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
      this.layoutTable.Dock = System.Windows.Forms.DockStyle.Fill;
      this.layoutTable.Location = new System.Drawing.Point(0, 0);
      this.layoutTable.Name = "layoutTable";
      this.layoutTable.RowCount = 1;
      this.layoutTable.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
      this.layoutTable.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
      this.layoutTable.Size = new System.Drawing.Size(116, 0);
      this.layoutTable.TabIndex = 0;
      // 
      // EmployeeForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.AutoSize = true;
      this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.ClientSize = new System.Drawing.Size(116, 0);
      this.Controls.Add(this.layoutTable);
      this.Name = "EmployeeForm";
      this.Text = "EmployeeForm";
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    private System.Windows.Forms.TableLayoutPanel layoutTable;
    private IContainer components = null;
}
}
