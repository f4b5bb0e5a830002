/*
 * Tracks the UIDialog objects that are open and shows or hides all of them together. Hide sets
 * Visible to false at once but hides the dialogs after 0.5 s in a coroutine. Show cancels that
 * pending hide and reshows them immediately. Start installs the static resolvers as the delegates
 * that ResolveForStart and ResolveForHide call. Before that, ResolveForStart answers true and
 * ResolveForHide answers false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Dialog manager.
/// </summary>
[AddComponentMenu("Scripts/Managers/DialogManager")]
public class DialogManager : MonoBehaviour
{
	/********************************************************************/
    /* Members                                                          */
	public static DialogManager instance = null;

	private bool m_Visible = true;
	private List<UIDialog> m_List = new List<UIDialog>();


	/********************************************************************/
	/* Functions                                                        */
	public static bool StartResolver(UIDialog.BehaviourType _Type)
	{
		// Needs instance to be set. Only HideIfInvisible dialogs depend on current visibility;
		// every other type may start.
		return _Type == UIDialog.BehaviourType.HideIfInvisible ? instance.Visible : true;
	}

	public static bool HideResolver(UIDialog.BehaviourType _Type)
	{
		// Every behaviour type except Nothing is hidden along with the manager.
		return _Type != UIDialog.BehaviourType.Nothing;
	}


	/********************************************************************/
	/* Properties                                                       */
	public bool Visible
	{
		get { return m_Visible; }
	}

	public Func<UIDialog.BehaviourType, bool> OnStartResolver
	{
		get;
		set;
	}

	public Func<UIDialog.BehaviourType, bool> OnHideResolver
	{
		get;
		set;
	}

	/// <summary>
	/// Gets a value indicating whether this <see cref="DialogManager"/> is any dialog active.
	/// </summary>
	public bool IsAnyDialogActive
	{
		get {return m_List!= null ? m_List.Count > 0 : false;}
	}


	/********************************************************************/
	/* Event handlers                                                   */
	void Awake()
	{
		instance = this;
	}


	void Start()
	{
		OnStartResolver = StartResolver;
		OnHideResolver  = HideResolver;
	}


	void OnDestroy()
	{
		instance = null;
	}


	/********************************************************************/
	/* Behaviour                                                        */	
	public void RemoveAt(string _ID)
	{
		if (string.IsNullOrEmpty(_ID))
			return;

		// Matches are collected first, because each dialog leaves m_List only when its OnRemove
		// handler fires.
		List<UIDialog> list = new List<UIDialog>();
		foreach (UIDialog dialog in m_List)
		{
			if (dialog.ID == _ID)
				list.Add(dialog);
		}

		foreach(UIDialog dialog in list)
		{
			dialog.OnRemove += (UINode _dialog) =>
			{
				m_List.Remove(dialog);
			};

			dialog.Remove(-1.0f);
		}
	}

	public void Add(UIDialog _Dialog)
	{
		// Adding the same dialog twice keeps a single entry.
		if(!m_List.Contains(_Dialog))
			m_List.Add(_Dialog);
	}

	public void Remove(UIDialog _Dialog)
	{
		m_List.Remove(_Dialog);
	}

	public void Show()
	{
		if (m_Visible)
			return;

		// Cancels a HideCouroutine still waiting from a recent Hide, so it cannot hide dialogs
		// right after they are shown.
		StopAllCoroutines();

		m_Visible = true;

		// The loop runs over a copy, so it keeps working if Show changes m_List.
		List<UIDialog> list = new List<UIDialog>(m_List);
		foreach (UIDialog dialog in list)
		{
			if (dialog.IsNotNULL())
				dialog.Show();
		}
	}

	public void Hide()
	{
		if (!m_Visible)
			return;

		m_Visible = false;

		StartCoroutine(HideCouroutine());
	}


	/********************************************************************/
	/* Loops                                                            */
	IEnumerator HideCouroutine()
	{
		// The delay gives Show a 0.5 s window to cancel this hide.
		yield return new WaitForSeconds(0.5f);

		List<UIDialog> list = new List<UIDialog>(m_List);
		foreach (UIDialog dialog in list)
		{
			if (dialog.IsNotNULL())
				dialog.Hide();
		}
	}


	/********************************************************************/
	/* Helpers                                                          */
	public bool ResolveForStart(UIDialog.BehaviourType _Type)
	{
		if (OnStartResolver != null)
			return OnStartResolver(_Type);

		return true;
	}

	public bool ResolveForHide(UIDialog.BehaviourType _Type)
	{
		if (OnHideResolver != null)
			return OnHideResolver(_Type);

		return false;
	}
}
