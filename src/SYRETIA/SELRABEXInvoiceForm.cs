/*
 * Edits one claim object in place: a layout read from an XML file builds a field table, and the
 * table then reads and writes each field through callbacks keyed by member name. On load, the form
 * fetches the client's visits dated on the claim date so the visits field can offer them, and the
 * chosen visit ids replace the claim's list. Save closes with OK and delete closes with Abort.
 * Date edits and most value edits raise a flag that triggers a save prompt on close.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Sql;
using System.Xml;
using System.IO;
using SYRETIA.CALSAVIA;

namespace SYRETIA
{
	public class SELRABEXInvoiceForm : Form
	{
		private TableLayoutPanel table;
		private TableLayoutFormat tableFormat = null;
		private DateFieldTable tbl = new DateFieldTable();
		private BaseObject<SELRABEXVisit>.Dict_t visits_ = new BaseObject<SELRABEXVisit>.Dict_t();
		private SELRABEXClaim invoice_ = null;
		/// <summary>
		/// While true, the set callbacks ignore incoming writes; it is raised only during handler
		/// wiring.
		/// </summary>
		private bool blockSignals = false;
		private bool changed_ = false;
		private IContainer components = null;

		public SELRABEXInvoiceForm( SELRABEXClaim invoice )
		{
			invoice_ = invoice;
			InitForm();
		}

		private void InitForm()
		{
			InitializeComponent();

			tableFormat = new TableLayoutFormat();
			// Handlers are attached only when both the layout loads and the table builds;
			// otherwise the fields stay unbound.
			if( LoadTableFormat() )
			{
				if( tbl.Make( tableFormat, table, DBUtils.OpenConnection ) )
				{
					MakeEvents();
				}
			}
		}

		private void tbl_GetDateMember( object sender, DateFieldTable.GetDateArgs e )
		{
			if( e.Member == "date" )
			{
				e.date = new DTime( invoice_.Date );
			}
			else if( e.Member.Length > 0 )
			{
				// The "as" cast yields null when the stored value is not a DTime.
				e.date = invoice_.get( e.Member ) as DTime;
			}
		}

		private void tbl_SetDateMember( object sender, DateFieldTable.SetDateArgs e )
		{
			if( e.Member.Length > 0 && ! blockSignals )
			{
				invoice_.set( e.Member, e.NewValue );
				e.Cancel = false;
				changed_ = true;
			}
		}

		private void tbl_SetValueMember( object sender, DateFieldTable.SetValueArgs e )
		{
			if( e.Member.Length > 0 && ! blockSignals )
			{
				if( e.Member == "tcnlist" )
				{
					invoice_.TCNList.Clear();
					// Splitting on newline, space, CR, comma and semicolon with empty entries
					// dropped turns "A1, B2\nC3" into A1, B2, C3.
					invoice_.TCNList.AddRange( (e.NewValue as string).Split( new char[]{'\n', ' ', '\r', ',', ';' }, StringSplitOptions.RemoveEmptyEntries ) );
				}
				else
				{
					invoice_.set( e.Member, e.NewValue );
					changed_ = true;
				}
			}
		}

		private void Save_Click( object sender, EventArgs e )
		{
			DialogResult = DialogResult.OK;
			Close();
		}

		private void tbl_GetValueMember( object sender, DateFieldTable.GetValueArgs e )
		{
			if( e.Member == "tcnlist" )
			{
				// The space and CR separators are both split characters on the set path, so
				// writing this text back gives the same items.
				e.Value = String.Join( " \r", invoice_.TCNList.ToArray() );
			}
			else if( e.Member.Length > 0 )
			{
				e.Value = invoice_.get( e.Member );
			}
		}

		private void MakeEvents()
		{
			blockSignals = true;
			
			tbl.SetValueMember += new DateFieldTable.SetValueEvent( tbl_SetValueMember );
			tbl.GetValueMember += new DateFieldTable.GetValueEvent( tbl_GetValueMember );
			tbl.GetDateMember += new DateFieldTable.GetDateEvent( tbl_GetDateMember );
			tbl.SetDateMember += new DateFieldTable.SetDateEvent( tbl_SetDateMember );
			tbl.GetItemsMember += new DateFieldTable.GetItemsEvent( tbl_GetItemsMember );
			tbl.GetIdListMember += new DateFieldTable.GetIdListEvent( tbl_GetIdListMember );
			tbl.SetIdListMember += new DateFieldTable.SetIdListEvent( tbl_SetIdListMember );
			tbl.get( "btnSave" ).Click += new EventHandler( Save_Click );
			tbl.get( "btnDelete" ).Click += new EventHandler( SELRABEXInvoiceForm_Delete );

			blockSignals = false;
		}

		private void tbl_SetIdListMember( object sender, DateFieldTable.SetIdListArgs e )
		{
			if( e.Member == "visits" )
			{
				invoice_.VisitIds.Clear();
				// The new value must be an IEnumerable of uint, or the cast throws.
				invoice_.VisitIds.AddRange( (IEnumerable<uint>)e.NewValue );
			}
		}

		private void tbl_GetItemsMember( object sender, DateFieldTable.GetItemsArgs e )
		{
			if( e.Member == "visits" )
			{
				e.Items = new List<object>();
				foreach( SELRABEXVisit visit in visits_.Values )
					e.Items.Add( visit );
			}
		}

		private void SELRABEXInvoiceForm_Delete( object sender, EventArgs e )
		{
			DialogResult = DialogResult.Abort;
			Close();
		}

		private void tbl_GetIdListMember( object sender, DateFieldTable.GetIdListArgs e )
		{
			if( e.Member == "visits" )
			{
				e.Value = invoice_.VisitIds;
			}
		}

		private bool LoadTableFormat()
		{
			string formatFile = "pssinvoiceform.xml";
			// The relative name resolves against the current directory; a missing file returns
			// false and leaves the form without fields.
			if( File.Exists( formatFile ) )
			{
				string xmlStr = File.ReadAllText( formatFile );
				XmlTextReader xr = new XmlTextReader( xmlStr, XmlNodeType.Document, null );
				// With no resolver, external references in the layout are not fetched.
				xr.XmlResolver = null;
				while( xr.Read() )
				{
					// The first TABLE element that loads successfully ends the scan, and only then
					// is the title set.
					if( xr.Name.ToUpper() == "TABLE" && xr.NodeType == XmlNodeType.Element )
					{
						if( tableFormat.LoadXml( xr ) )
						{
							Text = "SELRABEX Invoice";
							return true;
						}
					}
				}
			}
			return false;
		}

		private void SELRABEXInvoiceForm_Load( object sender, EventArgs e )
		{
			visits_.Clear();

			BaseObject<SELRABEXVisit>.List_t visits = new BaseObject<SELRABEXVisit>.List_t();
			// Start and end are both the claim date, so only that day's visits are listed.
			SELRABEXVisit.LoadList( DBUtils.OpenConnection, Client.Get( invoice_.Medicaid ).Id, 0u, new DTime( invoice_.Date ), new DTime( invoice_.Date ), visits );
			foreach (SELRABEXVisit visit in visits)
				visits_.Add( visit.Id, visit );
			// Filling runs after the visits are loaded so the items callback can offer them.
			tbl.FillMembers();
		}

		private void SELRABEXInvoiceForm_FormClosing( object sender, FormClosingEventArgs e )
		{
			if( changed_ )
			{
				// Answering No leaves the current DialogResult, and the close is never cancelled
				// here.
				if( MessageBox.Show( "Save Changes?", "", MessageBoxButtons.YesNo ) == DialogResult.Yes )
				{
					DialogResult = DialogResult.OK;
					e.Cancel = false;
				}
			}
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			table = new TableLayoutPanel();
			SuspendLayout();

			table.AutoSize = true;
			table.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			table.ColumnCount = 1;
			table.ColumnStyles.Add( new ColumnStyle( SizeType.Percent, 50F ) );
			table.ColumnStyles.Add( new ColumnStyle( SizeType.Percent, 50F ) );
			table.Location = new Point( 0, 0 );
			table.Name = "table";
			table.RowCount = 1;
			table.RowStyles.Add( new RowStyle( SizeType.Percent, 50F ) );
			table.RowStyles.Add( new RowStyle( SizeType.Percent, 50F ) );
			table.Size = new Size( 0, 0 );
			table.TabIndex = 0;

			AutoScaleDimensions = new SizeF( 6F, 13F );
			AutoScaleMode = AutoScaleMode.Font;
			AutoScroll = true;
			AutoSizeMode = AutoSizeMode.GrowAndShrink;
			ClientSize = new Size( 699, 543 );
			Controls.Add( table );
			Name = "SELRABEXInvoiceForm";
			Text = "SELRABEXInvoiceForm";
			WindowState = FormWindowState.Maximized;
			Load += new EventHandler( SELRABEXInvoiceForm_Load );
			FormClosing += new FormClosingEventHandler( SELRABEXInvoiceForm_FormClosing );

			ResumeLayout( false );
			PerformLayout();
		}
	}
}
