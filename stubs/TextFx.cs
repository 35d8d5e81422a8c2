// Stand-in for TextFx: TextFxUGUI is a UI Text whose AnimationManager.PlayAnimation only records that the effect was asked for.
using UnityEngine.UI;

namespace TextFx
{
    public class TextFxAnimationManager
    {
        public int playCount { get; private set; }

        public void PlayAnimation(float delayOverride, int animationIndex) { playCount++; }
    }

    public class TextFxUGUI : Text
    {
        readonly TextFxAnimationManager manager = new TextFxAnimationManager();

        public TextFxAnimationManager AnimationManager { get { return manager; } }
    }
}
