/*
 * Shows a fill fraction on a quad by sliding its two right-hand vertices, and their UV x values,
 * between the quad's left edge and its starting right edge, so the texture is cropped instead of
 * squashed. Init caches the mesh's vertex and UV arrays and the left and full-width extents.
 * UpdateProgressBar interpolates from those extents and writes the arrays back, and it calls Init
 * first if Init has not run.
 */
using UnityEngine;
using System.Collections;

public class ProgressBar : MonoBehaviour {
    public bool debugForAnimation;
    /// <summary>
    /// Indices into the mesh's vertex array: top-left supplies the left edge, bottom-right supplies
    /// the full-width edge, and top-right and bottom-right are the two vertices that move.
    /// </summary>
    public int vertexIndexTopLeft = 0;
    public int vertexIndexTopRight = 1;
    public int vertexIndexBottomRight = 3;

    public bool animateColor = false;
    public Color colorAtZero = Color.yellow;
    public Color colorFull = Color.red;

    Mesh progressBarMesh;
    Vector3[] newVertsPositions;
    Vector2[] newVertsUVs;
    float maxVertPosition;
    float minUVPosition;
    float maxUVPosition;

    float progressBarPercent = 1;
    float minVertPosition = 1.97f;

    void Awake(){
        if(debugForAnimation){
            progressBarPercent = 1;
        }
        if(progressBarMesh == null){
            Init();
        }
        if(debugForAnimation){
            StartCoroutine(GrowProgressBar());
        }
    }
    public void Init(){
        MeshFilter myMeshFilter = GetComponent<MeshFilter>();
        // MeshFilter.mesh returns this object's own mesh instance, so moving its vertices leaves
        // other users of the same asset unchanged.
        progressBarMesh = myMeshFilter.mesh;

        newVertsPositions = progressBarMesh.vertices;
        newVertsUVs = progressBarMesh.uv;

        // Extents are read only once, and the bottom-right vertex's starting x becomes the 100%
        // position, so Init has to run while the mesh is still at full width.
        minVertPosition = newVertsPositions[vertexIndexTopLeft].x;
        maxVertPosition = newVertsPositions[vertexIndexBottomRight].x;

        minUVPosition = newVertsUVs[vertexIndexTopLeft].x;
        maxUVPosition = newVertsUVs[vertexIndexBottomRight].x;
    }
    /// <summary>
    /// Test fill: shows 10%, waits one second, then adds 0.002 per frame, which takes about 450
    /// frames to reach full.
    /// </summary>
    IEnumerator GrowProgressBar(){
        progressBarPercent = 0.1f;
        UpdateProgressBar(progressBarPercent);
        yield return new WaitForSeconds(1f);
        while (progressBarPercent < 1) {
            progressBarPercent+=0.002f;
            UpdateProgressBar(progressBarPercent);
            yield return null;
        }
    }
    public void UpdateProgressBar(float progressPercent){
        if(progressBarMesh == null){
            Init();
        }
        // Unclamped linear interpolation: with a left x of 0 and a full x of 2, an input of 0.25
        // puts the right edge at 0.5.
        float newUVx = minUVPosition + (maxUVPosition - minUVPosition)*progressPercent;
        float newVertx = minVertPosition + (maxVertPosition - minVertPosition)*progressPercent;

        newVertsPositions[vertexIndexBottomRight]
            = new Vector3(newVertx, newVertsPositions[vertexIndexBottomRight].y, newVertsPositions[vertexIndexBottomRight].z);
        newVertsPositions[vertexIndexTopRight]
            = new Vector3(newVertx, newVertsPositions[vertexIndexTopRight].y, newVertsPositions[vertexIndexTopRight].z);

        newVertsUVs[vertexIndexBottomRight]
            = new Vector2(newUVx, newVertsUVs[vertexIndexBottomRight].y);
        newVertsUVs[vertexIndexTopRight]
            = new Vector2(newUVx, newVertsUVs[vertexIndexTopRight].y);

        // The mesh's vertices and uv are assigned back from the cached arrays, so each update
        // replaces both in full.
        progressBarMesh.vertices = newVertsPositions;
        progressBarMesh.uv = newVertsUVs;

        if(animateColor){
            GetComponent<Renderer>().material.SetColor("_TintColor", colorAtZero*(1-progressPercent) + colorFull*progressPercent);
        }
    }
}
