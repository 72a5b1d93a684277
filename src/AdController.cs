using System.Collections;
using UnityEngine;

public class AdController : MonoBehaviour
{
  public UISprite _bar;
  public UITexture _texture;

  private string _url;

  public float _slideFromY = -1;
  public float _slideFromDuration = 0.5f;
  public float _slideToY = -1;
  public float _slideToDuration = 0.5f;

  private void Start()
  {
    UIEventListener.Get(_bar.gameObject).onClick += CloseWindow;
    UIEventListener.Get(_texture.gameObject).onClick += ShowAd;

    // iTween MoveFrom animates from the given Y back to the window's current position, so it
    // slides into place.
    Hashtable args = new Hashtable();
    args.Add("Y", _slideFromY);
    args.Add("time", _slideFromDuration);

    iTween.MoveFrom(gameObject, args);
  }

  private void CloseWindow(GameObject go)
  {
    transform.parent = null;

    Hashtable args = new Hashtable();
    args.Add("Y", _slideToY);
    args.Add("time", _slideToDuration);
    // When the move ends, iTween calls onSlideComplete by name on this object, which destroys the
    // window.
    args.Add("onComplete", "onSlideComplete");
    args.Add("onCompleteTarget", gameObject);

    iTween.MoveTo(gameObject, args);
  }

  private void ShowAd(GameObject go)
  {
    Application.OpenURL(_url);
    CloseWindow(go);
  }

  private void onSlideComplete()
  {
    Destroy(gameObject);
  }

  public void LoadAd(string path, string url)
  {
    _url = url;
    StartCoroutine(LoadTexture(path));
  }

  private IEnumerator LoadTexture(string path)
  {
    // Resources.Load gives null when no asset exists at the path, and the path is then treated as
    // a URL to download.
    Texture2D tex = Resources.Load(path) as Texture2D;
    if (tex == null)
    {
      WWW www = new WWW(path);
      yield return www;
      _texture.mainTexture = www.texture;
      _texture.MakePixelPerfect();
    }
    else
    {
      _texture.mainTexture = tex;
      _texture.MakePixelPerfect();
      yield break;
    }
  }
}
