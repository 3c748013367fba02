/* ModalCharacterCrate.cs
 * Handles the opening of a set of crates.
 */

using TorlaNex.MightAndMayhem.Client.Data;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Modal that plays a list of crate rewards one at a time. For each crate it spawns the model,
/// waits for a tap to open it, reveals the character, and waits for a second tap. It then either
/// adds the character to the account or plays the duplicate sequence for one already owned. Only
/// one instance runs at a time, tracked through ActiveInstance.
/// </summary>
public class ModalCharacterCrate : UI_Menu {
	
	// -- Unity Links
	public GameObject Content;
	public GameObject CrateTemplate;
	public GameObject TapToContinue;
	public GameObject EvolutionBar;
	public GameObject EvolutionBarOverlay;
	public LocalizedText TapToOpen;
	public LocalizedText Name;
	public LocalizedText Rarity;
	public LocalizedText EvolutionProgressText;
	public RawImage RaceIcon;
	public Image Modal;
	public Slider EvolutionProgressBar;
	public Slider EvolutionProgressBarOverlay;

	// -- Static
	private static Action CompletionCallback;
	/// <summary>
	/// Holds the caller's own list by reference. IntroSequence removes each entry once its crate is
	/// done, so the list is empty when the modal closes. Index 0 is always the crate on screen, and
	/// OpenCrate, PlayCrateOpeningSequence and DuplicateCharacterSequence all read it.
	/// </summary>
	private static List<CharacterCrateDataModel> cachedCrates;
	public static ModalCharacterCrate ActiveInstance;
	
	// -- Public
	//
	
	public static void Show(List<CharacterCrateDataModel> theCrates, Action completionCallback = null) {
		// A Show call while a modal is already up is dropped completely; neither its crates nor
		// its callback are kept.
		if(ActiveInstance != null) {
			return;
		}

		// Kept in statics because the instance's coroutines read them, not values passed to Show.
		CompletionCallback = completionCallback;
		cachedCrates = theCrates;
		Display("ModalCharacterCrate");
	}
	public static void Hide() {
		if(ActiveInstance == null) {
			return;
		}
		ActiveInstance.Close();
	}
	
	protected override void Awake() {
		base.Awake();
		
		ActiveInstance = this;

		// Content starts two screen heights above its resting place, so the intro can slide it to
		// zero. On a 1080-pixel screen that is y = 2160.
		Content.transform.localPosition = Vector3.up * (Screen.height * 2);
		CrateTemplate.SetActive(false);
		TapToContinue.SetActive(false);
		EvolutionBar.SetActive(false);
		// Every label and bar starts invisible, so it can be faded in only when a crate is
		// revealed.
		DisplayUtils.SetUIObjectOpacity(EvolutionBar, 0.0f);
		DisplayUtils.SetUIObjectOpacity(EvolutionBarOverlay, 0.0f);
		TapToOpen.alpha = 0.0f;
		Name.alpha = 0.0f;
		Rarity.alpha = 0.0f;
		DisplayUtils.SetAlpha(RaceIcon, 0.0f);

		StartCoroutine(IntroSequence());
	}

	// -- Private
	//
	
	private bool isClickable, hasOpened, readyToContinue, isPowering;
	private GameObject characterModel, crateObject, crateObjectContainer;
	
	private System.Collections.IEnumerator IntroSequence() {
		isClickable = false;
		hasOpened = false;
		readyToContinue = false;

		LeanTween.alpha(Modal.gameObject, 0.95f, 0.25f);
		LeanTween.moveLocal(Content, Vector3.zero, 0.25f).setEase(LeanTweenType.easeOutQuad);

		yield return new WaitForSeconds(0.25f);

		// Each crate's whole SpawnCrate run finishes before the crate is removed, so
		// cachedCrates[0] stays valid during it. An empty list skips the loop and goes straight to
		// closing.
		while(cachedCrates.Count > 0) {
			yield return StartCoroutine(SpawnCrate(cachedCrates[0]));
			cachedCrates.RemoveAt(0);
		}

		yield return new WaitForSeconds(0.1f);

		StartCoroutine(CloseSequence());
	}
	private System.Collections.IEnumerator SpawnCrate(CharacterCrateDataModel data) {
		// Destroys the previous crate's container so only the current crate's view is shown.
		if(crateObjectContainer != null) {
			Destroy(crateObjectContainer);
		}
		isClickable = false;
		hasOpened = false;
		readyToContinue = false;

		// The crate prefab is rendered into the RawImage of a fresh copy of CrateTemplate.
		// Render3D returns a camera, whose orthographic size is then set.
		crateObject = (GameObject)Instantiate(Resources.Load("UI/Prefabs/Assets/CharacterCrate", typeof(GameObject)));
		crateObjectContainer = Instantiate(CrateTemplate);
		crateObjectContainer.SetActive(true);
		
		Transform t = crateObjectContainer.transform;
		t.SetParent(CrateTemplate.transform.parent);
		t.localPosition = Vector3.zero;
		t.localScale = CrateTemplate.transform.localScale;
		RawImage image = crateObjectContainer.GetComponent<RawImage>();
		Camera cam = image.Render3D(crateObject, null, false, 3f, false);
		cam.orthographicSize = 555.0f;
		DisplayUtils.SetAlpha(image, 1.0f);

		Transform objTransform = crateObject.transform;
		// The crate starts at 1% scale with a random yaw. It then grows to full size with an
		// elastic ease while rotating to a fixed tilt, with ±10 degrees of yaw jitter.
		objTransform.localScale = Vector3.one * 0.01f;
		objTransform.localPosition = new Vector3(0f, 0f, 500f);
		objTransform.localEulerAngles += new Vector3(0f, MathUtils.GetRandomFloat(0f, 360f), 0f);
		
		yield return new WaitForSeconds(0.1f);

		LeanTween.rotateLocal(crateObject, new Vector3(-15f, -40f + MathUtils.GetRandomFloat(-10f, 10f), 14f), 1.0f).setEase(LeanTweenType.easeOutBounce);
		LeanTween.scale(crateObject, Vector3.one, 1.0f).setEase(LeanTweenType.easeOutElastic);
		
		yield return new WaitForSeconds(0.25f);

		FloatingObjectController f1 = crateObject.AddComponent<FloatingObjectController>();
		f1.Range = 7.0f;
		f1.Frequency = 2.0f;
		f1.Seed = MathUtils.GetRandomFloat(0f, 1f);

		LeanTween.alpha(TapToOpen.gameObject, 1.0f, 0.2f);
		LeanTween.punchScale(TapToOpen.gameObject, 0.2f, 0.2f);
		
		yield return new WaitForSeconds(0.1f);

		// Taps are accepted only from here, and the first one calls OpenCrate.
		isClickable = true;

		// Polls each frame. PlayCrateOpeningSequence sets hasOpened, and the next tap sets
		// readyToContinue.
		while(!hasOpened) {
			yield return null;
		}

		TapToContinue.SetActive(true);

		while(!readyToContinue) {
			yield return null;
		}
		isClickable = false;
		TapToContinue.SetActive(false);

		// The account is changed only after the player dismisses the reveal. A new character is
		// added, while one already owned plays the evolve sequence instead.
		if(Account.HasCharacter(data.Character.CharacterId)) {
			yield return StartCoroutine(DuplicateCharacterSequence());
		} else {
			Account.AddCharacter(data.Character);
		}

		// - Clear this shit out
		LeanTween.alpha(Name.gameObject, 0.0f, 0.2f);
		LeanTween.alpha(RaceIcon.gameObject, 0.0f, 0.2f);
		LeanTween.alpha(Rarity.gameObject, 0.0f, 0.2f);
		yield return new WaitForSeconds(0.2f);
	}
	
	// Handles opening the crate from first-view, before a character is added to an account.
	private void OpenCrate() {
		// Taps stay off until PlayCrateOpeningSequence finishes, so a second tap cannot reopen the
		// crate.
		isClickable = false;
		TapToOpen.alpha = 0.0f;
		
		LeanTween.punchScale(crateObject.gameObject, 0.2f, 1.0f);

		Name.alpha = 0.0f;
		Rarity.alpha = 0.0f;
		DisplayUtils.SetAlpha(RaceIcon, 0.0f);
		
		CharacterData data = cachedCrates[0].Character;
		Name.SetText(data.GetName());
		DisplayUtils.SetCharacterRaceIcon(data.CharacterId, RaceIcon);
		Rarity.SetText(data.GetMetadata().GetRarityDisplayString());

		// Set up Chracter Model
		Transform characterModelTransform = DisplayUtils.LoadUICharacter(crateObjectContainer.GetComponent<RawImage>(), data.CharacterId, data.Evolution, data.ActiveSkinPackage, 2.0f, false, "modal", crateObject.GetComponentInParent<Camera>());
		
		characterModelTransform.localPosition += new Vector3(0.0f, -200.0f, 0.0f); // Match dat crate
		characterModelTransform.localScale *= 40f;
		characterModel = characterModelTransform.gameObject;
		
		
		StartCoroutine(PlayCrateOpeningSequence());
	}
	private System.Collections.IEnumerator PlayCrateOpeningSequence() {
		// Set up for crate opening sequence
		CharacterData characterData = cachedCrates[0].Character;
		Character character = characterData.GetMetadata();
		
		// Points BarracksMenu at this crate's character.
		BarracksMenu.DefaultCharacterTarget = characterData.CharacterGuid;

		// Only a rarity above 1 shakes the content.
		if(character.Rarity > 1) {
			LeanTween.shakePosition(Content, 15.0f, 1.3f, false);
		}
		
		characterModel.SetActive(false);
		crateObjectContainer.transform.localEulerAngles = Vector3.zero;
		
		LeanTween.scale(crateObject.gameObject, crateObject.transform.localScale * 1.2f, 0.3f).setEase(LeanTweenType.easeOutQuad);
		
		// Rarity 2 and 3 each get their own animation and sound, then wait 1 second. Every other
		// value, including 0, 1 and anything above 3, uses open_01 and waits 0.3 seconds. With the
		// extra 0.1 second after the switch, the reveal comes after 1.1 or 0.4 seconds.
		switch(character.Rarity) {
			case 2:
				crateObject.GetComponent<Animation>().Play("open_03");
				DisplayUtils.AttachParticle("Char_Crate", crateObject.transform.parent, true);
				SoundManager.ExecuteSoundEvent("CrateOpened_3");
				yield return new WaitForSeconds(1f);
				break;
			case 3:
				crateObject.GetComponent<Animation>().Play("open_04");
				DisplayUtils.AttachParticle("Char_Crate", crateObject.transform.parent, true);
				SoundManager.ExecuteSoundEvent("CrateOpened_5");
				yield return new WaitForSeconds(1f);
				break;
			default:
				crateObject.GetComponent<Animation>().Play("open_01");
				DisplayUtils.AttachParticle("Char_Crate", crateObject.transform.parent, true);
				SoundManager.ExecuteSoundEvent("CrateOpened_1");
				yield return new WaitForSeconds(0.3f);
				break;
		}
		
		yield return new WaitForSeconds(0.1f);
		
		characterModel.SetActive(true);
		Name.alpha = 0.0f;
		LeanTween.alpha(Name.gameObject, 1.0f, 0.2f);
		// Name and race icon shrink from 10 times size down to normal while fading in.
		LeanTween.scale(Name.gameObject, Vector3.one, 0.2f).setEase(LeanTweenType.easeInQuad).setFrom(new Vector3(10f, 10f, 1f));
		
		DisplayUtils.SetAlpha(RaceIcon, 0.0f);
		LeanTween.alpha(RaceIcon.gameObject, 1.0f, 0.3f);
		LeanTween.scale(RaceIcon.gameObject, Vector3.one, 0.2f).setEase(LeanTweenType.easeInQuad).setFrom(new Vector3(10f, 10f, 1f));
		
		yield return new WaitForSeconds(0.1f);
		Rarity.alpha = 0.0f;
		LeanTween.alpha(Rarity.gameObject, 1.0f, 0.2f);
		yield return new WaitForSeconds(0.1f);

		// Set last, so the continue tap only counts after the name, icon and rarity are all
		// showing.
		hasOpened = true;
		isClickable = true;
	}
	
	/// <summary>
	/// Uses the first owned character with the same id. Its evolution and skin build the
	/// replacement model, and its metadata drives SetModelOpacity.
	/// </summary>
	private System.Collections.IEnumerator DuplicateCharacterSequence() {
		// Set up for crate opening sequence
		CharacterData duplicate = cachedCrates[0].Character;
		CharacterData existing = Account.GetCharactersById(duplicate.CharacterId)[0];
		Character character = existing.GetMetadata();
		BarracksMenu.DefaultCharacterTarget = duplicate.CharacterGuid;

		Animator animator = characterModel.GetComponentInChildren<Animator>();
		animator.SetTrigger("Evolve");

		DisplayUtils.AttachParticle("Char_CrateEvo_1", characterModel.transform.parent, true).localPosition = Vector3.forward * 300.0f;
		GameObject fx1 = DisplayUtils.AttachParticle("Char_CrateEvo_2", characterModel.transform.Find("b_Origin/b_Root"), true).gameObject;


		yield return new WaitForSeconds(2.75f);
		// fx1 is moved off the old model's bone so it is not destroyed when the old model is
		// destroyed below.
		fx1.transform.parent = characterModel.transform.parent;
		yield return new WaitForSeconds(0.25f);
		GameObject fx2 = DisplayUtils.AttachParticle("Char_CrateEvo_3", characterModel.transform.parent, true).gameObject;
		fx2.transform.localPosition = characterModel.transform.localPosition;
		fx2.transform.localRotation = Quaternion.Euler(-90.0f, 0.0f, 0.0f);

		// Instead, load the new model and use that
		Transform characterObjTransform = DisplayUtils.LoadUICharacter(crateObjectContainer.GetComponent<RawImage>(), existing.CharacterId, existing.Evolution, existing.ActiveSkinPackage, 2.0f, false, "modal", crateObject.GetComponentInParent<Camera>());
		characterObjTransform.localPosition -= new Vector3(0.0f, 200.0f, 0.0f);
		characterObjTransform.localScale *= 40f;

		// First bring both models to a appropriate depth, then fade the old out and the new in
		Transform newCharacter = characterObjTransform;
		Transform oldCharacter = characterModel.transform;
		// The two models are put at different depths, 500 for the old one and 750 for the new one,
		// before the crossfade.
		oldCharacter.localPosition = new Vector3(oldCharacter.localPosition.x, oldCharacter.localPosition.y, 500f);
		newCharacter.localPosition = new Vector3(newCharacter.localPosition.x, newCharacter.localPosition.y, 750f);
		// SetModelOpacity writes 1 - value into the shader, so -1 writes 2 and 1 writes 0. The old
		// model goes from 1 to -1 at 10 per second, about 0.2 seconds. The new one goes from 0 to
		// 1 in about 0.1 seconds.
		SetModelOpacity(newCharacter.gameObject, -1f, character);
		float alphaLerp = 1.0f;
		while(alphaLerp > -1f) {
			alphaLerp -= Time.deltaTime * 10f;
			SetModelOpacity(oldCharacter.gameObject, alphaLerp, character);
			yield return null;
		}

		// The loop can overshoot past -1 on its last frame, so the final value is set exactly
		// here. The same is done with 1 for the new model after its loop.
		SetModelOpacity(oldCharacter.gameObject, -1f, character);
		alphaLerp = 0.0f;
		while(alphaLerp < 1f) {
			alphaLerp += Time.deltaTime * 10f;
			SetModelOpacity(newCharacter.gameObject, alphaLerp, character);
			yield return null;
		}

		SetModelOpacity(newCharacter.gameObject, 1.0f, character);

		// The old model is destroyed, and characterModel now refers to the new one for any later
		// step.
		Destroy(characterModel);
		characterModel = newCharacter.gameObject;

		// Handle the maxed out situation
		if(duplicate.Level == DataUtils.MaximumCharacterLevel) {
			yield return StartCoroutine(DuplicateCharacterSequence_Max());
		} else {
			yield return StartCoroutine(DuplicateCharacterSequence_Progress());
		}

	}
	private System.Collections.IEnumerator DuplicateCharacterSequence_Max() {
		yield return new WaitForSeconds(0.15f);
	}
	private System.Collections.IEnumerator DuplicateCharacterSequence_Progress() {
		yield return new WaitForSeconds(0.25f);
	}

	private System.Collections.IEnumerator CloseSequence() {
		isClickable = false;
		
		// Slides the content two screen heights downward, fades the backdrop, runs the callback
		// and then closes.
		LeanTween.moveLocal(Content, Vector3.up * (Screen.height * -2), 0.3f).setEase(LeanTweenType.easeInQuad);
		yield return new WaitForSeconds(0.2f);
		LeanTween.alpha(Modal.gameObject, 0.0f, 0.25f);
		
		yield return new WaitForSeconds(0.3f);


		if(CompletionCallback != null) {
			CompletionCallback();
		}

		Close();
	}
	
	/// <summary>
	/// While isPowering is true, each frame reads the current _RimPower and lerps it toward 0.85
	/// for deployable characters or 0.5 otherwise, with t = elapsed / 0.5. Lerp clamps t, so from
	/// 0.5 seconds on it lands on the target. Quality 2 applies purple, 3 applies red, and any
	/// other value the default. When the loop ends, the material is set back to normal or ghosted.
	/// </summary>
	private System.Collections.IEnumerator ApplyBoostColor(Material material, CharacterData characterData, int quality) {
		float delta = 0f;
		while(isPowering) {
			delta += Time.deltaTime;
			
			float cPower = material.HasProperty("_RimPower") ? material.GetFloat("_RimPower") : 0f;
			if(characterData.IsDeployable) {
				cPower = Mathf.Lerp(cPower, 0.85f, delta / 0.5f);
			} else {
				cPower = Mathf.Lerp(cPower, 0.5f, delta / 0.5f);
			}

			switch(quality) {
				case 2:
					CharacterShaderFunctions.SetBoosting_Purple(material, cPower);
					break;
				case 3:
					CharacterShaderFunctions.SetBoosting_Red(material, cPower);
					break;
				default:
					CharacterShaderFunctions.SetBoosting(material, cPower);
					break;
			}

			yield return null;
		}

		if(characterData.IsDeployable) {
			CharacterShaderFunctions.SetNormal(material, characterData.GetMetadata());
		} else {
			CharacterShaderFunctions.SetGhosted(material);
		}
	}
	
	
	/// <summary>
	/// renderer.material gives each renderer its own material instance. The normal shader state is
	/// applied first, then the transparency value is written where the shader has that property.
	/// </summary>
	private void SetModelOpacity(GameObject obj, float value, Character character) {
		if(obj == null) {
			return;
		}
		
		SkinnedMeshRenderer[] renderers = obj.GetComponentsInChildren<SkinnedMeshRenderer>();
		foreach(SkinnedMeshRenderer renderer in renderers) {
			Material material = renderer.material;
			CharacterShaderFunctions.SetNormal(material, character);

			if(renderer.material.HasProperty("_Fresnel_Trans_Intensity")) {
				renderer.material.SetFloat("_Fresnel_Trans_Intensity", 1f - value);
			}
		}
	}

	// -- Handlers
	//
	
	public void OnModalTapped() {
		// Ignores taps until the current step allows them. If the crate is unopened, the tap opens
		// it; if it is opened, the tap continues. Further taps do nothing until SpawnCrate clears
		// isClickable.
		if(!isClickable) {
			return;
		}

		if(cachedCrates.Count <= 0) {
			return;
		}
		
		if(!hasOpened) {
			OpenCrate();
			return;
		}
		
		if(!readyToContinue) {
			readyToContinue = true;
			return;
		}
	}
}
