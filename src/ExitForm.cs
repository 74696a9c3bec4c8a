/*
 * Shows a message in a window and counts down from 30 in its title, once per second, then exits
 * the whole application. Closing the window also exits at once.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

public class ExitForm : Form
{
	private Label lbl;
	private int count = 30;
	private System.Timers.Timer tmr = new System.Timers.Timer(1000);
	private System.ComponentModel.IContainer components = null;

	public ExitForm(string text)
	{
		InitializeComponent();
		lbl.Text = text;
		tmr.Elapsed += new System.Timers.ElapsedEventHandler(tmr_Elapsed);
	}

	/// <summary>
	/// System.Timers.Timer raises this handler off the UI thread, so setting the title may throw.
	/// That error is ignored, and the count still drops, so the exit still happens after 30 ticks.
	/// </summary>
	void tmr_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
	{
		count--;
		try
		{
			this.Text = count.ToString();
		}
		catch (Exception)
		{
		
		}
		if (count <= 0)
		{
			Application.Exit();
		}
	}

	private void ExitForm_FormClosed(object sender, FormClosedEventArgs e)
	{
		Application.Exit();
	}

	private void ExitForm_Load(object sender, EventArgs e)
	{
		tmr.Start();
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && (components != null))
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		this.lbl = new Label();
		this.SuspendLayout();
		// 
		// lbl
		// 
		this.lbl.Dock = DockStyle.Fill;
		this.lbl.Font = new Font("Microsoft Sans Serif", 12.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
		this.lbl.Location = new Point(0, 0);
		this.lbl.Name = "lbl";
		this.lbl.Size = new Size(769, 175);
		this.lbl.TabIndex = 0;
		// 
		// ExitForm
		// 
		this.AutoScaleDimensions = new SizeF(6F, 13F);
		this.AutoScaleMode = AutoScaleMode.Font;
		this.ClientSize = new Size(769, 175);
		this.Controls.Add(this.lbl);
		this.MaximizeBox = false;
		this.MinimizeBox = false;
		this.Name = "ExitForm";
		this.Text = "Exit From Application";
		this.Load += new EventHandler(this.ExitForm_Load);
		this.FormClosed += new FormClosedEventHandler(this.ExitForm_FormClosed);
		this.ResumeLayout(false);
	}
}
