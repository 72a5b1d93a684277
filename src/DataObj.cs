/// <summary>
/// Holds a single colour value for one list entry.
/// </summary>
public class DataObj
{
  public UnityEngine.Color color;

  public DataObj(UnityEngine.Color c)
  {
    color = c;
  }
}
