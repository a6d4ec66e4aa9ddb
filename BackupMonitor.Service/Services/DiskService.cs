namespace BackupMonitor.Service.Services
{
    /// <summary>
    /// Lists this machine's drives and the sub-folders of a folder for the server-side pickers.
    /// </summary>
    public class DiskService
    {
        public IEnumerable<DriveInfo> GetDrives() => DriveInfo.GetDrives();

        public IEnumerable<DirectoryInfo> GetDirectories(string path) => new DirectoryInfo(path).GetDirectories();
    }
}
