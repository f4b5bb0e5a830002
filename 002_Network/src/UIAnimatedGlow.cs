/*
 * Shows a glow made of stacked images that each spin around the node's center and have their alpha
 * set on every frame. Each SpriteConfig supplies an image style and two functions of (time,
 * deltaTime): one returns the degrees to rotate this frame, the other the alpha to apply. Create
 * adds one full-size image per config in order, then Animate starts one coroutine per config.
 * Animate runs at creation and again from DoEnable.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIAnimatedGlow : UINode
{
    private SpriteConfig[] m_SpriteConfig;
    private List<UIImage> m_Sprites = new List<UIImage>();
	
	#region Factory
    public static UIAnimatedGlow Create (UINode _Group, Rect _Rect, SpriteConfig[] _SpriteConfig)
    {
        var animatedGlow = UITools.CreateObject<UIAnimatedGlow>(_Group, "AnimatedGlow");
        animatedGlow.Create(_Rect, _SpriteConfig);
        return animatedGlow;
    }

    /// <summary>
    /// Default glow uses one layer. Its angle step is deltaTime × 5 × max(sin(2t), 0.5) radians
    /// turned into degrees, so it spins at about 286°/s at the peak and never below about 143°/s.
    /// Its alpha stays at 1.
    /// </summary>
    public static UIAnimatedGlow Create (UINode _Group, Rect _Rect)
    {
        var spriteConfig = new SpriteConfig[] 
		{
            new SpriteConfig(UIRender.GetStyle("glowing_part3"), 
			                (float _time, float _deltaTime)=>
							{return _deltaTime * 5 * Mathf.Max(Mathf.Sin(_time * 2),0.5f) * 360f / (2 * Mathf.PI);},
							(float _time, float _deltaTime)=>
							{return 1;})
        };

        var animatedGlow = UITools.CreateObject<UIAnimatedGlow>(_Group, "AnimatedGlow");

        animatedGlow.Create(_Rect, spriteConfig);
        return animatedGlow;
    }
	
	private void Create(Rect _rect, SpriteConfig[] _spriteConfig)
    {
        base.Create(_rect);

        m_SpriteConfig = _spriteConfig;

		foreach (var config in m_SpriteConfig)
		{
			// Each image fills the node's whole rect from the local origin, so turning it about
			// the node's center keeps it centered.
			UIImage sprite = UIImage.Create(this, "image", new Rect(0, 0, Rect.width, Rect.height), config.imageStyle);					
			m_Sprites.Add(sprite);
		}

		Animate();
    }

	#endregion

	public class SpriteConfig
	{
		public UIStyle imageStyle;
		public Func<float, float, float> deltaAngle;
		public Func<float, float, float> deltaAlpha;

		public SpriteConfig(UIStyle _imageStyle, Func<float, float, float> _deltaAngle, Func<float, float, float> _deltaAlpha)
        {
            imageStyle = _imageStyle;
            deltaAngle = _deltaAngle;
			deltaAlpha = _deltaAlpha;
		}
	}

	protected override void DoEnable()
    {
        base.DoEnable();
        Animate();
    }

    private void Animate()
    {
        // DoEnable can run before Create has stored any configs; without this return the loop
        // would dereference null.
        if (m_SpriteConfig == null)
        {
            return;
        }
		
        // Sprites and configs were filled in the same order, so the running index pairs image i
        // with config i.
        int i = 0;
        foreach (var config in m_SpriteConfig)
        {
			StartCoroutine(EndlessMoving(m_Sprites[i++], config.deltaAngle, config.deltaAlpha)); 
        }
    }

    private System.Collections.IEnumerator EndlessMoving(UIImage _sprite, Func<float, float, float> _deltaAngle, 
		Func<float, float, float>_deltaAlpha)
    {
        while (true)
        {
			// The center is read again on each frame, so the rotation follows the node if it
			// moves.
			Vector3 goCenter = new Vector3(RectInWCS.center.x, RectInWCS.center.y, 0);
			// RotateAround adds to the current rotation about the z axis, so deltaAngle is a
			// per-frame step. The alpha below is an absolute value.
			_sprite.gameObject.transform.RotateAround(goCenter, Vector3.forward, _deltaAngle(Time.time, Time.deltaTime));

			_sprite.SetAlpha(_deltaAlpha(Time.time, Time.deltaTime));
            yield return new WaitForEndOfFrame();
        }
    }
}
