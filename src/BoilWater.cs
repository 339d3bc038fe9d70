using UnityEngine;

// A quick example Showing how to animate a mesh's vertices over time to make waves
[RequireComponent(typeof(MeshFilter))]
public class BoilWater : MonoBehaviour 
{
    // Wavelength of the waves
    public float res;

	MeshFilter mf;
	Mesh mesh;

    // Copy of the original vertex positions
    Vector3[] verticesOrg;
	Vector3[] verticesBuffer;

    // How long it takes for waves to become full size

    public float WarmupTime = 1.0f;
    public float MaxWaveHeight = 1.0f;
    public float MaxTimeSpeed = 5.0f;

    // Animation curve for the warmup stage
    public AnimationCurve WarmUpCurve;


	int[] indices;
	Vector3[] normals;

    Material mat;
    int _Color;
    int _KeyColor;
    int _KeyDir;
    void Start() 
	{
		mf = GetComponent<MeshFilter>();
		// Cloning keeps the vertex edits off the shared mesh asset; MarkDynamic suits the
		// per-frame vertex uploads.
		mesh = mf.mesh.Clone();
		mesh.MarkDynamic ();
		// Normals are computed per triangle from submesh 0's indices, which assumes a triangle
		// topology.
		indices = mesh.GetIndices (0);
		normals = mesh.normals;

        // Save copy
        verticesOrg = mesh.vertices;
		verticesBuffer = mesh.vertices;
		mf.mesh = mesh;

        mat = GetComponent<Renderer>().material;
        waterColor = Shader.PropertyToID("_Color");

        l2w = transform.localToWorldMatrix;

        t = 0;
        startTime = Time.time;
        bc = Singleton<NambiJojulja>.Instance;

            // Starting at the target colour avoids a fade in from the material's own colour on the
            // first frame.
            currentColor = colorTarget = bc.tgcolor;
    }

    Matrix4x4 l2w;

    float t;

    float startTime;

    NambiJojulja bc;

    EumsikGakChae coloringFoodInstance;

    Color colorTarget;

    Color currentColor;

    float switchColorTime;

    int waterColor;

    void Update()
    {    
        float factor1 = 1.0f;
        // The time offset is advanced twice per frame, so the waves move at twice MaxTimeSpeed.
        t += Time.deltaTime * (MaxTimeSpeed * factor1);

        float Amplitude = MaxWaveHeight * factor1; //수면이 동요하는 원래 max값

        t += Time.deltaTime * (MaxTimeSpeed * factor1);
        for (int i = 0; i < verticesOrg.Length; i++)
		{
			var vertex = verticesOrg[i];

			// Apply sine deformation based on vertex positions
			vertex.z = Mathf.Sin(vertex.x * res+ t ) * Amplitude;
			vertex.z += Mathf.Cos (vertex.y *res+ t) * Amplitude;

			verticesBuffer[i] = vertex;
		}
  
        mesh.vertices = verticesBuffer;
        // Re-calculate normals for lighting purposes
        for (int i = 0; i < indices.Length; i+=3) {
			int i0 = indices [i];
			int i1 = indices [i + 1];
			int i2 = indices [i + 2];
            
			Vector3 p0 = verticesBuffer [i0];

			Vector3 normal = Vector3.Cross (verticesBuffer[i1]-p0, verticesBuffer[i2]-p0).normalized;
			// Shared vertices get the normal of the last triangle written, giving faceted
			// lighting.
			normals [i0] = normal;
			normals [i1] = normal;
			normals [i2] = normal;
		}
		mesh.normals = normals;

            colorTarget =   bc.tgcolor;
            // Moves 3 * deltaTime of the way each frame; colorTarget is re-read from bc every
            // frame, overriding UpdateColor.
            currentColor = Color.Lerp(currentColor, colorTarget, 3 * Time.deltaTime);
            mat.SetColor (waterColor, currentColor);
        }

		public void UpdateColor(Color currentColor)
		{
        colorTarget=currentColor;
		}

	}
