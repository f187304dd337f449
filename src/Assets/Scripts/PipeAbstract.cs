/*
 * Base behaviour for one pipe tile on the 5x5 board. It places itself by grid cell and
 * quarter-turn rotation, recolours its panel images, and turns pointer events into pick-up, drop
 * and tap-to-rotate. PipeFactory does the dragging; on release the tile works out its cell again
 * from its local position. Raycast finds links: it calls the abstract Init, clears the links,
 * casts a short 2D ray out of each open side and passes each hit to the matching abstract
 * SetStream method. CheckForLeak then reports an open side that has no linked object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The four pointer handlers drive selection (down), release and rotation (up) and hover tracking
/// (enter and exit), which is used to tell a tap from a drag.
/// </summary>
public abstract class PipeAbstract : MonoBehaviour, IPointerDownHandler, IPointerUpHandler,
    IPointerEnterHandler, IPointerExitHandler {
    /// <summary>
    /// Parent of the coloured pipe images. It is the part that rotates and scales, and its up and
    /// right axes set the ray directions, so turning it changes which world direction each
    /// connector faces.
    /// </summary>
    [SerializeField]
    protected Transform pipePanel;
    /// <summary>
    /// Its first child is the Image that fades in while selected, fades out on hint and dispose,
    /// and gets staticSprite from SetStatic.
    /// </summary>
    [SerializeField]
    protected Transform holder;
    /// <summary>
    /// Chooses the prefab Make clones and the button PipeFactory refills on disposal; Fade skips
    /// the rotate icon for TypeD and TypeE.
    /// </summary>
    [SerializeField]
    protected PipeTypeEnum type;

    //phương hướng hoặc hướng có thể kết nối (lắp ống, rãnh rãnh, ...)
    protected bool canConnectUp;
    protected bool canConnectDown;
    protected bool canConnectRight;
    protected bool canConnectLeft;
    /// <summary>
    /// Set only by SetStatic; a static pipe ignores pointer down and up, and PipeFactory discards
    /// any pipe dropped onto it.
    /// </summary>
    protected bool isStatic;

    //Ống được kết nối lần lượt ở phương hướng có thể kết nối
    protected GameObject upLinkedPipe;
    protected GameObject downLinkedPipe;
    protected GameObject leftLinkedPipe;
    protected GameObject rightLinkedPipe;

    /// <summary>
    /// Quarter turns applied by Set as -90 degrees each on the panel's z angle, e.g. 1 gives -90
    /// and 3 gives -270.
    /// </summary>
    protected int currentRotation;
    protected int x; //Vị trí của ống nước trong ma trận
    protected int y;

    /// <summary>
    /// Raycast looks up the White entry here to repaint the panel, so the map must hold that key
    /// before Raycast runs.
    /// </summary>
    protected Dictionary<StreamType, Color> streamTypeDictionary;

    [SerializeField]
    protected Sprite staticSprite;

    /// <summary>
    /// InitRaycast scales this per direction, so each ray starts half a world unit from the tile's
    /// centre on that side.
    /// </summary>
    private Vector3 offset = new Vector3(0.5f, 0.5f);
    private Vector2 up;
    private Vector2 down;
    private Vector2 right;
    private Vector2 left;

    // Offset
    private Vector3 offsetUp;
    private Vector3 offsetDown;
    private Vector3 offsetLeft;
    private Vector3 offsetRight;

    //State
    private bool isMoving;
    protected bool isRotating;
    /// <summary>
    /// OnPointerUp rotates only while this is true, so a release after the pointer has left the
    /// tile is not a tap.
    /// </summary>
    private bool isPointerEnter;
    private float timer;
    private bool isPointerUp;
    /// <summary>
    /// Raised for one frame by OnDeselected so a still-running OnSelected grow loop stops.
    /// </summary>
    private bool onDeselected;

    //Type
    [SerializeField]
    protected StreamType streamType = StreamType.White;
    [SerializeField]
    protected StreamType streamType2 = StreamType.White;

    public bool isNull = true;
    /// <summary>
    /// Cell recorded at a real pointer down. At -1 no press has been recorded, so the tap test in
    /// OnPointerUp cannot match any cell from 0 to 4.
    /// </summary>
    private int lastX = -1, lastY = -1;
    /// <summary>
    /// Blocks a second RotateAround while a 9-frame spin is still running.
    /// </summary>
    private bool canRotate = true;

    /// <summary>
    /// Called at the start of every Raycast, before the connector flags and streamTypeDictionary
    /// are read.
    /// </summary>
    public abstract void Init();

    #region Rotation

    /// <summary>
    /// Gets the object hit by the left ray. A hit tagged "Box" has already been lifted to its
    /// owning pipe's GameObject.
    /// </summary>
    public abstract void SetStreamLeft(GameObject o);

    public abstract void SetStreamDown(GameObject o);

    public abstract void SetStreamUp(GameObject o);

    public abstract void SetStreamRight(GameObject o);

    #endregion Rotation

    /// <summary>
    /// PipeFactory passes a source's stream type and that source's object. Drain passes White
    /// instead.
    /// </summary>
    public abstract void InitWater(StreamType type, GameObject previousObj);

    #region Make

    /// <summary>
    /// Clones the prefab for this pipe's type under parent and copies cell, rotation and colour
    /// onto it. prefabs needs at least five entries in TypeA..TypeE order, and the map is rebuilt
    /// on every call.
    /// </summary>
    public PipeAbstract Make(Transform parent, List<GameObject> prefabs) {
        Dictionary<PipeTypeEnum, GameObject> pipeDictionary = new Dictionary<PipeTypeEnum, GameObject>();
        pipeDictionary.Add(PipeTypeEnum.TypeA, prefabs[0]); //0
        pipeDictionary.Add(PipeTypeEnum.TypeB, prefabs[1]); //1
        pipeDictionary.Add(PipeTypeEnum.TypeC, prefabs[2]); //2
        pipeDictionary.Add(PipeTypeEnum.TypeD, prefabs[3]); //3
        pipeDictionary.Add(PipeTypeEnum.TypeE, prefabs[4]); //4

        GameObject pipeToMake = Instantiate(pipeDictionary[type], parent);

        PipeAbstract pipeComponent = pipeToMake.GetComponent<PipeAbstract>();
        pipeComponent.Set(x, y, currentRotation);
        pipeComponent.SetColor(streamType);
        return pipeComponent;
    }

    /// <summary>
    /// Turns the pipe into a ghost: panel images fade to 40% alpha over 1.5 s, the holder image
    /// fades out, and the panel's BoxCollider2Ds are disabled so other pipes' rays no longer hit
    /// it.
    /// </summary>
    public void UseAsHint() {
        for (int i = 0; i < pipePanel.childCount; i++) {
            pipePanel.GetChild(i).GetComponent<Image>().CrossFadeAlpha(0.4f, 1.5f, true);
        }
        holder.GetChild(0).GetComponent<Image>().CrossFadeAlpha(0f, 1.5f, true);
        BoxCollider2D[] boxes = pipePanel.GetComponents<BoxCollider2D>();
        for (int i = 0; i < boxes.Length; i++) {
            boxes[i].enabled = false;
        }
    }

    /// <summary>
    /// Used on a freshly made pipe: it selects itself as if pressed, flashes in, waits for the
    /// mouse release, then releases itself.
    /// </summary>
    public void Fade() {
        StartCoroutine(IEFade());
    }

    private IEnumerator IEFade() {
        // A null event takes the branch that only starts the grow animation. lastX and lastY stay
        // unrecorded and Move is not called, because PipeFactory.OnSelect has already made this
        // the current pipe.
        OnPointerDown(null);
        // Alpha drops to zero at once and, one frame later, returns to full over 0.15 s, so the
        // new pipe flashes in.
        for (int i = 0; i < pipePanel.childCount; i++) {
            pipePanel.GetChild(i).GetComponent<Image>().CrossFadeAlpha(0, 0, true);
        }
        holder.GetChild(0).GetComponent<Image>().CrossFadeAlpha(0, 0, true);
        yield return null;
        for (int i = 0; i < pipePanel.childCount; i++) {
            pipePanel.GetChild(i).GetComponent<Image>().CrossFadeAlpha(1f, 0.15f, true);
        }
        holder.GetChild(0).GetComponent<Image>().CrossFadeAlpha(1f, 0.15f, true);
        // Polls the left mouse button each frame until the frame it is released.
        while (!Input.GetMouseButtonUp(0)) {
            yield return null;
        }
        if (type != PipeTypeEnum.TypeD && type != PipeTypeEnum.TypeE)
            RotateIconCtr.Instance.Show(transform.localPosition);
        // On a newly made pipe lastX and lastY are still -1, so the tap test in OnPointerUp fails
        // and dropping it does not rotate it.
        OnPointerUp(null);
    }

    #endregion Make

    /// <summary>
    /// Takes the four ray directions from the panel's current world axes, so it has to run again
    /// after any rotation; Raycast does this each time.
    /// </summary>
    public void InitRaycast() {
        up = pipePanel.up;
        down = up * -1f;
        right = pipePanel.right;
        left = right * -1f;

        offsetUp = offset;
        offsetDown = offset;
        offsetLeft = offset;
        offsetRight = offset;

        // Vector3.Scale multiplies component by component: (0.5,0.5,0) scaled by up (0,1) gives
        // (0,0.5,0), and scaled by left (-1,0) gives (-0.5,0,0).
        offsetUp.Scale(up);
        offsetDown.Scale(down);
        offsetLeft.Scale(left);
        offsetRight.Scale(right);
    }

    #region SetTransform

    public void SetType(PipeTypeEnum type) {
        this.type = type;
    }

    /// <summary>
    /// Grid cells are 228 local units apart with cell (0,0) at (-456,456), and y grows downward.
    /// For example, x=2, y=1 lands at (0,228). OnDeselected and PipeFactory use the inverse of this
    /// formula.
    /// </summary>
    public void Set(int x, int y, int rotation) {
        currentRotation = rotation;
        this.x = x;
        this.y = y;

        transform.localScale = Vector2.one;
        transform.localPosition = new Vector3(-456 + x * 228, 456 - y * 228);
        pipePanel.transform.localEulerAngles = new Vector3(0, 0, -90 * rotation);
    }

    /// <summary>
    /// type must be Blue, Red, Green or Yellow, the only keys in this map. Every panel image takes
    /// the mapped palette colour.
    /// </summary>
    public void SetColor(StreamType type) {
        streamType = type;
        Dictionary<StreamType, Color> tmp = new Dictionary<StreamType, Color>();
        tmp.Add(StreamType.Blue, ColorPalette.green);
        tmp.Add(StreamType.Red, ColorPalette.yellow);
        tmp.Add(StreamType.Green, ColorPalette.red);
        tmp.Add(StreamType.Yellow, ColorPalette.purple);
        for (int i = 0; i < pipePanel.childCount; i++) {
            pipePanel.GetChild(i).GetComponent<Image>().color = tmp[streamType];
        }
    }

    /// <summary>
    /// Records cell and rotation only; unlike Set, it neither moves the transform nor turns the
    /// panel.
    /// </summary>
    public void SetUp(int x, int y, int rotation) {
        currentRotation = rotation;
        this.x = x;
        this.y = y;
    }

    #endregion SetTransform

    #region GetPipePosition

    public int GetX() {
        return x;
    }

    public int GetY() {
        return y;
    }

    #endregion GetPipePosition

    public int GetCurrentRotation() {
        return currentRotation;
    }

    /// <summary>
    /// Hides object.GetType(), so on a PipeAbstract reference this returns the pipe kind rather
    /// than the runtime System.Type.
    /// </summary>
    public PipeTypeEnum GetType() {
        return type;
    }

    #region TypeGetSet

    public StreamType GetStreamType() {
        return streamType;
    }

    #endregion TypeGetSet

    #region ActiveObject

    public void Show() {
        this.gameObject.active = true;
    }

    public void Hide() {
        this.gameObject.active = false;
    }

    #endregion ActiveObject

    /// <summary>
    /// Changes only the stored stream; unlike SetColor, it recolours no image.
    /// </summary>
    public void SetPipeColor(StreamType type) {
        streamType = type;
    }

    /// <summary>
    /// Marks a pre-placed pipe: its holder image gets staticSprite and pointer events are ignored
    /// from then on.
    /// </summary>
    public void SetStatic() {
        holder.GetChild(0).GetComponent<Image>().sprite = staticSprite;
        isStatic = true;
    }

    public bool IsStatic() {
        return isStatic;
    }

    #region Raycast

    /// <summary>
    /// Rebuilds this pipe's links from scratch. Links and both stream types are reset and the panel
    /// is painted with the White colour. Then a 0.2-unit ray is cast from each open side and the
    /// hit goes to the matching SetStream method. PipeFactory.Refresh calls this for every placed
    /// pipe.
    /// </summary>
    public void Raycast() {
        Init();
        InitRaycast();
        upLinkedPipe = null;
        downLinkedPipe = null;
        leftLinkedPipe = null;
        rightLinkedPipe = null;

        streamType = StreamType.White;
        streamType2 = StreamType.White;
        for (int i = 0; i < pipePanel.childCount; i++) {
            pipePanel.GetChild(i).GetComponent<Image>().color = streamTypeDictionary[streamType];
        }
        if (ConnectorUp()) {
            // Physics2D.Raycast returns the first collider on the ray; on a miss the side stays
            // unlinked, which CheckForLeak reports.
            RaycastHit2D hitUp = Physics2D.Raycast(transform.position + offsetUp, up, 0.2f);
            if (hitUp) {
                GameObject tmp = hitUp.collider.gameObject;
                // A collider tagged "Box" is replaced by the GameObject of the PipeAbstract above
                // it, so SetStreamUp gets the pipe rather than its child collider. Any other hit
                // is passed unchanged. The other three sides do the same.
                if(tmp.tag == "Box") {
                    tmp = tmp.GetComponentInParent<PipeAbstract>().gameObject;
                }
                SetStreamUp(tmp);
            }
        }
        if (ConnectorDown()) {
            RaycastHit2D hitDown = Physics2D.Raycast(transform.position + offsetDown, down, 0.2f);
            if (hitDown) {
                GameObject tmp = hitDown.collider.gameObject;
                if (tmp.tag == "Box") {
                    tmp = tmp.GetComponentInParent<PipeAbstract>().gameObject;
                }
                SetStreamDown(tmp);
            }
        }
        if (ConnectorLeft()) {
            RaycastHit2D hitLeft = Physics2D.Raycast(transform.position + offsetLeft, left, 0.2f);
            if (hitLeft) {
                GameObject tmp = hitLeft.collider.gameObject;
                if (tmp.tag == "Box") {
                    tmp = tmp.GetComponentInParent<PipeAbstract>().gameObject;
                }
                SetStreamLeft(tmp);
            }
        }
        if (ConnectorRight()) {
            RaycastHit2D hitRight = Physics2D.Raycast(transform.position + offsetRight, right, 0.2f);
            if (hitRight) {
                GameObject tmp = hitRight.collider.gameObject;
                if (tmp.tag == "Box") {
                    tmp = tmp.GetComponentInParent<PipeAbstract>().gameObject;
                }
                SetStreamRight(tmp);
            }
        }
    }

    /// <summary>
    /// Unlike Raycast, paints with plain Color.white rather than the dictionary colour, and leaves
    /// streamType2 and the links as they are.
    /// </summary>
    public void ResetStream() {
        streamType = StreamType.White;
        for (int i = 0; i < pipePanel.childCount; i++) {
            pipePanel.GetChild(i).GetComponent<Image>().color = Color.white;
        }
    }

    #endregion Raycast

    #region CanConnect?

    public bool ConnectorDown() {
        return canConnectDown;
    }

    public bool ConnectorLeft() {
        return canConnectLeft;
    }

    public bool ConnectorRight() {
        return canConnectRight;
    }

    public bool ConnectorUp() {
        return canConnectUp;
    }

    #endregion CanConnect?

    /// <summary>
    /// Fades every image out over 0.3 s and destroys the object after the same delay. PipeFactory
    /// refills the button count before calling this.
    /// </summary>
    public void Dispose() {
        holder.GetChild(0).GetComponent<Image>().CrossFadeAlpha(0f, 0.3f, true);
        for (int i = 0; i < pipePanel.childCount; i++) {
            pipePanel.GetChild(i).GetComponent<Image>().CrossFadeAlpha(0f, 0.3f, true);
        }
        Destroy(gameObject, 0.3f);
    }

    /// <summary>
    /// For a real press: PipeFactory takes this object as the dragged pipe and clears its grid
    /// cell, then the grow animation starts.
    /// </summary>
    public void Move() {
        isMoving = true;
        PipeFactory.Instance.OnSelect(this.gameObject);
        StartCoroutine(OnSelected());
    }

    public void PopUp() {
        StartCoroutine(Pop());
    }

    /// <summary>
    /// The panel grows 0.015 per frame until its x scale reaches 1.25 (about 17 frames from 1.0).
    /// It then snaps to 1.2, shrinks 0.01 per frame to 1 or below (about 20 frames), and is set to
    /// exactly one.
    /// </summary>
    private IEnumerator Pop() {
        // Last sibling draws this tile above the others.
        transform.SetAsLastSibling();
        Vector3 delta = new Vector3(0.015f, 0.015f);
        while(pipePanel.localScale.x < 1.25f) {
            pipePanel.localScale += delta;
            yield return null;
        }
        pipePanel.localScale = new Vector3(1.2f, 1.2f);
        delta = new Vector3(0.01f, 0.01f);
        while (pipePanel.localScale.x > 1f) {
            pipePanel.localScale -= delta;
            yield return null;
        }
        pipePanel.localScale = Vector3.one;
    }

    /// <summary>
    /// Returns true at the first open connector whose link is null. It reads the links left by the
    /// last Raycast.
    /// </summary>
    public bool CheckForLeak() {
        if(canConnectDown && downLinkedPipe == null) {
            return true;
        }
        if (canConnectLeft && leftLinkedPipe == null) {
            return true;
        }
        if (canConnectRight && rightLinkedPipe == null) {
            return true;
        }
        if (canConnectUp && upLinkedPipe == null) {
            return true;
        }
        return false;
    }

    #region HandlePointerEvent

    /// <summary>
    /// Fade passes a null eventData. A real press records the starting cell for the tap test and
    /// goes through Move.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData) {
        if (isStatic) return;
        SoundManager.Instance.Play(8);
        if (eventData == null) {
            isMoving = true;
            StartCoroutine(OnSelected());
        }
        else {
            lastX = x;
            lastY = y;
            Debug.Log("DOWN: current" + x + " " + y);
            Move();
        }
    }

    /// <summary>
    /// Holder and panel grow 0.05 per frame until the holder's x scale passes about 1.3167 (7
    /// frames from 1, ending at 1.35). The loop stops early if OnDeselected raises its flag.
    /// </summary>
    private IEnumerator OnSelected() {
        transform.SetAsLastSibling();
        Vector3 delta = new Vector3(0.05f, 0.05f);
        holder.GetChild(0).GetComponent<Image>().CrossFadeAlpha(1f, 0.25f, true);
        while (holder.localScale.x < 1.316729f) {
            holder.localScale += delta;
            pipePanel.localScale += delta;
            if (onDeselected) break;
            yield return null;
        }
    }

    /// <summary>
    /// Works out the cell by inverting Set's formula. For example, localPosition (230,-220) gives
    /// x=round(686/228)=3 and y=round(676/228)=3. Both scales are then reset and the holder fades
    /// out.
    /// </summary>
    private IEnumerator OnDeselected() {
        onDeselected = true;
        x = Mathf.RoundToInt((transform.localPosition.x + 456f) / 228f);
        y = Mathf.RoundToInt((-transform.localPosition.y + 456f) / 228f);
        pipePanel.localScale = Vector3.one;
        holder.localScale = Vector3.one;
        holder.GetChild(0).GetComponent<Image>().CrossFadeAlpha(0, 0.5f, true);
        yield return null;
        onDeselected = false;
    }

    /// <summary>
    /// StartCoroutine runs OnDeselected up to its first yield at once, so x and y already hold the
    /// drop cell when compared here. A tap is a release in the starting cell with the pointer still
    /// over the tile.
    /// </summary>
    public void OnPointerUp(PointerEventData eventData) {
        if (isStatic) return;
        if (isMoving) {
            StartCoroutine(OnDeselected());
        }
        Debug.Log("UP: last "+lastX +" "+lastY);
        if (lastX == x && lastY == y && isPointerEnter) {
            isRotating = true;
            timer = 0;
            Rotate();
        }
    }
    
    /// <summary>
    /// Calls made while a spin is running are dropped by canRotate.
    /// </summary>
    public virtual void Rotate() {
        if(canRotate)
            StartCoroutine(RotateAround());
    }

    /// <summary>
    /// Adds 10 degrees to the panel's z angle on each of 9 frames, +90 in total.
    /// PipeFactory.Refresh then recomputes every link with the new orientation.
    /// </summary>
    private IEnumerator RotateAround() {
        canRotate = false;
        float vel = 10f;
        float step = 9;
        while (step > 0) {
            pipePanel.localEulerAngles += new Vector3(0, 0, vel);
            step--;
            yield return null;
        }
        PipeFactory.Instance.Refresh();
        canRotate = true;
        isRotating = false;
    }

    public void OnPointerEnter(PointerEventData eventData) {
        isPointerEnter = true;
    }

    #endregion HandlePointerEvent

    public void OnPointerExit(PointerEventData eventData) {
        isPointerEnter = false;
    }
}
