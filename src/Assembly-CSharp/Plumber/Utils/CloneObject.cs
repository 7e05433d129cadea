/*
 * Empty marker that IDragPipes uses to tell spawned drag copies from palette items.
 */
using UnityEngine;

namespace Plumber
{
    [DisallowMultipleComponent]
    public class CloneObject : MonoBehaviour
    {

    }
}
