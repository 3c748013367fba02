using System.Collections.Generic;
using System.Linq;
using TorlaNex.MightAndMayhem.Client.Data;
using Xunit;

namespace Norvelia.Tests
{
    public class BoostFlagTests
    {
        /// <summary>
        /// A new account (1000 gold, 50 gems) buys a pack of five War Horns (8 gems; the draft-only
        /// Bulwark is not for sale) and the Golden Flag (500 gold), which flies at once, and goes
        /// home. Back on the next day with the first mission won, it takes a War Horn into the
        /// second mission (through the map's guide, which points at its node): the boost is
        /// preselected on the first round's single AP and strikes the level 2 orc with the team's
        /// power (one level 1 knight: 50). After the Priestess's word on the enemy's turn, the
        /// mission's boost tutorial has a War Horn picked again and aimed at the orc (tapped where
        /// it stands), which strikes both orcs (30 each); then the player forfeits to the results.
        /// </summary>
        [Fact]
        public void BoughtBoostStrikesInBattle_BoughtFlagFlies()
        {
            using (PlayerRun run = new PlayerRun())
            {
                List<string> shop = run.Play(PlayerRun.ToMainMenu.Concat(new[]
                {
                    "click MenuBarBottomMain/Container/ShopButton", "wait 60",
                    "click ShopMenu/BoostsButton", "wait 60",
                    "click ShopMenu_BattleBoosts/Grid/BoostTemplate(Clone)", "wait 60",
                    "click ShopConfirmation_BattleBoost/Content/PurchaseButton", "wait 60",
                    "click ModalAlert/Content/ButtonGrid/ButtonTemplate(Clone)", "wait 120",
                    "screens",
                    "click ShopMenu_BattleBoosts/ShopButton", "wait 60",
                    "click ShopMenu/FlagsButton", "wait 60",
                    "click ShopMenu_BattleFlags/Grid/FlagTemplate(Clone)", "wait 60",
                    "click ShopConfirmation_BattleFlag/Content/PurchaseButton", "wait 120",
                    "screens",
                    "click ShopMenu_BattleFlags/HomeButton", "wait 300 BattleMenu/DragPanel/CampaignButton",
                    "screens",
                }).ToArray());

                AccountData data = run.Server.Handlers.Accounts.All.Single().Data.account;
                data.CampaignMissions.Add(1);

                List<string> battle = run.Play(
                    "wait 900 BattleMenu/DragPanel/CampaignButton", "wait 60",
                    "click MenuBarTopMain/Container/Stats/FlagIcon", "wait 60",
                    "screens",
                    "click ModalBattleFlagSelector/Content/CloseButton", "wait 60",
                    "click BattleMenu/DragPanel/CampaignButton", "wait 200 ModalAlert/Content/ButtonGrid/ButtonTemplate(Clone)", "wait 30",
                    "click ModalAlert/Content/ButtonGrid/ButtonTemplate(Clone)", "wait 100 ModalCampaignDifficultySelect/Content/ContinueButton", "wait 30",
                    "click ModalCampaignDifficultySelect/Content/ContinueButton", "wait 100",
                    "click ModalTutorialOverlay/HitboxTemplate(Clone)/Container/Hitbox", "wait 100",
                    "click CampaignMenu/Content/FighterSelectionGrid/FighterSelectionTemplate(Clone)", "wait 60 ModalSelectCharacter/Content/SelectButton", "wait 30",
                    "click ModalSelectCharacter/Content/SelectButton", "wait 90",
                    "click CampaignMenu/Content/BattleBoostSelection", "wait 60 ModalSelectBattleBoost/Content/SelectButton", "wait 30",
                    "click ModalSelectBattleBoost/Content/SelectButton", "wait 60",
                    "click CampaignMenu/Content/StartBattleButton", "wait 100 ModalAlert/Content/ButtonGrid/ButtonTemplate(Clone)", "wait 30",
                    "click ModalAlert/Content/ButtonGrid/ButtonTemplate(Clone)", "wait 600 BattleHUD/Content/EndTurnButton", "wait 60",
                    "screens",
                    "click Characters/c4e1s1(Clone)", "wait 120",
                    "screens",
                    "wait 900 ModalCharacterDialogue/Modal", "wait 60",
                    "click ModalCharacterDialogue/Modal",
                    "wait 1500 ModalTutorialOverlay/HitboxTemplate(Clone)/Container/Hitbox", "wait 60",
                    "click ModalTutorialOverlay/HitboxTemplate(Clone)/Container/Hitbox", "wait 60 ModalSelectBattleBoost/Content/SelectButton", "wait 30",
                    "click ModalSelectBattleBoost/Content/SelectButton", "wait 90",
                    "screens",
                    "point Characters/c4e1s1(Clone)",
                    "click ModalTutorialOverlay/Modal", "wait 120",
                    "screens",
                    "click BattleHUD/Content/PlayerButtonsContainer/ForfeitButton", "wait 60",
                    "click ModalForfeitMatch/Content/ForfeitButton", "wait 900 BattleResults_Campaign/Main_Panel/MissionStatus", "wait 30",
                    "screens");

                Assert.Contains("Gems/GemsText  [Text] \"42\"", shop[0]);
                Assert.Contains("BoostTemplate(Clone)/Owned  [Text] \"Owned: 5\"", shop[0]);
                Assert.DoesNotContain("\"Bulwark\"", shop[0]);
                Assert.Contains("Gold/GoldText  [Text] \"500\"", shop[1]);
                Assert.Contains("ShopMenu_BattleFlags/SoldOut", shop[1]);
                Assert.Contains("BattleMenu/DragPanel/CampaignButton", shop[2]);
                Assert.DoesNotContain("ShopMenu_BattleFlags", shop[2]);
                Assert.Contains("ModalBattleFlagSelector/Content/SelectedFlagName  [Text] \"Golden Flag\"", battle[0]);
                Assert.Equal(2, data.ActiveBattleFlagID);
                Assert.Contains("BattleHUD/Content/OpponentName  [Text] \"The Old Mill\"", battle[1]);
                Assert.Contains("AbilityContainer/BattleBoostButton/Container/APCost  [Text] \"1\"", battle[1]);
                Assert.Contains("OpponentCharacterTemplate(Clone)#2/HealthText  [Text] \"500/550\"", battle[2]);
                Assert.Contains("ModalTutorialOverlay/TextboxTemplate_Bottom(Clone)/Base/Title  [Text] \"Choose a target\"", battle[3]);
                Assert.DoesNotContain("ModalTutorialOverlay", battle[4]);
                Assert.Contains("OpponentCharacterTemplate(Clone)/HealthText  [Text] \"470/500\"", battle[4]);
                Assert.Contains("OpponentCharacterTemplate(Clone)#2/HealthText  [Text] \"470/550\"", battle[4]);
                Assert.Contains("BattleResults_Campaign/Main_Panel/MissionStatus  [Text] \"Defeated\"", battle[5]);
            }
        }
    }
}
