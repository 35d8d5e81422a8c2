/*
 * Fills the three dock slots at the bottom of the board with block prefabs taken from the object
 * pool. It gives each block a random colour sprite, animates it into place with DOTween and saves
 * the chosen ids in PlayerPrefs. Init rebuilds a saved set through LoadBottomBlock and rolls a new
 * set when nothing is saved. New ids come from RuleFilter, which applies three rules; ConfigRule
 * fills rule 3 from the roadmap level for the current play round. Slot index i links
 * bottomBlocIds[i], bottomBlockObjects[i] and bottomAnchorObjects[i]. _isSpawning is set when a
 * spawn starts and cleared by tween callbacks.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;

public class SpawnManager : MonoBehaviour
{
    /// <summary>
    /// Index in this array is the block id, and the prefab's name is the key passed to the object
    /// pool.
    /// </summary>
    public Transform[] BlockArray;
    /// <summary>
    /// One anchor per dock slot, so at least three are needed. Anchor 2 also sets the off-screen
    /// start point, 100 units to its right.
    /// </summary>
    public Transform[] bottomAnchorObjects;
    /// <summary>
    /// Colours are drawn with Random.Range(1, Length), whose integer upper bound is exclusive, so
    /// sprite 0 is never picked as a colour.
    /// </summary>
    public Sprite[] spriteArray;

    [Space(20)]
    [Header("SPAWN RULE CONFIG")]

    [Space(10)]
    [Header("Rule 1")]
    public int countToStartSpawnByRule_01;
    public List<int> blockIdsOfRule_01;

    [Space(10)]
    [Header("Rule 2")]
    public List<int> blockIdsOfRule_02;

    [Space(10)]
    [Header("Rule 3")]
    public List<Vector2> blockIdsOfRule_03;

    [Space(20)]
    [Header("CONFIG Rule 3")]
    [SerializeField]
    public Level[] levelConfig;

    [Space(20)]
    [Header("ROADMAP")]
    [SerializeField]
    public RoadMap[] roadMaps;

    [SerializeField]
    public Loop loop;

    /// <summary>
    /// Raised once per random three-block spawn and compared against rules 1 and 3. Restoring a
    /// saved set does not change it.
    /// </summary>
    [HideInInspector]
    public int spawnCount;

    bool _isSpawning;
    public bool isSpawAllActive = true;

    /// <summary>
    /// Random spawns reset these to 0 first, so slots not yet filled in the current round read as
    /// id 0 during rule checks.
    /// </summary>
    int[] bottomBlocIds = new int[3];
    List<GameObject> bottomBlockObjects = new List<GameObject>();

    public bool IsSpawning
    {
        get { return _isSpawning; }
    }

    public void Init()
    {
        ResetBlockArrayPos();

        if (!LoadBottomBlock())
        {
            SpawnBottomBlocks();
        }
    }

    /// <summary>
    /// Rebuilds rule 3 from scratch. The play count is folded into the loop window, then mapped to
    /// a level through the roadmap.
    /// </summary>
    public void ConfigRule()
    {
        blockIdsOfRule_03.Clear();

        GetComponent<SaveConfigData>().LoadConfig();
        int round = PlayerPrefs.GetInt(ConstantKey.num_play_Analystic, 0);
        if (round >= loop.StartLoop_At_Turn)
        {
            // Example with StartLoop_At_Turn 10, Loop_From_Turn 4 and Loop_To_Turn 6 (length 3).
            // Round 12 gives x 2 and turnLoop 0, so the round becomes 6. Round 13 gives turnLoop 1
            // and 13-10+4-3 = 4, so rounds keep cycling 4, 5, 6.
            int x = round - loop.StartLoop_At_Turn;
            int lengthLoop = loop.Loop_To_Turn - loop.Loop_From_Turn + 1;
            int turnLoop = Mathf.FloorToInt((float)x / lengthLoop);

            round = round - loop.StartLoop_At_Turn + loop.Loop_From_Turn - turnLoop * (loop.Loop_To_Turn - loop.Loop_From_Turn + 1);
        }
                
        int levelId = 0;
        // Ranges are inclusive and the last matching roadmap wins. If none matches, levelId stays
        // 0.
        for (int i = 0; i < roadMaps.Length; i++)
        {
            RoadMap r = roadMaps[i];
            if(round <= r.PlayTime_To && round >= r.PlayTime_From)
            {
                levelId = r.Level_Id;
            }
        }
                       
        if (levelConfig.Length > 0)
        {
            Level l = levelConfig[levelId];
            for (int i = 0; i < l.rule3Configs.Length; i++)
            {
                Rule3_Config rc = l.rule3Configs[i];
                // BlockIds is a comma list. An empty piece, such as one left by a trailing comma,
                // makes float.Parse throw.
                string[] hardBlocks = rc.BlockIds.Trim().Split(',');
                for (int j = 0; j < hardBlocks.Length; j++)
                {
                    // Every id in the list is paired with the same spawnTime.
                    Vector2 blockHardID = new Vector2(float.Parse(hardBlocks[j]), rc.spawnTime);
                    blockIdsOfRule_03.Add(blockHardID);
                }
            }
        }                               
    }

    public void ResetBlockArrayPos()
    {
        // Pos Default (Start spawn)
        for (int i = 0; i < BlockArray.Length; i++)
        {
            // Parks every prefab off screen at anchor 2's height and keeps its own z.
            BlockArray[i].position = new Vector3(bottomAnchorObjects[2].position.x + 100, bottomAnchorObjects[2].position.y, BlockArray[i].position.z);
        }
    }

    public void SpawnBottomBlocks()
    {
        // Set before anything else so IsSpawning reports busy while the blocks animate in.
        _isSpawning = true;
        bottomBlockObjects.Clear();
        ResetBlockArrayPos();

        for (int i = 0; i < bottomBlocIds.Length; i++)
        {
            bottomBlocIds[i] = 0;
        }

        GameManager.instance.uiManager.ShowAllGate();

        // Raised before picking so the rule checks in RuleFilter see the new round number.
        spawnCount++;                    

        for (int i = 0; i < bottomBlocIds.Length; i++)
        {       
            // Pick randomly a block					
            int _id = RuleFilter();
            // Stored at once so the rule checks for later slots in this round see it.
            bottomBlocIds[i] = _id;

            // Get from pool manager
            GameObject _block = GameManager.instance.objectPool.GetObject(BlockArray[_id].name);

            Block _blScript = _block.GetComponent<Block>();
            _blScript.ClearListPos();
						
			_blScript.ResetToDefault();						
						
			// Change color?
			int ColorIndex = Random.Range(1, spriteArray.Length);
						
						// Every element of the block shares one colour, and SpriteId records which
						// one.
						foreach (Transform child in _block.transform) 
			{
								child.GetComponent<SpriteRenderer>().sprite = spriteArray[ColorIndex];
								child.GetComponent<BlockElement>().SpriteId = ColorIndex;
			}									

            // Set prop for block
            _blScript.isOnDock = false;
            _block.SetActive(false);
			_blScript.RotateBlock(false);
			_blScript.ReduceBlockOpacity(1);

            // Save UI
            bottomBlockObjects.Add(_block);

            _blScript.anchorPoint = bottomAnchorObjects[i];

            // Spawn anim
            _block.transform.localScale = Vector3.one * 0.35f;
            // The centre is measured at the final 0.35 scale before the block is shrunk to zero
            // for the grow-in.
            Vector3 centerPos = _blScript.GetActuallyCenterPos();
            _block.transform.localScale = Vector3.zero;
            // The block starts one unit below its resting point and rises into it.
            _block.transform.position = new Vector3(centerPos.x, centerPos.y - 1, _block.transform.position.z);

            _block.SetActive(true);

            // The block is marked docked only when the move ends, about 0.7 s in (0.2 s delay plus
            // 0.5 s).
            _block.transform.DOMove(centerPos, 0.5f).SetDelay(0.2f).OnComplete(() =>
            {
                _blScript.isOnDock = true;
            });

            // The scale tween ends at about 0.4 s, before the move does. Each of the three blocks
            // clears the flag, so the first one to finish ends IsSpawning.
            _block.transform.DOScale(Vector3.one * 0.35f, 0.2f).SetDelay(0.2f).OnComplete(() =>
            {
                _isSpawning = false;
            });
        }

        GameManager.instance.CheckAvailbleSlot(false);

        // Saved after all three slots are chosen so a reload restores this exact set.
        SaveBottomBlock();
    }

    public int RuleFilter()
    {
        // Draws ids until rules 2 and 3 both accept one.
        int _id = Random.Range(0, BlockArray.Length);
        while(!Rule02_Checking(_id) || !Rule03_Checking(_id))
        {
            _id = Random.Range(0, BlockArray.Length);
        }  
        
        // Rule 1 runs last and can swap the id; its replacement is not checked again against rules
        // 2 or 3.
        return Rule01_Checking(_id);
    } 

    int Rule01_Checking(int _id)
    {
        int id = _id;
        // Example with a count of 5: rounds 5, 10, 15 qualify. In slot 0 the other slots still
        // read 0, so unless 0 is a rule-1 id, slot 0 gets a random rule-1 id. Later slots then
        // find it present and keep their own draws.
        if (spawnCount % countToStartSpawnByRule_01 == 0 && spawnCount >= countToStartSpawnByRule_01)
        {
            bool isInclude = false;

            for (int i = 0; i < bottomBlocIds.Length; i++)
            {
                if (blockIdsOfRule_01.IndexOf(bottomBlocIds[i]) >= 0)
                {
                    isInclude = true;
                }
            }

            if (isInclude == false)
            {
                id = blockIdsOfRule_01[Random.Range(0, blockIdsOfRule_01.Count)];
            }
        }

        return id;
    }  
     
    bool Rule02_Checking(int _id)
    {   
        // Only ids in the rule-2 list are limited. Such an id is refused when any slot already
        // holds a rule-2 id.
        if(blockIdsOfRule_02.IndexOf(_id) >= 0)
        {
            for(int i = 0; i < bottomBlocIds.Length; i++)
            {
                if (blockIdsOfRule_02.IndexOf(bottomBlocIds[i]) >= 0)
                {
                    return false;
                }
            }
        }  
        return true;  
    }  

    bool Rule03_Checking(int _id)
    {
        // Example: entry (3, 5) refuses id 3 while spawnCount is 1 to 4. If there are several
        // entries for one id, each must be met.
        for (int i = 0; i < blockIdsOfRule_03.Count; i++)
        {
            if((int)blockIdsOfRule_03[i].x == _id)
            {
                if(spawnCount < blockIdsOfRule_03[i].y)
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Rebuilds the dock from saved id strings without rolling new ids or changing spawnCount.
    /// </summary>
    public void SpawnBottomBlocks(string[] _blockArray)
    {
        _isSpawning = true;
        bottomBlockObjects.Clear();
        ResetBlockArrayPos();

        for (int i = 0; i < _blockArray.Length; i++)
        {
            if (string.IsNullOrEmpty(_blockArray[i]))
            {
                // Saved strings end with a comma, so the last split piece is empty and stops the
                // loop.
                break;
            }

            int _id = int.Parse(_blockArray[i]);

            bottomBlocIds[i] = _id;

            // Get from pool manager
            GameObject _block = GameManager.instance.objectPool.GetObject(BlockArray[_id].name);

            Block _blScript = _block.GetComponent<Block>();
            _blScript.ClearListPos();
			
			_blScript.ResetToDefault();

            // Change color?
            int ColorIndex = Random.Range(1, spriteArray.Length);
						
			// Tutorial blocks always use colour 1.
			if(GameManager.instance.isTutorial == true)
			{
				ColorIndex = 1;
			}
						
						foreach (Transform child in _block.transform) 
			{
								child.GetComponent<SpriteRenderer>().sprite = spriteArray[ColorIndex];
                                child.GetComponent<BlockElement>().SpriteId = ColorIndex;
			}									

            // Set prop for block
            _blScript.isOnDock = false;
            _block.SetActive(false);
			_blScript.RotateBlock(false);
			_blScript.ReduceBlockOpacity(1);          

            bottomBlockObjects.Add(_block);

            _blScript.anchorPoint = bottomAnchorObjects[i];

            // Spawn anim
            _block.transform.localScale = Vector3.one * 0.35f;
            Vector3 centerPos = _blScript.GetActuallyCenterPos();
            _block.transform.position = new Vector3(centerPos.x, centerPos.y - 1, _block.transform.position.z);
            _block.transform.localScale = Vector3.zero;
            _block.SetActive(true);

            _block.transform.DOMove(centerPos, 0.5f).SetDelay(0.2f).OnComplete(() =>
            {
                _blScript.isOnDock = true;
            });

            _block.transform.DOScale(Vector3.one * 0.35f, 0.2f).SetDelay(0.2f).OnComplete(() =>
            {
                _isSpawning = false;
            });
        }

        // Slots listed as already used are hidden, because their block was placed before saving.
        for(int i = 0; i < GameManager.instance.controllerManager.listUsedBlockId.Count; i++)
        {
            bottomBlockObjects[GameManager.instance.controllerManager.listUsedBlockId[i]].SetActive(false);
        }

        // Active gate for spawned block.
        for(int i = 0; i < bottomBlockObjects.Count; i++)
        {
            if(bottomBlockObjects[i].activeSelf == true)
            {
                GameManager.instance.uiManager.ShowGate(i);

                if(GameManager.instance.isTutorial == true && GameManager.instance.currentTutnum == 2)
                {
                    // In tutorial step 2, each visible block is rotated until its first element
                    // sits at local (0, 1).
                    while (bottomBlockObjects[i].GetComponent<Block>().localPosOfBlockElements[0] != new Vector2(0f, 1f))
                    {
                        bottomBlockObjects[i].GetComponent<Block>().RotateBlock(true);
                    }
                }                
            }
        }
        
        if(GameManager.instance.isTutorial == true)
        {
            GameManager.instance.uiManager.ShowTutoritalHand(GameManager.instance.currentTutnum);
        }

        SaveBottomBlock();
    }

    /// <summary>
    /// Replaces one slot with a purely random id, without the rule checks. The block slides in
    /// horizontally from off screen at full 0.35 scale.
    /// </summary>
    public void Spawn_1_BottomBlock(int _num)
    {
        _isSpawning = true;

        int _id = Random.Range(0, BlockArray.Length);

        bottomBlocIds[_num] = _id;

        // Get from pool manager
        GameObject _block = GameManager.instance.objectPool.GetObject(BlockArray[_id].name);

        _block.GetComponent<Block>().ClearListPos();
		
		_block.GetComponent<Block>().ResetToDefault();

        // Change color?
        int ColorIndex = Random.Range(1, spriteArray.Length);
				
		foreach (Transform child in _block.transform) 
		{
				child.GetComponent<SpriteRenderer>().sprite = spriteArray[ColorIndex];
                child.GetComponent<BlockElement>().SpriteId = ColorIndex;
		}						

        _block.SetActive(false);
        _block.GetComponent<Block>().ReduceBlockOpacity(1);
        _block.transform.localScale = Vector3.one * 0.35f;
        // Writes by index, so the list must already hold this slot from an earlier full spawn.
        bottomBlockObjects[_num] = _block;        

        _block.transform.position = new Vector3(bottomAnchorObjects[2].position.x + 100, bottomAnchorObjects[2].position.y, _block.transform.position.z);

        _block.SetActive(true);		
		
		_block.GetComponent<Block>().RotateBlock(false);
		
        // Only x is tweened; y stays at anchor 2's height.
        _block.transform.DOMoveX(bottomAnchorObjects[_num].transform.position.x, 0.5f).OnComplete(() =>
        {
            _isSpawning = false;
        });
    }

    public GameObject PickBlockWithId(int _id)
    {
        return bottomBlockObjects[_id];
    }

    public int GetBottomBlocksCount()
    {
        return bottomBlockObjects.Count;
    }

    /// <summary>
    /// Returns the first sprite whose name contains the given text, or -1 if none matches.
    /// </summary>
    public int ConvertSpriteNameToId(string _spriteName)
    {
        int id = -1;
        for (int i = 0; i < spriteArray.Length; i++)
        {
            if (spriteArray[i].name.Contains(_spriteName))
            {
                id = i;
                break;
            }
        }

        return id;
    }

    public void ClearBottomBlock()
    {
        for (int i = 0; i < bottomBlockObjects.Count; i++)
        {
            bottomBlockObjects[i].gameObject.SetActive(false);
        }

        // Empty saved strings make the next LoadBottomBlock return false, so Init rolls a fresh
        // set.
        PlayerPrefs.SetString(ConstantKey.CURRENT_BOTTOM_BLOCK, string.Empty);
        PlayerPrefs.SetString(ConstantKey.CURRENT_USED_BOTTOM_BLOCK, string.Empty);
        PlayerPrefs.Save();
    }

    public void SaveBottomBlock()
    {
        string blockIds = string.Empty;
        for (int i = 0; i < bottomBlocIds.Length; i++)
        {
            // Produces text such as "4,0,7," with a trailing comma.
            blockIds = blockIds + bottomBlocIds[i].ToString() + ",";
        }
        PlayerPrefs.SetString(ConstantKey.CURRENT_BOTTOM_BLOCK, blockIds);

        string currentUsedBottomBlock = string.Empty;
        for(int i = 0; i < GameManager.instance.controllerManager.listUsedBlockId.Count; i++)
        {
            currentUsedBottomBlock = currentUsedBottomBlock + GameManager.instance.controllerManager.listUsedBlockId[i].ToString() + ",";
        }
        PlayerPrefs.SetString(ConstantKey.CURRENT_USED_BOTTOM_BLOCK, currentUsedBottomBlock);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Returns false when nothing is saved. Otherwise it restores the used-slot list and respawns
    /// the saved ids.
    /// </summary>
    public bool LoadBottomBlock()
    {
        GameManager.instance.controllerManager.listUsedBlockId.Clear();

        string blockIds = PlayerPrefs.GetString(ConstantKey.CURRENT_BOTTOM_BLOCK, string.Empty).Trim();
        string[] blockArray = blockIds.Split(',');
        // Splitting an empty string still yields one element, so it is the IsNullOrEmpty test that
        // catches an empty save.
        if (blockArray.Length <= 0 || string.IsNullOrEmpty(blockIds))
        {
            return false;
        }

        string[] currentUsedBottomBlock = PlayerPrefs.GetString(ConstantKey.CURRENT_USED_BOTTOM_BLOCK, string.Empty).Trim().Split(',');

        for(int i = 0; i < currentUsedBottomBlock.Length; i++)
        {
            // Empty pieces and "-1" entries are skipped.
            if(string.IsNullOrEmpty(currentUsedBottomBlock[i]) == false && currentUsedBottomBlock[i] != "-1")
            {
                GameManager.instance.controllerManager.listUsedBlockId.Add(int.Parse(currentUsedBottomBlock[i]));
            }
        }

        SpawnBottomBlocks(blockArray);
        return true;
    }

    [System.Serializable]
    public struct Level
    {
        public Rule3_Config[] rule3Configs;
    }
    [System.Serializable]
    public struct Loop
    {
        /// <summary>
        /// Once the play count reaches StartLoop_At_Turn, rounds repeat the inclusive range from
        /// Loop_From_Turn to Loop_To_Turn.
        /// </summary>
        public int Loop_From_Turn;
        public int Loop_To_Turn;
        public int StartLoop_At_Turn;
    }
    [System.Serializable]
    public struct RoadMap
    {
        /// <summary>
        /// Inclusive bounds for the folded play round.
        /// </summary>
        public int PlayTime_From;
        public int PlayTime_To;
        public int Level_Id;
    }
    [System.Serializable]
    public struct Rule3_Config
    {
        /// <summary>
        /// Compared with spawnCount; the listed ids stay blocked until that round.
        /// </summary>
        public int spawnTime;
        public string BlockIds;
    }
}
