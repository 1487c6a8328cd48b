using System;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

using NetWrixLib;
using NetWrixLib.DataBase.FS;
using NetWrixLib.Net;
using Win32Unicode;

using FSCRLib;

/// <summary>
/// Loads access change entries from the collected event files
/// </summary>
internal sealed class AccessEventLoader
{
	/// <summary>
	/// The task info is handed on to the share path remapping for every processed file.
	/// </summary>
	readonly CTaskInfo _oInfo;

	public ProgressBarF progressBar = null;

	readonly string _exception_str = StringTable.GetString(1212693919);
	string _path_to_last_state = string.Empty;

	/// <summary>
	/// strPathToState names the last-state file whose lines supply object types in LoadEntries.
	/// </summary>
	public AccessEventLoader( string strPathToState, CTaskInfo oInfo )
	{
		_path_to_last_state = strPathToState;
		_oInfo = oInfo;
	}

	/// <summary>
	/// Does nothing while no progress bar is attached. Otherwise it throws ApplicationException
	/// when the user pressed cancel, which aborts LoadEntries.
	/// </summary>
	private void throw_if_user_cancell()
	{
		if( progressBar != null )
			if( progressBar.doCancel )
				throw new ApplicationException( _exception_str );
	}

	/// <summary>
	/// Checks whether the record describes a change that has to be reported
	/// </summary>
	private bool isItObjectModification( ChangeRecord e )
	{
		// A negative size rejects the record. Otherwise the server name must be non-empty and must
		// not end with the configured suffix.
		if( e.Size < 0 )
			return false;

		return !string.IsNullOrEmpty( e.ServerName ) && !e.ServerName.EndsWith( StringTable.GetString(1212694142) );

	}

	/// <summary>
	/// fills the FSAccessElem list and compares those of them which passed the filter
	/// </summary>
	public List<FSAccessElem> LoadEntries(List<string> strPaths, string strChangesPath)
	{
		//
		//	1. Create actual list of FSAccessElems from Current *.Evt files
		List<FSAccessElem> arrDB = new List<FSAccessElem>();

		// The step limits redraws to about 100. With 250 paths the step is 2; with 50 paths it is
		// 1. max is at least 1, even for an empty list.
		int current = 0;
		int step = 1;
		if(progressBar != null)
		{
			progressBar.current = 0;
			progressBar.min = 0;
			progressBar.max = strPaths.Count; 
			if(progressBar.max < 1 ) 
				progressBar.max = 1;
		
			current = progressBar.current;
			//	1.0 Calculate progress step
			step = progressBar.max/100;
			if(step < 1) 
				step = 1;
		}

		int i = 0;
		//
		//	1.0 Check for duplicates (select only last newest version of file)
		if(strPaths.Count > 0)
		{
			//	1.0 Calc maximun of step
			int max = strPaths.Count;

			// strPaths is pruned in place, so the caller's list changes too. When two names start
			// with the same parsed prefix, the older file is dropped. Then o is stepped back so
			// the current index is examined again.
			for ( int o = 0; o < max; o++ )
			{
				try
				{
					// A name that cannot be parsed leaves that path in the list, because the
					// exception is swallowed below.
					RepositoryLib.Repository.ParseEventFileName(Win32Unicode.FileInfoU.GetFileName(strPaths[o]), out string replDNST,out string sOU_Construct,out uint replTICKST,out DateTime timeST,out uint seqNumST,out DateTime timeUSN);

					for( int p = 0; p < strPaths.Count; p++  )
					{
						if( Path.GetFileName(strPaths[p]).StartsWith( replDNST ) )
							if( strPaths[p] != strPaths[o] )
							{
								RepositoryLib.Repository.ParseEventFileName(Win32Unicode.FileInfoU.GetFileName(strPaths[p]), out string replDN,out string sOU_Constructq,out uint replTICK,out DateTime time,out uint seqNum,out DateTime timeq);
								// When the times are equal, the entry at p is removed.
								if( timeST < time )
									strPaths.RemoveAt( o );
								else
									strPaths.RemoveAt( p );
								max--;
								o--;
								break;
							}
					}
				}
				catch( Exception )
				{

				}
			}
		}

		// Cancellation is checked before each file. Progress is shown every step files and on the
		// last one.
		for(i = 0; i < strPaths.Count; i++ )
		{
			if(progressBar != null)
			{
				throw_if_user_cancell();

				current++;
				//	1.1 Show to user progress ( but not every time when it is possible)
				if((current % step  == 0)|(current == progressBar.max))
				{
					progressBar.ShowProgress(current, string.Format(LocalizedText.GetText133(),current.ToString(), progressBar.max.ToString()));
				}
			}

			//
			//	1.1 Create actual AD Objects DB based on current event logs
			DumpReader oFSEventFileInfo = new DumpReader(strPaths[i]); 

			//	1.2 Process current DC and fill arrDB;
			string IAD_FullFilePath = oFSEventFileInfo.CopyForParsing();
			
			// Parsing works on a copy of the event file. The copy is deleted once its entries are
			// collected.
			arrDB.AddRange( _ADGetIAD( IAD_FullFilePath, strChangesPath ) );
			
			oFSEventFileInfo.DeleteCopy();
		}

		//	3. Read current IAD
		StreamReader reader = null;
		// Each line of the last-state file assigns its type to the first case-insensitive path
		// match in arrDB. Any failure stops reading and is swallowed. arrDB is still returned with
		// the types set so far.
		try
		{
			Encoding enc = AD_Utils.DetectEncoding( _path_to_last_state );
			reader = new StreamReader( _path_to_last_state, enc );

			while( true )
			{
				var line = reader.ReadLine();
				if( line == null )
					break;

				var info = new ObjectPathInfo( line );
				info.Parse();
				{
					for( i = 0; i < arrDB.Count; i++ )
					{
						FSAccessElem el = arrDB[i];

						if( String.Equals( el.strObjectPath, info.objectPath, StringComparison.OrdinalIgnoreCase ) )
						{
							el.strObjectType = info.objectType;
							break;
						}
					}
				}
			}

			reader.Close();
		}
		catch( Exception )
		{
			if( reader != null )
				reader.Close();
		}

		return arrDB;
	}

	/// <summary>
	/// The server name parsed from the file name selects the server type for all records in the
	/// file.
	/// </summary>
	private List<FSAccessElem> _ADGetIAD( string oldState, string strChangesPath )
	{
		List<FSAccessElem> wcElements = new List<FSAccessElem>();

		RepositoryLib.Repository.ParseEventFileName(oldState,out string replDN,out string sOU_Construct,out uint replTICK,out DateTime time,out uint seqNum,out DateTime timeq);
		FSCRLib.ServerType nServerType = FSSnapFunctions.GetServerType( replDN, AppStartup.TaskConfig );

		AccessElemMerger merger = new AccessElemMerger();

		// Event files are read as UTF-8, while the last-state file uses a detected encoding.
		StreamReader reader = new StreamReader( oldState, Encoding.UTF8 );

		while( true )
		{
			string line = reader.ReadLine();
			if( line == null )
				break;

			ChangeRecord Record = new ChangeRecord( line, nServerType );

			// Only removed records with the default action that pass isItObjectModification become
			// elements.
			if( Record.IsRemoved && Record.Action == default( NetWrixLib.DataBase.ChangeType ) && isItObjectModification( Record ) )
			{
				FSAccessElem wcElement = _ADCreateAccessElement(Record);

				// An element is added to the list only when AddOrMerge returns true.
				if( merger.AddOrMerge( wcElement ) )
				{
					wcElements.Add(wcElement);
				}
			}
		}

		reader.Close();

		// The filter list is passed empty, and the remapped arrResult replaces wcElements.
		ArrayList arrFilterElements = new ArrayList();
		ArrayList arrResult = new ArrayList( wcElements );

		ShareChangeProcessor comparer = new ShareChangeProcessor( _oInfo );
		comparer.RemapSharePaths( ref arrFilterElements, ref arrResult, replDN, strChangesPath );

		wcElements.Clear();
		wcElements.AddRange( (FSAccessElem[]) arrResult.ToArray( typeof( FSAccessElem ) ) );

		return wcElements;
	}

	/// <summary>
	/// Converts ChangeRecord to FSAccessElem
	/// </summary>
	/// <param name="rec">Change record read from the file</param>
	/// <returns></returns>
	private FSAccessElem _ADCreateAccessElement(ChangeRecord rec)
	{
		// Owner and server are joined before unescaping. The one string serves as WhoChanged and
		// as the entry under the change time.
		FSAccessElem element = new FSAccessElem();

		//	This part fills the attribute line   
		//
		string attrLine = AD_Utils.UnescapeString(rec.OwnerName + StringTable.GetString(1212688901) + rec.ServerName);

		element.etEventType = rec.EventKind;

		element.hWhenChanged[rec.ChangeTime] = attrLine;

		element.strObjectPath_Local = AD_Utils.UnescapeString(rec.ObjectName);
		element.WhoChanged		    = attrLine;

		return element;
	}
}
