/*
 * Attaches an object to a target parent once it lands on a given collider. init supplies the
 * parent and a mesh or box collider. Update then casts a 0.01-unit downward ray against that
 * collider alone and, on a hit, reparents the object and stops tracking.
 */
using UnityEngine;

public class ColliderDetectionMixer : MonoBehaviour
{
    GameObject targetParent;
    MeshCollider meshCollider;
    BoxCollider boxCollider;

    bool tracking = true;

    public void init(GameObject tP, MeshCollider meshCollider = null, BoxCollider boxCollider = null)
    {
        this.targetParent = tP;
        this.meshCollider = meshCollider;
        this.boxCollider = boxCollider;
    }

    void Update()
    {
        if (tracking == false)
            return;

        // The mesh collider wins when both are set. With neither set, nothing happens and tracking
        // stays on.
        if (meshCollider != null)
        {
            RaycastHit hit;
            if (meshCollider.Raycast(new Ray(transform.position, Vector3.down), out hit, 0.01f))
            {
                gameObject.transform.SetParent(targetParent.transform);
                tracking = false;
            }
        }
        else if (boxCollider != null)
        {
            RaycastHit hit;
            if (boxCollider.Raycast(new Ray(transform.position, Vector3.down), out hit, 0.01f))
            {
                // A mixer scene also disables the food components, while a Tul scene only removes
                // the Rigidbody. With neither controller present, tracking stays on and the ray is
                // cast again next frame.
                if (Singleton<MixerController>.Instance != null)
                {
                    GetComponent<EumsikKkulGi>().enabled = false;
                    GetComponent<EumsikMulchae>().enabled = false;
                    Rigidbody rig = GetComponent<Rigidbody>();
                    Destroy(rig);
                    gameObject.transform.SetParent(targetParent.transform);
                    tracking = false;
                }
                else if (Singleton<TulController>.Instance != null)
                {
                    Rigidbody rig = GetComponent<Rigidbody>();
                    Destroy(rig);
                    gameObject.transform.SetParent(targetParent.transform);
                    tracking = false;
                }
            }
        }
    }


}
