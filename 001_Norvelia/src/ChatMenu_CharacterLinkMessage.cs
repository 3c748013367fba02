/*
 * Shows a chat line that mentions a character: a timestamp, the sender, and a localized message
 * split around the character's name. Pressing the line shows a tooltip with that character's name
 * and flavour text.
 */
using TorlaNex.MightAndMayhem.Client.Data;
using System;
using UnityEngine;

public class ChatMenu_CharacterLinkMessage : MonoBehaviour
{
  public LocalizedText Timestamp;
  public LocalizedText User;
  public LocalizedText PreMessage;
  public LocalizedText LinkMessage;
  public LocalizedText PostMessage;
  /// <summary>
  /// Taken from the message's SourceId and used as the key into GameMetadata.Characters.
  /// </summary>
  private int characterId;

  public ChatMenu_CharacterLinkMessage()
  {
  }

  public void Set(ChatMessage message)
  {
    if (message == null)
      return;
    this.characterId = message.SourceId;
    this.User.SetText(message.SourceName, message.SourceNameLanguageId, Array.Empty<object>());
    // The localized text is split at '@'. The part before goes to PreMessage, the part after goes
    // to PostMessage, and the character name sits between them; for example, 'A@B' gives 'A' and
    // 'B'. Any further segments are dropped, and with no '@' the whole text is the pre part.
    string[] segments = Localization.GetString(message.MessageLanguageId, Array.Empty<object>()).Split('@');
    this.Timestamp.SetText(DataUtils.AutoConvertTimeToDate(message.Timestamp), 0, Array.Empty<object>());
    if (segments.Length > 0)
      this.PreMessage.SetText(segments[0], 0, Array.Empty<object>());
    if (segments.Length > 1)
      this.PostMessage.SetText(segments[1], 0, Array.Empty<object>());
    // An unknown character id leaves the link text unset.
    if (!GameMetadata.Characters.ContainsKey(this.characterId))
      return;
    Character character = GameMetadata.Characters[this.characterId];
    // Rarity 2 selects name variant 2, and any other rarity uses variant 1.
    this.LinkMessage.SetText(character.GetName(character.Rarity == 2 ? 2 : 1), 0, Array.Empty<object>());
  }

  public void OnPress()
  {
    Character character = GameMetadata.Characters[this.characterId];
    // The (50, -15) offset is mapped through the link's local-to-world matrix. As a Vector4 it has
    // a w of 0, so rotation and scale apply but translation does not.
    Vector3 offset = (Vector3) (this.LinkMessage.cachedTransform.localToWorldMatrix * (Vector4) new Vector3(50f, -15f, 0.0f));
    Tooltip.Show((Vector2) (this.LinkMessage.cachedTransform.position + offset), Localization.GetString(character.GetFlavor(character.Rarity == 2 ? 2 : 1), Array.Empty<object>()), Localization.GetString(character.GetName(character.Rarity == 2 ? 2 : 1), Array.Empty<object>()), " ", " ", false, false);
    SoundManager.ExecuteSoundEvent("OnMenuToggled");
  }
}
