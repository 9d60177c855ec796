// The start: plays Unity's part for one scene (Scene.cs), then prints what GBNHZinit and
// PersonalHitEffect computed. Arguments: [books folder] [bundle identifier].
using EVLATO;
using Heyzap;
using LANRIDORScripts;
using Newtonsoft.Json;
using System;
using UnityEngine;

// Scene.Load falls back to a default books folder and bundle identifier when arguments are
// missing. It returns false when CLOUD_LOADED did not fire within 30 seconds, and the printing
// below still runs on whatever state was reached.
if (!Scene.Load(args.Length > 0 ? args[0] : "stubs/books", args.Length > 1 ? args[1] : "com.example.fighter", TimeSpan.FromSeconds(30)))
{
    Console.WriteLine("The cloud did not answer in 30 seconds");
}

Console.WriteLine();
// loadResult is a bool?, so it prints empty when the listener added by Scene.Load has not been
// called back.
Console.WriteLine($"Load result: {Scene.loadResult}; CLOUD_LOADED fired {Scene.cloudLoaded} time(s)");
Console.WriteLine($"Youtube: {GBNHZinit.IsYoutubeEnabled()}; crosspromo: {GBNHZinit.IsCrosspromoEnabled()}; policy: {GBNHZinit.GetUrlPolicy()}");
Console.WriteLine($"Buttons shown: youtube {Scene.youtube.gameObject.activeSelf}; crosspromo {Scene.crosspromo.gameObject.activeSelf}");
// "nosuchevent" has no ad row; the tests expect rate 0 for it.
foreach (var name in new[] { "pause", "bonus", "upgrade", "interval", "nosuchevent" })
{
    Console.WriteLine($"Ad event {name}: rate {GBNHZinit.GetRate(name)}, delay {GBNHZinit.GetDelay(name)}, delayBetweenLastAd {GBNHZinit.GetDelayBetweenLastAd(name)}");
}
for (int i = 0; i < 3; i++)
{
    // GetInt returns 0 for a key never written, so here an unset key prints the same as a stored
    // 0.
    Console.WriteLine($"sceneInterval{i} = {PlayerPrefs.GetInt("sceneInterval" + i)}; sceneOwnInterval{i} = {PlayerPrefs.GetInt("sceneOwnInterval" + i)}");
}
// Reflection over the public fields prints every sheet array; a sheet never parsed prints null.
foreach (var sheet in typeof(CloudDataParser).GetFields())
{
    Console.WriteLine($"CloudDataParser.{sheet.Name}: {JsonConvert.SerializeObject(sheet.GetValue(CloudDataParser.Instance))}");
}
// publisherId stays null until HeyzapAds.Start runs.
Console.WriteLine($"Heyzap started: {HeyzapAds.publisherId != null}, with id {HeyzapAds.publisherId}");

// The hit: two fighters with a blank effect prefab, their prefabs in UFE.config, one hit on player 1.
var effect = new GameObject("blank hit effect");
// Each prefab is the fighter's own object. Going by the tests, a hit on player 1 makes the fighter
// that is player 2's prefab place its effect.
UFE.config.player1Character = new CharacterInfo() { characterPrefab = Scene.Fighter("red", PersonalHitEffect.ColorType.RED, effect).gameObject };
UFE.config.player2Character = new CharacterInfo() { characterPrefab = Scene.Fighter("blue", PersonalHitEffect.ColorType.BLUE, effect).gameObject };
var hitBox = new HitBox() { position = new GameObject("hit box").transform };
UFE.FireHit(hitBox, new MoveInfo(), UFE.config.player1Character);
// One clone is expected, placed by the blue fighter.
Console.WriteLine($"Hit on player 1: {hitBox.position.childCount} effect(s) placed under the hit box");
