/*
 * Checks the start-up load that Scene.Load runs against the sample books in the test output's
 * books folder, and the ad values and sheet rows it yields. Also checks a load listener added
 * before the load, in a fresh copy of the assemblies, and LANRIDORCloud's callbacks for a missing,
 * a broken and a good book. SampleLoad runs the shared load once for GBNHZinitTests, and FreshGame
 * gives its test static state of its own. LANRIDORCloudTests points the book address at its own
 * temp folder and pumps its own MainThread.
 */
using EVLATO;
using EVLATO.LANRIDORCloud;
using Heyzap;
using LANRIDORScripts;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using UnityEngine;
using Xunit;

// GBNHZinit, LANRIDORCloud and UFE keep static state: their tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// GBNHZinit loads once a process (outside FreshGame), so its tests share this one load of the sample
/// books, which no load listener awaits.
/// </summary>
public class SampleLoad
{
    public bool loaded;
    public bool cloudLoadedAfterBothBooks;

    public SampleLoad()
    {
        // Added before Scene.Load, so it runs inside the load when CLOUD_LOADED fires. It records
        // whether values from both books are already in place at that moment.
        LANRIDOREventManager.StartListening(LANRIDOREvent.CLOUD_LOADED,
            () => cloudLoadedAfterBothBooks = GBNHZinit.IsYoutubeEnabled() && GBNHZinit.GetRate("bonus") == 2);
        loaded = Scene.Load(Path.Combine(AppContext.BaseDirectory, "books"), "com.example.fighter", TimeSpan.FromSeconds(30));
    }
}

public class GBNHZinitTests : IClassFixture<SampleLoad>
{
    private readonly SampleLoad load;

    public GBNHZinitTests(SampleLoad load)
    {
        this.load = load;
    }

    [Fact]
    public void StartUpAppliesTheBundleRowAndStartsHeyzap()
    {
        Assert.True(load.loaded);
        Assert.True(Scene.loadResult);
        // The event fired once for the whole load, not once per book.
        Assert.Equal(1, Scene.cloudLoaded);
        Assert.True(load.cloudLoadedAfterBothBooks);
        // A listener added after the load has ended is called with the stored result before
        // AddOnLoadListener returns, so lateResult is already set here.
        bool? lateResult = null;
        GBNHZinit.AddOnLoadListener(success => lateResult = success);
        Assert.True(lateResult);

        Assert.True(GBNHZinit.IsYoutubeEnabled());
        Assert.False(GBNHZinit.IsCrosspromoEnabled());
        Assert.Equal("https://example.com/privacy", GBNHZinit.GetUrlPolicy());
        Assert.True(Scene.youtube.gameObject.activeSelf);
        Assert.False(Scene.crosspromo.gameObject.activeSelf);

        var keys = new[] { "sceneInterval0", "sceneOwnInterval0", "sceneInterval1", "sceneOwnInterval1", "sceneInterval2", "sceneOwnInterval2" };
        // A default of -1 tells unset keys apart from stored zeros. Scene 0 (interval and unique
        // time) gets 1 and 1, and scene 1 (interval only) gets 1 and 0. Scene 2 (no interval) gets
        // 0 and has no own-interval key written.
        Assert.Equal(new[] { 1, 1, 1, 0, 0, -1 }, keys.Select(key => PlayerPrefs.GetInt(key, -1)));
        Assert.Equal("YOUR_HEYZAP_PUBLISHER_ID", HeyzapAds.publisherId);
    }

    [Fact]
    public void AdsBookMergesIntoTheAdTableAndFillsCloudDataParser()
    {
        Assert.Equal(5, GBNHZinit.GetRate("pause"));
        Assert.Equal(30, GBNHZinit.GetDelayBetweenLastAd("pause"));
        Assert.Equal(2, GBNHZinit.GetRate("bonus"));
        Assert.Equal(3.5f, GBNHZinit.GetDelay("upgrade"));
        // An event with no row reads as rate 0 instead of throwing.
        Assert.Equal(0, GBNHZinit.GetRate("nosuchevent"));

        var parser = CloudDataParser.Instance;
        Assert.Equal(new[] { "Red", "Blue" }, parser.fighters.Select(row => row.name));
        Assert.Equal(250, parser.playerUpgrades[1].price);
        Assert.Equal(30, parser.enemyUpgrades[1].health);
        Assert.Equal("Rooftop", parser.arenas[1].name);
        Assert.Equal(1.5f, parser.miscellaneous[1].value);
    }
}

/// <summary>
/// A fresh copy of the game and its start, whose static state is as when a game starts.
/// </summary>
public class FreshGame : AssemblyLoadContext
{
    protected override Assembly Load(AssemblyName name)
    {
        // Only Game and Example are loaded anew from the test output folder. Returning null lets
        // the default context resolve every other assembly, so those stay shared with the other
        // tests.
        return name.Name == "Game" || name.Name == "Example" ? LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll")) : null;
    }
}

public class OnLoadListenerTests
{
    [Fact]
    public void AListenerAddedBeforeTheLoadIsToldWhenItEnds()
    {
        var game = new FreshGame();
        bool? result = null;
        // The listener goes in through reflection before the fresh copy's load starts, which
        // covers the case where the load is still pending.
        game.LoadFromAssemblyName(new AssemblyName("Game")).GetType("EVLATO.GBNHZinit").GetMethod("AddOnLoadListener")
            .Invoke(null, new object[] { (Action<bool>)(success => result = success) });
        game.LoadFromAssemblyName(new AssemblyName("Example")).GetType("Scene").GetMethod("Load")
            .Invoke(null, new object[] { Path.Combine(AppContext.BaseDirectory, "books"), "com.example.fighter", TimeSpan.FromSeconds(30) });
        Assert.True(result);
    }
}

public class LANRIDORCloudTests
{
    [Fact]
    public void FailedFetchesCallBackFalseAndMissingSheetsReadNull()
    {
        var folder = Directory.CreateTempSubdirectory().FullName;
        // The truncated array makes the parse fail after the download succeeds. MISSING has no
        // file, so its download fails.
        File.WriteAllText(Path.Combine(folder, "BROKEN.json"), "{ \"ads\": [");
        File.WriteAllText(Path.Combine(folder, "GOOD.json"), "{ \"ads\": [] }");
        // Turns the temp folder into a file URI and keeps {0} for the book id.
        LANRIDORCloud.bookUrlFormat = new Uri(folder + "/").AbsoluteUri + "{0}.json";
        var mainThread = MainThread.Start();
        // Creates the book table that FetchBook's completed handler writes into, so it must run
        // before any fetch.
        LANRIDORCloud.Init();

        var results = new System.Collections.Generic.Dictionary<string, bool>();
        foreach (var id in new[] { "MISSING", "BROKEN", "GOOD" })
        {
            LANRIDORCloud.FetchBook(id, (bookId, success) => results[bookId] = success);
        }
        // The callbacks are posted to the MainThread context set above, so they run only while
        // RunUntil pumps on this thread.
        Assert.True(mainThread.RunUntil(() => results.Count == 3, TimeSpan.FromSeconds(30)));

        Assert.False(results["MISSING"]);
        Assert.False(results["BROKEN"]);
        Assert.True(results["GOOD"]);
        Assert.Null(LANRIDORCloud.ReadSheet<ArenaBasicSetup>("MISSING", "ads"));
        // GOOD holds only an ads sheet, so HasSheet is false and ReadSheet gives null for any
        // other sheet.
        Assert.False(LANRIDORCloud.HasSheet("GOOD", "Arena_Info"));
        Assert.Null(LANRIDORCloud.ReadSheet<ArenaBasicSetup>("GOOD", "Arena_Info"));
    }
}
