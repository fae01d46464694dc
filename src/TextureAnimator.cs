/*
 * Plays a sprite-sheet animation by moving the mesh's UVs to one cell of a columns-by-rows grid
 * each frame. animTime loops from 0 to 1 once per cycle. The renderer is hidden during the initial
 * delay or when there is nothing to animate. A cycles value of 0 loops forever; otherwise the
 * object is destroyed after the last counted cycle.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter) , typeof(MeshRenderer))]
public class TextureAnimator : MonoBehaviour
{
	public int columns = 1;
	public int rows = 1;
	public float speed = 1.0f;
	public int cycles;
	public float delay;
	
	private int[] triangles;
	private Vector3[] vertices;
	private Vector2[] uv;
	private Vector2[] uvTemp;

	private MeshFilter meshFilter;
	private Mesh mesh;

	private int currentCycle;

	private float animTime;
	private int framesNum;
	private Vector2 uvSize;

	void Start()
	{
		currentCycle = cycles;
		animTime = -delay;

		framesNum = rows * columns;
		uvSize = new Vector2(1.0f / columns, 1.0f / rows);

		meshFilter = this.gameObject.GetComponent<MeshFilter>();
		GetMesh();
	}

	void LateUpdate()
	{
		if (mesh)
		{
			if (animTime >= 0.0f && speed > 0.0f && uv.Length > 0 && (columns > 1 || rows > 1))
			{
				if (!this.GetComponent<Renderer>().enabled)
				{
					this.GetComponent<Renderer>().enabled = true;
				}

				// With 4 columns and 2 rows, animTime 0.6 gives frame 4, which is row 1, column 0,
				// so the UVs move by (0, 0.5).
				int currentFrame = Mathf.FloorToInt(animTime * framesNum);

				int rowId = currentFrame / columns;
				int columnId = currentFrame - rowId * columns;

				Vector2 offset = uvSize;
				offset.x *= columnId;
				offset.y *= rowId;

				for (int c = 0; c < uv.Length; c++)
				{
					uvTemp[c] = uv[c] + offset;
				}

				mesh.uv = uvTemp;
			}
			else
			{
				if (this.GetComponent<Renderer>().enabled)
				{
					this.GetComponent<Renderer>().enabled = false;
				}
			}

			animTime += Time.deltaTime * speed;

			// Subtracting 1 instead of resetting to 0 keeps the leftover time, so the frames stay
			// in step after a long frame.
			if (animTime >= 1.0f)
			{
				animTime -= 1;
				if (cycles == 1)
				{
					Destroy(this.gameObject);
				}
				else
				if (cycles > 1)
				{
					cycles--;
				}
			}
		}
		else
		{
			GetMesh();
		}
	}

	void OnDestroy()
	{
		// The mesh is this renderer's own copy, made when meshFilter.mesh was first read.
		if (mesh)
		{
			Destroy(mesh);
		}
	}

	private void GetMesh() {
		mesh = meshFilter.mesh;

		if (mesh != null)
		{
			triangles = mesh.triangles;

			// The original UVs are kept so that each frame's offset is added to them, not to the
			// previous frame's result.
			uv = new Vector2[mesh.uv.Length];
			uvTemp = new Vector2[mesh.uv.Length];

			for (int c = 0; c < mesh.uv.Length; c++) {
				uv[c] = mesh.uv[c];
			}
		}
	}
}
