public sealed class ShareOptions
{
    private bool m_bActive;
    private bool m_bVerbose;
    private bool m_bPaused;
    private int m_iPriority;
    private int m_iRetries;
    private int m_iTimeout;

    public ShareOptions()
    {
        this.m_bActive = false;
        this.m_bVerbose = false;
        this.m_bPaused = false;
        this.m_iPriority = -5;
        this.m_iRetries = -5;
        this.m_iTimeout = -5;
    }

    public bool GetActive()
    {
        return this.m_bActive;
    }

    public void SetActive(bool value)
    {
        this.m_bActive = value;
    }

    public bool GetVerbose()
    {
        return this.m_bVerbose;
    }

    public void SetVerbose(bool value)
    {
        this.m_bVerbose = value;
    }

    public bool GetPaused()
    {
        return this.m_bPaused;
    }

    public void SetPaused(bool value)
    {
        this.m_bPaused = value;
    }

    public int GetPriority()
    {
        return this.m_iPriority;
    }

    public void SetPriority(int value)
    {
        this.m_iPriority = value;
    }

    public int GetRetries()
    {
        return this.m_iRetries;
    }

    public void SetRetries(int value)
    {
        this.m_iRetries = value;
    }

    public int GetTimeout()
    {
        return this.m_iTimeout;
    }

    public void SetTimeout(int value)
    {
        this.m_iTimeout = value;
    }
}
