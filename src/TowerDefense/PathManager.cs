using System;
using System.Collections.Generic;

namespace TowerDefense
{
    /// <summary>
    /// One cell of a route.
    /// </summary>
    class PathNode
    {
        public PathNode(int x, int y)
        {
            myXPos = x;
            myYPos = y;
        }

        public int myXPos;
        public int myYPos;
    }

    /// <summary>
    /// A cell of a found route, linked to the next cell toward the exit. The node that SearchPath
    /// hands back is the route's first cell.
    /// </summary>
    class SearchNode
    {
        public int myXPos;
        public int myYPos;
        public SearchNode myNext;
    }

    /// <summary>
    /// Finds the shortest route between two cells of the map grid, moving to the four neighbours
    /// through cells that hold nothing.
    /// </summary>
    class PathManager
    {
        private static PathManager instance = new PathManager();

        private static readonly int[] xStep = { 0, 0, -1, 1 };
        private static readonly int[] yStep = { -1, 1, 0, 0 };

        private SearchNode mySource;
        private SearchNode myTarget;
        private PathInfo[,] myMapData;

        private PathManager()
        {
        }

        public static PathManager Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Sets the cells and the grid for the next SearchPath. The grid is read, not copied.
        /// </summary>
        public void ResetPathFindData(SearchNode src, SearchNode tgt, PathInfo[,] map)
        {
            mySource = src;
            myTarget = tgt;
            myMapData = map;
        }

        /// <summary>
        /// On success node becomes the first cell of the route, linked through to the exit, and
        /// true is returned. Without a route node is left as it was. The source cell itself may
        /// be blocked (an enemy standing where a tower was just placed); every other cell of the
        /// route, the target included, must be PathInfo.eNone.
        /// </summary>
        public bool SearchPath(ref SearchNode node)
        {
            int width = myMapData.GetLength(0);
            int height = myMapData.GetLength(1);
            if (!IsInside(mySource.myXPos, mySource.myYPos, width, height)
                || !IsInside(myTarget.myXPos, myTarget.myYPos, width, height))
            {
                return false;
            }

            // Breadth-first from the target gives every reachable cell its step count to it.
            int[,] distance = new int[width, height];
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    distance[x, y] = -1;
                }
            }

            Queue<PathNode> open = new Queue<PathNode>();
            if (myMapData[myTarget.myXPos, myTarget.myYPos] == PathInfo.eNone
                || (myTarget.myXPos == mySource.myXPos && myTarget.myYPos == mySource.myYPos))
            {
                distance[myTarget.myXPos, myTarget.myYPos] = 0;
                open.Enqueue(new PathNode(myTarget.myXPos, myTarget.myYPos));
            }

            while (open.Count > 0 && distance[mySource.myXPos, mySource.myYPos] < 0)
            {
                PathNode cur = open.Dequeue();
                for (int i = 0; i < 4; i++)
                {
                    int x = cur.myXPos + xStep[i];
                    int y = cur.myYPos + yStep[i];
                    if (!IsInside(x, y, width, height) || distance[x, y] >= 0)
                    {
                        continue;
                    }
                    bool isSource = x == mySource.myXPos && y == mySource.myYPos;
                    if (myMapData[x, y] == PathInfo.eNone || isSource)
                    {
                        distance[x, y] = distance[cur.myXPos, cur.myYPos] + 1;
                        open.Enqueue(new PathNode(x, y));
                    }
                }
            }

            if (distance[mySource.myXPos, mySource.myYPos] < 0)
            {
                return false;
            }

            // Walks down the step counts from the source. Among equally short moves the one that
            // keeps the last direction wins, so the route turns as seldom as it can.
            SearchNode head = new SearchNode();
            head.myXPos = mySource.myXPos;
            head.myYPos = mySource.myYPos;
            SearchNode tail = head;
            int lastStep = -1;
            while (distance[tail.myXPos, tail.myYPos] > 0)
            {
                int next = -1;
                for (int i = 0; i < 4; i++)
                {
                    int x = tail.myXPos + xStep[i];
                    int y = tail.myYPos + yStep[i];
                    if (IsInside(x, y, width, height)
                        && distance[x, y] == distance[tail.myXPos, tail.myYPos] - 1
                        && (next < 0 || i == lastStep))
                    {
                        next = i;
                    }
                }

                SearchNode step = new SearchNode();
                step.myXPos = tail.myXPos + xStep[next];
                step.myYPos = tail.myYPos + yStep[next];
                tail.myNext = step;
                tail = step;
                lastStep = next;
            }

            node = head;
            return true;
        }

        /// <summary>
        /// Clears the list and fills it with the route that starts at node, its first and last
        /// cells included.
        /// </summary>
        public void MakePath(List<PathNode> list, SearchNode node)
        {
            list.Clear();
            for (SearchNode cur = node; cur != null; cur = cur.myNext)
            {
                list.Add(new PathNode(cur.myXPos, cur.myYPos));
            }
        }

        public bool IsGridOnPath(int x, int y, List<PathNode> list)
        {
            foreach (PathNode node in list)
            {
                if (node.myXPos == x && node.myYPos == y)
                {
                    return true;
                }
            }
            return false;
        }

        private static bool IsInside(int x, int y, int width, int height)
        {
            return x >= 0 && x < width && y >= 0 && y < height;
        }
    }
}
