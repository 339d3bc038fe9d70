/*
 * Ripples a private copy of a mesh with two sine/cosine waves and keeps its normals in step. Start
 * clones the mesh and the material so edits stay on this object. Update eases the wave speed
 * toward 1 when EumsikJojulja's tableFood list is empty and toward 10 otherwise, then rewrites
 * every vertex height and recomputes flat normals.
 */
using UnityEngine;

public class Oil : MonoBehaviour {
    public float WarmupTime = 1.0f;
    public float MaxWaveHeight = 1.0f;
    public float MaxTimeSpeed = 5.0f;
    public float res;


    MeshFilter mf;

    //mesh data
    private Mesh mesh;
    Vector3[] verticesOrg;
    Vector3[] verticesBuffer;
    int[] indices;
    Vector3[] normals;

    //material properties
    private Material mat;

    //local vars
    Matrix4x4 l2w;
    float t;
    float startTime;

    EumsikGakChae coloringFoodInstance;

    Color colorTarget;
    Color color;
    float switchColorTime;
    Color lastColorTarget;

    private void Start() {


        mf = GetComponent<MeshFilter>();
        // The clone is marked dynamic because its vertices and normals are replaced every frame.
        mesh = mf.mesh.Clone();

        mesh.MarkDynamic();
        indices = mesh.GetIndices(0);
        normals = mesh.normals;
        verticesOrg = mesh.vertices;
        verticesBuffer = mesh.vertices;

        mf.mesh = mesh;
        mat = new Material(GetComponent<Renderer>().material);
        GetComponent<Renderer>().material = mat;
        l2w = transform.localToWorldMatrix;

        t = 0.0f;
        startTime = Time.time;
    }

    private void Update() {
        // amountOfFood is the target wave speed, not a count: 1 with no table food, 10 with any.
        var amountOfFood = Singleton<EumsikJojulja>.Instance.tableFood.Count <= 0 ? 1.0f : 10.0f;;
        var maxWaveHeight = Singleton<EumsikJojulja>.Instance.tableFood.Count <= 0 ? 0.01f : 0.01f;

        MaxTimeSpeed = Mathf.Lerp(MaxTimeSpeed, amountOfFood, Time.deltaTime *1.0f);
        MaxWaveHeight = Mathf.Lerp(MaxWaveHeight, maxWaveHeight, Time.deltaTime * 2.5f);

        //animate
        float ratio = 1;
        t += Time.deltaTime * (MaxTimeSpeed * ratio);

        //generates `infinite` waves :-)
        float height = MaxWaveHeight * ratio;

        t += Time.deltaTime * (MaxTimeSpeed * ratio);

        for (int i = 0; i < verticesOrg.Length; i++) {
            Vector3 v = verticesOrg[i];
            // The original height is replaced rather than offset, so every vertex sits within
            // ±0.005 of local zero. For example, with both phase terms at 0 the sine adds 0 and
            // the cosine adds 0.0025, so y is 0.0025.
            v.y = (Mathf.Sin((v.x * res) + t) * 0.0025f);
            v.y += (Mathf.Cos((v.z * res) + t) * 0.0025f);

            verticesBuffer[i] = v;
        }
        mesh.vertices = verticesBuffer;

        //recalc normals
        for (int i = 0; i < indices.Length; i += 3) {
            int a = indices[i];
            int b = indices[i + 1];
            int c = indices[i + 2];

            var pa = verticesBuffer[a];
            var normal = Vector3.Cross(verticesBuffer[b] - pa, verticesBuffer[c] - pa).normalized;

            normals[a] = normal;
            normals[b] = normal;
            normals[c] = normal;
        }
        mesh.normals = normals;
    }
}
