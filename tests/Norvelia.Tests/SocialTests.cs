/*
 * Runs one or two clients against one server to check chat, friend requests by code, and ignoring.
 * A second PlayerRun built on the first one's Server is another device with its own account on the
 * same server. The tests alternate the two runs' Play calls, so each picks up what the other left
 * on the server. Every account registers first, because the scripts reach chat through the
 * registration that a guest is asked for.
 */
using System.Collections.Generic;
using System.Linq;
using GameServer;
using TorlaNex.Social.Models;
using Xunit;

namespace Norvelia.Tests
{
    public class SocialTests
    {
        const string ChatButton = "click MenuBarTopMain/Container/Buttons/ChatButton";
        /// <summary>
        /// Prefix of the dump line holding the player's own friend code; the code is read from just
        /// after it up to the next quote.
        /// </summary>
        const string YourCode = "ModalEnterFriendCode/Content/YourCode  [Text] \"";

        /// <summary>
        /// A new device's first start up to an open chat: chat asks a guest to register first, and
        /// the registration's end opens it.
        /// </summary>
        static string[] RegisterIntoChat(string email)
        {
            // As a guest, the chat button raises an alert; its button leads into RegisterByEmail,
            // whose end opens chat.
            return PlayerRun.ToMainMenu.Concat(new[]
            {
                ChatButton,
                "wait 60",
                "click ModalAlert/Content/ButtonGrid/ButtonTemplate(Clone)",
                "wait 100",
            }).Concat(PlayerRun.RegisterByEmail(email)).ToArray();
        }

        /// <summary>
        /// Appends a test's own commands to a ready script built by a helper.
        /// </summary>
        static string[] Then(string[] first, params string[] commands)
        {
            return first.Concat(commands).ToArray();
        }

        [Fact]
        public void Chat_SentMessage_ShowsInTheLog()
        {
            using (PlayerRun run = new PlayerRun())
            {
                List<string> screens = run.Play(Then(RegisterIntoChat("chat@example.com"),
                    "type ChatMenu/ChatInput Hello everyone", "click ChatMenu/SubmitButton", "wait 60", "screens"));

                Assert.Contains("ChatMenu/Log/ChatGrid/ChatMessageTemplate(Clone)/Message  [Text] \"Hello everyone\"", screens[0]);
            }
        }

        /// <summary>
        /// A sends its code to B; B first mistypes it (the client's own check), then sends it; A sees
        /// the request, accepts it and writes to B; B sees A as a friend and A's private message.
        /// </summary>
        [Fact]
        public void FriendRequestByCode_Accepted_BothAreFriendsAndCanWrite()
        {
            using (PlayerRun a = new PlayerRun())
            using (PlayerRun b = new PlayerRun(a.Server))
            {
                // A's dump of the add-friend dialogue, whose YourCode line holds A's code.
                string listing = a.Play(Then(RegisterIntoChat("a@example.com"), "click ChatMenu/Index/AddFriendButton", "wait 60", "screens"))[0];
                // For a line ending YourCode  [Text] "ABCD", start lands on A, and the IndexOf
                // from start finds the closing quote, so Substring returns ABCD.
                int start = listing.IndexOf(YourCode) + YourCode.Length;
                string code = listing.Substring(start, listing.IndexOf('"', start) - start);

                // B first submits ZZZZ and dismisses the alert, then submits A's code; sent[0]
                // holds the refusal and sent[1] the pending entry.
                List<string> sent = b.Play(Then(RegisterIntoChat("b@example.com"),
                    "click ChatMenu/Index/AddFriendButton", "wait 60",
                    "type ModalEnterFriendCode/Content/CodeInput ZZZZ", "click ModalEnterFriendCode/Content/SubmitButton", "wait 30", "screens",
                    "click ModalAlert/Content/ButtonGrid/ButtonTemplate(Clone)", "wait 30",
                    "type ModalEnterFriendCode/Content/CodeInput " + code, "click ModalEnterFriendCode/Content/SubmitButton", "wait 60", "screens"));
                // A's next run opens chat to find the request, accepts it with the context menu's
                // first button, then uses the new friend entry's first button to open a text input
                // and send Hi friend.
                List<string> accepted = a.Play("wait 400", ChatButton, "wait 100", "screens",
                    "click ChatMenu/Index/IndexGrid/PendingFriendTemplate(Clone)", "wait 30",
                    "click ModalContextMenu/Container/Top/ButtonTemplate(Clone)", "wait 60", "screens",
                    "click ChatMenu/Index/IndexGrid/FriendTemplate(Clone)", "wait 30",
                    "click ModalContextMenu/Container/Top/ButtonTemplate(Clone)", "wait 60",
                    "type TextInputDialogue/Content/TextInput Hi friend", "click TextInputDialogue/Content/ButtonGrid/ButtonTemplate(Clone)", "wait 60");
                // B's next run lists A as a friend, then clicks the inactive tab, where A's
                // private message shows.
                List<string> friends = b.Play("wait 400", ChatButton, "wait 100", "screens",
                    "click ChatMenu/TabsGrid/InactiveTabTemplate(Clone)", "wait 60", "screens");

                Assert.Contains("ModalAlert/Content/Body  [Text] \"This friend code is not valid.\"", sent[0]);
                Assert.Contains("PendingFriendTemplate(Clone)/Info  [Text] \"Request sent\"", sent[1]);
                Assert.Contains("PendingFriendTemplate(Clone)/Info  [Text] \"Wants to be your friend\"", accepted[0]);
                // After acceptance, A's entry for B moves from pending to a friend row reading
                // Offline.
                Assert.Contains("FriendTemplate(Clone)/Info  [Text] \"Offline\"", accepted[1]);
                Assert.DoesNotContain("PendingFriendTemplate", accepted[1]);
                Assert.Contains("ChatMenu/Index/IndexGrid/FriendTemplate(Clone)/Name", friends[0]);
                Assert.DoesNotContain("PendingFriendTemplate", friends[0]);
                // The check stops before the closing quote, so any text after Hi friend on that
                // line still passes.
                Assert.Contains("GameMessageTemplate(Clone)/Message  [Text] \"Hi friend", friends[1]);
            }
        }

        /// <summary>
        /// No client op makes an account ignore another; the server's friend list does, so the
        /// test sets it there between B's runs.
        /// </summary>
        [Fact]
        public void IgnoredPlayer_MessagesAreHiddenFromTheChatLog()
        {
            using (PlayerRun a = new PlayerRun())
            using (PlayerRun b = new PlayerRun(a.Server))
            {
                // A posts to the chat log before B registers.
                a.Play(Then(RegisterIntoChat("loud@example.com"), "type ChatMenu/ChatInput Buy gold now", "click ChatMenu/SubmitButton", "wait 60"));
                // B's first dump still shows A's message.
                string before = b.Play(Then(RegisterIntoChat("quiet@example.com"), "screens"))[0];
                AccountStore accounts = a.Server.Handlers.Accounts;
                // Puts loud's AccountID with Ignoring into quiet's Friends map in the server's
                // store, so B's next run reads it from the server.
                accounts.ByEmail("quiet@example.com").Friends[accounts.ByEmail("loud@example.com").AccountID] = FriendshipTypes.Ignoring;

                string after = b.Play("wait 400", ChatButton, "wait 100", "screens")[0];

                Assert.Contains("\"Buy gold now\"", before);
                Assert.DoesNotContain("Buy gold now", after);
                // Loud now appears in B's index as ignored, and its message is gone from the log.
                Assert.Contains("ChatMenu/Index/IndexGrid/IgnoredTemplate(Clone)/Info  [Text] \"Ignored\"", after);
            }
        }
    }
}
