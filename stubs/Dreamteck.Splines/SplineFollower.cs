// Stand-in for the Dreamteck Splines asset: the component that places its object on a spline. The follower
// keeps a percent of the spline's length within [clipFrom, clipTo]; Move goes a distance in metres in its
// direction (round and round on a closed spline, stopping at the ends of an open one). The object sits at
// the percent, shifted by motion.offset (x to the right of the spline, y up), facing the way it travels,
// turned further by motion.rotationOffset (Euler degrees).
using System;
using UnityEngine;

namespace Dreamteck.Splines
{
    public struct TransformModule
    {
        public Vector2 offset;
        public Vector3 rotationOffset;
    }

    public class SplineFollower : MonoBehaviour
    {
        public SplineComputer spline;
        public double clipFrom = 0.0, clipTo = 1.0;
        public Spline.Direction direction = Spline.Direction.Forward;
        public TransformModule motion;
        double percent;

        double Percent => Math.Clamp(percent, Math.Min(clipFrom, clipTo), Math.Max(clipFrom, clipTo));

        /// <summary>Where the follower is: percent is of the whole spline's length.</summary>
        public SplineSample result => spline == null ? new SplineSample { percent = Percent } : spline.Curve.Evaluate(Percent);

        public void Move(float distance)
        {
            if (spline == null) return;
            float length = spline.Curve.Length;
            if (length <= 0f) return;
            double p = Percent + distance / length * (int)direction, span = clipTo - clipFrom;
            if (spline.isClosed && span > 0) p = clipFrom + ((p - clipFrom) % span + span) % span;
            percent = p;
            Place();
        }

        /// <summary>Puts the follower at a percent of its clip range (0 = clipFrom, 1 = clipTo).</summary>
        public void SetPercent(double percent, bool checkTriggers)
        {
            this.percent = clipFrom + percent * (clipTo - clipFrom);
            Place();
        }

        void LateUpdate() => Place();

        void Place()
        {
            if (spline == null) return;
            SplineSample s = result;
            Vector3 right = Vector3.Cross(Vector3.up, s.forward).normalized;
            if (right.sqrMagnitude < 0.5f) right = Vector3.right;
            Vector3 up = Vector3.Cross(s.forward, right);
            transform.position = s.position + right * motion.offset.x + up * motion.offset.y;
            Vector3 facing = direction == Spline.Direction.Forward ? s.forward : -s.forward;
            transform.rotation = Quaternion.LookRotation(facing, up) * Quaternion.Euler(motion.rotationOffset);
        }
    }
}
