/*
 * Draws a Bezier curve through a set of Transforms as line renderer vertices each frame while the
 * line is shown. It can also clamp the end point horizontally to a maximum distance from the
 * start. Start sizes the scratch arrays and vertex count, ShowLine and HideLine toggle drawing,
 * and LateUpdate clamps and then redraws.
 */
using UnityEngine;

public class LineRendererDummyAnimation : MonoBehaviour
{
    public Transform[] dummyBezierPoints;
    public int lineSegmentCount = 6;
    public LineRenderer lineRenderer;

    private float increaseAmount;

    private float t;
    /// <summary>
    /// These scratch arrays are sized by lineSegmentCount but indexed by control point, so there
    /// must be no more control points than segments.
    /// </summary>
    private Vector3[] intermediateSegments;
    private Vector3[] tempControlPointsPositions;
    private int bezierPointsLength;
    /// <summary>
    /// The value 1000 turns the length clamp off.
    /// </summary>
    private float maxLineLength = 1000;

    /// <summary>
    /// Needs Start to have run first, because it writes into the arrays Start allocates.
    /// </summary>
    public void ShowLine(float aMaxLineLength = 1000) {
        maxLineLength = aMaxLineLength;
        ResetTempPoints();
        lineRenderer.enabled = true;
    }


    private void ResetTempPoints() {
        var pos = dummyBezierPoints[0].position;
        for (var i = 0; i < lineSegmentCount; i++) {
            intermediateSegments[i] = pos;
            tempControlPointsPositions[i] = pos;
        }
    }

    public void LimitLineLength(float maxLength) {
        maxLineLength = maxLength;
    }

    public Vector3 EndPointPosition {
        get {
            return dummyBezierPoints[dummyBezierPoints.Length - 1].position;
        }
    }

    public Vector3 StartPointPosition {
        get {
            return dummyBezierPoints[0].position;
        }
    }

    private void LateUpdate()
    {
        if (maxLineLength != 1000)
        {
            // Clamps on the end point's own side. With start x 2 and max 5, an end at x 10 moves
            // to 7 and one at x -10 moves to -3. This moves the real Transform, not only the drawn
            // line.
            if (dummyBezierPoints[dummyBezierPoints.Length - 1].position.x 
                - dummyBezierPoints[0].position.x > 0)
            {
                dummyBezierPoints[dummyBezierPoints.Length - 1].position = new Vector3(
                Mathf.Min(dummyBezierPoints[0].position.x + maxLineLength, dummyBezierPoints[dummyBezierPoints.Length - 1].position.x),
                dummyBezierPoints[dummyBezierPoints.Length - 1].position.y,
                dummyBezierPoints[dummyBezierPoints.Length - 1].position.z);
            }
            else
            {
                dummyBezierPoints[dummyBezierPoints.Length - 1].position = new Vector3(
                    Mathf.Max(dummyBezierPoints[0].position.x - maxLineLength, dummyBezierPoints[dummyBezierPoints.Length - 1].position.x),
                    dummyBezierPoints[dummyBezierPoints.Length - 1].position.y,
                    dummyBezierPoints[dummyBezierPoints.Length - 1].position.z);
            }

        }
        CustomUpdate();
    }
    public void HideLine() {
        lineRenderer.enabled = false;
    }

    // Use this for initialization
    private void Start()
    {
        intermediateSegments = new Vector3[lineSegmentCount];
        tempControlPointsPositions = new Vector3[lineSegmentCount];
        increaseAmount = 1f / lineSegmentCount;
        lineRenderer.SetVertexCount(lineSegmentCount + 1);
        bezierPointsLength = dummyBezierPoints.Length;

    }

    /// <summary>
    /// Uses De Casteljau evaluation: each pass blends every point with its neighbour. After one
    /// pass fewer than the point count, index 0 holds the curve point. With three points and t 0.5,
    /// that is the midpoint of the two edge midpoints.
    /// </summary>
    private Vector3 PointOnBezierCurveAt(float t, Vector3[] bezierControlPointsPositions) {
         
        intermediateSegments[0] = bezierControlPointsPositions[0];
        intermediateSegments[bezierPointsLength - 1] = bezierControlPointsPositions[bezierPointsLength - 1];
     
        for (int i = 1; i < bezierPointsLength - 1; i++) {
            intermediateSegments[i] = bezierControlPointsPositions[i];
        }
     
        for (int j = 1; j < bezierPointsLength; j++) {
            for (int i = 0; i < bezierPointsLength - j; i++) {
                 intermediateSegments[i] = (1 - t) * intermediateSegments[i] + t * intermediateSegments[i + 1];
            }
        }
     
        return(intermediateSegments[0]);
    }

    private void CustomUpdate() {
        if (lineRenderer.enabled) {
            lineRenderer.SetPosition(0, dummyBezierPoints[0].position);
            lineRenderer.SetPosition(lineSegmentCount, dummyBezierPoints[bezierPointsLength - 1].position);
             // Vertices 0 and lineSegmentCount take the exact ends, and the loop fills the inner
             // vertices at t = k / lineSegmentCount. With 6 segments, t runs from 1/6 to 5/6 into
             // indices 1 to 5.
             t = increaseAmount;
            int index = 1;
            for (int i = 0; i < bezierPointsLength; i++) {
                tempControlPointsPositions[i] = dummyBezierPoints[i].position;
             }
             while (t < 1) {
           
                lineRenderer.SetPosition(index, PointOnBezierCurveAt(t, tempControlPointsPositions));
                index += 1;
                t += increaseAmount;
            }
        }
     }

}
