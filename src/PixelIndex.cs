/*
 * Integer x/y pixel coordinate that can be bounds-checked against a level; (-1, -1) means no
 * pixel.
 */
using UnityEngine;

//像素索引 - 由x、y两个分量组成
public struct PixelIndex
{
	public int x;
	public int y;

    public PixelIndex(int ix,int iy)
    {
        x = ix;
        y = iy;
    }

    public bool Valid(ZPixelLevel level)
    {
        // Valid only for 0 <= x < Width and 0 <= y < Height.
        if(x < 0 || y < 0)
        {
            return false;
        }
        if(x >= level.Width || y >= level.Height)
        {
            return false;
        }
        return true;
    }

    public static PixelIndex NonePixelIndex()
    {
        return new PixelIndex(-1, -1);
    }
}
