// Stand-in for DOTween Pro's DOTweenAnimation component: of the animation types only Scale plays (to
// endValueV3 over duration, made on Awake as with autoPlay, from the scale it has when it first runs); a
// restart does nothing.
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public class DOTweenAnimation : MonoBehaviour
    {
        private static readonly List<DOTweenAnimation> s_Live = new List<DOTweenAnimation>();

        public string id = "";

        public DOTweenAnimationType animationType;

        public float duration = 1f;

        public Vector3 endValueV3;

        public void DORestart()
        {
        }

        public void DOPause()
        {
        }

        // Restarts every live DOTweenAnimation whose id is this one.
        public void DORestartAllById(string id)
        {
            s_Live.RemoveAll(a => !a);
            foreach (DOTweenAnimation animation in s_Live.ToArray())
            {
                if (animation && animation.id == id)
                {
                    animation.DORestart();
                }
            }
        }

        private void Awake()
        {
            s_Live.Add(this);
            if (animationType == DOTweenAnimationType.Scale)
            {
                transform.DOScale(endValueV3, duration);
            }
        }

        private void OnDestroy()
        {
            s_Live.Remove(this);
        }
    }
}

namespace DG.Tweening.Core
{
    public enum DOTweenAnimationType
    {
        None,
        Scale
    }
}
