using EVLATO;
using LANRIDORScripts;
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Unity's part for the start's one scene: inspector values, Awake, the main thread until
/// CLOUD_LOADED fires, then a load listener added late, which gets the stored result.
/// </summary>
public static class Scene
{
    static public bool? loadResult;
    static public int cloudLoaded;
    static public Button youtube;
    static public Button crosspromo;

    /// <summary>
    /// False when CLOUD_LOADED does not fire within the timeout.
    /// </summary>
    static public bool Load(string booksFolder, string bundleIdentifier, TimeSpan timeout)
    {
        Application.bundleIdentifier = bundleIdentifier;
        EVLATO.LANRIDORCloud.LANRIDORCloud.bookUrlFormat = new Uri(Path.GetFullPath(booksFolder) + "/").AbsoluteUri + "{0}.json";
        var mainThread = MainThread.Start();
        LANRIDOREventManager.StartListening(LANRIDOREvent.CLOUD_LOADED, () => cloudLoaded++);

        var init = new GameObject("GBNHZinit").AddComponent<GBNHZinit>();
        Inspector.Set(init, "sceneIndexesWithInterval",
            "[{ haveInterval: true, haveUniqueIntervalTime: true }, { haveInterval: true }, { haveInterval: false }]");
        Inspector.Set(init, "useCloudAds", true);
        Inspector.Set(init, "cloudAdsId", "ADS_BOOK");
        Inspector.Set(init, "testAds", true);
        youtube = new GameObject("youtube").AddComponent<Button>();
        crosspromo = new GameObject("crosspromo").AddComponent<Button>();
        var show = new GameObject("GBNHZshow").AddComponent<GBNHZshow>();
        Inspector.Set(show, "youtubeButton", youtube);
        Inspector.Set(show, "crosspromoButton", crosspromo);

        show.gameObject.SendMessage("Awake");
        init.gameObject.SendMessage("Awake");
        bool answered = mainThread.RunUntil(() => cloudLoaded > 0, timeout);
        GBNHZinit.AddOnLoadListener(success => loadResult = success);
        return answered;
    }

    /// <summary>
    /// A fighter: a PersonalHitEffect under a ControlsScript, awake, placing effect on its hits.
    /// </summary>
    static public PersonalHitEffect Fighter(string name, PersonalHitEffect.ColorType type, GameObject effect)
    {
        var fighter = new GameObject(name).AddComponent<PersonalHitEffect>();
        fighter.transform.parent = new GameObject(name + " controls").AddComponent<ControlsScript>().transform;
        fighter.myType = type;
        fighter.myHitEffect = effect;
        fighter.gameObject.SendMessage("Awake");
        return fighter;
    }
}
