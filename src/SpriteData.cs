using UnityEngine;

public class SpriteData : DataTable {

    public SpriteData(string[][] data) : base(data) {}

    /// <summary>
    /// Loads the sprites of the row's "path" resource.
    /// </summary>
    public Sprite[] GetSprite(int index) {
        return Resources.LoadAll<Sprite>(GetString(index, "path"));
    }
}
