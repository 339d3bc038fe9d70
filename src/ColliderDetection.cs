/*
 * Every frame until it latches, casts a 0.01-unit ray straight down against the "tool" layer. On a
 * hit, it disables the food components, removes the Rigidbody, parents the object to the hit
 * collider and takes it off the table food list.
 */
using UnityEngine;

public class ColliderDetection : MonoBehaviour
{
    GameObject targetParent;
    MeshCollider meshCollider;
    BoxCollider boxCollider;

    bool tracking = true;

    void Update()
    {
        if (tracking == false)
            return;


        RaycastHit hit;
        if (Physics.Raycast(new Ray(transform.position, Vector3.down), out hit, 0.01f, 1 << LayerMask.NameToLayer("tool")))
        {
            GetComponent<EumsikKkulGi>().enabled = false;
            GetComponent<EumsikMulchae>().enabled = false;
            Rigidbody rig = GetComponent<Rigidbody>();
            Destroy(rig);
            gameObject.transform.SetParent(hit.collider.transform);
            Singleton<EumsikJojulja>.Instance.RemoveFromTableFood(GetComponent<EumsikMulchae>().Instance);
            tracking = false;

        }

    }


}
