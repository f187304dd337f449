/*
 * Runs the 5x5 board. It spawns pipes from the inventory buttons, drags the selected pipe with the
 * mouse, snaps it to a cell on release and keeps matrixPipe in step with the board. SetSolution
 * fills the button counts and places a random set of solution pipes as static pipes. After a drop,
 * a rotation or level setup, Refresh clears source links, re-raycasts the placed pipes, feeds
 * water from linked sources and checks for a win. Instance is set in Start and used by the pipes
 * and buttons.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class PipeFactory : MonoBehaviour{
    /// <summary>
    /// Assigned in Start; calls made before then see null.
    /// </summary>
    public static PipeFactory Instance { get; set; }

    [SerializeField]
    private Canvas myCanvas;
    [SerializeField]
    private PipeButton[] buttonList;

    /// <summary>
    /// Filled in Start from pipePrefabs in TypeA..TypeE order, so pipePrefabs needs five entries,
    /// as does buttonList.
    /// </summary>
    Dictionary<PipeTypeEnum, GameObject> pipeDictionary = new Dictionary<PipeTypeEnum, GameObject>();
    /// <summary>
    /// Lets a discarded pipe refill the button of its own type.
    /// </summary>
    Dictionary<PipeTypeEnum, PipeButton> pipeButtonDictionary = new Dictionary<PipeTypeEnum, PipeButton>();

    // 5x5 matrix
    private GameObject[,] matrixPipe = new GameObject[5, 5];

    [SerializeField]
    private List<GameObject> pipePrefabs;
    [SerializeField]
    private Transform board;

    /// <summary>
    /// Sources found linked in the current Refresh. It is cleared at the start of each Refresh and
    /// compared with the source count in CheckSolution.
    /// </summary>
    private List<Source> connectedStreamList = new List<Source>();

    /// <summary>
    /// The pipe being dragged; Update acts only while this is set.
    /// </summary>
    private GameObject currentSelectedPipe;
    /// <summary>
    /// False while ToPosition slides a dropped pipe into its cell, which pauses drag and drop in
    /// Update until the pipe lands.
    /// </summary>
    private bool canSelect = true;

    private Solution solution;
    private Level levelInfo;

    /// <summary>
    /// Holds the first win so later Refresh calls don't start Win again.
    /// </summary>
    private bool isWon = false;

    private void Start() {
        Instance = this;
        pipeDictionary.Add(PipeTypeEnum.TypeA, pipePrefabs[0]);
        pipeDictionary.Add(PipeTypeEnum.TypeB, pipePrefabs[1]);
        pipeDictionary.Add(PipeTypeEnum.TypeC, pipePrefabs[2]);
        pipeDictionary.Add(PipeTypeEnum.TypeD, pipePrefabs[3]);
        pipeDictionary.Add(PipeTypeEnum.TypeE, pipePrefabs[4]);

        pipeButtonDictionary.Add(PipeTypeEnum.TypeA, buttonList[0]);
        pipeButtonDictionary.Add(PipeTypeEnum.TypeB, buttonList[1]);
        pipeButtonDictionary.Add(PipeTypeEnum.TypeC, buttonList[2]);
        pipeButtonDictionary.Add(PipeTypeEnum.TypeD, buttonList[3]);
        pipeButtonDictionary.Add(PipeTypeEnum.TypeE, buttonList[4]);
    }

    /// <summary>
    /// Counts the solution's pipes per type and gives each button its count. For example, three
    /// TypeA and one TypeE show 03, 00, 00, 00, 01.
    /// </summary>
    private void InitPipe(Solution solution, LevelConfig levelInfo) {
        int[] arr = { 0, 0, 0, 0, 0 };
        for(int i = 0; i < solution.pipeObjs.Count; i++) {
            PipeAbstract tmp = solution.pipeObjs[i];
            switch (tmp.GetType()) {
                case PipeTypeEnum.TypeA:
                    arr[0]++;
                    break;
                case PipeTypeEnum.TypeB:
                    arr[1]++;
                    break;
                case PipeTypeEnum.TypeC:
                    arr[2]++;
                    break;
                case PipeTypeEnum.TypeD:
                    arr[3]++;
                    break;
                case PipeTypeEnum.TypeE:
                    arr[4]++;
                    break;
            }
        }
        buttonList[0].SetUp(arr[0]);
        buttonList[1].SetUp(arr[1]);
        buttonList[2].SetUp(arr[2]);
        buttonList[3].SetUp(arr[3]);
        buttonList[4].SetUp(arr[4]);
    }

    /// <summary>
    /// Picks levelInfo.totalFixedPipe distinct random indices into the solution's pipes, retrying
    /// on repeats, and places a new static copy of each at its solution cell and rotation.
    /// totalFixedPipe must not exceed the pipe count, or the retry loop finds no free index.
    /// </summary>
    public void SetSolution(Solution solution, LevelConfig levelInfo) {
        this.solution = solution;
        InitPipe(solution, levelInfo);
        List<int> fixedPipesIndex = new List<int>();
        List<PipeAbstract> pipes = solution.pipeObjs;
        for (int i = 0; i < levelInfo.totalFixedPipe; i++) {
            int rd = -1;
            do {
                // The int overload excludes the upper bound, so rd runs from 0 to Count-1.
                rd = Random.RandomRange(0, pipes.Count);
            } while (fixedPipesIndex.Contains(rd));
            fixedPipesIndex.Add(rd);
            int x = pipes[rd].GetX();
            int y = pipes[rd].GetY();
            GameObject tmp = MakePipe(pipes[rd].GetType(), x, y, pipes[rd].GetCurrentRotation());
            tmp.active = true;
            matrixPipe[x, y] = tmp;

            //set static
            tmp.GetComponent<PipeAbstract>().SetStatic();
        }
        // Runs once the static pipes are in matrixPipe, so their links and source connections are
        // computed.
        Refresh();
    }

    /// <summary>
    /// x and y index matrixPipe directly and must be within 0..4.
    /// </summary>
    public bool IsPlaced(int x, int y) {
        if (matrixPipe[x, y] != null) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// A solution pipe can serve as a hint only while it is still inactive and its cell is empty.
    /// </summary>
    private bool CheckHint(PipeAbstract hint) {
        if (hint.gameObject.active)
            return false;
        int x = hint.GetX();
        int y = hint.GetY();
        if (matrixPipe[x, y] != null)
            return false;
        return true;
    }

    /// <summary>
    /// The first scan makes sure at least one usable hint exists, so the random retry loop below
    /// can end. When none exists it returns false and changes nothing.
    /// </summary>
    public bool UseHint() {
        List<PipeAbstract> pipes = solution.pipeObjs;
        bool canHint = false;
        for (int i = 0; i < pipes.Count; i++) {
            if (!pipes[i].gameObject.active && matrixPipe[pipes[i].GetX(), pipes[i].GetY()] == null) {
                canHint = true;
                break;
            }
        }
        if (canHint) {
            PipeAbstract hint = null;
            do {
                hint = pipes[Random.RandomRange(0, pipes.Count)];
            } while (!CheckHint(hint));
            ShowHint(hint);
        }
        return canHint;
    }

    /// <summary>
    /// The solution's own pipe object is shown in place. It is never put into matrixPipe, so
    /// Refresh, leak checks and Win leave it out.
    /// </summary>
    public void ShowHint(PipeAbstract pipe) {
        pipe.gameObject.active = true;
        pipe.UseAsHint();
        pipe.enabled = false;
        SoundManager.Instance.Play(5);
    }

    /// <summary>
    /// While a pipe is selected and no snap is running, holding the left button drags it and the
    /// release frame drops it.
    /// </summary>
    private void Update() {
        if (canSelect && currentSelectedPipe != null) {
            if (Input.GetMouseButton(0)) {
                OnMove();
            }else if (Input.GetMouseButtonUp(0)) {
                OnDeselect();
            }
        }
    }

    /// <summary>
    /// Maps the mouse into canvas space and back to world space, then moves the pipe at most 0.5
    /// world units per frame toward it, so fast drags trail the cursor.
    /// </summary>
    private void OnMove() {
        Vector2 pos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(myCanvas.transform as RectTransform, Input.mousePosition, myCanvas.worldCamera, out pos);
        Vector3 worldPoint = myCanvas.transform.TransformPoint(pos);
        currentSelectedPipe.transform.position = Vector3.MoveTowards(currentSelectedPipe.transform.position, worldPoint, 0.5f);
    }
    
    /// <summary>
    /// Slides the pipe 10 local units per frame to the cell centre, about 23 frames across one
    /// 228-unit cell. It then records the pipe in matrixPipe, refreshes and clears the selection.
    /// MoveTowards lands exactly on the target, so the equality test ends the loop.
    /// </summary>
    private IEnumerator ToPosition(int x, int y) {
        Transform cur = currentSelectedPipe.transform;
        Vector3 to = new Vector3(-456 + x * 228, 456 - y * 228);
        while (cur.localPosition != to) {
            cur.localPosition = Vector3.MoveTowards(cur.localPosition, to, 10f);
            yield return null;
        }
        canSelect = true;
        matrixPipe[x, y] = currentSelectedPipe;
        Refresh();
        currentSelectedPipe = null;
    }

    /// <summary>
    /// Order matters: source links are cleared first, then every placed pipe raycasts in row order
    /// (i is y, j is x). Only after that are linked sources collected and fed water, and the
    /// solution checked.
    /// </summary>
    public void Refresh() {
        connectedStreamList.Clear();
        //reset sources
        for (int i = 0; i < solution.sourceObjs.Count; i++) {
            Source tmp = solution.sourceObjs[i].GetComponent<Source>();
            if (tmp.linkedPipe != null) {
                tmp.linkedPipe = null;
            }
        }

        for (int i = 0; i < 5; i++) {
            for (int j = 0; j < 5; j++) {
                if (matrixPipe[j, i] != null) {
                    matrixPipe[j, i].GetComponent<PipeAbstract>().Raycast();
                }
            }
        }
        //Check solution
        for (int i = 0; i < solution.sourceObjs.Count; i++) {
            Source tmp = solution.sourceObjs[i].GetComponent<Source>();
            if (tmp.linkedPipe != null) {
                // Keeps a source from being counted twice.
                if (!connectedStreamList.Contains(tmp)) {
                    AddToConnectedStreamList(tmp.type, tmp);
                }
                tmp.linkedPipe.InitWater(tmp.type, tmp.gameObject);
            }
        }
        CheckSolution();
    }

    /// <summary>
    /// Waits one frame, then sends White from the source into its linked pipe.
    /// </summary>
    public void PipeCollide(Source source) {
        StartCoroutine(Drain(source));

    }

    private IEnumerator Drain(Source source) {
        yield return null;
        if(source.linkedPipe != null) {
            source.linkedPipe.InitWater(StreamType.White, source.gameObject);
        }
    }

    /// <summary>
    /// Stores only the source; type is not kept.
    /// </summary>
    public void AddToConnectedStreamList(StreamType type, Source source) {
        connectedStreamList.Add(source);
    }

    /// <summary>
    /// True if any placed pipe has an open side without a link.
    /// </summary>
    private bool CheckForLeak() {
        for (int i = 0; i < 5; i++) {
            for (int j = 0; j < 5; j++) {
                if (matrixPipe[j, i] != null) {
                    PipeAbstract tmp = matrixPipe[j, i].GetComponent<PipeAbstract>();
                    if(tmp!=null && tmp.CheckForLeak()) {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Ends the game first, then pops each placed pipe in row order 0.2 s apart, and shows the
    /// result one second after the last.
    /// </summary>
    private IEnumerator Win() {
        GameController.Instance.GameOver();
        yield return new WaitForSeconds(0.5f);
        for (int i = 0; i < 5; i++) {
            for (int j = 0; j < 5; j++) {
                if (matrixPipe[j, i] != null) {
                    PipeAbstract tmp = matrixPipe[j, i].GetComponent<PipeAbstract>();
                    tmp.PopUp();
                    yield return new WaitForSeconds(0.2f);
                }
            }
        }
        yield return new WaitForSeconds(1f);
        GameController.Instance.ShowResult("Win");
    }

    /// <summary>
    /// A win needs every source in connectedStreamList and no leaking pipe; stream colours are not
    /// compared here.
    /// </summary>
    private bool CheckSolution() {
        if (connectedStreamList.Count == solution.sourceObjs.Count && !CheckForLeak()) {
            if (!isWon) {
                isWon = true;
                StartCoroutine(Win());
            }
            return true;
        }
        return false;
    }

    //1. On Select Pipe
    public void OnSelect(PipeTypeEnum type) {
        // Spawns the pipe under the cursor and lets Fade select it.
        currentSelectedPipe = MakePipe(type);
        currentSelectedPipe.active = true;
        currentSelectedPipe.GetComponent<PipeAbstract>().Fade();
    }

    /// <summary>
    /// Clears the cell the pipe is leaving, found by inverting the grid formula, e.g. (0,228) gives
    /// x=2, y=1. A pipe outside the grid clears nothing.
    /// </summary>
    public void OnSelect(GameObject current) {
        currentSelectedPipe = current;
        float tmpX = (currentSelectedPipe.transform.localPosition.x + 456f) / 228f;
        float tmpY = (-currentSelectedPipe.transform.localPosition.y + 456f) / 228f;
        int x = Mathf.RoundToInt(tmpX);
        int y = Mathf.RoundToInt(tmpY);
        if (x < 0 || x > 4 || y < 0 || y > 4) return;
        matrixPipe[x, y] = null;
    }

    /// <summary>
    /// A drop outside the grid or onto a static pipe discards the dragged pipe and adds it back to
    /// its button. A drop onto a movable pipe discards that pipe instead, and the dragged one
    /// slides into the cell.
    /// </summary>
    public void OnDeselect() {
        float tmpX = (currentSelectedPipe.transform.localPosition.x + 456f) / 228f;
        float tmpY = (-currentSelectedPipe.transform.localPosition.y + 456f) / 228f;
        int x = Mathf.RoundToInt(tmpX);
        int y = Mathf.RoundToInt(tmpY);
        if(y >= 5 || x >= 5 || x < 0 || y < 0 || (matrixPipe[x, y] != null && matrixPipe[x, y].GetComponent<PipeAbstract>().IsStatic())) {
            DisposeCurrent();
        }
        else {
            if(matrixPipe[x, y] != null) {
                Dispose(matrixPipe[x, y]);
            }
            StartCoroutine(ToPosition(x, y));
            canSelect = false;
        }
    }

    /// <summary>
    /// Adds the pipe back to its button before the fade-out, then clears the selection.
    /// </summary>
    private void DisposeCurrent() {
        RefillPipeCollection(currentSelectedPipe.GetComponent<PipeAbstract>().GetType());
        currentSelectedPipe.GetComponent<PipeAbstract>().Dispose();
        currentSelectedPipe = null;
    }

    private void Dispose(GameObject o) {
        RefillPipeCollection(o.GetComponent<PipeAbstract>().GetType());
        o.GetComponent<PipeAbstract>().Dispose();
    }

    private void RefillPipeCollection(PipeTypeEnum type) {
        pipeButtonDictionary[type].Add();
    }

    /// <summary>
    /// Makes a loose pipe at the mouse for dragging; no cell is set here, because the drop works
    /// one out.
    /// </summary>
    public GameObject MakePipe(PipeTypeEnum type) {
        GameObject pipeToMake = Instantiate(pipeDictionary[type], board);
        pipeToMake.GetComponent<PipeAbstract>().InitRaycast();
        pipeToMake.transform.localScale = Vector2.one;
        Vector2 pos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(myCanvas.transform as RectTransform, Input.mousePosition, myCanvas.worldCamera, out pos);
        pipeToMake.transform.position = myCanvas.transform.TransformPoint(pos);
        return pipeToMake;
    }

    /// <summary>
    /// Makes a pipe already placed at cell (x,y) with r quarter turns through Set; SetSolution uses
    /// it for static pipes.
    /// </summary>
    public GameObject MakePipe(PipeTypeEnum type, int x, int y, int r) {
        GameObject pipeToMake = Instantiate(pipeDictionary[type], board);
        pipeToMake.GetComponent<PipeAbstract>().Set(x, y, r);
        pipeToMake.transform.localScale = Vector2.one;
        return pipeToMake;
    }
}
