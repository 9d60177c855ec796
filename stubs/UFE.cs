// Stand-in for the fighting engine (UFE): the hit event, the two players' characters, and FireHit, by
// which the engine raises a hit.
using UnityEngine;

public delegate void HitHandler(HitBox strokeHitBox, MoveInfo move, CharacterInfo player);

public class UFE
{
    static public event HitHandler OnHit;
    static public GlobalInfo config = new GlobalInfo();

    static public void FireHit(HitBox strokeHitBox, MoveInfo move, CharacterInfo player)
    {
        OnHit?.Invoke(strokeHitBox, move, player);
    }
}

public class GlobalInfo
{
    public CharacterInfo player1Character;
    public CharacterInfo player2Character;
}

public class CharacterInfo
{
    public GameObject characterPrefab;
}

public class HitBox
{
    public Transform position;
}

public class MoveInfo
{
}

public class ControlsScript : MonoBehaviour
{
}
