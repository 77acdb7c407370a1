namespace Zalrevel.Wlan.Internal
{
    /// <summary>
	/// Type of {@link WlanNetwork}.
	/// </summary>
	public enum WlanNetworkType
	{
        /// <summary>
        /// WRN500
        /// </summary>
		WRN500,
        /// <summary>
        /// Link Box, have 20-:20-CF, or SIMNewB, SIMMom, SIMJunior, etc. all with SIMLink prefix
        /// </summary>
		LinkBox,
        /// <summary>
        /// Not identified as Zalrevel
        /// </summary> 
        Other
	}
}
