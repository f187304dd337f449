/*
 * Marks a source at column x, row y with the stream type it carries; Set fills all three, and
 * linkedPipe holds a pipe for it.
 */
using UnityEngine;

public class Source : MonoBehaviour
{
    public int x;
    public int y;
    public StreamType type;
    public PipeAbstract linkedPipe;

    public Source()
    {
    }

    public Source(int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    public void Set(int x, int y, StreamType type)
    {
        this.x = x;
        this.y = y;
        this.type = type;
    }
}
