/*
 * Loads remote configuration spreadsheets at startup and exposes ad-placement settings and feature
 * flags to the rest of the game through static getters. Awake fills a shared static table from the
 * inspector list, writes per-scene interval flags to PlayerPrefs, then requests one or two
 * spreadsheet books. Each fetch callback ends in CheckAllLoaded, which counts down the pending
 * loads and, at zero, marks the data loaded, notifies listeners and raises a cloud-loaded event.
 * The main-parameters callback takes the row matching the app's bundle identifier to set the
 * YouTube, cross-promotion and policy values, then starts Heyzap. The optional second book
 * replaces ad rows and hands several gameplay sheets to CloudDataParser.
 */
using EVLATO.LANRIDORCloud;
using LANRIDORScripts;
using Heyzap;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace EVLATO
{
    public class GBNHZinit : MonoBehaviour
    {
        /// <summary>
        /// One ad event row, looked up by name; it is also the row type ReadSheet returns for the
        /// "ads" sheet.
        /// </summary>
        [Serializable]
        private struct FieldAds
        {
            public string name;
            public int rate;
            public float delay;
            public float delayBetweenLastAd;
        }

        /// <summary>
        /// One row of the "mainparams" sheet; youtube and crosspromo act as flags where any nonzero
        /// value means on.
        /// </summary>
        [Serializable]
        private struct MainParams
        {
            public string id;
            public int youtube;
            public int crosspromo;
            public string policy;
        }

        /// <summary>
        /// Per-scene flags; Awake uses each entry's position in the array as the scene index in its
        /// PlayerPrefs keys.
        /// </summary>
        [Serializable]
        private struct ScenesInterval
        {
            public bool haveInterval;
            public bool haveUniqueIntervalTime;
        }

        [SerializeField]
        private ScenesInterval[] sceneIndexesWithInterval = null;

        /// <summary>
        /// Inspector defaults. Awake copies these into dataAds, and UpdateAdsData writes cloud rows
        /// back into this array as well.
        /// </summary>
        [SerializeField]
        private FieldAds[] adFields = new[]
        {
            new FieldAds() { name = "interval",         rate = 0, delay = 180, delayBetweenLastAd = 0 },

            new FieldAds() { name = "startgame",        rate = 0, delay =   0, delayBetweenLastAd = 0 },
            new FieldAds() { name = "pause",            rate = 3, delay =   0, delayBetweenLastAd = 0 },
            new FieldAds() { name = "lose",             rate = 0, delay =   0, delayBetweenLastAd = 0 },
            new FieldAds() { name = "win",              rate = 0, delay =   0, delayBetweenLastAd = 0 },
            new FieldAds() { name = "shop",             rate = 0, delay =   0, delayBetweenLastAd = 0 },
            new FieldAds() { name = "reward1",          rate = 1, delay =   0, delayBetweenLastAd = 0 },
            new FieldAds() { name = "upgrade",          rate = 3, delay = 3.5f,delayBetweenLastAd = 0 },
            new FieldAds() { name = "buyloc",           rate = 0, delay =   0, delayBetweenLastAd = 0 },
            new FieldAds() { name = "buyitem" ,         rate = 0, delay =   0, delayBetweenLastAd = 0 },
            new FieldAds() { name = "reward2",          rate = 0, delay =   0, delayBetweenLastAd = 0 },
            new FieldAds() { name = "reward3",          rate = 0, delay =   0, delayBetweenLastAd = 0 },
            new FieldAds() { name = "entermap",         rate = 0, delay =   0, delayBetweenLastAd = 0 },
            new FieldAds() { name = "levelup",          rate = 0, delay =   0, delayBetweenLastAd = 0 },
            new FieldAds() { name = "missiontrigger1",  rate = 0, delay =   0, delayBetweenLastAd = 0 },
            new FieldAds() { name = "missiontrigger2",  rate = 0, delay =   0, delayBetweenLastAd = 0 },
            new FieldAds() { name = "missiontrigger3",  rate = 0, delay =   0, delayBetweenLastAd = 0 },
        };

        /// <summary>
        /// Book holding the main parameters; it is not serialized, so the inspector cannot change
        /// it.
        /// </summary>
        private string cloudId = "YOUR_SPREADSHEET_ID";

        /// <summary>
        /// Second book, fetched only when useCloudAds is set and this string is non-empty.
        /// </summary>
        [SerializeField]
        private string cloudAdsId = string.Empty;

        /// <summary>
        /// Static lookup read by the getters. Its initial entries only serve lookups made before
        /// Awake runs, because Awake clears it and refills it from adFields; these entries leave
        /// delayBetweenLastAd at 0.
        /// </summary>
        static private Dictionary<string, FieldAds> dataAds = new Dictionary<string, FieldAds>()
        {
            { "interval",           new FieldAds() {  name = "interval",        rate = 0, delay = 180} },

            { "startgame",          new FieldAds() {  name = "startgame",       rate = 0, delay = 0} },
            { "pause",              new FieldAds() {  name = "pause",           rate = 3, delay = 0} },
            { "lose",               new FieldAds() {  name = "lose",            rate = 0, delay = 0} },
            { "win",                new FieldAds() {  name = "win",             rate = 0, delay = 0} },
            { "shop",               new FieldAds() {  name = "shop",            rate = 0, delay = 0} },
            { "reward1",            new FieldAds() {  name = "reward1",         rate = 1, delay = 0} },
            { "upgrade",            new FieldAds() {  name = "upgrade",         rate = 3, delay = 3.5f} },
            { "buyloc",             new FieldAds() {  name = "buyloc",          rate = 0, delay = 0} },
            { "buyitem",            new FieldAds() {  name = "buyitem",         rate = 0, delay = 0} },
            { "reward2",            new FieldAds() {  name = "reward2",         rate = 0, delay = 0} },
            { "reward3",            new FieldAds() {  name = "reward3",         rate = 0, delay = 0} },
            { "entermap",           new FieldAds() {  name = "entermap",        rate = 0, delay = 0} },
            { "levelup",            new FieldAds() {  name = "levelup",         rate = 0, delay = 0} },
            { "missiontrigger1",    new FieldAds() {  name = "missiontrigger1", rate = 0, delay = 0} },
            { "missiontrigger2",    new FieldAds() {  name = "missiontrigger2", rate = 0, delay = 0} },
            { "missiontrigger3",    new FieldAds() {  name = "missiontrigger3", rate = 0, delay = 0} },
        };

        static private bool hasYoutube = false;
        static private bool hasCrosspromo = false;
        [SerializeField]
        private bool testAds;
        [SerializeField]
        private bool useCloudAds;

        /// <summary>
        /// Kept unless the matching mainparams row supplies a policy longer than four characters.
        /// </summary>
        static private string urlPolicy = "https://";
        /// <summary>
        /// isLoaded becomes true once every pending fetch has reported; isSuccess holds only the
        /// main book's result, not the ads book's.
        /// </summary>
        static private bool isLoaded = false;
        static private bool isSuccess = false;

        /// <summary>
        /// Fetch callbacks still outstanding: 1 for the main book, 2 when the ads book is also
        /// requested.
        /// </summary>
        static private int loadCount = 0;

        static private Action<bool> cbOnLoad = null;

        /// <summary>
        /// When loading has already finished, the callback runs at once with the stored result and
        /// is still added, so it also runs if CheckAllLoaded invokes the listeners again.
        /// </summary>
        static public void AddOnLoadListener(Action<bool> callback)
        {
            if (isLoaded)
            {
                callback(isSuccess);
            }
            cbOnLoad += callback;
        }

        static public void RemoveOnLoadListener(Action<bool> callback)
        {
            cbOnLoad -= callback;
        }

        /// <summary>
        /// Logs an error and returns false for unknown names, so the getters return 0 instead of
        /// throwing on the missing key.
        /// </summary>
        static private bool CheckValid(string name)
        {
            if(!dataAds.ContainsKey(name))
            {
                Debug.LogError("В таблице рекламы НЕТ события с именем \"" + name + "\"");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Merges cloud rows into both dataAds and adFields. Example: a row "pause" with rate 5
        /// overwrites the existing "pause" entry in both; a row named "bonus" is appended to the
        /// array and added to the dictionary. With duplicate names the last row wins, and null data
        /// changes nothing.
        /// </summary>
        void UpdateAdsData(FieldAds[] data)
        {
            var list = adFields.ToList();
            if (data != null)
            {
                foreach (var row in data)
                {
                    dataAds[row.name] = row;
                    var index = list.FindIndex(x => x.name == row.name);
                    if (index >= 0)
                        list[index] = row;
                    else
                        list.Add(row);
                }
                adFields = list.ToArray();
            }
        }

        void Awake()
        {
            // The static state outlives this object, so once loading has completed a new instance
            // keeps the existing table and does not fetch again.
            if (isLoaded)
            {
                return;
            }

            // Clearing first drops the static defaults, so only inspector rows, and later cloud
            // rows, remain.
            dataAds.Clear();
            for(int i = 0; i < adFields.Length; i++)
            {
                dataAds[adFields[i].name] = adFields[i];
            }

            // Example: entry 2 with haveInterval true and haveUniqueIntervalTime false writes
            // sceneInterval2=1 and sceneOwnInterval2=0. With haveInterval false only
            // sceneInterval2=0 is written, and any earlier sceneOwnInterval2 value stays.
            for(int i = 0; i < sceneIndexesWithInterval.Length; i++)
            {
                if (sceneIndexesWithInterval[i].haveInterval)
                {
                    PlayerPrefs.SetInt("sceneInterval" + i, 1);

                    if (sceneIndexesWithInterval[i].haveUniqueIntervalTime)
                    {
                        PlayerPrefs.SetInt("sceneOwnInterval" + i, 1);
                    }
                    else
                    {
                        PlayerPrefs.SetInt("sceneOwnInterval" + i, 0);
                    }
                }
                else
                {
                    PlayerPrefs.SetInt("sceneInterval" + i, 0);
                }
            }

            // Init runs before any FetchBook call.
            LANRIDORCloud.LANRIDORCloud.Init();

            // Set before each fetch so the count matches the number of callbacks that will reach
            // CheckAllLoaded.
            loadCount = 1;
            LANRIDORCloud.LANRIDORCloud.FetchBook(cloudId, MainParamsLoaded);

            if (useCloudAds)
            {
                if (cloudAdsId.Length > 0)
                {
                    loadCount = 2;
                    LANRIDORCloud.LANRIDORCloud.FetchBook(cloudAdsId, AdsDataLoaded);
                }
            }
        }

        /// <summary>
        /// cbOnLoad is static, so this drops the listeners registered through any object, not only
        /// this one.
        /// </summary>
        void OnDestroy()
        {
            LANRIDORCloud.LANRIDORCloud.Uninit();
            cbOnLoad = null;
        }

        /// <summary>
        /// Each fetch callback calls this once. Example: with both books requested, the first
        /// callback takes the count from 2 to 1 and nothing else happens; the second takes it to 0,
        /// sets isLoaded, invokes the listeners with isSuccess and then triggers CLOUD_LOADED.
        /// </summary>
        void CheckAllLoaded()
        {
            loadCount--;
            if(loadCount <= 0)
            {
                isLoaded = true;
                if (cbOnLoad != null)
                    cbOnLoad(isSuccess);
            }

            if(loadCount <= 0)
            {
                LANRIDOREventManager.TriggerEvent(LANRIDOREvent.CLOUD_LOADED);
            }
        }

        /// <summary>
        /// A failed fetch or a callback for another id skips all reading but still counts down, so
        /// loading completes even when this book fails. A missing "ads" sheet keeps the local
        /// values, and each gameplay sheet is checked separately, so one missing sheet only logs an
        /// error and the rest are still parsed.
        /// </summary>
        private void AdsDataLoaded(string id, bool success)
        {
            if(success && id == cloudAdsId)
            {
               if(!LANRIDORCloud.LANRIDORCloud.HasSheet(cloudAdsId, "ads"))
                {
                    Debug.LogWarning("Лист \"ads\" не найден. Использованы локальные переметры");    
                }
                else
                {
                    UpdateAdsData(LANRIDORCloud.LANRIDORCloud.ReadSheet<FieldAds>(cloudAdsId, "ads"));
                    Debug.Log("<b><color=blue>" + "Таблица рекламы загружена" + "</color></b>");
                }

                if (!LANRIDORCloud.LANRIDORCloud.HasSheet(cloudAdsId, "Fighters_Base"))
                {
                    Debug.LogError("Лист \"Fighters_Base\" не найден.");
                }
                else
                {
                    // id equals cloudAdsId here because of the check at the top of the method.
                    var data = LANRIDORCloud.LANRIDORCloud.ReadSheet<FighterBasicSetup>(id, "Fighters_Base");
                    CloudDataParser.Instance.Parse(data);
                }


                if (!LANRIDORCloud.LANRIDORCloud.HasSheet(cloudAdsId, "Player_Upgrades"))
                {
                    Debug.LogError("Лист \"Player_Upgrades\" не найден.");
                }
                else
                {
                    var data = LANRIDORCloud.LANRIDORCloud.ReadSheet<PlayerUpgradeValues>(id, "Player_Upgrades");
                    CloudDataParser.Instance.Parse(data);
                }


                if (!LANRIDORCloud.LANRIDORCloud.HasSheet(cloudAdsId, "Enemy_Upgrades"))
                {
                    Debug.LogError("Лист \"Enemy_Upgrades\" не найден.");
                }
                else
                {
                    var data = LANRIDORCloud.LANRIDORCloud.ReadSheet<EnemyUpgradeValues>(id, "Enemy_Upgrades");
                    CloudDataParser.Instance.Parse(data);
                }

                if (!LANRIDORCloud.LANRIDORCloud.HasSheet(cloudAdsId, "Arena_Info"))
                {
                    Debug.LogError("Лист \"Arena_Info\" не найден.");
                }
                else
                {
                    var data = LANRIDORCloud.LANRIDORCloud.ReadSheet<ArenaBasicSetup>(id, "Arena_Info");
                    CloudDataParser.Instance.Parse(data);
                }


                if (!LANRIDORCloud.LANRIDORCloud.HasSheet(cloudAdsId, "Miscellaneous"))
                {
                    Debug.LogError("Лист \"Miscellaneous\" не найден.");
                }
                else
                {
                    var data = LANRIDORCloud.LANRIDORCloud.ReadSheet<MiscellaneousSetup>(id, "Miscellaneous");
                    CloudDataParser.Instance.Parse(data);
                }

            }
            CheckAllLoaded();
        }

        /// <summary>
        /// Scans the rows for an exact, case-sensitive match on Application.bundleIdentifier and
        /// stops at the first match. Without a match, the YouTube and cross-promotion flags keep
        /// their previous values, which start as false.
        /// </summary>
        private void MainParamsLoaded(string id, bool success)
        {
            if (success)
            {
                bool isExist = false;
                var data = LANRIDORCloud.LANRIDORCloud.ReadSheet<MainParams>(cloudId, "mainparams");

                if (data != null)
                {
                    foreach (var row in data)
                    {
                        if (String.Compare(row.id, Application.bundleIdentifier) == 0)
                        {
                            hasYoutube = (row.youtube != 0);
                            hasCrosspromo = (row.crosspromo != 0);
                            // Example: "http" has length 4 and is rejected, leaving urlPolicy
                            // unchanged; any longer value replaces it.
                            if (string.IsNullOrEmpty(row.policy) == false &&
                                row.policy.Length > 4)
                            {
                                urlPolicy = row.policy;
                            }
                            
                            Debug.Log("<b><color=blue>" + "Таблица кнопок Crosspromo и Youtube загружена" + "</color></b>");
                            isExist = true;
                            break;
                        }
                    }
                }
                if (!isExist)
                {
                    Debug.LogError("Bundle " + Application.bundleIdentifier + " не найден в таблице");
                }
            }
            else
            {
                Debug.LogError("Не удалось загрузить данные о кнопках Crosspromo и Youtube");
            }

            // Stored before CheckAllLoaded so that listeners notified during that call receive
            // this result.
            isSuccess = success;
            CheckAllLoaded();
            // Runs on both success and failure, after the flags above have been set, so the
            // buttons reflect whatever values are current.
            GBNHZshow.Instance.UpdateButtonsState();
            if (IsAdsEnabled())
            {
                HeyzapAds.Start("YOUR_HEYZAP_PUBLISHER_ID", HeyzapAds.FLAG_NO_OPTIONS);
                Debug.Log("Init Heyzap");

                // The mediation test suite opens only after the SDK has been started on the line
                // above.
                if (testAds == true)
                {
                    HeyzapAds.ShowMediationTestSuite();
                }
            }
        }

        static public bool IsAdsEnabled()
        {
            return true;
        }

        static public bool IsPolicyEnabled()
        {
            return true;
        }

        static public string GetUrlPolicy()
        {
            return urlPolicy;
        }

        /// <summary>
        /// IsAdsEnabled returns true, so this equals the sheet's crosspromo flag.
        /// </summary>
        static public bool IsCrosspromoEnabled()
        {
            return hasCrosspromo && IsAdsEnabled();
        }

        static public bool IsYoutubeEnabled()
        {
            return hasYoutube;
        }

        /// <summary>
        /// Unknown names log an error and yield 0.
        /// </summary>
        static public int GetRate(string name)
        {
            if (!CheckValid(name)) return 0;
            return dataAds[name].rate;
        }

        static public float GetDelay(string name)
        {
            if (!CheckValid(name)) return 0;
            return dataAds[name].delay;
        }

        /// <summary>
        /// Stays 0 unless an inspector row or a cloud row sets it, since the static defaults never
        /// assign it.
        /// </summary>
        static public float GetDelayBetweenLastAd(string name)
        {
            if (!CheckValid(name)) return 0;
            return dataAds[name].delayBetweenLastAd;
        }
    }

}
