/*
 * Starts the game from saved prefs and checks three behaviours. A dock block's gate stops showing
 * once the block is placed. The third dock refill holds a rule-one block. SaveConfig writes rule
 * and road map JSON that LoadConfig reads back to the same data. Each test drives the host with
 * text commands and then inspects the spawn manager, the prefs or the written files.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The three mends in the game's own code, each run from the start.</summary>
public class MendTests : GameTest
{
    [Fact]
    public void APlacedBlocksGateNoLongerShows()
    {
        SavePrefs(Played());
        GameHost host = Start();
        Assert.Contains("Showing: gate 0, gate 1, gate 2", Run(host, "show"));

        // Placing dock block 1 empties slot 1 and removes only its gate from the list shown.
        string screen = Run(host, "drag 1 3 3");

        Assert.Contains("[1] empty", screen);
        Assert.Contains("Showing: gate 0, gate 2,", screen);
    }

    [Fact]
    public void EveryThirdRefillHoldsARuleOneBlock()
    {
        // Saved remote rule 3 holds every block but the single back, so only rule 1 can bring another one.
        Dictionary<string, object> prefs = Played();
        prefs[ConstantKey.CONFIG_RULE_03] = "{\"levels\":[{\"Rule3Config\":[{\"SpawnTime\":100,\"BlockIds\":\"1,2,3,4,5,6,7,8,9,10\"}]}]}";
        SavePrefs(prefs);
        GameHost host = Start();
        string[] cells = { "0 0", "2 0", "4 0", "0 2", "2 2", "4 2" };

        // Two rounds of three drags fill six separate cells; before each round the test checks the
        // refill count and that the dock holds three Singles, id 0.
        for (int refill = 0; refill < 2; refill++)
        {
            Assert.Equal(refill + 1, host.scene.spawn.spawnCount);
            Assert.Equal("0,0,0,", PlayerPrefs.GetString(ConstantKey.CURRENT_BOTTOM_BLOCK));
            for (int slot = 0; slot < 3; slot++) Run(host, "drag " + slot + " " + cells[refill * 3 + slot]);
        }

        // After the second round the third refill has come, and its dock must hold id 1 or 7.
        Assert.Equal(3, host.scene.spawn.spawnCount);
        string[] dock = PlayerPrefs.GetString(ConstantKey.CURRENT_BOTTOM_BLOCK).Split(',');
        Assert.Contains(dock, id => id == "1" || id == "7");
    }

    [Fact]
    public void SaveConfigWritesJsonThatLoadsBackToTheSameLevelsAndRoadMap()
    {
        SavePrefs(Played());
        GameHost host = Start();
        SpawnManager spawn = host.scene.spawn;
        SpawnManager.Level[] levels = spawn.levelConfig;
        SpawnManager.RoadMap[] roadMaps = spawn.roadMaps;
        Assert.Contains(levels, l => l.rule3Configs.Length == 0);

        Run(host, "click SaveConfigData.SaveConfig");
        // The written files are fed back as the saved rule 3 and road map strings, and the arrays
        // are nulled, so LoadConfig has to rebuild them from that JSON alone.
        PlayerPrefs.SetString(ConstantKey.CONFIG_RULE_03, File.ReadAllText(Application.dataPath + "/RuleConfig.json"));
        PlayerPrefs.SetString(ConstantKey.ROAD_MAP, File.ReadAllText(Application.dataPath + "/RoadMap.json"));
        spawn.levelConfig = null;
        spawn.roadMaps = null;
        host.scene.config.LoadConfig();

        // Levels are compared as joined spawnTime:BlockIds strings, so the order of levels and of
        // their configs must match, levels with no configs included.
        Assert.Equal(levels.Select(l => string.Join(";", l.rule3Configs.Select(r => r.spawnTime + ":" + r.BlockIds))),
            spawn.levelConfig.Select(l => string.Join(";", l.rule3Configs.Select(r => r.spawnTime + ":" + r.BlockIds))));
        Assert.Equal(roadMaps, spawn.roadMaps);

        // Empty arrays must still write empty levels and RoadMap arrays.
        spawn.levelConfig = new SpawnManager.Level[0];
        spawn.roadMaps = new SpawnManager.RoadMap[0];
        host.scene.config.SaveConfig();
        Assert.Equal(0, SimpleJSON.JSON.Parse(File.ReadAllText(Application.dataPath + "/RuleConfig.json"))["levels"].Count);
        Assert.Equal(0, SimpleJSON.JSON.Parse(File.ReadAllText(Application.dataPath + "/RoadMap.json"))["RoadMap"].Count);
    }
}
