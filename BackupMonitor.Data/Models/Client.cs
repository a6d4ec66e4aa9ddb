namespace BackupMonitor.Data.Models
{
    /// <summary>
    /// A client as the central hub returns it on login; no member of it is read here.
    /// </summary>
    public class Client
    {
    }

    /// <summary>
    /// A user as the central hub returns it on login; no member of it is read here.
    /// </summary>
    public class User
    {
    }

    /// <summary>
    /// The running instance kept in Globalne.CurrentInstance; no member of it is read here.
    /// </summary>
    public class Instance
    {
    }
}
