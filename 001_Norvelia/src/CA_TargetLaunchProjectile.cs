using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CA_TargetLaunchProjectile : CA_BaseAction {

    #region Variables

    public bool UseSourceTeam;
    public bool UseEnemyTeam;

    public GameObject ProjectilePrefab;

    public string SourceBoneName;                               //Source location to use bone instead of point
    
    public string TargetBoneName;                               //Target location to use bone instead of point
    public Transform TargetBone;
    public Vector3 TargetPosition;

    public bool RandomPos;                                      //Random target position
    public Vector3 Min;                                         //Minimum if random
    public Vector3 Max;                                         //Maximum if random
    
    public float MoveTime;                                      //How long it will take to move to target position

    public bool FaceTarget;

    public bool UseTarget;

    public bool Arc;
    public Vector3 ArcVector;                                   //Distance from source and destination points that curve can break
    public bool RandomArc;
    public Vector3 MinArc;                                      //Minimum if random
    public Vector3 MaxArc;                                      //Maximum if random
    #endregion
    

    #region Fields

    public List<Transform> SourceBones = new List<Transform>();
    #endregion

    #region Setup

    public override void OnLoad() {
        base.OnLoad();

        this.ActionType = CineModAction.TargetLaunchProjectile;
    }
    #endregion

    #region Methods

    public override void OnActivate() {
        base.OnActivate();

        if (this.Source == null) return;

        // Cleared on every activation so bones from an earlier run never get their own projectile.
        this.SourceBones.Clear();

        //Get ALL the source bones and add it to the list
        foreach (CharacterManager c in this.SubTargets) {
            bool found = false;

            foreach (Transform t in c.GetWorldObject().GetComponentsInChildren<Transform>()) {
                if (t.name != this.SourceBoneName)
                    continue;

                this.SourceBones.Add(t);
                found = true;
                break;
            }

            if (!found) this.SourceBones.Add(c.GetWorldObject().transform);
        }

        #region Target Generation

        //Compile the team (Launch projectiles on Source team - set to false for strictly attacks)
        List<CharacterManager> fieldTeams = new List<CharacterManager>();
        List<GameObject> projectiles = new List<GameObject>();

        // With UseSourceTeam, every living member of the source's team is a target; without it,
        // only the source itself is.
        if (this.UseSourceTeam) {
            foreach (CharacterManager c in BattleManager.Instance.CharacterManagers) {
                if (c.TeamId != this.Source.TeamId) continue;
                if (c.CachedCharacter.IsDead) continue;
                fieldTeams.Add(c);
            }
        }

        else {
            fieldTeams.Add(this.Source);
        }

        //Add enemy team to the mix
        if (this.UseEnemyTeam)
            foreach (CharacterManager c in BattleManager.Instance.CharacterManagers) {

                if (c.TeamId == this.Source.TeamId) continue;
                if (c.CachedCharacter.IsDead) continue;

                fieldTeams.Add(c);
            }

        //Compile the target container
        List<Vector3> targetLocations = new List<Vector3>();

        //Target is a character
        if (this.UseTarget) {
            //Search targeted character fo bone
            foreach (CharacterManager c in fieldTeams) {
                bool found = false;

                foreach (Transform t in c.GetWorldObject().GetComponentsInChildren<Transform>()) {
                    if (t.name != this.TargetBoneName)
                        continue;

                    targetLocations.Add(t.position);
                    found = true;
                    break;
                }

                //If nothing is found, just use the character location
                if (!found) targetLocations.Add(c.GetWorldObject().transform.position);
            }
        }

        //if not, use 3D points in space
        else {
            if (this.RandomPos) {
                // Random.Range with floats includes both ends, so each axis falls inside Min..Max.
                targetLocations.Add(new Vector3(Random.Range(this.Min.x, this.Max.x), Random.Range(this.Min.y, this.Max.y), Random.Range(this.Min.z, this.Max.z)));
            }
            else {
                targetLocations.Add(this.TargetPosition);
            }
        }
        #endregion

        #region Projectile Generation (Set Up)

        // One projectile is spawned per source bone, parented to the effects container and kept
        // inactive until its tween is set.
        for (int i = 0; i < this.SourceBones.Count; i++) {
            GameObject go = BattleManager.LoadFX(this.ProjectilePrefab, this.Source.GetWorldObject(), this.SourceBones[i]);

            go.SetActive(false);
            BattleSceneLoader.AddChild(go.transform, BattleSceneLoader.BattleObjectTypes.Effects);

            projectiles.Add(go);
        }

        //Face the target
        if (this.FaceTarget && targetLocations != null && targetLocations.Count > 0 && projectiles != null && projectiles.Count > 0)
            projectiles[0].transform.LookAt(targetLocations[0]);
        #endregion

        #region Projectile Generation (Movement)

        //Arced flight
        if (this.Arc) {

            Vector3[] path;
            Vector3 arcVector = Vector3.zero;
            if(this.RandomArc) {
                arcVector = new Vector3(Random.Range(this.MinArc.x, this.MaxArc.x), Random.Range(this.MinArc.y, this.MaxArc.y), Random.Range(this.MinArc.z, this.MaxArc.z));
            }

            else {
                arcVector = this.ArcVector;                
            }

            int x = 0;
            
            //Spread the projectiles!
            if (targetLocations.Count > 0) {
                // Each projectile takes the next target location in turn, wrapping around.
                foreach(Transform t in this.SourceBones) {
                    // A null bone is skipped without advancing x, so projectiles and bones can
                    // fall out of step.
                    if (t == null) continue;

                    Vector3 v = targetLocations[x % targetLocations.Count];
                    path = ArcToPoint.GetVectorArray(t.position, v, arcVector, this.MoveTime);

                    LeanTween.moveSpline(projectiles[x], path, this.MoveTime).setEase(LeanTweenType.linear).setOrientToPath(true);
                    x++;
                }
            }
        }

        //Linear flight
        else {
            int i = 0;

            //Send all projectiles to their new positions
            foreach(Vector3 v in targetLocations) {
                // Linear flight indexes projectiles by target location; locations beyond the
                // number of projectiles are not used.
                if (i >= projectiles.Count) break;
                LeanTween.moveLocal(projectiles[i], v, this.MoveTime).setEase(LeanTweenType.linear);
                i++;
            }
        }

        #endregion

        //Finalize and activate everything
        foreach (GameObject g in projectiles)
            g.SetActive(true);
    }

    /// <summary>
    /// The action lasts its activation delay plus the flight time, for example 0.5 + 1.5 = 2
    /// seconds.
    /// </summary>
    public override float GetDerivedValue() {
        return this.ActivationDelay + this.MoveTime;
    }
    #endregion
}
