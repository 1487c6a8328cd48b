/*
 * A modal dialog that edits the SMTP authentication and SSL settings of a CTaskInfo in place. The
 * constructor copies the task's values into the controls and decodes the stored password with
 * AD_Utils.DecodeString. OK runs IsSmtpFilled, writes the values back and re-encodes the password
 * with AD_Utils.EncodeString, while Cancel closes without writing. The authentication checkbox
 * enables or disables the user and password fields through UpdateSmtpState. A separate button
 * opens the scheduler pages.
 */
using System;
using System.Drawing;
using System.Windows.Forms; 
using FSCRLib;
using NetWrixLib;
using NetWrixLib.DataBase.FS; 
using NetWrixLib.AuditConfig;
using NetWrixLib.LocalDB;
using Microsoft.Win32; 
using NetWrix.ChangeReporterProviderLib;

public sealed class SmtpSettingsForm : Form
{ 
	public SmtpSettingsForm( CTaskInfo info )
	{
		InitializeComponent();           			
		infoTask = info;
		this.checkSmtp.Checked = info.SmtpAuth;
		this.tbSmtpUser.Text = info.strSmtpUser;
		this.tbSmtpPass.Text = AD_Utils.DecodeString( info.strSmtpPass );
		this.chUseSSL.Checked = info.SmtpUseSSL;
		this.clikLogoLink.Image = LocalizedText.GetIcon().ToBitmap();
		// The designer leaves the user and password boxes disabled. This call makes their state
		// match the loaded SmtpAuth value whether or not setting Checked raised CheckedChanged.
		UpdateSmtpState( checkSmtp.Checked );
	}

	/// <summary>
	/// Nothing reaches infoTask until validation passes, and a failed check leaves the dialog open.
	/// With authentication off, strSmtpUser and strSmtpPass keep their previous values; only
	/// SmtpAuth and SmtpUseSSL change.
	/// </summary>
	private void btnSmtpOk_Click( object sender, System.EventArgs e )
	{
		if ( IsSmtpFilled())
		{				
			infoTask.SmtpAuth = checkSmtp.Checked ;
			if ( checkSmtp.Checked )
			{ 
				infoTask.strSmtpUser = tbSmtpUser.Text ;					
				infoTask.strSmtpPass =AD_Utils.EncodeString( tbSmtpPass.Text );
			}
			infoTask.SmtpUseSSL = chUseSSL.Checked;
			this.Close();
		}			
	}

	private void Button1Click( object sender, System.EventArgs e )
	{
		this.Close();
	}

	private void BtnDateClick(object sender, System.EventArgs e)
	{
		// A false result only triggers a warning box. The dialog's own SMTP fields are unaffected.
		bool bRes = NetWrixLib.TaskScheduler.CScheduledTaskMaster.ShowPages();

		if ( !bRes )
		{
			MessageBox.Show( LocalizedText.GetText086(), MessageCaptions.GetPagesDialogTitle(), MessageBoxButtons.OK, MessageBoxIcon.Warning );				
		}

	}

	void CheckBox1CheckedChanged(object sender, System.EventArgs e)
	{
		UpdateSmtpState( checkSmtp.Checked );			
	}

	/// <summary>
	/// Authentication off always passes. Otherwise the first field that is empty after Trim fails:
	/// the error is shown, focus moves there and false is returned. For example, a user of "  "
	/// fails before the password is checked.
	/// </summary>
	private bool IsSmtpFilled()
	{
		bool bres = true;

		if ( checkSmtp.Checked )
		{
			// check smtp user and password				
			if ( tbSmtpUser.Text.Trim().Length == 0 )
			{
				ShowError( MessageTexts.GetSmtpUserNotFilled() );
				tbSmtpUser.Focus();					
				return false;					
			}
			// check password
			if ( tbSmtpPass.Text.Trim().Length == 0 )
			{
				ShowError( MessageTexts.GetSmtpPasswordNotFilled() );
				tbSmtpPass.Focus();					
				return false;					
			}				
		}

		return bres ;
	}
	
	private void ShowError( string strParam )
	{
		MessageBox.Show( strParam, LocalizedText.GetText089(), MessageBoxButtons.OK, MessageBoxIcon.Error );
	}
	
	private void ShowWarning( string strParam )
	{
		MessageBox.Show( strParam, LocalizedText.GetText167(), MessageBoxButtons.OK, MessageBoxIcon.Exclamation  );
	}

	private void UpdateSmtpState( bool bVal )
	{
		tbSmtpUser.Enabled = bVal;
		tbSmtpPass.Enabled = bVal;
		label2.Enabled = bVal;
		label3.Enabled = bVal;
	}

	/// <summary>
	/// Releases the designer container only on explicit disposal, then lets Form dispose its
	/// controls.
	/// </summary>
	protected override void Dispose( bool disposing )
	{
		if ( disposing && ( components != null ) )
			components.Dispose();
		base.Dispose( disposing );
	}

	private void InitializeComponent()
	{
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( SmtpSettingsForm ) );
		this.componentsOkBtn = new System.Windows.Forms.Button();
		this.btnCancel = new System.Windows.Forms.Button();
		this.label1 = new System.Windows.Forms.Label();
		this.clikLogoLink = new System.Windows.Forms.PictureBox();
		this.checkSmtp = new System.Windows.Forms.CheckBox();
		this.tbSmtpUser = new System.Windows.Forms.MaskedTextBox();
		this.label2 = new System.Windows.Forms.Label();
		this.tbSmtpPass = new System.Windows.Forms.MaskedTextBox();
		this.label3 = new System.Windows.Forms.Label();
		this.label4 = new System.Windows.Forms.Label();
		this.btnDate = new System.Windows.Forms.Button();
		this.chUseSSL = new System.Windows.Forms.CheckBox();
		((System.ComponentModel.ISupportInitialize)(this.clikLogoLink)).BeginInit();
		this.SuspendLayout();
		// 
		// componentsOkBtn
		// 
		this.componentsOkBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
		this.componentsOkBtn.Location = new System.Drawing.Point( 179, 174 );
		this.componentsOkBtn.Name = "componentsOkBtn";
		this.componentsOkBtn.Size = new System.Drawing.Size( 75, 23 );
		this.componentsOkBtn.TabIndex = 9;
		this.componentsOkBtn.Text = AssemblyStrings.OkCaption ;
		this.componentsOkBtn.UseVisualStyleBackColor = true;
		this.componentsOkBtn.Click += new System.EventHandler(this.btnSmtpOk_Click);
		// 
		// btnCancel
		// 
		this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
		this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
		this.btnCancel.Location = new System.Drawing.Point( 258, 174 );
		this.btnCancel.Name = "btnCancel";
		this.btnCancel.Size = new System.Drawing.Size( 75, 23 );
		this.btnCancel.TabIndex = 10;
		this.btnCancel.Text = AssemblyStrings.CancelCaption ;
		this.btnCancel.UseVisualStyleBackColor = true;
		this.btnCancel.Click += new System.EventHandler(this.Button1Click);
		// 
		// label1
		// 
		this.label1.Location = new System.Drawing.Point( 50, 13 );
		this.label1.Name = "label1";
		this.label1.Size = new System.Drawing.Size( 283, 31 );
		this.label1.TabIndex = 0;
		this.label1.Text = MainFormStrings.sstrSmtpCaption;
		// 
		// clikLogoLink
		// 
		this.clikLogoLink.BackColor = System.Drawing.SystemColors.Control;
		this.clikLogoLink.Location = new System.Drawing.Point( 12, 12 );
		this.clikLogoLink.Name = "clikLogoLink";
		this.clikLogoLink.Size = new System.Drawing.Size( 32, 32 );
		this.clikLogoLink.TabIndex = 31;
		this.clikLogoLink.TabStop = false;
		// 
		// checkSmtp
		// 
		this.checkSmtp.AutoSize = true;
		this.checkSmtp.Location = new System.Drawing.Point( 12, 83 );
		this.checkSmtp.Name = "checkSmtp";
		this.checkSmtp.Size = new System.Drawing.Size( 148, 17 );
		this.checkSmtp.TabIndex = 3;
		this.checkSmtp.Text = MainFormStrings.sstrSmtpServerRequiresAuth;
		this.checkSmtp.UseVisualStyleBackColor = true;
		this.checkSmtp.CheckedChanged += new System.EventHandler(this.CheckBox1CheckedChanged);
		// 
		// tbSmtpUser
		// 
		this.tbSmtpUser.Enabled = false;
		this.tbSmtpUser.Location = new System.Drawing.Point( 95, 102 );
		this.tbSmtpUser.Name = "tbSmtpUser";
		this.tbSmtpUser.Size = new System.Drawing.Size( 238, 20 );
		this.tbSmtpUser.TabIndex = 5;
		// 
		// label2
		// 
		this.label2.AutoSize = true;
		this.label2.Location = new System.Drawing.Point( 28, 105 );
		this.label2.Name = "label2";
		this.label2.Size = new System.Drawing.Size( 61, 13 );
		this.label2.TabIndex = 4;
		this.label2.Text = MainFormStrings.sstrAuthUsername;
		// 
		// tbSmtpPass
		// 
		this.tbSmtpPass.Enabled = false;
		this.tbSmtpPass.Location = new System.Drawing.Point( 95, 128 );
		this.tbSmtpPass.Name = "tbSmtpPass";
		this.tbSmtpPass.Size = new System.Drawing.Size( 238, 20 );
		this.tbSmtpPass.TabIndex = 7;
		this.tbSmtpPass.UseSystemPasswordChar = true;
		// 
		// label3
		// 
		this.label3.AutoSize = true;
		this.label3.Location = new System.Drawing.Point( 28, 131 );
		this.label3.Name = "label3";
		this.label3.Size = new System.Drawing.Size( 56, 13 );
		this.label3.TabIndex = 6;
		this.label3.Text = MainFormStrings.sstrAuthPassword;
		// 
		// label4
		// 
		this.label4.AutoSize = true;
		this.label4.Location = new System.Drawing.Point( 9, 56 );
		this.label4.Name = "label4";
		this.label4.Size = new System.Drawing.Size( 127, 13 );
		this.label4.TabIndex = 1;
		this.label4.Text = AssemblyStrings.sstrDateTimeChange;
		// 
		// btnDate
		// 
		this.btnDate.Location = new System.Drawing.Point( 258, 51 );
		this.btnDate.Name = "btnDate";
		this.btnDate.Size = new System.Drawing.Size( 75, 23 );
		this.btnDate.TabIndex = 2;
		this.btnDate.Text = MainFormStrings.sstrChangeCaption;
		this.btnDate.UseVisualStyleBackColor = true;
		this.btnDate.Click += new System.EventHandler(this.BtnDateClick);
		// 
		// chUseSSL
		// 
		this.chUseSSL.AutoSize = true;
		this.chUseSSL.Location = new System.Drawing.Point(12,157);
		this.chUseSSL.Name = "chUseSSL";
		this.chUseSSL.Size = new System.Drawing.Size(68,17);
		this.chUseSSL.TabIndex = 8;
		this.chUseSSL.Text = MainFormStrings.sstrUseSSL;
		this.chUseSSL.UseVisualStyleBackColor = true;
		// 
		// SmtpSettingsForm
		// 
		this.AcceptButton = this.componentsOkBtn;
		this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.AutoSize = true;
		this.CancelButton = this.btnCancel;
		this.ClientSize = new System.Drawing.Size( 342, 207 );
		this.Controls.Add(this.chUseSSL);
		this.Controls.Add( this.label4 );
		this.Controls.Add( this.btnDate );
		this.Controls.Add( this.tbSmtpPass );
		this.Controls.Add( this.label3 );
		this.Controls.Add( this.tbSmtpUser );
		this.Controls.Add( this.label2 );
		this.Controls.Add( this.checkSmtp );
		this.Controls.Add( this.clikLogoLink );
		this.Controls.Add( this.label1 );
		this.Controls.Add( this.componentsOkBtn );
		this.Controls.Add( this.btnCancel );
		this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
		this.Icon = ((System.Drawing.Icon)(resources.GetObject( "$this.Icon" )));
		this.MaximizeBox = false;
		this.MinimizeBox = false;
		this.Name = "SmtpSettings";
		this.ShowInTaskbar = false;
		this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
		this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
		this.Text = MainFormStrings.sstrSmtpCaption;
		((System.ComponentModel.ISupportInitialize)(this.clikLogoLink)).EndInit();
		this.ResumeLayout( false );
		this.PerformLayout();

	}		

	private System.Windows.Forms.Button componentsOkBtn;
	private System.Windows.Forms.Button btnCancel;
	private System.Windows.Forms.Label label1;
	private System.Windows.Forms.PictureBox clikLogoLink;
	private System.Windows.Forms.CheckBox checkSmtp;
	private System.Windows.Forms.MaskedTextBox tbSmtpUser;
	private System.Windows.Forms.Label label2;
	private System.Windows.Forms.MaskedTextBox tbSmtpPass;
	private System.Windows.Forms.Label label3;
	private System.Windows.Forms.Label label4;
	private System.Windows.Forms.Button btnDate;
	private System.Windows.Forms.CheckBox chUseSSL;
	private CTaskInfo infoTask;
	private System.ComponentModel.IContainer components = null;
}
