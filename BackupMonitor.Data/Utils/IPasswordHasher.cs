/*
 * Hashes passwords and checks input against a stored hash; Verify takes the hash first.
 */
namespace BackupMonitor.Data.Utils
{
    public interface IPasswordHasher
    {
        string Hash(string password);
        bool Verify(string passwordHash, string inputPassword);
    }
}
