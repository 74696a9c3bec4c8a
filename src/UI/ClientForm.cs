/*
 * Shows a single client's record in a form whose layout is read from clientform.xml and whose
 * fields are bound to the client through DateFieldTable events. The constructor builds the table
 * and wires handlers, and LoadClient then fetches a client and fills every field. Each edit the
 * table reports is written back at once through client.UpdateMember inside its own transaction,
 * committed on success and rolled back with the reason shown on failure. The blockSignals flag is
 * raised while fields are filled or handlers wired, so those writes are skipped during that time.
 * Ids added through AddClient drive the prior/next buttons and the history window.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using SELRABEX;

namespace UI
{
    public class ClientForm : Form
    {
        /// <summary>
        /// One tooltip provider shared by every button that gets a hint in MakeEvents.
        /// </summary>
        ToolTip tt = new ToolTip();
        /// <summary>
        /// The client whose data is on screen; set by LoadClient and read by every handler, so
        /// handlers assume a client has been loaded.
        /// </summary>
        private global::Client client = null;
        private TableLayoutFormat tableFormat = null;
        /// <summary>
        /// Maps member names from the XML layout to their controls and raises the get/set events
        /// that this form answers.
        /// </summary>
        private DateFieldTable tbl = new DateFieldTable();
        /// <summary>
        /// Ordered ids used for prior/next navigation and for the decoders in OpenHistory; the
        /// order of AddClient calls sets the order of navigation.
        /// </summary>
        private List<uint> clients_ = new List<uint>();
        private DateTime dt_ = DateTime.Now.Date; 
        /// <summary>
        /// True only when the layout loaded and the table was built; LoadClient refuses to load
        /// anything otherwise.
        /// </summary>
        private bool ok = false;
        /// <summary>
        /// While true, the Set*Member handlers do nothing, so filling controls from the client
        /// doesn't write those values back to the database.
        /// </summary>
        private bool blockSignals = false;

        /// <summary>
        /// Appends without checking for duplicates. Prior/next targets are worked out in Fill, so
        /// an id added after a client is loaded only affects navigation from the next load on.
        /// </summary>
        public void AddClient(uint id)
        {
            clients_.Add(id);
        }

        public ClientForm()
        {
            InitializeComponent();

            tableFormat = new TableLayoutFormat();
            // Both steps must succeed before events are wired; if either fails the form stays
            // empty and ok stays false.
            if (LoadTableFormat()
                && tbl.Make(tableFormat, layoutTable, global::DBUtils.OpenConnection))
            {
                MakeEvents();
                ok = true;
            }
        }

        public bool LoadClient(uint id)
        {
            if (ok)
            {
                // The fetched client replaces the field before Fill runs, because the table's get
                // handlers read the field, not Fill's parameter.
                client = global::Client.Get(id);

                return Fill(client);
            }
            else
                return false;
        }

        TextBox TEProgram { get { return tbl["program"] as TextBox; } }

        /// <summary>
        /// Reads clientform.xml from the working directory and scans its nodes for the first
        /// element named TABLE, in any letter case, that tableFormat accepts. The caption is set
        /// only on that success. Returns false when the file is missing or no TABLE element loads.
        /// </summary>
        bool LoadTableFormat()
        {
            string xml_filename = "clientform.xml";
            if (System.IO.File.Exists(xml_filename))
            {
                string xml_content = System.IO.File.ReadAllText(xml_filename);
                System.Xml.XmlTextReader xmlTable = new System.Xml.XmlTextReader(xml_content, System.Xml.XmlNodeType.Document, null);

                while (xmlTable.Read())
                {
                    if (xmlTable.Name.ToUpper() == "TABLE" && xmlTable.NodeType == System.Xml.XmlNodeType.Element)
                    {
                        if (tableFormat.LoadXml(xmlTable))
                        {
	                        Text = "Customer's data edit form";
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Returns at most len leading characters, for example left("abcdef", 3) gives "abc";
        /// shorter text comes back unchanged.
        /// </summary>
        string left(string text, int len)
        {
            if (text.Length > len)
                return text.Substring(0, len);
            else
                return text;
        }
        void MakeEvents()
        {
            // Raised for the whole wiring so control changes made here can't trigger database
            // writes.
            blockSignals = true;

 	        tbl["btnShowRealAddress"].Click += new EventHandler(ShowRealAddress);
            tbl["btnShowLegalAddress"].Click += new EventHandler(ShowLegalAddress);

            tbl["btnCopyFromLegalAddress"].Click += new EventHandler(CopyFromLegalAddress);

            tbl["btnRegistration"].Click += new EventHandler(Registration_Click);
            tbl["btnOutPackage"].Click += new EventHandler(OutPackage_Click);
            tbl["btnProgressNote"].Click += new EventHandler(ProgressNote_Click);

            tbl.GetDateMember += new DateFieldTable.GetDateEvent(tbl_GetDateMember);
            tbl.SetDateMember += new DateFieldTable.SetDateEvent(tbl_SetDateMember);
            tbl.GetTextMember += new DateFieldTable.GetTextEvent(tbl_GetTextMember);
            tbl.SetValueMember += new DateFieldTable.SetValueEvent(tbl_SetValueMember);
            tbl.GetValueMember += new DateFieldTable.GetValueEvent(tbl_GetValueMember);
            tbl.SetIdListMember += new DateFieldTable.SetIdListEvent(tbl_SetIdListMember);
            tbl.GetIdListMember += new DateFieldTable.GetIdListEvent(tbl_GetIdListMember);
            tbl.ClickButtonMember += new DateFieldTable.ClickButton(tbl_ClickButtonMember);
 
            // Both buttons share one handler; the target client id travels in each button's Tag,
            // which Fill sets.
            tbl["btnPriorClient"].Click+=new EventHandler(btnChangeClient_Click);
            tbl["btnNextClient"].Click+=new EventHandler(btnChangeClient_Click);

            Button b;

            // Both print buttons lose their text and show print.gif, loaded by relative path from
            // the working directory.
            b = tbl["btnCIReport"] as Button;
            b.Text = "";
            b.Image = new System.Drawing.Bitmap("print.gif");
            tt.SetToolTip(b, "Preview/Print Client's Information");
        	b.Click+=new EventHandler(btnCIPrint_Click);

            b = tbl["btnCEIReport"] as Button;
            b.Text = "";
            b.Image = new System.Drawing.Bitmap("print.gif");
            tt.SetToolTip(b, "Preview/Print Client's Emergency Information");
            b.Click+=new EventHandler(btnCEIPrint_Click);

            b = tbl["btnViewLetters"] as Button; 
            tt.SetToolTip(b, "View all MIFs/CCNFs for client");
            b.Click += new EventHandler(ViewLetters);

            b = tbl["btnCreateLetter"] as Button;
            b.Click += new EventHandler(CreateLetter);
            tt.SetToolTip(b, "Create new MIF/CCNF for client");

            b = tbl["btnHistory"] as Button;
            b.Click += new EventHandler(OpenHistory);

            b = tbl["btnPharmacy"] as Button;
            b.Click += new EventHandler(SetPharmacy);
            tt.SetToolTip(b, "Set Pharmacy for client");

            blockSignals = false;
        }

        /// <summary>
        /// Opens a pharmacy picker and stores the choice only when it differs from the client's
        /// current PharmacyId; cancelling or picking the same pharmacy changes nothing.
        /// </summary>
        void SetPharmacy(object sender, EventArgs e)
        {
            Utils.DataGrid<TELBELIA.DomainModel.PCS.Pharmacy> grid = new Utils.DataGrid<TELBELIA.DomainModel.PCS.Pharmacy>();
            grid.NotNull(x => x.Name, x => x.Phone);
            grid.GetConnection = () => CMN.Adapt.Open;
            grid.FilterPanel = new Utils.TextSearchFilterPanel<TELBELIA.DomainModel.PCS.Pharmacy>() { RefreshOnChange = true };

            TELBELIA.DomainModel.PCS.Pharmacy pharmacy =
                Utils.DataGridDialog.SelectSingle(grid);

            if (pharmacy != null && client.PharmacyId != pharmacy.Id)
            {
                IDbConnection conn = DBUtils.OpenConnection;
                IDbTransaction tran = DBUtils.BeginTransaction(conn);

                string reason = "";
                if (client.UpdateMember(conn, tran, "Pharmacy", pharmacy.Id, ref reason))
                {
                    tran.Commit();

                    // If the cached pharmacy list doesn't know the new id yet, it is reloaded
                    // before the Pharmacy field is refilled from it.
                    if (global::PharmacyOld.Find(pharmacy.Id) == null)
                        global::PharmacyOld.LoadPharmacys();
                    tbl.FillMembers("Pharmacy");
                }
                else
                {
                    tran.Rollback();
                    MessageBox.Show(reason);
                }
            }
        }

        /// <summary>
        /// After the modal list closes, the Registration button is recoloured, since packages may
        /// have been completed or added.
        /// </summary>
        void Registration_Click(object sender, EventArgs e)
        {
            RegDoc.RegDocsListForm f = new RegDoc.RegDocsListForm(client.Id, client.FullName, RegDocLocal.Packages(client.Id, RegDoc.DocType.SubGroup.Registration), RegDoc.DocType.SubGroup.Registration);
            f.ShowDialog();
            FillRegDocsInfo();
        }

        void OutPackage_Click(object sender, EventArgs e)
        {
            RegDoc.RegDocsListForm f = new RegDoc.RegDocsListForm(client.Id, client.FullName, RegDocLocal.Packages(client.Id, RegDoc.DocType.SubGroup.Out), RegDoc.DocType.SubGroup.Out);
            f.ShowDialog();
            FillOutDocsInfo();
        }

        void ProgressNote_Click(object sender, EventArgs e)
        {
            ProgressNoteListForm pnf = new ProgressNoteListForm(client);
            pnf.ShowDialog();
        }

        void OpenHistory(object sender, EventArgs e)
        {
            // Record types shown in the client's general history, filtered by the client id as
            // object id.
            History.Types[] types = new History.Types[]
            {
                History.Types.Client,
                History.Types.Enroll,
                History.Types.Program,
                History.Types.Schedule,
                History.Types.ScheduleLine,
                History.Types.MedProfile,
                History.Types.MIF,
                History.Types.CCNF,
                History.Types.Letter,
                History.Types.Diagnosis,
                History.Types.DiagnosisRecord
            };

            // Visit record types are not keyed by the client, so their decoder is filtered by a
            // client value instead.
            History.Types[] visit_types = new History.Types[]
            {
                History.Types.SELRABEXVisit,
                History.Types.RNVisit,
                History.Types.EMPVisit
            };

            List<uint> types_ = new List<uint>();
            List<uint> visit_types_ = new List<uint>();
            foreach (History.Types t in types) types_.Add((uint)t);
            foreach (History.Types t in visit_types) visit_types_.Add((uint)t);

            Common.HistoryRecord.Decoder select_decoder = null;
            List<Common.HistoryRecord.Decoder> decoders_ = new List<Common.HistoryRecord.Decoder>();

            // Two decoders per listed client, one general and one for visits. For clients_ [5, 9]
            // that gives four tabs: general and visits for 5, then the same for 9.
            foreach (uint client_id in clients_)
            {
                History.DefaultDecoder d = new History.DefaultDecoder
                (
                    types_.ToArray(),
                    global::Client.Get(client_id).FullName + ": General"
                );

                History.DefaultDecoder v = new History.DefaultDecoder
                (
                    visit_types_.ToArray(),
                    global::Client.Get(client_id).FullName + ": Visits"
                );

                d.ObjectId = client_id;
                // Object id 0 with the value filter "client<=>id" picks visit records by their
                // client value rather than by object id.
                v.ObjectId = 0;
                v.ValueFilter = "client<=>" + client_id;

                // The current client's general decoder is selected once the window opens; if the
                // client isn't in clients_ it stays null.
                if (client_id == client.Id)
                {
                    select_decoder = d;
                }

                decoders_.Add(d);
                decoders_.Add(v);
            }

            // Any open history window is closed first so it is rebuilt with the current decoders.
            HistoryForm.CloseHistory();
            HistoryForm.Open(decoders_.ToArray());
            HistoryForm.SetDecoder(select_decoder);
        }

        /// <summary>
        /// Turns a stored comma list into ids, for example "3,7" gives [3, 7]; empty entries are
        /// dropped, so an empty string gives an empty list.
        /// </summary>
        void tbl_GetIdListMember(object sender, DateFieldTable.GetIdListArgs e)
        {
            string[] id_list_str = client.getString(e.Member).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            e.Value = new List<uint>();
            foreach (string s in id_list_str)
                e.Value.Add(Convert.ToUInt32(s));
        }

        /// <summary>
        /// Stores the id list back as a comma string; a null list is saved as an empty string.
        /// </summary>
        void tbl_SetIdListMember(object sender, DateFieldTable.SetIdListArgs e)
        {
            if (e.Member.Length > 0 && !blockSignals)
            {
                List<uint> val = new List<uint>();
                if (e.NewValue != null) val = e.NewValue;

                List<string> val_s = new List<string>();
                foreach (uint u in val)
                    val_s.Add(u.ToString());

                IDbConnection conn = global::DBUtils.OpenConnection;
                IDbTransaction tran = global::DBUtils.BeginTransaction(conn);

                string reason = "";
                if (client.UpdateMember(conn, tran, e.Member, String.Join(",", val_s.ToArray()), ref reason))
                {
                    tran.Commit();
                    // Cancel is cleared only after a successful commit; on failure it is left as
                    // the table set it and the reason is shown.
                    e.Cancel = false;
                }
                else
                {
                    tran.Rollback();
                    MessageBox.Show(reason);
                }
            }
        }

        void ViewLetters(object sender, EventArgs e)
        {
            LettersListForm.OpenLetterList(client.Id);
        }

        void CreateLetter(object sender, EventArgs e)
        {
            Letter letter = null;

            // Tries today and each of the next 13 days, 14 dates in all, and keeps the first
            // letter that can be created.
            for (int i = 0; i < 14; i++)
            {
                DateTime date = DateTime.Now.Date.AddDays(i);

                letter = Letter.Create(client, date, false);

                if (letter != null) { break; };
            }

            if (letter == null)
            {
                MessageBox.Show("Cann't create MIF or CCNF for this client on current date and next 2 weeks");
                return;
            }

            // Stays None for letter types other than CCNF and MIF, so such a letter is neither
            // edited nor saved.
            DialogResult dlg = DialogResult.None;

            if (letter.Type == Letter.Types.CCNF)
            {
                dlg = SELRABEX.CCNFForm.OpenEditor(letter);
            }
            else if (letter.Type == Letter.Types.MIF)
            {
                SELRABEX.MIFForm mif_form = new SELRABEX.MIFForm(letter);
                dlg = mif_form.ShowDialog();
            }

            if (dlg == System.Windows.Forms.DialogResult.OK)
            {
                string reason = "";
                // This local ok is separate from the form's ok field. The letter is saved only
                // when the editor returned OK.
                bool ok = letter.Save(global::DBUtils.OpenConnection, ref reason);

                if (!ok)
                {
                    MessageBox.Show(reason);
                }
            }
        }

        /// <summary>
        /// Handles buttons embedded in table fields, chosen by member name. Most open a modal
        /// editor and then refill either that member or, for enrollment, program and CCP dates,
        /// every member.
        /// </summary>
        void tbl_ClickButtonMember(object sender, DateFieldTable.ClickButtonArgs e)
        {
            if (e.Member == "Language")
            {
                // The dialog lists every language and is pre-checked with those in the client's
                // stored comma id list.
                Utils.Dialog.AskItemList dlg = new Utils.Dialog.AskItemList(Employee.Language.Items.Values.ToArray(), "Id", "Name");
                dlg.AddValues(Employee.Language.FromIdListItems(client.getString("Language")).ToArray());
                if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    List<string> ids = new List<string>();

                    foreach (Employee.Language i in dlg.Values)
                    {
                        ids.Add(i.Id.ToString());
                    }

                    // The new comma id list is returned through the event args, not written here,
                    // and RefreshValue asks the table to redisplay the field.
                    e.NewValue = String.Join(",", ids.ToArray());
                    e.CancelFieldUpdate = false;
                    e.RefreshValue = true;
                }
            }
            else if (e.Member == "refferal")
            { 
                // The field is refilled only when the screening form reports a change.
                if (Ref.ScreeningForm.Open(DBUtils.OpenConnection, client.FirstName, client.LastName, client.SSNReport))
                {
                    tbl.FillMembers(e.Member);
                }
            }
            else if (e.Member == "emroominfo")
            {
                EmRoomForm f = new EmRoomForm(client);
                f.ShowDialog();

                tbl.FillMembers(e.Member);
            }
            else if (e.Member == "tbtestinfo")
            {
                TBTestForm f = new TBTestForm(client);
                f.ShowDialog();

                tbl.FillMembers(e.Member);
            }
            else if (e.Member == "ScheduleLines")
            {
                ScheduleItemForm f = new ScheduleItemForm(client);
                f.ShowDialog();

                tbl.FillMembers(e.Member);
            }
            else if (e.Member == "ICD9")
            {
                SELRABEX.DiagnosisItemForm f = new SELRABEX.DiagnosisItemForm(client);
                f.ShowDialog();

                tbl.FillMembers(e.Member);
            }
            else if (e.Member == "ICD10")
            {
                SELRABEX.DiagnosisItemForm f = new SELRABEX.DiagnosisItemForm(client);
                f.ShowDialog();

                tbl.FillMembers(e.Member);
            }
            else if (e.Member == "EnrollDate" || e.Member == "DischargeDate")
            {
                // Enroll and discharge dates come from one enrollment history editor; the whole
                // table is refilled afterwards.
                Common.StateDataItemForm f = new Common.StateDataItemForm(
                        client.Id,
                        client.Profile,
                        typeof(Client.EnrollItem),
                        Client.EnrollItem.Titles,
                        new Client.EnrollItem.Factory());
                f.ShowDialog();

                tbl.FillMembers();
            }
            else if (e.Member == "Program" || e.Member == "ProgramDate")
            {
                Common.StateDataItemForm f = new Common.StateDataItemForm(
                        client.Id,
                        client.Profile,
                        typeof(Client.ProgramItem),
                        Client.ProgramItem.GetTitles,
                        new Client.ProgramItem.Factory());
                f.ShowDialog();

                tbl.FillMembers();
            }
            else if (e.Member == "CCPFrom" || e.Member == "CCPTo")
            {
                if (client != null)
                {
                    CCPItemForm f = new CCPItemForm(client);
                    f.ShowDialog();

                    tbl.FillMembers();
                }
            }
            else if (e.Member == "medprofile")
            {
                // Nothing is refilled after the medication profile editor closes.
                MedProfileForm f = new MedProfileForm(client);
                f.ShowDialog();
            }
            else if (e.Member == "map")
            {
                // Directions run from the company's address to the client's map address; both are
                // escaped, and a missing map address becomes an empty destination.
                string from_address = Company.Address + ", " + Company.City + ", " + Company.State + " " + Company.Zip;
                string to_address = client.getString("mapaddress");

                string path = string.Format("http://maps.google.com/maps?f=d&source=s_d&saddr={0}&daddr={1}&hl=en&output=html", Uri.EscapeDataString(from_address), Uri.EscapeDataString(to_address ?? ""));
                // xdg-open opens the link in the desktop's default browser.
                System.Diagnostics.Process.Start("xdg-open", path);
            }
        }

        /// <summary>
        /// Copies the six legal address parts into the r_ members in one transaction. After the
        /// first failed update the rest are skipped, reason holds that failure, and everything
        /// rolls back. The r_ fields are refilled either way.
        /// </summary>
        void CopyFromLegalAddress(object sender, EventArgs e)
        {
            IDbConnection conn = DBUtils.OpenConnection;
            IDbTransaction tran = DBUtils.BeginTransaction(conn);

            string reason = "";
            bool ok;
            ok = client.UpdateMember(conn, tran, "r_address", client.getString("Address"), ref reason);
            ok = ok ? client.UpdateMember(conn, tran, "r_room", client.getString("Room"), ref reason) : ok;
            ok = ok ? client.UpdateMember(conn, tran, "r_city", client.getString("City"), ref reason) : ok;
            ok = ok ? client.UpdateMember(conn, tran, "r_state", client.getString("State"), ref reason) : ok;
            ok = ok ? client.UpdateMember(conn, tran, "r_zip", client.getString("Zip"), ref reason) : ok;
            ok = ok ? client.UpdateMember(conn, tran, "r_county", client["County"], ref reason) : ok;
            if (ok)
            {
                tran.Commit();
            }
            else
            {
                tran.Rollback();
                MessageBox.Show(reason);
            }

            tbl.FillMembers("r_");
        }

        /// <summary>
        /// Shows the legal address group and hides the real one. The pink background stays after
        /// ShowRealAddress, which does not reset it.
        /// </summary>
        void ShowLegalAddress(object sender, EventArgs e)
        {
            GroupBox legaladdressBox = tbl["legalAddress"].Parent as GroupBox;
            GroupBox realaddressBox = tbl["realAddress"].Parent as GroupBox;

            legaladdressBox.Visible = true;
            realaddressBox.Visible = false;

            legaladdressBox.BackColor = System.Drawing.Color.Pink;
        }

        void ShowRealAddress(object sender, EventArgs e)
        {
            GroupBox legaladdressBox = tbl["legalAddress"].Parent as GroupBox;
            GroupBox realaddressBox = tbl["realAddress"].Parent as GroupBox;

            legaladdressBox.Visible = false;
            realaddressBox.Visible = true;
        }
        /// <summary>
        /// Previews the client information report as of today; does nothing when no client is
        /// loaded.
        /// </summary>
        void btnCIPrint_Click(object sender, EventArgs e)
        {
            if (client != null)
            {
                Reports.ClientInformation report_page = new Reports.ClientInformation(
                    client,
                    DateTime.Now.Date);

                report_page.Preview();
            }
        }
        void btnCEIPrint_Click(object sender, EventArgs e)
        {
            if (client != null)
            {
                Reports.ClientEmergencyInformation report_page = new Reports.ClientEmergencyInformation(
                    client,
                    DateTime.Now.Date);

                report_page.Preview();
            }
        }
        /// <summary>
        /// Supplies display text for a field: language names for the stored ids, fixed captions for
        /// the medprofile and map buttons, and a referral name looked up by SSNReport (empty if
        /// unknown). Any other non-empty member is read from the client.
        /// </summary>
        void tbl_GetValueMember(object sender, DateFieldTable.GetValueArgs e)
        {
            if (e.Member == "Language")
            {
                e.Value = String.Join(",", Employee.Language.FromIdListNames(client.getString("Language")));
            }
            else if (e.Member == "medprofile")
            {
                e.Value = "Medication Profile";
            }
            else if (e.Member == "map")
            {
                e.Value = "Map Address";
            }
            else if (e.Member == "refferal")
            {
                uint id = Ref.ScreeningForm.GetRef(this.client.SSNReport, DBUtils.OpenConnection);
                e.Value = Ref.Refferal.Refs.ContainsKey(id) ? Ref.Refferal.Refs[id].Name : "";
            }
            else if (e.Member.Length > 0)
            {
                e.Value = client.getValue(e.Member);
            }
        }

        /// <summary>
        /// The Tag holds a uint client id put there by Fill; a button without one does nothing.
        /// </summary>
        void btnChangeClient_Click(object sender, EventArgs e)
        {
            Button btn = sender as Button;
            if (btn != null && btn.Tag != null)
            {
                uint client_id = Convert.ToUInt32(btn.Tag);
                // Loading the neighbour also reruns Fill, which points both buttons relative to
                // the new client.
                LoadClient(client_id);
            }
        }
        void tbl_SetValueMember(object sender, DateFieldTable.SetValueArgs e)
        {
            if (e.Member.Length > 0 && !blockSignals)
            {
                IDbConnection conn = global::DBUtils.OpenConnection;
                IDbTransaction tran = global::DBUtils.BeginTransaction(conn);

                string reason = "";
                if (client.UpdateMember(conn, tran, e.Member, e.NewValue, ref reason))
                {
                    tran.Commit();
                    e.Cancel = false;
                }
                else
                {
                    tran.Rollback();
                    MessageBox.Show(reason);
                }
            }
        }
        /// <summary>
        /// The text is null when the member's value isn't a string.
        /// </summary>
        void tbl_GetTextMember(object sender, DateFieldTable.GetTextArgs e)
        {
            if (e.Member.Length > 0)
            {
                e.Text = client[e.Member] as string;
            }
        }
        void tbl_SetDateMember(object sender, DateFieldTable.SetDateArgs e)
        {
            if (e.Member.Length > 0 && !blockSignals)
            {
                IDbConnection conn = global::DBUtils.OpenConnection;
                IDbTransaction tran = global::DBUtils.BeginTransaction(conn);

                string reason = "";
                if (client.UpdateMember(conn, tran, e.Member, e.NewValue, ref reason))
                {
                    tran.Commit();
                    e.Cancel = false;
                }
                else
                {
                    tran.Rollback();
                    MessageBox.Show(reason);
                }
            }
        }
        /// <summary>
        /// The date is null when the member's value isn't a DTime.
        /// </summary>
        void tbl_GetDateMember(object sender, DateFieldTable.GetDateArgs e)
        {
            if (e.Member.Length > 0)
            {
                e.date = client[e.Member] as DTime;
            }
        }

        /// <summary>
        /// Turns the button red with white text and adds the date of the first uncompleted
        /// registration package, as MM/dd/yyyy with slashes; with no such package the default
        /// colours and plain caption return.
        /// </summary>
        void FillRegDocsInfo()
        {
            Button btn = tbl["btnRegistration"] as Button;
            if (btn != null)
            {
                DTime dt = RegDoc.Document.FirstUncomplitedPackage(CMN.Adapt.Open, client.Id, RegDoc.DocType.SubGroup.Registration);
                btn.BackColor = dt == null ? System.Drawing.SystemColors.ButtonFace : System.Drawing.Color.Red;
                btn.ForeColor = dt == null ? System.Drawing.SystemColors.WindowText : System.Drawing.Color.White;
                btn.Text = "Registration" + (dt == null ? "" : " (" + DTime.ToMMddyyyy(dt, "/") + ")");
            }
        }
        void FillOutDocsInfo()
        {
            Button btn = tbl["btnOutPackage"] as Button;
            if (btn != null)
            {
                DTime dt = RegDoc.Document.FirstUncomplitedPackage(CMN.Adapt.Open, client.Id, RegDoc.DocType.SubGroup.Out);
                btn.BackColor = dt == null ? System.Drawing.SystemColors.ButtonFace : System.Drawing.Color.Red;
                btn.ForeColor = dt == null ? System.Drawing.SystemColors.WindowText : System.Drawing.Color.White;
                btn.Text = "Outcoming Packages" + (dt == null ? "" : " (" + DTime.ToMMddyyyy(dt, "/") + ")");
            }
        }
        
        /// <summary>
        /// Fills every field and both package buttons while signals are blocked, then enables
        /// prior/next from the client's position in clients_. For clients_ [5, 9, 12] and client 9,
        /// idx is 1, so Prior targets 5 and Next targets 12. If the client isn't listed, idx is -1,
        /// so only Next is enabled and it targets the first id. Always returns true.
        /// </summary>
        bool Fill(global::Client client)
        {
            blockSignals = true;
            tbl.FillMembers();
            FillRegDocsInfo();
            FillOutDocsInfo();
            blockSignals = false;

            // Both start disabled so a button with no neighbour keeps no stale Tag-driven
            // navigation.
            tbl["btnPriorClient"].Enabled = false;
            tbl["btnNextClient"].Enabled = false;
            if (clients_.Count > 0)
            {
                int idx = clients_.IndexOf(client.Id);
                if (idx > 0)
                {
                    tbl["btnPriorClient"].Enabled = true;
                    tbl["btnPriorClient"].Tag = clients_[idx - 1];
                }
                if (idx < clients_.Count - 1)
                {
                    tbl["btnNextClient"].Enabled = true;
                    tbl["btnNextClient"].Tag = clients_[idx + 1];
                }
            }

            return true;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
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
            // ClientForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ClientSize = new System.Drawing.Size(116, 0);
            this.Controls.Add(this.layoutTable);
            this.Name = "ClientForm";
            this.Text = "ClientForm";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
	
           /// <summary>
           /// The panel DateFieldTable.Make fills with the controls described by the XML layout.
           /// </summary>
           private System.Windows.Forms.TableLayoutPanel layoutTable;
	       private System.ComponentModel.IContainer components = null;

    }
}
