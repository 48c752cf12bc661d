/*
 * Checks the CSV tables and map grids the game reads: DataTable lookups by id and column, integer
 * lists split out of bar-separated cells, and maps whose rows stack four layers of equal height.
 * The second test walks area ids 1000 to 1060, loads each area's map through its path column, and
 * checks the start cell, the exits and the sprite of every first-layer block.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class DataTests
{
    [Fact]
    public void TablesReadIdsColumnsIntListsAndStackedGrids()
    {
        var upgrades = new DataTable(TableHandler.LoadCSV("data/upgrade_data"));
        Assert.Equal(20, upgrades.GetInt(2, "exp"));
        Assert.Equal("0|1|2", upgrades.GetString(3, "advantage"));
        // GetIntList splits such a cell into numbers; row 4 gives 0 to 3.
        Assert.Equal(new[] { 0, 1, 2, 3 }, upgrades.GetIntList(4, "advantage"));
        int[,] start = TableHandler.ToInt(TableHandler.LoadCSV("maps/start"));
        // The 24 rows are four layers of 6, so row 6 + 3 below is row 3 of the second layer.
        Assert.Equal(new[] { 24, 6 }, new[] { start.GetLength(0), start.GetLength(1) });
        Assert.Equal(401, start[1, 3]);
        Assert.Equal(2, start[6 + 3, 2]);
    }

    [Fact]
    public void EveryAreaStartsLevelWithSolidExitsOfKnownBlocks()
    {
        var areas = new DataTable(TableHandler.LoadCSV("data/area_data"));
        var blocks = new DataTable(TableHandler.LoadCSV("data/block_data"));
        var sprites = new SpriteData(TableHandler.LoadCSV("data/sprite_data"));
        for (int id = 1000; id <= 1060; id++)
        {
            int[,] map = TableHandler.ToInt(TableHandler.LoadCSV(areas.GetString(id, "path")));
            // h is one layer's height, a quarter of the rows.
            int h = map.GetLength(0) / 4, w = map.GetLength(1), start = areas.GetInt(id, "start");
            int direction = areas.GetInt(id, "direction");
            Assert.Contains(direction, new[] { 2, 3 });
            // Direction 2 checks column 0 of row start in the second layer, and direction 3 checks
            // column start on that layer's last row; either cell must be 0.
            Assert.Equal(0, direction == 2 ? map[h + start, 0] : map[h + h - 1, start]);
            // Area 1000 is exempt from the exit checks.
            if (id > 1000)
            {
                Assert.NotEqual(0, map[areas.GetInt(id, "end0"), w - 1]);
                Assert.NotEqual(0, map[0, areas.GetInt(id, "end1")]);
            }
            for (int i = 0; i < h; i++)
                for (int j = 0; j < w; j++)
                    Assert.Single(sprites.GetSprite(blocks.GetInt(map[i, j], "resource")));
        }
        Assert.Single(sprites.GetSprite(blocks.GetInt(301, "resource")));
    }
}
