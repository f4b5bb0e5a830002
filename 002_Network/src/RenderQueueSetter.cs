/*
 * On Start, walks the GameObject and every descendant and sets the render queue to m_Queue on each
 * shared material whose Queue tag is Transparent.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Renderer))]
public class RenderQueueSetter : MonoBehaviour
{
    [SerializeField]
    int m_Queue = -1;

    void Start()
    {
        SetQueue(this.gameObject);
    }

    private void SetQueue(GameObject _Obj)
    {
        // RequireComponent only covers the root, so children reached by recursion may have no
        // Renderer.
        if (_Obj.GetComponent<Renderer>())
        {
            if (_Obj.GetComponent<Renderer>().sharedMaterial && _Obj.GetComponent<Renderer>().sharedMaterial.GetTag("Queue", true) == "Transparent")
            {
                // sharedMaterial is the material asset itself, so the new queue applies to every
                // renderer that uses it, not just this one.
                _Obj.GetComponent<Renderer>().sharedMaterial.renderQueue = m_Queue;
            }

            if (_Obj.GetComponent<Renderer>().sharedMaterials != null && _Obj.GetComponent<Renderer>().sharedMaterials.Length > 0)
            {
                for (int i = 0; i < _Obj.GetComponent<Renderer>().sharedMaterials.Length; i++)
                {
                    if (_Obj.GetComponent<Renderer>().sharedMaterials[i] && _Obj.GetComponent<Renderer>().sharedMaterials[i].GetTag("Queue", true) == "Transparent")
                    {
                        _Obj.GetComponent<Renderer>().sharedMaterials[i].renderQueue = m_Queue;
                    }
                }
            }
        }

        // Enumerating a Transform yields only direct children; the recursive call reaches deeper
        // levels.
        foreach (Transform child in _Obj.transform)
        {
            SetQueue(child.gameObject);
        }
    }
}
