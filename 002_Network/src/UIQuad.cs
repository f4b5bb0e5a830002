/*
 * Holds one sprite quad: its rectangle, the UV at each corner, a color mask, a two-component extra
 * value and an optional metadata string.
 */
using System;
using System.Linq;
using UnityEngine;

public class UIQuad
{
    public UIQuad(Rect _Position, Vector2 _ExtData, Vector2 _TopLeftUV, Vector2 _TopRightUV, Vector2 _BottomRightUV, Vector2 _BottomLeftUV, Color _ColorMask, string _MetaData = null)
    {
        Position        = _Position;
        ExtData         = _ExtData;
        MetaData        = _MetaData;
        ColorMask       = _ColorMask;
        TopLeftUV       = _TopLeftUV;
        TopRightUV      = _TopRightUV;
        BottomRightUV   = _BottomRightUV;
        BottomLeftUV    = _BottomLeftUV;
    }

    public Rect     Position        { get; set; }
    public string   MetaData        { get; set; }
    public Vector2  ExtData         { get; set; }
    public Color    ColorMask       { get; set; }
    public Vector2  TopLeftUV       { get; set; }
    public Vector2  TopRightUV      { get; set; }
    public Vector2  BottomRightUV   { get; set; }
    public Vector2  BottomLeftUV    { get; set; }
    /// <summary>
    /// Parses only the first space-separated token of MetaData: "12 a" gives 12, and "a 12" gives
    /// null.
    /// </summary>
    public int?     CharacterPosition()
    {
        int Result = 0;
        if (int.TryParse(MetaData.Split(' ').First(), out Result))
        {
            return Result;
        }

        return null;
    }
}
