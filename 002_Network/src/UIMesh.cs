/*
 * Builds a Unity mesh of textured quads from a list of sprite configs, four vertices per sprite,
 * and can later rewrite only the vertex colors. Generate walks the configs in list order and gives
 * each sprite a global quad index. That index fixes where the sprite's vertices, UVs and colors
 * land, while its triangles go into the submesh its config names. UpdateColor repeats the same
 * walk, so it needs the same configs, in the same order and with the same sprite counts, that
 * built the mesh. Null configs are skipped in every pass.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIMesh
{
    /// <summary>
    /// A batch of sprites that share a submesh, a tint, a position offset and a UV offset.
    /// </summary>
    public class Config
    {
        public List<UIQuad> Sprites;
        public int          Mesh;
        public Color        Color   = Color.white;
        public Vector3      PosOffs = Vector3.zero;
        public Vector2      TexOffs = Vector2.zero;
        /// <summary>
        /// When set, each sprite's ColorMask is multiplied component by component into Color.
        /// </summary>
        public bool         UseMask = false;
    }

    /// <summary>
    /// Rewrites per-vertex colors without touching geometry: all four corners of a sprite get the
    /// config color, masked when UseMask is set.
    /// </summary>
    public static void UpdateColor(Mesh _Mesh, List<Config> _Configs, ref Color[] _Colors)
    {
        int SpritesCount = 0;
        foreach (var It in _Configs)
        {
            if (It != null)
            {
                SpritesCount += It.Sprites.Count;
            }
        }

        // An array passed in is reused as it is, so it must already hold four entries per sprite,
        // as the one Generate hands back does.
        if (_Colors == null)
        {
            _Colors     = new Color[SpritesCount * 4];
        }

        int OffsIndex = 0;
        foreach (Config It in _Configs)
        {
            if (It == null)
            {
                continue;
            }

            for (int i = 0; i < It.Sprites.Count; i++)
            {
                int Index = OffsIndex + i;
                Color Col = It.Color;

                if(It.UseMask)
                {
                    Col *= It.Sprites[i].ColorMask;
                }

                _Colors[Index * 4 + 0] = Col;
                _Colors[Index * 4 + 1] = Col;
                _Colors[Index * 4 + 2] = Col;
                _Colors[Index * 4 + 3] = Col;
            }

            OffsIndex += It.Sprites.Count;
        }

        _Mesh.colors = _Colors;
    }

    /// <summary>
    /// Rebuilds the whole mesh and returns its vertex count, four per sprite; the color array it
    /// fills is returned through _Color so UpdateColor can reuse it.
    /// </summary>
    public static int Generate(Mesh _Mesh, UIReflectType _Reflect, List<Config> _Configs, ref Color[] _Color)
    {
        int SpritesCount = 0;
        int MeshCount    = CountMeshes(_Configs);
        foreach (var It in _Configs)
        {
            if(It != null)
            {
                SpritesCount += It.Sprites.Count;
            }
        }

        Vector3[]   Vertices    = new Vector3[SpritesCount * 4];
        Vector2[]   UVs         = new Vector2[SpritesCount * 4];
        Vector2[]   UV2         = new Vector2[SpritesCount * 4];
        _Color                  = new Color[SpritesCount * 4];
        // VertQty counts sprites per submesh; at six indices per sprite, it sizes each submesh's
        // index array.
        int[]       VertQty     = new int[MeshCount];
        foreach (var It in _Configs)
        {
            if (It != null)
            {
                VertQty[It.Mesh] += It.Sprites.Count;
            }
        }

        int[][]     Indices     = new int[MeshCount][];

        for (int m = 0; m < MeshCount; m++)
        {
            Indices[m] = new int[VertQty[m] * 6];
        }

        int OffsIndex           = 0;
        // Per submesh, the number of quads written so far, which is the next free six-index slot
        // in that submesh.
        int[] IndexSrpite       = new int[MeshCount];
        foreach (var It in _Configs)
        {
            if(It == null) {
                continue;
            }
            int Mesh = It.Mesh;
            for (int i = 0; i < It.Sprites.Count; i++)
            {
                int Index        = OffsIndex      + i;
                UIQuad Sprite    = It.Sprites[i];

                Color Col        = It.Color;
                if(It.UseMask)
                {
                    Col *= Sprite.ColorMask;
                }
                _Color[Index * 4 + 0] = Col;
                _Color[Index * 4 + 1] = Col;
                _Color[Index * 4 + 2] = Col;
                _Color[Index * 4 + 3] = Col;
                // Corner order is the same for every quad: slot 0 is TopLeftUV at (xMin, yMin), 1
                // is BottomLeftUV at (xMin, yMax), 2 is BottomRightUV at (xMax, yMax), 3 is
                // TopRightUV at (xMax, yMin).
                UVs[Index * 4 + 0]    = Sprite.TopLeftUV      + It.TexOffs;
                UVs[Index * 4 + 1]    = Sprite.BottomLeftUV   + It.TexOffs;
                UVs[Index * 4 + 2]    = Sprite.BottomRightUV  + It.TexOffs;
                UVs[Index * 4 + 3]    = Sprite.TopRightUV     + It.TexOffs;

                UV2[Index * 4 + 0]    = Sprite.ExtData;
                UV2[Index * 4 + 1]    = Sprite.ExtData;
                UV2[Index * 4 + 2]    = Sprite.ExtData;
                UV2[Index * 4 + 3]    = Sprite.ExtData;

                float x0 = Sprite.Position.xMin;
                float x1 = Sprite.Position.xMax;
                float y0 = Sprite.Position.yMin;
                float y1 = Sprite.Position.yMax;

                Vertices[Index * 4 + 0]  = new Vector3(x0, y0, 0) + It.PosOffs;
                Vertices[Index * 4 + 1]  = new Vector3(x0, y1, 0) + It.PosOffs;
                Vertices[Index * 4 + 2]  = new Vector3(x1, y1, 0) + It.PosOffs;
                Vertices[Index * 4 + 3]  = new Vector3(x1, y0, 0) + It.PosOffs;
                // Logs the submesh and its counters when the slot would start past the end of that
                // submesh's index array.
                if (Indices[Mesh].Length <= IndexSrpite[Mesh] * 6)
                {
                    Print.LogError("m: " + Mesh + " Count: " + Indices[Mesh].Length + " IndexSrpite: " + IndexSrpite[Mesh]);
                }
                // Two triangles per quad, corners (0, 1, 3) and (3, 1, 2). Example: config A (Mesh
                // 0, two sprites), then B (Mesh 1, one sprite), then C (Mesh 0, one sprite) give C
                // global index 3, so its vertices are 12 to 15 and it writes 12, 13, 15, 15, 13,
                // 14 into entries 12 to 17 of submesh 0.
                Indices[Mesh][IndexSrpite[Mesh] * 6 + 0] = Index * 4 + 0;
                Indices[Mesh][IndexSrpite[Mesh] * 6 + 1] = Index * 4 + 1;
                Indices[Mesh][IndexSrpite[Mesh] * 6 + 2] = Index * 4 + 3;

                Indices[Mesh][IndexSrpite[Mesh] * 6 + 3] = Index * 4 + 3;
                Indices[Mesh][IndexSrpite[Mesh] * 6 + 4] = Index * 4 + 1;
                Indices[Mesh][IndexSrpite[Mesh] * 6 + 5] = Index * 4 + 2;
                IndexSrpite[Mesh]++;
            }

            OffsIndex += It.Sprites.Count;
        }

        if(_Reflect != UIReflectType.None) {
            ReflectVertices(_Reflect, Vertices);
        }
           
            // Clearing first lets a smaller vertex array be assigned without the old triangles
            // referring past its end.
            _Mesh.Clear();

        _Mesh.vertices = Vertices;
        _Mesh.uv       = UVs;
        _Mesh.uv2       = UV2;
        _Mesh.colors   = _Color;

        _Mesh.subMeshCount = MeshCount;
        for (int m = 0; m < MeshCount; m++)
        {
            _Mesh.SetTriangles(Indices[m], m);
        }

        _Mesh.RecalculateBounds();

        return Vertices.Length;
    }

    /// <summary>
    /// Returns one more than the largest Mesh index among non-null configs, and never less than 1,
    /// so an empty list still yields one submesh.
    /// </summary>
    private static int CountMeshes(List<Config> _Configs)
    {
        int MeshCount = 1;
        foreach (var It in _Configs)
        {
            if (It != null && MeshCount < It.Mesh + 1)
            {
                MeshCount = It.Mesh + 1;
            }
        }
        return MeshCount;
    }

    /// <summary>
    /// Mirrors every vertex across the center of the vertices' bounding box on one axis: with min.x
    /// 0 and max.x 100, x 20 becomes 80. Any other reflect value leaves positions as they are.
    /// </summary>
    private static void ReflectVertices(UIReflectType _Reflect, Vector3[] _Vertices)
    {
        Vector3 min = new Vector3(Mathf.Infinity, Mathf.Infinity, Mathf.Infinity);
        Vector3 max = new Vector3(Mathf.NegativeInfinity, Mathf.NegativeInfinity, Mathf.NegativeInfinity);

        foreach (var v in _Vertices)
        {
            min = Vector3.Min(min, v);
            max = Vector3.Max(max, v);
        }

        for (int i = 0; i < _Vertices.Length; i++)
        {
            Vector3 vertex = _Vertices[i];

            switch (_Reflect)
            {
                case UIReflectType.Horizontal:
                    vertex.x = max.x - vertex.x + min.x;
                    break;

                case UIReflectType.Vertical:
                    vertex.y = max.y - vertex.y + min.y;
                    break;
            }

            _Vertices[i] = vertex;
        }
    }
}
