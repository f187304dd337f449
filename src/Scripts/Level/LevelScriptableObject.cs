/*
 * Asset holding a list of LevelConfig entries, created from the Level/Configuration menu.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Data", menuName = "Level/Configuration", order = 1)]
public class LevelScriptableObject : ScriptableObject
{
    public List<LevelConfig> configList;
}
