namespace NetDataLib.Commands
{
    /// <summary>
    /// The kind of client that connects to the server.
    /// </summary>
    public enum ClientType
    {
        Instructor,
        PatientMonitor,
        Debriefer,
        Other
    }
}
