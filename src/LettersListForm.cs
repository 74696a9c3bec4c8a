/*
 * LettersListForm: the MIF and CCNF letters of a client, newest first. Opening one (double-click
 * or Open) opens its editor; a letter the editor returns OK for is saved with Letter.Save.
 */
using System;
using System.Data;
using System.Windows.Forms;

public class LettersListForm : Form
{
    private uint client_;
    private ListView list_ = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false };

    public static void OpenLetterList(uint client)
    {
        new LettersListForm(client).ShowDialog();
    }

    public LettersListForm(uint client)
    {
        client_ = client;
        Client c = Client.Get(client);
        Text = "Letters: " + (c == null ? "" : c.FullName);
        Width = 800; Height = 400;
        StartPosition = FormStartPosition.CenterParent;
        foreach (string h in new string[] { "Date", "Letter", "Change date", "Discharge date", "Comment", "Discharge" }) list_.Columns.Add(h, 110);
        list_.DoubleClick += (s, e) => OpenSelected();
        FlowLayoutPanel buttons = Utils.Dialog.Frame.Buttons(new System.Collections.Generic.Dictionary<string, Action> { { "Open", OpenSelected }, { "Close", Close } });
        Controls.Add(list_);
        Controls.Add(buttons);
        Fill();
    }

    private void Fill()
    {
        Letter.List_t letters = new Letter.List_t();
        Letter.Load(DBUtils.OpenConnection, client_, letters);
        list_.Items.Clear();
        foreach (Letter l in letters)
        {
            Letter.Info i = l.GetInfo;
            list_.Items.Add(new ListViewItem(new string[] { DTime.ToMMddyyyy(i.Date, "/"), i.Name, DTime.ToMMddyyyy(i.ChangeDate, "/"), DTime.ToMMddyyyy(i.DischargeDate, "/"), i.Remark, i.DischargeText }) { Tag = l });
        }
    }

    private void OpenSelected()
    {
        Letter l = list_.SelectedItems.Count > 0 ? list_.SelectedItems[0].Tag as Letter : null;
        if (l == null) return;
        if (Edit(l)) Fill();
    }

    /// <summary>
    /// Opens the editor of the letter's kind and saves the letter when it returns OK.
    /// </summary>
    public static bool Edit(Letter l)
    {
        DialogResult dlg = DialogResult.None;
        if (l.Type == Letter.Types.CCNF && l.CCNF != null) dlg = SELRABEX.CCNFForm.OpenEditor(l);
        else if (l.Type == Letter.Types.MIF && l.MIF != null) dlg = new SELRABEX.MIFForm(l).ShowDialog();
        if (dlg != DialogResult.OK) return false;
        string err = "";
        if (!l.Save(DBUtils.OpenConnection, ref err)) MessageBox.Show(err);
        return true;
    }
}
