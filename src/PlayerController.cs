/*
 * A component with no members; the scene and the tests add it to mark the Player object.
 */
using UnityEngine;

namespace FennoTor.ZigZag
{
    public class PlayerController : MonoBehaviour
    {
    }
}
