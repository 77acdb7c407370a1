using System;

namespace NetDataLib
{
    /// <summary>
    /// A sign of life from the server: which machine sent it.
    /// </summary>
    [Serializable]
    public class AliveData
    {
        public string mSender;
    }
}
