/*
 * Provides the pieces used to build formatted alliance log text. LogColors wraps text in rich-text
 * color tags. LogCharacters returns single-character icon glyphs for currencies, qualities,
 * crates, stars, roles and races. Its lookups turn a quality number, a TeamRoles value or a
 * CharacterRaces value into the matching glyph. Every lookup returns an empty string for a value
 * it does not map, so callers can concatenate the result without a null check.
 */
using System;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;

namespace TorlaNex.MightAndMayhem.Client.Data
{
    /// <summary>
    /// Each opening tag sets an eight-digit hex color, and Normal is the shared closing tag, so
    /// every wrapped span ends with the same tag.
    /// </summary>
    public static class LogColors
    {
        #region Properties

        public static string Player { get { return "<color=#99ccffff>"; } }
        public static string Title { get { return "<color=#ccffccff>"; } }
        public static string Enemy { get { return "<color=#ffccccff>"; } }
        public static string Normal { get { return "</color>"; } }

        #endregion         

        #region Methods

        /// <summary>
        /// Joins the opening tag, the text and the closing tag. For example, WrapPlayer("Hero")
        /// gives "&lt;color=#99ccffff&gt;Hero&lt;/color&gt;". A null text leaves just the two tags.
        /// </summary>
        public static string WrapPlayer(string text)
        {
            return String.Format("{0}{1}{2}", Player, text, Normal);
        }

        /// <summary>
        /// Follows the same pattern as WrapPlayer, using the Title color.
        /// </summary>
        public static string WrapTitle(string text)
        {
            return String.Format("{0}{1}{2}", Title, text, Normal);
        }

        /// <summary>
        /// Follows the same pattern as WrapPlayer, using the Enemy color.
        /// </summary>
        public static string WrapEnemy(string text)
        {
            return String.Format("{0}{1}{2}", Enemy, text, Normal);
        }

        public static string WrapNormal(string text)
        {
            return String.Format("{0}{1}{2}", Normal, text, Normal);
        } 

        #endregion

    }

    /// <summary>
    /// Each property returns a one-character string, which can be concatenated or passed straight
    /// into String.Format as log text.
    /// </summary>
    public static class LogCharacters
    {
		#region Icons

		public static string Gem { get { return "♥"; } }
        public static string Gold { get { return "♦"; } }
        public static string Orb { get { return "♣"; } }
        public static string Dust { get { return "♠"; } }
        public static string Token { get { return "¹"; } }
        public static string Credit { get { return "₆"; } }
        public static string Trophy { get { return "₉"; } }
        public static string Context { get { return "₇"; } }
        public static string AllianceGold { get { return "⁺"; } }
		public static string AllianceGem { get { return "₊"; } }
		public static string Attack { get { return "²"; } }
		public static string Health { get { return "⁰"; } }

		public static string Quality1 { get { return "³"; } }
		public static string Quality2 { get { return "⁴"; } }
		public static string Quality3 { get { return "⁵"; } }
		public static string Quality4 { get { return "⁶"; } }
		public static string Quality5 { get { return "⁷"; } }
		public static string Quality6 { get { return "⁸"; } }

		public static string NormalCrate { get { return "₁"; } }
		public static string PremiumCrate { get { return "₂"; } }

        public static string Chest { get { return "₃"; } }

		public static string StarFilled { get { return "₄"; } }
		public static string StarEmpty { get { return "₅"; } }

        public static string Role_Tank { get { return "₀"; } }
        public static string Role_Fighter { get { return "⁹"; } }
        public static string Role_Healer { get { return "₈"; } }

        #endregion

        #region Race Icons

        public static string Race_Human { get { return "ⁿ"; } }
        public static string Race_Robot { get { return "ₐ"; } }
        public static string Race_Beast { get { return "ₑ"; } }
        public static string Race_Orc { get { return "ₒ"; } }
        public static string Race_Dragon { get { return "ₓ"; } }
        public static string Race_Magical { get { return "ₔ"; } }

        #endregion

        #region Methods

        /// <summary>
        /// Quality 1 to 6 map to Quality1 to Quality6. Values such as 0 or 7 return an empty string
        /// instead of throwing.
        /// </summary>
        public static string GetQualityIcon(int quality)
        {
            switch (quality)
            {
				case 1: return Quality1;
				case 2: return Quality2;
				case 3: return Quality3;
				case 4: return Quality4;
				case 5: return Quality5;
				case 6: return Quality6;
                default: return "";
            }
        }

        /// <summary>
        /// TeamRoles.Damage maps to the Role_Fighter glyph, and any role not listed returns an
        /// empty string.
        /// </summary>
        public static string GetRoleIcon(TeamRoles role)
        {
            switch (role)
            {
                case TeamRoles.Healer: return Role_Healer;
                case TeamRoles.Tank: return Role_Tank;
                case TeamRoles.Damage: return Role_Fighter;
                default: return "";
            }
        }

        /// <summary>
        /// Each of the six listed races maps to its own glyph, and any other race value returns an
        /// empty string.
        /// </summary>
        public static string GetRaceIcon(CharacterRaces race)
        {
            switch (race)
            {
                case CharacterRaces.Human: return Race_Human;
                case CharacterRaces.Robot: return Race_Robot;
                case CharacterRaces.Beast: return Race_Beast;
                case CharacterRaces.Orc: return Race_Orc;
                case CharacterRaces.Dragon: return Race_Dragon;
                case CharacterRaces.Magical: return Race_Magical;
                default: return "";
            }
        }

        #endregion
    }
}
