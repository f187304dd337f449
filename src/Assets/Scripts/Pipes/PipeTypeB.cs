/*
 * Pipe that opens up, left and right and is closed below. Each SetStream method for an open side
 * stores the neighbour object, and a source neighbour also gets this pipe as its linked pipe.
 * InitWater recolours the pipe and spreads the stream type through each open side other than the
 * caller, in the order up, left, right. When it reaches a source, it reports either a collision or
 * a match to the factory. Init must have built the colour table first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PipeTypeB : PipeAbstract
{
    /// <summary>
    /// Keeps Init to a single run, whether Start or an earlier caller reaches it first.
    /// </summary>
    private bool isInit = false;     


    public PipeTypeB()
    {
        
    }

    void Start()
    {
        Init();
    }

    public override void Init()
    {

        if (isInit == true)
        {
            return;
        }


        isInit = true;

        //Initial stream types
        streamTypeDictionary = new Dictionary<StreamType, Color>();
        // Colour table read by InitWater; any stream type missing here would throw there.
        streamTypeDictionary.Add(StreamType.Blue, ColorPalette.green);
        streamTypeDictionary.Add(StreamType.Red, ColorPalette.yellow);
        streamTypeDictionary.Add(StreamType.Green, ColorPalette.red);
        streamTypeDictionary.Add(StreamType.Yellow, ColorPalette.purple);
        streamTypeDictionary.Add(StreamType.White, ColorPalette.gray);


        //Disable connections
        canConnectDown = false;
        // Down stays closed, so SetStreamDown ignores links and InitWater never pushes downward.
        canConnectUp = true;

        canConnectRight = true;
        canConnectLeft = true;

    }

    public override void SetStreamLeft(GameObject o)
    {
        StreamType type = StreamType.White;

        //Check if streams are from source or another pipe
        if (o.CompareTag("Source"))
        {
            type = o.GetComponent<Source>().type;
            // The source also records this pipe as its linked pipe, so both ends know the link.
            o.GetComponent<Source>().linkedPipe = this;
        }
        else
        {
            type = o.GetComponentInParent<PipeAbstract>().GetStreamType();
        }

        leftLinkedPipe = o;
    }

    public override void SetStreamDown(GameObject o)
    {
    }

    /// <summary>
    /// Stores the object as upLinkedPipe, which gives InitWater a neighbour above to pass the
    /// stream to.
    /// </summary>
    public override void SetStreamUp(GameObject o)
    {
        StreamType type = StreamType.White;

        //Check if streams are from source or another pipe
        if (o.CompareTag("Source"))
        {
            type = o.GetComponent<Source>().type;
            o.GetComponent<Source>().linkedPipe = this;
        }
        else
        {
            type = o.GetComponentInParent<PipeAbstract>().GetStreamType();
        }

        upLinkedPipe = o;
    }

    public override void SetStreamRight(GameObject o)
    {
        StreamType type = StreamType.White;

        //Check if streams are from source or another pipe
        if (o.CompareTag("Source"))
        {
            type = o.GetComponent<Source>().type;
            o.GetComponent<Source>().linkedPipe = this;
        }
        else
        {
            type = o.GetComponentInParent<PipeAbstract>().GetStreamType();
        }

        rightLinkedPipe = o;

    }

    public override void InitWater(StreamType type, GameObject previousObj)
    {
        // Returns when the type is unchanged, which is also what ends the recursion when a stream
        // comes back around a loop of pipes.
        if (streamType == type)
        {
            return;
        }

        streamType = type; 

        //Change stream color of pipe using the streamType
        pipePanel.GetChild(0).GetComponent<Image>().color = streamTypeDictionary[type];








        //If a pipe/source is connected on this side and it is not the caller, pass the stream on to it
        if (canConnectUp && previousObj != upLinkedPipe)
        {
            // The up neighbour is tried both as a pipe and as a source; if it has both components,
            // the pipe branch wins.
            PipeAbstract p = null;
            try
            {
                // If no object is linked on this side, the call throws; the empty catch leaves p
                // null so the side is skipped.
                p = upLinkedPipe.GetComponent<PipeAbstract>();
            }
            catch
            {
            }

            Source source = null;
            try
            {
                source = upLinkedPipe.GetComponent<Source>();
            }
            catch
            {
            }


            if (p != null)
            {
                p.InitWater(type, this.gameObject);
            }
            else if (source != null)
            {
                // The source is compared with the type just set: Yellow reaching a Green source is
                // a collision, and Yellow reaching a Yellow source is added to the connected
                // streams.
                if (streamType != source.type)
                {
                    PipeFactory.Instance.PipeCollide(source);
                }
                else
                {
                    PipeFactory.Instance.AddToConnectedStreamList(type, source);
                }
            }

        }

        //If a pipe/source is connected on this side and it is not the caller, pass the stream on to it
        if (canConnectLeft && previousObj != leftLinkedPipe)
        {
            PipeAbstract p = null;
            try
            {
                p = leftLinkedPipe.GetComponent<PipeAbstract>();
            }
            catch
            {
            }

            Source source = null;
            try
            {
                source = leftLinkedPipe.GetComponent<Source>();
            }
            catch
            {
            }

            if (p != null)
            {
                p.InitWater(type, this.gameObject);
            }
            else if (source != null)
            {
                if (streamType != source.type)
                {
                    PipeFactory.Instance.PipeCollide(source);
                }
                else
                {
                    PipeFactory.Instance.AddToConnectedStreamList(type, source);
                }
            }

        }

        //If a pipe/source is connected on this side and it is not the caller, pass the stream on to it
        if (canConnectRight && previousObj != rightLinkedPipe)
        {
            PipeAbstract p = null;

            try
            {
                p = rightLinkedPipe.GetComponent<PipeAbstract>();
            }
            catch
            {
            }

            Source source = null;
            try
            {
                source = rightLinkedPipe.GetComponent<Source>();
            }
            catch
            {
            }


            if (p != null)
            {
                // Passes itself as previousObj so the next pipe does not send the stream straight
                // back here.
                p.InitWater(type, this.gameObject);
            }
            else if (source != null)
            {
                if (streamType != source.type)
                {               
                    PipeFactory.Instance.PipeCollide(source);
                }
                else
                {
                    PipeFactory.Instance.AddToConnectedStreamList(type, source);
                }
            }

        }
    }

}
