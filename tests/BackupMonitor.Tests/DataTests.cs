/*
 * Checks that PasswordHasher verifies only the hashed password and throws on a stored value
 * without a separator, and that DebugModeService raises its event only on a real change.
 */
using BackupMonitor.Data.Services;
using BackupMonitor.Data.Utils;

namespace BackupMonitor.Tests;

public class DataTests
{
    [Fact]
    public void PasswordHasher_VerifiesOnlyTheHashedPassword()
    {
        IPasswordHasher hasher = new PasswordHasher();
        var stored = hasher.Hash("lozinka");

        Assert.True(hasher.Verify(stored, "lozinka"));
        Assert.False(hasher.Verify(stored, "pogresna"));
        Assert.ThrowsAny<Exception>(() => hasher.Verify("bez-separatora", "lozinka"));
    }

    [Fact]
    public void DebugModeService_RaisesOnlyOnRealChange()
    {
        var service = new DebugModeService();
        var raised = new List<bool>();
        service.OnDebugModeChanged += raised.Add;

        // The value starts as false, so this assignment raises nothing.
        service.IsDebugMode = false;
        service.IsDebugMode = true;
        service.IsDebugMode = true;

        Assert.Equal(new[] { true }, raised);
    }
}
