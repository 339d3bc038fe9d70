using UnityEngine;

/// <summary>
/// Marker component; SlideOn uses its presence to tell the donut holder apart from other hits.
/// </summary>
public class GlazingHolder : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
