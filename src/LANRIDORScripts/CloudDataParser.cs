/*
 * Holds the game's cloud sheet rows as five arrays on one shared instance. Each Parse overload is
 * picked by the row type of its argument and replaces the matching array with the one given, null
 * included. An array stays null until its Parse is called. The row structs have public fields
 * only, so rows read by column name fill each field of the same name.
 */
using System;

namespace LANRIDORScripts
{
    [Serializable]
    public struct FighterBasicSetup
    {
        public string name;
        public int health;
        public int damage;
    }

    [Serializable]
    public struct PlayerUpgradeValues
    {
        public int level;
        public int health;
        public int damage;
        public int price;
    }

    [Serializable]
    public struct EnemyUpgradeValues
    {
        public int level;
        public int health;
        public int damage;
    }

    [Serializable]
    public struct ArenaBasicSetup
    {
        public string name;
        public int price;
    }

    [Serializable]
    public struct MiscellaneousSetup
    {
        public string name;
        public float value;
    }

    /// <summary>
    /// Keeps the rows of each game sheet of the cloud book where the game can read them.
    /// </summary>
    public class CloudDataParser
    {
        /// <summary>
        /// Created once with the type; arrays set through it are seen by every reader, such as the
        /// example's JSON printing.
        /// </summary>
        static public CloudDataParser Instance { get; } = new CloudDataParser();

        public FighterBasicSetup[] fighters;
        public PlayerUpgradeValues[] playerUpgrades;
        public EnemyUpgradeValues[] enemyUpgrades;
        public ArenaBasicSetup[] arenas;
        public MiscellaneousSetup[] miscellaneous;

        public void Parse(FighterBasicSetup[] data)
        {
            fighters = data;
        }

        public void Parse(PlayerUpgradeValues[] data)
        {
            playerUpgrades = data;
        }

        public void Parse(EnemyUpgradeValues[] data)
        {
            enemyUpgrades = data;
        }

        public void Parse(ArenaBasicSetup[] data)
        {
            arenas = data;
        }

        public void Parse(MiscellaneousSetup[] data)
        {
            miscellaneous = data;
        }
    }
}
