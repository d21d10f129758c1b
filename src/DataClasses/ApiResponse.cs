namespace Simulator.DataClasses
{
    /// <summary>
    /// The servers' reply envelope.
    /// </summary>
    public class ApiResponse<T>
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public T Data { get; set; }
    }
}
