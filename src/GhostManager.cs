/*
 * Draws a placement preview over the board. Each candidate cell shows the block's sprite at 20%
 * opacity, each clearable cell shows it fully opaque when _isCheckGrid is set, and every other
 * cell's object is turned off. HideGhost turns all of them off.
 */
using UnityEngine;
using System.Collections.Generic;

public class GhostManager : MonoBehaviour
{
    /// <summary>
    /// Indexed [x][y] to match grid coordinates, since ShowGhostAt compares new Vector2(i, j) with
    /// the given positions; it must be assigned before either method runs.
    /// </summary>
    public Transform[][] gridTransforms;	

	public void ShowGhostAt(List<Vector2> _posArray, List<Vector2> _canClearCellPosArr, int _spriteId, bool _isCheckGrid = false)
    {
        for(int i = 0; i < gridTransforms.Length; i++)
        {
            for(int j = 0; j < gridTransforms[i].Length; j++)
            {
                Transform _transform = gridTransforms[i][j];
                // A cell in both lists gets the faint candidate look, because this test comes
                // first.
                if(_posArray.IndexOf(new Vector2(i, j)) != -1)
                {
                    _transform.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0.2f);
                    _transform.GetComponent<SpriteRenderer>().sprite = GameManager.instance.spawnManager.spriteArray[_spriteId];

                    
                    if (!_transform.gameObject.activeSelf)
                    {
                        _transform.gameObject.SetActive(true);
                    }

                }
                else if(_canClearCellPosArr.IndexOf(new Vector2(i, j)) != -1 && _isCheckGrid)
                {
                    _transform.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
                    _transform.GetComponent<SpriteRenderer>().sprite = GameManager.instance.spawnManager.spriteArray[_spriteId];
                    if (!_transform.gameObject.activeSelf)
                    {
                        _transform.gameObject.SetActive(true);
                    }
                }
                else
                {
                    if (_transform.gameObject.activeSelf)
                    {
                        _transform.gameObject.SetActive(false);
                    }
                }
            }
        }
    }

    public void HideGhost()
    {
        for (int i = 0; i < gridTransforms.Length; i++)
        {
            for (int j = 0; j < gridTransforms[i].Length; j++)
            {
                Transform _transform = gridTransforms[i][j];
                if (_transform.gameObject.activeSelf)
                {
                    _transform.gameObject.SetActive(false);
                }
            }
        }
    }
}
