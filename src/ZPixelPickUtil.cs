/*
 * Pixel-selection helpers over a ZPixelLevel grid. One is a flood fill grouped into distance rings
 * of same-brush pixels. The other is a corner-trimmed square around a point, sorted nearest first.
 * Both filter positions through PixelIndex.Valid.
 */
using System.Collections.Generic;
using UnityEngine;

public static class ZPixelPickUtil
{
    /// <summary>
    /// Breadth-first fill over 4-connected pixels whose brush equals start's; entry 0 is {start}
    /// and entry k holds the pixels first reached in k steps. E.g. a straight run of three
    /// same-brush pixels from one end gives [{p0},{p1},{p2}].
    /// </summary>
    public static List<PixelIndex[]> GetBucketPixels(ZPixelLevel level, PixelIndex start)
    {
        // Flattened as x * Height + y; marking pixels when they are queued keeps any pixel from
        // entering two layers.
        bool[] visited = new bool[level.Width * level.Height];
        short brush = level.GetBrush(start);

        List<PixelIndex[]> buckets = new List<PixelIndex[]>();

        List<PixelIndex> attached = new List<PixelIndex>();
        attached.Add(start);
        visited[start.x * level.Height + start.y] = true;

        Vector2Int[] offsets = new Vector2Int[]
        {
            Vector2Int.left, Vector2Int.right, Vector2Int.up, Vector2Int.down,
        };

        while (attached.Count > 0)
        {
            // Snapshot the frontier as one layer before clearing, since attached is reused to
            // collect the next layer.
            PixelIndex[] savedList = attached.ToArray();
            buckets.Add(savedList);
            attached.Clear();

            foreach (PixelIndex pixel in savedList)
            {
                foreach (Vector2Int offset in offsets)
                {
                    PixelIndex near = new PixelIndex(pixel.x + offset.x, pixel.y + offset.y);
                    int index = near.x * level.Height + near.y;

                    // && short-circuits, so visited is read only after Valid passes for the
                    // neighbour.
                    if (near.Valid(level) && !visited[index])
                    {
                        if (level.GetBrush(near) == brush)
                        {
                            visited[index] = true;
                            attached.Add(near);
                        }
                    }
                }
            }
        }

        return buckets;
    }

    /// <summary>
    /// Keeps valid pixels in the (2*size+1) square whose Manhattan distance d is at most 2*size -
    /// corner. With size 2 and corner 1 only the four d=4 corners go; corner ≤ 0 drops nothing,
    /// since d ≤ 2*size.
    /// </summary>
    public static List<PixelIndex> GetBombPixels(ZPixelLevel level, PixelIndex start, int size, int corner)
    {
        List<PixelIndex> residual = new List<PixelIndex>();

        for (int x = start.x - size; x <= start.x + size; x++)
        {
            for (int y = start.y - size; y <= start.y + size; y++)
            {
                PixelIndex added = new PixelIndex(x, y);

                if (!added.Valid(level))
                    continue;

                int d = Mathf.Abs(x - start.x) + Mathf.Abs(y - start.y);

                if (size * 2 - d < corner)
                    continue;

                residual.Add(added);
            }
        }

        // Nearest first by Manhattan distance; List.Sort is not stable, so equal-distance pixels
        // come in no set order.
        residual.Sort((a, b) =>
        {
            int disA = Mathf.Abs(a.x - start.x) + Mathf.Abs(a.y - start.y);
            int disB = Mathf.Abs(b.x - start.x) + Mathf.Abs(b.y - start.y);

            return disA - disB;
        });

        return residual;
    }
}
