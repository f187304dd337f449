/*
 * Grid cell that holds its coordinates, links to its four neighbours and a list of connected
 * cells. Connections are kept two-way: ConnectTo and DisconnectTo call the other cell's
 * IsConnectedBy and IsDisconnectedBy.
 */
using System.Collections.Generic;
using UnityEngine;

public class Point
{
    public int x;
    public int y;

    public Point upPoint;
    public Point belowPoint;
    public Point leftPoint;
    public Point rightPoint;

    public List<Point> connectedPoints;

    public int value;
    public int sourceID;

    public StreamType type;

    public List<int> steps = new List<int>();

    public Point(int x, int y)
    {
        this.x = x;
        this.y = y;

        connectedPoints = new List<Point>();
    }

    public Point GetRandomPoint()
    {
        // Integer RandomRange excludes its upper bound, so 1..4 picks up, below, right or left;
        // the loop keeps drawing until it lands on a neighbour that is set.
        int random = Random.RandomRange(1, 5);

        Point p = null;

        while (p == null)
        {
            if (random == 1)
            {
                p = upPoint;
            }
            else if (random == 2)
            {
                p = belowPoint;
            }
            else if (random == 3)
            {
                p = rightPoint;
            }
            else
            {
                p = leftPoint;
            }

            random = Random.RandomRange(1, 5);
        }

        return p;






    }


    /// <summary>
    /// Compares by coordinates only, so two different instances at the same cell count as equal.
    /// </summary>
    public bool CompareTo(Point p)
    {
        if(p.x == this.x && p.y == this.y)
        {
            return true;
        }

        return false;
    }









    /// <summary>
    /// Adds the link only when it does not exist yet, then has p record this cell in its own list
    /// so that both sides list each other.
    /// </summary>
    public void ConnectTo(Point p)
    {
        if (!IsConnectedTo(p))
        {
            connectedPoints.Add(p);
            p.IsConnectedBy(this);
        }
    }

    public bool IsConnectedTo(Point p)
    {
        return connectedPoints.Contains(p);
    }

    public void DisconnectTo(Point p)
    {
        connectedPoints.Remove(p);
        p.IsDisconnectedBy(this);
    }

    public void IsConnectedBy(Point p)
    {
        connectedPoints.Add(p);
    }

    public void IsDisconnectedBy(Point p)
    {
        connectedPoints.Remove(p);
    }

    public string toString()
    {
        return this.x + " " + this.y;
    }

}
