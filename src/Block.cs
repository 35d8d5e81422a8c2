/*
 * Drives one multi-cell piece: it keeps itself centered on a dock anchor, tracks which grid cells
 * its tiles cover while picked, and rotates its tile layout. Awake caches the child BlockElement
 * components, and Update, DropBlock, ResetToDefault and RotateBlock all work through that cache;
 * ClearListPos rebuilds it from the current children. While picked, Update asks the grid manager
 * whether the placement fits, then either reports the covered cell ids to GameManager or hides the
 * ghost.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class Block : MonoBehaviour
{
	/// <summary>
	/// RotateBlock steps clockwise through Top, Right, Down and Left, and the values 0 to 3 follow
	/// that order.
	/// </summary>
	public enum RotateIndex
	{
		Top = 0,
		Right = 1,
		Down = 2,
		Left = 3
	}
	/// <summary>
	/// Grid-unit offset of each tile, indexed like the children. RotateBlock rewrites these in
	/// place and places child i at 1.285 times its offset.
	/// </summary>
	public Vector2[] localPosOfBlockElements;
	public bool isOnDock = false;
	[HideInInspector]
	public List<Vector2> currentTruePos = new List<Vector2>();
	public bool isPicked;
	public Transform anchorPoint;
	public bool needRotate;
	private bool isRightPos;
	public bool IsRightPos
	{
		get
		{
			return isRightPos;
		}
	}

	public RotateIndex currentRotateIndex;
	BlockElement[] blockChilds;

	//Reset lai size 3x3, va vi tri ban dau
	private Vector3 _defaultScale;

    private void Awake()
    {
        // Only the first child's BlockElement keeps running its Update, because the other
        // children's components are disabled below.
        blockChilds = new BlockElement[transform.childCount];
        for (int i = 0; i < transform.childCount; i++)
        {
            blockChilds[i] = transform.GetChild(i).GetComponent<BlockElement>();


            // neu la tile dau tien co script BlockElement se duoc enable nhu binh thuong
            // cac tile con lai ko co dieu kien => ko enable
            if (i > 0)
            {
                transform.GetChild(i).GetComponent<BlockElement>().enabled = false;
            }
        }
        // Captured once so that ResetToDefault can restore the scale after any later scaling.
        _defaultScale = transform.localScale;
    }

    private void Update()
	{
		if (isOnDock)
		{
			// Puts the block's visual center back on anchorPoint every frame, which also
			// re-centers it after a rotation changes its shape.
			UpdateCenterPos();
		}
		if (!isPicked)
		{
			// Cleared while the block is not held, so IsRightPos can be true only during a drag.
			isRightPos = false;
			return;
		}

		isRightPos = GameManager.instance.gridManager.BlockPosIsRight(this);

		if (isRightPos)
		{
			List<Vector2> listTrueNow = new List<Vector2>();
			foreach (BlockElement item in blockChilds)
			{
				listTrueNow.Add(item.Id);
			}

			// Copies the tile ids and reports them to GameManager.BlockOnRightPos along with child
			// 0's sprite id.
			if (currentTruePos.Count <= 0 || currentTruePos != listTrueNow)
			{
				currentTruePos.Clear();
				foreach (Vector2 item in listTrueNow)
				{
					currentTruePos.Add(item);
				}
				GameManager.instance.BlockOnRightPos(currentTruePos, blockChilds[0].SpriteId, true);
			}
		}
		else
		{
			// Any picked frame that does not fit removes the placement preview.
			GameManager.instance.HideGhost();
		}
	}

	//Tim vi tri the khoi de chuan bi tinh toan vi tri cua no sau khi pick up tren dock
	private Vector3 FindCenterPos()
	{
		// All four extremes start at child 0, so a block with a single child is centered on that
		// child; a block with no children would throw here.
		Vector3 originYPos = transform.GetChild(0).position;
		Vector3 originXPos = transform.GetChild(0).position;

		Vector3 invertYPos = transform.GetChild(0).position;
		Vector3 invertXPos = transform.GetChild(0).position;


		foreach (Transform item in transform)
		{
			if (item.position.y > originYPos.y)
			{
				originYPos = item.position;
			}

			if (item.position.x > originXPos.x)
			{
				originXPos = item.position;
			}

			if (item.position.y < invertYPos.y)
			{
				invertYPos = item.position;
			}

			if (item.position.x < invertXPos.x)
			{
				invertXPos = item.position;
			}

		}

		// Takes the midpoint between the extreme tiles on each axis; e.g. tiles at x 0, 1.285 and
		// 2.57 give a center x of 1.285. z is forced to 0.
		Vector3 horizontalCenterPos = originXPos + (invertXPos - originXPos) * 0.5f;
		Vector3 verticalCenterPos = originYPos + (invertYPos - originYPos) * 0.5f;
		Vector3 centerPos = new Vector3(horizontalCenterPos.x, verticalCenterPos.y, 0);
		return centerPos;
	}

	//Cap nhat vi tri center tren dock sau moi lan rotate
	private void UpdateCenterPos()
	{
		if (anchorPoint == null)
		{
			return;
		}
		Vector3 centerPos = FindCenterPos();

		// This is the offset from the bounding center to the pivot, and adding it to the anchor
		// lands the center on the anchor. Example: pivot (0,0), center (1,0.5), anchor (5,5) gives
		// a new pivot of (4,4.5).
		float parent2CenterDistanceToX = transform.position.x - centerPos.x;
		float parent2CenterDistanceToY = transform.position.y - centerPos.y;

		Vector3 newCenterPos = new Vector3(anchorPoint.position.x + parent2CenterDistanceToX, anchorPoint.position.y
		+ parent2CenterDistanceToY, 0);

		transform.position = newCenterPos;
	}

	public Vector3 GetActuallyCenterPos()
	{
		// Returns the pivot that UpdateCenterPos would move to without moving the block, or
		// Vector3.zero when anchorPoint is unset.
		if (anchorPoint == null)
		{
			return Vector3.zero;
		}
		Vector3 centerPos = FindCenterPos();

		float parent2CenterDistanceToX = transform.position.x - centerPos.x;
		float parent2CenterDistanceToY = transform.position.y - centerPos.y;

		Vector3 newCenterPos = new Vector3(anchorPoint.position.x + parent2CenterDistanceToX, anchorPoint.position.y
		+ parent2CenterDistanceToY, 0);
		return newCenterPos;
	}

	public void DropBlock()
	{
		for (int i = 0; i < blockChilds.Length; i++)
		{
			blockChilds[i].DropBlockElement();
		}
	}

	public void ClearListPos()
	{
		isRightPos = false;
		currentTruePos.Clear();
		// Rebuilds the cache from the current children; unlike Awake, it disables no BlockElement.
		blockChilds = new BlockElement[transform.childCount];
        for (int i = 0; i < transform.childCount; i++)
        {
            blockChilds[i] = transform.GetChild(i).GetComponent<BlockElement>();
            blockChilds[i].IsRightPos = false;
        }
    }
	public BlockElement[] GetBlockElements()
	{
		return blockChilds;
	}

	public void ReduceBlockOpacity(float _opacity)
	{
		for (int i = 0; i < blockChilds.Length; i++)
		{
			// Sets a white tint with the given alpha, replacing any earlier color on each tile.
			blockChilds[i].GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, _opacity);
		}
	}

	public void ScaleBlockChild(Vector3 _scale, float _time)
	{
		for (int i = 0; i < blockChilds.Length; i++)
		{
			// Applies the scale at once to every cached tile.
			blockChilds[i].transform.localScale = _scale;

		}
	}

	public void ResetToDefault()
	{
		isRightPos = false;
		needRotate = false;
		// DOComplete first jumps any running tweens to their end values, so a tween cannot finish
		// later and overwrite the reset scale.
		transform.DOComplete();
		for (int i = 0; i < blockChilds.Length; i++)
		{
			blockChilds[i].transform.DOComplete();
			blockChilds[i].transform.localScale = Vector3.one;
			blockChilds[i].IsRightPos = false;
			// (-1,-1) is the same no-cell value that BlockElement reports.
			blockChilds[i].Id = new Vector2(-1, -1);
			blockChilds[i].ResetBLockElement();
		}
		transform.localScale = _defaultScale;
	}

	public void RotateBlock(bool _isRotateTween = false)
	{
		if (currentRotateIndex == RotateIndex.Top)
		{
			currentRotateIndex = RotateIndex.Right;
		}
		else if (currentRotateIndex == RotateIndex.Right)
		{
			currentRotateIndex = RotateIndex.Down;
		}
		else if (currentRotateIndex == RotateIndex.Down)
		{
			currentRotateIndex = RotateIndex.Left;
		}
		else
		{
			currentRotateIndex = RotateIndex.Top;
		}

		//Xoay logic grid pos
		for (int i = 0; i < localPosOfBlockElements.Length; i++)
		{
			// Turns each offset 90 degrees clockwise, (x,y) to (y,-x); e.g. (1,0) becomes (0,-1)
			// and (0,1) becomes (1,0), so four calls restore the layout.
			Vector2 newLocalPos = new Vector2(localPosOfBlockElements[i].y, localPosOfBlockElements[i].x * -1);
			localPosOfBlockElements[i] = newLocalPos;


			// Kills any unfinished move, so back-to-back rotations do not leave two tweens driving
			// the same tile.
			GetBlockElements()[i].transform.DOKill();
			if (_isRotateTween)
			{
				// Slides the tile over 0.1 seconds, at 1.285 units per grid step.
				GetBlockElements()[i].transform.DOLocalMove(new Vector3(1.285f * localPosOfBlockElements[i].x, 1.285f * localPosOfBlockElements[i].y, 0), 0.1f);
			}
			else
			{
				GetBlockElements()[i].transform.localPosition = new Vector3(1.285f * localPosOfBlockElements[i].x, 1.285f * localPosOfBlockElements[i].y, 0);
			}
		}
    }

}
