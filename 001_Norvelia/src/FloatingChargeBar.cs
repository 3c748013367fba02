/*
 * Keeps a screen-space charge bar over one battle character and hides it while the character's
 * charge is zero. Init binds the bar to a CharacterManager and subscribes to the static
 * BattleEvents charge events, which OnDestroy removes again. Each frame Update converts the
 * character's world position into canvas coordinates. A charge change moves the fill image, and
 * charge completion hides the bar, spawns an effect and fires the character's "levelup" animator
 * trigger.
 */
using UnityEngine;

public class FloatingChargeBar : MonoBehaviour
{
    public RectTransform Container;
    public UnityEngine.UI.Image ChargeBar;
    CharacterManager	Source;
    RectTransform	cachedTransform;

    public void Awake()
    {
    }

    public void	Init(CharacterManager source)
    {
        // The transform is cached before the null check, but with no source nothing is subscribed
        // and Update returns early, so the bar never moves.
        cachedTransform = GetComponent<RectTransform>();
        if (source == null)
            return;

        Source = source;

        BattleEvents.OnCharacterChargeModified += OnCharacterChargeModified;
        BattleEvents.OnCharacterChargeCompleted += OnCharacterChargeCompleted;

        // Bars for characters whose TeamId differs from the local account are shrunk to 70% of
        // their size.
        if( Source.TeamId != Account.AccountID )
		{
            RectTransform rt = Container;
            rt.localScale *= 0.7f;
		}

        UpdateBar();
        // The bar starts hidden and only appears once a charge-modified event reports a non-zero
        // charge.
        Container.gameObject.SetActive(false);

    }
    // PUBLIC
    public void OnDestroy()
    {
        // The events are reached through the BattleEvents type, so a destroyed bar stays
        // subscribed unless it unsubscribes here.
        BattleEvents.OnCharacterChargeModified -= OnCharacterChargeModified;
        BattleEvents.OnCharacterChargeCompleted -= OnCharacterChargeCompleted;
    }

    public void Update()
    {
        if (Source == null)
            return;

        UpdatePosition();
    }

    // PRIVATE
    void OnCharacterChargeModified(CharacterManager character)
    {
        // Handlers fire for every character, so each bar ignores events unless they are for its
        // own Source.
        if (gameObject == null)
            return;

        if (ChargeBar == null)
            return;

        if (Source == null)
            return;

        if (character != Source)
            return;

        // Cancel any existing actions
        LeanTween.cancel(gameObject);
	
        // Only an exact zero hides the bar; any other value shows it and refreshes its position
        // and fill.
        if (Source.Charge == 0)
        {
            Container.gameObject.SetActive(false);
            return;
        }
        else
        {
            Container.gameObject.SetActive(true);
        }


        UpdatePosition();

        UpdateBar();
    }

    void OnCharacterChargeCompleted(CharacterManager character)
    {
        if (gameObject == null)
            return;

        if (ChargeBar == null)
            return;

        if (Source == null)
            return;

        if (character != Source)
            return;
	
        // Spawns the completion effect 0.1 units above the character's world object and adds it to
        // the scene's effects group.
        Container.gameObject.SetActive(false);

        GameObject completeEffect = (GameObject) Instantiate(Resources.Load("Prefabs/Battle/ChargeComplete"));
        BattleSceneLoader.AddChild(completeEffect.transform, BattleSceneLoader.BattleObjectTypes.Effects);
        completeEffect.transform.position = Source.GetWorldObject().transform.position + Vector3.up * 0.1f;
        Source.GetWorldObject().GetComponentInChildren<Animator>().SetTrigger("levelup");
    }


    void UpdateBar()
    {
        // Slides the fill image along x instead of scaling it: a Charge of 0 gives x = 208, and
        // 0.5 gives 208 − 165 = 43.
        ChargeBar.rectTransform.localPosition = Vector3.right * (208f - (Source.Charge * 330));
    }

    void UpdatePosition()
    {
        // ALWAYS try to update the position
        GameObject worldObject = Source.GetWorldObject();
        if (worldObject != null)
        {
            Vector3 worldPos = RectTransformUtility.WorldToScreenPoint(Camera.main, worldObject.transform.position);
            worldPos.x -= 50f;
            // Other teams' bars sit 50 units above the screen point and the local team's bars 150
            // units above it, both shifted 50 units left.
            worldPos.y += Source.TeamId != Account.AccountID ? 50f : 150f;

            Canvas canvas = gameObject.GetComponentInParent<Canvas>();
            if (cachedTransform != null)
            {
                // Dividing by the canvas scale factor turns screen pixels into canvas units. For
                // example, screen point (500, 300) on the local team with factor 2 becomes (450,
                // 450) / 2 = (225, 225). A missing canvas or a factor of zero falls back to 1.
                cachedTransform.anchoredPosition = worldPos / ((canvas == null || canvas.scaleFactor == 0f) ? 1f : canvas.scaleFactor);
            }
        }
    }
}
