/*
 * Plays an elite tournament from entry to forfeit and checks the screens and the account's
 * tournament record. `Dialogue`, `DraftCharacter` and `AssignItem` build the command runs for the
 * repeated steps: tapping through dialogues, accepting a drafted fighter and giving a crate to a
 * fighter. The test calls `Play` twice. The first call ends when the battle has loaded, and the
 * fighter's model path is then built from the saved battle state and the game data. The second
 * call uses that path to aim the boost and goes on to forfeit and return to the draft menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameServer;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using Xunit;

namespace Norvelia.Tests
{
    public class EliteTournamentTests
    {
        /// <summary>
        /// Waits for a character's dialogue to open (taps count once it has slid in, after 0.8 s),
        /// taps through its lines and waits for it to close.
        /// </summary>
        internal static IEnumerable<string> Dialogue(int lines)
        {
            yield return "wait 600 ModalCharacterDialogue/Modal";
            yield return "wait 60";
            for (int i = 0; i < lines; i++)
            {
                yield return "click ModalCharacterDialogue/Modal";
                yield return "wait 5";
            }
            yield return "wait 45";
        }

        /// <summary>
        /// Waits for an offer, picks the first, then confirms in the draft confirmation modal.
        /// </summary>
        private static IEnumerable<string> DraftCharacter()
        {
            yield return "wait 300 CharacterDraftMenu/OptionGrid/OptionTemplate(Clone)";
            yield return "click CharacterDraftMenu/OptionGrid/OptionTemplate(Clone)";
            yield return "wait 300 ModalConfirmDraftCharacter/Content/ChooseButton";
            yield return "wait 40";
            yield return "click ModalConfirmDraftCharacter/Content/ChooseButton";
            yield return "wait 60";
        }

        /// <summary>The first crate left goes to the given fighter of the team.</summary>
        private static IEnumerable<string> AssignItem(string fighter, bool firstTime)
        {
            yield return "click ItemDraftMenu/Content/CrateGridTop/CrateTemplate(Clone)";
            // Only the first assignment opens a one-line dialogue, which is tapped through; later
            // ones just pause.
            if (firstTime)
                foreach (string command in Dialogue(1)) yield return command;
            else
                yield return "wait 40";
            // `fighter` is a team-grid clone name such as "TeamTemplate(Clone)#2", which picks the
            // team member.
            yield return "click ItemDraftMenu/Content/TeamGrid/" + fighter;
            yield return "wait 300 EquipDraftItemConfirmation/Content/Valid/ConfirmButton";
            yield return "wait 40";
            yield return "click EquipDraftItemConfirmation/Content/Valid/ConfirmButton";
            yield return "wait 60";
        }

        /// <summary>
        /// A level-40 account enters for free, drafts the server's offers (three fighters, then the
        /// three items and the boost), fields one fighter with the drafted boost (Bulwark), and the
        /// battle loads. Restarted, the game resumes it; the boost shields the fighter, and the
        /// player forfeits: the results are the tournament's, and the record keeps no victory,
        /// loses that fighter and the used boost. (The account is past normal difficulty: on
        /// normal, the battle shows no boost button until the map has moved past the first mission.)
        /// </summary>
        [Fact]
        public void Tournament_DraftedFighterLostInBattleLeavesTheDraft()
        {
            using (PlayerRun run = new PlayerRun())
            {
                // Level 40 qualifies for free entry, and difficulty 2 keeps the boost button shown
                // from the first battle.
                run.Server.Handlers.NewAccountSettings.PlayerLevel = 40;
                run.Server.Handlers.NewAccountSettings.CampaignDifficulty = 2;
                IEnumerable<string> commands = PlayerRun.ToMainMenu
                    .Concat(new[] { "click BattleMenu/DragPanel/EliteTournamentButton" })
                    .Concat(Dialogue(6))
                    .Concat(new[] { "click DraftBattleMenu/IntroPanel/JoinButton" })
                    .Concat(DraftCharacter()).Concat(DraftCharacter()).Concat(DraftCharacter())
                    .Concat(Dialogue(3))
                    .Concat(new[]
                    {
                        "click ItemDraftMenu/Content/CrateGridTop/CrateTemplate(Clone)",
                        "wait 90",
                        "click ItemDraftMenu/Content/CrateGridTop/CrateTemplate(Clone)#2",
                        "wait 90",
                        "click ItemDraftMenu/Content/CrateGridTop/CrateTemplate(Clone)#3",
                        "wait 150",
                        "click ItemDraftMenu/Modal",
                    })
                    .Concat(Dialogue(5))
                    .Concat(AssignItem("TeamTemplate(Clone)", true))
                    .Concat(AssignItem("TeamTemplate(Clone)#2", false))
                    .Concat(AssignItem("TeamTemplate(Clone)#3", false))
                    .Concat(Dialogue(3))
                    .Concat(new[] { "click ItemDraftMenu/Content/ChestGrid/ChestTemplate(Clone)", "wait 90", "click ItemDraftMenu/Modal" })
                    .Concat(Dialogue(2))
                    .Concat(new[]
                    {
                        "wait 300 DraftBattleMenu/DetailsPanel/StartBattleButton",
                        "click DraftBattleMenu/DetailsPanel/FighterSelectionGrid/FighterSelectionTemplate(Clone)",
                        "wait 300 ModalSelectCharacter/Content/SelectButton",
                        "wait 40",
                        "click ModalSelectCharacter/Content/SelectButton",
                        "wait 60",
                        "click DraftBattleMenu/DetailsPanel/BattleBoostSelection/BattleBoost",
                        "wait 300 ModalSelectBattleBoost/Content/SelectButton",
                        "wait 30",
                        "click ModalSelectBattleBoost/Content/SelectButton",
                        "wait 60",
                        "click DraftBattleMenu/DetailsPanel/StartBattleButton",
                        "wait 1500 BattleHUD/Content/EndTurnButton",
                    });
                run.Play(commands.ToArray());

                AccountData account = run.Server.Handlers.Accounts.All.Single().Data.account;
                // The server's saved battle state lists the player's team under the account id,
                // and the one fielded fighter is taken with `Single`.
                BattleCharacterModel fighter = account.LastBattleState.BattleData.Players[account.AccountID].Team.Characters.Single();
                Character character = GameData.Load(AppContext.BaseDirectory).Metadata._Characters[fighter.CharacterID];
                // Builds the on-screen model name from the character's asset id and the asset id
                // of its current evolution; the boost is then applied by clicking that model.
                string model = "Characters/c" + character.AssetId + "e" + character.GetEvolution(fighter.Evolution).AssetId + "s1(Clone)";
                // The second `Play` resumes the loaded battle. Its four dumps are: the boost
                // ready, after using it, the tournament results, and the draft menu.
                List<string> screens = run.Play(
                        "wait 1500 BattleHUD/Content/EndTurnButton",
                        "wait 30",
                        "screens",
                        "click BattleHUD/Content/AbilityContainer/BattleBoostButton",
                        "wait 15",
                        "click " + model,
                        "wait 120",
                        "screens",
                        "wait 1500 BattleHUD/Content/PlayerButtonsContainer/ForfeitButton",
                        "wait 30",
                        "click BattleHUD/Content/PlayerButtonsContainer/ForfeitButton",
                        "wait 300 ModalForfeitMatch/Content/ForfeitButton",
                        "wait 30",
                        "click ModalForfeitMatch/Content/ForfeitButton",
                        "wait 2500 BattleResults_EliteTournament/Main_Panel/ContinueButton",
                        "screens",
                        "click BattleResults_EliteTournament/Main_Panel/ContinueButton",
                        "wait 300 DraftBattleMenu/DetailsPanel/ResignButton",
                        "screens");

                Assert.Contains("AbilityContainer/BattleBoostButton/Container/APCost  [Text] \"1\"", screens[0]);
                // After one use the boost button is gone from the ability bar.
                Assert.DoesNotContain("AbilityContainer/BattleBoostButton", screens[1]);
                Assert.Contains("BattleResults_EliteTournament/Main_Panel/Characters/CharacterTemplate(Clone)/Level  [Text] \"10\"", screens[2]);
                Assert.DoesNotContain("CharacterTemplate(Clone)#2", screens[2]);
                // The forfeit added no victory, so the count still to go is unchanged.
                Assert.Contains("DraftBattleMenu/DetailsPanel/InfoText  [Text] \"3 victories to go, then the next one ranks you up.\"", screens[3]);

                EliteTournamentData record = account.EliteTournamentData;
                Assert.True(record.DraftCompleted);
                Assert.Equal(0, record.CurrentVictories);
                // Three fighters were drafted; the one lost in battle leaves the record, leaving
                // two.
                Assert.Equal(2, record.EquippedDraftCharacters.Count);
                // Each remaining fighter still wears the single item it was given.
                Assert.All(record.EquippedDraftCharacters.Values, items => Assert.Single(items));
                // All three drafted items were assigned, and the one boost was used, so both pools
                // are empty.
                Assert.Empty(record.DraftedItems);
                Assert.Empty(record.DraftedBattleBoosts);
            }
        }
    }
}
