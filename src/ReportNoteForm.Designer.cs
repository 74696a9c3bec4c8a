partial class ReportNoteForm
{
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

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

    private void InitializeComponent()
    {
        this.dtpFrom = new System.Windows.Forms.DateTimePicker();
        this.button2 = new System.Windows.Forms.Button();
        this.button1 = new System.Windows.Forms.Button();
        this.label1 = new System.Windows.Forms.Label();
        this.dtpTo = new System.Windows.Forms.DateTimePicker();
        this.button3 = new System.Windows.Forms.Button();
        this.te = new System.Windows.Forms.TextBox();
        this.SuspendLayout();
        // 
        // dtpFrom
        // 
        this.dtpFrom.CustomFormat = "dd MMMM yyyy";
        this.dtpFrom.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
        this.dtpFrom.Location = new System.Drawing.Point(13, 13);
        this.dtpFrom.Name = "dtpFrom";
        this.dtpFrom.Size = new System.Drawing.Size(120, 20);
        this.dtpFrom.TabIndex = 0;
        this.dtpFrom.ValueChanged += new System.EventHandler(this.dtpFrom_ValueChanged);
        // 
        // button2
        // 
        this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.button2.Location = new System.Drawing.Point(223, 165);
        this.button2.Name = "button2";
        this.button2.Size = new System.Drawing.Size(49, 23);
        this.button2.TabIndex = 4;
        this.button2.Text = "Cancel";
        this.button2.UseVisualStyleBackColor = true;
        // 
        // button1
        // 
        this.button1.Location = new System.Drawing.Point(12, 165);
        this.button1.Name = "button1";
        this.button1.Size = new System.Drawing.Size(47, 23);
        this.button1.TabIndex = 3;
        this.button1.Text = "Ok";
        this.button1.UseVisualStyleBackColor = true;
        this.button1.Click += new System.EventHandler(this.button1_Click);
        // 
        // label1
        // 
        this.label1.AutoSize = true;
        this.label1.Location = new System.Drawing.Point(140, 19);
        this.label1.Name = "label1";
        this.label1.Size = new System.Drawing.Size(10, 13);
        this.label1.TabIndex = 5;
        this.label1.Text = "-";
        // 
        // dtpTo
        // 
        this.dtpTo.CustomFormat = "dd MMMM yyyy";
        this.dtpTo.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
        this.dtpTo.Location = new System.Drawing.Point(155, 13);
        this.dtpTo.Name = "dtpTo";
        this.dtpTo.Size = new System.Drawing.Size(120, 20);
        this.dtpTo.TabIndex = 6;
        this.dtpTo.ValueChanged += new System.EventHandler(this.dtpFrom_ValueChanged);
        // 
        // button3
        // 
        this.button3.DialogResult = System.Windows.Forms.DialogResult.Abort;
        this.button3.Location = new System.Drawing.Point(116, 165);
        this.button3.Name = "button3";
        this.button3.Size = new System.Drawing.Size(49, 23);
        this.button3.TabIndex = 7;
        this.button3.Text = "Delete";
        this.button3.UseVisualStyleBackColor = true;
        // 
        // te
        // 
        this.te.Location = new System.Drawing.Point(12, 40);
        this.te.MaxLength = 1000;
        this.te.Multiline = true;
        this.te.Name = "te";
        this.te.Size = new System.Drawing.Size(263, 119);
        this.te.TabIndex = 8;
        // 
        // ReportNoteForm
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(284, 196);
        this.Controls.Add(this.te);
        this.Controls.Add(this.button3);
        this.Controls.Add(this.dtpTo);
        this.Controls.Add(this.label1);
        this.Controls.Add(this.button2);
        this.Controls.Add(this.button1);
        this.Controls.Add(this.dtpFrom);
        this.Name = "ReportNoteForm";
        this.Text = "Report Note";
        this.Load += new System.EventHandler(this.ReportNoteForm_Load);
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    #endregion

    private System.Windows.Forms.DateTimePicker dtpFrom;
    private System.Windows.Forms.Button button2;
    private System.Windows.Forms.Button button1;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.DateTimePicker dtpTo;
    private System.Windows.Forms.Button button3;
    private System.Windows.Forms.TextBox te;
}
