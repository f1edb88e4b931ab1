// Stand-in for DOTween Pro's DOTweenAnimation component: it holds no animation of its own; a restart does
// nothing.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public class DOTweenAnimation : MonoBehaviour
    {
        private static readonly List<DOTweenAnimation> s_Live = new List<DOTweenAnimation>();

        public string id = "";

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
        }

        private void OnDestroy()
        {
            s_Live.Remove(this);
        }
    }
}
