/*
 * Holds an update result as a success flag and a message; by default these are false and null.
 */
namespace AppUpdater
{
    public struct UpdateStatus
    {
        public bool Success;
        public string Message;
    }
}
