/*
 * Loads a battle's environment scene additively and parents battle objects under containers
 * created on demand. Init attaches one loader to the BattleManager's game object and starts
 * init_sequence. That sequence picks the scene, waits for its root object, sets up the camera and
 * a deselector, and loads every character. It then raises AllAssetsLoaded once the counts match.
 * Static accessors go through the single instance and return early or null before Init. Unload
 * releases the scene and unused resources, then destroys the host game object.
 */
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class BattleSceneLoader : MonoBehaviour
{
    #region Types
    public enum BattleObjectTypes
    {
        Default = 0,
        Character = 1,
        Environment = 2,
        Effects = 3,
        Audio = 4
    }
    #endregion

    #region Main
    /// <summary>
    /// The single instance set by Init; static members read it and do nothing, or return null,
    /// while it is unset.
    /// </summary>
    public static BattleSceneLoader Ins;

    private Camera environmentCamera;
    private BattleDataModel BattleData;
    private CFX_SpawnSystem cfx_ss;
    private GameObject Env;
    /// <summary>
    /// Incremented once per LoadCharacter call. checkAssetLoading compares it with TotalCharacters,
    /// which is captured from CharacterManagers at Init.
    /// </summary>
    private int CharactersLoaded;
    private int TotalCharacters;
    private bool EnvLoaded;
    /// <summary>
    /// Latched true so AllAssetsLoaded is raised at most once.
    /// </summary>
    private bool AssetsLoaded;

    private static Transform CharacterContainer
    {
        get
        {
            // Created on first access and parented with the Default type, which goes straight
            // under the loader's object. The nested AddChild call therefore never re-enters a
            // container getter. Unity's null check also recreates a container that was destroyed.
            if (_characterContainer == null)
            {
                _characterContainer = new GameObject("Characters").transform;
                AddChild(_characterContainer, BattleObjectTypes.Default);
            }

            return _characterContainer;
        }
    }
    private static Transform EnvironmentContainer
    {
        get
        {
            if (_environmentContainer == null)
            {
                _environmentContainer = new GameObject("Environment").transform;
                AddChild(_environmentContainer, BattleObjectTypes.Default);
            }

            return _environmentContainer;
        }
    }
    private static Transform EffectsContainer
    {
        get
        {
            if (_effectsContainer == null)
            {
                _effectsContainer = new GameObject("Effects").transform;
                AddChild(_effectsContainer, BattleObjectTypes.Default);
            }

            return _effectsContainer;
        }
    }
    private static Transform AudioContainer
    {
        get
        {
            if (_audioContainer == null)
            {
                _audioContainer = new GameObject("Audio").transform;
                AddChild(_audioContainer, BattleObjectTypes.Default);
            }

            return _audioContainer;
        }
    }

    public static Camera ActiveCamera
    {
        get
        {
            if (Ins == null)
                return null;
            else
                return Ins.environmentCamera;
        }
    }

    public static void Init(BattleDataModel _battleData)
    {
        // A second Init while an instance exists is ignored, and the first battle data is kept.
        if (Ins != null)
            return;

        // The loader shares BattleManager.Instance's game object, so destroying that object in
        // Unload or OnDestroy removes the manager too.
        GameObject go = BattleManager.Instance.gameObject;
        Ins = go.AddComponent<BattleSceneLoader>();
        Ins.CharactersLoaded = 0;
        Ins.BattleData = _battleData;
        // The total is taken once here, before any character is loaded.
        Ins.TotalCharacters = BattleManager.Instance.CharacterManagers.Count;
        Ins.cfx_ss = CFX_SpawnSystem.Instance;
        Ins.StartCoroutine(Ins.init_sequence());
    }

    public static void Unload()
    {
        if (Ins == null)
            return;

        if (Ins.cfx_ss != null)
            Ins.cfx_ss.UnloadObjects();

        // PrefabName doubles as the scene name. For Draft battles init_sequence has already
        // rewritten it, so the variant that was loaded is the one unloaded.
        SceneManager.UnloadSceneAsync(Ins.BattleData.PrefabName);

        Resources.UnloadUnusedAssets();

        Destroy(Ins.gameObject);
    }

    public static void AddAssetOccluder()
    {
        // Uses Ins without a check, so it must only be called after Init.
        Ins.StartCoroutine(Ins._addAssetOccluder());
    }

    public static GameObject GetEnvironmentObject()
    {
        if (Ins == null)
            return null;

        return Ins.Env;
    }

    /// <summary>
    /// Does nothing for a null child or before Init. Passing true keeps the child's world position
    /// and rotation as it moves under the chosen container.
    /// </summary>
    public static void AddChild(Transform child, BattleObjectTypes type = BattleObjectTypes.Default)
    {
        if (child == null)
            return;

        if (Ins == null)
            return;

        if (Ins.gameObject == null)
            return;

        switch (type)
        {
            case BattleObjectTypes.Character:
                child.SetParent(CharacterContainer, true);
                break;
            case BattleObjectTypes.Environment:
                child.SetParent(EnvironmentContainer, true);
                break;
            case BattleObjectTypes.Effects:
                child.SetParent(EffectsContainer, true);
                break;
            case BattleObjectTypes.Audio:
                child.SetParent(AudioContainer, true);
                break;
            default:
                child.SetParent(Ins.gameObject.transform, true);
                break;
        }
    }
    #endregion

    #region Cache
    private void checkAssetLoading()
    {
        // Completion needs both every character counted and the environment marked loaded.
        if (CharactersLoaded != TotalCharacters)
            return;

        if (!EnvLoaded)
            return;

        if (!AssetsLoaded)
        {
            AssetsLoaded = true;
            BattleEvents.AllAssetsLoaded();
        }
    }

    private IEnumerator init_sequence()
    {
        BattleLoadingScreen.UpdateProgress(0.25f);

        if(Ins.BattleData.BattleType == BattleTypes.Draft)
        {
            // With 0 to 3 victories variant 1 is chosen, with 4 to 11 variant 2, and with 12 or
            // more variant 3. The last two characters of the name are replaced by an underscore
            // and the number. For example, a name ending "_1" with 5 victories ends in "_2". The
            // name must be at least two characters long.
            int randomEnv = 1;
            if (Account.CurrentDraftVictories > 3)
                randomEnv = 2;
            if (Account.CurrentDraftVictories > 11)
                randomEnv = 3;
            Ins.BattleData.PrefabName = string.Format("{0}_{1}", Ins.BattleData.PrefabName.Substring(0, Ins.BattleData.PrefabName.Length-2), randomEnv);
        }

        SceneManager.LoadScene(Ins.BattleData.PrefabName, LoadSceneMode.Additive);
        int count = 0;
        // The scene must contain an object named exactly like the scene. It is looked up at once,
        // then once per second up to 10 more times. If it is still missing, the sequence logs and
        // stops, and AllAssetsLoaded is never raised.
        GameObject go = GameObject.Find(Ins.BattleData.PrefabName);

        while(go == null && count < 10)
        {
            yield return new WaitForSeconds(1f);
            go = GameObject.Find(Ins.BattleData.PrefabName);
            count++;
        }

        if(go == null)
        {
            Debug.LogError("BattleManger.OnLoadEnvironmentComplete: Failed to find Environment object in loaded scene.");
            yield break;
        }

        AddChild(go.transform, BattleObjectTypes.Environment);

        Ins.Env = go;
        Ins.EnvLoaded = true;

        if (Ins.Env == null)
        {
            Debug.LogError("BattleManager.BattleStartIn_Sequence : Environment is Null.");
        }

        // A BattleCamera inside the environment is preferred; only if none exists is an orbital
        // one created.
        BattleCamera bcam = go.GetComponentInChildren<BattleCamera>();

        if (bcam == null)
            bcam = BattleCamera.Create(BattleCamera.CameraTypes.Orbital);

        if (bcam != null)
            Ins.environmentCamera = bcam.CachedCamera;

        if(BattleSystem.CurrentBattle != null && BattleSystem.CurrentBattle.BattleData != null)
        {
            BattleAccountModel model = BattleSystem.CurrentBattle.BattleData.GetOpponentAccount();

            if (model != null && model.Team != null)
            {
                Camera cam = bcam.GetComponentInChildren<Camera>();

                if(cam != null)
                {
                    float numCharactersActive = 0;

                    foreach(BattleCharacterModel bcm in model.Team.Characters)
                    {
                        if (bcm != null && bcm.IsActive)
                            numCharactersActive++;
                    }

                    // The opponent's active character count sets the field of view. Four active
                    // characters give 70, and three or fewer give 55.
                    cam.fieldOfView = numCharactersActive > 3 ? 70 : 55;
                }
            }

        }

        // Placed under the environment, 50 units below its origin, and scaled to 3000 by 5 by 3000
        // in local space.
        GameObject deselectorObj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/BattleDeselector", typeof(GameObject)));
        Transform deselector = deselectorObj.transform;
        deselector.SetParent(Ins.Env.transform);
        deselector.localPosition = new Vector3(0, -50, 0);
        deselector.localScale = new Vector3(3000, 5, 3000);
        deselector.localRotation = Quaternion.identity;

        BattleLoadingScreen.UpdateProgress(0.5f);

        // Characters load synchronously in one pass. CharactersLoaded therefore ends equal to
        // TotalCharacters unless CharacterManagers changed size after Init.
        foreach (CharacterManager cm in BattleManager.Instance.CharacterManagers)
        {
            BattleManager.LoadCharacter(cm);
            Ins.CharactersLoaded++;
        }

        Ins.checkAssetLoading();
    }

    private IEnumerator _addAssetOccluder()
    {
        // Uses an existing AssetOccluder in the environment, or else adds one to the environment
        // root. It then yields each frame until the occluder reports PerformanceStable.
        AssetOccluder ao = Env.GetComponentInChildren<AssetOccluder>();

        if (Env.GetComponentInChildren<AssetOccluder>() == null)
        {
            ao = Env.AddComponent<AssetOccluder>();
        }

        if (ao == null)
        {
            Debug.LogWarning("No AssetOccluder exists in Environment. This could cause lower performance on some devices.");
        }
        else
        {
            while (!ao.PerformanceStable)
            {
                yield return null;
            }
        }
    }

    private void OnDestroy()
    {
        // Destroying this component takes its host game object with it.
        if (Ins != null)
            Destroy(Ins.gameObject);
    }

    private static Transform _characterContainer;
    private static Transform _environmentContainer;
    private static Transform _effectsContainer;
    private static Transform _audioContainer;
    #endregion
}
