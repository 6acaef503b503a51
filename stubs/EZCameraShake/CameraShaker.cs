// Stand-in for the EZ Camera Shake add-on's CameraShaker: fading noise shakes offset this object's transform.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EZCameraShake
{
    public class CameraShaker : MonoBehaviour
    {
        class Shake
        {
            public float magnitude, roughness, fadeInTime, fadeOutTime, fade, tick;
            public Vector3 posInfluence, rotInfluence, seed;
            public CameraShakeState state;
        }

        readonly List<Shake> shakes = new List<Shake>();
        readonly System.Random random = new System.Random();
        Vector3 posOffset;
        Vector3 rotOffset;

        /// <summary>
        /// Returns nothing here, while EZ Camera Shake's ShakeOnce returns the CameraShakeInstance
        /// it starts.
        /// </summary>
        public void ShakeOnce(float magnitude, float roughness, float fadeInTime, float fadeOutTime, Vector3 posInfluence, Vector3 rotInfluence)
        {
            shakes.Add(new Shake
            {
                magnitude = magnitude,
                roughness = roughness,
                fadeInTime = fadeInTime,
                fadeOutTime = fadeOutTime,
                posInfluence = posInfluence,
                rotInfluence = rotInfluence,
                fade = fadeInTime > 0 ? 0 : 1,
                state = fadeInTime > 0 ? CameraShakeState.FadingIn : CameraShakeState.FadingOut,
                seed = new Vector3(Seed(), Seed(), Seed()),
            });
        }

        // Ends every shake and puts the transform back where the shakes found it.
        public void StopShake()
        {
            shakes.Clear();
            Apply(Vector3.zero, Vector3.zero);
        }

        void Update()
        {
            if (shakes.Count == 0)
            {
                return;
            }
            float dt = Time.deltaTime;
            Vector3 pos = Vector3.zero, rot = Vector3.zero;
            foreach (Shake s in shakes)
            {
                if (s.state == CameraShakeState.FadingIn)
                {
                    s.fade += dt / s.fadeInTime;
                    if (s.fade >= 1)
                    {
                        s.fade = 1;
                        s.state = CameraShakeState.FadingOut;
                    }
                }
                else
                {
                    s.fade = s.fadeOutTime > 0 ? s.fade - dt / s.fadeOutTime : 0;
                    if (s.fade <= 0)
                    {
                        s.fade = 0;
                        s.state = CameraShakeState.Inactive;
                    }
                }
                s.tick += dt * s.roughness;
                float m = s.magnitude * s.fade;
                float nx = Noise(s.tick, s.seed.x) * m, ny = Noise(s.tick, s.seed.y) * m, nz = Noise(s.tick, s.seed.z) * m;
                pos += new Vector3(nx * s.posInfluence.x, ny * s.posInfluence.y, nz * s.posInfluence.z);
                rot += new Vector3(nx * s.rotInfluence.x, ny * s.rotInfluence.y, nz * s.rotInfluence.z);
            }
            shakes.RemoveAll(s => s.state == CameraShakeState.Inactive);
            Apply(pos, rot);
        }

        // Moves the transform by the change of the shake offset, so other movers of it keep working.
        void Apply(Vector3 pos, Vector3 rot)
        {
            transform.localPosition += pos - posOffset;
            transform.eulerAngles += rot - rotOffset;
            posOffset = pos;
            rotOffset = rot;
        }

        float Seed()
        {
            return (float)random.NextDouble() * 100;
        }

        /// <summary>
        /// A product of sine and cosine stands in for the Perlin noise that EZ Camera Shake
        /// samples.
        /// </summary>
        static float Noise(float t, float seed)
        {
            return (float)(Math.Sin(t * 2.3 + seed) * Math.Cos(t * 1.7 + seed * 0.5));
        }
    }
}
