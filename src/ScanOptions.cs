/// <summary>
/// Holds three integer settings and one boolean flag in private fields, each read and written
/// through a plain get/set method pair with no validation. GetFirstValue and SetFirstValue use
/// excelSplitByUser, the Second pair uses excelSplitByFolder, the Third pair uses excelSplitNumber,
/// and GetFlag and SetFlag use bExportToExcel. A new instance starts with every integer at -5 and
/// the flag false, and each getter returns those values until its setter runs.
/// </summary>
public sealed class ScanOptions
{
    #region Private Fields

    private int excelSplitByUser;
    private int excelSplitByFolder;
    private int excelSplitNumber;
    private bool bExportToExcel;

    #endregion Private Fields

    #region Public Constructors

    public ScanOptions()
    {
        excelSplitByUser = -5;
        excelSplitByFolder = -5;
        excelSplitNumber = -5;
        bExportToExcel = false;
    }

    #endregion Public Constructors

    #region Public Methods

    public int GetFirstValue()
    {
        return excelSplitByUser;
    }

    public void SetFirstValue(int x)
    {
        excelSplitByUser = x;
    }

    public int GetSecondValue()
    {
        return excelSplitByFolder;
    }

    public void SetSecondValue(int x)
    {
        excelSplitByFolder = x;
    }

    public int GetThirdValue()
    {
        return excelSplitNumber;
    }

    public void SetThirdValue(int x)
    {
        excelSplitNumber = x;
    }

    public bool GetFlag()
    {
        return bExportToExcel;
    }

    public void SetFlag(bool x)
    {
        bExportToExcel = x;
    }

    #endregion Public Methods
}
