/*
 * Edits one RNVisit within a WeekAttendance, copying its fields into controls and writing them
 * back on close. Every change of date, time or client is checked before it is kept: a lock check
 * for the date, and the week's CheckVisit for time and client. Documents move between a
 * client-wide list of unassigned records and the list assigned to this visit, and both grids are
 * reloaded after each move. The client's supervisory visit for the visit date is kept in svvisit_
 * and saved in one transaction. refreshSupervisoryVisit enables only the buttons that fit whether
 * that visit exists.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using CMN;
using Common;
using RegDoc;
using Utils;
using Utils.UI;
using Utils.Dialog;
using Reports;

namespace SELRABEX
{
	public partial class RNVisitForm : Form
	{
		public RNVisit Visit { get { return visit_; } }
		WeekAttendance week_ = null;
		SVVisit svvisit_ = null;
		RNVisit visit_ = null;


		/// <summary>
		/// ro disables only Ok and Delete, so Cancel and the document and supervisory-visit buttons
		/// still work.
		/// </summary>
		public RNVisitForm( RNVisit visit, WeekAttendance week, bool ro = false )
		{
			InitializeComponent();
			visit_ = visit;
			week_ = week;

			btnOk.Enabled = !ro;
			btnDelete.Enabled = !ro;
		}

		private void refreshSupervisoryVisit()
		{
			// The lookup uses the client and date. New is enabled only when no visit is found, and
			// Edit, Remove and Print only when one is.
			svvisit_ = SVVisit.Find( visit_.ClientId, visit_.Date );
			btnNewSVisit.Enabled = svvisit_ == null;
			btnEditSVisit.Enabled = svvisit_ != null;
			btnRemoveSVisit.Enabled = svvisit_ != null;
			btnPrintSVVisit.Enabled = svvisit_ != null;
		}

		private void ResetFiles()
		{
			// Both grids are cleared first. If either load fails they stay empty rather than
			// showing stale rows.
			gvDocs.Rows.Clear();
			gvNewDocs.Rows.Clear();

			var client = Client.Get( visit_.ClientId );
			var docs = new DBItem<SecuredDocRecord>.List_t();
			var newDocs = new SecuredDocRecord.ClientDict_t();
			// Unassigned documents are keyed by the client's Medicaid value and then by an inner
			// key. Only the entry for this client's value is shown, flattened into one list.
			if( SecuredDocRecord.LoadForRNVisitHeaders( Adapt.Open, visit_.Id, docs )
					&& SecuredDocRecord.LoadRNVisitFreeHeaders( Adapt.Open, newDocs,
							client.Medicaid ) )
			{
				foreach( var doc in docs )
				{
					int i = gvDocs.Rows.Add( );
					gvDocs[cType.Index, i].Value =
							DTime.ToMMddyyyyHHmmSS( doc.Received, "/" ) + " - " + doc.Title;
					// The record kept in Tag is what the double-click and assign/unassign handlers
					// read back.
					gvDocs.Rows[i].Tag = doc;
				}

				if( newDocs.ContainsKey( client.Medicaid ) )
				{
					foreach( var key in newDocs[client.Medicaid].Keys )
					{
						foreach( var doc in newDocs[client.Medicaid][key] )
						{
							int i = gvNewDocs.Rows.Add( );
							gvNewDocs[cType.Index, i].Value =
									DTime.ToMMddyyyyHHmmSS( doc.Received, "/" ) + " - " + doc.Title;
							gvNewDocs.Rows[i].Tag = doc;
						}
					}
				}
			}
		}

		private void Fill()
		{
			btnDate.Text = DTime.ToMMddyyyy( visit_.Date, "/" );
			btnShift.Text = visit_.Shift.IntervalInfo;
			// A ClientId or EmployeeId of 0 means none is chosen: a blank client and no selected
			// employee.
			btnClient.Text = visit_.ClientId == 0 ? "" : Client.Get( visit_.ClientId ).FullName;
			cobEmployees.SelectedItem = visit_.EmployeeId > 0 ? Employee.Get( visit_.EmployeeId ) : null;
			cobStatuses.SelectedItem = visit_.Status;
			cobCancel.SelectedItem = visit_.Reason > 0 ? CancelReason.Find( visit_.Reason ) : null;
			teComment.Text = visit_.getString( "comment" );
			chkWarning.Checked = visit_.Warning;

			ResetFiles();
		}

		private bool Capture()
		{
			visit_.set( "comment", teComment.Text );
			// With nothing selected the status falls back to None and the employee to Id 0.
			visit_.Status = cobStatuses.SelectedItem == null
					? RNVisit.Statuses.None : (RNVisit.Statuses)cobStatuses.SelectedItem;
			visit_.EmployeeId = cobEmployees.SelectedItem == null ? 0 : ( cobEmployees.SelectedItem as Employee ).Id;
			// Reason is read only for a cancelled visit. For any other status the earlier Reason
			// stays on the visit unchanged.
			if( visit_.Status == RNVisit.Statuses.Cancelled )
			{
				visit_.Reason = cobCancel.SelectedItem == null ? 0 : ( cobCancel.SelectedItem as CancelReason ).Id;
			}
			visit_.Warning = chkWarning.Checked;
			String error = "";
			// A false result keeps the form open through FormClosing and shows the week's error
			// text.
			if( !week_.CheckVisit( visit_, ref error ) )
			{
				MessageBox.Show( error );
				return false;
			}

			return true;
		}

		private void RNVisitForm_Load( object sender, EventArgs e )
		{
			// Only employees active on the visit date who carry the supervisory_visit flag can be
			// chosen.
			foreach( var result in Employee.ActiveEmployees( visit_.Date ) )
			{
				if( result.getBool( "supervisory_visit" ) )
				{
					cobEmployees.Items.Add( result );
				}
			}
			foreach( RNVisit.Statuses status in Enum.GetValues(typeof(RNVisit.Statuses)) )
			{
				cobStatuses.Items.Add( status );
			}
			cobCancel.DisplayMember = "FullName";
			cobCancel.Items.AddRange( CancelReason.Items.ToArray() );

			// Fill selects items from the combo lists, so the lists are filled first.
			Fill();
			refreshSupervisoryVisit();
		}

		private void btnDate_Click( object sender, EventArgs e )
		{
			AskDate dlg = new AskDate();
			dlg.Date = new DTime( visit_.Date );
			if( dlg.ShowDialog() == DialogResult.OK )
			{
				// A true result from CheckLock leaves the date as it was.
				if( VisitLock.CheckLock( dlg.Date.Date, DBUtils.OpenConnection ) )
					return;
				visit_.Date = dlg.Date.Date;
				Fill();
				refreshSupervisoryVisit();
			}
		}

		private void btnShift_Click( object sender, EventArgs e )
		{
			ShiftForm dlg = new ShiftForm( visit_.Shift );
			if( dlg.ShowDialog() == DialogResult.OK )
			{
				// check
				Shift oldShift = visit_.Shift.Copy;
				visit_.Shift = dlg.Shift;
				String error = "";
				if( !week_.CheckVisit( visit_, ref error ) )
				{
					visit_.Shift = oldShift;
					MessageBox.Show( error );
				}
				btnShift.Text = visit_.Shift.IntervalInfo;
			}
		}

		private void cobEmployees_SelectedIndexChanged( object sender, EventArgs e )
		{
		}

		private void RNVisitForm_FormClosing( object sender, FormClosingEventArgs e )
		{
			// Any result other than Cancel runs Capture, including Abort from Delete, and a failed
			// check keeps the dialog open.
			if( DialogResult != System.Windows.Forms.DialogResult.Cancel )
			{
				e.Cancel = !Capture();
			}
		}

		private void btnClient_Click( object sender, EventArgs e )
		{
			UI.ClientsForm dlg = new UI.ClientsForm();
			dlg.SelectMode = true;
			if( dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK )
			{
				uint oldId = visit_.ClientId;
				visit_.ClientId = dlg.ClientId;
				String error = "";
				// The new client is kept only if the week accepts it; otherwise the old id is
				// restored.
				if( !week_.CheckVisit( visit_, ref error ) )
				{
					visit_.ClientId = oldId;
					MessageBox.Show( error );
				}
				else
				{
					btnClient.Text = Client.Get( visit_.ClientId ).FullName;
				}
			}
		}

		private void cobStatuses_SelectedIndexChanged( object sender, EventArgs e )
		{
			// The cancel-reason combo shows only while the Cancelled status is selected.
			cobCancel.Visible = ( RNVisit.Statuses )cobStatuses.SelectedItem == RNVisit.Statuses.Cancelled;
		}

		private void gvDocs_CellMouseDoubleClick( object sender, DataGridViewCellMouseEventArgs e )
		{
			// The row comes from the first selected cell, not from the event's row index.
			var selected = gvDocs.SelectedCells.Count > 0 ? gvDocs.SelectedCells[0] : null;
			if( selected != null )
			{
				var doc = gvDocs.Rows[selected.RowIndex].Tag as SecuredDocRecord;
				if( doc != null )
				{
					// Users with the svadmin role or developer rights open the document for
					// editing; everyone else gets view-only access.
					if( User.Current.HasRole( "svadmin" )
							|| User.Current.HasDeveloper )
					{
						SecuredDoc.Edit( doc );
					}
					else
					{
						SecuredDoc.View( doc );
					}
				}
			}
		}

		private void gvNewDocs_CellMouseDoubleClick( object sender, DataGridViewCellMouseEventArgs e )
		{
			var selected = gvNewDocs.SelectedCells.Count > 0 ? gvNewDocs.SelectedCells[0] : null;
			if( selected != null )
			{
				var doc = gvNewDocs.Rows[selected.RowIndex].Tag as SecuredDocRecord;
				if( doc != null )
				{
					if( User.Current.HasRole( "svadmin" )
							|| User.Current.HasDeveloper )
					{
						SecuredDoc.Edit( doc );
					}
					else
					{
						SecuredDoc.View( doc );
					}
				}
			}
		}

		private void button3_Click( object sender, EventArgs e )
		{
			// A visit with Id 0 is not stored yet, so documents cannot be linked to it.
			if( visit_.Id == 0 )
				return;
			var selected = gvNewDocs.SelectedCells.Count > 0 ? gvNewDocs.SelectedCells[0] : null;
			if( selected != null )
			{
				var doc = gvNewDocs.Rows[selected.RowIndex].Tag as SecuredDocRecord;
				if( doc != null && doc.Id != 0 )
				{
					string err = "";
					bool result = SecuredDocRecord.AssignToRNVisit( Adapt.Open, doc.Id, visit_.Id, ref err );
					if( !result )
						MessageBox.Show( err );

					// Both grids are reloaded whether or not the assignment succeeded.
					ResetFiles();
				}
			}
		}

		private void button1_Click( object sender, EventArgs e )
		{
			if( visit_.Id == 0 )
				return;
			var selected = gvDocs.SelectedCells.Count > 0 ? gvDocs.SelectedCells[0] : null;
			if( selected != null )
			{
				var doc = gvDocs.Rows[selected.RowIndex].Tag as SecuredDocRecord;
				if( doc != null && doc.Id != 0 )
				{
					string err = "";
					// Unlinks the selected assigned document; on success it returns to the
					// unassigned list after the reload.
					bool result = SecuredDocRecord.UnAssignRNVisit( Adapt.Open, doc.Id, visit_.Id, ref err );
					if( !result )
						MessageBox.Show( err );

					ResetFiles();
				}
			}
		}

		private void gvNewDocs_CellContentClick( object sender, DataGridViewCellEventArgs e )
		{
		}

		private void openSVVisit()
		{
			// A new supervisory visit is seeded with the client, the current user and time, and
			// the date part of the visit date. An existing one reloads its fields first.
			if( svvisit_ == null )
			{
				svvisit_ = new SVVisit();
				svvisit_.ClientId = visit_.ClientId;
				svvisit_.UserRecord = User.Current.Id;
				svvisit_.DateRecord = DTime.Now;
				svvisit_.Date = visit_.Date.Date;
			}
			else
				svvisit_.LoadFields(DBUtils.OpenConnection, true );
			Client client = Client.Get( visit_.ClientId );
			DayCare.SVVisitEntryForm form = new DayCare.SVVisitEntryForm( client, svvisit_ );
			form.ShowDialog();
			if( form.Changed )
			{
				String error = "";
				IDbConnection conn = DBUtils.OpenConnection;
				IDbTransaction transaction = DBUtils.BeginTransaction(conn);

				bool result = true;
				try
				{
					// A non-zero Id means the row exists, so it is updated instead of created.
					if( svvisit_.Id != 0 )
					{
						result = svvisit_.DBUpdate( conn, transaction, ref error );
					}
					else
					{
						result = svvisit_.DBCreate( conn, transaction, ref error );
					}

					if( result )
					{
						// All stored S and D fields for the visit are deleted. Each field in the
						// dictionaries is then inserted again with Id 0 and the visit id, so the
						// stored set matches the dictionaries exactly.
						result = SVVisit.DField.DeleteByVisit( conn, transaction, svvisit_.Id, ref error );
						result = result ? SVVisit.SField.DeleteByVisit( conn, transaction, svvisit_.Id, ref error ) : result;
						if( result )
						{
							foreach( SVVisit.SField field in svvisit_.SFields.Values )
							{
								field.Id = 0;
								field.set( "visit", svvisit_.Id );
								result = field.DBCreate( conn, transaction, ref error );
								if( !result )
									break;
							}
						}

						if( result )
						{
							foreach( SVVisit.DField field in svvisit_.DFields.Values )
							{
								field.Id = 0;
								field.set( "visit", svvisit_.Id );
								result = field.DBCreate( conn, transaction, ref error );
								if( !result )
									break;
							}
						}
					}
				}
				catch( Exception ex )
				{
					error = ex.Message;
					result = false;
				}

				// A failure at any step, including an exception, rolls back the visit row and all
				// its fields together.
				if( result )
				{
					transaction.Commit();
				}
				else
				{
					transaction.Rollback();
				}

				// Re-reading from the database replaces svvisit_. After a rollback of a new visit,
				// this clears the unsaved instance again.
				refreshSupervisoryVisit();
				if( !result )
				{
					MessageBox.Show( error );
				}
			}
		}

		private void button4_Click( object sender, EventArgs e )
		{

		}

		private void btnNewSVisit_Click( object sender, EventArgs e )
		{
			openSVVisit();
		}

		private void btnEditSVisit_Click( object sender, EventArgs e )
		{
			openSVVisit();
		}

		private void btnRemoveSVisit_Click( object sender, EventArgs e )
		{
			if( svvisit_ != null && svvisit_.Id != 0 )
			{
				IDbConnection conn = DBUtils.OpenConnection;
				IDbTransaction transaction = DBUtils.BeginTransaction(conn);

				String error = string.Empty;
				bool result = true;
				try
				{
					// The transaction is committed only when Delete reports success; otherwise it
					// is rolled back and the error is shown.
					result = svvisit_.Delete( conn, transaction, ref error );
				}
				catch( Exception ex )
				{
					error = ex.Message;
					result = false;
				}

				if( result )
				{
					transaction.Commit();
				}
				else
				{
					transaction.Rollback();
					MessageBox.Show( error );
				}

				refreshSupervisoryVisit();
			}
		}

		private void btnPrintSVVisit_Click( object sender, EventArgs e )
		{
			if( svvisit_ == null )
				return;

			// The fields are loaded before building the report; the flag passed here is false,
			// unlike the edit path.
			svvisit_.LoadFields( DBUtils.OpenConnection, false );
			Client client = Client.Get( visit_.ClientId );
			SVVisitReport report = new SVVisitReport( client, svvisit_ );
			report.Preview();
		}

		private void button4_Click_1( object sender, EventArgs e )
		{
			ProgressForm p = new ProgressForm();
			p.Show();
			// The single visit is wrapped in a list. The progress form is shown before the send
			// and stopped after it returns.
			RNVisitFacade.SendToCloud( new List<RNVisit>() { visit_ },
					DBUtils.OpenConnection, User.Current.Name, p );
			p.Stop();
			MessageBox.Show( "Sent" );
		}
	}
}
