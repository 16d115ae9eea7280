// Stand-in for the Dreamteck Splines asset: the component that holds a spline's points (kept in the
// object's local space) and gives the curve through them in world space.
using System.Linq;
using UnityEngine;

namespace Dreamteck.Splines
{
    public class SplineComputer : MonoBehaviour
    {
        public enum Space { World, Local }

        /// <summary>A closed spline joins its last point back to the first; a follower then goes round it.</summary>
        public bool isClosed;

        SplinePoint[] points = new SplinePoint[0];
        Spline curve;
        Vector3[] curvePoints;
        bool curveClosed;

        public SplinePoint[] GetPoints(Space space)
        {
            var copy = (SplinePoint[])points.Clone();
            if (space == Space.World)
                for (int i = 0; i < copy.Length; i++) copy[i].position = transform.TransformPoint(copy[i].position);
            return copy;
        }

        public void SetPoints(SplinePoint[] points, Space space)
        {
            var copy = (SplinePoint[])points.Clone();
            if (space == Space.World)
                for (int i = 0; i < copy.Length; i++) copy[i].position = transform.InverseTransformPoint(copy[i].position);
            this.points = copy;
        }

        /// <summary>The curve through the points in world space, built again when the points or the object move.</summary>
        internal Spline Curve
        {
            get
            {
                Vector3[] world = points.Select(p => transform.TransformPoint(p.position)).ToArray();
                if (curve == null || curveClosed != isClosed || !world.SequenceEqual(curvePoints))
                {
                    curve = new Spline(world, isClosed);
                    curvePoints = world;
                    curveClosed = isClosed;
                }
                return curve;
            }
        }
    }
}
