// Part of the game's server stand-in (stubs/GameServer): the first-start tutorial's ops — its progress and its battle — and the chest and the Bandit its battle-menu step gives.
using System.Collections.Generic;
using System.Linq;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using TorlaNex.Network.Models;

namespace GameServer
{
    public partial class OpHandlers
    {
        /// <summary>
        /// The tutorial module whose battle-menu step shows the Bandit unlocked (Tutorial_4, then
        /// BattleMenu's intro), and the Bandit's character id.
        /// </summary>
        private const int BattleMenuTutorialModule = 4;
        private const int BanditCharacterId = 27;

        partial void AddTutorialHandlers()
        {
            _handlers.Add(GameClientOps.SetTutorialProgress, SetTutorialProgress);
            _handlers.Add(GameClientOps.StartTutorialBattle, StartTutorialBattle);
        }

        /// <summary>
        /// Keeps the module the client is at. Reaching the battle-menu step gives the account the
        /// chest that step opens (500 gold and 100 gems, which the client adds on the device alone,
        /// BattleMenu.CompleteChestDrop) and the Bandit, which that step shows as unlocked; the
        /// client adds it from CharacterAdded.
        /// </summary>
        private void SetTutorialProgress(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            if (connection.Account == null)
                return;
            AccountData account = connection.Account.Data.account;
            account.TutorialProgress = Read<int>(op);
            if (account.TutorialProgress != BattleMenuTutorialModule)
                return;
            GrantChest(account, new TreasureChest { Gold = 500, Gems = 100 }, op, answers);

            if (account.CHaracters.Any(c => c.CharacterId == BanditCharacterId))
                return;
            Character bandit = _gameData.Metadata._Characters[BanditCharacterId];
            var character = new CharacterData(BanditCharacterId, bandit.StartingLevel, 1);
            account.CHaracters.Add(character);
            Answer(answers, op, GameServerOps.CharacterAdded, character);
        }

        /// <summary>
        /// The client builds the tutorial battle itself (Tutorial_2); the server runs it as a
        /// tutorial battle, each side played by the tutorial AI, with the horde waiting off the
        /// field (the client brings it in, still inactive, when a side has no one standing), and
        /// hands out its rounds as any battle's.
        /// </summary>
        private void StartTutorialBattle(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            var data = Read<BattleDataModel>(op);
            if (connection.Account == null || data.Players == null || !data.Players.ContainsKey(connection.Account.AccountID))
                return;

            data.BattleType = BattleTypes.Tutorial;
            foreach (BattleAccountModel player in data.Players.Values)
            {
                player.AIType = AITypes.Tutorial;
                foreach (BattleCharacterModel reserve in player.Team.HordeCharacters)
                {
                    reserve.IsActive = false;
                }
            }
            StartBattle(connection, op, answers, new BattleState { BattleData = data });
        }
    }
}
