/*
 * Holds a level's answer as a 5 by 5 grid of pipes indexed [x, y], each cell starting as a new
 * PipeTypeA. Add puts pipes into the grid. Set then makes an object on the board from the prefabs
 * for every cell whose pipe is not isNull, going through y and then x, and keeps them in pipeObjs,
 * which Show, Hide and InitLevel act on. Add must come before Set; Set appends, so a second call
 * makes the pipes again.
 */
using System.Collections.Generic;
using UnityEngine;

public class Solution
{
    public List<Point> sources;
    public int totalSource;

    public PipeAbstract[,] matrixPipe = new PipeAbstract[5, 5];

    public List<GameObject> sourceObjs;
    public List<PipeAbstract> pipeObjs = new List<PipeAbstract>();

    public Solution()
    {
        //Every cell starts with an empty pipe (isNull)
        for (int i = 0; i < 5; i++)
        {
            for (int j = 0; j < 5; j++)
            {
                matrixPipe[j, i] = new PipeTypeA();
            }
        }
    }

    public void Add(PipeAbstract pipe, int x, int y)
    {
        matrixPipe[x, y] = pipe;
    }

    public void Set(Transform board, List<GameObject> prefabs, List<GameObject> sourceObjs)
    {
        this.sourceObjs = sourceObjs;

        for (int i = 0; i < 5; i++)
        {
            for (int j = 0; j < 5; j++)
            {
                if (!matrixPipe[j, i].isNull)
                {
                    pipeObjs.Add(matrixPipe[j, i].Make(board, prefabs));
                }
            }
        }
    }

    public void InitLevel()
    {
        //The pipes of the solution come one by one, as hints
        Hide();
    }

    public void Show()
    {
        for (int i = 0; i < pipeObjs.Count; i++)
        {
            pipeObjs[i].Show();
        }
    }

    public void Hide()
    {
        for (int i = 0; i < pipeObjs.Count; i++)
        {
            pipeObjs[i].Hide();
        }
    }
}
