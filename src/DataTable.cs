using System.Collections.Generic;

/// <summary>
/// A table of CSV rows: the first row names the columns, and the first column is a row's integer id.
/// </summary>
public class DataTable {

    private Dictionary<int, int> indexes = new Dictionary<int, int>();
    private Dictionary<string, int> columns = new Dictionary<string, int>();
    private string[][] data;

    public DataTable(string[][] data) {
        this.data = data;
        for (int c = 0; c < data[0].Length; c++) {
            columns[data[0][c]] = c;
        }
        for (int r = 1; r < data.Length; r++) {
            indexes[int.Parse(data[r][0])] = r;
        }
    }

    public string GetString(int index, string column) {
        return data[indexes[index]][columns[column]];
    }

    public int GetInt(int index, string column) {
        return int.Parse(GetString(index, column));
    }

    /// <summary>
    /// A cell that holds several ints separates them with '|'; an empty cell is an empty list.
    /// </summary>
    public int[] GetIntList(int index, string column) {
        string[] cells = GetString(index, column).Split('|', System.StringSplitOptions.RemoveEmptyEntries);
        int[] list = new int[cells.Length];
        for (int i = 0; i < cells.Length; i++) {
            list[i] = int.Parse(cells[i]);
        }
        return list;
    }
}
