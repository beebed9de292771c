/*
 * Each frame, reshapes this object's quad so that its two right corners sit on chosen vertices of
 * one followed mesh and its two left corners on chosen vertices of another, stretching it between
 * the two. Each corner point goes from the followed mesh's local space to world space and then
 * into this object's local space. Awake caches the three mesh instances, so both follow fields
 * must be assigned before it runs.
 */
using UnityEngine;

/// <summary>
/// Scalable quad. scales according to a certain object.
/// </summary>
public class ScalableQuad : MonoBehaviour {
    /// <summary>
    /// Indices of this quad's corners in its own vertex array.
    /// </summary>
    public int vertexIndexTopRight = 1;
    public int vertexIndexBottomRight = 0;
    public int vertexIndexBottomLeft = 2;
    public int vertexIndexTopLeft = 3;

    /// <summary>
    /// Index in the followed mesh's vertex array that each corner is pinned to.
    /// </summary>
    public int vertexTopRightGoesTo = 1;
    public int vertexBottomRightGoesTo = 0;
    public int vertexBottomLeftGoesTo = 2;
    public int vertexTopLeftGoesTo = 3;

    public MeshFilter objectToFollowRmesh;
    public MeshFilter objectToFollowLmesh;

    Vector3[] newVertsPositions;

    Mesh scalableMesh;
    Mesh objectToFollowR;
    Mesh objectToFollowL;

    void Awake(){
        MeshFilter myMeshFilter = GetComponent<MeshFilter>();
        objectToFollowL = objectToFollowLmesh.mesh;
        objectToFollowR = objectToFollowRmesh.mesh;
        scalableMesh = myMeshFilter.mesh;
    }
    /// <summary>
    /// Runs after every Update, so the corners catch any movement of the followed objects made
    /// earlier in the same frame.
    /// </summary>
    void LateUpdate() {
        // Re-read every frame, so vertices beyond the four pinned corners keep their current
        // positions.
        newVertsPositions = scalableMesh.vertices;

        //Sets quad coordinates
        //From coordinate of left image to this object                                                      //Transform that vertex coordinate to World Space, since it will be treated like a normal Unity object
        newVertsPositions[vertexIndexBottomRight]   = transform.InverseTransformPoint(objectToFollowRmesh.transform.TransformPoint(objectToFollowR.vertices[vertexBottomRightGoesTo]));
        newVertsPositions[vertexIndexTopRight]      = transform.InverseTransformPoint(objectToFollowRmesh.transform.TransformPoint(objectToFollowR.vertices[vertexTopRightGoesTo]));
        newVertsPositions[vertexIndexBottomLeft]    = transform.InverseTransformPoint(objectToFollowLmesh.transform.TransformPoint(objectToFollowL.vertices[vertexBottomLeftGoesTo]));
        newVertsPositions[vertexIndexTopLeft]       = transform.InverseTransformPoint(objectToFollowLmesh.transform.TransformPoint(objectToFollowL.vertices[vertexTopLeftGoesTo]));

        // Writing the array back is what applies the new corner positions to the mesh.
        scalableMesh.vertices = newVertsPositions;
    }
    /// <summary>
    /// Editor aid that labels the first four vertices of the shared mesh in world space with icons
    /// named "Numbers_" plus a digit; vertex 0 gets icon 8.
    /// </summary>
    void OnDrawGizmosSelected() {
        MeshFilter myMeshFilter = GetComponent<MeshFilter>();
        scalableMesh = myMeshFilter.sharedMesh;
        if(scalableMesh){
            Gizmos.DrawIcon(transform.TransformPoint(scalableMesh.vertices[0]),"Numbers_"+8);
            Gizmos.DrawIcon(transform.TransformPoint(scalableMesh.vertices[1]),"Numbers_"+1);
            Gizmos.DrawIcon(transform.TransformPoint(scalableMesh.vertices[2]),"Numbers_"+2);
            Gizmos.DrawIcon(transform.TransformPoint(scalableMesh.vertices[3]),"Numbers_"+3);
        }
    }
}
