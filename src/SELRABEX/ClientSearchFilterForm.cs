/*
 * Lets the user edit a client search filter, changing the Client.SearchFilter passed to the
 * constructor in place rather than a copy. The constructor fills both combo boxes and shows the
 * filter's current cultures and month group. Picking a culture adds its id to the filter and
 * rebuilds the list, Reset empties it, and the month combo writes its item id straight into
 * EnrollInMonth.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;

using CMN;
using DataModel;


namespace SELRABEX {
  public class ClientSearchFilterForm : System.Windows.Forms.Form {
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.ListBox lstCultures;
    private System.Windows.Forms.ComboBox cobCultures;
    private System.Windows.Forms.Button button1;
    private System.Windows.Forms.Button button2;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.ComboBox cobEnrollMonths;
    /// <summary>
    /// Set once in the constructor; every handler writes to it directly, so edits reach the
    /// caller's object as soon as they are made.
    /// </summary>
    private Client.SearchFilter filter_=null;

    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    public ClientSearchFilterForm(Client.SearchFilter filter) {
      InitializeComponent();
      filter_=filter;

      // Id 0 marks the placeholder; the selection handler ignores ids of 0, so selecting index 0
      // here and after each pick adds nothing.
      cobCultures.Items.Add(DictItem.Special(0, "<Choose Culture>"));
      foreach( DictItem ci in Culture.Items ) {
        cobCultures.Items.Add(ci);
      }
      cobCultures.DisplayMember = "Name";
      cobCultures.SelectedIndex = 0;
      RefreshCultures();

      cobEnrollMonths.Items.Add(DictItem.Special(0, "<Any Month>"));
      // Builds three quarterly groups: i=0 takes Months[0,3,6,9], i=1 takes [1,4,7,10], i=2 takes
      // [2,5,8,11]; ids are i+1, so each item's index equals its id.
      for (uint i = 0; i <= 2; i++) {
        List<string> sl = new List<string>();
        for (int j = 0; j <= 3; j++) sl.Add(DTime.Months[j * 3 + i]);
        cobEnrollMonths.Items.Add(DictItem.Special(i+1, String.Join(", ", sl.ToArray())));
      }
      // Shows the filter's own month group; the selection handler writes the same value back.
      cobEnrollMonths.SelectedIndex = (int)filter_.EnrollInMonth;
      cobEnrollMonths.DisplayMember = "Name";
    }

    private void RefreshCultures() {
      lstCultures.Items.Clear();
      // Rebuilds the whole list from the filter's ids, looking each one up in Culture.Items so the
      // list always mirrors filter_.Cultures.
      foreach (uint clt in filter_.Cultures) {
        lstCultures.Items.Add(DictItem.FindItem(clt, Culture.Items));
      }
      lstCultures.DisplayMember = "Name";
    }
    
    private void button2_Click(object sender, System.EventArgs e) {
      filter_.Cultures.Clear();
      RefreshCultures();
    }

    private void cobCultures_SelectedIndexChanged(object sender, System.EventArgs e) {
      DictItem di = cobCultures.SelectedItem as DictItem;
      // Skips the placeholder and any culture already in the filter, so Cultures never holds
      // duplicates.
      if (di != null && di.Id > 0 && !filter_.Cultures.Contains(di.Id)) {
        filter_.Cultures.Add(di.Id);
        RefreshCultures();
        // Returning to the placeholder raises this event again, but its id of 0 stops the nested
        // call at the check above.
        cobCultures.SelectedIndex = 0;
      }
    }

    private void button1_Click(object sender, System.EventArgs e) {

    }

    private void cobEnrollMonths_SelectedIndexChanged(object sender, System.EventArgs e) {
      // Stores 0 for "<Any Month>" or 1 to 3 for a quarterly group.
      filter_.EnrollInMonth = (cobEnrollMonths.SelectedItem as DictItem).Id;
    }

    #region Windows Forms Designer generated code
    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing ) {
      if( disposing ) {
				if( components != null ) {
					components.Dispose();
				}
      }
      base.Dispose( disposing );
    }

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
      this.label1 = new System.Windows.Forms.Label();
      this.lstCultures = new System.Windows.Forms.ListBox();
      this.cobCultures = new System.Windows.Forms.ComboBox();
      this.button1 = new System.Windows.Forms.Button();
      this.button2 = new System.Windows.Forms.Button();
      this.label2 = new System.Windows.Forms.Label();
      this.cobEnrollMonths = new System.Windows.Forms.ComboBox();
      this.SuspendLayout();
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.Location = new System.Drawing.Point(13, 13);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(48, 13);
      this.label1.TabIndex = 0;
      this.label1.Text = "Cultures:";
      // 
      // lstCultures
      // 
      this.lstCultures.FormattingEnabled = true;
      this.lstCultures.Location = new System.Drawing.Point(68, 13);
      this.lstCultures.Name = "lstCultures";
      this.lstCultures.Size = new System.Drawing.Size(120, 121);
      this.lstCultures.TabIndex = 1;
      // 
      // cobCultures
      // 
      this.cobCultures.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cobCultures.FormattingEnabled = true;
      this.cobCultures.Location = new System.Drawing.Point(68, 141);
      this.cobCultures.Name = "cobCultures";
      this.cobCultures.Size = new System.Drawing.Size(121, 21);
      this.cobCultures.TabIndex = 3;
      this.cobCultures.SelectedIndexChanged += new System.EventHandler(this.cobCultures_SelectedIndexChanged);
      // 
      // button1
      // 
      this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.button1.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.button1.Location = new System.Drawing.Point(0, 176);
      this.button1.Name = "button1";
      this.button1.Size = new System.Drawing.Size(657, 23);
      this.button1.TabIndex = 4;
      this.button1.Text = "Ok";
      this.button1.UseVisualStyleBackColor = true;
      this.button1.Click += new System.EventHandler(this.button1_Click);
      // 
      // button2
      // 
      this.button2.Location = new System.Drawing.Point(0, 140);
      this.button2.Name = "button2";
      this.button2.Size = new System.Drawing.Size(62, 23);
      this.button2.TabIndex = 5;
      this.button2.Text = "Reset";
      this.button2.UseVisualStyleBackColor = true;
      this.button2.Click += new System.EventHandler(this.button2_Click);
      // 
      // label2
      // 
      this.label2.AutoSize = true;
      this.label2.Location = new System.Drawing.Point(195, 13);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(59, 13);
      this.label2.TabIndex = 6;
      this.label2.Text = "Enrolled in:";
      // 
      // cobEnrollMonths
      // 
      this.cobEnrollMonths.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cobEnrollMonths.FormattingEnabled = true;
      this.cobEnrollMonths.Location = new System.Drawing.Point(255, 10);
      this.cobEnrollMonths.Name = "cobEnrollMonths";
      this.cobEnrollMonths.Size = new System.Drawing.Size(161, 21);
      this.cobEnrollMonths.TabIndex = 7;
      this.cobEnrollMonths.SelectedIndexChanged += new System.EventHandler(this.cobEnrollMonths_SelectedIndexChanged);
      // 
      // ClientSearchFilterForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(657, 199);
      this.Controls.Add(this.cobEnrollMonths);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.button2);
      this.Controls.Add(this.button1);
      this.Controls.Add(this.cobCultures);
      this.Controls.Add(this.lstCultures);
      this.Controls.Add(this.label1);
      this.Name = "SearchFilterForm";
      this.Text = "Search Clients";
      this.ResumeLayout(false);
      this.PerformLayout();

    }
		#endregion
		#endregion
  }
}
