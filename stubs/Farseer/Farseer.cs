// Stand-in for Farseer Physics (FarseerPhysics.*, Microsoft.Xna.Framework.FVector2): no simulation, a mouse joint puts its body on its target each step.
using System.Collections.Generic;

namespace Microsoft.Xna.Framework
{
    public struct FVector2
    {
        public float X;
        public float Y;

        public FVector2(float x, float y) { X = x; Y = y; }

        public static FVector2 operator -(FVector2 a, FVector2 b) { return new FVector2(a.X - b.X, a.Y - b.Y); }
    }
}

namespace FarseerPhysics.Collision { internal static class CollisionNamespace { } }

namespace FarseerPhysics.Common { internal static class CommonNamespace { } }

namespace FarseerPhysics.Dynamics
{
    using Microsoft.Xna.Framework;
    using FarseerPhysics.Dynamics.Joints;

    public class Body
    {
        public float Mass { get; set; } = 1f;
        public bool Awake { get; set; } = true;
        public FVector2 Position { get; set; }
        internal FSBodyComponent Owner;
        internal FVector2 Force;

        // The summed forces of a step move the body by force / Mass * dt in that step (no velocity is kept).
        public void ApplyForce(FVector2 force)
        {
            Force.X += force.X;
            Force.Y += force.Y;
            Awake = true;
        }
    }

    public class World
    {
        internal readonly List<Body> Bodies = new List<Body>();
        internal readonly List<FixedMouseJoint> Joints = new List<FixedMouseJoint>();
        int lastFrame = -1;

        internal void StepOncePerFrame()
        {
            if (lastFrame == UnityEngine.Time.frameCount) return;
            lastFrame = UnityEngine.Time.frameCount;
            Step(UnityEngine.Time.deltaTime);
        }

        // A body of a destroyed component leaves the world with its joints; a disabled or inactive one keeps following its transform.
        public void Step(float dt)
        {
            foreach (Body body in Bodies.ToArray())
            {
                FSBodyComponent owner = body.Owner;
                if ((object)owner != null && owner == null)
                {
                    Bodies.Remove(body);
                    Joints.RemoveAll(j => j.BodyA == body);
                    continue;
                }
                FVector2 force = body.Force;
                body.Force = new FVector2();
                UnityEngine.Transform t = (object)owner != null ? owner.transform : null;
                if (t != null && (!owner.enabled || !owner.gameObject.activeInHierarchy))
                {
                    body.Position = new FVector2(t.position.x, t.position.y);
                    continue;
                }
                FixedMouseJoint joint = Joints.FindLast(j => j.BodyA == body);
                FVector2 p = joint != null ? joint.WorldAnchorB : (t != null ? new FVector2(t.position.x, t.position.y) : body.Position);
                float k = body.Mass > 0f ? dt / body.Mass : 0f;
                p.X += force.X * k;
                p.Y += force.Y * k;
                body.Position = p;
                if (t != null)
                {
                    UnityEngine.Vector3 old = t.position;
                    if (old.x != p.X || old.y != p.Y) t.position = new UnityEngine.Vector3(p.X, p.Y, old.z);
                }
            }
        }
    }
}

namespace FarseerPhysics.Dynamics.Joints
{
    using Microsoft.Xna.Framework;

    public class FixedMouseJoint
    {
        public Body BodyA { get; private set; }
        public FVector2 WorldAnchorB { get; set; }
        /// <summary>
        /// MaxForce, DampingRatio and CollideConnected are only stored in this stub. In Farseer,
        /// MaxForce caps the joint's pull and DampingRatio damps its spring, so the body lags
        /// behind the target instead of landing on it.
        /// </summary>
        public float MaxForce { get; set; }
        public float DampingRatio { get; set; }
        public bool CollideConnected { get; set; }

        internal FixedMouseJoint(Body body, FVector2 target)
        {
            BodyA = body;
            WorldAnchorB = target;
        }
    }
}

namespace FarseerPhysics.Factories
{
    using Microsoft.Xna.Framework;
    using FarseerPhysics.Dynamics;
    using FarseerPhysics.Dynamics.Joints;

    public static class JointFactory
    {
        public static FixedMouseJoint CreateFixedMouseJoint(World world, Body body, FVector2 target)
        {
            FixedMouseJoint joint = new FixedMouseJoint(body, target);
            world.Joints.Add(joint);
            if (!world.Bodies.Contains(body)) world.Bodies.Add(body);
            return joint;
        }
    }
}
