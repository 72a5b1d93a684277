/*
 * On every late update, sets this camera's viewport to the screen area between two world-space
 * markers as seen by the source camera, and scales its orthographic size by that area's height.
 */
using UnityEngine;

[ExecuteInEditMode, RequireComponent(typeof(Camera)), AddComponentMenu("NGUI/UI/Viewport Camera")]
public class UIViewport : MonoBehaviour
{
  public Camera sourceCamera;
  public Transform topLeft;
  public Transform bottomRight;
  public float fullSize = 1f;
  private Camera mCam;

  private void Start()
  {
    this.mCam = this.camera;
    if (this.sourceCamera == null)
    {
      // With no camera assigned, the main camera is used.
      this.sourceCamera = UnityEngine.Camera.main;
    }
  }

  private void LateUpdate()
  {
    if (this.topLeft != null && this.bottomRight != null)
    {
      Vector3 topLeftOnScreen = this.sourceCamera.WorldToScreenPoint(this.topLeft.position);
      Vector3 bottomRightOnScreen = this.sourceCamera.WorldToScreenPoint(this.bottomRight.position);
      // Screen y grows upward, so the bottom edge comes from bottomRight. For example, on a
      // 1000x500 screen with topLeft at (100,400) and bottomRight at (300,100), the rect is x 0.1,
      // y 0.2, width 0.2, height 0.6.
      Rect rect = new Rect(topLeftOnScreen.x / Screen.width, bottomRightOnScreen.y / Screen.height, (bottomRightOnScreen.x - topLeftOnScreen.x) / Screen.width, (topLeftOnScreen.y - bottomRightOnScreen.y) / Screen.height);
      // With fullSize 1 and a height of 0.6, the size becomes 0.6.
      float orthographicSize = this.fullSize * rect.height;
      if (rect != this.mCam.rect)
      {
        this.mCam.rect = rect;
      }
      if (this.mCam.orthographicSize != orthographicSize)
      {
        this.mCam.orthographicSize = orthographicSize;
      }
    }
  }
}
