namespace GooglePlayGames.BasicApi.Multiplayer
{
    /// <summary>
    /// Match delegate that is called when a match is received. See
    /// <see cref="PlayGamesPlatform.RegisterMatchDelegate"/>
    /// </summary>
    /// <param name="match">Match.</param>
    /// <param name="shouldAutoLaunch">If true, it's recommended that the
    /// app launch the match immediately (i.e. go into the game screen and
    /// start playing that match), because either (a) the user has indicated
    /// that she wants to play this match, by tapping "Play now",
    /// or (b) the other participants have all joined and the match is ready.
    /// </param>
    public delegate void MatchDelegate(
        TurnBasedMatch match, bool shouldAutoLaunch);
}
