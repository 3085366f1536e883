// Stand-in for UnityEngine: a plain 2D physics (Rigidbody2D, box colliders, triggers, collisions) and the 3D Collider.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Rigidbody2D : Component
	{
		public bool isKinematic;
		public float gravityScale = 1;
		public Vector2 velocity;

		// A force acting for one fixed step (0.02 s) on a body of mass 1.
		public void AddForce(Vector2 force)
		{
			if (isKinematic) return;
			velocity.x += force.x * 0.02f;
			velocity.y += force.y * 0.02f;
		}
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger;
		public Vector2 offset;
		static int count;
		internal int id = ++count;
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1, 1);
	}

	public class Collision2D
	{
		public GameObject gameObject { get; internal set; }
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class BoxCollider : Collider { }

	internal static class Physics
	{
		static HashSet<(Collider2D, Collider2D)> triggers = new HashSet<(Collider2D, Collider2D)>(), contacts = new HashSet<(Collider2D, Collider2D)>();

		static (float x0, float y0, float x1, float y1) Box(BoxCollider2D c)
		{
			var p = c.transform.position;
			float x = p.x + c.offset.x, y = p.y + c.offset.y, w = c.size.x / 2, h = c.size.y / 2;
			return (x - w, y - h, x + w, y + h);
		}

		static bool Overlap(BoxCollider2D a, BoxCollider2D b, float slack)
		{
			var (p, q) = (Box(a), Box(b));
			return p.x0 < q.x1 + slack && q.x0 < p.x1 + slack && p.y0 < q.y1 + slack && q.y0 < p.y1 + slack;
		}

		static (Collider2D, Collider2D) Pair(Collider2D a, Collider2D b) => a.id < b.id ? (a, b) : (b, a);

		static bool Live(Collider2D c) => !c.destroyed && c.on && c.gameObject.activeInHierarchy;

		// An object whose Destroy is pending is gone before Unity's next physics step.
		static bool Doomed(Transform t) => t != null && (Scene.doomed.Contains(t.gameObject) || Doomed(t.parent));

		static void Send(Collider2D to, On hook, object arg)
		{
			foreach (var c in to.gameObject.comps.ToArray())
				if (c.awoken && !c.destroyed) Scene.Call(c, hook, arg);
		}

		internal static void Step(float dt)
		{
			var boxes = Scene.Components(typeof(BoxCollider2D)).Cast<BoxCollider2D>().Where(c => c.on && !Scene.doomed.Contains(c) && !Doomed(c.transform)).ToList();
			var touching = new HashSet<(Collider2D, Collider2D)>();
			foreach (Rigidbody2D rb in Scene.Components(typeof(Rigidbody2D)))
			{
				if (!rb.isKinematic) rb.velocity.y -= 9.81f * rb.gravityScale * dt;
				rb.transform.position += new Vector3(rb.velocity.x * dt, rb.velocity.y * dt, 0);
				if (rb.isKinematic) continue;
				foreach (var a in boxes.Where(x => x.gameObject == rb.gameObject && !x.isTrigger))
					foreach (var b in boxes.Where(x => x.gameObject != rb.gameObject && !x.isTrigger && Overlap(a, x, 1e-4f)))
					{
						// Push the body out along the shallower axis and stop it there.
						var (p, q) = (Box(a), Box(b));
						float dx = Math.Min(q.x1 - p.x0, p.x1 - q.x0), dy = Math.Min(q.y1 - p.y0, p.y1 - q.y0);
						var t = rb.transform.position;
						if (dy <= dx) t.y += p.y0 + p.y1 < q.y0 + q.y1 ? -Math.Max(dy, 0) : Math.Max(dy, 0);
						else t.x += p.x0 + p.x1 < q.x0 + q.x1 ? -Math.Max(dx, 0) : Math.Max(dx, 0);
						rb.transform.position = t;
						// The whole velocity is zeroed on contact, unlike Unity's solver, which
						// keeps the sliding part and applies bounce. Only Enter is ever sent for
						// collisions, never OnCollisionStay2D or OnCollisionExit2D.
						rb.velocity = default;
						var k = Pair(a, b);
						if (touching.Add(k) && !contacts.Contains(k))
						{
							Send(a, On.OnCollisionEnter2D, new Collision2D { gameObject = b.gameObject });
							Send(b, On.OnCollisionEnter2D, new Collision2D { gameObject = a.gameObject });
						}
					}
			}
			contacts = touching;
			var now = new HashSet<(Collider2D, Collider2D)>();
			for (int i = 0; i < boxes.Count; i++)
				for (int j = i + 1; j < boxes.Count; j++)
				{
					var (a, b) = (boxes[i], boxes[j]);
					// Trigger messages pass between any two boxes here, while Unity sends them
					// only when at least one of the pair has a Rigidbody2D.
					if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && Live(a) && Live(b) && Overlap(a, b, 0))
					{
						var k = Pair(a, b);
						now.Add(k);
						var hook = triggers.Contains(k) ? On.OnTriggerStay2D : On.OnTriggerEnter2D;
						Send(a, hook, b);
						Send(b, hook, a);
					}
				}
			// No Exit for a collider destroyed or deactivated meanwhile (Unity 5).
			foreach (var (a, b) in triggers)
				if (!now.Contains((a, b)) && Live(a) && Live(b))
				{
					Send(a, On.OnTriggerExit2D, b);
					Send(b, On.OnTriggerExit2D, a);
				}
			triggers = now;
		}
	}
}
