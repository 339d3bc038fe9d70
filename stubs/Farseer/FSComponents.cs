// Stand-in for Farseer Physics' Unity components (FSWorldComponent, FSBodyComponent, FSShapeComponent).
using UnityEngine;
using FarseerPhysics.Dynamics;

public class FSWorldComponent : MonoBehaviour
{
    public static World PhysicsWorld = new World();

    // The world steps once a frame, after the Updates that move joint targets; body components step it too, so a scene needs no world object.
    void LateUpdate()
    {
        PhysicsWorld.StepOncePerFrame();
    }
}

public class FSBodyComponent : MonoBehaviour
{
    Body body;

    public Body PhysicsBody
    {
        get
        {
            if (body == null)
            {
                body = new Body();
                body.Owner = this;
                body.Position = new Microsoft.Xna.Framework.FVector2(transform.position.x, transform.position.y);
                FSWorldComponent.PhysicsWorld.Bodies.Add(body);
            }
            return body;
        }
    }

    void LateUpdate()
    {
        FSWorldComponent.PhysicsWorld.StepOncePerFrame();
    }
}

public class FSShapeComponent : MonoBehaviour
{
}
