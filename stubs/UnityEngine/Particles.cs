// Stand-in for Unity's UnityEngine (particles): ParticleSystem with main/shape modules and MinMaxCurve/MinMaxGradient; nothing is drawn, play state is kept.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Only two of Unity's curve modes exist here: Curve (1) and TwoCurves (2) are missing, and the
    /// gradient enum below has only Color.
    /// </summary>
    public enum ParticleSystemCurveMode { Constant = 0, TwoConstants = 3 }
    public enum ParticleSystemGradientMode { Color = 0 }

    public class ParticleSystem : Component
    {
        // Module state lives in plain fields of the component; the module structs are views on it, as in Unity.
        MinMaxGradient m_StartColor = new MinMaxGradient(Color.white);
        MinMaxCurve m_StartSize = new MinMaxCurve(1f);
        MinMaxCurve m_StartSpeed = new MinMaxCurve(5f);
        float m_ShapeRadius = 1f;
        bool m_Playing;
        float m_PlayTime;

        public MainModule main => new MainModule(this);
        public ShapeModule shape => new ShapeModule(this);

        public void Play() => Play(true);
        public void Play(bool withChildren)
        {
            // This only marks the systems as playing and records the start time; unlike Unity, no
            // particles are emitted.
            m_Playing = true; m_PlayTime = Time.time;
            if (withChildren) foreach (var ps in GetComponentsInChildren<ParticleSystem>()) if (ps != this) { ps.m_Playing = true; ps.m_PlayTime = Time.time; }
        }

        public struct MainModule
        {
            readonly ParticleSystem m_PS;
            internal MainModule(ParticleSystem ps) { m_PS = ps; }
            public MinMaxGradient startColor { get => m_PS.m_StartColor; set => m_PS.m_StartColor = value; }
            public MinMaxCurve startSize { get => m_PS.m_StartSize; set => m_PS.m_StartSize = value; }
            public MinMaxCurve startSpeed { get => m_PS.m_StartSpeed; set => m_PS.m_StartSpeed = value; }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem m_PS;
            internal ShapeModule(ParticleSystem ps) { m_PS = ps; }
            public float radius { get => m_PS.m_ShapeRadius; set => m_PS.m_ShapeRadius = value; }
        }

        [Serializable]
        public struct MinMaxCurve
        {
            public ParticleSystemCurveMode mode;
            public float constant, constantMin, constantMax;
            public MinMaxCurve(float constant) { mode = ParticleSystemCurveMode.Constant; this.constant = constant; constantMin = constant; constantMax = constant; }
            public MinMaxCurve(float min, float max) { mode = ParticleSystemCurveMode.TwoConstants; constant = max; constantMin = min; constantMax = max; }
        }

        [Serializable]
        public struct MinMaxGradient
        {
            public ParticleSystemGradientMode mode;
            public Color color, colorMin, colorMax;
            public MinMaxGradient(Color color) { mode = ParticleSystemGradientMode.Color; this.color = color; colorMin = color; colorMax = color; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }
    }
}
