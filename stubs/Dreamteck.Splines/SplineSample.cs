// Stand-in for the Dreamteck Splines asset: a point evaluated on a spline, at a percent of its length.
using UnityEngine;

namespace Dreamteck.Splines
{
    public struct SplineSample
    {
        public Vector3 position;
        public Vector3 forward;
        public double percent;
    }
}
