/*
 * Drives a follow camera through named states whose offset, rotation, field of view, damping and
 * height-following flag come from the "CameraSettings" XML read in Awake. Gameplay events and the
 * per-frame CheckTransition call SetState. SetState never switches state directly; it enters
 * TRANSITION with a from/to pair, a duration and an easing. LateUpdate advances the timer, eases
 * every parameter between the two states, and adopts the target state once the duration is
 * reached. The rig root tracks the target only on z, while the child camera's local x and y are
 * smoothed toward the state offset plus the target's x and height.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// Settings for one camera state: position is a local offset for the child camera and rotation is
/// in Euler degrees. Only the x and y of the damping are used, as SmoothDamp times.
/// </summary>
public class CameraStateParams {
	public Vector3 m_position;
	public Vector3 m_rotation;
	public float m_fov;
	public Vector3 m_positionDamping;
	public float m_playerHeightFactor;

	public CameraStateParams() {}

	/// <summary>
	/// Copies each field into this instance, so LateUpdate can reuse one m_currentParam each frame
	/// without changing the stored state params.
	/// </summary>
	public void ShallowCopy( CameraStateParams other ) {
		m_position = other.m_position;
		m_rotation = other.m_rotation;
		m_fov = other.m_fov;
		m_positionDamping = other.m_positionDamping;
		m_playerHeightFactor = other.m_playerHeightFactor;
	}
}

/// <summary>
/// One eased move between two states, either loaded into m_transitions or built by SetState with
/// 0.25 s linear defaults.
/// </summary>
public class CameraTransitionParams  {
	public CameraState m_fromState;
	public CameraState m_toState;
	public EasingType m_easeType;
	public float m_duration;

	public CameraTransitionParams() {}
}

public class CameraController : MonoBehaviour {
	/// <summary>
	/// Fallbacks used by StateFromXML when a State node omits an attribute.
	/// </summary>
	private readonly Vector3 DEFAULT_ROTATION = new Vector3( 5.75f, 0f, 0f );
	private readonly Vector3 DEFAULT_POSITION = new Vector3( 0f, 0.4f, -2f );
	private readonly Vector3 DEFAULT_DAMPING = new Vector3( 0.075f, 0.0f, 0.0f );
	private const float DEFAULT_FOV = 44.5f;
	private const float DEFAULT_PLAYER_HEIGHT_FACTOR = 0f;
	private const string HINT_ID_LOWPASS = "CameraHintLowpass";
	/// <summary>
	/// Height that separates run from run-high; the checks compare against 1.48 - 0.148 = 1.332, so
	/// a player at y 1.4 keeps the high camera and one at 1.3 drops to RUN.
	/// </summary>
	private const float HIGH_TERRAIN_HEIGHT = 1.48f;

	public Transform m_target;

	private Camera m_camera;
	private CameraState m_state;
	private float m_timer;
	/// <summary>
	/// Indexed by (int)CameraState. Entries stay null for states absent from the XML, and the
	/// TRANSITION slot is written only when a transition is interrupted.
	/// </summary>
	private CameraStateParams[] m_params;

	/// <summary>
	/// Keyed first by destination state and then by source state, matching how the XML nests
	/// Transition nodes inside the destination State.
	/// </summary>
	private Dictionary<CameraState, Dictionary<CameraState, CameraTransitionParams>> m_transitions;
	private CameraTransitionParams m_currentTransition;
	private CameraStateParams m_currentParam;

	/// <summary>
	/// Velocities owned by Mathf.SmoothDamp; SetState zeroes them whenever a new transition starts.
	/// </summary>
	private float m_smoothY;
	private float m_smoothX;

	/// <summary>
	/// Set while time is paused, so the first unpaused frame is skipped as well.
	/// </summary>
	private bool m_skipFrame;
	/// <summary>
	/// Last eased height factor; SetState needs it to remove the player's height from a snapshot
	/// when a transition is interrupted.
	/// </summary>
	private float m_cachedHeightFactor;
	private PlayerJumpHandler m_playerJumpHandler;

	//--------------------------------------------------------------------------------

	private void Awake() {
		m_camera = GetComponentInChildren<Camera>();
		// Sized by the COUNT member so that every state has a slot.
		m_params = new CameraStateParams[(int)CameraState.COUNT];
		m_transitions = new Dictionary<CameraState, Dictionary<CameraState, CameraTransitionParams>>();

		// Must run before any SetState call, because SetState reads m_params and m_transitions.
		XmlDocument xml = XMLManager.GetXML( "CameraSettings" );
		FromXML( xml );

		m_playerJumpHandler = FindObjectOfType(typeof(PlayerJumpHandler)) as PlayerJumpHandler;
		m_currentParam = new CameraStateParams();
	}

	private void OnEnable() {
		EventManager.OnLevelInitialized += HandleLevelInitialized;
		EventManager.OnLevelStarted += HandleLevelStarted;
		EventManager.OnLevelOutroStarted += HandleLevelOutroStarted;

		EventManager.OnTimewarpPowerupStarted += HandleTimewarpPowerupStarted;
		EventManager.OnTimewarpPowerupEnded += HandleTimewarpPowerupEnded;

		EventManager.OnPlayerPerformedAction += HandlePlayerAction;
		EventManager.OnPlayerLanded += HandlePlayerLanded;
		EventManager.OnPlayerCrashed += HandlePlayerCrashed;
		EventManager.OnPlayerGroundChanged += HandlePlayerGroundChanged;

		EventManager.OnTeleporterPowerupStarted += HandleTeleportPowerupStarted;
		EventManager.OnTeleporterPowerupEnded += HandleTeleportPowerupEnded;
	}

	private void OnDisable() {
		EventManager.OnLevelInitialized -= HandleLevelInitialized;
		EventManager.OnLevelStarted -= HandleLevelStarted;
		EventManager.OnLevelOutroStarted -= HandleLevelOutroStarted;

		EventManager.OnTimewarpPowerupStarted -= HandleTimewarpPowerupStarted;
		EventManager.OnTimewarpPowerupEnded -= HandleTimewarpPowerupEnded;

		EventManager.OnPlayerPerformedAction -= HandlePlayerAction;
		EventManager.OnPlayerLanded -= HandlePlayerLanded;
		EventManager.OnPlayerCrashed -= HandlePlayerCrashed;
		EventManager.OnPlayerGroundChanged -= HandlePlayerGroundChanged;

		EventManager.OnTeleporterPowerupStarted -= HandleTeleportPowerupStarted;
		EventManager.OnTeleporterPowerupEnded -= HandleTeleportPowerupEnded;
	}

	private void LateUpdate() {
		// While paused nothing moves, and the next unpaused frame is skipped too, so the timer and
		// smoothing resume one frame later.
		if ( Time.timeScale.Equals( 0f ) ) {
			m_skipFrame = true;
			return;
		}

		if ( m_skipFrame ) {
			m_skipFrame = false;
			return;
		}

		m_timer += Time.deltaTime;

		CheckTransition();

		// States missing from the XML borrow the RUN settings; in TRANSITION, every field copied
		// here is overwritten by the easing below.
		if ( m_params[ (int)m_state ] != null ) {
			m_currentParam.ShallowCopy( m_params[ (int)m_state ] );
		} else {
			m_currentParam.ShallowCopy( m_params[ (int)CameraState.RUN ] );
		}

		// Handle interpolation
		if ( m_state == CameraState.TRANSITION ) {
			// When SetState interrupted a previous transition, the from slot holds the TRANSITION
			// snapshot.
			CameraStateParams fromParams = m_params[ (int)m_currentTransition.m_fromState ];
			CameraStateParams toParams = m_params[ (int)m_currentTransition.m_toState ];

			// Interpolate stuff
			m_currentParam.m_fov = Easing.Apply( 
				fromParams.m_fov, 
				toParams.m_fov, 
				m_timer, 
				m_currentTransition.m_duration, 
				m_currentTransition.m_easeType
			);
			m_currentParam.m_playerHeightFactor = Easing.Apply( 
				fromParams.m_playerHeightFactor, 
				toParams.m_playerHeightFactor, 
				m_timer, 
				m_currentTransition.m_duration, 
				m_currentTransition.m_easeType
			);
			m_currentParam.m_position = Easing.Apply( 
				fromParams.m_position, 
				toParams.m_position, 
				m_timer, 
				m_currentTransition.m_duration, 
				m_currentTransition.m_easeType
			);
			m_currentParam.m_rotation = Easing.Apply( 
				fromParams.m_rotation, 
				toParams.m_rotation, 
				m_timer, 
				m_currentTransition.m_duration, 
				m_currentTransition.m_easeType
			);
			m_currentParam.m_positionDamping = Easing.Apply( 
				fromParams.m_positionDamping, 
				toParams.m_positionDamping, 
				m_timer, 
				m_currentTransition.m_duration, 
				m_currentTransition.m_easeType
			);
			// Kept so that an interrupted transition can rebuild its starting height.
			m_cachedHeightFactor = m_currentParam.m_playerHeightFactor;

			// On the frame the timer reaches the duration, the eased values are applied once more,
			// and the target state takes over from the next frame.
			if ( m_timer >= m_currentTransition.m_duration ) {
				// Finished current transition, apply state
				m_state = m_currentTransition.m_toState;
			}
		}

		// The rig root follows only forward movement; x and y are handled on the child camera
		// below.
		transform.position = new Vector3( 0f, 0f, m_target.transform.position.z ); // fix position on z (forward)

		// Interpolate cam x, y positions
		float smoothX = Mathf.SmoothDamp( 
			m_camera.transform.localPosition.x, 
			m_currentParam.m_position.x+m_target.transform.position.x, 
			ref m_smoothX, 
			m_currentParam.m_positionDamping.x
		);
		// Height follows the target only by the height factor. Factor 0 keeps a fixed offset,
		// while 1 (a "relative" state) adds the full target y, so an offset of 0.4 with target y
		// 1.5 aims at 1.9.
		float smoothY = Mathf.SmoothDamp( 
			m_camera.transform.localPosition.y, 
			m_currentParam.m_position.y+m_currentParam.m_playerHeightFactor*m_target.transform.position.y, 
			ref m_smoothY, 
			m_currentParam.m_positionDamping.y
		);

		// Apply new positions
		m_camera.transform.localPosition = new Vector3( 
			smoothX, 
			smoothY, 
			m_currentParam.m_position.z 
		);

		// Rotation and field of view are applied directly, without smoothing.
		m_camera.transform.localRotation = Quaternion.Euler( m_currentParam.m_rotation );
		m_camera.fieldOfView = m_currentParam.m_fov;
	}

	//--------------------------------------------------------------------------------

	private void CheckTransition() {
		// While sliding, a CameraHint collider within 0.5 units of the target selects
		// ROLL_GIRAFFE. Otherwise sliding selects ROLL, unless the camera is already rolling or
		// heading there.
		if ( m_playerJumpHandler.Sliding ) {
			if ( m_state != CameraState.ROLL_GIRAFFE ) {
				if ( m_state == CameraState.TRANSITION ) {
					if ( m_currentTransition.m_toState != CameraState.ROLL_GIRAFFE &&
						Physics.CheckSphere(
							m_target.transform.position, 
							0.5f, 
							1<<LayerMask.NameToLayer("CameraHint") ) ) 
					{
							SetState( CameraState.ROLL_GIRAFFE );
							return;
					}
				} else {
					if ( Physics.CheckSphere(
							m_target.transform.position, 
							0.5f, 
							1<<LayerMask.NameToLayer("CameraHint") ) ) 
					{
							SetState( CameraState.ROLL_GIRAFFE );
							return;
					}
				}
			}
			if ( m_state != CameraState.ROLL ) {
				if ( m_state == CameraState.TRANSITION ) {
					if ( m_currentTransition.m_toState != CameraState.ROLL 
						&& m_currentTransition.m_toState != CameraState.ROLL_GIRAFFE
						) {
						SetState( CameraState.ROLL );
						return;
					}
				} else if ( m_state != CameraState.ROLL_GIRAFFE || !Physics.CheckSphere(
						m_target.transform.position, 0.5f, 1<<LayerMask.NameToLayer("CameraHint") ) ) {
					// A ROLL_GIRAFFE camera stays while the hint is still touched and drops to
					// plain ROLL once it is not.
					SetState( CameraState.ROLL );
					return;
				}
			}
		}
		// Leaving a roll or run-high state depends on the player's height compared with 1.332.
		switch ( m_state ) {
			case CameraState.RUN_HIGH:
				// Run-high falls back to RUN only while airborne below the threshold, so standing
				// on high ground keeps it.
				if ( m_playerJumpHandler.Airborne ) {
					if ( m_playerJumpHandler.transform.position.y 
						< HIGH_TERRAIN_HEIGHT - 0.148f ) {
						SetState( CameraState.RUN );
					}
				}
				break;
			case CameraState.ROLL:
			case CameraState.ROLL_GIRAFFE:
				// When sliding ends, the player's height decides between RUN and RUN_HIGH.
				if ( !m_playerJumpHandler.Sliding ) {
					if ( m_playerJumpHandler.transform.position.y 
						< HIGH_TERRAIN_HEIGHT - 0.148f ) {
						SetState( CameraState.RUN );
					} else {
						SetState( CameraState.RUN_HIGH );
					}
				}
				break;
			default: 
				break;
		}
	}

	//--------------------------------------------------------------------------------

	private void SetState( CameraState state ) {
		// A repeated request for the current state does nothing; during TRANSITION, a request for
		// the state already being approached is ignored as well.
		if ( m_state == state ) return;

		if ( m_state == CameraState.TRANSITION ) {
			if ( m_currentTransition.m_toState == state ) return;
			// We are currently interpolating

			CameraStateParams newFromParams = new CameraStateParams();
			// An interrupted transition starts from a snapshot of the camera as it is now. The
			// snapshot is stored in the TRANSITION slot, so LateUpdate eases from it to the new
			// target.
			newFromParams.m_fov = m_camera.fieldOfView;
			// Damping is taken from the new target state, so m_params must have an entry for that
			// state.
			newFromParams.m_positionDamping = m_params[(int)state].m_positionDamping;
			newFromParams.m_playerHeightFactor = m_cachedHeightFactor;

			// Cache current position
			newFromParams.m_position = m_camera.transform.localPosition;
			// LateUpdate adds the target's x, and height factor times player height, back on top
			// of the offset. They are removed here so they are not counted twice: camera y 1.9
			// with player y 1.5 and factor 1 stores 0.4.
			newFromParams.m_position.x = 0f; // neutralize x pos
			newFromParams.m_position.y -= m_playerJumpHandler.transform.position.y * m_cachedHeightFactor;

			newFromParams.m_rotation = m_camera.transform.localRotation.eulerAngles;
	
			m_params[(int)CameraState.TRANSITION] = newFromParams;

			CameraTransitionParams transitionParams = new CameraTransitionParams();
			// Interrupted transitions always use 0.25 s linear, regardless of any configured
			// transition.
			transitionParams.m_duration = 0.25f;
			transitionParams.m_easeType = EasingType.LINEAR;
			transitionParams.m_fromState = CameraState.TRANSITION;
			transitionParams.m_toState = state;

			m_currentTransition = transitionParams;

			// Begin transition
			m_timer = 0f;
			// Resetting the SmoothDamp velocities makes the new transition start from rest on x
			// and y.
			m_smoothX = 0f;
			m_smoothY = 0f;
			m_state = CameraState.TRANSITION;
			return;
		}

		m_timer = 0f;
		m_smoothX = 0f;
		m_smoothY = 0f;
		// We're in a normal state
		// start new transition
		if ( m_transitions.ContainsKey( state ) 
			&& m_transitions[state].ContainsKey( m_state ) ) {
				// A transition configured in the XML takes priority over the 0.25 s linear
				// default.
				m_currentTransition = m_transitions[state][m_state];
				m_state = CameraState.TRANSITION;
				return;
			}

		CameraState actualFromState = m_state == CameraState.TRANSITION ? 
			m_currentTransition.m_fromState : 
			m_state;

		// Without a configured pair, any state reaches any other through a 0.25 s linear
		// transition.
		m_currentTransition = new CameraTransitionParams();
		m_currentTransition.m_fromState = actualFromState;
		m_currentTransition.m_toState = state;
		m_currentTransition.m_easeType = EasingType.LINEAR;
		m_currentTransition.m_duration = 0.25f;
		m_state = CameraState.TRANSITION;
	}

	//--------------------------------------------------------------------------------
	// EVENT HANDLERS

	private void HandleLevelInitialized( Level level ) {
		SetState( CameraState.INTRO );
	}

	private void HandleLevelStarted( Level level ) {
		SetState( CameraState.RUN );
	}

	private void HandleLevelOutroStarted( Level level ) {
		// The outro does not override a death camera, whether the camera is already dead or still
		// transitioning toward it.
		if ( m_state == CameraState.DEATH ) return;
		if ( m_state == CameraState.TRANSITION &&
			m_currentTransition.m_toState == CameraState.DEATH ) {
			return;
		}

		SetState( CameraState.OUTRO );
	}

	private void HandleTimewarpPowerupStarted( PowerupTimewarp timewarp ) {
		SetState( CameraState.GIANT );
	}
	
	private void HandleTimewarpPowerupEnded( PowerupTimewarp timewarp ) {
		// Only a camera still in GIANT returns to RUN.
		if ( m_state == CameraState.GIANT ) {
			SetState( CameraState.RUN );
		}
	}

	private void HandlePlayerAction( Player player, PlayerCharacterActions action ) {
		if ( action == PlayerCharacterActions.LAUNCH ) {
			SetState( CameraState.LAUNCHED );
		}
	}

	private void HandlePlayerLanded( Player player, CollideableBase other ) {
		if ( m_state == CameraState.LAUNCHED ) {
			// Landing from a launch on an alien elephant gives the high camera; any other landing,
			// including a null collider, returns to RUN.
			if ( other != null && other.Type == CollideableType.ALIEN_ELEPHANT ) {
				SetState( CameraState.RUN_HIGH );
			} else {
				SetState( CameraState.RUN );
			}
		}
	}

	private void HandlePlayerCrashed( Player player, CollideableBase other ) {
		SetState( CameraState.DEATH );
	}

	private void HandleTeleportPowerupStarted( PowerupTeleporter powerup ) {
		SetState( CameraState.TELEPORT );
	}
	
	private void HandleTeleportPowerupEnded( PowerupTeleporter powerup ) {
		SetState( CameraState.RUN );
	}

	private void HandlePlayerGroundChanged( Player player, CollideableBase ground ) {
		// A transition heading to RUN_HIGH is redirected to RUN when the new ground is not an
		// alien elephant.
		if ( m_state == CameraState.TRANSITION ) {
			if ( m_currentTransition.m_toState == CameraState.RUN_HIGH ) {
				if ( ground != null && ground.Type == CollideableType.ALIEN_ELEPHANT ) {
					return;
				} else {
					SetState( CameraState.RUN );
					return;
				}
			}
		}
		// Once in RUN_HIGH, ground changes are ignored, and CheckTransition handles dropping back
		// to RUN.
		if ( m_state == CameraState.RUN_HIGH ) {
			return;
		}
		if ( ground != null && ground.Type == CollideableType.ALIEN_ELEPHANT ) {
			SetState( CameraState.RUN_HIGH );
			return;
		}
	}

	//--------------------------------------------------------------------------------

	private void FromXML( XmlDocument xml ) {
		XmlNode camera = xml.SelectSingleNode("Camera");
		XmlNodeList states = camera.SelectNodes("State");
		CameraState state;

		Dictionary<CameraState, CameraTransitionParams> detectedTransitions;

		// State nodes with a missing or unknown name are skipped, and a later node for the same
		// state replaces an earlier one.
		foreach ( XmlNode node in states ) {
			CameraStateParams param = StateFromXML( node, out state, out detectedTransitions );
			if ( param != null ) {
				m_params[ (int)state ] = param;
				m_transitions[state] = detectedTransitions;
			}
		}
	}

	private CameraStateParams StateFromXML( XmlNode node, out CameraState state, out Dictionary<CameraState, CameraTransitionParams> detectedTransitions ) {
		CameraStateParams param = new CameraStateParams();
		// COUNT stands for no state until the name parses.
		state = CameraState.COUNT;
		detectedTransitions = new Dictionary<CameraState, CameraTransitionParams>();

		string stateString; 
		if ( !XMLParser.GetString( node, "name", out stateString ) ) {
			return null;
		}

		if ( !StateFromString( stateString, out state ) ) {
			return null;
		}

		XMLParser.GetVector3( node, "position", out param.m_position, DEFAULT_POSITION );
		XMLParser.GetVector3( node, "rotation", out param.m_rotation, DEFAULT_ROTATION );
		XMLParser.GetVector3( node, "damping", out param.m_positionDamping, DEFAULT_DAMPING );

		XMLParser.GetFloat( node, "fov", out param.m_fov, DEFAULT_FOV );

		bool relative;
		XMLParser.GetBool( node, "relative", out relative, false );
		// The "relative" flag becomes the height factor: 1 follows the player's height and 0
		// ignores it.
		param.m_playerHeightFactor = relative ? 1f : 0f;

		// Get each transition
		XmlNodeList transitionNodes = node.SelectNodes( "Transition" );
		foreach ( XmlNode tnode in transitionNodes ) {
			CameraTransitionParams transitionParam = TransitionFromXML( tnode );
			if ( transitionParam != null ) {
				// Transitions inside a State node lead into that state; Add throws if two of them
				// share the same from state.
				transitionParam.m_toState = state;
				detectedTransitions.Add( transitionParam.m_fromState, transitionParam );
			}
		}

		return param;
	}

	private CameraTransitionParams TransitionFromXML( XmlNode node ) {
		CameraTransitionParams param = new CameraTransitionParams();

		string fromStateString;
		if ( !XMLParser.GetString( node, "from", out fromStateString ) ) {
			return null;
		}

		CameraState fromState;
		// The parse result is ignored, so an unknown from name leaves DEFAULT as the source.
		StateFromString( fromStateString, out fromState );
		param.m_fromState = fromState;

		string easingString;
		if ( !XMLParser.GetString( node, "easing", out easingString ) ) {
			return null;
		}

		EasingType easing;
		// An unknown easing name falls back to LINEAR.
		EasingFromString( easingString, out easing );
		param.m_easeType = easing;

		// A missing duration gives 0, so the first LateUpdate of that transition already reaches
		// the target state.
		XMLParser.GetFloat( node, "duration", out param.m_duration, 0f );

		return param;
	}

	private bool EasingFromString( string s, out EasingType easing ) {
		easing = EasingType.LINEAR;
		try {
			// Matching uses the upper-cased text, so "linear" and "Linear" both parse; a null
			// string throws inside the try and returns false.
			easing = (EasingType)Enum.Parse( typeof(EasingType), s.ToUpper() );
			return true;
		} catch {
			return false;
		}
	}

	private bool StateFromString( string s, out CameraState state ) {
		state = CameraState.DEFAULT;
		try {
			// Same case-insensitive parse as for easing; on failure the state stays DEFAULT and
			// false is returned.
			state = (CameraState)Enum.Parse( typeof(CameraState), s.ToUpper() );
			return true;
		} catch {
			return false;
		}
	}
}
