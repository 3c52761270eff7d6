/*
 * Scales the point count of a Bezier line to the distance between its start and end each fixed
 * step.
 */
using RoR2;
using UnityEngine;

namespace Escanor
{
    class BezierCurveLineScaler : BezierCurveLine
    {
        private int size = 98;

        private void FixedUpdate()
        {
            // Remaps a distance of 0–280 onto 24–98 points, so 140 gives 61. The vertex list keeps
            // one more entry than the line has positions.
            size = Mathf.RoundToInt(Util.Remap(Vector3.Distance(transform.position, endTransform.position), 0, 280, 24, 98));
            if (lineRenderer.numPositions != size)
            {
                lineRenderer.numPositions = size;
                System.Array.Resize(ref vertexList, size + 1);
            }
        }
    }
}
