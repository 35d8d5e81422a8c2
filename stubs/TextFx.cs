// Stand-in for TextFx: TextFxUGUI is a UI Text whose AnimationManager.PlayAnimation plays nothing.
using UnityEngine.UI;

namespace TextFx
{
    public class TextFxAnimationManager
    {
        public void PlayAnimation(float delayOverride, int animationIndex) { }
    }

    public class TextFxUGUI : Text
    {
        readonly TextFxAnimationManager manager = new TextFxAnimationManager();

        public TextFxAnimationManager AnimationManager { get { return manager; } }
    }
}
