using System.Collections;
using UnityEngine;

/// <summary>
/// The cell of the multiview grid a view is attached to (MultiviewManager keeps one per slot).
/// Spell flashes the cell to tell the player it cannot be opened while the grid is locked.
/// </summary>
public class UIMultiviewBucket : UINode
{
    /// <summary>
    /// How long the flash of Spell lasts, in seconds.
    /// </summary>
    public const float SPELL_TIME = 0.5f;

    private UIImage m_Flash;
    private IEnumerator m_Spell;

    public static UIMultiviewBucket Create(UINode _Group, string _ID, Rect _Rect)
    {
        UIMultiviewBucket bucket = UITools.CreateObject<UIMultiviewBucket>(_Group, _ID);
        bucket.Create(_Rect);
        return bucket;
    }

    /// <summary>
    /// Flashes a light over the cell that fades out in SPELL_TIME; a new spell restarts it.
    /// </summary>
    public void Spell()
    {
        if (m_Flash.IsNULL())
        {
            m_Flash = UIImage.Create(this, "spell", new Rect(0f, 0f, RectInLCS.width, RectInLCS.height), UIRender.GetStyle("blank_image"));
        }
        if (m_Spell != null)
            StopCoroutine(m_Spell);
        m_Flash.gameObject.SetActive(true);
        m_Flash.SetAlpha(0.5f);
        if (gameObject.activeInHierarchy)
            StartCoroutine(m_Spell = SpellCoroutine());
        else
            m_Flash.gameObject.SetActive(false);
    }

    private IEnumerator SpellCoroutine()
    {
        float start = Time.time;
        while (Time.time - start < SPELL_TIME)
        {
            m_Flash.SetAlpha(0.5f * (1f - (Time.time - start) / SPELL_TIME));
            yield return null;
        }
        m_Flash.gameObject.SetActive(false);
        m_Spell = null;
    }
}
