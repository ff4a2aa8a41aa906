namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Data source. This is used with loading from the cloud to give hints as to
    /// where the data should be loaded from.
    /// </summary>
    public enum DataSource
    {
        /// <summary>
        /// Read from cache, and if not available or stale, read from the network.
        /// </summary>
        ReadCacheOrNetwork,

        /// <summary>
        /// Read not from cache but only from network.
        /// </summary>
        ReadNetworkOnly,
    }
}
