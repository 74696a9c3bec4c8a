namespace SELRABEX
{
	partial class RNVisitForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose( bool disposing )
		{
			if( disposing && ( components != null ) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.btnDate = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.cobEmployees = new System.Windows.Forms.ComboBox();
			this.label4 = new System.Windows.Forms.Label();
			this.cobStatuses = new System.Windows.Forms.ComboBox();
			this.label5 = new System.Windows.Forms.Label();
			this.btnShift = new System.Windows.Forms.Button();
			this.label6 = new System.Windows.Forms.Label();
			this.teComment = new System.Windows.Forms.TextBox();
			this.btnOk = new System.Windows.Forms.Button();
			this.button2 = new System.Windows.Forms.Button();
			this.btnClient = new System.Windows.Forms.Button();
			this.btnDelete = new System.Windows.Forms.Button();
			this.cobCancel = new System.Windows.Forms.ComboBox();
			this.label7 = new System.Windows.Forms.Label();
			this.chkWarning = new System.Windows.Forms.CheckBox();
			this.label8 = new System.Windows.Forms.Label();
			this.gvDocs = new System.Windows.Forms.DataGridView();
			this.cType = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.gvNewDocs = new System.Windows.Forms.DataGridView();
			this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.label9 = new System.Windows.Forms.Label();
			this.button1 = new System.Windows.Forms.Button();
			this.button3 = new System.Windows.Forms.Button();
			this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.btnRemoveSVisit = new System.Windows.Forms.Button();
			this.btnEditSVisit = new System.Windows.Forms.Button();
			this.btnNewSVisit = new System.Windows.Forms.Button();
			this.btnPrintSVVisit = new System.Windows.Forms.Button();
			this.button4 = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.gvDocs)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.gvNewDocs)).BeginInit();
			this.SuspendLayout();
			// 
			// btnDate
			// 
			this.btnDate.Location = new System.Drawing.Point( 84, 16 );
			this.btnDate.Name = "btnDate";
			this.btnDate.Size = new System.Drawing.Size( 94, 23 );
			this.btnDate.TabIndex = 0;
			this.btnDate.UseVisualStyleBackColor = true;
			this.btnDate.Click += new System.EventHandler( this.btnDate_Click );
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point( 38, 21 );
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size( 33, 13 );
			this.label1.TabIndex = 1;
			this.label1.Text = "Date:";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point( 35, 51 );
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size( 36, 13 );
			this.label2.TabIndex = 2;
			this.label2.Text = "Client:";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point( 15, 81 );
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size( 56, 13 );
			this.label3.TabIndex = 3;
			this.label3.Text = "Employee:";
			// 
			// cobEmployees
			// 
			this.cobEmployees.DisplayMember = "FullName";
			this.cobEmployees.FormattingEnabled = true;
			this.cobEmployees.Location = new System.Drawing.Point( 85, 78 );
			this.cobEmployees.Name = "cobEmployees";
			this.cobEmployees.Size = new System.Drawing.Size( 288, 21 );
			this.cobEmployees.TabIndex = 5;
			this.cobEmployees.SelectedIndexChanged += new System.EventHandler( this.cobEmployees_SelectedIndexChanged );
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point( 29, 111 );
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size( 40, 13 );
			this.label4.TabIndex = 6;
			this.label4.Text = "Status:";
			// 
			// cobStatuses
			// 
			this.cobStatuses.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cobStatuses.FormattingEnabled = true;
			this.cobStatuses.Location = new System.Drawing.Point( 85, 105 );
			this.cobStatuses.Name = "cobStatuses";
			this.cobStatuses.Size = new System.Drawing.Size( 288, 21 );
			this.cobStatuses.TabIndex = 7;
			this.cobStatuses.SelectedIndexChanged += new System.EventHandler( this.cobStatuses_SelectedIndexChanged );
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point( 185, 21 );
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size( 33, 13 );
			this.label5.TabIndex = 8;
			this.label5.Text = "Time:";
			// 
			// btnShift
			// 
			this.btnShift.Location = new System.Drawing.Point( 224, 16 );
			this.btnShift.Name = "btnShift";
			this.btnShift.Size = new System.Drawing.Size( 148, 23 );
			this.btnShift.TabIndex = 9;
			this.btnShift.UseVisualStyleBackColor = true;
			this.btnShift.Click += new System.EventHandler( this.btnShift_Click );
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point( 17, 159 );
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size( 54, 13 );
			this.label6.TabIndex = 10;
			this.label6.Text = "Comment:";
			// 
			// teComment
			// 
			this.teComment.Location = new System.Drawing.Point( 85, 159 );
			this.teComment.MaxLength = 1000;
			this.teComment.Multiline = true;
			this.teComment.Name = "teComment";
			this.teComment.Size = new System.Drawing.Size( 287, 153 );
			this.teComment.TabIndex = 11;
			// 
			// btnOk
			// 
			this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOk.Location = new System.Drawing.Point( 84, 318 );
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size( 75, 23 );
			this.btnOk.TabIndex = 12;
			this.btnOk.Text = "Ok";
			this.btnOk.UseVisualStyleBackColor = true;
			// 
			// button2
			// 
			this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button2.Location = new System.Drawing.Point( 298, 318 );
			this.button2.Name = "button2";
			this.button2.Size = new System.Drawing.Size( 75, 23 );
			this.button2.TabIndex = 13;
			this.button2.Text = "Cancel";
			this.button2.UseVisualStyleBackColor = true;
			// 
			// btnClient
			// 
			this.btnClient.Location = new System.Drawing.Point( 85, 51 );
			this.btnClient.Name = "btnClient";
			this.btnClient.Size = new System.Drawing.Size( 288, 23 );
			this.btnClient.TabIndex = 14;
			this.btnClient.UseVisualStyleBackColor = true;
			this.btnClient.Click += new System.EventHandler( this.btnClient_Click );
			// 
			// btnDelete
			// 
			this.btnDelete.DialogResult = System.Windows.Forms.DialogResult.Abort;
			this.btnDelete.Location = new System.Drawing.Point( 188, 319 );
			this.btnDelete.Name = "btnDelete";
			this.btnDelete.Size = new System.Drawing.Size( 75, 23 );
			this.btnDelete.TabIndex = 15;
			this.btnDelete.Text = "Delete";
			this.btnDelete.UseVisualStyleBackColor = true;
			// 
			// cobCancel
			// 
			this.cobCancel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cobCancel.FormattingEnabled = true;
			this.cobCancel.Location = new System.Drawing.Point( 85, 132 );
			this.cobCancel.Name = "cobCancel";
			this.cobCancel.Size = new System.Drawing.Size( 288, 21 );
			this.cobCancel.TabIndex = 19;
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Location = new System.Drawing.Point( 16, 137 );
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size( 43, 13 );
			this.label7.TabIndex = 18;
			this.label7.Text = "Cancel:";
			// 
			// chkWarning
			// 
			this.chkWarning.AutoSize = true;
			this.chkWarning.BackColor = System.Drawing.Color.Gold;
			this.chkWarning.ForeColor = System.Drawing.Color.Red;
			this.chkWarning.Location = new System.Drawing.Point( 0, 196 );
			this.chkWarning.Name = "chkWarning";
			this.chkWarning.Size = new System.Drawing.Size( 79, 17 );
			this.chkWarning.TabIndex = 20;
			this.chkWarning.Text = "WARNING";
			this.chkWarning.UseVisualStyleBackColor = false;
			// 
			// label8
			// 
			this.label8.AutoSize = true;
			this.label8.Location = new System.Drawing.Point( 410, 187 );
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size( 110, 13 );
			this.label8.TabIndex = 22;
			this.label8.Text = "Assigned Documents:";
			// 
			// gvDocs
			// 
			this.gvDocs.AllowUserToAddRows = false;
			this.gvDocs.AllowUserToDeleteRows = false;
			this.gvDocs.AllowUserToResizeColumns = false;
			this.gvDocs.AllowUserToResizeRows = false;
			this.gvDocs.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.gvDocs.ColumnHeadersVisible = false;
			this.gvDocs.Columns.AddRange( new System.Windows.Forms.DataGridViewColumn[] {
            this.cType} );
			this.gvDocs.Location = new System.Drawing.Point( 413, 212 );
			this.gvDocs.Name = "gvDocs";
			this.gvDocs.ReadOnly = true;
			this.gvDocs.RowHeadersVisible = false;
			this.gvDocs.Size = new System.Drawing.Size( 270, 129 );
			this.gvDocs.TabIndex = 23;
			this.gvDocs.CellMouseDoubleClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler( this.gvDocs_CellMouseDoubleClick );
			// 
			// cType
			// 
			this.cType.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.cType.HeaderText = "Documents:";
			this.cType.Name = "cType";
			this.cType.ReadOnly = true;
			// 
			// gvNewDocs
			// 
			this.gvNewDocs.AllowUserToAddRows = false;
			this.gvNewDocs.AllowUserToDeleteRows = false;
			this.gvNewDocs.AllowUserToResizeColumns = false;
			this.gvNewDocs.AllowUserToResizeRows = false;
			this.gvNewDocs.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.gvNewDocs.ColumnHeadersVisible = false;
			this.gvNewDocs.Columns.AddRange( new System.Windows.Forms.DataGridViewColumn[] {
            this.dataGridViewTextBoxColumn2} );
			this.gvNewDocs.Location = new System.Drawing.Point( 413, 32 );
			this.gvNewDocs.Name = "gvNewDocs";
			this.gvNewDocs.ReadOnly = true;
			this.gvNewDocs.RowHeadersVisible = false;
			this.gvNewDocs.Size = new System.Drawing.Size( 270, 129 );
			this.gvNewDocs.TabIndex = 24;
			this.gvNewDocs.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler( this.gvNewDocs_CellContentClick );
			this.gvNewDocs.CellMouseDoubleClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler( this.gvNewDocs_CellMouseDoubleClick );
			// 
			// dataGridViewTextBoxColumn2
			// 
			this.dataGridViewTextBoxColumn2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.dataGridViewTextBoxColumn2.HeaderText = "Documents:";
			this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
			this.dataGridViewTextBoxColumn2.ReadOnly = true;
			// 
			// label9
			// 
			this.label9.AutoSize = true;
			this.label9.Location = new System.Drawing.Point( 410, 16 );
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size( 89, 13 );
			this.label9.TabIndex = 25;
			this.label9.Text = "New Documents:";
			// 
			// button1
			// 
			this.button1.AutoSize = true;
			this.button1.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ( ( byte )( 0 ) ) );
			this.button1.Image = global::SELRABEX.Properties.Resources.arrowup;
			this.button1.Location = new System.Drawing.Point( 601, 167 );
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size( 38, 33 );
			this.button1.TabIndex = 26;
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler( this.button1_Click );
			// 
			// button3
			// 
			this.button3.AutoSize = true;
			this.button3.Image = global::SELRABEX.Properties.Resources.arrowdown;
			this.button3.Location = new System.Drawing.Point( 645, 167 );
			this.button3.Name = "button3";
			this.button3.Size = new System.Drawing.Size( 38, 33 );
			this.button3.TabIndex = 27;
			this.button3.UseVisualStyleBackColor = true;
			this.button3.Click += new System.EventHandler( this.button3_Click );
			// 
			// dataGridViewTextBoxColumn1
			// 
			this.dataGridViewTextBoxColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.dataGridViewTextBoxColumn1.HeaderText = "Documents:";
			this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
			this.dataGridViewTextBoxColumn1.ReadOnly = true;
			// 
			// btnRemoveSVisit
			// 
			this.btnRemoveSVisit.AutoSize = true;
			this.btnRemoveSVisit.Location = new System.Drawing.Point( 700, 70 );
			this.btnRemoveSVisit.Name = "btnRemoveSVisit";
			this.btnRemoveSVisit.Size = new System.Drawing.Size( 200, 27 );
			this.btnRemoveSVisit.TabIndex = 29;
			this.btnRemoveSVisit.Text = "Remove Supervisory Visit";
			this.btnRemoveSVisit.UseVisualStyleBackColor = true;
			this.btnRemoveSVisit.Click += new System.EventHandler( this.btnRemoveSVisit_Click );
			// 
			// btnEditSVisit
			// 
			this.btnEditSVisit.Location = new System.Drawing.Point( 700, 41 );
			this.btnEditSVisit.Name = "btnEditSVisit";
			this.btnEditSVisit.Size = new System.Drawing.Size( 200, 23 );
			this.btnEditSVisit.TabIndex = 33;
			this.btnEditSVisit.Text = "Edit Supervisory Visit";
			this.btnEditSVisit.UseVisualStyleBackColor = true;
			this.btnEditSVisit.Click += new System.EventHandler( this.btnEditSVisit_Click );
			// 
			// btnNewSVisit
			// 
			this.btnNewSVisit.Location = new System.Drawing.Point( 700, 16 );
			this.btnNewSVisit.Name = "btnNewSVisit";
			this.btnNewSVisit.Size = new System.Drawing.Size( 200, 23 );
			this.btnNewSVisit.TabIndex = 32;
			this.btnNewSVisit.Text = "New Supervisory Visit";
			this.btnNewSVisit.UseVisualStyleBackColor = true;
			this.btnNewSVisit.Click += new System.EventHandler( this.btnNewSVisit_Click );
			// 
			// btnPrintSVVisit
			// 
			this.btnPrintSVVisit.AutoSize = true;
			this.btnPrintSVVisit.Location = new System.Drawing.Point( 700, 103 );
			this.btnPrintSVVisit.Name = "btnPrintSVVisit";
			this.btnPrintSVVisit.Size = new System.Drawing.Size( 200, 27 );
			this.btnPrintSVVisit.TabIndex = 34;
			this.btnPrintSVVisit.Text = "Print Supervisory Visit";
			this.btnPrintSVVisit.UseVisualStyleBackColor = true;
			this.btnPrintSVVisit.Click += new System.EventHandler( this.btnPrintSVVisit_Click );
			// 
			// button4
			// 
			this.button4.Location = new System.Drawing.Point( 700, 137 );
			this.button4.Name = "button4";
			this.button4.Size = new System.Drawing.Size( 200, 23 );
			this.button4.TabIndex = 35;
			this.button4.Text = "Send To Tablet";
			this.button4.UseVisualStyleBackColor = true;
			this.button4.Click += new System.EventHandler( this.button4_Click_1 );
			// 
			// RNVisitForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size( 914, 367 );
			this.Controls.Add( this.button4 );
			this.Controls.Add( this.btnPrintSVVisit );
			this.Controls.Add( this.btnEditSVisit );
			this.Controls.Add( this.btnNewSVisit );
			this.Controls.Add( this.btnRemoveSVisit );
			this.Controls.Add( this.button3 );
			this.Controls.Add( this.button1 );
			this.Controls.Add( this.label9 );
			this.Controls.Add( this.gvNewDocs );
			this.Controls.Add( this.gvDocs );
			this.Controls.Add( this.label8 );
			this.Controls.Add( this.chkWarning );
			this.Controls.Add( this.cobCancel );
			this.Controls.Add( this.label7 );
			this.Controls.Add( this.btnDelete );
			this.Controls.Add( this.btnClient );
			this.Controls.Add( this.button2 );
			this.Controls.Add( this.btnOk );
			this.Controls.Add( this.teComment );
			this.Controls.Add( this.label6 );
			this.Controls.Add( this.btnShift );
			this.Controls.Add( this.label5 );
			this.Controls.Add( this.cobStatuses );
			this.Controls.Add( this.label4 );
			this.Controls.Add( this.cobEmployees );
			this.Controls.Add( this.label3 );
			this.Controls.Add( this.label2 );
			this.Controls.Add( this.label1 );
			this.Controls.Add( this.btnDate );
			this.Name = "RNVisitForm";
			this.Text = "RNVisitForm";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler( this.RNVisitForm_FormClosing );
			this.Load += new System.EventHandler( this.RNVisitForm_Load );
			( ( System.ComponentModel.ISupportInitialize )( this.gvDocs ) ).EndInit();
			( ( System.ComponentModel.ISupportInitialize )( this.gvNewDocs ) ).EndInit();
			this.ResumeLayout( false );
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.Button btnDate;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.ComboBox cobEmployees;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.ComboBox cobStatuses;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Button btnShift;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.TextBox teComment;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button button2;
		private System.Windows.Forms.Button btnClient;
		private System.Windows.Forms.Button btnDelete;
		private System.Windows.Forms.ComboBox cobCancel;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.CheckBox chkWarning;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.DataGridView gvDocs;
		private System.Windows.Forms.DataGridViewTextBoxColumn cType;
		private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
		private System.Windows.Forms.DataGridView gvNewDocs;
		private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Button button3;
		private System.Windows.Forms.Button btnRemoveSVisit;
		private System.Windows.Forms.Button btnEditSVisit;
		private System.Windows.Forms.Button btnNewSVisit;
		private System.Windows.Forms.Button btnPrintSVVisit;
		private System.Windows.Forms.Button button4;
	}
}
