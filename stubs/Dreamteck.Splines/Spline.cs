// Stand-in for the Dreamteck Splines asset: the curve. A Catmull-Rom spline through the points, sampled
// into a fine polyline whose cumulative lengths give the arc-length parametrisation: percent 0.5 is half
// way along the length, so moving by metres moves that distance along the curve.
using System;
using UnityEngine;

namespace Dreamteck.Splines
{
    public class Spline
    {
        public enum Direction { Forward = 1, Backward = -1 }

        const int StepsPerSegment = 32;
        readonly Vector3[] samples;
        readonly float[] lengths;

        internal float Length => lengths[lengths.Length - 1];

        internal Spline(Vector3[] points, bool closed)
        {
            int n = points.Length;
            if (n < 2)
            {
                samples = n == 1 ? new[] { points[0] } : new[] { Vector3.zero };
                lengths = new[] { 0f };
                return;
            }
            int segments = closed ? n : n - 1;
            samples = new Vector3[segments * StepsPerSegment + 1];
            lengths = new float[samples.Length];
            Vector3 P(int i)
            {
                if (closed) return points[((i % n) + n) % n];
                if (i < 0) return 2f * points[0] - points[1];
                if (i >= n) return 2f * points[n - 1] - points[n - 2];
                return points[i];
            }
            int k = 0;
            for (int s = 0; s < segments; s++)
                for (int j = 0; j < StepsPerSegment || (s == segments - 1 && j == StepsPerSegment); j++)
                {
                    samples[k] = CatmullRom(P(s - 1), P(s), P(s + 1), P(s + 2), (float)j / StepsPerSegment);
                    if (k > 0) lengths[k] = lengths[k - 1] + Vector3.Distance(samples[k - 1], samples[k]);
                    k++;
                }
        }

        static Vector3 CatmullRom(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
        {
            float t2 = t * t, t3 = t2 * t;
            return 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (3f * p1 - p0 - 3f * p2 + p3) * t3);
        }

        internal SplineSample Evaluate(double percent)
        {
            var sample = new SplineSample { percent = percent, position = samples[0], forward = Vector3.forward };
            if (samples.Length < 2) return sample;
            float d = (float)(Math.Clamp(percent, 0.0, 1.0) * Length);
            int i = Array.BinarySearch(lengths, d);
            if (i < 0) i = ~i - 1;
            i = Math.Clamp(i, 0, samples.Length - 2);
            // Skips zero-length pieces (repeated points) to find a direction.
            int j = i;
            while (j < samples.Length - 2 && lengths[j + 1] - lengths[j] < 1e-6f) j++;
            float piece = lengths[i + 1] - lengths[i];
            sample.position = piece > 1e-6f ? Vector3.Lerp(samples[i], samples[i + 1], (d - lengths[i]) / piece) : samples[i];
            Vector3 dir = samples[j + 1] - samples[j];
            if (dir.sqrMagnitude > 1e-12f) sample.forward = dir.normalized;
            return sample;
        }
    }
}
