/*
 * Fills the SpawnManager on the same GameObject with four spawn settings: rule 3 levels, rule 1
 * and rule 2 block IDs, and the road map. For each one, LoadConfig prefers a JSON string stored in
 * PlayerPrefs under its ConstantKey key, and otherwise parses a text asset from Resources.
 * SaveConfig does the reverse for the rule 3 levels and the road map only. It builds JSON strings
 * by hand and writes them to files under Application.dataPath, not to PlayerPrefs. DeleteAll wipes
 * every PlayerPrefs key, so the next LoadConfig reads all four settings from Resources.
 */
using System.IO;
using UnityEngine;
using System.Text;
using SimpleJSON;

public class SaveConfigData : MonoBehaviour
{
    public bool isRemoveAll;

    void Awake() {
    }

    void Update() {
    }

    public void DeleteAll() {
        PlayerPrefs.DeleteAll();
    }

    public void LoadConfig() {

        JSONNode ruleConfigData = null;
        if (!string.IsNullOrEmpty(PlayerPrefs.GetString(ConstantKey.CONFIG_RULE_03, string.Empty)))
        {
            Debug.LogError("RULE_03 NULL");
            ruleConfigData = JSON.Parse(PlayerPrefs.GetString(ConstantKey.CONFIG_RULE_03, string.Empty));
        }
        else
        {
            // Resources.Load returns a plain Object. For a TextAsset, ToString gives the file
            // text, and the asset must exist or this throws.
            ruleConfigData = JSON.Parse(Resources.Load("RuleConfig").ToString());
        }

        // Replaces the whole level array, sized by the number of entries in "levels", so any
        // earlier levels are dropped.
        GetComponent<SpawnManager>().levelConfig = new SpawnManager.Level[ruleConfigData["levels"].Count];
        for (int i = 0; i < GetComponent<SpawnManager>().levelConfig.Length; i++)
        {
            GetComponent<SpawnManager>().levelConfig[i].rule3Configs = new SpawnManager.Rule3_Config[ruleConfigData["levels"][i]["Rule3Config"].Count];

            for (int j = 0; j < GetComponent<SpawnManager>().levelConfig[i].rule3Configs.Length; j++)
            {
                GetComponent<SpawnManager>().levelConfig[i].rule3Configs[j].spawnTime = ruleConfigData["levels"][i]["Rule3Config"][j]["SpawnTime"];
                // BlockIds is kept as a single JSON string value, which matches the quoted form
                // that SaveConfig writes.
                GetComponent<SpawnManager>().levelConfig[i].rule3Configs[j].BlockIds = ruleConfigData["levels"][i]["Rule3Config"][j]["BlockIds"];
            }
        }


        JSONNode rule01Data = null;
        if (!string.IsNullOrEmpty(PlayerPrefs.GetString(ConstantKey.CONFIG_RULE_01, string.Empty)))
        {
            rule01Data = JSON.Parse(PlayerPrefs.GetString(ConstantKey.CONFIG_RULE_01, string.Empty));
        }
        else
        {
            rule01Data = JSON.Parse(Resources.Load("Rule_01").ToString());
        }


        // The JSON node converts implicitly to the type of the countToStartSpawnByRule_01 field.
        GetComponent<SpawnManager>().countToStartSpawnByRule_01 = rule01Data["Rule_01"]["Count"];
        // The list is cleared first so that a second LoadConfig call does not append duplicate
        // IDs.
        GetComponent<SpawnManager>().blockIdsOfRule_01.Clear();
        for (int i = 0; i < rule01Data["Rule_01"]["BlockIDs"].Count; i++)
        {
            GetComponent<SpawnManager>().blockIdsOfRule_01.Add(rule01Data["Rule_01"]["BlockIDs"][i]);
        }

        JSONNode rule02Data = null;
        if (!string.IsNullOrEmpty(PlayerPrefs.GetString(ConstantKey.CONFIG_RULE_02, string.Empty)))
        {
            rule02Data = JSON.Parse(PlayerPrefs.GetString(ConstantKey.CONFIG_RULE_02, string.Empty));
        }
        else
        {
            rule02Data = JSON.Parse(Resources.Load("Rule_02").ToString());
        }

        // The list is cleared before refilling, as with rule 1, so repeated loads do not duplicate
        // entries.
        GetComponent<SpawnManager>().blockIdsOfRule_02.Clear();
        for (int i = 0; i < rule02Data["Rule_02"]["BlockIDs"].Count; i++)
        {
            GetComponent<SpawnManager>().blockIdsOfRule_02.Add(rule02Data["Rule_02"]["BlockIDs"][i]);
        }

        JSONNode roadMapData = null;
        if (!string.IsNullOrEmpty(PlayerPrefs.GetString(ConstantKey.ROAD_MAP, string.Empty)))
        {
            roadMapData = JSON.Parse(PlayerPrefs.GetString(ConstantKey.ROAD_MAP, string.Empty));
        }
        else
        {
            roadMapData = JSON.Parse(Resources.Load("RoadMap").ToString());
        }

        // Each road map entry copies three fields: the PlayTime_From and PlayTime_To bounds and
        // the Level_Id to use.
        GetComponent<SpawnManager>().roadMaps = new SpawnManager.RoadMap[roadMapData["RoadMap"].Count];

        for (int i = 0; i < GetComponent<SpawnManager>().roadMaps.Length; i++)
        {
            GetComponent<SpawnManager>().roadMaps[i].PlayTime_From = roadMapData["RoadMap"][i]["PlayTime_From"];
            GetComponent<SpawnManager>().roadMaps[i].PlayTime_To = roadMapData["RoadMap"][i]["PlayTime_To"];
            GetComponent<SpawnManager>().roadMaps[i].Level_Id = roadMapData["RoadMap"][i]["Level_Id"];
        }


    }

    public void SaveConfig()
    {
        // Only levelConfig and roadMaps are written. The rule 1 and rule 2 lists have no save path
        // here.
        SpawnManager.Level[] listLevel = GetComponent<SpawnManager>().levelConfig;
        // Builds the JSON by hand. Each array is closed after its loop, so empty lists stay valid.
        string ruleConfigJson = "{\"levels\":[";
        for (int i = 0; i < listLevel.Length; i++)
        {
            ruleConfigJson += "{\"Rule3Config\":[";
            for (int j = 0; j < listLevel[i].rule3Configs.Length; j++)
            {
                // The key names match the ones LoadConfig reads back, and each entry object is
                // opened here without its closing brace.
                ruleConfigJson += "{\"SpawnTime\":" + listLevel[i].rule3Configs[j].spawnTime + ",\"BlockIds\":\"" + listLevel[i].rule3Configs[j].BlockIds + "\"";
                // Every entry except the last closes with "}," and the last closes with "}". For
                // example, two entries with spawn times 2 and 3 give
                // [{"SpawnTime":2,"BlockIds":"..."},{"SpawnTime":3,"BlockIds":"..."}].
                if (j < listLevel[i].rule3Configs.Length - 1)
                {
                    ruleConfigJson += "},";
                }
                else
                {
                    ruleConfigJson += "}";
                }
            }
            ruleConfigJson += "]";
            if (i < listLevel.Length - 1)
            {
                ruleConfigJson += "},";
            }
            else
            {
                ruleConfigJson += "}";
            }
        }
        ruleConfigJson += "]}";
        // WriteAllText overwrites any existing RuleConfig.json in the data folder. LoadConfig's
        // PlayerPrefs copy is left unchanged.
        File.WriteAllText(Application.dataPath + "/" + "RuleConfig.json", ruleConfigJson);

        SpawnManager.RoadMap[] roadMaps = GetComponent<SpawnManager>().roadMaps;
        string roadMapJson = "{\"RoadMap\":[";
        for (int i = 0; i < roadMaps.Length; i++)
        {
            // For example, a single entry with From 0, To 60 and Level_Id 1 produces
            // {"RoadMap":[{"PlayTime_From":0,"PlayTime_To":60,"Level_Id":1}]}.
            roadMapJson += "{\"PlayTime_From\":" + roadMaps[i].PlayTime_From + ",\"PlayTime_To\":" + roadMaps[i].PlayTime_To + ",\"Level_Id\":" + roadMaps[i].Level_Id;
            if (i < roadMaps.Length - 1)
            {
                roadMapJson += "},";
            }
            else
            {
                roadMapJson += "}";
            }
        }
        roadMapJson += "]}";
        File.WriteAllText(Application.dataPath + "/" + "RoadMap.json", roadMapJson);
    }
}
