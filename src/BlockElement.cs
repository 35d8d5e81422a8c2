/*
 * Tracks which grid cell one tile of a block sits over. Each frame until DropBlockElement is
 * called, Update searches the grid manager's children for a cell within 0.7 units on both axes,
 * stores that cell's id and sets IsRightPos. ResetBLockElement resumes this tracking.
 */
using UnityEngine;

public class BlockElement : MonoBehaviour
{
	private bool _isDropped;
	private int spriteId;
	public int SpriteId
	{
		get
		{
			return spriteId;
		}

		set
		{
			spriteId = value;
		}
	}

	[SerializeField]
    Vector2 id;
    public Vector2 Id
    {
        get
        {
            return id;
        }

        set
        {
            id = value;
        }
    }
	
    bool isRightPos;
    public bool IsRightPos
    {
        get
        {
            return isRightPos;
        }

        set
        {
            isRightPos = value;
        }
    }

	private Sprite _sprite;
	private Vector3 _firstLocalPos;

	private void Awake()
	{
		_sprite = GetComponent<SpriteRenderer>().sprite;
		if (GameManager.instance != null)
		{
			// Derives the sprite id from the sprite's name through the spawn manager; without a
			// GameManager it stays 0.
			spriteId = GameManager.instance.spawnManager.ConvertSpriteNameToId(_sprite.name);
		}
	}

	public void UpdateLocalPos()
	{
		_firstLocalPos = transform.localPosition;
	}
	public void ResetBLockElement()
	{
		_isDropped = false;
	}
	public void DropBlockElement()
	{
		_isDropped = true;
	}
	private void Update()
	{
		if (_isDropped)
		{
			return;
		}
		// A result of (-1,-1) means no cell was in range.
		id = FindNearestGrid();

		if (id == new Vector2(-1, -1))//khi truong hop ko co grid garbage o day
        {
            isRightPos = false;
        }
        else
        {
            isRightPos = true;
        }
	}

	private Vector2 FindNearestGrid()
	{
		Vector2 nearestGrid = new Vector2(-1, -1);

		float radiusCheckX = .7f;
		float radiusCheckY = .7f;

		// Every grid child is tested, and a later match overwrites an earlier one. The result is
		// therefore the last cell in hierarchy order whose 1.4-unit square window contains the
		// tile, not the closest one.
		foreach (Transform item in GameManager.instance.gridManager.transform)
		{
			if (transform.position.x <= (item.position.x + radiusCheckX) &&
				 transform.position.x >= (item.position.x - radiusCheckX))
			{
				if (transform.position.y <= (item.position.y + radiusCheckY) &&
				    transform.position.y >= (item.position.y - radiusCheckY))
				{
					nearestGrid = item.GetComponent<GridElement>().Id;
				}
			}
		}



		return nearestGrid;
	}

}
