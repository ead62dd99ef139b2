/*
 * Serializable shapes for JsonUtility. Game mirrors the fetched config JSON, and Level is one
 * entry of its Levels list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// GameManager matches L against level numbers, completes a level once its score passes S, and
/// moves on to the level whose L equals N.
/// </summary>
[Serializable]
public class Level
{
  [SerializeField]
  public int L;

  [SerializeField]
  public float S;

  [SerializeField]
  public int N;
}

[Serializable]
public class Game
{
  [SerializeField]
  public float InterstitialAdTime;

  [SerializeField]
  public string BundleName;

  [SerializeField]
  public float BombBoxWaitTime;

  [SerializeField]
  public float NewBoxWaitTime;

  [SerializeField]
  public List<Level> Levels;

  [SerializeField]
  public int BoxMerge1;

  [SerializeField]
  public int BoxMerge2;

  [SerializeField]
  public int BoxMerge3;

  [SerializeField]
  public int BoxMerge4;
}
