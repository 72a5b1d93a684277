/*
 * Fills a list with 100 entries, each given a random colour, when it starts.
 */
using System.Collections.Generic;
using UnityEngine;

public class PooledDraggableList : MonoBehaviour
{
  public Transform _childPrefab;
  public int _childHeight;

  private List<DataObj> _data;
  public int _poolLimit = 10;

  void Start()
  {
    GenerateChildList(100);
    GenerateChildren();
  }

  // Update is called once per frame
  void Update()
  {

  }

  private void GenerateChildList(int count)
  {
    _data = new List<DataObj>();
    for (int i = 0; i < count; i++)
    {
      _data.Add(new DataObj(RandomColor()));
    }
  }

  private void GenerateChildren()
  {

  }

  private Color RandomColor()
  {
    // Each channel lies between 0 and 1, and the three-argument Color constructor leaves alpha at
    // 1.
    float r = Random.Range(0f, 1f);
    float g = Random.Range(0f, 1f);
    float b = Random.Range(0f, 1f);

    return new Color(r, g, b);
  }
}
