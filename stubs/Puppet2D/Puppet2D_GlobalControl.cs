// Stand-in for the Puppet2D asset's global control: only the flip flag that CharacterMove toggles.
using UnityEngine;

public class Puppet2D_GlobalControl : MonoBehaviour
{
    public bool flip;
}
