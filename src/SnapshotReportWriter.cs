/*
 * Accumulates report records into one message made of a header, a warnings block and a body.
 * Callers pass records one at a time to AppendRecord, setting isLast on the final one, then call
 * BuildMessage to join the pieces. The header comes from the highest-weighted record seen. Detail
 * rows and totals go to the body, while error and status text goes to the warnings block. The
 * first attachment path becomes a target file that later attachments are appended to. ZipFile
 * separately compresses a log into a new single-entry archive.
 */
using System;
using System.Text;
using System.IO;
using System.Diagnostics;
using ICSharpCode.SharpZipLib.Zip;

internal sealed class SnapshotReportWriter
{
    #region Email Generation


    /// <summary>
    /// Detail output. BuildMessage places it after the header and the warnings.
    /// </summary>
    public StringBuilder body = new StringBuilder();
    /// <summary>
    /// Weight of the record that supplied strMessageHeader. Zero means no header has been set yet.
    /// </summary>
    private int iMaxMessageWeight = 0;
    private string strMessageHeader = string.Empty;
    private StringBuilder strbWarnings = new StringBuilder();
    private int iDetailObjectsCount = 0;
    private int iTotalObjectsCount = 0;
    private int iWarningObjectsCount = 0;
    private int iErrorObjectsCount = 0;
    private string strNotes = string.Empty;
    private string strFirstMailInfo = string.Empty;
    private string strFirstStatusText = string.Empty;
    /// <summary>
    /// Path of the first non-empty attachment. Later attachments are merged into this file.
    /// </summary>
    private string name = string.Empty;

    public SnapshotReportWriter()
    {
    }

    public string GetSourcePath()
    {
        return name;
    }

    /// <summary>
    /// Classifies one record, updates the header, counters and text builders, and when isLast is
    /// true appends the closing sections. Records must arrive in order, with isLast set only on the
    /// final one.
    /// </summary>
    public void AppendRecord(FileSystemReport objMessageStatus, bool isLast)
    {
        iTotalObjectsCount++;
        // These weights rank header sources. A record replaces the header only when its category
        // outranks the stored weight.
        int iHighestMessageWeight = 70;
        int iMediumMessageWeight = 60;
        int iInformationMessageWeight = 50;
        int iLowMessageWeight = 40;
        int iDoneMessageWeight = 30;
        int iSingleSnapshotWeight = 20;

        // The first attachment only becomes the target. Each later attachment is appended to it,
        // minus its first line, and then deleted.
        if (!String.IsNullOrEmpty(name) && !String.IsNullOrEmpty(objMessageStatus.AttachmentPath()))
        {
            copyFile(objMessageStatus.AttachmentPath(), name, true);
        }
        else if (String.IsNullOrEmpty(name) && !String.IsNullOrEmpty(objMessageStatus.AttachmentPath()))
            name = objMessageStatus.AttachmentPath();

        // The first matching branch wins. For example, a Warning record sets weight 20; a later
        // Error record raises it to 70 and replaces the header; a monitor-only record after that
        // does not, because 70 is not below 60.
        if (objMessageStatus.CurrentStatus() == ReportStatus.Error && iMaxMessageWeight < iHighestMessageWeight)
        {
            strMessageHeader = objMessageStatus.HeaderText();
            iMaxMessageWeight = iHighestMessageWeight;
        }
        else if (objMessageStatus.IsMonitorOnly() && iMaxMessageWeight < iMediumMessageWeight)
        {
            strMessageHeader = objMessageStatus.HeaderText();
            iMaxMessageWeight = iMediumMessageWeight;
        }
        else if (objMessageStatus.HasPriorRun() && iMaxMessageWeight < iInformationMessageWeight)
        {
            strMessageHeader = objMessageStatus.HeaderText();
            iMaxMessageWeight = iInformationMessageWeight;
        }
        else if (objMessageStatus.Errors().Count > 0 && iMaxMessageWeight < iLowMessageWeight)
        {
            strMessageHeader = objMessageStatus.HeaderText();
            iMaxMessageWeight = iLowMessageWeight;
        }
        else if (!objMessageStatus.HasAttachment() && iMaxMessageWeight < iDoneMessageWeight)
        {
            strMessageHeader = objMessageStatus.HeaderText();
            iMaxMessageWeight = iDoneMessageWeight;
        }
        else if (objMessageStatus.CurrentStatus() == ReportStatus.Warning && iMaxMessageWeight < iSingleSnapshotWeight)
        {
            strMessageHeader = objMessageStatus.HeaderText();
            iMaxMessageWeight = iSingleSnapshotWeight;
        }
        else if (iMaxMessageWeight < 1)
        {
            strMessageHeader = objMessageStatus.HeaderText();
            iMaxMessageWeight = 1;
        }

        // A record with errors contributes only its error lines, one per line, and is not counted
        // as a detail, warning or error object.
        if (objMessageStatus.Errors().Count > 0)
        {
            foreach (string warning in objMessageStatus.Errors())
            {
                Trace.TraceInformation("Report error: " + warning);
                strbWarnings.Append(warning + Environment.NewLine);
            }
        }
        else if (!objMessageStatus.HasAttachment())
        {
            // Records without an attachment are details. The first one also writes the mail info
            // and table header, once, before its rows.
            iDetailObjectsCount++;
            if (iDetailObjectsCount == 1)
            {
                body.Append(objMessageStatus.MailInfo());
                body.Append(objMessageStatus.TableHeader());
            }
            body.Append(objMessageStatus.DetailRows());
        }
        else if (objMessageStatus.CurrentStatus() != ReportStatus.Success)
        {
            if (objMessageStatus.CurrentStatus() == ReportStatus.Warning)
            {
                if (iErrorObjectsCount == 0 && iWarningObjectsCount == 0)
                {
                    strFirstMailInfo = objMessageStatus.MailInfo();
                    strFirstStatusText = objMessageStatus.StatusText();
                }
                iWarningObjectsCount++;
            }
            else
            {
                if (iErrorObjectsCount == 0)
                {
                    strFirstMailInfo = objMessageStatus.MailInfo();
                    strFirstStatusText = objMessageStatus.StatusText();
                }
                iErrorObjectsCount++;
            }
        }
        else
        {
            // Successful attachment records keep only the first notes text.
            if (strNotes.Length == 0)
                strNotes = objMessageStatus.NotesText();
            Trace.TraceInformation("Report notes: " + strNotes);
        }

        if (isLast)
        {
            if (iDetailObjectsCount > 0)
            {
                body.Append(objMessageStatus.LogText());
                // AppendTotalsSummary runs on the last record before its SummaryText is read.
                objMessageStatus.AppendTotalsSummary();
                body.Append(objMessageStatus.SummaryText());
            }
            if (strFirstMailInfo.Length > 0)
            {
                // If every record was an error or warning, the first one's full mail info is used;
                // otherwise only its status text. For example, 3 records made of 1 warning and 2
                // successes give the status text.
                if (iErrorObjectsCount + iWarningObjectsCount == iTotalObjectsCount)
                    strbWarnings.Append(strFirstMailInfo);
                else
                    strbWarnings.Append(strFirstStatusText);
            }
            // Notes are added only when there are no detail records and not every record failed. A
            // newline precedes them if warnings already exist.
            if (iDetailObjectsCount == 0 && !String.IsNullOrEmpty(strNotes))
            {
                if (iErrorObjectsCount + iWarningObjectsCount != iTotalObjectsCount)
                    strbWarnings.Append((strbWarnings.Length == 0 ? string.Empty : Environment.NewLine) + strNotes);
            }
            // Connection info always ends the body on the last record.
            body.Append(objMessageStatus.ConnectionInfo());
        }
    }

    /// <summary>
    /// Reflects only the records appended so far. A newline separates the warnings from the body
    /// only when there are warnings.
    /// </summary>
    public string BuildMessage()
    {
        string messageText = strMessageHeader + strbWarnings.ToString() +
                (strbWarnings.Length == 0 ? string.Empty : Environment.NewLine) + body.ToString();
        return messageText;
    }

    /// <summary>
    /// Appends the source's lines to the target, creating the target if it is missing, then deletes
    /// the source when asked. Each line is rewritten with the platform newline.
    /// </summary>
    private void copyFile(string strSourcePath, string strTargetPath, bool deleteSource)
    {
        StreamReader reader = new StreamReader(strSourcePath);
        StreamWriter writer = new StreamWriter(strTargetPath, true);
        // The first line is read and discarded, so the source's leading line is not copied into
        // the target.
        reader.ReadLine();

        while (true)
        {
            string line = reader.ReadLine();

            if (line != null)
            {
                writer.WriteLine(line);
            }
            else
            {
                break;
            }
        }
        reader.Dispose();
        writer.Flush();
        writer.Dispose();
        if (deleteSource)
            File.Delete(strSourcePath);
    }

    /// <summary>
    /// Writes one entry, named by the cleaned strZipFileName and holding the bytes of strLogPath,
    /// into a new archive at strZipPath. FileMode.CreateNew throws if the archive already exists.
    /// </summary>
    public void ZipFile(string strLogPath, string strZipPath, string strZipFileName)
    {
        FileStream fsOut = new FileStream(strZipPath, FileMode.CreateNew);
        ZipOutputStream zipStream = new ZipOutputStream(fsOut);
        // With Zip64 off, the entry has to fit the classic zip format's 32-bit size limits.
        zipStream.UseZip64 = UseZip64.Off;

        ZipEntry entry = new ZipEntry(ZipEntry.CleanName(strZipFileName));

        FileInfo fi = new FileInfo(strLogPath);

        // The size is declared before PutNextEntry so the entry header can carry it.
        entry.Size = fi.Length;

        zipStream.PutNextEntry(entry);


        FileStream fs = new FileStream(strLogPath, FileMode.Open);

        while (true)
        {
            // Copies one byte at a time until ReadByte returns -1 at end of file.
            int nextByte = fs.ReadByte();

            if (nextByte != -1)
            {
                zipStream.WriteByte((byte)nextByte);
            }
            else
            {
                break;
            }
        }
        // Finish writes the archive's central directory before the underlying stream is closed.
        zipStream.Finish();
        zipStream.Flush();
        fs.Close();
        fsOut.Close();
    }
    #endregion
}
