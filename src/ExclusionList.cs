/*
 * Keeps a list of wildcard patterns for user SIDs that should be skipped. The list is read once,
 * in the constructor, from a text file next to the executable. IsExcluded matches a SID against
 * each pattern. GetPatterns hands out a copy of the list.
 */
using System;
using System.Collections.Generic;

using NetWrixLib;

using FSCRLib;

public sealed class ExclusionList
{

	string strSIDsFile;
	List<string>  lSkipUserList;

	public ExclusionList( string _strSIDsFile )
	{
		this.strSIDsFile = _strSIDsFile;
		this.lSkipUserList = Load_List_Of_Skip_Users();
	}

	private List<string> Load_List_Of_Skip_Users()
	{
		string line = null;
		List<string> listSkipUser = new List<string>();

		try{
			string strProcessPath = System.Windows.Forms.Application.ExecutablePath;

			// The file name is resolved against the executable's folder, not the current working
			// directory.
			string strTheSIDsFilePath = Funcs.Combine( System.IO.Directory.GetParent( strProcessPath ).FullName, strSIDsFile );
			
			if (System.IO.File.Exists( strTheSIDsFilePath ))
			{
				using (System.IO.StreamReader sr = new System.IO.StreamReader( strTheSIDsFilePath ))
				{
					while ((line = sr.ReadLine()) != null)
					{
						line = line.Trim();

						// Lines are trimmed first, so indented lines with the skip prefix and
						// whitespace-only lines are both dropped.
						if ((!line.StartsWith(StringTable.GetString(1212693298))) && (!string.IsNullOrEmpty(line)))
						{
							listSkipUser.Add( line.Trim() );
						}
					}

				}
			}
		
		}catch(Exception ex){
			// A read error is only traced; any patterns already read before the failure are kept
			// and returned.
			System.Diagnostics.Trace.TraceWarning(StringTable.GetString(1212708835) + ex.ToString());
		}

		return listSkipUser;
	}


	public bool IsExcluded( string strUserSID ){

		foreach(string skipUserSID in this.lSkipUserList){
			// The first matching pattern decides. An empty list excludes nothing.
			if (AD_Utils.IsInWildcards(strUserSID, skipUserSID))
				return true;
		}

		return false;
	}

	public List<string> GetPatterns()
	{
		// A copy, so callers cannot change the patterns this instance matches against.
		return new List<string>( this.lSkipUserList );
	}

}
