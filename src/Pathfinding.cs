/*
 * Finds a route between two places on one square map part, using A* over a grid of shared static
 * nodes. InitMapPart must run for the part first: it sizes the node list, sets grid positions and
 * clears cached step costs. FindPath repeatedly takes the open node with the lowest f cost, adds
 * its usable four-way neighbours through AddNeighbour and prices them lazily with CalcCost.
 * RetracePath then follows parent links back from the target. Per-search state is reset by
 * stamping nodes with the global tick rather than clearing them.
 */
using System.Collections.Generic;
using UnityEngine;

public class Node
{
    public int x;
    public int y;
    public int placeId;
    /// <summary>
    /// Raw step cost, ground id plus 1, or -1 until computed. costCalc is the weighted cost the
    /// search compares.
    /// </summary>
    public int cost;
    public int costCalc;
    public int costToHere;
    /// <summary>
    /// These three hold the Node.tick of the search that last closed, opened or reset this node.
    /// Any other value means "not yet, in this search".
    /// </summary>
    public int closeTick = 0;
    public int openTick = 0;
    public int costTick = 0;
    public int hCost = 0;
    public int gCost = 0;
    public Node parentNode;

    public int fCost
    {
        get
        {
            return gCost + hCost;
        }
    }

    /// <summary>
    /// Raised once per search. New nodes hold 0, which never equals it.
    /// </summary>
    public static int tick = 1;
}

public class Pathfinding
{
    //全局表
    private static List<Node> mapNodeList = new List<Node>();
    /// <summary>
    /// Side length of the current part. A node at (x, y) is mapNodeList[x + y * nColCount].
    /// </summary>
    private static int nColCount = 0;
    private static int nPartId = 0;

    public static void InitMapPart(int partId)
    {
        nPartId = partId;
        // Field 98 is used as the side length. For example, 20 gives 400 nodes, and placeId 27
        // sits at x 7, y 1.
        nColCount = int.Parse(DateFile.instance.partWorldMapDate[partId][98]);
        // The list only grows. A smaller part reuses the first entries, and cells beyond its side
        // are never reached because of the bounds check.
        for (int i = mapNodeList.Count; i < nColCount * nColCount; i++)
        {
            mapNodeList.Add(new Node { placeId = i });
        }

        for (int i = 0; i < mapNodeList.Count; i++)
        {
            Node cNode = mapNodeList[i];
            cNode.x = i % nColCount;
            cNode.y = i / nColCount;
            // Forces CalcCost to read ground data for the new part.
            cNode.cost = -1;
        }
    }

    public static List<Node> FindPath(int startPlaceId, int targetPlaceId, bool enemyFlag=false, bool emptyFlag = false)
    {
        // If the target equals mianPlaceId, an empty path is returned whatever the start.
        if (targetPlaceId == DateFile.instance.mianPlaceId)
            return new List<Node> { };

        //免疫道路的花销
        bool magicFlag = false;
        int musicSheetId = int.Parse(DateFile.instance.GetActorDate(DateFile.instance.MianActorID(), 311, false));
        // When the main actor's field 311 names an item whose field 901 is positive, every step
        // costs one less.
        if (musicSheetId > 0 && int.Parse(DateFile.instance.GetItemDate(musicSheetId, 901)) > 0)
            magicFlag = true;

        Node startNode = mapNodeList[startPlaceId];
        Node targetNode = mapNodeList[targetPlaceId];

        // A fresh tick invalidates every open, closed and cost stamp from earlier searches at
        // once.
        Node.tick++;

        startNode.gCost = 0;
        startNode.costToHere = 0;

        List<Node> Path = new List<Node>();
        List<Node> unComputedNode = new List<Node>();
        List<Node> neighbourNode = new List<Node>();

        unComputedNode.Add(startNode);
        startNode.openTick = Node.tick;
        while (unComputedNode.Count > 0)
        {
            // A linear scan picks the lowest fCost, and a tie goes to the lower hCost.
            Node currentNode = unComputedNode[0];
            for (int i = 0; i < unComputedNode.Count; i++)
            {
                if (unComputedNode[i].fCost < currentNode.fCost || unComputedNode[i].fCost == currentNode.fCost && unComputedNode[i].hCost < currentNode.hCost)
                {
                    if (currentNode != unComputedNode[i])
                    {
                        currentNode = unComputedNode[i];
                    }
                }
            }

            unComputedNode.Remove(currentNode);
            currentNode.openTick = 0;
            currentNode.closeTick = Node.tick;

            // The target is accepted only when taken from the open list, not when first reached.
            // If the list empties first, Path stays empty.
            if (currentNode == targetNode)
            {
                RetracePath(Path, startNode, targetNode);
                break;
            }

            neighbourNode.Clear();

            AddNeighbour(neighbourNode, currentNode, -1, 0, enemyFlag, emptyFlag);
            AddNeighbour(neighbourNode, currentNode, 0, -1, enemyFlag, emptyFlag);
            AddNeighbour(neighbourNode, currentNode, 1, 0, enemyFlag, emptyFlag);
            AddNeighbour(neighbourNode, currentNode, 0, 1, enemyFlag, emptyFlag);

            for (int i = 0; i < neighbourNode.Count; i++)
            {
                Node neighbour = neighbourNode[i];

                CalcCost(neighbour);

                // For example, ground id 2 in state 20002 gives costCalc 7 and cost 3. With
                // magicFlag these become 6 and 2.
                int newMovementCostToNeighbour = neighbour.costCalc - (magicFlag ? 1 : 0);
                int calcGCost = currentNode.gCost + newMovementCostToNeighbour;

                // A neighbour not yet opened in this search is always taken; an open one is taken
                // only if this route is cheaper. costToHere sums raw costs along the chosen route,
                // while gCost sums weighted costs.
                if (calcGCost < neighbour.gCost || neighbour.openTick != Node.tick)
                {
                    int newCostToNeighbour = neighbour.cost - (magicFlag ? 1 : 0);
                    neighbour.costToHere = currentNode.costToHere + newCostToNeighbour;

                    neighbour.gCost = calcGCost;
                    neighbour.hCost = GetCostToTarget(neighbour, targetNode);
                    neighbour.parentNode = currentNode;
                    if (neighbour.openTick != Node.tick)
                    {
                        unComputedNode.Add(neighbour);
                        neighbour.openTick = Node.tick;
                    }
                }
            }
        }

        return Path;
    }

    //添加下一节点
    private static void AddNeighbour(List<Node> neighbours, Node currentNode, int xo, int yo, bool enemyFlag = false, bool emptyFlag = false)
    {
        int x2 = currentNode.x + xo;
        int y2 = currentNode.y + yo;

        if (x2 < 0 || y2 < 0 || x2 >= nColCount || y2 >= nColCount)
            return;

        int placeId = x2 + y2 * nColCount;
        Node neighbour = mapNodeList[placeId];

        //不允许安全区，必须有事件或宝箱
        if (!emptyFlag && DateFile.instance.HaveShow(nPartId, placeId) <= 0)
            return;

        //不允许敌人区域
        if (!enemyFlag && DateFile.instance.HaveActor(nPartId, neighbour.placeId).Count > 0)
            return;

        // Closed nodes are dropped only after the HaveShow and HaveActor checks.
        if (neighbour.closeTick == Node.tick)
            return;

        //未计算
        if (neighbour.costTick != Node.tick)
        {
            // The first touch in a search zeroes g and h. FindPath therefore relies on openTick,
            // not on gCost, to tell whether a node is new.
            neighbour.costTick = Node.tick;
            neighbour.gCost = 0;
            neighbour.hCost = 0;
        }

        neighbours.Add(neighbour);
    }

    //回溯得到父路径
    private static void RetracePath(List<Node> path, Node start, Node target)
    {
        // The path leaves out the start node and ends with the target. Every parent link followed
        // was set during this search.
        path.Clear();
        Node currentNode = target;

        //继续重复直到达到起始节点
        while (currentNode != start)
        {
            path.Add(currentNode);
            currentNode = currentNode.parentNode;
        }
        path.Reverse();
    }

    //计算当前位置到目标的曼哈顿距离
    private static int GetCostToTarget(Node currentNode, Node target)
    {
        int iDistX = Mathf.Abs(currentNode.x - target.x);
        int iDistY = Mathf.Abs(currentNode.y - target.y);
        // For example, (3, 4) to (0, 0) gives 7.
        return iDistX + iDistY;
    }

    //计算节点的花销
    private static void CalcCost(Node neighbour)
    {
        // Computed once per node and kept until InitMapPart sets cost back to -1.
        if (neighbour.cost == -1)
        {
            //地面类型
            int groundId = int.Parse(DateFile.instance.GetNewMapDate(nPartId, neighbour.placeId, 91));
            //地面状态
            int groundState = int.Parse(DateFile.instance.GetNewMapDate(nPartId, neighbour.placeId, 999));
            //计算时考虑腐化区域
            neighbour.costCalc = groundId * (groundState == 20002 ? 3 : 1) + 1;
            neighbour.cost = groundId + 1;
        }
    }
}
