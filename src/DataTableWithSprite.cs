/*
 * Extends DataTable so a row can look up its sprite array through that row's integer "resource"
 * column.
 */
using UnityEngine;

public class DataTableWithSprite : DataTable {

    public Sprite[] sprite;

    public DataTableWithSprite(string[][] data) : base(data) {}

    public Sprite[] GetSprite(int index) {
        return GameData.spriteData.GetSprite(GetInt(index, "resource"));
    }
}
