// Stand-in for DOTween's DOTweenAnimation component (DG.Tweening): keeps the play state that
// DORestart, DOPause and DOPlay set; nothing is animated.
using UnityEngine;

namespace DG.Tweening
{
    public class DOTweenAnimation : MonoBehaviour
    {
        public bool isPlaying;

        public void DORestart() { isPlaying = true; }

        public void DOPause() { isPlaying = false; }

        public void DOPlay() { isPlaying = true; }
    }
}
