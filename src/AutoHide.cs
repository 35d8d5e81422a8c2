using UnityEngine;

/// <summary>
/// Hides its GameObject after a given amount of play time. The time is counted in Update, so a disabled
/// component, or an inactive object, does not count down.
/// </summary>
public class AutoHide : MonoBehaviour
{
    private float _timeLeft = -1f;

    /// <summary>
    /// A time of 0 hides the object on the next frame. A new call replaces the time still left.
    /// </summary>
    public void AutoHideAfter(float _seconds)
    {
        _timeLeft = _seconds;
    }

    void Update()
    {
        if (_timeLeft < 0)
        {
            return;
        }

        _timeLeft -= Time.deltaTime;
        if (_timeLeft <= 0)
        {
            _timeLeft = -1f;
            gameObject.SetActive(false);
        }
    }
}
