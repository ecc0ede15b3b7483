/*
 * Finds grid paths with an A*-style search for a unit whose footprint can span several cells,
 * asking a caller-supplied callback whether each anchor cell can hold that footprint. Init
 * allocates the node grid, picks four or eight neighbour offsets, and must run before any search.
 * GeneratePath clamps both ends into the grid and moves a blocked goal to a nearby fitting cell
 * through SearchNearPos. It then resets every node towards the goal, runs _Search and rebuilds the
 * route from parent links. Nodes, the queue and the scratch lists are reused, so each call
 * overwrites the previous search state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GAStar
{
    public enum E_STATE : int
    {
        Untested,
        Open,
        Closed,
        Total,
    }

    public class Node
    {
        public Vector2      location;
        public E_STATE      state;

        // h(x) : 현재 노드부터 목적지까지의 휴리스틱 추정 값.
        public float        H;

        // g(x) : 시작 노드부터 현재 노드까지 드는 실제 비용.
        public float        G;

        // f(x) = g(x) + h(x)
        public float        F {
            get {
                return G + H;
            }
        }

        // 이 노드에 도달했을 때 이전에 어떤 노드에서 왔는지를 저장한다.
        public Node     parent;

        public Node()
        {
            state = E_STATE.Untested;
            H = 0;
            G = 0;
        }

        public Node(Vector2 begin)
        {
            location = begin;
            state = E_STATE.Untested;
            G = 0;
        }

        /// <summary>
        /// Prepares the node for a new search towards end. The parent is cleared so that path
        /// rebuilding stops at the start node.
        /// </summary>
        public void Init(Vector2 end)
        {
            state = E_STATE.Untested;
            H = GetTraversalCost(location, end);
            G = 0;
            parent = null;
        }

        /// <summary>
        /// Squared Euclidean distance, used both as step cost and as heuristic. A straight step
        /// costs 1 and a diagonal step costs 2; (0,0) to (3,4) gives 25.
        /// </summary>
        internal static float GetTraversalCost(Vector2 location, Vector2 otherLocation)
        {
            return (location - otherLocation).sqrMagnitude;
        }
    }


    /// <summary>
    /// Is called with an anchor cell and the footprint size; returning false blocks that cell for
    /// the search and for near-position probing.
    /// </summary>
    public delegate bool funcIsMoving(int x, int y, int sx, int sy);
    funcIsMoving            m_callbackMoving;


    GQueue<Node>            m_queueNode = new GQueue<Node>();
    GList<Node>             m_nextNode = new GList<Node>();
    int                     m_nSizeX = 1;
    int                     m_nSizeY = 1;

    int                     m_nWidth;
    int                     m_nHeight;
    Node[,]                 m_nodes;

    Vector2[]               m_nextLocations;
    Node                    m_endNode;
    bool                    m_IsDiagonal;

    public GAStar(funcIsMoving callbackMoving)
    {
        m_callbackMoving = callbackMoving;
    }

    public Vector2 size {
        get {
            return new Vector2(m_nSizeX, m_nSizeY);
        }
    }

    public void Init(int width, int height, bool IsDiagonal)
    {
        m_IsDiagonal = IsDiagonal;
        m_nWidth = width;
        m_nHeight = height;
        m_nodes = new Node[width, height];
        for (int y = 0; y < m_nHeight; ++y)
        {
            for (int x = 0; x < m_nWidth; ++x)
            {
                m_nodes[x, y] = new Node(new Vector2(x, y));
            }
        }

        m_nextLocations = m_IsDiagonal ? GetAdjacentLocations8() : GetAdjacentLocations4();
    }

    public Stack<Vector2> GeneratePath(Vector2 begin, Vector2 end, Vector2 size, int beginNearDepth, int endNearDepth)
    {
        // The footprint is truncated to whole cells. The clamps keep each anchor where the
        // footprint still fits: in a 10-wide grid with a 2-wide unit, x = 12 becomes 8.
        m_nSizeX = (int)size.x;
        m_nSizeY = (int)size.y;

        begin.x = Mathf.Min(Mathf.Max(begin.x, 0), m_nWidth - m_nSizeX);
        begin.y = Mathf.Min(Mathf.Max(begin.y, 0), m_nHeight - m_nSizeY);
        end.x = Mathf.Min(Mathf.Max(end.x, 0), m_nWidth - m_nSizeX);
        end.y = Mathf.Min(Mathf.Max(end.y, 0), m_nHeight - m_nSizeY);

        // 비교가 안되는 점 검사.
        if(false == m_callbackMoving((int)end.x, (int)end.y, m_nSizeX, m_nSizeY))
        {
            // The replacement is the fitting cell found along the four straight lines from the
            // goal that lies closest to it, with ties broken by closeness to begin. If no such
            // cell is found, end stays unchanged.
            end = SearchNearPos(end, begin, end, size, endNearDepth);
        }

        for (int y = 0; y < m_nHeight; ++y)
        {
            for (int x = 0; x < m_nWidth; ++x)
            {
                m_nodes[x, y].Init(end);
            }
        }

        m_endNode = m_nodes[(int)end.x, (int)end.y];
        m_queueNode.Enqueue(m_nodes[(int)begin.x, (int)begin.y]);
        if (_Search() == true)
        {
            Stack<Vector2> stackPath = new Stack<Vector2>();
            Node node = m_endNode;
            // The start node is not pushed, so Pop yields the first step after begin. When begin
            // equals end the result is an empty stack; null means no route was found.
            while (node.parent != null)
            {
                stackPath.Push(node.location);
                node = node.parent;
            }

            return stackPath;
        }

        return null;
    }

    /// <summary>
    /// Returns pos when the footprint fits there. Otherwise it returns the nearest fitting cell
    /// along the four axes with no depth limit, or pos when there is none.
    /// </summary>
    public Vector2 SearchNearPos(Vector2 pos, Vector2 size)
    {
        if (false == m_callbackMoving((int)pos.x, (int)pos.y, m_nSizeX, m_nSizeY))
        {
            pos = SearchNearPos(pos, pos, pos, size, int.MaxValue);
        }
        return pos;
    }

    /// <summary>
    /// Probes up, down, left and right from pos, keeping at most one candidate per direction. It
    /// picks the candidate nearest end and, on a tie, the one nearer begin. For pos = end = (5,5),
    /// begin = (0,5) and candidates (5,3) and (7,5), both cost 4 to end; (5,3) wins at 29 from
    /// begin against 49.
    /// </summary>
    public Vector2 SearchNearPos(Vector2 pos, Vector2 begin, Vector2 end, Vector2 size, int depth)
    {
        m_listSearch.Clear();

        _SearchNearPos((int)pos.x, (int)pos.y, (int)size.x, (int)size.y, 0, -1, depth);
        _SearchNearPos((int)pos.x, (int)pos.y, (int)size.x, (int)size.y, 0, 1, depth);
        _SearchNearPos((int)pos.x, (int)pos.y, (int)size.x, (int)size.y, -1, 0, depth);
        _SearchNearPos((int)pos.x, (int)pos.y, (int)size.x, (int)size.y, 1, 0, depth);

        Vector2 result = Vector2.zero;
        float fTraversalCost = float.MaxValue;
        float fBeginTraversalCost = float.MaxValue;

        for (int i = 0, imax = m_listSearch.Count; i < imax; ++i)
        {
            float searchCost = Node.GetTraversalCost(m_listSearch[i], end);
            if (searchCost <= fTraversalCost)
            {
                float searchBeginCost = Node.GetTraversalCost(m_listSearch[i], begin);
                if (Mathf.Approximately(searchCost, fTraversalCost) && searchBeginCost >= fBeginTraversalCost)
                    continue;
                fTraversalCost = searchCost;
                fBeginTraversalCost = searchBeginCost;
                result = m_listSearch[i];
            }
        }

        if (Mathf.Approximately(fTraversalCost, float.MaxValue))
            return end;

        return result;
    }

    //---------------------------------------------------------------------------------
    // Search
    //---------------------------------------------------------------------------------
    bool _Search()
    {
        // Expands nodes taken from m_queueNode, which must already hold the start node. Each
        // expansion opens the improved neighbours, sorts only those by F and enqueues them, so
        // ordering is local to one expansion. Returns true once the goal node is dequeued.
        bool IsResult = false;

        while (0 < m_queueNode.Count)
        {
            Node cur = m_queueNode.Dequeue();

            // A node can be enqueued more than once when a cheaper route reopens it; copies
            // dequeued while it is Closed are skipped.
            if (cur.state == E_STATE.Closed)
                continue;

            // If current is the same as our target, we've found our way.
            if (cur == m_endNode)
            {
                IsResult = true;
                break;
            }

            // In four-way mode this is the x change of the move that reached cur. It is nonzero
            // after a horizontal move and zero after a vertical one or at the start.
            int childCurrent = 0;
            if (m_IsDiagonal == false && cur.parent != null)
            {
                childCurrent = (int)(cur.location.x - cur.parent.location.x);
            }

            for (int i = 0; i < m_nextLocations.Length; i++)
            {
                int locationX = (int)m_nextLocations[i].x + (int)cur.location.x;
                int locationY = (int)m_nextLocations[i].y + (int)cur.location.y;

                // Make sure we stay within the bounds of our map to avoid indexOutOfRangeExceptions.
                if (locationX < 0 || locationX >= m_nWidth || locationY < 0 || locationY >= m_nHeight)
                    continue;

                // If this location is a push wall, don't let the path search through it.
                if (false == m_callbackMoving(locationX, locationY, m_nSizeX, m_nSizeY))
                    continue;

                // Just to make our code a bit easier to read, we'll create a temporary Node object for this position.
                Node child = m_nodes[locationX, locationY];

                // Our new g value is going to be the current node's g value, plus the additional cost to
                // go from the current node to the child node.
                var estimatedG = cur.G + Node.GetTraversalCost(child.location, cur.location);
                // Turn penalty: one extra unit whenever the direction switches between horizontal
                // and vertical. From the start childCurrent is 0, so a first horizontal step costs
                // 2 and a vertical one costs 1.
                if (false == m_IsDiagonal)
                {
                    if (child.location.x - cur.location.x != 0 && childCurrent == 0)
                        estimatedG += 1;
                    if (child.location.y - cur.location.y != 0 && childCurrent != 0)
                        estimatedG += 1;
                }

                // If the child node is in the open list, we need to check and see if the node we've just
                // found has a lower F and g value than it currently does (because we want the lower the F the better).
                if ((child.state == E_STATE.Open || child.state == E_STATE.Closed) && estimatedG >= child.G)
                {
                    continue;
                }

                // A node reached with a strictly lower g is reopened with the new parent and g,
                // even when it is already Closed, and is expanded again.
                child.state = E_STATE.Open;
                child.parent = cur;
                child.G = estimatedG;

                m_nextNode.Add(child);
            }

            if (0 < m_nextNode.Count)
            {
                m_nextNode.Sort((node1, node2) =>
                {
                    return node1.F.CompareTo(node2.F);
                });

                for (int i = 0, imax = m_nextNode.Count; i < imax; ++i)
                {
                    m_queueNode.Enqueue(m_nextNode[i]);
                }

                m_nextNode.Clear();
            }

            cur.state = E_STATE.Closed;
        }

        // Emptied because finding the goal leaves entries behind. Node states are reset by the
        // next GeneratePath.
        m_queueNode.Clear();
        return IsResult;
    }


    private static Vector2[] GetAdjacentLocations8()
    {
        return new[] {
            new Vector2( 0,-1),    // top
            new Vector2( 1, 0),    // right
            new Vector2( 0, 1),    // bottom
            new Vector2(-1, 0),    // left
            new Vector2(-1,-1),    // left/top
            new Vector2( 1,-1),    // right/top
            new Vector2( 1, 1),    // right/bottom
            new Vector2(-1, 1),    // left/bottom
        };
    }

    // Helper method that will quickly give us an vector array of adjacent nodes.
    private static Vector2[] GetAdjacentLocations4()
    {
        return new[] {
            new Vector2( 0,-1),    // top
            new Vector2( 1, 0),    // right
            new Vector2( 0, 1),    // bottom
            new Vector2(-1, 0),    // left
        };
    }

    //-----------------------------------------------------------
    // SearchNearPos
    //-----------------------------------------------------------
    void _SearchNearPos(int x, int y, int sx, int sy, int nx, int ny, int depth)
    {
        // Steps one cell along (nx, ny) per call. The probe ends when the footprint would reach
        // past the grid edge, or at the first fitting cell, which is recorded. depth counts probed
        // cells: depth 3 checks at most three cells, and depth 1 or less checks exactly one.
        x += nx;
        y += ny;
        if (0 > x || m_nWidth < x + sx
            || 0 > y || m_nHeight < y + sy)
            return;

        if (m_callbackMoving(x, y, sx, sy) == true)
        {
            m_listSearch.Add(new Vector2(x, y));
            return;
        }

        if (0 < depth - 1)
        {
            _SearchNearPos(x, y, sx, sy, nx, ny, depth - 1);
        }
    }

    /// <summary>
    /// Scratch candidate list shared by both SearchNearPos overloads and cleared at the start of
    /// each probe round.
    /// </summary>
    GList<Vector2>          m_listSearch = new GList<Vector2>();
}
