/*
 * Checks which fighter places its hit effect when UFE raises a hit. A hit on one player places one
 * clone of the other player's effect under the hit box. A PersonalHitEffect that is not a player
 * prefab places none, and a fighter sent OnDestroy stops placing. Placed lists the names of the
 * hit box's children in order.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PersonalHitEffectTests
{
    static private string[] Placed(HitBox hitBox)
    {
        return Enumerable.Range(0, hitBox.position.childCount).Select(i => hitBox.position.GetChild(i).gameObject.name).ToArray();
    }

    [Fact]
    public void OnlyTheFighterMatchingTheOpponentPrefabPlacesItsEffect()
    {
        var red = Scene.Fighter("red", PersonalHitEffect.ColorType.RED, new GameObject("red effect"));
        var blue = Scene.Fighter("blue", PersonalHitEffect.ColorType.BLUE, new GameObject("blue effect"));
        // Same BLUE type as blue, but it is neither player's prefab and has no ControlsScript
        // parent; the first assertion shows it adds nothing.
        var outsideCharacter = new GameObject("outside").AddComponent<PersonalHitEffect>();
        outsideCharacter.myType = PersonalHitEffect.ColorType.BLUE;
        outsideCharacter.myHitEffect = new GameObject("outside effect");
        outsideCharacter.gameObject.SendMessage("Awake");
        UFE.config.player1Character = new CharacterInfo() { characterPrefab = red.gameObject };
        UFE.config.player2Character = new CharacterInfo() { characterPrefab = blue.gameObject };

        var hitOnPlayer1 = new HitBox() { position = new GameObject("hit box 1").transform };
        UFE.FireHit(hitOnPlayer1, new MoveInfo(), UFE.config.player1Character);
        Assert.Equal(new[] { "blue effect(Clone)" }, Placed(hitOnPlayer1));

        var hitOnPlayer2 = new HitBox() { position = new GameObject("hit box 2").transform };
        UFE.FireHit(hitOnPlayer2, new MoveInfo(), UFE.config.player2Character);
        Assert.Equal(new[] { "red effect(Clone)" }, Placed(hitOnPlayer2));

        // After red's OnDestroy, a hit on player 2 places no effect, so red no longer answers the
        // hit.
        red.gameObject.SendMessage("OnDestroy");
        var hitAfterDestroy = new HitBox() { position = new GameObject("hit box 3").transform };
        UFE.FireHit(hitAfterDestroy, new MoveInfo(), UFE.config.player2Character);
        Assert.Empty(Placed(hitAfterDestroy));
    }
}
