/*
 * Reads CSV text resources into rows of string cells and turns numeric rows into a rectangular int
 * grid.
 */
using System.Collections.Generic;
using UnityEngine;

public class TableHandler {

    /// <summary>
    /// Reads a CSV text resource into rows of cells, skipping empty lines.
    /// </summary>
    public static string[][] LoadCSV(string path) {
        List<string[]> rows = new List<string[]>();
        foreach (string line in Resources.Load<TextAsset>(path).text.Split('\n')) {
            if (line.Trim().Length > 0) {
                // Trimming removes a trailing '\r' before the split; cells are not trimmed.
                rows.Add(line.Trim().Split(','));
            }
        }
        return rows.ToArray();
    }

    public static int[,] ToInt(string[][] rows) {
        // Every row takes the first row's width: shorter rows throw and extra cells are dropped.
        int[,] grid = new int[rows.Length, rows[0].Length];
        for (int i = 0; i < rows.Length; i++) {
            for (int j = 0; j < rows[0].Length; j++) {
                grid[i, j] = int.Parse(rows[i][j]);
            }
        }
        return grid;
    }
}
