namespace NetClientLib
{
    /// <summary>
    /// A client connection to the simulation engine, as NetClientManager.sSet installs it.
    /// </summary>
    public interface INetClient
    {
    }
}
