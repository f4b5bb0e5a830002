/*
 * Keeps a sliding window of the last m_Size values and reports their mean; Average is 0 when the
 * window is empty.
 */
using System.Collections.Generic;

public class Integral
{
    public float Average
    {
        get
        {
            if (m_Values.Count == 0)
                return 0.0f;
            var result = 0.0f;
            foreach (var v in m_Values)
            {
                result += v;
            }
            return result / m_Values.Count;
        }
    }

    public Integral(int _Size)
    {
        m_Size = _Size;
    }

    public void Clear()
    {
        m_Values.Clear();
    }

    public void Add(float _Value)
    {
        m_Values.Enqueue(_Value);
        // With size 3, adding 1, 2, 3, 4 leaves 2, 3, 4 with average 3. A size of 0 or less keeps
        // nothing.
        if (m_Values.Count > m_Size)
        {
            m_Values.Dequeue();
        }
    }

    #region Attributes

    private int m_Size;

    private Queue<float> m_Values = new Queue<float>();

    #endregion Attributes
}
