#region


#endregion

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
        int xret = excelSplitByUser;
        return xret;
    }

    public void SetFirstValue(int x)
    {
        excelSplitByUser = x;
    }

    public int GetSecondValue()
    {
        int xret = excelSplitByFolder;
        return xret;
    }

    public void SetSecondValue(int x)
    {
        excelSplitByFolder = x;
    }

    public int GetThirdValue()
    {
        int xret = excelSplitNumber;
        return xret;
    }

    public void SetThirdValue(int x)
    {
        excelSplitNumber = x;
    }

    public bool GetFlag()
    {
        bool xret = bExportToExcel;
        return xret;
    }

    public void SetFlag(bool x)
    {
        bExportToExcel = x;
    }

    #endregion Public Methods
}
