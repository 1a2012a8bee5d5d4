/*
 * Serializable type carrying a single error message string.
 */
namespace ETModel
{
    [System.Serializable]
    public class ErrorJ
    {
        public string error;
    }
}
