/*
 * A MonoBehaviour whose Start and Update do nothing.
 */
namespace Plumber
{
    using UnityEngine;

    public class PipeSign : MonoBehaviour
    {
        void Start()
        {

        }

        void Update()
        {

        }
    }
}
