using System.IO;
using UnityEngine;
using System.Text;
using SimpleJSON;

/// <summary>
/// Fills SpawnManager's spawn rules and level roadmap from JSON, and writes them back out.
/// </summary>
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

        JSONNode data = null;
        // A non-empty value stored under the key overrides the bundled resource; an empty value
        // falls back to the resource.
        if (!string.IsNullOrEmpty(PlayerPrefs.GetString(ConstantKey.CONFIG_RULE_03, string.Empty)))
        {
            Debug.LogError("RULE_03 NULL");
            data = JSON.Parse(PlayerPrefs.GetString(ConstantKey.CONFIG_RULE_03, string.Empty));
        }
        else
        {
            data = JSON.Parse(Resources.Load("RuleConfig").ToString());
        }

        // Every array is sized from the JSON count, so an empty list yields a zero-length config.
        GetComponent<SpawnManager>().levelConfig = new SpawnManager.Level[data["levels"].Count];
        for (int i = 0; i < GetComponent<SpawnManager>().levelConfig.Length; i++)
        {
            GetComponent<SpawnManager>().levelConfig[i].rule3Configs = new SpawnManager.Rule3_Config[data["levels"][i]["Rule3Config"].Count];

            for (int j = 0; j < GetComponent<SpawnManager>().levelConfig[i].rule3Configs.Length; j++)
            {
                // SimpleJSON converts the nodes implicitly to the field types.
                GetComponent<SpawnManager>().levelConfig[i].rule3Configs[j].spawnTime = data["levels"][i]["Rule3Config"][j]["SpawnTime"];
                GetComponent<SpawnManager>().levelConfig[i].rule3Configs[j].BlockIds = data["levels"][i]["Rule3Config"][j]["BlockIds"];
            }
        }


        JSONNode data_1 = null;
        if (!string.IsNullOrEmpty(PlayerPrefs.GetString(ConstantKey.CONFIG_RULE_01, string.Empty)))
        {
            data_1 = JSON.Parse(PlayerPrefs.GetString(ConstantKey.CONFIG_RULE_01, string.Empty));
        }
        else
        {
            data_1 = JSON.Parse(Resources.Load("Rule_01").ToString());
        }


        GetComponent<SpawnManager>().countToStartSpawnByRule_01 = data_1["Rule_01"]["Count"];
        // Clearing first makes repeated loads replace the lists instead of adding to them.
        GetComponent<SpawnManager>().blockIdsOfRule_01.Clear();
        for (int i = 0; i < data_1["Rule_01"]["BlockIDs"].Count; i++)
        {
            GetComponent<SpawnManager>().blockIdsOfRule_01.Add(data_1["Rule_01"]["BlockIDs"][i]);
        }

        JSONNode data_2 = null;
        if (!string.IsNullOrEmpty(PlayerPrefs.GetString(ConstantKey.CONFIG_RULE_02, string.Empty)))
        {
            data_2 = JSON.Parse(PlayerPrefs.GetString(ConstantKey.CONFIG_RULE_02, string.Empty));
        }
        else
        {
            data_2 = JSON.Parse(Resources.Load("Rule_02").ToString());
        }

        GetComponent<SpawnManager>().blockIdsOfRule_02.Clear();
        for (int i = 0; i < data_2["Rule_02"]["BlockIDs"].Count; i++)
        {
            GetComponent<SpawnManager>().blockIdsOfRule_02.Add(data_2["Rule_02"]["BlockIDs"][i]);
        }

        JSONNode data_3 = null;
        if (!string.IsNullOrEmpty(PlayerPrefs.GetString(ConstantKey.ROAD_MAP, string.Empty)))
        {
            data_3 = JSON.Parse(PlayerPrefs.GetString(ConstantKey.ROAD_MAP, string.Empty));
        }
        else
        {
            data_3 = JSON.Parse(Resources.Load("RoadMap").ToString());
        }

        GetComponent<SpawnManager>().roadMaps = new SpawnManager.RoadMap[data_3["RoadMap"].Count];

        for (int i = 0; i < GetComponent<SpawnManager>().roadMaps.Length; i++)
        {
            GetComponent<SpawnManager>().roadMaps[i].PlayTime_From = data_3["RoadMap"][i]["PlayTime_From"];
            GetComponent<SpawnManager>().roadMaps[i].PlayTime_To = data_3["RoadMap"][i]["PlayTime_To"];
            GetComponent<SpawnManager>().roadMaps[i].Level_Id = data_3["RoadMap"][i]["Level_Id"];
        }


    }

    public void SaveConfig()
    {
        SpawnManager.Level[] listLevel = GetComponent<SpawnManager>().levelConfig;
        // Builds the JSON by hand. Each array is closed after its loop, so empty lists stay valid.
        string str = "{\"levels\":[";
        for (int i = 0; i < listLevel.Length; i++)
        {
            str += "{\"Rule3Config\":[";
            for (int j = 0; j < listLevel[i].rule3Configs.Length; j++)
            {
                // BlockIds is written as a quoted string without escaping, so a quote inside it
                // would break the output.
                str += "{\"SpawnTime\":" + listLevel[i].rule3Configs[j].spawnTime + ",\"BlockIds\":\"" + listLevel[i].rule3Configs[j].BlockIds + "\"";
                if (j < listLevel[i].rule3Configs.Length - 1)
                {
                    str += "},";
                }
                else
                {
                    str += "}";
                }
            }
            str += "]";
            if (i < listLevel.Length - 1)
            {
                str += "},";
            }
            else
            {
                str += "}";
            }
        }
        str += "]}";
        // Writes under Application.dataPath, not into Resources, so LoadConfig does not read these
        // files back.
        File.WriteAllText(Application.dataPath + "/" + "RuleConfig.json", str);

        SpawnManager.RoadMap[] roadMaps = GetComponent<SpawnManager>().roadMaps;
        string str1 = "{\"RoadMap\":[";
        for (int i = 0; i < roadMaps.Length; i++)
        {
            str1 += "{\"PlayTime_From\":" + roadMaps[i].PlayTime_From + ",\"PlayTime_To\":" + roadMaps[i].PlayTime_To + ",\"Level_Id\":" + roadMaps[i].Level_Id;
            if (i < roadMaps.Length - 1)
            {
                str1 += "},";
            }
            else
            {
                str1 += "}";
            }
        }
        str1 += "]}";
        File.WriteAllText(Application.dataPath + "/" + "RoadMap.json", str1);
    }
}
