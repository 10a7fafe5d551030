/*
 * Gives a target object a fresh TweenAnimationConsole, destroying any existing one first, so
 * settings from an earlier console do not carry over.
 */
using UnityEngine;

public class TweenConsoleCreater : MonoBehaviour {
    
    //　渡したGameObjectに対して、イージング付き補間ができるコンポーネント

public TweenAnimationConsole Add(GameObject target)
{
    if(target.GetComponent<TweenAnimationConsole>()) Destroy(target.GetComponent<TweenAnimationConsole>());
    return target.AddComponent<TweenAnimationConsole>();
}
}
