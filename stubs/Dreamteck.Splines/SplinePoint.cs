// Stand-in for the Dreamteck Splines asset (namespace Dreamteck.Splines): a control point of a spline.
using UnityEngine;

namespace Dreamteck.Splines
{
    public struct SplinePoint
    {
        public Vector3 position;

        public SplinePoint(Vector3 position) { this.position = position; }

        public void SetPosition(Vector3 pos) { position = pos; }
    }
}
