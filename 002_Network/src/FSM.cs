/*
 * Finite state machine over enum states whose edges are FSMTransition objects. Edges go into an
 * adjacency map, Init sets the starting state, and Goto sets a destination. Each Update lets the
 * running transition report completion, then advances one hop along the shortest path. The current
 * state becomes a hop's target as soon as that hop's transition starts, and the start and finish
 * events bracket one change request.
 */
using System;
using System.Collections.Generic;

public class FSMGraph
{
	public event Action<Enum> OnStartChangeState;

	public event Action<Enum> OnFinishChangeState;

	/// <summary>
	/// Maps source state to destination state to transition; a double line stores the same
	/// transition object under both directions.
	/// </summary>
	private Dictionary<Enum, Dictionary<Enum, FSMTransition>> m_Graph = new Dictionary<Enum, Dictionary<Enum, FSMTransition>>();

	private Enum m_DestState;
	private Enum m_CurrState;
	private FSMTransition m_CurrTrans;
	/// <summary>
	/// Set by Goto and cleared when the finish event fires, so OnStartChangeState fires once per
	/// change even if Goto is called again midway.
	/// </summary>
	private bool m_IsFired;

	public Enum DestState	{ get { return m_DestState; } }
	public bool IsChanging { get { return m_IsFired; } }

	public FSMGraph()
	{

	}
	public void Init(Enum _State)
	{
		m_CurrState = _State;
	}

	/// <summary>
	/// The first transition registered for a pair is kept; later ones for the same pair are
	/// ignored.
	/// </summary>
	public void CreateSingleLine(FSMTransition _Transition, bool _Backward = false)
	{
		Enum srcState = _Backward ? _Transition.DstState : _Transition.SrcState;
		Enum dstState = _Backward ? _Transition.SrcState : _Transition.DstState;

		Dictionary<Enum, FSMTransition> line = null;
		if (!m_Graph.TryGetValue(srcState, out line))
			m_Graph.Add(srcState, line = new Dictionary<Enum, FSMTransition>());

		if (line != null && !line.ContainsKey(dstState))
			line[dstState] = _Transition;
	}

	public void CreateDoubleLine(FSMTransition _Transition)
	{
		CreateSingleLine(_Transition);
		CreateSingleLine(_Transition, true);
	}

	public FSMTransition GetTransition(Enum _From, Enum _To)
	{
		if (!m_Graph.ContainsKey(_From))
			return null;

		Dictionary<Enum, FSMTransition> line = m_Graph[_From];
		return !line.ContainsKey(_To) ? null : line[_To];
	}

	/// <summary>
	/// If the first hop reuses the running transition, the current state flips to that hop's
	/// target. An example is a double line A-B reversed while moving toward B: the state flips to
	/// A, and the same transition object keeps running without OnFinish or OnStart.
	/// </summary>
	public void Goto(Enum _State)
	{
		m_DestState = _State;
		Stack<Enum> path = FindPath(m_CurrState, m_DestState); 
		if(path.Count > 0)
		{
			Enum s1 = path.Pop();
			Enum s2 = path.Pop();

			FSMTransition trans = GetTransition(s1, s2);
			if (trans == m_CurrTrans && m_CurrState != s2)
				m_CurrState = s2;
		}
		
		if(!m_IsFired && OnStartChangeState != null)
			OnStartChangeState(m_CurrState);

		m_IsFired = true;
	}

	/// <summary>
	/// Advances at most one hop per call, and only after the running transition's OnUpdate returns
	/// true.
	/// </summary>
	public void Update()
	{
		if (m_DestState == null)
			return;

		if (UpdateTransaction(m_DestState))
			SwitchToNewState(m_DestState);
	}

	private bool UpdateTransaction(Enum _Target)
	{
		return m_CurrTrans == null || m_CurrTrans.OnUpdate(m_CurrState);
	}

	/// <summary>
	/// With no route, the running transition is finished and the machine jumps straight to
	/// _NewState. Otherwise it moves one hop, calling OnFinish and OnStart only when that hop's
	/// transition differs from the running one.
	/// </summary>
	private void SwitchToNewState(Enum _NewState)
	{
		Stack<Enum> path = FindPath(m_CurrState, _NewState);
		
		if(path.Count == 0)
		{
			if (m_CurrTrans != null)
				m_CurrTrans.OnFinish(m_CurrState);

			m_CurrTrans = null;
			m_CurrState = _NewState;
		}
		else
		{
			Enum s1 = path.Pop();
			Enum s2 = path.Pop();

			FSMTransition trans = GetTransition(s1, s2);
			bool newTrans = m_CurrTrans != trans;

			if (newTrans && m_CurrTrans != null)
				m_CurrTrans.OnFinish(m_CurrState);

			m_CurrTrans = trans;
			m_CurrState = s2;

			if (newTrans && m_CurrTrans != null)
				m_CurrTrans.OnStart(m_CurrState);
		}

		// Finish is reported only while a self-loop transition (source equal to destination) runs
		// at the destination, so a destination needs such a transition registered for
		// OnFinishChangeState to fire.
		if (m_IsFired && OnFinishChangeState != null && m_CurrTrans != null && m_CurrTrans.IsState && m_DestState.Equals(m_CurrState))
		{
			OnFinishChangeState(m_CurrState);
			m_IsFired = false;
		}
	}

	/// <summary>
	/// Use Dijkstra's algorithm
	/// </summary>
	private Stack<Enum> FindPath(Enum _From, Enum _To)
	{
		// The frontier starts at the neighbours of _From, and graph holds settled states with
		// their predecessors. Since every Weight is 1, costs are hop counts. For route A-B-C the
		// returned stack holds A on top, then B, then C, so callers pop the current state and then
		// the next hop. An unreachable target gives an empty stack.
		Dictionary<Enum, FSMTransition> path = null;
		if (!m_Graph.TryGetValue(_From, out path))
			return new Stack<Enum>();

		Dictionary<Enum, PathLine> graph = new Dictionary<Enum, PathLine>();
		Dictionary<Enum, PathLine> weights = new Dictionary<Enum, PathLine>();
		foreach(var kvp in path)
			weights[kvp.Key] = new PathLine(kvp.Value.Weight, _From);

		while(weights.Count != 0)
		{
			KeyValuePair<Enum, PathLine> minPath = new KeyValuePair<Enum, PathLine>(null, new PathLine(float.MaxValue, null));
			foreach(var kvp in weights)
				if (kvp.Value.Cost < minPath.Value.Cost)
					minPath = kvp;

			if(minPath.Key.Equals(_To))
			{
				Stack<Enum> result = new Stack<Enum>();
				result.Push(minPath.Key);
				result.Push(minPath.Value.From);
				while (!result.Peek().Equals(_From))
					result.Push(graph[result.Peek()].From);

				return result;
			}

			// A state can re-enter the frontier after it has settled; such stale entries are
			// dropped here.
			if(graph.ContainsKey(minPath.Key))
			{
				weights.Remove(minPath.Key);
				continue;
			}

			if(m_Graph.TryGetValue(minPath.Key, out path))
			{
				foreach(var kvp in path)
				{
					float cost = minPath.Value.Cost + kvp.Value.Weight;
					// The comparison is strict, so an equal-cost route replaces the stored
					// predecessor.
					if (weights.ContainsKey(kvp.Key) && weights[kvp.Key].Cost < cost)
						continue;

					weights[kvp.Key] = new PathLine(cost, minPath.Key);
				}
			}

			graph[minPath.Key] = minPath.Value;
			weights.Remove(minPath.Key);
		}

		return new Stack<Enum>();
	}

	private class PathLine
	{
		public float Cost;
		public Enum From;

		public PathLine(float _Cost, Enum _From)
		{
			Cost = _Cost;
			From = _From;
		}
	}
}

public class FSMTransition
{
	private Enum m_SrcState;
	private Enum m_DstState;

	public Enum SrcState	{ get { return m_SrcState; } }
	public Enum DstState	{ get { return m_DstState; } }
	/// <summary>
	/// Constant, so every edge costs the same.
	/// </summary>
	public float Weight { get { return 1f; } }
	/// <summary>
	/// True for a self-loop, which the graph treats as resting in a state.
	/// </summary>
	public bool IsState { get { return m_SrcState.Equals(m_DstState); } }

	public FSMTransition(Enum _SrcState, Enum _DstState)
	{
		m_SrcState = _SrcState;
		m_DstState = _DstState;
	}

	public virtual void OnStart(Enum _Target) { }
	public virtual void OnFinish(Enum _Target) { }
	/// <summary>
	/// By default a transition reports completion on its first Update.
	/// </summary>
	public virtual bool OnUpdate(Enum _Target)	{ return true; }
	/// <summary>
	/// True when _Target is not DstState; the graph passes its current state, which is SrcState
	/// after a reversal on a double line.
	/// </summary>
	public bool IsBackward(Enum _Target)	{ return !_Target.Equals(m_DstState); }
}
