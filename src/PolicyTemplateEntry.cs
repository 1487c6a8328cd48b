/*
 * Holds the state of one policy template entry as private fields behind explicit Get/Set method
 * pairs. It has no validation, events or links between fields: each setter only stores its
 * argument, and each getter returns it unchanged. A fresh instance has no template file, every
 * flag false and every string empty, never null.
 */
using System.Management;
using System.DirectoryServices;

using NetWrixLib;

using FSCRLib;


/// <summary>
/// Members' info
/// </summary>
public sealed class PolicyTemplateEntry
{
	/// <summary>
	/// Nothing to set up; every field starts from its declared initializer.
	/// </summary>
	public PolicyTemplateEntry()
	{}

	//
	private NetWrixLib.GPO.PolicyDCTemplateFile _file = null;
	/// <summary>
	/// Stays null until SetTemplateFile is called, so callers must check for null.
	/// </summary>
	public NetWrixLib.GPO.PolicyDCTemplateFile GetTemplateFile()
	{
		return _file;
	}
	/// <summary>
	/// Stores the reference as given. Null is accepted and clears the link.
	/// </summary>
	public void SetTemplateFile( NetWrixLib.GPO.PolicyDCTemplateFile arg )
	{
		_file = arg;
	}
	//
	private bool _isActive = false;
	public bool GetIsActive()
	{
		return _isActive;
	}
	/// <summary>
	/// Like every other setter here, this marks nothing dirty. The dirty flag changes only through
	/// SetIsDirty.
	/// </summary>
	public void SetIsActive( bool arg )
	{
		_isActive = arg;
	}
	//
	private bool _isMarked = false;
	public bool GetIsMarked()
	{
		return _isMarked;
	}
	public void SetIsMarked( bool arg )
	{
		_isMarked = arg;
	}
	//
	private bool _isExpanded = false;
	public bool GetIsExpanded()
	{
		return _isExpanded;
	}
	public void SetIsExpanded( bool arg )
	{
		_isExpanded = arg;
	}
	//
	private string _tag = string.Empty;
	/// <summary>
	/// Tag, comment, prefix, category, path, default value, value, description and title all start
	/// as empty strings. A null set here is stored and returned as null.
	/// </summary>
	public string GetTag()
	{
		return _tag;
	}
	public void SetTag( string arg )
	{
		_tag = arg;
	}
	//
	private string _comment = string.Empty;
	public string GetComment()
	{
		return _comment;
	}
	public void SetComment( string arg )
	{
		_comment = arg;
	}
	//
	private string _prefix = string.Empty;
	public string GetPrefix()
	{
		return _prefix;
	}
	public void SetPrefix( string arg )
	{
		_prefix = arg;
	}
	//
	private string _category = string.Empty;
	public string GetCategory()
	{
		return _category;
	}
	public void SetCategory( string arg )
	{
		_category = arg;
	}
	//
	private string _path = string.Empty;
	public string GetPath()
	{
		return _path;
	}
	public void SetPath( string arg )
	{
		_path = arg;
	}
	//
	private string _defaultValue = string.Empty;
	public string GetDefaultValue()
	{
		return _defaultValue;
	}
	public void SetDefaultValue( string arg )
	{
		_defaultValue = arg;
	}
	//
	private bool _isDirty = false;
	public bool GetIsDirty()
	{
		return _isDirty;
	}
	/// <summary>
	/// Must be set explicitly by callers; no other setter updates it.
	/// </summary>
	public void SetIsDirty( bool arg )
	{
		_isDirty = arg;
	}
	//
	private bool _isChecked = false;
	public bool GetIsChecked()
	{
		return _isChecked;
	}
	public void SetIsChecked( bool arg )
	{
		_isChecked = arg;
	}
	//
	private string _value = string.Empty;
	public string GetValue()
	{
		return _value;
	}
	public void SetValue( string arg )
	{
		_value = arg;
	}
	//
	private bool _isHidden = false;
	public bool GetIsHidden()
	{
		return _isHidden;
	}
	public void SetIsHidden( bool arg )
	{
		_isHidden = arg;
	}
	//
	private bool _isEnabled = false;
	public bool GetIsEnabled()
	{
		return _isEnabled;
	}
	public void SetIsEnabled( bool arg )
	{
		_isEnabled = arg;
	}
	//
	private bool _isRequired = false;
	public bool GetIsRequired()
	{
		return _isRequired;
	}
	public void SetIsRequired( bool arg )
	{
		_isRequired = arg;
	}
	//
	private string _description = string.Empty;
	public string GetDescription()
	{
		return _description;
	}
	public void SetDescription( string arg )
	{
		_description = arg;
	}
	//
	private bool _isSelected = false;
	public bool GetIsSelected()
	{
		return _isSelected;
	}
	public void SetIsSelected( bool arg )
	{
		_isSelected = arg;
	}
	//
	private bool _isReadOnly = false;
	public bool GetIsReadOnly()
	{
		return _isReadOnly;
	}
	public void SetIsReadOnly( bool arg )
	{
		_isReadOnly = arg;
	}
	//
	private string _title = string.Empty;
	public string GetTitle()
	{
		return _title;
	}
	public void SetTitle( string arg )
	{
		_title = arg;
	}
}
