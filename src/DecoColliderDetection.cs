/*
 * Each frame, until it lands, casts 0.002 units straight down against the decoObj layer. On a hit
 * it disables two components, removes its Rigidbody, becomes a child of the object hit, calls
 * RemoveFromTableFood with its EumsikMulchae instance, and stops checking.
 */
using UnityEngine;

public class DecoColliderDetection : MonoBehaviour
{
    GameObject targetParent;
    MeshCollider meshCollider;
    BoxCollider boxCollider;

    bool tracking = true;

    void Update()
    {
        if (!tracking) return;

        RaycastHit hit;
        if (Physics.Raycast(new Ray(transform.position, Vector3.down), out hit, 0.002f, 1 << LayerMask.NameToLayer("decoObj")))
        {
            GetComponent<EumsikKkulGi>().enabled = false;
            GetComponent<EumsikMulchae>().enabled = false;
            Rigidbody temp = GetComponent<Rigidbody>();

            Destroy(temp);
            gameObject.transform.SetParent(hit.collider.transform);
			Singleton<EumsikJojulja>.Instance.RemoveFromTableFood(
			GetComponent<EumsikMulchae>().Instance);
			tracking = false;
        }
    }
}
