using System;
using System.Collections.Generic;

namespace GooglePlayGames.BasicApi.Events
{
    /// <summary>
    /// (Deprecated) functionality related to Developer-created events.
    /// </summary>
    public interface IEventsClient
    {
        /// <summary>
        /// Fetches all events.
        /// </summary>
        /// <param name="callback">Callback to invoke when the operation is complete.</param>
        /// <param name="source">Source (cache or network).</param>
        void FetchAllEvents(DataSource source,
                            Action<ResponseStatus, List<IEvent>> callback);

        /// <summary>
        /// Fetches an event.
        /// </summary>
        /// <param name="callback">Callback to invoke when the opreation is complete.</param>
        /// <param name="source">Source (cache or network).</param>
        /// <param name="eventId"></param>
        void FetchEvent(DataSource source, string eventId, Action<ResponseStatus, IEvent> callback);

        /// <summary>
        /// Increments the specified event.
        /// </summary>
        /// <remarks>
        /// The Event must have already been cached in
        /// addition to existing on the server.
        /// To avoid potential data loss, 
        /// it's strongly recommended that games call
        /// FetchEvent(DataSource.NetworkOnly, n) prior to incrementing the event.
        /// </remarks>
        /// <param name="stepsToIncrement">Steps to increment.</param>
        /// <param name="eventId">Event identifier to increment.</param>
        void IncrementEvent(string eventId, uint stepsToIncrement);
    }
}
