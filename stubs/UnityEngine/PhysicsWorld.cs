// Stand-in for the Unity engine's physics scene (Unity engine): the live colliders and bodies, the fixed step (bodies moved, trigger messages), the character controller's sweep and the queries.
using System;
using System.Collections.Generic;

namespace UnityEngine.StandIn
{
	internal static class PhysicsWorld
	{
		/// <summary>
		/// Gravity is a fixed value here, whereas in Unity scripts can change Physics.gravity.
		/// </summary>
		static readonly Vector3 gravity = new Vector3(0f, -9.81f, 0f);
		const float maxAngularVelocity = 7f;
		const double bodyContactOffset = 0.005;

		static readonly List<Collider> colliders = new List<Collider>();
		static readonly List<Rigidbody> bodies = new List<Rigidbody>();
		static readonly Dictionary<long, Collider[]> ignoredPairs = new Dictionary<long, Collider[]>();
		static readonly int[] ignoredLayers = new int[32];
		static Dictionary<long, TriggerPair> touching = new Dictionary<long, TriggerPair>();
		static List<TriggerPair> touchingOrder = new List<TriggerPair>();

		sealed class TriggerPair
		{
			public long key;
			public Collider a, b;
		}

		static PhysicsWorld()
		{
			Engine.physicsStep += Step;
		}

		// ---- registry ----

		internal static void Register(Collider c)
		{
			colliders.Add(c);
		}

		internal static void Register(Rigidbody r)
		{
			bodies.Add(r);
		}

		/// <summary>In the scene, enabled and on an active object.</summary>
		internal static bool Live(Collider c)
		{
			if (ReferenceEquals(c, null) || c.destroyed || !c.m_Enabled)
				return false;
			GameObject go = c.gameObjectRef;
			return go != null && !go.destroyed && go.registered && !go.isAsset && go.activeInHierarchy;
		}

		static bool Live(Rigidbody r)
		{
			if (ReferenceEquals(r, null) || r.destroyed)
				return false;
			GameObject go = r.gameObjectRef;
			return go != null && !go.destroyed && go.registered && !go.isAsset && go.activeInHierarchy;
		}

		/// <summary>The collider's attached rigidbody: the nearest one on its object or above.</summary>
		internal static Rigidbody BodyOf(Collider c)
		{
			if (ReferenceEquals(c, null) || c.gameObjectRef == null)
				return null;
			return c.gameObjectRef.GetComponentInParent<Rigidbody>();
		}

		static long Key(Collider a, Collider b)
		{
			long x = a.GetInstanceID(), y = b.GetInstanceID();
			return x < y ? (x << 32) | (uint)y : (y << 32) | (uint)x;
		}

		internal static void IgnoreCollision(Collider a, Collider b, bool ignore)
		{
			if (a == null || b == null)
			{
				Debug.LogError("Physics.IgnoreCollision: a collider is null");
				return;
			}
			long key = Key(a, b);
			if (ignore)
				ignoredPairs[key] = new Collider[] { a, b };
			else
				ignoredPairs.Remove(key);
		}

		internal static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
		{
			if (layer1 < 0 || layer1 > 31 || layer2 < 0 || layer2 > 31)
			{
				Debug.LogError("Physics.IgnoreLayerCollision: layer numbers must be between 0 and 31");
				return;
			}
			if (ignore)
			{
				ignoredLayers[layer1] |= 1 << layer2;
				ignoredLayers[layer2] |= 1 << layer1;
			}
			else
			{
				ignoredLayers[layer1] &= ~(1 << layer2);
				ignoredLayers[layer2] &= ~(1 << layer1);
			}
		}

		/// <summary>A disabled collider leaves the triggers it was in without a message and forgets its ignored
		/// pairs, as in Unity.</summary>
		internal static void Disabled(Collider c)
		{
			for (int i = touchingOrder.Count - 1; i >= 0; i--)
			{
				TriggerPair pair = touchingOrder[i];
				if (ReferenceEquals(pair.a, c) || ReferenceEquals(pair.b, c))
				{
					touching.Remove(pair.key);
					touchingOrder.RemoveAt(i);
				}
			}
			if (ignoredPairs.Count == 0)
				return;
			List<long> drop = new List<long>();
			foreach (KeyValuePair<long, Collider[]> pair in ignoredPairs)
			{
				if (ReferenceEquals(pair.Value[0], c) || ReferenceEquals(pair.Value[1], c))
					drop.Add(pair.Key);
			}
			foreach (long key in drop)
				ignoredPairs.Remove(key);
		}

		static bool Ignored(Collider a, Collider b)
		{
			if ((ignoredLayers[a.gameObjectRef.layer & 31] & (1 << (b.gameObjectRef.layer & 31))) != 0)
				return true;
			return ignoredPairs.Count > 0 && ignoredPairs.ContainsKey(Key(a, b));
		}

		static void Prune()
		{
			colliders.RemoveAll(c => c.destroyed);
			bodies.RemoveAll(r => r.destroyed);
			if (kept.Count > colliders.Count)
			{
				List<Collider> gone = new List<Collider>();
				foreach (Collider c in kept.Keys)
				{
					if (c.destroyed)
						gone.Add(c);
				}
				foreach (Collider c in gone)
					kept.Remove(c);
			}
			if (ignoredPairs.Count == 0)
				return;
			List<long> drop = new List<long>();
			foreach (KeyValuePair<long, Collider[]> pair in ignoredPairs)
			{
				if (!Live(pair.Value[0]) || !Live(pair.Value[1]))
					drop.Add(pair.Key);
			}
			foreach (long key in drop)
				ignoredPairs.Remove(key);
		}

		/// <summary>Shapes of the live colliders; triggers only when asked.</summary>
		static List<Shape> LiveShapes(bool triggers)
		{
			List<Shape> shapes = new List<Shape>();
			foreach (Collider c in colliders.ToArray())
			{
				if (!Live(c) || (c.isTrigger && !triggers))
					continue;
				Shape s = ShapeOf(c);
				if (s != null)
					shapes.Add(s);
			}
			return shapes;
		}

		// ---- kept shapes ----

		/// <summary>A collider's world shape with what it was made from: the local placement of each transform up
		/// to the root and the collider's settings. It holds while none of them changed.</summary>
		sealed class KeptShape
		{
			public Shape shape;
			public Transform[] chain;
			public Vector3[] positions;
			public Quaternion[] rotations;
			public Vector3[] scales;
			public readonly float[] settings = new float[Collider.SettingCount];

			public bool Holds(Collider c, float[] scratch)
			{
				Transform t = c.gameObjectRef.transform;
				for (int i = 0; i < chain.Length; i++, t = t.parentRef)
				{
					if (!ReferenceEquals(t, chain[i]) || !Same(t.localPosition, positions[i]) || !Same(t.localRotation, rotations[i]) || !Same(t.localScale, scales[i]))
						return false;
				}
				if (t != null)
					return false;
				Array.Clear(scratch, 0, scratch.Length);
				c.ShapeSettings(scratch);
				for (int i = 0; i < scratch.Length; i++)
				{
					if (scratch[i] != settings[i])
						return false;
				}
				return true;
			}

			static bool Same(Vector3 a, Vector3 b)
			{
				return a.x == b.x && a.y == b.y && a.z == b.z;
			}

			static bool Same(Quaternion a, Quaternion b)
			{
				return a.x == b.x && a.y == b.y && a.z == b.z && a.w == b.w;
			}
		}

		static readonly Dictionary<Collider, KeptShape> kept = new Dictionary<Collider, KeptShape>();
		static readonly float[] scratchSettings = new float[Collider.SettingCount];

		/// <summary>The collider's world shape, made again only when its transforms or settings changed.</summary>
		internal static Shape ShapeOf(Collider c)
		{
			KeptShape k;
			if (kept.TryGetValue(c, out k) && k.Holds(c, scratchSettings))
				return k.shape;
			Shape shape = c.WorldShape();
			if (k == null)
			{
				k = new KeptShape();
				kept[c] = k;
			}
			k.shape = shape;
			List<Transform> chain = new List<Transform>();
			for (Transform t = c.gameObjectRef.transform; t != null; t = t.parentRef)
				chain.Add(t);
			k.chain = chain.ToArray();
			k.positions = new Vector3[chain.Count];
			k.rotations = new Quaternion[chain.Count];
			k.scales = new Vector3[chain.Count];
			for (int i = 0; i < chain.Count; i++)
			{
				k.positions[i] = chain[i].localPosition;
				k.rotations[i] = chain[i].localRotation;
				k.scales[i] = chain[i].localScale;
			}
			Array.Clear(k.settings, 0, k.settings.Length);
			c.ShapeSettings(k.settings);
			return shape;
		}

		// ---- the fixed step ----

		static void Step()
		{
			Prune();
			MoveBodies();
			UpdateTriggers();
		}

		static void MoveBodies()
		{
			float dt = Time.fixedDeltaTime;
			List<Shape> world = null;
			foreach (Rigidbody body in bodies.ToArray())
			{
				if (!Live(body))
					continue;
				if (body.isKinematic)
				{
					body.m_Force = Vector3.zero;
					continue;
				}
				Vector3 v = body.velocity;
				if (body.m_Force != Vector3.zero)
					v += body.m_Force * (dt / Math.Max(body.mass, 1e-7f));
				body.m_Force = Vector3.zero;
				if (body.useGravity)
					v += gravity * dt;
				D3 motion = (D3)v * dt;
				if (motion.SqrMagnitude > 1e-24)
				{
					if (world == null)
						world = LiveShapes(false);
					List<Collider> own = OwnColliders(body);
					D3 moved = SweepBody(body, motion, world, own, ref v);
					body.transform.position = ((D3)body.transform.position + moved).ToVector3();
					RefreshShapes(own, world);
				}
				body.velocity = v;
				Vector3 w = body.angularVelocity;
				if (!body.freezeRotation && w != Vector3.zero)
				{
					if (w.magnitude > maxAngularVelocity)
					{
						w = w.normalized * maxAngularVelocity;
						body.angularVelocity = w;
					}
					// The body turns with no collision test and no angular drag. In Unity, what
					// the body meets stops its turning, and the default angular drag slows it.
					body.transform.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w.normalized) * body.transform.rotation;
				}
			}
		}

		/// <summary>The live solid colliders that move with the body: on its object or below, up to another body.</summary>
		static List<Collider> OwnColliders(Rigidbody body)
		{
			List<Collider> own = new List<Collider>();
			foreach (Collider c in body.gameObjectRef.GetComponentsInChildren<Collider>())
			{
				if (!c.isTrigger && Live(c) && BodyOf(c) == body)
					own.Add(c);
			}
			return own;
		}

		/// <summary>Moves the body's solid colliders by motion against the rest, sliding along what they meet; the
		/// velocity loses what went into the surfaces. Returns the displacement.</summary>
		static D3 SweepBody(Rigidbody body, D3 motion, List<Shape> world, List<Collider> own, ref Vector3 v)
		{
			List<Shape> movers = new List<Shape>();
			foreach (Collider c in own)
			{
				Shape s = ShapeOf(c);
				if (s != null)
					movers.Add(s);
			}
			if (movers.Count == 0)
				return motion;
			List<Shape> obstacles = new List<Shape>();
			foreach (Shape s in world)
			{
				if (own.Contains(s.collider))
					continue;
				bool ignored = false;
				foreach (Collider c in own)
				{
					if (Ignored(c, s.collider))
						ignored = true;
				}
				if (!ignored)
					obstacles.Add(s);
			}
			D3 offset = D3.zero;
			D3 remaining = motion;
			D3 velocity = v;
			for (int iteration = 0; iteration < 4 && remaining.SqrMagnitude > 1e-20; iteration++)
			{
				Hit hit;
				if (!Sweep(movers, offset, remaining, bodyContactOffset, obstacles, out hit))
				{
					offset = offset + remaining;
					break;
				}
				offset = offset + remaining * hit.toi;
				remaining = remaining * (1 - hit.toi);
				remaining = RemoveInto(remaining, hit.normal);
				// Only the part of the velocity going into the surface is removed, so a sliding
				// body keeps all of its speed along the surface, with no friction or bounce. In
				// Unity, the default physic material has friction that slows a body sliding on
				// another.
				velocity = RemoveInto(velocity, hit.normal);
			}
			v = velocity.ToVector3();
			return offset;
		}

		static void RefreshShapes(List<Collider> own, List<Shape> world)
		{
			for (int i = 0; i < world.Count; i++)
			{
				if (own.Contains(world[i].collider))
				{
					Shape s = ShapeOf(world[i].collider);
					if (s != null)
						world[i] = s;
				}
			}
		}

		static D3 RemoveInto(D3 v, D3 normal)
		{
			double into = D3.Dot(v, normal);
			return into < 0 ? v - normal * into : v;
		}

		static void UpdateTriggers()
		{
			List<Shape> shapes = LiveShapes(true);
			int n = shapes.Count;
			Dictionary<GameObject, Rigidbody> bodyObjects = new Dictionary<GameObject, Rigidbody>();
			foreach (Rigidbody r in bodies)
			{
				if (Live(r) && !bodyObjects.ContainsKey(r.gameObjectRef))
					bodyObjects[r.gameObjectRef] = r;
			}
			Rigidbody[] body = new Rigidbody[n];
			bool[] moving = new bool[n];
			D3 lo = new D3(double.MaxValue, double.MaxValue, double.MaxValue), hi = -lo;
			for (int i = 0; i < n; i++)
			{
				Collider c = shapes[i].collider;
				if (bodyObjects.Count > 0)
				{
					for (Transform t = c.gameObjectRef.transform; t != null; t = t.parentRef)
					{
						if (bodyObjects.TryGetValue(t.gameObject, out body[i]))
							break;
					}
				}
				moving[i] = body[i] != null || c is CharacterController;
				lo = D3.Min(lo, shapes[i].Center);
				hi = D3.Max(hi, shapes[i].Center);
			}
			Dictionary<long, TriggerPair> now = new Dictionary<long, TriggerPair>();
			List<TriggerPair> nowOrder = new List<TriggerPair>();
			List<int> movers = new List<int>();
			for (int i = 0; i < n; i++)
			{
				if (moving[i])
					movers.Add(i);
			}
			if (movers.Count <= 32)
			{
				// Few moving colliders: each against all the others.
				foreach (int i in movers)
				{
					for (int j = 0; j < n; j++)
					{
						if (j != i && (!moving[j] || j > i))
							TryPair(shapes, body, i, j, now, nowOrder);
					}
				}
			}
			else
			{
				// Sweep and prune along the axis where the colliders spread the most.
				D3 spread = hi - lo;
				int axis = spread.x >= spread.y && spread.x >= spread.z ? 0 : spread.y >= spread.z ? 1 : 2;
				double[] keys = new double[n];
				int[] order = new int[n];
				for (int i = 0; i < n; i++)
				{
					keys[i] = shapes[i].min[axis];
					order[i] = i;
				}
				Array.Sort(keys, order);
				for (int oi = 0; oi < n; oi++)
				{
					int i = order[oi];
					double end = shapes[i].max[axis];
					for (int oj = oi + 1; oj < n && keys[oj] <= end; oj++)
					{
						int j = order[oj];
						if (moving[i] || moving[j])
							TryPair(shapes, body, i, j, now, nowOrder);
					}
				}
			}
			nowOrder.Sort((x, y) => x.key.CompareTo(y.key));
			Dictionary<long, TriggerPair> before = touching;
			List<TriggerPair> beforeOrder = touchingOrder;
			touching = now;
			touchingOrder = nowOrder;
			// A pair that stopped touching while both stay in the scene exits; one that was disabled,
			// deactivated or destroyed is dropped without a message, as in Unity.
			foreach (TriggerPair pair in beforeOrder)
			{
				if (!now.ContainsKey(pair.key) && Live(pair.a) && Live(pair.b))
					Tell(pair, "OnTriggerExit");
			}
			// A handler may switch a collider off and so drop pairs: the loop runs over a copy and skips them.
			foreach (TriggerPair pair in nowOrder.ToArray())
			{
				if (touching.ContainsKey(pair.key))
					Tell(pair, before.ContainsKey(pair.key) ? "OnTriggerStay" : "OnTriggerEnter");
			}
		}

		static void TryPair(List<Shape> shapes, Rigidbody[] body, int i, int j, Dictionary<long, TriggerPair> now, List<TriggerPair> nowOrder)
		{
			Shape A = shapes[i], B = shapes[j];
			Collider ca = A.collider, cb = B.collider;
			if (!ca.isTrigger && !cb.isTrigger)
				return;
			if (body[i] != null && body[i] == body[j])
				return;
			if (!Shape.BoundsOverlap(A.min, A.max, B.min, B.max) || Ignored(ca, cb))
				return;
			if (!Geometry.Overlap(A, B))
				return;
			TriggerPair pair = new TriggerPair();
			pair.key = Key(ca, cb);
			// The trigger hears first; between two triggers the older one.
			bool aFirst = ca.isTrigger && (!cb.isTrigger || ca.GetInstanceID() < cb.GetInstanceID());
			pair.a = aFirst ? ca : cb;
			pair.b = aFirst ? cb : ca;
			now[pair.key] = pair;
			nowOrder.Add(pair);
		}

		static void Tell(TriggerPair pair, string message)
		{
			Deliver(pair.a, pair.b, message);
			Deliver(pair.b, pair.a, message);
		}

		/// <summary>The collider's object hears of the other collider, and so does its rigidbody's object.</summary>
		static void Deliver(Collider self, Collider other, string message)
		{
			if (self.destroyed || other.destroyed)
				return;
			GameObject go = self.gameObject;
			if (go.activeInHierarchy)
				Messages.Send(go, message, other);
			Rigidbody body = BodyOf(self);
			if (body != null && body.gameObject != go && !body.gameObject.destroyed && body.gameObject.activeInHierarchy)
				Messages.Send(body.gameObject, message, other);
		}

		// ---- sweeps ----

		struct Hit
		{
			public double toi;
			public D3 normal;
			public Shape shape;
		}

		/// <summary>The first of the obstacles that the movers (each moved by offset, grown by grow) meet while
		/// moving by motion.</summary>
		static bool Sweep(List<Shape> movers, D3 offset, D3 motion, double grow, List<Shape> obstacles, out Hit hit)
		{
			hit = new Hit();
			hit.toi = double.MaxValue;
			D3 g = new D3(grow, grow, grow);
			foreach (Shape m in movers)
			{
				D3 lo = D3.Min(m.min + offset, m.min + offset + motion) - g;
				D3 hi = D3.Max(m.max + offset, m.max + offset + motion) + g;
				foreach (Shape o in obstacles)
				{
					if (!Shape.BoundsOverlap(lo, hi, o.min, o.max))
						continue;
					double toi;
					D3 normal, point;
					if (Geometry.TimeOfImpact(m, offset, motion, grow, o, out toi, out normal, out point) && toi < hit.toi)
					{
						hit.toi = toi;
						hit.normal = normal;
						hit.shape = o;
					}
				}
			}
			return hit.shape != null;
		}

		// ---- the character controller ----

		enum Pass
		{
			Up,
			Side,
			Down
		}

		/// <summary>Unity's controller move in three parts: up (with the step offset when it walks), sideways, and
		/// down (giving back the step offset). Each part stops at what it meets and slides along it.</summary>
		internal static CollisionFlags MoveController(CharacterController cc, Vector3 motion)
		{
			// A controller that is not live returns None here without any message, where Unity
			// logs that Move was called on an inactive controller.
			if (!Live(cc))
				return CollisionFlags.None;
			Transform t = cc.transform;
			Vector3 start = t.position;
			Shape me = ShapeOf(cc);
			double grow = Math.Max(0f, cc.skinWidth);
			double up = Math.Max(motion.y, 0f);
			double down = Math.Min(motion.y, 0f);
			D3 side = new D3(motion.x, 0, motion.z);
			double lift = cc.m_Grounded && side.SqrMagnitude > 1e-24 ? Math.Max(0f, cc.stepOffset) : 0;

			double reach = up + lift + side.Magnitude - down + lift + grow + 1e-3;
			D3 r = new D3(reach, reach, reach);
			D3 lo = me.min - r, hi = me.max + r;
			List<Shape> obstacles = new List<Shape>();
			foreach (Collider c in colliders.ToArray())
			{
				if (c == cc || c.isTrigger || !Live(c) || Ignored(cc, c))
					continue;
				Shape s = ShapeOf(c);
				if (s != null && Shape.BoundsOverlap(lo, hi, s.min, s.max))
					obstacles.Add(s);
			}
			List<Shape> movers = new List<Shape>();
			movers.Add(me);

			List<ControllerColliderHit> hits = new List<ControllerColliderHit>();
			CollisionFlags flags = CollisionFlags.None;
			D3 offset = D3.zero;
			double cosSlope = Math.Cos(Mathf.Clamp(cc.slopeLimit, 0f, 90f) * Mathf.Deg2Rad);

			double liftDone = 0;
			if (up + lift > 0)
			{
				double moved = MovePart(movers, ref offset, D3.up * (up + lift), up, grow, cosSlope, Pass.Up, obstacles, hits, ref flags);
				liftDone = Math.Max(0, moved - up);
			}
			if (side.SqrMagnitude > 1e-24)
				MovePart(movers, ref offset, side, double.MaxValue, grow, cosSlope, Pass.Side, obstacles, hits, ref flags);
			double drop = liftDone - down;
			if (drop > 0)
				MovePart(movers, ref offset, D3.up * -drop, double.MaxValue, grow, cosSlope, Pass.Down, obstacles, hits, ref flags);

			t.position = ((D3)start + offset).ToVector3();
			cc.m_Grounded = (flags & CollisionFlags.Below) != 0;
			float dt = Time.deltaTime;
			cc.m_Velocity = dt > 0f ? (t.position - start) / dt : Vector3.zero;
			foreach (ControllerColliderHit hit in hits)
			{
				if (cc.gameObject == null || cc.gameObject.destroyed)
					break;
				Messages.Send(cc.gameObject, "OnControllerColliderHit", hit);
			}
			return flags;
		}

		/// <summary>One part of the move. Hits within the first reportWithin units are recorded (in the up part the
		/// rest is the step offset, which meets things silently). Returns how far it went along the part's direction.</summary>
		static double MovePart(List<Shape> movers, ref D3 offset, D3 motion, double reportWithin, double grow, double cosSlope,
			Pass pass, List<Shape> obstacles, List<ControllerColliderHit> hits, ref CollisionFlags flags)
		{
			D3 startOffset = offset;
			D3 axis = motion.Normalized;
			D3 remaining = motion;
			double travelled = 0;
			int firstRecord = hits.Count;
			for (int iteration = 0; iteration < 4 && remaining.SqrMagnitude > 1e-20; iteration++)
			{
				Hit hit;
				if (!Sweep(movers, offset, remaining, grow, obstacles, out hit))
				{
					offset = offset + remaining;
					travelled += remaining.Magnitude;
					break;
				}
				D3 step = remaining * hit.toi;
				offset = offset + step;
				travelled += step.Magnitude;
				bool again = false;
				for (int i = firstRecord; i < hits.Count; i++)
					again |= ReferenceEquals(hits[i].m_Collider, hit.shape.collider);
				if (reportWithin > 0 && travelled <= reportWithin + 1e-9 && !again)
				{
					flags |= pass == Pass.Up ? CollisionFlags.Above : pass == Pass.Down ? CollisionFlags.Below : CollisionFlags.Sides;
					ControllerColliderHit record = new ControllerColliderHit();
					record.m_Collider = hit.shape.collider;
					record.m_MoveDirection = remaining.Normalized.ToVector3();
					hits.Add(record);
				}
				remaining = remaining * (1 - hit.toi);
				bool walkable = hit.normal.y >= cosSlope - 1e-9;
				if (pass == Pass.Up || (pass == Pass.Down && walkable))
					break;
				D3 normal = hit.normal;
				if (pass == Pass.Side && !walkable)
				{
					// Too steep to climb: it stands as a wall.
					normal = new D3(normal.x, 0, normal.z).Normalized;
					if (normal.SqrMagnitude == 0)
						break;
				}
				remaining = RemoveInto(remaining, normal);
				if (pass == Pass.Side && !walkable && D3.Dot(remaining, D3.up) > 0)
					remaining = new D3(remaining.x, 0, remaining.z);
			}
			return D3.Dot(offset - startOffset, axis);
		}

		// ---- queries ----

		internal static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			D3 dir = ((D3)direction).Normalized;
			if (dir.SqrMagnitude == 0 || maxDistance < 0f)
				return false;
			double best = double.PositiveInfinity;
			bool found = false;
			foreach (Collider c in colliders.ToArray())
			{
				if (!Live(c) || (layerMask & (1 << (c.gameObjectRef.layer & 31))) == 0)
					continue;
				Shape s = ShapeOf(c);
				if (s == null || !Geometry.RayMeetsBounds(s, origin, dir, Math.Min((double)maxDistance, best)))
					continue;
				double distance;
				D3 normal;
				Vector2 uv;
				if (Geometry.Ray(s, origin, dir, Math.Min((double)maxDistance, best), out distance, out normal, out uv) && distance < best)
				{
					best = distance;
					found = true;
					// Geometry.Ray works out the hit's surface normal, but it is not put into
					// hitInfo, while Unity's RaycastHit reports it.
					hitInfo.m_Collider = c;
					hitInfo.m_Distance = (float)distance;
					hitInfo.m_Point = ((D3)origin + dir * distance).ToVector3();
					hitInfo.m_UV = uv;
				}
			}
			return found;
		}

		internal static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
		{
			Shape probe = Shape.Point(position, Math.Max(0f, radius));
			List<Collider> found = new List<Collider>();
			foreach (Collider c in colliders.ToArray())
			{
				if (!Live(c) || (layerMask & (1 << (c.gameObjectRef.layer & 31))) == 0)
					continue;
				Shape s = ShapeOf(c);
				if (s != null && Geometry.Overlap(probe, s))
					found.Add(c);
			}
			return found.ToArray();
		}
	}
}
