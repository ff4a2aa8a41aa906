namespace GooglePlayGames.BasicApi
{
    using GooglePlayGames.BasicApi.Multiplayer;

    /// <summary>
    /// Invitation received delegate. See <see cref="PlayGamesPlatform.RegisterInvitationDelegate"/>
    /// </summary>
    /// <param name="invitation">Invitation.</param>
    /// <param name="shouldAutoAccept">If set to <c>true</c> if it's recommended
    /// that this invitation be accepted immediately, because the user has
    /// indicated explicitly that she wants to accept an invitation. In this
    /// case, your game should simply go ahead and accept the invitation without
    /// any further confirmation.</param>
    public delegate void InvitationReceivedDelegate(
        Invitation invitation, bool shouldAutoAccept);
}
