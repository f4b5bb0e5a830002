/*
 * Base for tables living in the additively loaded "Table" scene; Init runs as a coroutine
 * reporting load progress, and destroying the table unloads that scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public abstract class SceneTable : Table
{
	[SerializeField] private Transform m_3DObjectsRoot;

	public abstract IEnumerator Init (Session _Info, Action<float> _LoadProgressUpdate);

	public Transform ModelsRoot { get { return m_3DObjectsRoot; } }

    protected override void DoDestroy()
    {
        base.DoDestroy();
        SceneManager.UnloadScene("Table");
    }
}
