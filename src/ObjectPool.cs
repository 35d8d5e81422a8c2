/*
 * Hands out reusable child GameObjects by name. A request first looks through the pool parent's
 * children for an inactive one named either exactly the requested name or that name plus
 * "(Clone)", and returns the first match. If none is found, it copies the child named exactly the
 * requested name and keeps the copy under the same parent. A pooled object can be handed out again
 * once it has been deactivated. GetObject uses this component's own transform as the pool, and
 * GetTextUIObject uses a parent given by the caller.
 */
using UnityEngine;

public class ObjectPool : MonoBehaviour
{
    public GameObject GetObject(string _name) 
    {
        bool _isExistInHierarchy = false;
        for(int i = 0; i < transform.childCount; i++)
        {
            if (!_isExistInHierarchy)
            {
                if (!transform.GetChild(i).gameObject.activeSelf)
                {
                    // Instantiate names its copies "name(Clone)", so both forms are accepted. For
                    // "Coin", both "Coin" and "Coin(Clone)" match, but "Coin(Clone)(Clone)" does
                    // not. The template child itself is handed out if it is inactive.
                    if (transform.GetChild(i).gameObject.name.Equals(_name)||transform.GetChild(i).gameObject.name.Equals(_name+"(Clone)"))
                    {
                        _isExistInHierarchy = true;
                        return transform.GetChild(i).gameObject;
                    }
                }
            }
        }
        if (!_isExistInHierarchy)
        {
            // Transform.Find must locate a child named exactly _name. If it returns null, reading
            // .gameObject throws.
            GameObject temp_object = Instantiate(transform.Find(_name).gameObject);
            // Scale is set after reparenting, since SetParent keeps world scale by default.
            temp_object.transform.SetParent(transform);
            temp_object.transform.localScale = Vector3.one;
            return temp_object;
        }
        else
        {
            return null;
        }
    }

    public GameObject GetTextUIObject(string _name, Transform _textPool)
    {
        bool _isExistInHierarchy = false;
        for (int i = 0; i < _textPool.childCount; i++)
        {
            if (!_isExistInHierarchy)
            {
                if (!_textPool.GetChild(i).gameObject.activeSelf)
                {
                    if (_textPool.GetChild(i).gameObject.name.Equals(_name) || _textPool.GetChild(i).gameObject.name.Equals(_name + "(Clone)"))
                    {
                        _isExistInHierarchy = true;
                        return _textPool.GetChild(i).gameObject;
                    }
                }
            }
        }
        if (!_isExistInHierarchy)
        {
            // The same precondition applies here: _textPool needs a child named exactly _name to
            // copy.
            GameObject temp_object = Instantiate(_textPool.Find(_name).gameObject);
            temp_object.transform.SetParent(_textPool);
            temp_object.transform.localScale = Vector3.one;
            return temp_object;
        }
        else
        {
            return null;
        }
    }
}
