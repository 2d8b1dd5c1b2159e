/*
 * Holds the spawn description of one level object read from an XML element. The element name picks
 * the type and, for some names, a variant or pickup type; attributes supply position, movement,
 * height and timing values. FromXML is the entry point: it fills the private fields through
 * XMLParser helpers with per-field defaults, and the read-only properties expose them to whatever
 * builds the object. Type, Variant and PickupType also have setters, so callers can change them
 * after parsing.
 */
using UnityEngine;
using System.Xml;


public class CollideableData {

	private const int						DEFAULT_LENGTH = 1;
	private const int						DEFAULT_STEPS = 1;
	private const int						DEFAULT_COINS = 0;
	private const float						DEFAULT_SPEED = 0;
	private const float						DEFAULT_INTERVAL = 0;
	private const float						DEFAULT_DURATION = 0;
	private const float						DEFAULT_TRIGGER_RADIUS = 10f;
	private const float						DEFAULT_HEIGHT = 1f;
	private const float						DEFAULT_ZSTART = 0f;
	private const float						DEFAULT_ZEND = 1f;
	private const MoveDirection				DEFAULT_DIRECTION = MoveDirection.NONE;
	/// <summary>
	/// Vector2 cannot be a const, so the default move target is a readonly field instead.
	/// </summary>
	private readonly Vector2				DEFAULT_MOVE_TARGET = new Vector2( 0, 0 );
	private const bool						DEFAULT_RAMP = false;
	private const bool						DEFAULT_LOOP = false;

	private Vector2 						m_position;
	private Vector2							m_positionEnd;
	private float							m_rotation;
	/// <summary>
	/// Stays UNDEFINED until ParseObjectType sets it, and also for element names it doesn't
	/// recognise.
	/// </summary>
	private CollideableType					m_type = CollideableType.UNDEFINED;
	private int								m_length;
	private int								m_steps;
	private int								m_coins;
	private float							m_speed;
	private float							m_interval;
	private float							m_duration;
	private float							m_triggerRadius;
	private float							m_heightStart;
	private float							m_heightApex;
	private float							m_heightEnd;
	private float							m_zstart;
	private float							m_zend;
	private MoveDirection					m_direction;
	private bool							m_ramp;
	private bool							m_loop;
	private Vector2	 						m_moveTarget;
	/// <summary>
	/// Only the rock and wall cases of ParseObjectType assign the variant; other names leave
	/// whatever value the field already held.
	/// </summary>
	private CollideableVariant				m_variant;
	/// <summary>
	/// Assigned only for the collectible names; other types keep the previous value.
	/// </summary>
	private PickupTypes						m_pickupType;

	public string							AssetID { get; set; }

	public int Length
	{
		get { return m_length; }
	}

	public int Steps
	{
		get { return m_steps; }
	}

	public int Coins
	{
		get { return m_coins; }
	}

	public float Speed
	{
		get{ return m_speed; }
	}

	public float Interval
	{
		get{ return m_interval; }
	}

	public float Duration
	{
		get{ return m_duration; }
	}

	public float TriggerRadius
	{
		get{ return m_triggerRadius; }
	}

	public float HeightStart
	{
		get { return m_heightStart; }
	}

	public float HeightApex
	{
		get{ return m_heightApex; }
	}
	
	public float HeightEnd
	{
		get { return m_heightEnd; }
	}

	public float ZStart
	{
		get { return m_zstart; }
	}

	public float ZEnd
	{
		get { return m_zend; }
	}

	public MoveDirection Direction
	{
		get { return m_direction; }
	}

	public bool Ramp
	{
		get{ return m_ramp; }
	}

	public bool Loop
	{
		get{ return m_loop; }
	}

	public Vector2 MoveTarget
	{
		get{ return m_moveTarget; }
	}

	public Vector2 Position
	{
		get{ return m_position; }
	}
	
	public Vector2 EndPosition
	{
		get{ return m_positionEnd; }
	}

	public float Rotation
	{
		get{ return m_rotation; }
	}

	public CollideableType Type
	{
		get{ return m_type; }
		set{ m_type = value; }
	}

	public CollideableVariant Variant
	{
		get{ return m_variant; }
		set{ m_variant = value; }
	}

	public PickupTypes PickupType
	{
		get{ return m_pickupType; }
		set{ m_pickupType = value; }
	}


	/// <summary>
	/// Returns false when the required position is missing or any step throws; fields set before
	/// the failure keep their new values. Every other attribute is optional and falls back to a
	/// default.
	/// </summary>
	public virtual bool FromXML( XmlNode node )
	{
		try{
			// The element name is lowercased before matching, so <RockB> and <rockb> both give a
			// rocky OBJECT_ROCK.
			ParseObjectType( node.Name.ToLower() );

			//parse and set position
			if( node.Attributes["id"] != null ){
				AssetID = node.Attributes["id"].InnerText;
			}

			// Position is the only attribute whose absence fails the whole parse.
			if( !XMLParser.GetVector2( node, "position", out m_position ) ) return false;
			XMLParser.GetInt( node, "length", out m_length, DEFAULT_LENGTH );
			XMLParser.GetInt( node, "steps", out m_steps, DEFAULT_STEPS );
			XMLParser.GetInt( node, "coins", out m_coins, DEFAULT_COINS );
			XMLParser.GetFloat( node, "speed", out m_speed, DEFAULT_SPEED );
			XMLParser.GetFloat( node, "interval", out m_interval, DEFAULT_INTERVAL );
			XMLParser.GetFloat( node, "duration", out m_duration, DEFAULT_DURATION );
			XMLParser.GetFloat( node, "radius", out m_triggerRadius, DEFAULT_TRIGGER_RADIUS );
			XMLParser.GetFloat( node, "height_start", out m_heightStart, DEFAULT_HEIGHT );
			// Apex and end default to the parsed start height rather than a constant, so these
			// reads must follow height_start: height_start="2" alone gives 2, 2, 2, and no height
			// attributes at all give 1, 1, 1.
			XMLParser.GetFloat( node, "height_apex", out m_heightApex, m_heightStart );
			XMLParser.GetFloat( node, "height_end", out m_heightEnd, m_heightStart );
			XMLParser.GetFloat( node, "zstart", out m_zstart, DEFAULT_ZSTART );
			XMLParser.GetFloat( node, "zend", out m_zend, DEFAULT_ZEND );
			XMLParser.GetVector2( node, "target", out m_moveTarget, DEFAULT_MOVE_TARGET );
			// The end position defaults to the start position, so a missing end attribute means no
			// displacement; this must run after position is read.
			XMLParser.GetVector2( node, "end", out m_positionEnd, m_position );
			XMLParser.GetBool( node, "ramp", out m_ramp, DEFAULT_RAMP );
			XMLParser.GetBool( node, "loop", out m_loop, DEFAULT_LOOP );

			// Direction and rotation accept short words instead of numbers, so they are read raw
			// and converted by the helpers below.
			if( node.Attributes["direction"] != null ) m_direction = ParseDirection( node.Attributes["direction"].InnerText );
			else m_direction = DEFAULT_DIRECTION;

			if( node.Attributes["rotation"] != null ) m_rotation = ParseRotation( node.Attributes["rotation"].InnerText );
			else m_rotation = 0f;
		}catch{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Case-insensitive alias lookup, e.g. "Fw" gives FORWARD; any unrecognised text gives NONE
	/// rather than an error.
	/// </summary>
	private MoveDirection ParseDirection( string dir )
	{
		switch( dir.ToLower() ){
			case "l": case "lt": case "left":
				return MoveDirection.LEFT;
			case "r": case "rt": case "right":
				return MoveDirection.RIGHT;
			case "f": case "fw": case "forward":
				return MoveDirection.FORWARD;
			case "b": case "bw": case "back": case "backwards":
				return MoveDirection.BACK;
			default:
				return MoveDirection.NONE;
		}
	}

	/// <summary>
	/// Maps a compass word to degrees in 90-degree steps: "e" gives 90 and "south" gives 180. The
	/// default label shares the north branch, so unknown text yields 0.
	/// </summary>
	private float ParseRotation( string rot )
	{
		switch( rot.ToLower() ){
			case "n": case "north": default:
				return 0f;
			case "e": case "east":
				return 90f;
			case "s": case "south":
				return 180f;
			case "w": case "west":
				return 270f;
		}
	}

	/// <summary>
	/// Receives the already lowercased element name. Several names share one CollideableType and
	/// differ only by variant (rock/rockb, wall/wallb) or by pickup type (the seven collectibles).
	/// </summary>
	private void ParseObjectType( string type )
	{
		switch( type ){
			//Aliens
			case "worm":
				m_type = CollideableType.ALIEN_WORM;
				break;
			case "rockalien":
				m_type = CollideableType.ALIEN_ROCK;
				break;
			case "giraffe":
				m_type = CollideableType.ALIEN_GIRAFFE;
				break;
			case "deer":
				m_type = CollideableType.ALIEN_DEER;
				break;
			case "elephant":
				m_type = CollideableType.ALIEN_ELEPHANT;
				break;
			//Objects
			case "rock":
				m_type = CollideableType.OBJECT_ROCK;
				m_variant = CollideableVariant.GRASSY;
				break;
			case "rockb":
				m_type = CollideableType.OBJECT_ROCK;
				m_variant = CollideableVariant.ROCKY;
				break;
			case "wall":
				m_type = CollideableType.OBJECT_WALL;
				m_variant = CollideableVariant.GRASSY;
				break;
			case "wallb":
				m_type = CollideableType.OBJECT_WALL;
				m_variant = CollideableVariant.ROCKY;
				break;
			case "zit":
				m_type = CollideableType.OBJECT_ZIT;
				break;
			case "hover":
				m_type = CollideableType.OBJECT_HOVERING_PLATFORM;
				break;
			case "platform":
				m_type = CollideableType.OBJECT_ELEVATED_PLATFORM;
				break;
			//Collectibles
			case "coin":
				m_type = CollideableType.COLLECTIBLE;
				m_pickupType = PickupTypes.COIN;
				break;
			case "magnet":
				m_type = CollideableType.COLLECTIBLE;
				m_pickupType = PickupTypes.MAGNET;
				break;
			case "multiplier":
				m_type = CollideableType.COLLECTIBLE;
				m_pickupType = PickupTypes.MULTIPLIER;
				break;
			case "teleporter":
				m_type = CollideableType.COLLECTIBLE;
				m_pickupType = PickupTypes.TELEPORTER;
				break;
			case "timewarp":
				m_type = CollideableType.COLLECTIBLE;
				m_pickupType = PickupTypes.TIMEWARP;
				break;
			case "lifeorb":
				m_type = CollideableType.COLLECTIBLE;
				m_pickupType = PickupTypes.LIFEORB;
				break;
			case "badge":
				m_type = CollideableType.COLLECTIBLE;
				m_pickupType = PickupTypes.BADGE;
				break;
			// Crystal is listed with the collectibles but gets its own BREAKABLE_CRYSTAL type and
			// no pickup type.
			case "crystal":
				m_type = CollideableType.BREAKABLE_CRYSTAL;
				break;
			//Special
			case "trampoline":
				m_type = CollideableType.OBJECT_TRAMPOLINE;
				break;
			default:
				m_type = CollideableType.UNDEFINED;
				break;
		}
	}
}
