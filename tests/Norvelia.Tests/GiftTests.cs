using System.Collections.Generic;
using System.Linq;
using GameServer;
using TorlaNex.Social.Models;
using Xunit;

namespace Norvelia.Tests
{
    public class GiftTests
    {
        const string ChatButton = "click MenuBarTopMain/Container/Buttons/ChatButton";

        /// <summary>
        /// Two registered friends (registration and friend codes have their own tests in SocialTests,
        /// so the server makes them so between the runs): A sends a gift chest from the friend's
        /// context menu; B finds it among the private conversations, collects it and gets
        /// gamedata.json's gift chest (100 gold) from A. A is a moderator, whose admin chest for B
        /// closes its item list confirmed with no item picked, then refuses a gold of -5 with its alert. A then removes B from the friend list, which
        /// asks first.
        /// </summary>
        [Fact]
        public void GiftChest_SentToAFriend_IsCollectedByTheFriend()
        {
            using (PlayerRun a = new PlayerRun())
            using (PlayerRun b = new PlayerRun(a.Server))
            {
                a.Play(PlayerRun.ToMainMenu);
                b.Play(PlayerRun.ToMainMenu);
                AccountStore accounts = a.Server.Handlers.Accounts;
                StandInAccount first = accounts.ById(1), second = accounts.ById(2);
                first.IsRegistered = second.IsRegistered = true;
                first.Role = "moderator";
                first.Friends[second.AccountID] = FriendshipTypes.Friend;
                second.Friends[first.AccountID] = FriendshipTypes.Friend;

                List<string> sender = a.Play("wait 400", ChatButton, "wait 100",
                    "click ChatMenu/Index/IndexGrid/FriendTemplate(Clone)", "wait 30",
                    "click ModalContextMenu/Container/Top/ButtonTemplate(Clone)", "wait 90",
                    "click ModalAdminChest/Content/ItemButton", "wait 30", "click ModalAdminChest/SelectItemPanel/ConfirmButton", "wait 30",
                    "type ModalAdminChest/Content/GoldInput -5", "click ModalAdminChest/Content/ConfirmButton", "wait 30", "screens",
                    "click ModalAdminChest/Content/CancelButton", "wait 60",
                    "click ChatMenu/Index/IndexGrid/FriendTemplate(Clone)", "wait 30",
                    "click ModalContextMenu/Container/Top/ButtonTemplate(Clone)#3", "wait 60",
                    "click ChatMenu/Index/IndexGrid/FriendTemplate(Clone)", "wait 30",
                    "click ModalContextMenu/Container/Top/ButtonTemplate(Clone)#4", "wait 60", "screens",
                    "click ModalAlert/Content/ButtonGrid/ButtonTemplate(Clone)", "wait 60", "screens");
                List<string> screens = b.Play("wait 400", ChatButton, "wait 100",
                    "click ChatMenu/TabsGrid/InactiveTabTemplate(Clone)", "wait 60", "screens",
                    "click ChatMenu/Index/IndexGrid/GiftTemplate(Clone)", "wait 30",
                    "click ModalContextMenu/Container/Top/ButtonTemplate(Clone)", "wait 300 ModalChest/TapToOpen", "screens",
                    "click ModalChest/Modal", "wait 400", "screens");

                Assert.Contains("ModalPushAlert/Container/Message  [Text] \"The gold must be 0 or more.\"", sender[0]);
                Assert.Contains("ModalAlert/Content/Body  [Text] \"Remove this friend from your friend list?\"", sender[1]);
                Assert.DoesNotContain("FriendTemplate(Clone)", sender[2]);
                Assert.False(second.Friends.ContainsKey(first.AccountID));
                Assert.Contains("ChatMenu/Index/IndexGrid/GiftTemplate(Clone)/Name  [Text] \"Player1\"", screens[0]);
                Assert.Contains("ModalChest/Title  [Text] \"Player1\"", screens[1]);
                Assert.Contains("Gold/GoldText  [Text] \"1100\"", screens[2]);
                Assert.DoesNotContain("GiftTemplate(Clone)", screens[2]);
            }
        }
    }
}
