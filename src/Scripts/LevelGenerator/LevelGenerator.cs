/*
 * Builds a random 5x5 pipe puzzle. For each color, MakeLevel picks border entry cells, GenerateMap
 * grows random walks from them until each walk meets another, and InitSolution turns the walked
 * cells into pipe pieces by their connections. Merge overlays each new color onto the pieces
 * gathered so far and lets only perpendicular straight pipes share a cell as a crossing. Generate
 * runs as a coroutine: it yields between colors and restarts from the first color when one cannot
 * be placed. The finished Solution gets source objects drawn outside the board, is appended to
 * listSolution and goes out through InitLevel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelGenerator : MonoBehaviour
{
    [SerializeField] private Transform board;
    [SerializeField] private GameObject block;
    [SerializeField] private GameObject source;
    [SerializeField] private List<GameObject> prefabs;
    /// <summary>
    /// Display color for each stream type, filled in Start; the pairs are exactly as written, so
    /// for example Blue streams are shown with ColorPalette.green.
    /// </summary>
    private Dictionary<StreamType, Color> streamTypeDictionary;
    public static LevelGenerator Instance { get; set; }
    private List<PipeAbstract> pipeList = new List<PipeAbstract>();
    private GameObject[,] matrixObj = new GameObject[5, 5];
    private List<Solution> listSolution = new List<Solution>();
    /// <summary>
    /// Call counter for NextMap; its parity decides whether the first solution is hidden or shown.
    /// </summary>
    private int count;

    /// <summary>
    /// Minimum Euclidean distance between entry cells of one color; Generate resets it for each
    /// puzzle from the total point count.
    /// </summary>
    private int minDistanceDelta = 1;


    /// <summary>
    /// Instance and the color table exist only after Start has run, so Prepare must not be reached
    /// through Instance before then.
    /// </summary>
    private void Start()
    {
        
        Instance = this;
        streamTypeDictionary = new Dictionary<StreamType, Color>();
        streamTypeDictionary.Add(StreamType.Blue, ColorPalette.green);
        streamTypeDictionary.Add(StreamType.Red, ColorPalette.yellow);
        streamTypeDictionary.Add(StreamType.Green, ColorPalette.red);
        streamTypeDictionary.Add(StreamType.Yellow, ColorPalette.purple);
    }

    /// <summary>
    /// The puzzle is built over several frames. PipeFactory and GameController receive it only when
    /// the coroutine ends, not when Prepare returns.
    /// </summary>
    public void Prepare(int totalSource, int totalPoint, int maxTurn, int maxStep, int maxIntersection, int totalFixedPipe, LevelConfig levelInfo)
    {
        StartCoroutine(Generate(totalSource, totalPoint, maxTurn, maxStep, maxIntersection, totalFixedPipe,levelInfo));     
    }

    private void InitLevel(LevelConfig levelInfo)
    {
        // Takes the most recently added solution, which Generate appends just before calling here;
        // the solution's own InitLevel runs before it is handed to PipeFactory and the tutorial.
        Solution solution = listSolution[listSolution.Count - 1];
        solution.InitLevel();
        Debug.Log((solution == null) +" NULL "+ listSolution.Count);
        PipeFactory.Instance.SetSolution(solution, levelInfo);
        GameController.Instance.InitTutorial(solution);
    }

    private IEnumerator Generate(int totalSource, int totalPoint, int maxTurn, int maxStep, int maxIntersection, int totalFixedPipe, LevelConfig levelInfo)
    {
        List<Point> allSources = new List<Point>();
        int totalColor = totalSource;
        StreamType[] type = { StreamType.Blue, StreamType.Red, StreamType.Green, StreamType.Yellow };
        Solution finalSolution = new Solution();
       
        Solution tempSolution = null;

        // Color i uses type[i] and maxAttempt[i], the second being how many passing maps MakeLevel
        // collects. These arrays and totalPointForSources hold four entries, so totalSource can be
        // at most 4.
        int[] maxAttempt = { 20, 20, 15, 1 };

        var totalPointForSources = new int[4];
        float sourceLeft = totalSource;
        float pointLeft = totalPoint;

        // Splits the points as evenly as rounding allows. Example: 8 points over 3 sources gives
        // 8/3 rounded to 3, then 5/2 = 2.5, which RoundToInt rounds to the even 2, then 3.
        for (int i = 0; i < totalSource; i++)
        {
            totalPointForSources[i] = Mathf.RoundToInt(pointLeft / sourceLeft);
            pointLeft = pointLeft - totalPointForSources[i];
            sourceLeft--;
            Debug.Log("TO: "+totalPointForSources[i]);
        }

        // Fewer points allow a wider spacing: 2 points need distance 4, 3 need 3, 4 or 6 need 2,
        // and any other count needs 1.
        minDistanceDelta = 1;
        if (totalPoint == 2) minDistanceDelta = 4;
        else if (totalPoint == 3) minDistanceDelta = 3;
        else if (totalPoint == 4) minDistanceDelta = 2;
        else if (totalPoint == 6) minDistanceDelta = 2;

        Debug.Log(minDistanceDelta);

        yield return null;
        for (int i = 0; i < totalColor; i++)
        {
            int attempt = 0;
            Map map;
            // Retries this color up to 20 times. Each try picks new entry cells and paths, and the
            // loop ends once Merge accepts the result or MakeLevel finds no map at all.
            do
            {
                attempt++;
                map = MakeLevel(totalPointForSources[i], maxTurn, maxStep, maxIntersection, type[i], allSources, maxAttempt[i]);
                if (map == null) break;
                map.solution = InitSolution(map);
                tempSolution = Merge(finalSolution, map.solution, maxIntersection);
            } while (tempSolution == null && attempt < 20);

            // No map for this color, so every color placed so far is dropped and the search
            // restarts at color 0 (i = -1 becomes 0 after the loop increment).
            if (map == null)
            {
                allSources = new List<Point>();
                finalSolution = new Solution();
                tempSolution = null;
                i = -1;
                yield return null;
            }
            else
            {
                // Reaching the 20th try also restarts from color 0; this test looks only at the
                // counter.
                if (attempt >= 20)
                {
                    allSources = new List<Point>();
                    finalSolution = new Solution();
                    tempSolution = null;
                    i = -1;
                }
                else
                {
                    // Accepted: the merged grid becomes the base for the next color, and this
                    // color's entries are recorded so later colors cannot start on the same cells.
                    finalSolution = tempSolution;
                    allSources.AddRange(map.sourcePoints);
                }

                yield return null;
            }
        }
        finalSolution.sources = allSources;
        List<Point> sources = finalSolution.sources;
        List<GameObject> sourceObj = new List<GameObject>();
        // Each entry cell gets a Source one cell outside the board on its border side. The sides
        // are tested in the same order as in GenerateMap (top, left, bottom, right), so a corner
        // such as (0,0) opens upward in both places. GetPoint only yields border cells, so one
        // branch always matches.
        for (int i = 0; i < sources.Count; i++)
        {
            Source source1 = null;
            int indexX = 1;
            int indexY = 1;
            if (sources[i].y == 0)
            {
                source1 = new Source(sources[i].x, sources[i].y - 1);
                indexX = 0;
                indexY = -1;

            }
            else if (sources[i].x == 0)
            {
                source1 = new Source(sources[i].x - 1, sources[i].y);
                indexX = 1;
                indexY = 0;
            }
            else if (sources[i].y == 4)
            {
                source1 = new Source(sources[i].x, sources[i].y + 1);
                indexX = 0;
                indexY = 1;
            }
            else if (sources[i].x == 4)
            {
                source1 = new Source(sources[i].x + 1, sources[i].y);
                indexX = -1;
                indexY = 0;
            }
            source1.type = sources[i].type;


            GameObject obj = Instantiate(source, board);
            obj.GetComponent<Source>().Set(source1.x, source1.y, source1.type);
            obj.transform.localScale = Vector2.one;
            // Cells are 230 units apart, with (0,0) at (-460, 460) and y growing downward, and the
            // index offset pulls the source 75 units back toward the board. Example: entry (2,0)
            // gives a source at (2,-1), placed at (0, 460 + 230 - 75) = (0, 615).
            obj.transform.localPosition = new Vector3((-460 + source1.x * 230 + indexX * 75), (460 - source1.y * 230 + indexY * 75));
            obj.GetComponent<Image>().color = streamTypeDictionary[source1.type];
            sourceObj.Add(obj);
            obj.SetActive(true);
        }


        // The board, prefabs and source objects are handed to the solution before it is stored and
        // passed on through InitLevel.
        finalSolution.Set(board, prefabs,sourceObj);
        finalSolution.totalSource = totalSource;
        listSolution.Add(finalSolution);
        InitLevel(levelInfo);
    }

    /// <summary>
    /// Counts crossing pieces (TypeD) in a solution, skipping null cells.
    /// </summary>
    private int GetTotalIntersection(Solution solution)
    {
        int total = 0;
        for (int i = 0; i < 5; i++)
        {
            for (int j = 0; j < 5; j++)
            {
                if (solution.matrixPipe[j, i] != null)
                {
                    if (solution.matrixPipe[j, i].GetType() == PipeTypeEnum.TypeD)
                    {
                        total++;
                    }
                }
            }
        }
        return total;
    }

    /// <summary>
    /// Overlays two solutions cell by cell into a new one. A cell used by both is allowed only when
    /// both pieces are straight TypeA with different rotations, that is, one left-right and one
    /// up-down. Such a cell becomes a two-colored TypeD crossing. Any other overlap, or more
    /// crossings than maxIntersection, returns null. Every cell of both inputs is read for isNull,
    /// so each cell must hold a pipe object.
    /// </summary>
    private Solution Merge(Solution sa, Solution sb, int maxIntersection)
    {
        
        Solution finalSolution = new Solution();
        int intersectionCount = 0;
        for (int y = 0; y < 5; y++)
        {
            for (int x = 0; x < 5; x++)
            {
                PipeAbstract pa = sa.matrixPipe[x, y];
                PipeAbstract pb = sb.matrixPipe[x, y];
                if (!pa.isNull && !pb.isNull)
                {
                    if (pa.GetType() == PipeTypeEnum.TypeA && pb.GetType() == PipeTypeEnum.TypeA && pa.GetCurrentRotation() != pb.GetCurrentRotation())
                    {
                        finalSolution.matrixPipe[x, y] = MakePipe(PipeTypeEnum.TypeD, new Point(pb.GetX(), pb.GetY()), 0, pa.GetStreamType(), pb.GetStreamType());
                        intersectionCount++;
                        continue;
                    }
                    else
                    {
                        return null;
                    }
                }
                else if (!pa.isNull)
                {
                    finalSolution.matrixPipe[x,y] = pa;
                }
                else if (!pb.isNull)
                {
                    finalSolution.matrixPipe[x,y] = pb;
                }
            }
        }
        if (intersectionCount > maxIntersection)
        {
            return null;
        }
        return finalSolution;
    }

    /// <summary>
    /// Returns false when the two points are closer than minDistanceDelta. With delta 4, (0,0) and
    /// (0,3) are 3 apart and rejected, while (0,0) and (4,0) pass.
    /// </summary>
    private bool CheckDistance(Point a, Point b)
    {
        var p1 = new Vector2(a.x, a.y);
        var p2 = new Vector2(b.x, b.y);
        if (Vector2.Distance(p1, p2) < minDistanceDelta)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// A point passes only if it keeps the minimum distance to every point already in the list.
    /// </summary>
    private bool CheckPoint(List<Point> list, Point point)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (!CheckDistance(point, list[i]))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// True when any listed point matches by CompareTo; this keeps a color's entries off cells
    /// another color already uses as entries.
    /// </summary>
    private bool CheckExist(List<Point> list, Point point)
    {
        for(int i = 0;i< list.Count; i++)
        {
            if (list[i].CompareTo(point))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Picks totalPoint border entries for one color, then runs GenerateMap up to 68 times (step
    /// counts from 67 down past 0). It keeps maps within the step and turn limits until maxAttempt
    /// are kept. It returns null only if no map passed; otherwise it returns the lowest-scoring
    /// kept map.
    /// </summary>
    private Map MakeLevel(int totalPoint, int maximumTurn, int maximumStep, int maximumIntersection, StreamType type, List<Point> otherSources, int maxAttempt)
    {
        List<Point> sourcePoints = new List<Point>();
        for (int i = 0; i < totalPoint; i++)
        {
            Point a;
            // Redraws until the cell keeps its distance from this color's earlier entries and is
            // not another color's entry.
            do
            {
                a = GetPoint();
                a.type = type;
            } while (!CheckPoint(sourcePoints, a) || CheckExist(otherSources, a));
            sourcePoints.Add(a);
        }
        List<Map> listMap = new List<Map>();
        int step = 67;
        while (listMap.Count < maxAttempt)
        {
            Map map = GenerateMap(sourcePoints, type);
            if (map != null && CheckCondition(map, maximumStep, maximumTurn, maximumIntersection))
            {
                listMap.Add(map);
            }
            step--;
            if (step < 0)
            {
                if (listMap.Count == 0)
                {
                    return null;
                }
                break;
            }
        }
        return GetBestMap(listMap);
    }                

    /// <summary>
    /// Stores the step and turn counts on the map for GetBestMap's scoring, then rejects the map
    /// when either exceeds its limit.
    /// </summary>
    private bool CheckCondition(Map map, int maximumStep, int maximumTurn, int maximumIntersection)
    {
        int step = CountStep(map);
        int turn = CountTurn(map);
        map.totalStep = step;
        map.totalTurn = turn;
        if (step > maximumStep)
            return false;
        if (turn > maximumTurn)
            return false;
        return true;
    }

    /// <summary>
    /// Number of cells any walk entered (value not zero); a single walk over 6 cells gives 6.
    /// </summary>
    private int CountStep(Map map)
    {
        int step = 0;
        for (int i = 0; i < 5; i++)
        {
            for (int j = 0; j < 5; j++)
            {
                if (map.matrixPoint[j, i].value != 0)
                {
                    step++;
                }
            }
        }
        return step;
    }

    /// <summary>
    /// Counts cells joined to more than three neighbors, which on this grid means all four.
    /// </summary>
    private int CountIntersection(Map map)
    {
        int intersection = 0;
        for (int i = 0; i < 5; i++)
        {
            for (int j = 0; j < 5; j++)
            {
                if (map.matrixPoint[j, i].value != 0)
                {
                    if (map.matrixPoint[j, i].connectedPoints.Count > 3)
                    {
                        intersection++;
                    }
                }
            }
        }
        return intersection;
    }

    /// <summary>
    /// For each walked cell, counts every pair of its connections that IsATurn reports as a bend. A
    /// three-way cell adds two turns, because two of its three pairs are perpendicular; a four-way
    /// cell adds four.
    /// </summary>
    private int CountTurn(Map map)
    {
        int turn = 0;
        for (int i = 0; i < 5; i++)
        {
            for (int j = 0; j < 5; j++)
            {
                if (map.matrixPoint[j, i].value != 0)
                {
                    List<Point> connectList = map.matrixPoint[j, i].connectedPoints;
                    if (connectList.Count >= 2)
                    {
                        for(int p = 0; p< connectList.Count - 1; p++)
                        {
                            for(int k = p + 1; k<connectList.Count; k++)
                            {
                                if (IsATurn(connectList[p], connectList[k], map.matrixPoint[j, i]))
                                {
                                    turn++;
                                }
                            }
                        }
                    }
                }
            }
        }
        return turn;
    }



    /// <summary>
    /// True when a and b, the neighbors on either side of c, differ in both x and y, meaning the
    /// path bends at c. Example: for c=(2,2), a=(2,1) above and b=(3,2) to the right fail the first
    /// two tests and pass the third (2&lt;3 and 2&gt;1). InitSolution reuses the same four tests to
    /// choose a corner's rotation.
    /// </summary>
    private bool IsATurn(Point a, Point b, Point c)
    {
        if (a.x != b.x && a.y != b.y)
        {
            if ((c.x < b.x && c.y < a.y) || (c.x < a.x && c.y < b.y))
            {
                return true;
            }
            if ((c.x > b.x && c.y < a.y) || (c.x > a.x && c.y < b.y))
            {
                return true;
            }
            if ((c.x < b.x && c.y > a.y) || (c.x < a.x && c.y > b.y))
            {
                return true;
            }
            if ((c.x > b.x && c.y > a.y) || (c.x > a.x && c.y > b.y))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Grows one random walk per entry of this color, stepping each walk in turn, until every walk
    /// has ended by joining a cell held by another walk. A cell's value counts how often it was
    /// entered, so path cells hold 1, and sourceID tells which walk owns the cell. Returns null
    /// when a walk is boxed in by its own cells and the grid edge.
    /// </summary>
    private Map GenerateMap(List<Point> sources, StreamType type)
    {
        Map map = new Map(type);
        List<Point> current = new List<Point>();
        List<Point> prev = new List<Point>();
        for (int i = 0; i < sources.Count; i++)
        {
            // Each entry is linked to a virtual cell just off the board, so InitSolution later
            // sees the entry as an ordinary two-connection piece.
            current.Add(map.matrixPoint[sources[i].x, sources[i].y]);
            map.sourcePoints.Add(map.matrixPoint[sources[i].x, sources[i].y]);
            current[i].sourceID = i;
            if (current[i].y == 0)
            {
                Point p1 = new Point(current[i].x, current[i].y - 1);
                // Fills the link that Map.Init left unassigned on this edge.
                current[i].upPoint = p1;
                prev.Add(p1);

            }
            else if (current[i].x == 0)
            {
                Point p1 = new Point(current[i].x - 1, current[i].y);
                current[i].leftPoint = p1;
                prev.Add(p1);
            }
            else if (current[i].y == 4)
            {
                Point p1 = new Point(current[i].x, current[i].y + 1);
                current[i].belowPoint = p1;
                prev.Add(p1);
            }
            else if (current[i].x == 4)
            {
                Point p1 = new Point(current[i].x + 1, current[i].y);
                current[i].rightPoint = p1;
                prev.Add(p1);
            }
            current[i].ConnectTo(prev[i]);
            current[i].value += 1;
            map.matrix[current[i].x, current[i].y] = current[i].value;
        }

        // endCount is the number of walks still running; sourcesHaveEnd marks finished walks so
        // the round-robin skips them.
        int endCount = sources.Count;
        bool[] sourcesHaveEnd = new bool[endCount];

        while (endCount > 0)
        {
            for (int i = 0; i < current.Count; i++)
            {
                if (sourcesHaveEnd[i]) continue;
                Point next = null;                
                // A neighbor already on another walk's path ends this walk at once, with up tried
                // first, then below, right and left.
                if ((current[i].upPoint != null && current[i].upPoint.value == 1 && current[i].upPoint.sourceID != current[i].sourceID)
                    || (current[i].belowPoint != null && current[i].belowPoint.value == 1 && current[i].belowPoint.sourceID != current[i].sourceID)
                    || (current[i].rightPoint != null && current[i].rightPoint.value == 1 && current[i].rightPoint.sourceID != current[i].sourceID)
                    || (current[i].leftPoint != null && current[i].leftPoint.value == 1 && current[i].leftPoint.sourceID != current[i].sourceID))
                {
                    if (current[i].upPoint != null && current[i].upPoint.value == 1 && current[i].upPoint.sourceID != current[i].sourceID)
                    {
                        next = current[i].upPoint;
                    }
                    else if (current[i].belowPoint != null && current[i].belowPoint.value == 1 && current[i].belowPoint.sourceID != current[i].sourceID)
                    {
                        next = current[i].belowPoint;
                    }
                    else if(current[i].rightPoint != null && current[i].rightPoint.value == 1 && current[i].rightPoint.sourceID != current[i].sourceID)
                    {
                        next = current[i].rightPoint;
                    }
                    else if (current[i].leftPoint != null && current[i].leftPoint.value == 1 && current[i].leftPoint.sourceID != current[i].sourceID)
                    {
                        next = current[i].leftPoint;
                    }
                    current[i].ConnectTo(next);
                    endCount--;
                    sourcesHaveEnd[i] = true;
                }
                else
                {
                    // Otherwise candidates are drawn until one is not the cell just left and is
                    // either unwalked or on another walk's path. If every neighbor is off-grid or
                    // already owned by this walk, the whole map is abandoned.
                    next = current[i].GetRandomPoint();
                    while (true)
                    {
                        if (next != prev[i])
                        {
                            if (next.value == 1 && next.sourceID != current[i].sourceID) break;
                            if (next.value == 0) break;
                            if ((current[i].upPoint == null || (current[i].upPoint.value != 0 && current[i].upPoint.sourceID == current[i].sourceID))
                            && (current[i].belowPoint == null || (current[i].belowPoint.value != 0 && current[i].belowPoint.sourceID == current[i].sourceID))
                            && (current[i].rightPoint == null || (current[i].rightPoint.value != 0 && current[i].rightPoint.sourceID == current[i].sourceID))
                            && (current[i].leftPoint == null || (current[i].leftPoint.value != 0 && current[i].leftPoint.sourceID == current[i].sourceID)))
                            {
                                return null;
                            }
                        }
                        next = current[i].GetRandomPoint();
                    }
                    
                    
                    // Joining another walk finishes this one while that walk keeps going. The
                    // joined cell gains a third connection, which InitSolution turns into a TypeB
                    // piece.
                    current[i].ConnectTo(next);
                    if (next.value == 1 && next.sourceID != current[i].sourceID)
                    {
                        endCount--;
                        sourcesHaveEnd[i] = true;
                    }
                    else
                    {
                        // The walk advances; prev keeps the cell just left so the next step cannot
                        // go straight back.
                        prev[i] = current[i];
                        current[i] = next;

                        current[i].value += 1;
                        current[i].sourceID = i;
                    }

                }
            }
        }

        return map;

    }

    /// <summary>
    /// Converts the walked grid into pipe pieces. Each cell with value 1 gets a piece chosen by its
    /// number of connections: two give a straight TypeA or a corner TypeC, three give a TypeB and
    /// four give a TypeE. Unwalked cells get nothing.
    /// </summary>
    private Solution InitSolution(Map map)
    {
        Solution solution = new Solution();
        List<Point> sources = map.sourcePoints;
        solution.sources = sources;

        for (int i = 0; i < 5; i++)
        {
            for (int j = 0; j < 5; j++)
            {
                Point point = map.matrixPoint[j, i];
                if (point.value == 1)
                {

                    if (point.connectedPoints.Count == 2)
                    {

                        Point a = point.connectedPoints[0];
                        Point b = point.connectedPoints[1];
                        if (!IsATurn(a, b, point))
                        {
                            // Neighbors sharing x sit above and below the cell and get rotation 1;
                            // neighbors to the left and right get rotation 0.
                            if (a.x == b.x)
                            {
                                solution.Add(MakePipe(PipeTypeEnum.TypeA, point, 1, map.type), point.x, point.y);
                            }
                            else
                            {
                                solution.Add(MakePipe(PipeTypeEnum.TypeA, point, 0, map.type), point.x, point.y);
                            }
                        }
                        else
                        {

                            // The corner rotation follows which sides are joined: right and below
                            // give 2, left and below give 3, right and above give 1, and left and
                            // above give 0. Swapping a and b gives the same result.
                            Point c = point;
                            if ((c.x < b.x && c.y < a.y) || (c.x < a.x && c.y < b.y))
                            {
                                solution.Add(MakePipe(PipeTypeEnum.TypeC, point, 2, map.type), point.x, point.y);
                            }
                            else if ((c.x > b.x && c.y < a.y) || (c.x > a.x && c.y < b.y))
                            {
                                solution.Add(MakePipe(PipeTypeEnum.TypeC, point, 3, map.type), point.x, point.y);
                            }
                            else if ((c.x < b.x && c.y > a.y) || (c.x < a.x && c.y > b.y))
                            {
                                solution.Add(MakePipe(PipeTypeEnum.TypeC, point, 1, map.type), point.x, point.y);
                            }
                            else if ((c.x > b.x && c.y > a.y) || (c.x > a.x && c.y > b.y))
                            {
                                solution.Add(MakePipe(PipeTypeEnum.TypeC, point, 0, map.type), point.x, point.y);
                            }
                        }
                    }
                    else if (point.connectedPoints.Count == 3)
                    {
                        // The missing side sets the rotation: no left gives 1, no right gives 3,
                        // no up gives 2 and no below gives 0.
                        Point up = null;
                        Point below = null;
                        Point left = null;
                        Point right = null;
                        if (point.connectedPoints.Contains(point.leftPoint))
                        {
                            left = point.leftPoint;
                        }
                        if (point.connectedPoints.Contains(point.rightPoint))
                        {
                            right = point.rightPoint;
                        }
                        if (point.connectedPoints.Contains(point.upPoint))
                        {
                            up = point.upPoint;
                        }
                        if (point.connectedPoints.Contains(point.belowPoint))
                        {
                            below = point.belowPoint;
                        }
                        if (left == null)
                        {
                            solution.Add(MakePipe(PipeTypeEnum.TypeB, point, 1, map.type), point.x, point.y);
                        }
                        else if (right == null)
                        {
                            solution.Add(MakePipe(PipeTypeEnum.TypeB, point, 3, map.type), point.x, point.y);
                        }
                        else if (up == null)
                        {
                            solution.Add(MakePipe(PipeTypeEnum.TypeB, point, 2, map.type), point.x, point.y);
                        }
                        else if (below == null)
                        {
                            solution.Add(MakePipe(PipeTypeEnum.TypeB, point, 0, map.type), point.x, point.y);
                        }
                    }
                    else if (point.connectedPoints.Count == 4)
                    {
                        solution.Add(MakePipe(PipeTypeEnum.TypeE, point, 0, map.type), point.x, point.y);
                    }
                }

            }
        }
        return solution;
    }

    /// <summary>
    /// Maps a piece type to a new instance tagged with that type; a value outside TypeA to TypeE
    /// gives null.
    /// </summary>
    private PipeAbstract GetPipe(PipeTypeEnum type)
    {
        if (type == PipeTypeEnum.TypeA)
        {
            PipeAbstract pipeA = new PipeTypeA();
            pipeA.SetType(type);
            return pipeA;
        }
        else if (type == PipeTypeEnum.TypeB)
        {
            PipeAbstract pipeB = new PipeTypeB();
            pipeB.SetType(type);
            return pipeB;
        }
        else if (type == PipeTypeEnum.TypeC)
        {
            PipeAbstract pipeC = new PipeTypeC();
            pipeC.SetType(type);
            return pipeC;
        }
        else if (type == PipeTypeEnum.TypeD)
        {
            PipeAbstract pipeD = new PipeTypeD();
            pipeD.SetType(type);
            return pipeD;
        }
        else if (type == PipeTypeEnum.TypeE)
        {
            PipeAbstract pipeE = new PipeTypeE();
            pipeE.SetType(type);
            return pipeE;
        }
        return null;
    }

    /// <summary>
    /// Builds a placed piece: it is marked non-empty, positioned at the point's cell with the given
    /// rotation, and given one stream color.
    /// </summary>
    private PipeAbstract MakePipe(PipeTypeEnum t, Point point, int rotation, StreamType type)
    {
        PipeAbstract pipe = GetPipe(t);
        pipe.isNull = false;
        pipe.SetUp(point.x, point.y, rotation);
        pipe.SetPipeColor(type);
        return pipe;
    }

    /// <summary>
    /// Two-color variant used for crossings, with SetPipeColor applied once per stream.
    /// </summary>
    private PipeAbstract MakePipe(PipeTypeEnum t, Point point, int rotation, StreamType type1, StreamType type2)
    {
        PipeAbstract pipe = GetPipe(t);
        pipe.isNull = false;
        pipe.SetUp(point.x, point.y, rotation);
        pipe.SetPipeColor(type1);
        pipe.SetPipeColor(type2);
        return pipe;
    }

    /// <summary>
    /// Returns the map with the lowest sum of step, turn and intersection counts, and ties keep the
    /// earlier map. A score of 100 or more is never picked, so the result is null when no map
    /// scores below 100.
    /// </summary>
    private Map GetBestMap(List<Map> listMap)
    {
        Map finalMap = null;
        int minScore = 100;
        for(int i = 0; i < listMap.Count; i++)
        {
            Map map = listMap[i];
            int score = map.totalStep + map.totalTurn + map.totalIntersection;
            if (score < minScore)
            {
                finalMap = map;
                minScore = score;
            }
        }
        return finalMap;
    }

    /// <summary>
    /// Picks a random border cell. Each side has a quarter chance (top y=0, bottom y=4, left x=0,
    /// right x=4), then an index from 0 to 4 along it, since the int Random.Range excludes its
    /// upper bound. Corners lie on two sides, so each corner is drawn twice as often as other
    /// border cells.
    /// </summary>
    private Point GetPoint()
    {
        float ran = Random.Range(0f, 1f);
        int x = 0, y = 0;
        if (ran > 0.75f)
        {
            x = Random.Range(0, 5);
            y = 0;
        }
        else if (ran > 0.5f)
        {
            x = Random.Range(0, 5);
            y = 4;
        }
        else if (ran > 0.25f)
        {
            x = 0;
            y = Random.Range(0, 5);
        }
        else
        {
            x = 4;
            y = Random.Range(0, 5);
        }

        return new Point(x, y);
    }

    /// <summary>
    /// True exactly when CompareTo reports the two points equal.
    /// </summary>
    private bool CheckCondition(Point head, Point endPoint)
    {
        if (!head.CompareTo(endPoint))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Scratch grid for one color's generation attempt. matrixPoint holds linked cells indexed [x,
    /// y], matrix records the counts at entry cells, the step and turn totals come from
    /// CheckCondition, and solution is filled in by Generate.
    /// </summary>
    private class Map
    {
        public List<Point> sourcePoints;
        public int totalStep;
        public int totalTurn;
        public int totalIntersection;
        public StreamType type;
        public Solution solution;
        public int[,] matrix = new int[5, 5];
        public Point[,] matrixPoint = new Point[5, 5];

        public Map(StreamType type)
        {
            this.type = type;
            sourcePoints = new List<Point>();
            Init();
        }

        public void SetPoint(List<Point> sourcePoints)
        {
            this.sourcePoints = sourcePoints;
        }

        /// <summary>
        /// Creates all 25 points, then links their neighbors, with up at y-1 and below at y+1.
        /// Out-of-range indices throw and are caught, so links past an edge stay unassigned; for
        /// example, (0,0) gets no up or left neighbor.
        /// </summary>
        protected void Init()
        {
            for (int i = 0; i < 5; i++)
            {
                for (int j = 0; j < 5; j++)
                {
                    matrix[j, i] = 0;
                    matrixPoint[j, i] = new Point(j, i);
                    matrixPoint[j, i].type = type;
                }
            }

            for (int i = 0; i < 5; i++)
            {
                for (int j = 0; j < 5; j++)
                {
                    Point point = matrixPoint[j, i];
                    try
                    {
                        point.upPoint = matrixPoint[j, i - 1];
                    }
                    catch
                    {

                    }

                    try
                    {
                        point.belowPoint = matrixPoint[j, i + 1];
                    }
                    catch
                    {

                    }

                    try
                    {
                        point.rightPoint = matrixPoint[j + 1, i];
                    }
                    catch
                    {

                    }

                    try
                    {
                        point.leftPoint = matrixPoint[j - 1, i];
                    }
                    catch
                    {

                    }
                }
            }
        }
    }


    /// <summary>
    /// Toggles the first generated solution: a call made while the count is even hides it and one
    /// made while it is odd shows it, so the first call hides it.
    /// </summary>
    public void NextMap()
    {
        if (count % 2 == 0) listSolution[0].Hide();
        else listSolution[0].Show();
        count++;
    }
}
