/*
 * Draws the poker table as a 3D mesh loaded from Resources and fitted to this node's rect. Its
 * materials are wrapped as UI materials, and its texture comes from an atlas sprite named by the
 * style. Create loads and places the mesh, wraps the materials and registers OnSpriteUpdate with
 * the AtlasManager. OnSpriteUpdate stores the delivered sprite and pushes its atlas texture and UV
 * rect into the renderer's materials. The Sprite, SpriteEnabled and SpriteOnScreen setters keep
 * the sprite's link, enabled and on-screen counters in step with this node. Each counter is raised
 * once while the node holds it and lowered on sprite change, disable or destroy.
 */
using System;
using UnityEngine;

public class UIPokerTable : UINode
{
    //-----------------------------------------------------------------------------------
    private const String MESH_FILE_NAME             = "Meshes/Pokerist_Table";
    //-----------------------------------------------------------------------------------
    private UIStyle m_Style                         = null;
    /// <summary>
    /// Stays null if the mesh could not be loaded.
    /// </summary>
    private Renderer m_MeshRenderer                 = null;
    /// <summary>
    /// One UI material wrapper per renderer material, applied every frame in LateUpdate.
    /// </summary>
    private UIMaterial[] m_MaterialDescrs           = null;
    private UIAtlasRect m_Sprite                    = null;
    /// <summary>
    /// This flag and m_SpriteOnScreen record whether this node has added its share to the sprite's
    /// counters, so that share can be removed exactly once.
    /// </summary>
    private bool m_SpriteEnabled                    = false;
    private bool m_SpriteOnScreen                   = false;

    //-----------------------------------------------------------------------------------
    public static UIPokerTable Create(UINode _Group, string _ID, Rect _Rect,
        UIStyle _Style
    )
    {
        // Two-step construction: the object is created under the group first, then the private
        // Create sizes it and loads the mesh.
        UIPokerTable Out    = UITools.CreateObject<UIPokerTable>(_Group, _ID);
        Out.Create(_Rect, _Style);
        return Out;
    }
    //-----------------------------------------------------------------------------------
    protected override void DoAwake()
    {
        base.DoAwake();
        HasMeshes = true;
    }
    //-----------------------------------------------------------------------------------
    protected override void DoEnable()
    {
        base.DoEnable();
        // Enabling and disabling the node adds or removes its share of the sprite's enabled
        // counter.
        SpriteEnabled = true;
    }
    //-----------------------------------------------------------------------------------
    protected override void DoDisable()
    {
        base.DoDisable();
        SpriteEnabled = false;
    }
    //-----------------------------------------------------------------------------------
    protected override void DoDestroy()
    {
        base.DoDestroy();
        // Releasing the sprite first removes the handler and undoes the counters this node added.
        Sprite = null;
        // Unregistering stops AtlasManager from calling OnSpriteUpdate later, which would relink a
        // sprite on a destroyed node.
        AtlasManager.instance.Unregister(OnSpriteUpdate);
    }
    //-----------------------------------------------------------------------------------
    private void Create(Rect _Rect, UIStyle _Style)
    {
        base.Create(_Rect);
        m_Style = _Style;

        UnityEngine.Object originalObject = Resources.Load(MESH_FILE_NAME, typeof(GameObject));
        // On a failed load the method returns before the renderer, the material wrappers and the
        // sprite registration are set up.
        if (originalObject.IsNULL())
        {
            Print.LogError("Cant load table model: " + MESH_FILE_NAME);
            return;
        }
        GameObject obj = (GameObject)GameObject.Instantiate(originalObject);
        // The mesh child takes this node's layer, so any layer-based camera culling treats both
        // alike.
        obj.gameObject.layer = gameObject.layer;
        obj.transform.parent = transform;
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localRotation = Quaternion.identity;

        // MeshFilter.mesh returns this object's own mesh instance; only its bounds are read here.
        Mesh mouldMesh = obj.GetComponent<MeshFilter>().mesh;

        //--------------------------------------------------
        // Scale and move table mesh to rect

        Vector2 meshScale = new Vector2(RectInLCS.width / mouldMesh.bounds.size.x, -RectInLCS.height / mouldMesh.bounds.size.y);
        // The y scale is negative, which flips the mesh vertically into the rect's y direction.
        // Example: a 1000 by 500 rect and mesh bounds of 10 by 5 centred at (1, 0) give scale
        // (100, -100). The position is the rect centre minus (100, 0), so the scaled mesh centre
        // lands on the rect centre.
        obj.transform.localPosition = obj.transform.localPosition.SetXY((RectInLCS.center - Vector2.Scale((Vector2)mouldMesh.bounds.center, meshScale)).ToVector3());
        obj.transform.localScale = obj.transform.localScale.SetXY(new Vector3(RectInLCS.width / mouldMesh.bounds.size.x, -RectInLCS.height / mouldMesh.bounds.size.y, 1));

        m_MeshRenderer = obj.GetComponent<Renderer>();

        m_MaterialDescrs = new UIMaterial[m_MeshRenderer.materials.Length];
        for (int i = 0; i < m_MeshRenderer.materials.Length; i++)
        {
            Material material = m_MeshRenderer.materials[i];
            // Records whether the mesh's material was authored with the opaque UI shader; the
            // shader chooser below relies on this.
            bool isOpaque = material.shader.name == "UI/Opaque";
            // The creator hands back the renderer's own material. The shader chooser picks
            // UI/Blend when blending is forced or the material was not opaque, and UI/Opaque
            // otherwise.
            m_MaterialDescrs[i] = UIRender.AllocMaterial(
                new UISpecialMaterial(
                    (UIMaterial _Material) => // Material creator
                    {
                        return material;
                    },
                    (UIMaterial _Material, bool _forceBlendMode) =>
                    {
                        return Shader.Find("UI/" + (_forceBlendMode || !isOpaque ? "Blend" : "Opaque"));
                    },
                    GetAttributes()));

            m_MeshRenderer.materials[i] = m_MaterialDescrs[i].Material;
        }


            // A sprite is registered only for a real style that names an image or supplies a
            // sprite request; otherwise the materials keep their own textures.
            if (m_Style != null && m_Style != UIStyle.none)
            {
                UIStyleState StyleState = m_Style.GetStyleState(UIStyleStateType.Normal);

                string SpriteName = StyleState.ImageName;
                ImageRequest SpriteRequest = StyleState.SpriteRequest;
                UIScaleMode ScaleMode = StyleState.ScaleMode;

                if (!string.IsNullOrEmpty(SpriteName) || SpriteRequest != null)
                {
                    AtlasManager.instance.Register(SpriteName, ScaleMode, SpriteRequest, OnSpriteUpdate);
                }
            }
            
        // Applies the material wrappers once right away; Unity then calls LateUpdate on this
        // component every frame.
        LateUpdate();

        // These flags are raised after registration. A sprite delivered during Register is linked
        // while both flags are still false, and these setters then add the counters.
        SpriteEnabled = true;
        SpriteOnScreen = true;
    }
    //-----------------------------------------------------------------------------------
    private bool SpriteEnabled
    {
        get { return m_SpriteEnabled; }
        set
        {
            // Setting the same value again is ignored, so the counter never moves twice for one
            // state.
            if (m_SpriteEnabled == value)
            {
                return;
            }

            // Without a sprite only the flag is recorded; the Sprite setter adds the counter when
            // a sprite arrives.
            if (Sprite != null)
            {
                if (value)
                {
                    Sprite.EnabledCounter++;
                }
                else
                {
                    Sprite.EnabledCounter--;
                }
            }
            m_SpriteEnabled = value;
        }
    }
    //-----------------------------------------------------------------------------------
    private bool SpriteOnScreen
    {
        get { return m_SpriteOnScreen; }
        set
        {
            if (m_SpriteOnScreen == value)
            {
                return;
            }

            if (Sprite != null)
            {
                if (value)
                {
                    Sprite.OnScreenCounter++;
                }
                else
                {
                    Sprite.OnScreenCounter--;
                }
            }
            m_SpriteOnScreen = value;
        }
    }
    //-----------------------------------------------------------------------------------
    private UIAtlasRect Sprite
    {
        get { return m_Sprite; }
        set
        {
            if (m_Sprite == value)
            {
                return;
            }
            // The old sprite is released with its handler removed, its link dropped, and the
            // enabled and on-screen counters undone as far as the flags had raised them.
            if (m_Sprite != null)
            {
                m_Sprite.OnValidChanged -= OnSpriteUpdate;
                m_Sprite.LinkCounter--;
                if (SpriteEnabled)
                {
                    m_Sprite.EnabledCounter--;
                }
                if (SpriteOnScreen)
                {
                    m_Sprite.OnScreenCounter--;
                }
            }
            m_Sprite = value;
            // The new sprite gets the same three counters, according to the current flags.
            if (value != null)
            {
                value.OnValidChanged += OnSpriteUpdate;
                value.LinkCounter++;
                if (SpriteEnabled)
                {
                    value.EnabledCounter++;
                }
                if (SpriteOnScreen)
                {
                    value.OnScreenCounter++;
                }
            }
        }
    }
    //-----------------------------------------------------------------------------------
    private void OnSpriteUpdate(UIAtlasRect _Sprite)
    {
        // Assigning through the setter moves the handler and counters to the delivered sprite; a
        // null sprite just releases the old one.
        Sprite      = _Sprite;

        // Textures are pushed only once the sprite is valid. An invalid sprite stays linked, and
        // its OnValidChanged calls back here when its state changes.
        if (Sprite != null && Sprite.Valid && m_Style != null && m_MeshRenderer != null)
        {
            Rect uv = _Sprite.GetUV();
            foreach (Material material in m_MeshRenderer.sharedMaterials)
            {
                if (material != null)
                {
                    // The sprite's UV rect inside the atlas is passed as a Vector4 under
                    // _MainTex_Mat, next to the atlas texture itself.
                    material.SetVector("_MainTex_Mat", uv.ToVector4());
                    material.SetTexture("_MainTex", _Sprite.Atlas.Texture);
                }
            }
        }
    }
    //---------------------------------------------------------------------------------------
    private void LateUpdate()
    {
        // Each wrapper's Apply runs once per frame and once at the end of Create.
        foreach (var material in m_MaterialDescrs)
        {
            material.Apply();
        }
    }
}
