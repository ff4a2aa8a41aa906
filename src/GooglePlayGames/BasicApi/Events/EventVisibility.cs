namespace GooglePlayGames.BasicApi.Events
{
    /// <summary>
    /// Event visibility. This is used with FetchAllEvents to filter if events that are
    /// currently revealed, hidden or both.
    /// </summary>
    public enum EventVisibility
    {
        /// <summary>
        /// Specifies the event should be hidden from the player when they visit the Events screen
        /// or from calls to FetchAllEvents.
        /// </summary>
        Hidden = 1,

        /// <summary>
        /// Specifies the event should be revealed to the player when they visit the Events screen
        /// or from calls to FetchAllEvents.
        /// </summary>
        Revealed = 2,
    }
}
