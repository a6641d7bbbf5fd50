using UnityEngine;

// On each wall brick: a brick with isEnableDizzy stuns the monster that breaks it.
public class drawDenfenseWallController : MonoBehaviour
{
    public bool isEnableDizzy = true;
}
