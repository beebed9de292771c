// Stand-in for Unity Standard Assets' GrayscaleEffect image effect: a component that is enabled and disabled.
using UnityEngine;

public class GrayscaleEffect : MonoBehaviour
{
}
