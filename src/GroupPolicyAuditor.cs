/*
 * Works out which audit mode the group policies reaching one computer set, by following directory
 * links from the computer to policy objects and reading each policy's template file.
 * QueryPolicyState resolves the computer to a fully qualified name and then runs a fixed chain of
 * LDAP searches that share the instance lists. The computer filter search fills ADlist_CompLevel,
 * and the link search turns those entries into policy ids in ADlist_GPO and decides whether
 * domain-level policies are added. A version check then prunes ADlist_GPO, and the host filter
 * search and its follow-up add more ids through ADlist_AutoMigrationWMIService. The collected ids
 * are deduplicated and each template value is folded into one PolicyMode, which ApplyPolicyState
 * compares with a required mode to build the texts returned by GetPrimaryValue and
 * GetSecondaryValue. Every query clears and refills the same lists and texts, so calls on one
 * instance must not overlap.
 */
using NetWrixLib;
using NetWrixLib.GPO;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.DirectoryServices;
using System.Net;
using System.Runtime.InteropServices;

internal sealed class GroupPolicyAuditor {
    /// <summary>
    /// Selects which attribute names Fill_Search_OU_PropertiesToLoad returns; ComputerFilter and
    /// HostFilter both yield gpcwqlfilter, and the other kinds load link, option or version
    /// attributes.
    /// </summary>
    internal enum QueryKind {
        LinkAndOptions = 0,
        PolicyState = 1,
        ComputerFilter = 2,
        Link = 3,
        HostFilter = 4
    }

    /// <summary>
    /// Domain name given at construction; used for the LDAP binding and to look up the domain
    /// parameters.
    /// </summary>
    private string Domain = string.Empty;
    /// <summary>
    /// ID_Pre and Name_Pre are cleared at the start of each QueryPolicyState call and are only
    /// filled by ApplyPolicyState when the detected mode falls short of the required one, so an
    /// empty value means no mismatch text was produced.
    /// </summary>
    private string ID_Pre = string.Empty;
    private string Name_Pre = string.Empty;
    /// <summary>
    /// Values taken from computer filter attributes with their first three characters removed; each
    /// one drives a link search in Execute_Computer_GPO_IPSec_Search.
    /// </summary>
    private List<string> ADlist_CompLevel = new List<string>();
    /// <summary>
    /// Policy ids in the form cn={...}, or raw domain-level attribute values, whose template files
    /// are read at the end of QueryPolicyState.
    /// </summary>
    private List<string> ADlist_GPO = new List<string>();
    /// <summary>
    /// Values taken from host filter pieces after their four-character GPO: prefix; each one drives
    /// a link search in Execute_GPO_LgpDomin_OU_Search.
    /// </summary>
    private List<string> ADlist_AutoMigrationWMIService = new List<string>();
    /// <summary>
    /// Fragment placed between two string-table parts when Execute_Computer_GPO_WMI_Search builds
    /// its filter.
    /// </summary>
    private string ComputerFilterPart = StringTable.GetString(1212678486);

    internal GroupPolicyAuditor(string Domain) {
        this.Domain = Domain;
    }

    /// <summary>
    /// Returns PolicyMode.None when the host name cannot be resolved, when the directory objects
    /// cannot be created, or when no template yields a value; once the mode reaches Both it stays
    /// Both.
    /// </summary>
    public PolicyMode QueryPolicyState(string ObjectName, SettingFlag WhoseObjectType) {
        PolicyMode action = PolicyMode.None;
        // Per-query state is reset here so that results of an earlier call do not carry into this
        // one.
        this.ID_Pre = string.Empty;
        this.Name_Pre = string.Empty;
        this.ADlist_GPO.Clear();
        this.ADlist_CompLevel.Clear();
        this.ADlist_AutoMigrationWMIService.Clear();
        DirectoryEntry entry = null;
        DirectorySearcher searcher = null;
        SearchResultCollection results = null;
        string domainName = string.Empty;
        string strLdapDomainName = string.Empty;
        // GPOPath keeps the name as passed in; the two root-domain searches use it, while the
        // other searches use the resolved ObjectName.
        string GPOPath = ObjectName;

        try {
            // Fills domainName, which later serves as the host name suffix and as the location
            // passed to each template file.
            NetWrixLib.AD_Utils.GetDomainParameters(this.GetDomain(), ref domainName, ref strLdapDomainName);
            IPHostEntry hostEntry = Dns.GetHostEntry(ObjectName);
            // Appends the domain suffix when the resolved name lacks it: a host resolving to pc01
            // in domain corp.local becomes pc01.corp.local, while a name already ending in
            // corp.local (compared without case) is kept.
            if (!hostEntry.HostName.EndsWith(domainName, StringComparison.OrdinalIgnoreCase)) {
                ObjectName = hostEntry.HostName + "." + domainName;
            }
        } catch (Exception exception) {
            // A resolution failure ends the query early with PolicyMode.None.
            Trace.TraceError("GetAuditAction: Can't resolve host name for compter " + ObjectName + "\r\n" + exception.ToString());
            return action;
        }

        try {
            entry = new DirectoryEntry("LDAP://" + this.GetDomain());
            searcher = new DirectorySearcher(entry);
        } catch (Exception exception) {
            Trace.TraceError("GetAuditAction: Can't get domain " + this.GetDomain() + "\r\n" + exception.ToString());
            return action;
        }

        // The order matters: the filter search fills ADlist_CompLevel for the link search, the
        // version check only sees ids added before it, and the host filter search must fill
        // ADlist_AutoMigrationWMIService before the last link search reads it.
        try {
            // The searches on this shared searcher pass results by ref, so the last collection
            // created is the one disposed in the finally block.
            this.Execute_Computer_GPO_WMI_Search(ObjectName, searcher, ref results);
            var inheritanceAllowed = this.Execute_Computer_GPO_IPSec_Search(ObjectName, searcher, ref results);
            // When any link result carries an options value of 2, the domain-level policies are
            // not added.
            if (inheritanceAllowed) {
                this.Execute_Computer_GPO_IPSec_Search_Whole(ObjectName, searcher, ref results);
            }
            this.Execute_GPO_LgpDomin_Computer_OU_Search(ObjectName, searcher, ref results);
            this.Execute_GPO_LgpDomin_Computer_Search(GPOPath, domainName);
            this.Execute_GPO_LgpDomin_OU_Search(GPOPath, domainName);
        } finally {
            entry.Dispose();
            searcher.Dispose();
            if (results != null) {
                results.Dispose();
            }
        }
        // The same id can be added by several searches; deduplicating means each template file is
        // read only once.
        this.ADlist_GPO = this.DeleteDublicates(this.ADlist_GPO);

        for (int index = 0; index < this.ADlist_GPO.Count; index++) {
            // Each policy is handled in its own try, so one unreadable template is logged and
            // skipped while the rest still contribute.
            try {
                PolicyDCTemplateFile templateFile = new PolicyDCTemplateFile(domainName, domainName, this.ADlist_GPO[index]);
                templateFile.ReadFile();
                // Only files read successfully and reported as Unicode are evaluated; all others
                // leave the mode unchanged.
                if (templateFile.Read_Success && templateFile.Is_Unicode) {
                    string sectionName = string.Empty;
                    string lineName = string.Empty;
                    // For any WhoseObjectType other than SettingFlag.None, the key and section
                    // come back empty and are still passed to GetValue.
                    string matchedRegistryKey = this.GetMatchedRegistryKey(WhoseObjectType, ref sectionName, ref lineName);
                    // Values are merged into the running mode, so one policy giving 1 and another
                    // giving 2 produce Both.
                    this.SetDetectedAction(templateFile.GetValue(matchedRegistryKey, sectionName, lineName), ref action);
                }
            } catch (Exception exception) {
                Trace.TraceWarning("GPO_SetAuditAction: Searching finished with error" + exception.ToString());
            }
        }
        return action;
    }

    /// <summary>
    /// For each value from the host filter search, queries under the root domain and adds the
    /// policies named in gplink to ADlist_GPO. It runs after the version check, so ids added here
    /// are not pruned by it.
    /// </summary>
    private void Execute_GPO_LgpDomin_OU_Search(string ObjectName, string domainName) {
        DirectoryEntry entry = null;
        DirectorySearcher searcher = null;
        SearchResultCollection results = null;

        try {
            string rootDomainName = NetWrixLib.ADChangeSecure.GetRootDomainDName(domainName);
            // Uses its own directory objects bound at the root domain, separate from the searcher
            // in QueryPolicyState; they are disposed at the end of this method.
            entry = new DirectoryEntry(StringTable.GetString(1212687529) + rootDomainName);
            searcher = new DirectorySearcher(entry);
        } catch (Exception exception) {
            Trace.TraceError("GetAuditAction: Can't get domain " + this.GetDomain() + "\r\n" + exception.ToString());
            return;
        }

        // A failure for one value is logged by the outer catch, and the loop moves on to the next
        // value.
        for (int index = 0; index < ADlist_AutoMigrationWMIService.Count; index++) {
            try {
                searcher.Filter = StringTable.GetString(1212678595) + ADlist_AutoMigrationWMIService[index] + "))";
                searcher.PropertiesToLoad.AddRange(this.Fill_Search_OU_PropertiesToLoad(QueryKind.Link));
                // Each previous collection is disposed before it is replaced, leaving only the
                // last one for the cleanup at the end.
                if (results != null) {
                    results.Dispose();
                }
                results = searcher.FindAll();
                if (results != null) {
                    foreach (SearchResult result in results) {
                        try {
                            // Objects without a gplink attribute, or with an empty one, add
                            // nothing.
                            if (!result.Properties.Contains("gplink")) {
                                continue;
                            }
                            string strGPLink = result.Properties["gplink"][0].ToString();
                            if (string.IsNullOrEmpty(strGPLink)) {
                                continue;
                            }
                            string[] lCandidates = strGPLink.Split(StringTable.GetString(1212688101).ToCharArray());
                            for (int i = 0; i < lCandidates.Length; i++) {
                                if (lCandidates[i].ToLower().Contains("cn={") && lCandidates[i].ToLower().Contains("}")) {
                                    // The text runs up to the last } in the piece. If that brace
                                    // comes before cn={, the length is negative, Substring throws,
                                    // and the inner catch logs it.
                                    ADlist_GPO.Add("cn={" + lCandidates[i].Substring(lCandidates[i].IndexOf("cn={", StringComparison.OrdinalIgnoreCase) + 4, (lCandidates[i].LastIndexOf("}") - lCandidates[i].IndexOf("cn={", StringComparison.OrdinalIgnoreCase)) - 4) + "}");
                                }
                            }
                        } catch (COMException comExc) {
                            // This one COM error code is rethrown as a plain Exception; the outer
                            // catch of this iteration then logs it, so the remaining values are
                            // still searched.
                            if (comExc.ErrorCode == -2147016646) {
                                throw new Exception(comExc.Message);
                            }
                            Trace.TraceWarning("Execute_Computer_GPO_IPSec_Search: Exception occured" + comExc.Message + comExc.InnerException);
                        } catch (Exception exception) {
                            Trace.TraceWarning("Execute_Computer_GPO_IPSec_Search: Exception occured" + exception.Message + exception.InnerException);
                        }
                    }
                }
            } catch (Exception exception) {
                Trace.TraceError(StringTable.GetString(1212678724) + this.GetDomain() + "\r\n" + exception.ToString());
            }
        }

        entry.Dispose();
        searcher.Dispose();
        if (results != null) {
            results.Dispose();
        }
    }

    /// <summary>
    /// Reads gpcwqlfilter from objects matched by the name as passed in, under the root domain. It
    /// collects every piece starting with GPO: (any case), minus those four characters, into
    /// ADlist_AutoMigrationWMIService; for example, GPO:xyz adds xyz.
    /// </summary>
    private void Execute_GPO_LgpDomin_Computer_Search(string ObjectName, string domainName) {
        DirectoryEntry entry = null;
        DirectorySearcher searcher = null;
        SearchResultCollection results = null;

        try {
            string rootDomainName = NetWrixLib.ADChangeSecure.GetRootDomainDName(domainName);
            entry = new DirectoryEntry(StringTable.GetString(1212687529) + rootDomainName);
            searcher = new DirectorySearcher(entry);
        } catch (Exception exception) {
            Trace.TraceError("GetAuditAction: Can't get domain " + this.GetDomain() + "\r\n" + exception.ToString());
            return;
        }

        try {
            // Unlike the searches on the shared searcher, this filter is built from the unresolved
            // name given to QueryPolicyState.
            searcher.Filter = StringTable.GetString(1212678595) + ObjectName + "))";
            searcher.PropertiesToLoad.AddRange(this.Fill_Search_OU_PropertiesToLoad(QueryKind.HostFilter));
            results = searcher.FindAll();
            if (results != null) {
                foreach (SearchResult result in results) {
                    try {
                        // There is no Contains check here: indexing a missing gpcwqlfilter throws,
                        // and the catch below logs the object and skips it.
                        string strGPLink = result.Properties["gpcwqlfilter"][0].ToString();
                        // Only text containing filters= is split; any other value adds nothing.
                        if (!string.IsNullOrEmpty(strGPLink) && strGPLink.Contains("filters=")) {
                            string[] strCandidateArray = strGPLink.Split(StringTable.GetString(1212688101).ToCharArray());
                            for (int i = 0; i < strCandidateArray.Length; i++) {
                                if (strCandidateArray[i].StartsWith("GPO:", StringComparison.OrdinalIgnoreCase)) {
                                    if (strCandidateArray[i].StartsWith("filters=", StringComparison.OrdinalIgnoreCase)) {
                                        break;
                                    }
                                    ADlist_AutoMigrationWMIService.Add(strCandidateArray[i].Substring(4));
                                }
                            }
                        }
                    } catch (COMException comExc) {
                        // Rethrown as a plain Exception, which the outer catch logs, ending this
                        // search for the remaining results.
                        if (comExc.ErrorCode == -2147016646) {
                            throw new Exception(comExc.Message);
                        }
                        Trace.TraceWarning("Execute_Computer_GPO_IPSec_Search: Exception occured" + comExc.Message + comExc.InnerException);
                        continue;
                    } catch (Exception exception) {
                        Trace.TraceWarning("Execute_Computer_GPO_IPSec_Search: Exception occured" + exception.Message + exception.InnerException);
                        continue;
                    }
                }
            }
        } catch (Exception exception) {
            Trace.TraceError(StringTable.GetString(1212678724) + this.GetDomain() + "\r\n" + exception.ToString());
        }

        entry.Dispose();
        searcher.Dispose();
        if (results != null) {
            results.Dispose();
        }
    }

    /// <summary>
    /// Prunes ADlist_GPO: each id is looked up, and it is removed when its versionNumber is exactly
    /// 0 or 1, so only policies with other version values have their template read.
    /// </summary>
    private void Execute_GPO_LgpDomin_Computer_OU_Search(string ObjectName, DirectorySearcher objSearcher, ref SearchResultCollection objResults) {
        // The count is captured once and lowered on each removal. With [A, B, C] and A at version
        // 0, A is removed, i drops to -1 and returns to 0, B is checked next, and the count
        // becomes 2.
        int lCandidatesCount = ADlist_GPO.Count;
        for (int i = 0; i < lCandidatesCount; i++) {
            try {
                objSearcher.Filter = StringTable.GetString(1212678595) + ADlist_GPO[i] + "))";
                objSearcher.PropertiesToLoad.Clear();
                objSearcher.PropertiesToLoad.AddRange(this.Fill_Search_OU_PropertiesToLoad(QueryKind.PolicyState));
                if (objResults != null) {
                    objResults.Dispose();
                }
                objResults = objSearcher.FindAll();
                if (objResults != null) {
                    foreach (SearchResult result in objResults) {
                        try {
                            string strGPLCompLevel = result.Properties["versionNumber"][0].ToString();
                            if (!string.IsNullOrEmpty(strGPLCompLevel) && (strGPLCompLevel.Equals("1") || strGPLCompLevel.Equals("0"))) {
                                ADlist_GPO.RemoveAt(i);
                                i--;
                                lCandidatesCount--;
                                // Leaves the result loop once the id is removed, since i no longer
                                // points at it.
                                break;
                            }
                        } catch (COMException comExc) {
                            if (comExc.ErrorCode == -2147016646) {
                                throw new Exception(comExc.Message);
                            }
                            Trace.TraceWarning("Execute_Computer_GPO_IPSec_Search: Exception occured" + comExc.Message + comExc.InnerException);
                        } catch (Exception exception) {
                            Trace.TraceWarning("Execute_Computer_GPO_IPSec_Search: Exception occured" + exception.Message + exception.InnerException);
                        }
                    }
                }
            } catch (COMException comExc) {
                if (comExc.ErrorCode == -2147016646) {
                    throw new Exception(comExc.Message);
                }
                Trace.TraceWarning("Execute_Computer_GPO_IPSec_Search: Exception occured" + comExc.Message + comExc.InnerException);
            } catch (Exception exception) {
                Trace.TraceWarning("Execute_Computer_GPO_IPSec_Search: Exception occured" + exception.Message + exception.InnerException);
            }
        }
    }

    /// <summary>
    /// Searches each id from the computer filter, adds every cn={...} in its gplink to ADlist_GPO
    /// and checks the options attribute. Returns false as soon as any result has options equal to
    /// 2, leaving later ids unsearched; otherwise returns true, including when ADlist_CompLevel is
    /// empty.
    /// </summary>
    private bool Execute_Computer_GPO_IPSec_Search(string ObjectName, DirectorySearcher objSearcher, ref SearchResultCollection objResults) {
        for (int index = 0; index < ADlist_CompLevel.Count; index++) {
            try {
                objSearcher.Filter = StringTable.GetString(1212678885) + ADlist_CompLevel[index] + "))";
                objSearcher.PropertiesToLoad.Clear();
                objSearcher.PropertiesToLoad.AddRange(this.Fill_Search_OU_PropertiesToLoad(QueryKind.LinkAndOptions));
                if (objResults != null) {
                    objResults.Dispose();
                }
                objResults = objSearcher.FindAll();
                if (objResults != null) {
                    foreach (SearchResult result in objResults) {
                        try {
                            // A result without gplink throws here and, through the catch, skips
                            // its options check as well.
                            string strGPLink = result.Properties["gplink"][0].ToString();
                            string[] lCandidates = strGPLink.Split(StringTable.GetString(1212688101).ToCharArray());
                            for (int i = 0; i < lCandidates.Length; i++) {
                                if (lCandidates[i].ToLower().Contains("cn={") && lCandidates[i].ToLower().Contains("}")) {
                                    ADlist_GPO.Add("cn={" + lCandidates[i].Substring(lCandidates[i].IndexOf("cn={", StringComparison.OrdinalIgnoreCase) + 4, (lCandidates[i].LastIndexOf("}") - lCandidates[i].IndexOf("cn={", StringComparison.OrdinalIgnoreCase)) - 4) + "}");
                                }
                            }
                            if (result.Properties.Contains(StringTable.GetString(1212678864))) {
                                string strOptions = result.Properties[StringTable.GetString(1212678864)][0].ToString();
                                if (!string.IsNullOrEmpty(strOptions) && strOptions.Equals("2")) {
                                    // Returning inside the foreach leaves objResults open; the
                                    // caller's finally disposes it.
                                    return false;
                                }
                            }
                        } catch (COMException comExc) {
                            // Rethrown as a plain Exception, caught and logged by the outer catch
                            // of this iteration, so the next id is still searched.
                            if (comExc.ErrorCode == -2147016646) {
                                throw new Exception(comExc.Message);
                            }
                            Trace.TraceWarning("Execute_Computer_GPO_IPSec_Search: Exception occured" + comExc.Message + comExc.InnerException);
                        } catch (Exception exception) {
                            Trace.TraceWarning("Execute_Computer_GPO_IPSec_Search: Exception occured" + exception.Message + exception.InnerException);
                        }
                    }
                }
            } catch (COMException comExc) {
                if (comExc.ErrorCode == -2147016646) {
                    throw new Exception(comExc.Message);
                }
                Trace.TraceWarning("Execute_Computer_GPO_IPSec_Search: Exception occured" + comExc.Message + comExc.InnerException);
            } catch (Exception exception) {
                Trace.TraceWarning("Execute_Computer_GPO_IPSec_Search: Exception occured" + exception.Message + exception.InnerException);
            }
        }
        return true;
    }

    /// <summary>
    /// Adds the string-table attribute of every domainDNS object under the search root to
    /// ADlist_GPO as stored, without cn={...} parsing.
    /// </summary>
    private void Execute_Computer_GPO_IPSec_Search_Whole(string ObjectName, DirectorySearcher objSearcher, ref SearchResultCollection objResults) {
        try {
            objSearcher.Filter = "(objectCategory=domainDNS)";
            objSearcher.PropertiesToLoad.Clear();
            objSearcher.PropertiesToLoad.AddRange(this.Fill_Search_OU_PropertiesToLoad(QueryKind.PolicyState));
            if (objResults != null) {
                objResults.Dispose();
            }
            objResults = objSearcher.FindAll();
            if (objResults != null) {
                foreach (SearchResult result in objResults) {
                    // Indexing throws when the attribute is absent, and that ends the loop for all
                    // remaining results through the catch below.
                    string strGPOName = result.Properties[StringTable.GetString(1212678803)][0].ToString();
                    if (!string.IsNullOrEmpty(strGPOName)) {
                        ADlist_GPO.Add(strGPOName);
                    }
                }
            }
        } catch (COMException comExc) {
            // Here the rethrown exception is not caught in this method, so it passes through
            // QueryPolicyState's finally and out to that method's caller.
            if (comExc.ErrorCode == -2147016646) {
                throw new Exception(comExc.Message);
            }
            Trace.TraceWarning("Execute_Computer_GPO_IPSec_Search: Exception occured" + comExc.Message + comExc.InnerException);
        } catch (Exception exception) {
            Trace.TraceWarning("Execute_Computer_GPO_IPSec_Search_Whole:Exception occured " + exception.Message + exception.InnerException);
        }
    }

    /// <summary>
    /// First search of the chain: it looks up the resolved computer name, reads gpcwqlfilter, and
    /// stores every piece starting with a string-table prefix in ADlist_CompLevel, minus its first
    /// three characters.
    /// </summary>
    private void Execute_Computer_GPO_WMI_Search(string ObjectName, DirectorySearcher objSearcher, ref SearchResultCollection objResults) {
        try {
            objSearcher.Filter = string.Concat(new string[] { StringTable.GetString(1212678985), this.ComputerFilterPart, StringTable.GetString(1212678944), ObjectName, "))" });
            // Properties are added without clearing first; this relies on this being the first
            // search made with the searcher created in QueryPolicyState.
            objSearcher.PropertiesToLoad.AddRange(this.Fill_Search_OU_PropertiesToLoad(QueryKind.ComputerFilter));
            objResults = objSearcher.FindAll();
            if (objResults != null) {
                foreach (SearchResult result in objResults) {
                    try {
                        string strGPLink = result.Properties["gpcwqlfilter"][0].ToString();
                        string[] strCandidateArray = strGPLink.Split(StringTable.GetString(1212688101).ToCharArray());
                        for (int i = 0; i < strCandidateArray.Length; i++) {
                            if (strCandidateArray[i].StartsWith(StringTable.GetString(1212678939), StringComparison.OrdinalIgnoreCase)) {
                                ADlist_CompLevel.Add(strCandidateArray[i].Substring(3));
                            }
                        }
                    } catch (COMException comExc) {
                        // Rethrown as a plain Exception, which the outer catch logs, so a COM
                        // error with this code stops the remaining results from being read.
                        if (comExc.ErrorCode == -2147016646) {
                            throw new Exception(comExc.Message);
                        }
                        Trace.TraceWarning("Execute_Computer_GPO_IPSec_Search: Exception occured" + comExc.Message + comExc.InnerException);
                        continue;
                    } catch (Exception exception) {
                        Trace.TraceWarning("Execute_Computer_GPO_IPSec_Search: Exception occured" + exception.Message + exception.InnerException);
                        continue;
                    }
                }
            }
        } catch (Exception exception) {
            Trace.TraceError(StringTable.GetString(1212678724) + this.GetDomain() + "\r\n" + exception.ToString());
        }
    }

    /// <summary>
    /// Keeps the first occurrence of each value in its original order and compares
    /// case-sensitively; for example, [a, b, a, A] gives [a, b, A].
    /// </summary>
    private List<string> DeleteDublicates(List<string> inputStringList) {
        List<string> RetArray = new List<string>();
        for (int i = 0; i < inputStringList.Count; i++) {
            if (!RetArray.Contains(inputStringList[i])) {
                RetArray.Add(inputStringList[i]);
            }
        }
        return RetArray;
    }

    /// <summary>
    /// Folds one template value into the running mode: 1 adds Success, 2 adds Failure and 0 forces
    /// Both, while 3, empty or any other value changes nothing. For example, None then 2 then 1
    /// gives Failure and then Both.
    /// </summary>
    private void SetDetectedAction(string strValue, ref PolicyMode oPassedValue) {
        if (!string.IsNullOrEmpty(strValue)) {
            switch (strValue) {
                case "3":
                    break;
                case "2":
                    switch (oPassedValue) {
                        case PolicyMode.None:
                            oPassedValue = PolicyMode.Failure;
                            break;
                        case PolicyMode.Success:
                            oPassedValue = PolicyMode.Both;
                            break;
                    }
                    break;
                case "1":
                    switch (oPassedValue) {
                        case PolicyMode.None:
                            oPassedValue = PolicyMode.Success;
                            break;
                        case PolicyMode.Failure:
                            oPassedValue = PolicyMode.Both;
                            break;
                    }
                    break;
                case "0":
                    oPassedValue = PolicyMode.Both;
                    break;
            }
        }
    }

    /// <summary>
    /// Returns a string-table key and sets sectionName only for SettingFlag.None; for any other
    /// flag the key is empty and sectionName keeps what the caller passed. lineName is always
    /// cleared.
    /// </summary>
    private string GetMatchedRegistryKey(SettingFlag WhoseObjectType, ref string sectionName, ref string lineName) {
        string matchedRegistryKey = string.Empty;
        lineName = string.Empty;
        if (WhoseObjectType == SettingFlag.None) {
            sectionName = "Application Log";
            matchedRegistryKey = StringTable.GetString(1212687762);
        }
        return matchedRegistryKey;
    }

    /// <summary>
    /// Builds a new array on each call, so callers that clear PropertiesToLoad first get exactly
    /// these names.
    /// </summary>
    private string[] Fill_Search_OU_PropertiesToLoad(QueryKind iPropertyVal) {
        List<string> LDAPProperties = new List<string>();
        switch (iPropertyVal) {
            case QueryKind.ComputerFilter:
                LDAPProperties.Add("gpcwqlfilter");
                break;
            case QueryKind.LinkAndOptions:
                LDAPProperties.Add("gplink");
                LDAPProperties.Add(StringTable.GetString(1212678864));
                break;
            case QueryKind.PolicyState:
                LDAPProperties.Add(StringTable.GetString(1212678803));
                LDAPProperties.Add("versionNumber");
                break;
            case QueryKind.HostFilter:
                LDAPProperties.Add("gpcwqlfilter");
                break;
            case QueryKind.Link:
                LDAPProperties.Add("gplink");
                break;
        }
        return LDAPProperties.ToArray();
    }

    /// <summary>
    /// Writes the same message to ID_Pre and Name_Pre only when (int)detectedMode differs from
    /// requiredMode 1, 2 or 3 and the required part is missing. Otherwise earlier text stays in
    /// place, so QueryPolicyState must run first to clear it.
    /// </summary>
    public void ApplyPolicyState(PolicyMode detectedMode, int requiredMode, string Description) {
        // Each message starts with the current local time and the description, each on its own
        // line.
        string strFullAccountName = DateTime.Now.ToString() + "\r\n" + Description + "\r\n";
        if ((int)detectedMode != requiredMode) {
            switch (requiredMode) {
                case 1:
                    // For requirement 1, Both or Failure count as met; any other mode stores text
                    // 083.
                    if (!(detectedMode == PolicyMode.Both || detectedMode == PolicyMode.Failure)) {
                        this.ID_Pre = strFullAccountName + LocalizedText.GetText083();
                        this.Name_Pre = strFullAccountName + LocalizedText.GetText083();
                    }
                    break;
                case 2:
                    // For requirement 2, Success or Both count as met; any other mode stores text
                    // 082.
                    if (!(detectedMode == PolicyMode.Success || detectedMode == PolicyMode.Both)) {
                        this.ID_Pre = strFullAccountName + LocalizedText.GetText082();
                        this.Name_Pre = strFullAccountName + LocalizedText.GetText082();
                    }
                    break;
                case 3:
                    // For requirement 3, only Both is met. None gives text 081, Failure gives 082
                    // and Success gives 083.
                    if (detectedMode != PolicyMode.Both) {
                        switch (detectedMode) {
                            case PolicyMode.None:
                                this.ID_Pre = strFullAccountName + LocalizedText.GetText081();
                                this.Name_Pre = strFullAccountName + LocalizedText.GetText081();
                                break;
                            case PolicyMode.Failure:
                                this.ID_Pre = strFullAccountName + LocalizedText.GetText082();
                                this.Name_Pre = strFullAccountName + LocalizedText.GetText082();
                                break;
                            case PolicyMode.Success:
                                this.ID_Pre = strFullAccountName + LocalizedText.GetText083();
                                this.Name_Pre = strFullAccountName + LocalizedText.GetText083();
                                break;
                        }
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Holds the same text as GetPrimaryValue; it is empty when the last query produced no
    /// mismatch.
    /// </summary>
    public string GetSecondaryValue() {
        return this.Name_Pre;
    }

    /// <summary>
    /// Message from the last ApplyPolicyState mismatch, or empty after a query with no mismatch.
    /// </summary>
    public string GetPrimaryValue() {
        return this.ID_Pre;
    }

    /// <summary>
    /// Domain given at construction; QueryPolicyState binds to it and resolves the domain
    /// parameters from it.
    /// </summary>
    public string GetDomain() {
        return this.Domain;
    }
}
