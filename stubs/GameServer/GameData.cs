// Part of the game's server stand-in (stubs/GameServer): the game data file (gamedata.json) and the strings file (strings.json), and the compressed forms the client loads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Serialization;
using ICSharpCode.SharpZipLib.BZip2;
using TorlaNex.MightAndMayhem.Client;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;

namespace GameServer
{
    /// <summary>
    /// gamedata.json holds these sections: "Server" (versions the game validation answers),
    /// "NewAccount" (what a new account starts with), "Metadata" (a GameStruct written as JSON,
    /// member names as in the library, enums by name), "PromoCodes" and "GiftChest".
    /// strings.json maps a language id to its table of string id to text.
    /// </summary>
    public class GameData
    {
        public ServerSettings Server { get; set; }

        public NewAccountSettings NewAccount { get; set; }

        public GameStruct Metadata { get; set; }

        /// <summary>
        /// What each promo code stands for, by the number PromoCodes encodes in it: a chest,
        /// paid once per account.
        /// </summary>
        public Dictionary<long, TreasureChest> PromoCodes { get; set; }

        /// <summary>
        /// The chest a gift from a friend holds.
        /// </summary>
        public TreasureChest GiftChest { get; set; }

        /// <summary>
        /// The metadata as GameMetadataLoaded carries it: BZip2 over the protobuf GameStruct.
        /// </summary>
        [JsonIgnore]
        public byte[] CompressedMetadata { get; private set; }

        /// <summary>
        /// SHA-1 of CompressedMetadata, the hash GameMetadata.LoadGameData checks its cached copy against.
        /// </summary>
        [JsonIgnore]
        public byte[] MetadataHash { get; private set; }

        /// <summary>
        /// Per language id: BZip2 over the protobuf Dictionary&lt;int, string&gt;, as Localization reads it.
        /// </summary>
        [JsonIgnore]
        public Dictionary<int, byte[]> CompressedStrings { get; private set; }

        public static GameData Load(string folder)
        {
            var options = new JsonSerializerOptions
            {
                IncludeFields = true,
                ReadCommentHandling = JsonCommentHandling.Skip,
                AllowTrailingCommas = true,
            };
            options.Converters.Add(new JsonStringEnumConverter());

            var data = JsonSerializer.Deserialize<GameData>(File.ReadAllText(Path.Combine(folder, "gamedata.json")), options);
            var strings = JsonSerializer.Deserialize<Dictionary<int, Dictionary<int, string>>>(File.ReadAllText(Path.Combine(folder, "strings.json")), options);

            if (data.Metadata._Languages == null)
                data.Metadata._Languages = new Dictionary<int, Language>();

            // A language's hash is that of its compressed table, so the metadata carries the hashes
            // before it is compressed itself.
            data.CompressedStrings = new Dictionary<int, byte[]>();
            Dictionary<int, string> firstTable = strings.Values.First();
            foreach (var table in strings)
            {
                // A language without its own text for a string shows the first language's.
                foreach (var entry in firstTable)
                {
                    if (!table.Value.ContainsKey(entry.Key))
                        table.Value[entry.Key] = entry.Value;
                }
                byte[] compressed = Compress(StandInServer.Serialize(table.Value));
                data.CompressedStrings[table.Key] = compressed;

                Language language;
                if (!data.Metadata._Languages.TryGetValue(table.Key, out language))
                {
                    language = new Language { Id = table.Key, Name = table.Key.ToString() };
                    data.Metadata._Languages[table.Key] = language;
                }
                language.Hash = SHA1.HashData(compressed);
            }

            data.CompressedMetadata = Compress(StandInServer.Serialize(data.Metadata));
            data.MetadataHash = SHA1.HashData(data.CompressedMetadata);
            return data;
        }

        private static byte[] Compress(byte[] bytes)
        {
            using (var output = new MemoryStream())
            {
                BZip2.Compress(new MemoryStream(bytes), output, false, 5);
                return output.ToArray();
            }
        }
    }

    public class ServerSettings
    {
        /// <summary>
        /// The client build the server asks for; a client whose ManagerInit.GameVersionCode is lower
        /// shows the update screen.
        /// </summary>
        public int GameVersion { get; set; }

        public int ServerBuild { get; set; }

        /// <summary>
        /// True makes the game validation answer report the system offline (maintenance screen).
        /// </summary>
        public bool SystemOffline { get; set; }
    }

    public class NewAccountSettings
    {
        public int Gold { get; set; }
        public int Gems { get; set; }
        public int Orbs { get; set; }
        public int Dust { get; set; }
        public int Tokens { get; set; }
        public int PlayerLevel { get; set; }
        public int Trophies { get; set; }
        public int CampaignDifficulty { get; set; }

        /// <summary>
        /// The tutorial module a new account is at: 0 plays the whole first-start tutorial; above 4
        /// the account starts past it (as the client's LoadingScreen treats an account with missions).
        /// </summary>
        public int TutorialProgress { get; set; }
        public int StandardItemCrates { get; set; }
        public int StandardCharacterCrates { get; set; }
        public AccountFlags Flags { get; set; }

        /// <summary>
        /// Character id, level and evolution of each character a new account gets.
        /// </summary>
        public List<CharacterData> StartingCharacters { get; set; }

        /// <summary>
        /// The reward a new account finds pending (null: none): its condition and sender, and
        /// what claiming it grants.
        /// </summary>
        public RedeemedAccountReward WelcomeReward { get; set; }

        /// <summary>
        /// The role a new account's sessions carry ("moderator" or "administrator" make it staff).
        /// </summary>
        public string Role { get; set; }
    }
}
