// Stand-in for DOTween's UI module (DOTweenModuleUI): fades and colour tweens of UI Images and Texts.
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// DOFade tweens only the colour's alpha and keeps its RGB, DOColor tweens all four channels,
    /// and each tween's target is set to the graphic.
    /// </summary>
    public static class DOTweenModuleUI
    {
        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            return Fade(target, endValue, duration);
        }

        public static Tweener DOFade(this Text target, float endValue, float duration)
        {
            return Fade(target, endValue, duration);
        }

        public static Tweener DOColor(this Image target, Color endValue, float duration)
        {
            Tweener t = DOTween.Add(new ValueTweener<Color>(() => target.color, c => target.color = c, endValue, duration,
                DOTween.LerpColor, DOTween.AddColor));
            t.target = target;
            return t;
        }

        private static Tweener Fade(Graphic target, float endValue, float duration)
        {
            DOGetter<float> getter = () => target.color.a;
            DOSetter<float> setter = a =>
            {
                Color c = target.color;
                target.color = new Color(c.r, c.g, c.b, a);
            };
            Tweener t = DOTween.To(getter, setter, endValue, duration);
            t.target = target;
            return t;
        }
    }
}
