using UnityEngine;

public class PersonalHitEffect : MonoBehaviour {

    [System.Serializable] public enum ColorType
    {
        RED,
        GREEN,
        BLUE
    }
    public ColorType myType;
    public GameObject myHitEffect;

    void Awake()
    {
        // Subscribes to a static event, so every instance hears every hit until OnDestroy removes
        // it.
        UFE.OnHit += UFE_OnHit;
    }

    void UFE_OnHit(HitBox strokeHitBox, MoveInfo move, CharacterInfo player)
    {
        // Unity's overloaded null check skips a destroyed object, and the effect runs only on
        // objects under a ControlsScript.
        if (this != null && GetComponentInParent<ControlsScript>() != null)
        {
            // The reported character is compared with player 1's config, and myType is checked
            // against the other player's prefab type; the effect spawns only when they match.
            if (UFE.config.player1Character == player)
            {
                var p2Type = UFE.config.player2Character.characterPrefab.GetComponent<PersonalHitEffect>().myType;
                if (myType == p2Type)
                {
                    ApplyMyHitEffect(strokeHitBox);
                }

            }
            else
            {
                var p1Type = UFE.config.player1Character.characterPrefab.GetComponent<PersonalHitEffect>().myType;
                if (myType == p1Type)
                {
                    ApplyMyHitEffect(strokeHitBox);
                }

            }
        }

    }

    void ApplyMyHitEffect(HitBox strokeHitBox)
    {
        if (myHitEffect != null)
        {
            // Parents the effect to the hitbox transform in local space.
            Instantiate(myHitEffect, strokeHitBox.position, false);
        }
    }
    void OnDestroy()
    {
        UFE.OnHit -= UFE_OnHit;
    }
}
