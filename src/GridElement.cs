/*
 * Holds one board cell's id, its empty flag and its displayed sprite.
 */
using UnityEngine;

public class GridElement : MonoBehaviour
{
	private SpriteRenderer _spriteRen;
	private int spriteId;

	public void SetSpriteId(int _id, SpriteRenderer _spriteRen)
	{
		spriteId = _id;
		// Index 0 of the spawn manager's sprite array means no tile, so the renderer's object is
		// hidden. The renderer passed in is used, not the cached field.
		_spriteRen.sprite = GameManager.instance.spawnManager.spriteArray[spriteId];		
		if (spriteId == 0)
		{
			_spriteRen.gameObject.SetActive(false);
		}
		else
		{
			_spriteRen.gameObject.SetActive(true);
		}
	}	
	private void Awake()
	{
		_spriteRen = GetComponent<SpriteRenderer>();
	}
	[SerializeField]
    Vector2 id = new Vector2(-1, -1);
    public Vector2 Id
    {
        get { return id; }
        set { id = value; }
    }
    [SerializeField]
    bool isEmpty = true;
    public void Reset()
    {
        // Marks the cell as occupied. Unity also calls a MonoBehaviour's Reset in the editor when
        // the component is added or reset.
        isEmpty = false;
    }

    public bool IsEmpty
    {
        get
        {
            return isEmpty;
        }

        set
        {
            isEmpty = value;
        }
    }
}
