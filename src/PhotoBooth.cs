/*
 * Renders one object into a 220x160 texture with a dedicated camera and puts the result on a UI
 * texture. Each request waits while _isBusy is set, so only one photo renders at a time, and the
 * object stays hidden while it waits. The object is moved under this component and onto the "Photo
 * Only" layer for the shot. Afterwards it is either destroyed or given back its old parent and
 * layer. CleanupImageGeneration restores the previously active render texture and releases the
 * temporary one.
 */
using System.Collections;
using UnityEngine;

public class PhotoBooth : MonoBehaviour
{
  private const string LAYER_NAME = "Photo Only";
  private const int _textureWidth = 220;
  private const int _textureHeight = 160;
  private int _photoLayer;
  public Camera _camera;

  private RenderTexture _previousTexture;
  private bool _isBusy;

  private void Awake()
  {
    _photoLayer = LayerMask.NameToLayer(LAYER_NAME);
    _camera.gameObject.SetActive(false);
  }

  private void Update()
  {

  }

  public void TakePhotoOfObject(Transform obj, UITexture tex, bool destroy)
  {
    StartCoroutine(TakePhoto(obj, tex, destroy));
  }

  private IEnumerator TakePhoto(Transform obj, UITexture tex, bool destroy)
  {
    obj.gameObject.SetActive(false);
    while (_isBusy)
    {
      yield return null;
    }
    _isBusy = true;
    obj.gameObject.SetActive(true);
    Transform oldParent = obj.parent;
    int origLayer = obj.gameObject.layer;
    // Passing true keeps the object's world position while it is reparented.
    obj.SetParent(transform, true);

    obj.gameObject.layer = _photoLayer;
    // Only direct children are moved to the photo layer, so deeper descendants keep their own
    // layer.
    for (int i = 0; i < obj.childCount; i++)
    {
      obj.GetChild(i).gameObject.layer = _photoLayer;
    }
    // Saved here so that cleanup can make it active again.
    _previousTexture = RenderTexture.active;
    RenderTexture rt = RenderTexture.GetTemporary(_textureWidth, _textureHeight, 24);
    rt.DiscardContents();
    _camera.targetTexture = rt;
    _camera.gameObject.SetActive(true);
    // ReadPixels copies from RenderTexture.active, so the temporary texture must be active before
    // reading.
    RenderTexture.active = rt;
    _camera.Render();
    Texture2D texture = new Texture2D(_textureWidth, _textureHeight);
    texture.ReadPixels(new Rect(0, 0, _textureWidth, _textureHeight), 0, 0);
    // Apply uploads the pixels that were read so the texture can be drawn.
    texture.Apply();
    CleanupImageGeneration();
    if (destroy)
    {
      obj.parent = null;
      Destroy(obj.gameObject);
    }
    else
    {
      obj.SetParent(oldParent, true);
      obj.gameObject.layer = origLayer;
      for (int i = 0; i < obj.childCount; i++)
      {
        obj.GetChild(i).gameObject.layer = origLayer;
      }
    }

    if (tex != null)
    {
      tex.mainTexture = texture;
    }
    else
    {
      // With no UI texture to receive the photo, the new texture is destroyed at once.
      Destroy(texture);
      _isBusy = false;
      yield break;
    }

    // This keeps _isBusy set until the end of the frame before the next waiting request may start.
    yield return new WaitForEndOfFrame();

    _isBusy = false;
  }

  private void CleanupImageGeneration()
  {
    if (RenderTexture.active == null)
    {
      return;
    }

    RenderTexture rt = RenderTexture.active;
    RenderTexture.active = _previousTexture;

    _camera.targetTexture = null;
    rt.DiscardContents();
    RenderTexture.ReleaseTemporary(rt);

    _camera.gameObject.SetActive(false);
  }
}
