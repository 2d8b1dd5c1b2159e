using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Turns one chunk entry into its entities, taken from the ResourcePool and placed chunk-locally:
/// x from Position.x, z from Position.y, y from HeightStart for pickups and 0 for ground objects.
/// Chunk then adds its own position, parents them to its entity root, calls SetActive (so
/// OnInstantiated sees the settings made here) and Initialize. Returns null when nothing could be
/// made.
/// </summary>
public static class CollideableFactory
{
	// Obstacles
	private const string WORM_ASSET                 = "Obstacles/Worm";
	private const string ROCK_ALIEN_ASSET           = "Obstacles/ObstacleRockAlien";
	private const string GIRAFFE_ASSET              = "Obstacles/Giraffe";
	private const string DEER_ASSET                 = "Obstacles/Deer";
	private const string ROCK_ASSET                 = "Obstacles/MineralRock";
	private const string ROCK_B_ASSET               = "Obstacles/MineralRockB";
	private const string WALL_ASSET                 = "Obstacles/Wall";
	private const string WALL_B_ASSET               = "Obstacles/WallB";
	private const string ZIT_ASSET                  = "Obstacles/Zit";
	private const string HOVER_PLATFORM_ASSET       = "Obstacles/HoverPlatform";
	private const string ELEVATED_PLATFORM_ASSET    = "Obstacles/ElevatedPlatform";
	private const string TRAMPOLINE_ASSET           = "Obstacles/Trampoline";
	private const string CRYSTAL_ASSET              = "Obstacles/Crystal";

	// Elephant: the head, its body segments and its ramp. A moving elephant uses the Mobile pieces.
	private const string ELEPHANT_ASSET             = "Obstacles/Larva/Larva";
	private const string ELEPHANT_SEGMENT_START     = "Obstacles/Larva/LarvaStart";
	private const string ELEPHANT_SEGMENT_MID       = "Obstacles/Larva/LarvaMid";
	private const string ELEPHANT_SEGMENT_END       = "Obstacles/Larva/LarvaEnd";
	private const string MOBILE_ELEPHANT_ASSET      = "Obstacles/Larva/MobileLarva";
	private const string MOBILE_SEGMENT_START       = "Obstacles/Larva/MobileLarvaStart";
	private const string MOBILE_SEGMENT_MID         = "Obstacles/Larva/MobileLarvaMid";
	private const string MOBILE_SEGMENT_END         = "Obstacles/Larva/MobileLarvaEnd";
	private const string ELEPHANT_RAMP_ASSET        = "Obstacles/Larva/Ramp";

	// Pickups
	private const string COIN_ASSET                 = "Pickups/Coin1";
	private const string BADGE_ASSET                = "Pickups/Badge";
	private const string MAGNET_ASSET               = "Pickups/Magnet";
	private const string MULTIPLIER_ASSET           = "Pickups/Multiplier";
	private const string TIMEWARP_ASSET             = "Pickups/TimeWarp";
	private const string TELEPORTER_ASSET           = "Pickups/Teleporter";
	private const string LIFEORB_ASSET              = "Pickups/LifeOrb";

	/// <summary>
	/// The ramp stands this many units in front of (below the z of) the elephant's head.
	/// </summary>
	private const float ELEPHANT_RAMP_OFFSET        = 1f;


	public static CollideableBase[] GetEntities(CollideableData data)
	{
		switch (data.Type)
		{
			case CollideableType.ALIEN_WORM:
				{
					WormAlien worm = Spawn<WormAlien>(AssetFor(data, WORM_ASSET), data, 0f);
					if (worm == null) return null;
					worm.Speed = data.Speed;
					worm.MoveTarget = MoveTarget(data);
					return Single(worm);
				}

			case CollideableType.ALIEN_ROCK:
				{
					RockAlien alien = Spawn<RockAlien>(AssetFor(data, ROCK_ALIEN_ASSET), data, 0f);
					if (alien == null) return null;
					alien.Speed = data.Speed;
					alien.TriggerRadius = data.TriggerRadius;
					alien.MoveTarget = MoveTarget(data);
					return Single(alien);
				}

			case CollideableType.ALIEN_GIRAFFE:
				return Single(Spawn<GiraffeAlien>(AssetFor(data, GIRAFFE_ASSET), data, 0f));

			case CollideableType.ALIEN_DEER:
				{
					DeerAlien deer = Spawn<DeerAlien>(AssetFor(data, DEER_ASSET), data, 0f);
					if (deer == null) return null;
					deer.Speed = data.Speed;
					return Single(deer);
				}

			case CollideableType.ALIEN_ELEPHANT:
				return GetElephant(data);

			case CollideableType.OBJECT_ROCK:
				{
					string asset = data.Variant == CollideableVariant.ROCKY ? ROCK_B_ASSET : ROCK_ASSET;
					return Single(Spawn<MineralRock>(AssetFor(data, asset), data, 0f));
				}

			case CollideableType.OBJECT_WALL:
				{
					string asset = data.Variant == CollideableVariant.ROCKY ? WALL_B_ASSET : WALL_ASSET;
					return Single(Spawn<Wall>(AssetFor(data, asset), data, 0f));
				}

			case CollideableType.OBJECT_ZIT:
				{
					EruptingZit zit = Spawn<EruptingZit>(AssetFor(data, ZIT_ASSET), data, 0f);
					if (zit == null) return null;
					// The entry's interval is the idle time between eruptions.
					zit.Cooldown = data.Interval;
					zit.Duration = data.Duration;
					return Single(zit);
				}

			case CollideableType.OBJECT_HOVERING_PLATFORM:
				{
					HoverPlatform platform = Spawn<HoverPlatform>(AssetFor(data, HOVER_PLATFORM_ASSET), data, 0f);
					if (platform == null) return null;
					platform.Speed = data.Speed;
					platform.Interval = data.Interval;
					platform.Looping = data.Loop;
					platform.MoveTarget = MoveTarget(data);
					return Single(platform);
				}

			case CollideableType.OBJECT_ELEVATED_PLATFORM:
				return Single(Spawn<ElevatedPlatform>(AssetFor(data, ELEVATED_PLATFORM_ASSET), data, 0f));

			case CollideableType.OBJECT_TRAMPOLINE:
				{
					Trampoline trampoline = Spawn<Trampoline>(AssetFor(data, TRAMPOLINE_ASSET), data, 0f);
					if (trampoline == null) return null;
					// The entry's speed is the launch impulse; 0 (not given) falls back to the
					// trampoline's default.
					trampoline.Impulse = data.Speed;
					trampoline.TriggerRadius = data.TriggerRadius;
					return Single(trampoline);
				}

			case CollideableType.BREAKABLE_CRYSTAL:
				return Single(Spawn<BreakableCrystal>(AssetFor(data, CRYSTAL_ASSET), data, 0f));

			case CollideableType.COLLECTIBLE:
				if (data.PickupType == PickupTypes.COIN)
				{
					return GetCoins(data);
				}
				return Single(Spawn<PickupBase>(AssetFor(data, PickupAsset(data.PickupType)), data, data.HeightStart));

			default:
				return null;
		}
	}


	// Multi-part entities ////////////////////////////////////////////////////////////

	/// <summary>
	/// A row or arc of Steps coins from Position to EndPosition, each coin its own entity. Coin i
	/// sits at t = i / (Steps - 1) along the line (a single coin at Position) and at the height of
	/// the quadratic through HeightStart (t = 0), HeightApex (t = 0.5) and HeightEnd (t = 1); with
	/// the default heights all three are equal and the row is flat.
	/// </summary>
	private static CollideableBase[] GetCoins(CollideableData data)
	{
		string asset = AssetFor(data, COIN_ASSET);
		int steps = data.Steps > 0 ? data.Steps : 1;
		List<CollideableBase> coins = new List<CollideableBase>();

		for (int i = 0; i < steps; i++)
		{
			float t = steps > 1 ? (float)i / (steps - 1) : 0f;
			PickupCoin coin = Spawn<PickupCoin>(asset, data, 0f);
			if (coin == null) continue;

			Vector2 flat = data.Position + (data.EndPosition - data.Position) * t;
			coin.transform.position = new Vector3(flat.x, ArcHeight(data, t), flat.y);
			coins.Add(coin);
		}

		return coins.Count > 0 ? coins.ToArray() : null;
	}

	/// <summary>
	/// Quadratic through (0, start), (0.5, apex) and (1, end).
	/// </summary>
	private static float ArcHeight(CollideableData data, float t)
	{
		return data.HeightStart * 2f * (t - 0.5f) * (t - 1f)
			 - data.HeightApex * 4f * t * (t - 1f)
			 + data.HeightEnd * 2f * t * (t - 0.5f);
	}

	/// <summary>
	/// The head at Position, Length body segments one unit apart behind it (+z, AddSegment), Coins
	/// coins spread evenly over the segments at HeightStart (AddCoin: parented to the head, so
	/// not returned), RecalcCollider, and with Ramp a ramp ELEPHANT_RAMP_OFFSET in front of the
	/// head (returned as its own entity). The body is built facing +z and turned with the head
	/// afterwards, so the segments follow the head's rotation.
	/// </summary>
	private static CollideableBase[] GetElephant(CollideableData data)
	{
		bool mobile = data.Speed > 0f;

		ElephantAlien head = Spawn<ElephantAlien>(AssetFor(data, mobile ? MOBILE_ELEPHANT_ASSET : ELEPHANT_ASSET), data, 0f);
		if (head == null) return null;

		// The state is chosen in OnInstantiated, which Chunk calls again after these are set.
		head.Speed = data.Speed;
		head.Radius = data.TriggerRadius;

		Quaternion rotation = head.transform.rotation;
		head.transform.rotation = Quaternion.identity;

		// Body segments: start piece, mid pieces, end piece (a single segment uses the start).
		int length = data.Length > 0 ? data.Length : 1;
		for (int i = 0; i < length; i++)
		{
			string segmentAsset;
			if (i == 0)               segmentAsset = mobile ? MOBILE_SEGMENT_START : ELEPHANT_SEGMENT_START;
			else if (i == length - 1) segmentAsset = mobile ? MOBILE_SEGMENT_END : ELEPHANT_SEGMENT_END;
			else                      segmentAsset = mobile ? MOBILE_SEGMENT_MID : ELEPHANT_SEGMENT_MID;

			AnimatedEntity segment = Spawn<AnimatedEntity>(segmentAsset);
			if (segment == null) continue;

			segment.transform.rotation = Quaternion.identity;
			head.AddSegment(segment, i);
		}

		// Coins on its back
		for (int i = 0; i < data.Coins; i++)
		{
			PickupCoin coin = Spawn<PickupCoin>(COIN_ASSET);
			if (coin == null) continue;

			float z = (i + 0.5f) * length / data.Coins;
			coin.transform.rotation = Quaternion.identity;
			coin.transform.position = head.transform.position + new Vector3(0f, data.HeightStart, z);
			head.AddCoin(coin);
		}

		head.RecalcCollider();
		head.transform.rotation = rotation;

		if (!data.Ramp)
		{
			return Single(head);
		}

		// The ramp sets its own tilt in OnInstantiated.
		RampPlatform ramp = Spawn<RampPlatform>(ELEPHANT_RAMP_ASSET);
		if (ramp == null)
		{
			return Single(head);
		}
		ramp.transform.position = head.transform.position + rotation * Vector3.back * ELEPHANT_RAMP_OFFSET;

		return new CollideableBase[] { head, ramp };
	}


	// Helpers ////////////////////////////////////////////////////////////////////////

	/// <summary>
	/// The entry's own asset (its XML id) when set, else the type's default.
	/// </summary>
	private static string AssetFor(CollideableData data, string defaultAsset)
	{
		return string.IsNullOrEmpty(data.AssetID) ? defaultAsset : data.AssetID;
	}

	private static string PickupAsset(PickupTypes type)
	{
		switch (type)
		{
			case PickupTypes.COIN:          return COIN_ASSET;
			case PickupTypes.BADGE:         return BADGE_ASSET;
			case PickupTypes.MAGNET:        return MAGNET_ASSET;
			case PickupTypes.MULTIPLIER:    return MULTIPLIER_ASSET;
			case PickupTypes.TIMEWARP:      return TIMEWARP_ASSET;
			case PickupTypes.TELEPORTER:    return TELEPORTER_ASSET;
			case PickupTypes.LIFEORB:       return LIFEORB_ASSET;
			default:                        return null;
		}
	}

	/// <summary>
	/// An entity of type T from the pool, or null. ResourcePool has already called SetActive on it;
	/// one of the wrong type is handed back to the pool.
	/// </summary>
	private static T Spawn<T>(string asset) where T : GameEntity
	{
		if (string.IsNullOrEmpty(asset)) return null;

		GameEntity entity = ResourcePool.GetResource(asset);
		if (entity == null) return null;

		T result = entity as T;
		if (result == null)
		{
			Debug.LogWarning("CollideableFactory: " + asset + " is not a " + typeof(T).Name);
			entity.SetInactive();
		}
		return result;
	}

	/// <summary>
	/// Spawn placed at the entry's chunk-local position, at the given height, turned Rotation
	/// degrees about y.
	/// </summary>
	private static T Spawn<T>(string asset, CollideableData data, float height) where T : GameEntity
	{
		T entity = Spawn<T>(asset);
		if (entity == null) return null;

		entity.transform.position = new Vector3(data.Position.x, height, data.Position.y);
		entity.transform.rotation = Quaternion.Euler(0f, data.Rotation, 0f);
		return entity;
	}

	/// <summary>
	/// The entry's target (x, z) as a chunk-local point on the ground. An entry without a
	/// target (the default 0,0) targets its own position, so it stays where it is.
	/// </summary>
	private static Vector3 MoveTarget(CollideableData data)
	{
		Vector2 target = data.MoveTarget == Vector2.zero ? data.Position : data.MoveTarget;
		return new Vector3(target.x, 0f, target.y);
	}

	private static CollideableBase[] Single(CollideableBase entity)
	{
		return entity == null ? null : new CollideableBase[] { entity };
	}
}
