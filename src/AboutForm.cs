/*
 * A fixed-size About dialog showing an icon, a resource-loaded text with a clickable link, and a
 * Close button. Clicking the link asks the shell to open a web page; the Close button or Enter
 * closes the dialog.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;

public sealed class AboutForm : System.Windows.Forms.Form
{
	private System.Windows.Forms.LinkLabel linkLabel2;
	private System.Windows.Forms.Button button_Close;
	private System.Windows.Forms.PictureBox pictureBox1;
	private System.ComponentModel.IContainer components = null;

	public AboutForm()
	{
		InitializeComponent();

		// Focus starts on Close, so Enter or Space closes the dialog at once.
		this.ActiveControl = button_Close;
	}

	protected override void Dispose(bool disposing)
	{
		bool skipDispose = ((!disposing || (this.components == null)));
		if (!skipDispose)
		{
			this.components.Dispose();
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// The LinkArea below makes only 15 characters, starting at index 359 of the resource text, act
	/// as the link.
	/// </summary>
	private void InitializeComponent()
	{
		System.ComponentModel.ComponentResourceManager resources = new
													System.ComponentModel.
                                               ComponentResourceManager(typeof(AboutForm));

		this.linkLabel2 = new System.Windows.Forms.LinkLabel();
		this.button_Close = new System.Windows.Forms.Button();
		this.pictureBox1 = new System.Windows.Forms.PictureBox();
		((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).
			BeginInit();
		this.SuspendLayout();
		this.linkLabel2.AutoSize = true;
		this.linkLabel2.LinkArea =
			new System.Windows.Forms.LinkArea(359, 15);
		this.linkLabel2.Location = new System.Drawing.Point(50, 12);
		this.linkLabel2.Name = "linkLabel2";
		this.linkLabel2.Size = new System.Drawing.Size(332, 142);
		this.linkLabel2.TabIndex = 0;
		this.linkLabel2.TabStop = true;
		this.linkLabel2.Text = resources.GetString("linkLabel2.Text");
		this.linkLabel2.UseCompatibleTextRendering = true;
		this.linkLabel2.LinkClicked +=
			new System.Windows.Forms.
				LinkLabelLinkClickedEventHandler(this.linkLabel2_LinkClicked
												                             );
		this.button_Close.Location = new System.Drawing.Point(161, 161);
		this.button_Close.Name = "button_Close";
		this.button_Close.Size = new System.Drawing.Size(75, 23);
		this.button_Close.TabIndex = 1;
		this.button_Close.Text = "&Close";
		this.button_Close.UseVisualStyleBackColor = true;
		this.button_Close.Click +=
			new System.EventHandler(delegate(object sender, EventArgs e)
			{
				this.Close();
			}
									 );
		this.pictureBox1.Image =
			((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
		this.pictureBox1.Location = new System.Drawing.Point(12, 12);
		this.pictureBox1.Name = "pictureBox1";
		this.pictureBox1.Size = new System.Drawing.Size(32, 34);
		this.pictureBox1.TabIndex = 2;
		this.pictureBox1.TabStop = false;
		this.AcceptButton = this.button_Close;
		this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.ClientSize = new System.Drawing.Size(402, 196);
		this.Controls.Add(this.pictureBox1);
		this.Controls.Add(this.button_Close);
		this.Controls.Add(this.linkLabel2);
		this.FormBorderStyle =
			System.Windows.Forms.FormBorderStyle.FixedToolWindow;
		this.MaximizeBox = false;
		this.MinimizeBox = false;
		this.Name = "Form_About";
		this.ShowIcon = false;
		this.StartPosition =
			System.Windows.Forms.FormStartPosition.CenterParent;
		this.Text = "About File System Change Reporter";
		((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).
			EndInit();
		this.ResumeLayout(false);
		this.PerformLayout();
	}

	private void linkLabel2_LinkClicked(object sender,
										LinkLabelLinkClickedEventArgs e)
	{
		try
		{
			// Any exception from the launch is caught and ignored, so the dialog stays open.
			System.Diagnostics.Process.Start
				("http://www.vendor.example/fs/change_reporter.html");
		}
		catch (System.Exception)
		{
		}
	}
}
