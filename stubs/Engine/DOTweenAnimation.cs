// Stand-in for DOTween Pro's DOTweenAnimation component: it holds no animation of its own; a restart is
// only counted (restartCount), so callers and tests can see that it happened.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public class DOTweenAnimation : MonoBehaviour
    {
        private static readonly List<DOTweenAnimation> s_Live = new List<DOTweenAnimation>();

        public string id = "";

        [field: NonSerialized]
        public int restartCount { get; private set; }

        public void DORestart()
        {
            restartCount++;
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
