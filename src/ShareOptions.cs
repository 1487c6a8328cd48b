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
        bool active = this.m_bActive;
        return active;
    }

    public void SetActive(bool value)
    {
        this.m_bActive = value;
    }

    public bool GetVerbose()
    {
        bool verbose = this.m_bVerbose;
        return verbose;
    }

    public void SetVerbose(bool value)
    {
        this.m_bVerbose = value;
    }

    public bool GetPaused()
    {
        bool paused = this.m_bPaused;
        return paused;
    }

    public void SetPaused(bool value)
    {
        this.m_bPaused = value;
    }

    public int GetPriority()
    {
        int priority = this.m_iPriority;
        return priority;
    }

    public void SetPriority(int value)
    {
        this.m_iPriority = value;
    }

    public int GetRetries()
    {
        int retries = this.m_iRetries;
        return retries;
    }

    public void SetRetries(int value)
    {
        this.m_iRetries = value;
    }

    public int GetTimeout()
    {
        int timeout = this.m_iTimeout;
        return timeout;
    }

    public void SetTimeout(int value)
    {
        this.m_iTimeout = value;
    }
}
