/*
 * Identifies each contextual tutorial by a number whose high byte picks a group and whose low byte
 * counts up from 1 within that group. For example, Watchtower_ProgressionReward2 works out to
 * 0x0103 and Alliance_Boosts to 0x0606.
 */
namespace TorlaNex.MightAndMayhem.Client.Data
{
    public enum ContextualTutorials
    {
        /// <summary>
        /// The low byte counts up from here: BattleMap_ArenaUnlocked is 0x0002 and
        /// BattleMap_AlliancesUnlocked is 0x0005.
        /// </summary>
        BattleMap_CampaignUnlocked = 0x0001,
        BattleMap_ArenaUnlocked,
        BattleMap_TournamentUnlocked,
        BattleMap_WorldEventsUnlocked,
        BattleMap_AlliancesUnlocked,

        Watchtower_FirstTime = 0x0101,
        Watchtower_ProgressionReward1,
        Watchtower_ProgressionReward2,
        Watchtower_ProgressionReward3,

        MissionSelect_FirstTime = 0x0201,
        MissionSelect_BattleBoost,

        MainMenu_Registration = 0x0301,

        Barracks_Boosting = 0x0401,
        Barracks_Equipping,
        Barracks_Evolving,
        Barracks_Training,

        Tally_Revive = 0x0501,

        Alliance_FirstTime = 0x0601,
        Alliance_FirstRaid,
        Alliance_FirstEncounter,
        Alliance_FirstBattle,
        Alliance_Leaderboards,
        Alliance_Boosts,
        Alliance_FirstBoss,
        Alliance_FirstHorde,
        Alliance_FirstRoles,

        AllianceSelect_FirstTime = 0x0701,
        AllianceSelect_AllianceCreated,

        WorldEvent_1 = 0x0801,
        WorldEvent_2,
        WorldEvent_3,
        WorldEvent_4,
        WorldEvent_5,
        WorldEvent_6,
        /// <summary>
        /// Every member from here to the end counts up implicitly in one group, so
        /// Campaign_FirstMissions is 0x0906 and ZoneMap_SearchMode is 0x090A.
        /// </summary>
        Battle_FirstBattle_EnterAuto = 0x0901,
        Battle_EarlyAdopter_Advanced_Auto,
        Battle_Autoplay,
        AI_BattleBoosts,
        InBattle_SelectBoost,
        Campaign_FirstMissions,
        Tutorial_CampaignMenu_Base,
        CAMPAIGN_HARD,
        X50_PVP_PRIZES,
        ZoneMap_SearchMode,
        WorldEventStarted,
        FIRST_FIGHTER_CRATE,
        BarracksVisited,
        NewEvolutionModal,
        NewEvolutionAbilities,
        NewEvolutionCost,
        NewEvolutionUpgradeButton,
        FirstWorkshop,
        MainMenu_Workshop_FirstVisit,
        EditorUnlockedCharacter,
        Yulia_Dragon_Mod_Tutorial,
        /// <summary>
        /// As the last member, Camp_Q1 takes 0x0916, and inserting any member above it in this
        /// group renumbers the members that follow.
        /// </summary>
        Camp_Q1,
    }
}
