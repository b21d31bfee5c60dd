using System.Collections.Generic;
using UnityEngine;

public static class Pathfinding
{
    /// <summary>
    /// The cells a minion walks from column 0 to column 15, as the world positions of their
    /// centres; start is the row of the first one.
    /// </summary>
    public class Path : List<Vector3>
    {
        public int start;
    }

    // Neighbours in the order they are tried: right first, left last.
    private static int[] columnSteps = new int[] { 1, 0, 0, -1 };
    private static int[] rowSteps = new int[] { 0, 1, -1, 0 };

    /// <summary>
    /// Weighs every free cell with its number of steps to the base, breadth first from the last
    /// column; a cell with a tower is blocked. Returns one path for each row whose first cell
    /// reaches the base, in row order, each walking down the weights to the last column.
    /// </summary>
    public static List<Path> calculateWeights(FieldTower[,] towerField)
    {
        int columns = towerField.GetLength(0);
        int rows = towerField.GetLength(1);
        int[,] weights = new int[columns, rows];
        Queue<(int column, int row)> open = new Queue<(int column, int row)>();

        for (int c = 0; c < columns; c++)
        {
            for (int r = 0; r < rows; r++)
            {
                weights[c, r] = -1;
            }
        }

        for (int r = 0; r < rows; r++)
        {
            if (towerField[columns - 1, r] == null)
            {
                weights[columns - 1, r] = 0;
                open.Enqueue((columns - 1, r));
            }
        }

        while (open.Count > 0)
        {
            (int column, int row) cell = open.Dequeue();
            for (int i = 0; i < 4; i++)
            {
                int c = cell.column + columnSteps[i];
                int r = cell.row + rowSteps[i];
                if (c >= 0 && c < columns && r >= 0 && r < rows && weights[c, r] == -1 && towerField[c, r] == null)
                {
                    weights[c, r] = weights[cell.column, cell.row] + 1;
                    open.Enqueue((c, r));
                }
            }
        }

        List<Path> paths = new List<Path>();
        for (int start = 0; start < rows; start++)
        {
            if (weights[0, start] == -1)
                continue;

            Path path = new Path();
            path.start = start;
            int column = 0;
            int row = start;
            path.Add(new Vector3(column - 7.5f, row - 4.5f, 0));

            // Each step goes to a neighbour one step closer to the base, until the last column.
            while (weights[column, row] > 0)
            {
                for (int i = 0; i < 4; i++)
                {
                    int c = column + columnSteps[i];
                    int r = row + rowSteps[i];
                    if (c >= 0 && c < columns && r >= 0 && r < rows && weights[c, r] == weights[column, row] - 1)
                    {
                        column = c;
                        row = r;
                        break;
                    }
                }
                path.Add(new Vector3(column - 7.5f, row - 4.5f, 0));
            }

            paths.Add(path);
        }

        return paths;
    }
}
