/*
 * Draws one raid difficulty button. Its level is read from the id stored on its own game object,
 * and levels 1 to 3 show as Roman numerals. The level is compared with the completed level stored
 * for the raid: levels up to it are tinted as done, the next one is open, and higher ones are
 * dimmed and locked.
 */
using UnityEngine;
using UnityEngine.UI;

public class AllianceMenu_RaidDifficultyNode : MonoBehaviour
{
    public LocalizedText Difficulty;
    public Image Lock;
    public Image BaseSprite;
    public Image Selected;
    
    //----------------------------------
    public void Set(int raid, bool selected)
    {
        Selected.enabled = selected;

        // An id outside 1 to 3 leaves the label text as it was.
        int diff = this.gameObject.GetId();

        switch (diff)
        {
            case 1:
                Difficulty.SetText("I");
                break;
            case 2:
                Difficulty.SetText("II");
                break;
            case 3:
                Difficulty.SetText("III");
                break;
        }

        // For example, with a stored level of 1, difficulty 1 is tinted as done, difficulty 2 is
        // open and difficulty 3 is locked.
        if (Account.Alliance.CompletedRaids.ContainsKey(raid))
        {
            if (Account.Alliance.CompletedRaids[raid] >= diff)
            {
                BaseSprite.color = new Color(0.4f, 1f, 0.6f, 1f);
                Lock.enabled = false;
                Difficulty.gameObject.SetActive(true);
            }
            else if (Account.Alliance.CompletedRaids[raid] + 1 == diff)
            {
                // This is the level directly after the stored one, shown plain and unlocked.
                BaseSprite.color = Color.white;
                Lock.enabled = false;
                Difficulty.gameObject.SetActive(true);
            }
            else
            {
                BaseSprite.color = new Color(1f, 1f, 1f, 0.5f);
                Lock.enabled = true;
                Difficulty.gameObject.SetActive(false);
            }
        }
        else if (diff == 1)
        {
            // With no entry for the raid, only the first difficulty is open.
            BaseSprite.color = Color.white;
            Lock.enabled = false;
            Difficulty.gameObject.SetActive(true);
        }
        else
        {
            BaseSprite.color = new Color(1f, 1f, 1f, 0.5f);
            Lock.enabled = true;
            Difficulty.gameObject.SetActive(false);
        }
    }
}
