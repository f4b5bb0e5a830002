/*
 * Moves the table view between spectate, seat, cards and bet positions using a state graph built
 * in Awake. Transitions step an animation clip by hand each frame, forward or backward, and sample
 * it onto the object. A self-loop config snaps a state to a fixed point of a clip. After each
 * sample, the phase, source state, target state and duration are stored and SampleAnimation is
 * raised, so listeners can follow the motion. Update drives the graph, and GotoState asks it for a
 * new target state.
 */
using System;
using UnityEngine;

public class TableSetupAnimator : MonoBehaviour {

	#region constants

	/// <summary>
	/// Added to the camera aspect before the thresholds in GetPostFixAnimName, so an aspect just
	/// under a threshold still counts as the wider class.
	/// </summary>
	private const float ASPECT_DETECT_DELTA = 0.05f;
	
	#endregion

	/// <summary>
	/// The numbers do not follow declaration order. Awake finds Place*, TablePlace* and BetPlace*
	/// by name through Enum.Parse, so those names must keep that exact form.
	/// </summary>
	public enum TableState {
		None = 0,
		
		TablePlace1 = 7,
		TablePlace0 = 6,
		TablePlace2 = 8,
		
		Spectate = 2,
		Place0 = 3,
		Place1 = 4,
		Place2 = 5,
		BetPlace0 = 9,
		BetPlace1 = 10,
		BetPlace2 = 11
		
	}
	
	/// <summary>
	/// A time-based transition: it passes a phase from 0 to 1 to an interpolation delegate rather
	/// than playing a clip.
	/// </summary>
	protected class InterpolateTransition: FSMTransition {
		
		public InterpolateTransition ( TableState _From, TableState _To, TableSetupAnimator _Table,InterpolateMethod _InterpolateMethod,float _Duration): base( _From, _To) {
			m_Table		= _Table;
			m_Duration = _Duration;
			m_InterpolateMethod = _InterpolateMethod;
		}
		
		private TableSetupAnimator				m_Table;
		private TableSetupAnimator.InterpolateMethod m_InterpolateMethod;
		private float							m_Duration;
		private float 							m_Time;

		public override void OnStart(Enum _Target) {
			base.OnStart(_Target);
			m_Time = 0.0f;
			m_Table.SampleTransition( this, m_Time, m_Duration, m_InterpolateMethod, IsBackward( _Target ) );
		}
		
		public override bool OnUpdate(Enum _Target) {
			m_Time += Time.deltaTime;
			// Ends once time leaves the range 0 to duration. It is clamped before sampling, so the
			// last sample lands exactly on the end. For example, duration 0.5 and time 0.48 plus
			// 0.03 gives 0.51, which finishes and is sampled at phase 1.
			bool bFinish = ! ( (m_Time >= 0.0f) && (m_Time <= m_Duration) );
			m_Time = Mathf.Clamp( m_Time, 0.0f, m_Duration );
			m_Table.SampleTransition( this, m_Time, m_Duration, m_InterpolateMethod, IsBackward( _Target ) ); 
			return bFinish;
		}
	}
	
	/// <summary>
	/// Steps a named clip by hand through AnimationState.time and samples it; the clip is not
	/// played by the Animation component.
	/// </summary>
	protected class Transition : FSMTransition {

		public Transition( TableState _From, TableState _To, TableSetupAnimator _Table, Func< string > _Request ) : base( _From, _To ) {
			m_Table = _Table;
			m_Request = _Request;
			m_AnimationComponent = m_Table.GetComponent< Animation >() as Animation;
		}

		private TableSetupAnimator			m_Table;
		private Animation 					m_AnimationComponent;
		private Func<string>				m_Request;
		string								m_Animation;
		
		public override void OnStart( Enum _Target ) {
			base.OnStart( _Target );
			// The clip name is asked for on each start, so the delegate decides which clip is
			// used.
			m_Animation = m_Request();
			AnimationState _State = m_AnimationComponent[ m_Animation ];
			if( _State != null ) {
				// When going backward, the clip starts from its end and is then stepped toward
				// zero.
				if( IsBackward( _Target ) ) {
					_State.time = _State.length;
				} else {
					_State.time = 0.0f;
				}
				m_Table.SampleTransition( this, _State, m_AnimationComponent.GetClip( m_Animation ) );
			}
		}
		public override bool OnUpdate( Enum _Target ) {
			AnimationState _State = m_AnimationComponent[ m_Animation ];
			// If the clip is missing, the transition reports it is done at once.
			if( _State == null ) {
				return true;
			}
			if( IsBackward( _Target ) ) {
				_State.time -= Time.deltaTime;
			} else {
				_State.time += Time.deltaTime;
			}
			// Same rule as the interpolated case: done once time passes either end, then clamped
			// so the final sample is exactly the first or last frame.
			bool bFinish = ! ( (_State.time >= 0.0f) && ( _State.time <= _State.length ) );
			_State.time = Mathf.Clamp( _State.time, 0.0f, _State.length );
			m_Table.SampleTransition( this, _State, m_AnimationComponent.GetClip( m_Animation ) ); 
			return bFinish;
		}
	};
	
	/// <summary>
	/// A self-loop on one state, from and to that state. On start it samples the named clip at
	/// m_Phase times its length: phase 0 gives the first frame and 1 the last.
	/// </summary>
	protected class TableConfig : FSMTransition {
		
		public TableConfig( Enum _State, TableSetupAnimator _Table, float _Phase, Func< string > _Request ) : base( _State, _State ) {
			m_Table = _Table;
			m_Request = _Request;
			m_Phase = _Phase;
			m_AnimationComponent = m_Table.GetComponent< Animation >() as Animation;
		}
		
		private TableSetupAnimator			m_Table;
		private Animation 					m_AnimationComponent;
		private Func<string>				m_Request;
		private float 						m_Phase = 1.0f;

		public override void OnStart( Enum _Target ) {
			base.OnStart( _Target );
			string _Animation = m_Request();
			AnimationState _State = m_AnimationComponent[ _Animation ];
			if( _State != null ) {
				m_Table.SampleConfig( this, _State, m_AnimationComponent.GetClip( _Animation ), m_Phase * _State.length );
			}
		}
	};
	
	public void Init() {
	}
	
	private FSMGraph			m_FSMGraph = new FSMGraph();
	
	public float 				AnimationPhase {
		get;
		private set;
	}

	public Enum 				TableStateFrom {
		get;
		private set;
	}

	public Enum 				TableStateTo {
		get;
		private set;
	}

	public float 				AnimationDuration {
		get;
		private set;
	}
	
	public delegate void InterpolateMethod( float _Phase, bool _Backward = false );
	public event Action			SampleAnimation;
	public event Action< Enum >	StartChangeView;
	public event Action< Enum >	FinishChangeView;
	public bool IsStartedMove {
		get {
			return m_FSMGraph.IsChanging;
		}
	}
	/// <summary>
	/// Reports the graph's destination state, or None when there is no graph or no destination yet.
	/// </summary>
	public virtual Enum State {
		get {
			if( m_FSMGraph == null || m_FSMGraph.DestState == null ) {
				return (Enum)TableState.None;
			}
			return m_FSMGraph.DestState;
		}
	}
	
	protected virtual void OnSampleAnimation() {
		if( SampleAnimation != null ) {
			SampleAnimation();
		}
	}
	protected virtual void OnStartChangeView( Enum _Obj ) {
		if( StartChangeView != null ) {
			StartChangeView( _Obj );
		}
	}

	protected virtual void OnFinishChangeView( Enum _Obj ) {
		if( FinishChangeView != null ) {
			FinishChangeView( _Obj );
		}
	}
	
	protected void SampleTransition( InterpolateTransition _Transition, float _Time, float _Duration, InterpolateMethod _InterpolateMethod, bool _IsBackward ) {
		// A zero duration gives phase 1, so the target pose is applied at once and nothing divides
		// by zero.
		float phase = Mathf.Approximately( _Duration, 0 ) ? 1.0f : _Time / _Duration;
		_InterpolateMethod( phase, _IsBackward );
		AnimationPhase = phase;
		TableStateFrom = _Transition.SrcState;
		TableStateTo = _Transition.DstState;
		AnimationDuration = _Duration;
		OnSampleAnimation();
	}
	
	protected void SampleTransition( Transition _Transition, AnimationState _State, AnimationClip _Clip ) {
		_Clip.SampleAnimation( this.gameObject, _State.time );
		// The phase is the fraction of the clip played; for example, time 0.3 in a 1.2 second clip
		// gives 0.25.
		AnimationPhase = _State.time / _Clip.length;
		TableStateFrom = _Transition.SrcState;
		TableStateTo = _Transition.DstState;
		AnimationDuration = _Clip.length;
		OnSampleAnimation();
	}
	
	/// <summary>
	/// Unlike the transition samplers, this does not update AnimationPhase.
	/// </summary>
	protected void SampleConfig( TableConfig _View, AnimationState _State, AnimationClip _Clip, float _Time ) {
		_Clip.SampleAnimation( this.gameObject, _Time );
		TableStateFrom = _View.SrcState;
		TableStateTo = _View.DstState;
		AnimationDuration = _Clip.length;
		OnSampleAnimation();
	}
	
	[ContextMenu( "Reinit" )]
	private void Awake() {
		
		// Rebuilt here so the Reinit context menu entry starts from an empty graph.
		m_FSMGraph = new FSMGraph();
		
		Animation _Animation = gameObject.GetComponent< Animation >() as Animation;
		// Without an Animation component the graph is left with no states and no handlers.
		if( _Animation == null ) {
			Print.LogError( "Animation component not found for TableSetup game object" );
			return;
		}

		// Spectate snaps to the first frame of the seat-1 clip. This delegate calls
		// GetPostFixAnimName each time it runs, unlike the names built in the loop below, which
		// are fixed when Awake runs.
		m_FSMGraph.CreateSingleLine( new TableConfig( TableState.Spectate, this, 0.0f, () => { return string.Format( "SitToTable1{0}", GetPostFixAnimName() ); } ), false );
		for( int i = 0; i < 3; i++ ) {
			string _Name = string.Format( "Place{0}", i );
			// Declared inside the loop body, so each lambda captures its own name. For example, i
			// = 1 with suffix "_3d2" gives "SitToTable1_3d2".
			string clipName = string.Format( "SitToTable{0}{1}", i, GetPostFixAnimName() );
			TableState _Place = (TableState)Enum.Parse( typeof( TableState ), _Name );
			// One transition is used in both directions between Spectate and the seat. When
			// IsBackward holds for the target, the same clip is stepped from its end toward zero.
			m_FSMGraph.CreateDoubleLine( new Transition( TableState.Spectate, _Place, this, () => { return clipName; } ) );
			m_FSMGraph.CreateSingleLine( new TableConfig( _Place, this, 1.0f, () => { return clipName; } ), false );

			for( int i1 = 0; i1 < 2; i1++ ) {
				// Pass 0 builds the cards view and pass 1 the bet view. For example, i = 2 and i1
				// = 1 give state BetPlace2 with clips "ViewToBet2" and "BetToSpect2", plus the
				// suffix.
				string _Name1 = string.Format( "{0}Place{1}", ( i1 == 0 ) ? "Table" : "Bet", i );

				string targetClip = string.Format( "ViewTo{0}{1}{2}", ( i1 == 0 ) ? "Cards" : "Bet", i, GetPostFixAnimName() );
				string toSpectatorClip = string.Format( "{0}ToSpect{1}{2}", ( i1 == 0 ) ? "Cards" : "Bet", i, GetPostFixAnimName() );

				TableState _Place1 = (TableState)Enum.Parse( typeof( TableState ), _Name1 );

				m_FSMGraph.CreateDoubleLine( new Transition( _Place, _Place1, this, () => { return targetClip; } ) );
				// Going back to Spectate uses its own clip and runs only in that direction.
				m_FSMGraph.CreateSingleLine( new Transition( _Place1, TableState.Spectate, this, () => { return toSpectatorClip; } ), false );
				m_FSMGraph.CreateSingleLine( new TableConfig( _Place1, this, 1.0f, () => { return targetClip; } ), false );
			}
		}
		// The change handlers below are attached only after this first Goto, so change events
		// raised by it do not reach OnStartChangeView or OnFinishChangeView.
		m_FSMGraph.Init( TableState.Spectate );
		m_FSMGraph.Goto( TableState.Spectate );
		
		m_FSMGraph.OnStartChangeState += ( _State ) => {
			OnStartChangeView( _State );
		};
		
		m_FSMGraph.OnFinishChangeState += ( _State ) => {
			OnFinishChangeView( _State );
		};

	}
	
	private void Update() {
		// Advances the graph each frame; transitions step their time by Time.deltaTime.
		m_FSMGraph.Update();
	}

	public void GotoState( TableState _State ) {
		m_FSMGraph.Goto( _State );
	}
	
	string GetPostFixAnimName() {

		// HD builds use "_hd". Otherwise, aspect plus 0.05 above 1.775 gives no suffix (16:9).
		// Above 1.5 gives "_3d2" (3:2 is 1.5 plus 0.05, so 1.55). Anything lower gives "_4d3" (4:3
		// is about 1.383).
		if( AppConfig.IS_HD ) {
			return "_hd";
		} else {

			float aspect = UICamera.aspect + ASPECT_DETECT_DELTA;

			if( aspect > 1.775f ) {
				return string.Empty;
			} else {
				if( aspect > 1.5f ) {
					return "_3d2";
				}
			}

			return "_4d3";
		}
		
	}
}
