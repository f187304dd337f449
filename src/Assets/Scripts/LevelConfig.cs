/*
 * Serializable generator settings for a group of levels, passed to LevelGenerator.Prepare;
 * ToString joins all six values with spaces.
 */
using UnityEngine;

[System.Serializable]
public class LevelConfig {

    public int totalSource;
    public int totalPoint;
    public int maxTurn;
    public int maxStep;
    public int maxIntersection;
    public int totalFixedPipe;

    public string ToString()
    {
        return totalSource + " " + totalPoint + " " + maxTurn + " " + maxStep + " " + maxIntersection + " " + totalFixedPipe;
    }


}
