/*
 * Holds one robot's stats and its body parts. Awake names the robot at random and finds its own AI
 * and another tagged fighter's AI. It then collects every descendant GameObject into parts,
 * depth-first, and records each part's world position and rotation in initialPositions.
 * ResetPositions and AdjustMassSize rely on the two lists sharing indices. Every effective stat is
 * divided by fatigue. TakeDamage lowers health using the attacker's strength and this robot's
 * toughness, and AdjustMassSize resizes the body and part masses from the same stats.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Fighter : MonoBehaviour
{
    /// <summary>
    /// Set to 5. It is both the strength above which hits gain a bonus and the cap on the mass
    /// factor.
    /// </summary>
    private readonly float STRENGTHTHRESHOLD;
    public string robotName;
    public float rating;
    public float wins;
    public float losses;
    public float health;
    public float speed;
    public float strength;
    public float toughness;
    public float fatigue;
    private SimpleFighterAI myBrain;
    private SimpleFighterAI opponentsBrain;
    public UnityScript.Lang.Array parts;
    private UnityScript.Lang.Array initialPositions;
    public AudioClip hitSound;
    public AudioSource backgroundSound;
    
    public Fighter()
    {
        this.STRENGTHTHRESHOLD = 5f;
        this.parts = new UnityScript.Lang.Array();
        this.initialPositions = new UnityScript.Lang.Array();
    }
    
    public virtual void Start()
    {
    }
    
    public virtual void Awake()
    {
        // The integer Random.Range excludes its upper bound, so the id is 0 to 9999.
        int id = Random.Range(0, 10000);
        robotName = string.Format("Robot #{0}", id);
        this.myBrain = (SimpleFighterAI)this.gameObject.GetComponent(typeof(SimpleFighterAI));
        GameObject[] fighters = GameObject.FindGameObjectsWithTag("fighter");
        // If several other tagged fighters exist, the last one found is kept.
        foreach (GameObject fighter in fighters)
        {
            if (fighter != this.gameObject)
            {
                this.opponentsBrain = (SimpleFighterAI)fighter.GetComponent(typeof(SimpleFighterAI));
            }
        }
        // The root object is not added itself, only its descendants. Positions must be recorded
        // after the list is built.
        this.AddAllParts(this.transform);
        this.SetInitialPositions();
    }
    
    public virtual void Update()
    {
    }
    
    public virtual void ReduceFatigue(float amount)
    {
        fatigue -= amount;
        // Fatigue never goes below 1. For example, 1.2 - 0.5 = 0.7 becomes 1.
        if (!(fatigue >= 1))
        {
            fatigue = 1;
        }
    }
    
    public virtual float GetStrength()
    {
        return this.strength / this.fatigue;
    }
    
    public virtual float GetToughness()
    {
        return this.toughness / this.fatigue;
    }
    
    public virtual float GetSpeed()
    {
        return this.speed / this.fatigue;
    }
    
    public virtual void TakeDamage(float impactForce, float damageMultiplier, GameObject otherObject)
    {
        float strengthFactor = 1;
        FighterPart fighterpart = (FighterPart)otherObject.GetComponent(typeof(FighterPart));
        // Hits from this robot's own parts are ignored. Objects without a FighterPart deal damage
        // with no strength bonus.
        if (fighterpart == null || fighterpart.fighter != this)
        {
            if (fighterpart != null)
            {
                float strength = fighterpart.fighter.GetStrength();
                if (strength > STRENGTHTHRESHOLD)
                {
                    // For example, an attacker with strength 8 gives a factor of 1 + 8 - 5 = 4.
                    strengthFactor = (1 + strength) - STRENGTHTHRESHOLD;
                }
            }
            // Damage falls with the square of toughness. For example, force 10, multiplier 1,
            // factor 1, toughness 2 and strength 1 give 10 / (2 * 2 * 1) = 2.5.
            float damage = impactForce * damageMultiplier * strengthFactor / (GetToughness() * GetToughness() * GetStrength());
            health -= damage;
            if (backgroundSound)
            {
                // Hits raise the shared music volume by damage / 60, and ArenaHandler fades it
                // back down.
                backgroundSound.volume += damage / 60f;
            }
            if (damage > 0.1f)
            {
                // The damage value doubles as the clip's volume scale. Hits of 0.1 or less make no
                // sound.
                audio.PlayOneShot(hitSound, damage);
            }
        }
    }
    
    public virtual void AddAllParts(object root)
    {
        // A Transform enumerates its direct children, so the recursion in AddParts walks the whole
        // hierarchy.
        foreach (object obj in (IEnumerable)root)
        {
            object child = obj;
            if (!(child is Transform))
            {
                child = Boo.Lang.Runtime.RuntimeServices.Coerce(child, typeof(Transform));
            }
            this.AddParts((Transform)child);
        }
    }
    
    public virtual void AddParts(Transform part)
    {
        // A parent is pushed before its children, giving pre-order depth-first indices.
        this.parts.push(part.gameObject);
        foreach (object childobj in part)
        {
            object child = childobj;
            if (!(child is Transform))
            {
                child = Boo.Lang.Runtime.RuntimeServices.Coerce(child, typeof(Transform));
            }
            this.AddParts((Transform)child);
        }
    }
    
    public virtual void SetInitialPositions()
    {
        foreach (object entry in this.parts)
        {
            object partObj = entry;
            if (!(partObj is GameObject))
            {
                partObj = Boo.Lang.Runtime.RuntimeServices.Coerce(partObj, typeof(GameObject));
            }
            GameObject part = (GameObject)partObj;
            Vector3 position = part.transform.position;
            Quaternion rotation = part.transform.rotation;
            // Each entry stores the world position under "pos" and the rotation under "rot", at
            // the same index as its part.
            Boo.Lang.Hash initial = new Boo.Lang.Hash();
            initial.Add("pos", position);
            initial.Add("rot", rotation);
            this.initialPositions.push(initial);
        }
    }
    
    public virtual void ResetPositions()
    {
        for (int i = 0; i < this.parts.length; i++)
        {
            object partObj = this.parts[i];
            if (!(partObj is GameObject))
            {
                partObj = Boo.Lang.Runtime.RuntimeServices.Coerce(partObj, typeof(GameObject));
            }
            GameObject part = (GameObject)partObj;
            Boo.Lang.Hash initial = (Boo.Lang.Hash)this.initialPositions[i];
            part.transform.position = (Vector3)initial["pos"];
            part.transform.rotation = (Quaternion)initial["rot"];
            // Only linear velocity is cleared.
            part.rigidbody.velocity = Vector3.zero;
        }
    }
    
    public virtual void ChangeColor(object material)
    {
        foreach (object entry in this.parts)
        {
            object partObj = entry;
            if (!(partObj is GameObject))
            {
                partObj = Boo.Lang.Runtime.RuntimeServices.Coerce(partObj, typeof(GameObject));
            }
            GameObject part = (GameObject)partObj;
            MeshRenderer meshrenderer = (MeshRenderer)part.GetComponent(typeof(MeshRenderer));
            // Only parts whose instanced material is named "RobotBody (Instance)" are recoloured.
            if (meshrenderer.material.name == "RobotBody (Instance)")
            {
                object newMaterial = material;
                if (!(newMaterial is Material))
                {
                    newMaterial = Boo.Lang.Runtime.RuntimeServices.Coerce(newMaterial, typeof(Material));
                }
                meshrenderer.material = (Material)newMaterial;
            }
        }
    }
    
    public virtual float getScalingFactor()
    {
        float factor = Mathf.Sqrt(GetToughness());
        // The square root of effective toughness, capped at 2.2. Toughness 4 gives 2, and
        // toughness 9 gives 3, which is capped to 2.2.
        return factor > 2.2f ? 2.2f : factor;
    }
    
    public virtual float getMassFactor()
    {
        float factor = GetStrength();
        return factor > STRENGTHTHRESHOLD ? STRENGTHTHRESHOLD : factor;
    }
    
    public virtual void AdjustMassSize()
    {
        float factor = getScalingFactor();
        this.transform.localScale = Vector3.one * factor;
        for (int i = 0; i < this.parts.length; i++)
        {
            // Scales the recorded initial world positions, not the current ones, so repeated calls
            // do not compound. For example, (1, 0, 2) with factor 2 becomes (2, 0, 4).
            Vector3 position = (Vector3)((Boo.Lang.Hash)this.initialPositions[i])["pos"] * factor;
            object partTransform = UnityScript.Lang.UnityRuntimeServices.GetProperty(this.parts[i], "transform");
            Boo.Lang.Runtime.RuntimeServices.SetProperty(partTransform, "position", position);
        }
        float massFactor = getMassFactor();
        foreach (object part in this.parts)
        {
            // Each part's FighterPart scales its mass by the capped strength. Parts with an
            // UpRight component then re-initialise it.
            UnityScript.Lang.UnityRuntimeServices.Invoke(UnityScript.Lang.UnityRuntimeServices.Invoke(part, "GetComponent", new object[] {typeof(FighterPart)}, typeof(MonoBehaviour)), "ScaleMass", new object[] {massFactor}, typeof(MonoBehaviour));
            object upright = UnityScript.Lang.UnityRuntimeServices.Invoke(part, "GetComponent", new object[] {typeof(UpRight)}, typeof(MonoBehaviour));
            if (Boo.Lang.Runtime.RuntimeServices.ToBool(upright))
            {
                UnityScript.Lang.UnityRuntimeServices.Invoke(upright, "InitializeVariables", new object[0], typeof(MonoBehaviour));
            }
        }
    }
}
