/*
 * Builds one difficulty's row of world-event rewards. It sets the difficulty label and the defeat
 * count, then clones a hidden template for each reward id that WorldEvent returns. Each clone
 * stores its reward id and sets its child RawImages by name: the reward icon on "Icon" and a
 * difficulty cover on "Cover". Tapping a node reads the id back to show a reward tooltip.
 */
using UnityEngine;
using UnityEngine.UI;
using TorlaNex.MightAndMayhem.Client;
using TorlaNex.MightAndMayhem.Client.Data;

public class ModalWorldEventRewards_Pool : MonoBehaviour
{
    public LocalizedText DifficultyText;
    public Text Defeats;
    public GameObject Grid;
    public GameObject Template;

    void Awake()
    {
        this.Template.SetActive(false);
    }

    public void Init(int difficulty)
    {
        // Difficulty 1 sets only the label; 2 and 3 share a label and set the defeat count to "x1"
        // and "x2". Any other value leaves both texts unchanged.
        switch(difficulty)
        {
            case 1:
            {
                this.DifficultyText.SetText(33);
                break;
            }
            case 2:
            {
                this.DifficultyText.SetText(1082);
                this.Defeats.text = "x1";
                break;
            }
            case 3:
            {
                this.DifficultyText.SetText(1082);
                this.Defeats.text = "x2";
                break;
            }
        }

        var rewardTypes = WorldEvent.GetWaveRewardsForDifficulty(5, difficulty);
        foreach(int r in rewardTypes)
            this.CreateRewardNode(r, difficulty);
    }

    private GameObject CreateRewardNode(int rewardId, int difficulty)
    {
        GameObject node = Instantiate(this.Template);
        node.SetActive(true);

        Transform nodeTransform = node.transform;
        Transform templateTransform = this.Template.transform;

        nodeTransform.SetParent(templateTransform.parent);
        nodeTransform.localPosition = templateTransform.localPosition;
        nodeTransform.localScale = templateTransform.localScale;
        node.SetId(rewardId);

        // RawImages with any other name are left as they are.
        foreach(RawImage r in node.GetComponentsInChildren<RawImage>())
        {
            switch(r.name)
            {
                case "Icon":
                {
                    DisplayUtils.SetWorldEventRewardIcon((WorldEventReward)rewardId, r, false);
                    break;
                }
                case "Cover":
                {
                    DisplayUtils.SetWorldEventRewardCoverIcon(difficulty, r, false);
                    break;
                }
            }
        }

        return node;
    }

    public void OnNodeTapped(GameObject source)
    {
        Tooltip.ShowWorldEventRewardTooltip((WorldEventReward)source.GetId(), source.transform.position);
    }
}
