namespace Zalrevel.Wlan.Internal
{
	/// <summary>
	/// State of connectivity.
	/// </summary>
	public enum WlanAvailability
	{
        /// <summary>
        /// Available
        /// </summary>
		Available,
        /// <summary>
        /// WLAN service not started, likely driver or hardware error
        /// </summary> 
		ServiceNotStarted,
        /// <summary>
        /// Adapter radio is powered down
        /// </summary>
		PoweredDown,
        /// <summary>
        /// Unspecified error
        /// </summary> 
        GeneralError
	}
}
