/*
 * Holds the jail menu's button for getting out of jail.
 */
using UnityEngine;

namespace Turnbased.Game
{
    public class JailMenu : MonoBehaviour
    {
        [SerializeField] public GameObject getOutButton;
    }
}
