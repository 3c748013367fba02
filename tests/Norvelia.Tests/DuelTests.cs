/*
 * Runs two or three players against one shared server through scripted UI steps to check duels
 * between friends. Each run first waits for the terms screen, and the test then takes accounts 1,
 * 2 and 3 from the server's store for runs a, b and c and makes them registered mutual friends
 * there. The asking runs play on background tasks while the asked run plays on the test's thread.
 * The test awaits those tasks before asserting on the "screens" captures each Play returns,
 * indexed in the order its script asks for them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using GameServer;
using TorlaNex.Social.Models;
using Xunit;

namespace Norvelia.Tests
{
    public class DuelTests
    {
        /// <summary>Picks the first fighter and starts with a team of one.</summary>
        private static readonly string[] SubmitOneFighter =
        {
            "wait 1500 DuelMenu/StartBattleButton",
            "wait 30",
            "click DuelMenu/FighterSelectionGrid/FighterSelectionTemplate(Clone)",
            "wait 100",
            "click ModalSelectCharacter/Content/SelectButton",
            "wait 100",
            "click DuelMenu/StartBattleButton",
            "wait 30",
            "click ModalAlert/Content/ButtonGrid/ButtonTemplate(Clone)",
            "wait 1500 BattleHUD/Content/EndTurnButton",
        };

        /// <summary>
        /// Appended last to each player's script, so that player's final capture is the duel
        /// results screen.
        /// </summary>
        private static readonly string[] Results =
        {
            "wait 2500 BattleResults_Duel/Main_Panel/ContinueButton",
            "wait 30",
            "screens",
        };

        /// <summary>
        /// A asks its friend B from the chat's friend list; B accepts, both send one fighter. A
        /// strikes first and B's copy of the battle shows the hit; B forfeits, and both see the
        /// server's results with A as the winner. The friendship by code is SocialTests' path: here
        /// the two new accounts are made registered friends in the server's store.
        /// </summary>
        [Fact]
        public async Task DuelWithAFriend_AcceptedPlayedAndForfeited_BothSeeTheResults()
        {
            // b is built on a's server, so both players share one server and one account store.
            using (PlayerRun a = new PlayerRun())
            using (PlayerRun b = new PlayerRun(a.Server))
            {
                // Both runs reach the terms screen before the store is edited, since the lookups
                // below by ID 1 and 2 come after.
                a.Play("wait 1500 ModalEUToS/Content/AgreeButton");
                b.Play("wait 1500 ModalEUToS/Content/AgreeButton");
                StandInAccount alice = a.Server.Handlers.Accounts.ById(1), bob = a.Server.Handlers.Accounts.ById(2);
                alice.IsRegistered = bob.IsRegistered = true;
                // Friendship is set on both sides; A's chat list then shows B as the
                // FriendTemplate row that the script clicks.
                alice.Friends[bob.AccountID] = FriendshipTypes.Friend;
                bob.Friends[alice.AccountID] = FriendshipTypes.Friend;

                // A plays on a task so it runs at the same time as B's blocking Play; the context
                // menu's fourth button, #3, is "Request duel", as asking[0] shows.
                Task<List<string>> asker = Task.Run(() => a.Play(PlayerRun.ToMainMenu.Concat(new[]
                {
                    "wait 300",
                    "click MenuBarTopMain/Container/Buttons/ChatButton",
                    "wait 300 ChatMenu/Index/IndexGrid/FriendTemplate(Clone)",
                    "click ChatMenu/Index/IndexGrid/FriendTemplate(Clone)",
                    "wait 30",
                    "screens",
                    "click ModalContextMenu/Container/Top/ButtonTemplate(Clone)#3",
                }).Concat(SubmitOneFighter).Concat(new[]
                {
                    "wait 60",
                    "click BattleHUD/Content/AbilityContainer/AbilityGrid/AbilityTemplate(Clone)",
                    "wait 15",
                    "click Characters/c1e1s1(Clone)",
                    "wait 15",
                    "click Characters/c1e1s1(Clone)#2",
                }).Concat(Results).ToArray()));
                // B waits for the request, captures it as asked[0] and accepts, then captures
                // asked[1] after A's strike before forfeiting.
                List<string> asked = b.Play(PlayerRun.ToMainMenu.Concat(new[]
                {
                    "wait 1500 ModalDuelRequest/Content/AcceptButton",
                    "wait 60",
                    "screens",
                    "click ModalDuelRequest/Content/AcceptButton",
                }).Concat(SubmitOneFighter).Concat(new[]
                {
                    "wait 600",
                    "screens",
                    "click BattleHUD/Content/PlayerButtonsContainer/ForfeitButton",
                    "wait 300 ModalForfeitMatch/Content/ForfeitButton",
                    "wait 30",
                    "click ModalForfeitMatch/Content/ForfeitButton",
                }).Concat(Results).ToArray());
                // Awaited only after B's Play has returned; asking[0] is A's friend menu and
                // asking[1] its results.
                List<string> asking = await asker;

                Assert.Contains("FriendTemplate(Clone)/Info  [Text] \"Online\"", asking[0]);
                Assert.Contains("ButtonTemplate(Clone)#3/Label  [Text] \"Request duel\"", asking[0]);
                Assert.Contains("ModalDuelRequest/Content/Challenger  [Text] \"Player1\"", asked[0]);
                // A's strike (the level 1 knight's power, 50) reached B's copy of the battle.
                Assert.Contains("PlayerTeamGrid/PlayerCharacterTemplate(Clone)/HealthText  [Text] \"450/500\"", asked[1]);
                // Both sides see A, Player1, as the winner, but A lost no troops while B, who
                // forfeited, reports fallen troops.
                Assert.Contains("BattleResults_Duel/Main_Panel/WinnerName  [Text] \"Player1\"", asking[1]);
                Assert.Contains("BattleResults_Duel/Main_Panel/TroopDetails  [Text] \"All of your troops survived.\"", asking[1]);
                Assert.Contains("BattleResults_Duel/Main_Panel/WinnerName  [Text] \"Player1\"", asked[2]);
                Assert.Contains("BattleResults_Duel/Main_Panel/TroopDetails  [Text] \"Some of your troops fell in battle.\"", asked[2]);
            }
        }

        /// <summary>
        /// Two friends ask B for a duel while B's remove-friend question is open; once B answers No,
        /// one duel request opens, not one for each.
        /// </summary>
        [Fact]
        public async Task DuelRequestsWhileAQuestionIsOpen_OpenOneRequest()
        {
            // All three runs share a's server, so accounts 1 and 3 can both reach account 2.
            using (PlayerRun a = new PlayerRun())
            using (PlayerRun b = new PlayerRun(a.Server))
            using (PlayerRun c = new PlayerRun(a.Server))
            {
                foreach (PlayerRun run in new[] { a, b, c })
                    run.Play("wait 1500 ModalEUToS/Content/AgreeButton");
                AccountStore accounts = a.Server.Handlers.Accounts;
                StandInAccount asked = accounts.ById(2);
                // B, account 2, becomes a friend of both account 1 and account 3.
                foreach (StandInAccount asker in new[] { accounts.ById(1), accounts.ById(3) })
                {
                    asker.IsRegistered = asked.IsRegistered = true;
                    asker.Friends[asked.AccountID] = FriendshipTypes.Friend;
                    asked.Friends[asker.AccountID] = FriendshipTypes.Friend;
                }

                // Opens the chat and the context menu of the first friend row; used by all three
                // players.
                string[] toFriend =
                {
                    "click MenuBarTopMain/Container/Buttons/ChatButton",
                    "wait 300 ChatMenu/Index/IndexGrid/FriendTemplate(Clone)",
                    "click ChatMenu/Index/IndexGrid/FriendTemplate(Clone)",
                    "wait 30",
                };
                // A and C each request a duel with B through the #3 button, then wait 3600 so they
                // stay in the game while B's question is open.
                Task[] askers = new[] { a, c }.Select(run => Task.Run(() => run.Play(PlayerRun.ToMainMenu
                    .Concat(new[] { "wait 600" }).Concat(toFriend)
                    .Concat(new[] { "click ModalContextMenu/Container/Top/ButtonTemplate(Clone)#3", "wait 3600" }).ToArray()))).ToArray();
                // B's #4 button opens the remove-friend question, and both requests arrive during
                // the 2400 wait. B then answers with the alert's second button, and screens[0]
                // shows what opened afterwards.
                List<string> screens = b.Play(PlayerRun.ToMainMenu.Concat(toFriend).Concat(new[]
                {
                    "click ModalContextMenu/Container/Top/ButtonTemplate(Clone)#4",
                    "wait 2400",
                    "click ModalAlert/Content/ButtonGrid/ButtonTemplate(Clone)#2",
                    "wait 300",
                    "screens",
                }).ToArray());
                await Task.WhenAll(askers);

                // The pattern matches the Challenger label of a ModalDuelRequest whatever suffix,
                // such as "(Clone)#2", its name carries before the slash; a single match means one
                // request window opened.
                Assert.Single(Regex.Matches(screens[0], "ModalDuelRequest[^ /]*/Content/Challenger "));
            }
        }
    }
}
