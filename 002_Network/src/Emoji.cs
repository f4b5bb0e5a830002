/*
 * Loads emoji textures from Resources when they are requested and packs them into an atlas
 * inherited from SingleAtlas. RequestSymbolsIntexture remembers every emoji hunk it sees and hands
 * the unloaded ones to GenerateStyles. GenerateStyles loads each texture, registers its atlas rect
 * and flushes it at once. If a hunk is still not loaded after its flush, all remembered hunks are
 * packed again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Emoji : SingleAtlas
{
    public static Emoji instance;

    private const int EMOJI_SIZE = 64;

    /// <summary>
    /// Every emoji hunk ever requested, kept once each, so that a failed pack can repack all of
    /// them.
    /// </summary>
    private List<CharHunk> m_Styles = new List<CharHunk>();

    static Emoji()
    {
        PluginUtility.CreateSinglton<Emoji>();
    }

    void Awake()
    {
        instance = this;
        Init();
    }

    public void RequestSymbolsIntexture(UIString _String)
    {
        List<CharHunk> Symbols = new List<CharHunk>();
        foreach (CharHunk hunk in _String)
        {
            if (hunk.IsEmoji)
            {
                if (!m_Styles.Contains(hunk))
                {
                    m_Styles.Add(hunk);
                }

                if (!StyleIsLoaded(hunk.Hunk))
                {
                    Symbols.Add(hunk);
                }
            }
        }
        GenerateStyles(Symbols, true);
    }

    /// <summary>
    /// Ignores _Height and passes EMOJI_SIZE + 2, that is 66, as the packer's second argument.
    /// </summary>
    protected override RectanglePacker CrtRectanglePacker(int _Width, int _Height)
    {
        return new StraightPacker(_Width, EMOJI_SIZE + 2);
    }

    protected override void Defragmentation(bool _Force = true)
    {
        Print.LogWarning(name + " defragmentation");

        ClearImagesFromMemory();
    }

    /// <summary>
    /// _Root is true only for the outer call. It mutes rebuild events for the whole pass, nested
    /// repacks included, and fires one pending rebuild at the end.
    /// </summary>
    private void GenerateStyles(List<CharHunk> _Hunks, bool _Root)
    {
        if (_Root)
        {
            m_MuteRebuildEvent = true;
        }
        foreach (CharHunk hunk in _Hunks)
        {
            if (!StyleIsLoaded(hunk.Hunk))
            {

                Texture2D tex = LoadEmojiTex(hunk);
                // A missing resource skips the hunk, which stays unloaded until a later request.
                if (tex == null)
                {
                    continue;
                }

                UIAtlasRect info = null;
                if (!m_Sprites.TryGetValue(hunk.Hunk, out info))
                {
                    m_Sprites.Add(hunk.Hunk, info = new UIAtlasRect(UIScaleMode.StretchToFill));
                }
                info.Loaded = true;

                FlushImmidiate(new UIRuntimeAtlas.TexturePackOrder(hunk.Hunk, tex, info, EMOJI_SIZE, DestroyEmoji));

                //If emoji is too big
                if (!StyleIsLoaded(hunk.Hunk))
                {
                    // A hunk that is still not loaded after its flush restarts packing with every
                    // remembered hunk. The break ends this loop because the nested pass covers the
                    // rest.
                    GenerateStyles(m_Styles, false);
                    break;
                }
            }
        }
        if (_Root)
        {
            m_MuteRebuildEvent = false;
            if (m_RebuildRequest)
            {
                InvokeRebuildEvent();
            }
        }
    }

    private void DestroyEmoji(Texture2D _Texture)
    {
        UIRuntimeAtlas.TexturePackOrder.Unload(_Texture);
    }

    private Texture2D LoadEmojiTex(CharHunk _Hunk)
    {
        return Resources.Load("Emoji/" + _Hunk.EmojiStyle) as Texture2D;
    }
}
