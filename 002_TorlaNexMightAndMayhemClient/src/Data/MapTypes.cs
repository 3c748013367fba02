namespace TorlaNex.MightAndMayhem.Client.Data
{
    public enum MapTypes
    {
        /// <summary>
        /// VERTICAL (0) is the default map type.
        /// </summary>
        VERTICAL = 0, //Standard
        HORIZONTAL, //Ranking/Leaderboards
        FREE, //Supermap
        LOCKED, //On Ratings
        DISABLED, //Admin
        Arena,
        TournamentWorld,
        EVENTS,
    }
}
