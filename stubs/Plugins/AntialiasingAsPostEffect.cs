// Stand-in for the Standard Assets image effect AntialiasingAsPostEffect: a camera component that draws nothing.
using UnityEngine;

public class AntialiasingAsPostEffect : MonoBehaviour
{
}
