/*
 * Keeps one quad per level cell in a single mesh and recolors cells by rewriting per-vertex
 * colors. UV channel 1 carries a second per-vertex Vector4 that GetColor computes alongside each
 * color, for the material's shader. Init must run once per level before Redraw, ToInitGray or
 * PlayHistory, because those reuse _colorBuffer and _color2Buffer sized for that level. Cell (x,y)
 * owns vertices 4·(y·width+x) to 4·(y·width+x)+3, and every method fills all four with the same
 * values.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class ZGridMesh : ZComponentBase
{
    Mesh _mesh;
    Color32[] _colorBuffer;
    /// <summary>
    /// _color2Buffer is a List because Mesh.SetUVs takes List&lt;Vector4&gt;. Its order must match
    /// the vertex order, which holds because every fill loop runs y then x.
    /// </summary>
    List<Vector4> _color2Buffer;

    Color _selectedColor = new Color(0.7f, 0.7f, 0.7f, 0.7f);

    /// <summary>
    /// For a painted cell, a correct color keeps its RGBA alpha and ignores the alpha argument. A
    /// wrong color fades from 0.7 to 1 on a cell of the selected brush, or from 0.5 to 1 otherwise.
    /// An unpainted cell is shown as the grey of its raw color.
    /// </summary>
    public Color GetColor(ZPixelLevel level, int x, int y, float alpha, out Vector4 ga)
    {
        Color color;
        short brush = level.GetBrush(x, y);
        short userPaintColor = ZPixelLevelManager.Instance.GetUserPaintColor(level, x, y); 
        if (userPaintColor != 0)
        {
            color = level.ColorOfBrush(userPaintColor).RGBA();
            ga = color;
            if (userPaintColor != brush)
            {
                if (brush == level.CurrentBrush && brush != 0)
                {
                    color.a = 0.7f + 0.3f * alpha;
                    ga.w = 0.7f;
                }
                else
                {
                    color.a = 0.5f + 0.5f * alpha;
                    ga.w = 0.5f;
                }
            }
        }
        else
        {
            SerializableColor rawColor = level.GetRawColor(x, y);
            color = rawColor.Gray();

            // An unpainted cell of the selected brush blends toward _selectedColor as alpha drops:
            // alpha 1 gives pure grey with a = 1, and alpha 0 gives _selectedColor with a = 0.5.
            if (brush == level.CurrentBrush && brush != 0)
            {
                color = _selectedColor * (1 - alpha) + color * alpha;
                ga = color;
                color.a = 0.5f + (alpha - 0.5f) * alpha;
                ga.w = 0.5f;
            }
            else
            {
                ga = color;
                // ga.w separates the cases: 0 for unpainted cells of other brushes, 0.5 or 0.7 for
                // the highlighted and wrong cases, and the color's own alpha for correct cells.
                ga.w = 0;
                color.a = alpha;
            }
        }
        return color;
    }

    public void Init(ZPixelLevel level)
    {        
        int width = level.Width, height = level.Height;

        int count = width * height;

        Vector3[] vertices = new Vector3[count * 4];
        int[] triangles = new int[count * 6];// 6 vertices( 3 per triangle, 2 triangles )
        Vector2[] uvs = new Vector2[vertices.Length];
        _colorBuffer = new Color32[vertices.Length];
        _color2Buffer = new List<Vector4>();
               
        for (int y = 0; y < height; ++y)
        {
            for (int x = 0; x < width; ++x)
            {
                int index = y * width + x;
                int baseVertexIndex = index * 4;
                int baseTriangleIndex = index * 6;

                /** set vertices*/
                vertices[baseVertexIndex] = new Vector3(x, y, 0);
                // Vertices sit on integer coordinates, so a cell spans exactly one local unit.
                // ZGameScene's scale then sets its world size.
                vertices[baseVertexIndex + 1] = new Vector3(x + 1, y, 0);
                vertices[baseVertexIndex + 2] = new Vector3(x, y + 1, 0);
                vertices[baseVertexIndex + 3] = new Vector3(x + 1, y + 1, 0);

                /** set uvs */
                Vector2 uv = level.TexCoordinate(x, y);
                // Each quad samples a span 1/32 wide ending at the cell's TexCoordinate x, across
                // the texture's full height.
                float w = 1.0f / 32;
                uvs[baseVertexIndex] = new Vector2(uv.x - w, 0);
                uvs[baseVertexIndex + 1] = new Vector2(uv.x, 0);
                uvs[baseVertexIndex + 2] = new Vector2(uv.x - w, 1);
                uvs[baseVertexIndex + 3] = new Vector2(uv.x, 1);

                /** set colors */
                Vector4 ga;
                Color color = GetColor(level, x, y, 1.0f, out ga);
                _colorBuffer[baseVertexIndex] = color;
                _colorBuffer[baseVertexIndex + 1] = color;
                _colorBuffer[baseVertexIndex + 2] = color;
                _colorBuffer[baseVertexIndex + 3] = color;             
                _color2Buffer.Add(ga);
                _color2Buffer.Add(ga);
                _color2Buffer.Add(ga);
                _color2Buffer.Add(ga);           
                /** set triangles */
                triangles[baseTriangleIndex] = baseVertexIndex;
                // Triangles (0,2,3) and (0,3,1) split the quad along its diagonal with the same
                // winding.
                triangles[baseTriangleIndex + 1] = baseVertexIndex + 2;
                triangles[baseTriangleIndex + 2] = baseVertexIndex + 3;
                triangles[baseTriangleIndex + 3] = baseVertexIndex;
                triangles[baseTriangleIndex + 4] = baseVertexIndex + 3;
                triangles[baseTriangleIndex + 5] = baseVertexIndex + 1;
            }
        }

        _mesh = new Mesh()
        {
            vertices = vertices,
            triangles = triangles,
            colors32 =  _colorBuffer,//set vertex color
            uv = uvs,
            name = "mesh"
        };

        /** how to set UV for shader !!! 2015年3月8日*/
        _mesh.SetUVs(1, _color2Buffer);
        gameObject.GetComponent<MeshFilter>().mesh = _mesh;
    }
   
	public void Redraw( ZPixelLevel level, float alpha, bool updateGlass)
	{
        int vertexCount = level.Width * level.Height * 4;
        
        // Channel 1 is rebuilt only when updateGlass is true. Otherwise the previous ga values
        // stay, even though GetColor still computes them.
        if ( updateGlass )
            _color2Buffer.Clear();

		for(int y = 0; y < level.Height; ++y)
		{
			for(int x =0; x < level.Width; ++x)
			{
				int index = y * level.Width + x;
				int baseVertexIndex = index * 4;
                Vector4 ga;
                Color color = GetColor( level, x, y, alpha , out ga);
				_colorBuffer[baseVertexIndex] = color;
				_colorBuffer[baseVertexIndex + 1] = color;
				_colorBuffer[baseVertexIndex + 2] = color;
				_colorBuffer[baseVertexIndex + 3] = color;                
                
                if(updateGlass)
                {
                    _color2Buffer.Add(ga);
                    _color2Buffer.Add(ga);
                    _color2Buffer.Add(ga);
                    _color2Buffer.Add(ga);
                }

			}
		}
 
        _mesh.colors32 = _colorBuffer;

        if (updateGlass)
        {
            _mesh.SetUVs(1, _color2Buffer);
        }

	}

    /// <summary>
    /// Writes only vertex colors, so UV channel 1 keeps whatever the last Redraw left there.
    /// </summary>
    public void ToInitGray( ZPixelLevel level )
    {
        int vertexCount = level.Width * level.Height * 4;

        for (int y = 0; y < level.Height; ++y)
        {
            for (int x = 0; x < level.Width; ++x)
            {
                int index = y * level.Width + x;
                int baseVertexIndex = index * 4;  

                SerializableColor rawColor = level.GetRawColor(x, y);
                Color color = rawColor.Gray();

                _colorBuffer[baseVertexIndex] = color;
                _colorBuffer[baseVertexIndex + 1] = color;
                _colorBuffer[baseVertexIndex + 2] = color;
                _colorBuffer[baseVertexIndex + 3] = color;
            }
        }

        _mesh.colors32 = _colorBuffer;
    }

    /// <summary>
    /// Cells whose paint-data index is in show take their raw target color, not the user's paint.
    /// All other cells are grey, so a replay shows the target picture emerging.
    /// </summary>
    public void PlayHistory(ZPixelLevel level, HashSet<int> show)
    {
        int vertexCount = level.Width * level.Height * 4;

        for (int y = 0; y < level.Height; ++y)
        {
            for (int x = 0; x < level.Width; ++x)
            {
                int index = y * level.Width + x;
                int baseVertexIndex = index * 4;

                Color color = Color.white;
                if (show.Contains(ZPixelLevelManager.Instance.PaintDataIndex(level, x, y)))
                {
                    color = level.GetRawColor(x, y).RGBA();
                }
                else
                {
                    color = level.GetRawColor(x, y).Gray();
                }

                _colorBuffer[baseVertexIndex] = color;
                _colorBuffer[baseVertexIndex + 1] = color;
                _colorBuffer[baseVertexIndex + 2] = color;
                _colorBuffer[baseVertexIndex + 3] = color;
            }
        }

        _mesh.colors32 = _colorBuffer;
    }
}
