/*
 * Holds a debug-mode switch and raises OnDebugModeChanged with the new value only when the value
 * actually changes.
 */
namespace BackupMonitor.Data.Services
{
    public class DebugModeService
    {
        private bool _isDebugMode;
        public event Action<bool>? OnDebugModeChanged;

        public bool IsDebugMode
        {
            get => _isDebugMode;
            set
            {
                // Assigning the same value again fires nothing; setting true twice raises the
                // event once.
                if (_isDebugMode != value)
                {
                    _isDebugMode = value;
                    OnDebugModeChanged?.Invoke(_isDebugMode);
                }
            }
        }
    }
}
