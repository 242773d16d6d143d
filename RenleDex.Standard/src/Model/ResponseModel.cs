namespace RenleDex.Standard.Model
{
    /// <summary>
    /// The server's answer to a write call. ErrorMessage holds one of the ErrorType codes when
    /// Success is false.
    /// </summary>
    public class ResponseModel
    {
        public bool Success { get; set; }
        public string ErrorMessage { get; set; }
    }
}
