/*
 * A fixed-size wizard dialog that shows one WizardPage at a time inside _panelViewers, with Back,
 * Next, Finish and Cancel buttons beneath it. Callers fill the list from GetPages before the form
 * loads. On load, every page is sized to the largest one and the first is shown. Back and Next
 * build an event carrying the neighbour page's name, let the active page cancel it or change the
 * target, then open the page by name. A page may refuse to activate, and the previous page stays.
 * Pages and callers share the public fields as common wizard state.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using FSCRLib;
using NetWrixLib;

#region The outer window class
//
/// <summary>
/// Wizard window class
/// </summary>
public sealed class WizardForm : Form
{
	//
	//	Dll import definition for system menu
	[DllImport("user32.dll", EntryPoint = "GetSystemMenu")]
	static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);
	//
	//
	[DllImport("user32.dll", EntryPoint = "EnableMenuItem")]
	static extern int EnableMenuItem(IntPtr hMenu, int uIDEnableItem, int uEnable);
	// 

	#region Widgets
	//
	//
	private Panel _panel1;

	/// <summary>
	/// Finish and Next sit at the same spot (310, 7); ApplyButtonFlags shows only one of them at a
	/// time.
	/// </summary>
	private Button _buttonFinish;
	private Button _buttonNext;
	private Button _buttonBack;
	private Button _buttonCancel;
	private HLine _hLine;
	/// <summary>
	/// Holds the side picture and every page added at run time; pages are inserted on first show.
	/// </summary>
	private Panel _panelViewers;
	private System.Windows.Forms.PictureBox _pictureBox1;
	//
	#endregion
	//
	//	IContainer interface
	private System.ComponentModel.IContainer components = null;
	//
	//
	#region Public payload
	//    
	public bool showHelp									= false;
	/// <summary>
	/// Of these public fields, the form itself only assigns domainName, in the constructor; the
	/// rest are filled by pages and callers.
	/// </summary>
	public bool allowBack									= false;
	public bool allowFinish									= false;
	public bool showSummary									= false;
	//
	public string serverName								= String.Empty;
	public string domainName								= String.Empty;
	public string userName									= String.Empty;
	public string password									= String.Empty;
	//
	public bool isSaved										= false;
	public bool isRestored									= false;
	public bool isReadOnlyMode								= false;
	//
	//
	public System.Collections.ArrayList selectedItems		=	new System.Collections.ArrayList();
	public System.Collections.ArrayList excludedItems		=	new System.Collections.ArrayList();
	public System.Collections.ArrayList pendingItems		=	new System.Collections.ArrayList();
	//
	//
	public NetWrixLib.GPO.Policy currentPolicy					= null;
	/// <summary>
	/// Unlike the collections around it, this starts as null, so readers must check it.
	/// </summary>
	public System.Collections.Generic.Dictionary<string, NetWrixLib.GPO.PolicyDCTemplateFile> templateFiles = null;
	//
	public System.Collections.Generic.Dictionary<string, string> options  = new System.Collections.Generic.Dictionary<string, string>();
	//
	public bool isModified									= false;
	//
	public System.Collections.Generic.List<PolicyTemplateEntry> policyTemplates	= new System.Collections.Generic.List<PolicyTemplateEntry>();
	//
	public bool isScanning									= false;
	public bool isCompleted									= false;
	public bool hasErrors									= false;
	public bool isCancelled									= false;
	public bool isPaused									= false;

	public ConfigCheck preferences							= new ConfigCheck();
	public bool isVisible									= false;
	public bool hasChanges									= false;
	public bool isValid										= false;

	public System.Collections.Generic.List<SessionState> configItems	= new System.Collections.Generic.List<SessionState>();
	public System.Collections.Generic.List<AuditEntry> reportItems		= new System.Collections.Generic.List<AuditEntry>();

	public bool isElevated									= false;
	public bool isRemote									= false;
	public bool isSilent									= false;

	public string logPath									= String.Empty;
	public string outputPath								= String.Empty;

	public bool showProgress								= false;
	public bool allowExport									= false;
	public bool isCompact									= false;
	public bool isBusy										= false;
	
	#endregion
	//
	//
	#region Private stuff
	//
	//	Pages of the wizard
	private System.Collections.Generic.IList<WizardPage> _arrPages = new System.Collections.Generic.List<WizardPage>();
	//
	//
	private WizardPage _activePage = null;
	//
	//
	private CTaskInfo _tInfo = null;
	//
	//
	bool _bCanClose	=	true;

	#endregion
	//
	//
	#region Public methods
	//

	/// <summary>
	/// Constructor
	/// </summary>
	/// <param name="tInfo"></param>
	public WizardForm( CTaskInfo tInfo )
	{
		// Init must run first, because it creates _pictureBox1, which the next line uses.
		Init();
		
		_pictureBox1.Image	= LocalizedText.GetBitmap();
		this._tInfo					= tInfo;

		this.domainName		= this._tInfo.strDomainName;
		// Reading Handle forces the window handle to be created here, before the form is shown, so
		// the system menu can be extended.
		NetWrixLib.About.AppendSystemMenu(Handle.ToInt32());
	}

	/// <summary>
	/// Releases the components
	/// </summary>
	/// <param name="disposing"></param>
	protected override void Dispose( bool disposing )
	{
		// Releases the container only for an explicit dispose, not during finalization.
		if( disposing && ( components != null ) )
			components.Dispose();

		base.Dispose( disposing );
	}
	//
	//


	/// <summary>
	/// Creates the controls
	/// </summary>
	private void Init()
	{
		#region Not my penny
		//
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WizardForm));
		this._panel1 = new System.Windows.Forms.Panel();
		this._buttonFinish = new System.Windows.Forms.Button();
		this._buttonNext = new System.Windows.Forms.Button();
		this._buttonBack = new System.Windows.Forms.Button();
		this._buttonCancel = new System.Windows.Forms.Button();
		this._panelViewers = new System.Windows.Forms.Panel();
		this._pictureBox1 = new System.Windows.Forms.PictureBox();
		this._hLine = new NetWrixLib.HLine();
		// Layout stays suspended while the controls are configured and is resumed at the end of
		// Init.
		this._panel1.SuspendLayout();
		this._panelViewers.SuspendLayout();
		((System.ComponentModel.ISupportInitialize)(this._pictureBox1)).BeginInit();
		this.SuspendLayout();
		// 
		// _panel1
		// 
		this._panel1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
		this._panel1.Controls.Add(this._buttonFinish);
		this._panel1.Controls.Add(this._buttonNext);
		this._panel1.Controls.Add(this._buttonBack);
		this._panel1.Controls.Add(this._buttonCancel);
		// The button strip starts at y=315, just under the 316-high viewer panel; its 40 height
		// completes the 355 client height.
		this._panel1.Location = new System.Drawing.Point(0, 315);
		this._panel1.Name = StringTable.GetString(1212694092);
		this._panel1.Size = new System.Drawing.Size(497, 40);
		this._panel1.TabIndex = 0;
		// 
		// _buttonFinish
		// 
		this._buttonFinish.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
		this._buttonFinish.Location = new System.Drawing.Point(310, 7);
		this._buttonFinish.Name = StringTable.GetString(1212694050);
		this._buttonFinish.Size = new System.Drawing.Size(75, 23);
		this._buttonFinish.TabIndex = 1;
		this._buttonFinish.Text = StringTable.GetString(1212694039);
		this._buttonFinish.UseVisualStyleBackColor = true;
		this._buttonFinish.Click += new System.EventHandler(ProcessFinish);
		// 
		// _buttonNext
		// 
		this._buttonNext.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
		this._buttonNext.Location = new System.Drawing.Point(310, 7);
		this._buttonNext.Name = StringTable.GetString(1212694018);
		this._buttonNext.Size = new System.Drawing.Size(75, 23);
		this._buttonNext.TabIndex = 0;
		this._buttonNext.Text = StringTable.GetString(1212694257);
		this._buttonNext.UseVisualStyleBackColor = true;
		//
		this._buttonNext.Click += new System.EventHandler( (sender, e)=>
		{
			// The target is the page after the active one, or the active page itself at the end.
			// The active page may cancel it or rename the target before navigation.
			TextCancelEventArgs eNext = GetPageChangeEvent(1);

			_activePage.OnNext(eNext);
			GoToRequestedPage(eNext);
		});

		// 
		// _buttonBack
		// 
		this._buttonBack.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
		this._buttonBack.Location = new System.Drawing.Point(229, 7);
		this._buttonBack.Name = StringTable.GetString(1212694268);
		this._buttonBack.Size = new System.Drawing.Size(75, 23);
		this._buttonBack.TabIndex = 3;
		this._buttonBack.Text = StringTable.GetString(1212694227);
		this._buttonBack.UseVisualStyleBackColor = true;
		this._buttonBack.Click += new System.EventHandler(ProcessBack);
		// 
		// _buttonCancel
		// 
		this._buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
		// Cancel sits at the far right; Back (229) and Next/Finish (310) sit to its left.
		this._buttonCancel.Location = new System.Drawing.Point(407, 7);
		this._buttonCancel.Name = StringTable.GetString(1212694238);
		this._buttonCancel.Size = new System.Drawing.Size(75, 23);
		this._buttonCancel.TabIndex = 2;
		this._buttonCancel.Text = StringTable.GetString(1212688247);
		this._buttonCancel.UseVisualStyleBackColor = true;
		this._buttonCancel.Click += new System.EventHandler(ProcessCancel_Click);
		// 
		// _panelViewers
		// 
		this._panelViewers.Controls.Add(this._pictureBox1);
		this._panelViewers.Location = new System.Drawing.Point(0, 0);
		this._panelViewers.Name = StringTable.GetString(1212694195);
		this._panelViewers.Size = new System.Drawing.Size(497, 316);
		this._panelViewers.TabIndex = 2;
		// 
		// _pictureBox1
		// 
		this._pictureBox1.BackColor = System.Drawing.SystemColors.Control;
		this._pictureBox1.Image = LocalizedText.GetBitmap();
		this._pictureBox1.Location = new System.Drawing.Point(0, 0);
		this._pictureBox1.Margin = new System.Windows.Forms.Padding(0);
		this._pictureBox1.Name = StringTable.GetString(1212694179);
		this._pictureBox1.Size = new System.Drawing.Size(166, 315);
		this._pictureBox1.TabIndex = 43;
		this._pictureBox1.TabStop = false;
		// 
		// _hLine
		// 
		this._hLine.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
		// A 2-pixel separator at y=314 on the border between the viewer and the buttons.
		this._hLine.Location = new System.Drawing.Point(53, 314);
		this._hLine.Name = StringTable.GetString(1212694162);
		this._hLine.Size = new System.Drawing.Size(428, 2);
		this._hLine.TabIndex = 1;
		// 
		// GeneralForm
		// 
		AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
		AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		ClientSize = new System.Drawing.Size(497, 355);
		this.Controls.Add(this._hLine);
		this.Controls.Add(this._panel1);
		this.Controls.Add(this._panelViewers);
		FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
		this.Icon = ((System.Drawing.Icon)( resources.GetObject(StringTable.GetString(1212693099)))); 
		MaximizeBox = false;
		this.Name = StringTable.GetString(1212694145);
		StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
		this.Text = StringTable.GetString(1212694391);
		// The first page is shown on Load, not in the constructor, so pages added after
		// construction are included.
		this.Load += new System.EventHandler(GeneralForm_Load);
		this.FormClosing += 
			new System.Windows.Forms.FormClosingEventHandler( (sender, e) =>
		{
			// Closing is blocked outright while Cancel is disabled. While Finish is disabled, the
			// active page may veto through OnClosing. Once Finish is enabled, the close goes ahead
			// without asking the page, as ProcessFinish relies on.
			if( !this._buttonCancel.Enabled )
				e.Cancel = true;
			else if( !this._buttonFinish.Enabled )
			{
				OnClosingRequest( e );
			}
		});

		this._panel1.ResumeLayout(false);
		this._panelViewers.ResumeLayout(false);
		((System.ComponentModel.ISupportInitialize)(this._pictureBox1)).EndInit();
		this.ResumeLayout(false);
		#endregion
	}
	//
	//
	#endregion
	//
	#region Page managment
	//

	public System.Collections.Generic.IList<WizardPage> GetPages()
	{
		// Returns the live list; pages added here after Load are not resized, because SizePages
		// runs only on Load.
		return _arrPages;
	}

	/// <summary>
	/// Returns tasks's info
	/// </summary>
	/// <returns></returns>
	public CTaskInfo GetTaskInfo()
	{
		return _tInfo;
	}



	/// <summary>
	/// Returns whether the form may be closed
	/// </summary>
	/// <returns></returns>
	public bool GetCanClose()
	{
		return _bCanClose;
	}
	/// <summary>
	/// Sets whether the form may be closed
	/// </summary>
	/// <param name="canOpen"></param>
	public void SetCanClose( bool canOpen )
	{
		// Only stored and returned; the closing handler in Init does not read it.
		_bCanClose	=	canOpen;
	}


	/// <summary>
	/// Shows the page of the given kind
	/// </summary>
	/// <param name="page"></param>
	public void GoToPage( PageKind page )
	{
		// The enum value is used directly as an index, so PageKind values must match page order in
		// the list; an unmatched value throws in ShowPage.
		ShowPage( (int)page );
	}

	/// <summary>
	/// Sets availability of the wizard buttons
	/// </summary>
	/// <param name="availability"></param>
	public void ApplyButtonFlags( ButtonFlags availability )
	{
		// Each flag is tested by mask. For example, Backward|Cancel enables Back and Cancel, and
		// leaves Next visible but disabled because Forward is absent.
		_buttonBack.Enabled	= !( ( availability & ButtonFlags.Backward ) == 0 );
		_buttonCancel.Enabled	= !( ( availability & ButtonFlags.Cancel ) == 0 );
		
		// Finish and Next swap places, and AcceptButton follows the visible one so Enter triggers
		// it.
		if( !( ( availability & ButtonFlags.Finish ) == 0 ) )
		{
			_buttonFinish.Visible	=	true;
			_buttonFinish.Enabled	=	true;

			//	Not visible
			_buttonNext.Visible		=	false;
			_buttonNext.Enabled		=	false;

			AcceptButton			=	_buttonFinish;
		}
		else
		{
			_buttonFinish.Visible	=	 false;
			_buttonFinish.Enabled	=	 false;

			_buttonNext.Visible		=	 true;
			_buttonNext.Enabled		= !( ( availability & ButtonFlags.Forward ) == 0 );

			AcceptButton			=	_buttonNext;
		}
	}
	//
	//
	#endregion

	#region WndProc menu
	//
	/// <summary>
	/// Grays the close item of the system menu
	/// </summary>
	public void DisableCloseButton()
	{
		const int SC_CLOSE = 0xF060;
		const int MF_GRAYED = 1;

		// false asks for the window's current system menu rather than a reset copy, so the change
		// applies to this form.
		IntPtr hSysMenu = GetSystemMenu( Handle, false );
		// Grays the Close command (SC_CLOSE) in this form's system menu; EnableCloseButton
		// reverses it.
		EnableMenuItem( hSysMenu, SC_CLOSE, MF_GRAYED );

		return;
	}

	/// <summary>
	/// Enables the close item of the system menu
	/// </summary>
	public void EnableCloseButton()
	{
		const int SC_CLOSE = 0xF060;
		const int MF_ENABLED = 0;
		IntPtr hSysMenu = GetSystemMenu( Handle, false );
		EnableMenuItem( hSysMenu, SC_CLOSE, MF_ENABLED );
		return;
	}
	//
	//
	/// <summary>
	/// Shows the first page
	/// </summary>
	/// <param name="sender"></param>
	/// <param name="e"></param>
	private void GeneralForm_Load(object sender, System.EventArgs e) 
	{
		// With no pages, nothing is shown and ButtonFlags.None disables Back and Cancel, shows
		// Next disabled, and hides Finish.
		if(_arrPages.Count > 0)
		{
			SizePages();
			ShowPage(0);
		}
		else
			ApplyButtonFlags( ButtonFlags.None );
	}

	private void ShowPage(int iIndex)
	{
		// Guards ShowPage, which serves only Load (index 0) and GoToPage.
		if(iIndex < 0 || iIndex >= _arrPages.Count )
			throw new ArgumentOutOfRangeException(StringTable.GetString(1212694353));

		WizardPage page = _arrPages[iIndex];

		OpenActivePage(page);
	}

	

	/// <summary>
	/// Opens new active page, restores the previous one if the page refuses to show
	/// </summary>
	/// <param name="page"></param>
	private void OpenActivePage( WizardPage page )
	{
		WizardPage prevPage = _activePage;

		// Pages join the viewer panel lazily on first show, so each page is added once however
		// often it is visited.
		if( !_panelViewers.Controls.Contains( page ) )
			_panelViewers.Controls.Add( page );
		
		page.Visible = true;

		// Set before OnActivate, so the page is already the active one while its handler runs.
		_activePage = page;

		CancelEventArgs e = new CancelEventArgs();
		page.OnActivate( e );

		// A refusal puts the previous page back. If there was none, as on the first show, the
		// active page becomes null.
		if( e.Cancel )
		{
			page.Visible = false;
			_activePage = prevPage;
		}

		// Every page except the active one is hidden, so after a refusal only the previous page
		// remains visible.
		foreach( WizardPage init in _arrPages )
			if( init != _activePage )
				init.Visible	= false;
	}

	/// <summary>
	/// Sizes all pages and the form to the biggest page
	/// </summary>
	private void SizePages()
	{
		//
		//	Determine the biggest size
		//
		WizardPage biggestInListPage = null;
		// Width starts from the button strip (497) so pages are never narrower than it; height
		// starts at 0.
		Size maxSize = new Size( _panel1.Width, 0 );
		foreach( WizardPage temp in _arrPages )
		{
			biggestInListPage = temp;

			if( biggestInListPage.Width > maxSize.Width )
				maxSize.Width	= biggestInListPage.Width;
			
			if( biggestInListPage.Height > maxSize.Height )
				maxSize.Height = biggestInListPage.Height;
		}
		//
		//	assign all page size
		//
		foreach( WizardPage temp in _arrPages )
			temp.Size		= maxSize;

		// Form size minus the viewer panel leaves the frame and button area. For example, a
		// 497x316 viewer and 497x400 pages make the form 84 pixels taller.
		Size neededSize = Size;

		neededSize	-= _panelViewers.Size;

		Size resultingSize = maxSize + neededSize;

		Size	=	resultingSize;
	}


	private int IndexOfActivePage()
	{
		WizardPage curr = GetActive();
		for(int i = 0; i < _arrPages.Count; i++)
			if( curr == _arrPages[i] )
				return i;

		// Only reached when no page is active.
		return -1;
	}

	private WizardPage GetActive()
	{
		return _activePage;
	}

	/// <summary>
	/// The first page with the name wins, so a later page with a duplicate name cannot be reached
	/// by name.
	/// </summary>
	private WizardPage GetFirstNamedPageByName( string name )
	{
		foreach( WizardPage iterableBasePage in _arrPages )
			if( iterableBasePage.Name == name )
				return iterableBasePage;

		return null;
	}

	private void GoToByName(string name)
	{
		WizardPage bpTemp = GetFirstNamedPageByName( name );

		if(bpTemp == null)
			throw new Exception(string.Format(StringTable.GetString(1212694337),name));

		OpenActivePage( bpTemp );
	}

	private TextCancelEventArgs GetPageChangeEvent(int offset)
	{
		int activeIndex = IndexOfActivePage();
		int needIndex = activeIndex + offset;

		// An out-of-range target falls back to the current page. For example, with 3 pages and
		// index 2 active, Next gives 3, which clamps to 2.
		if( needIndex < 0 || needIndex >= _arrPages.Count )
			needIndex = activeIndex;

		WizardPage nextPage = _arrPages[ needIndex ];
		TextCancelEventArgs eNext = new TextCancelEventArgs();
		// The target is carried as a page name rather than an index, so OnNext or OnBack can
		// redirect by setting a different name.
		eNext.SetText( nextPage.Name );
		eNext.Cancel	= false;

		return eNext;
	}

	private void GoToRequestedPage( TextCancelEventArgs e )
	{
		// A cancelled event leaves the current page in place.
		if( !e.Cancel )
			GoToByName( e.GetText() );
	}
	//
	//
	//
	#endregion


	//
	#region Buttons
	//

	private void ProcessBack( object sender, EventArgs e)
	{
		// The page before the active one; at the first page the target is the first page itself.
		TextCancelEventArgs eBack = GetPageChangeEvent(-1);
		_activePage.OnBack(eBack);
		GoToRequestedPage(eBack);
	}

	private void ProcessFinish( object sender, EventArgs e )
	{
		CancelEventArgs	validationEvent = new CancelEventArgs();
		// The active page can cancel to keep the wizard open, for example after failed validation.
		_activePage.OnFinish(validationEvent);

		if(validationEvent.Cancel)
			return;

		// DialogResult is set before Close, so the caller sees OK. Finish is enabled at this
		// point, so the closing handler does not consult the page.
		DialogResult = System.Windows.Forms.DialogResult.OK;
		Close();
	}

	private void ProcessCancel_Click( object sender, EventArgs e )
	{
		// Goes through the FormClosing handler, which may veto the close.
		Close();
	}

	/// <summary>
	/// Handles the closing form
	/// </summary>
	/// <param name="e"></param>
	protected void OnClosingRequest( CancelEventArgs e )
	{
		// The active page decides by setting Cancel on the same event the form is closing with.
		GetActive().OnClosing( e );
	}
	
	#endregion
	//
	#region WndProc
	//

	protected override void WndProc( ref System.Windows.Forms.Message m )
	{
	  try 
	  { 
		  // The base handler runs first; afterwards the system-menu command 0x112 (WM_SYSCOMMAND)
		  // is checked for id 0x307. Any exception in either step is caught and ignored.
		  base.WndProc ( ref m );
		//
		//	System menu command
		if(m.Msg == 0x112)
		{
			IntPtr wParam  = m.WParam;
			// Cast IntPtr to Int32
			if(wParam.ToInt32() == 0x307)
			{ 
				// Opens the About window for the system-menu command id 0x307.
				NetWrixLib.About.Show();
			}
		}

	}
	catch( System.Exception )
	{
	}
	}
	//
	//
	#endregion
}
#endregion the outer window class
//
