// Stand-in for the engine's player loop, driven by the host and tests (nothing in the game calls it):
// Frame() runs one frame, Run(seconds) runs frames, Reset() drops everything for the next test.
using System;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        const float DefaultFrameDeltaTime = 1f / 60f;

        // Unscaled length of one frame (capped by Time.maximumDeltaTime).
        public static float FrameDeltaTime { get; set; } = DefaultFrameDeltaTime;

        // Set by Application.Quit().
        public static bool QuitRequested { get; set; }

        internal static bool InFrame { get; private set; }

        // One frame: Start for new behaviours, fixed steps (FixedUpdate, physics, WaitForFixedUpdate), Start again for
        // behaviours created there, Update, Invoke, coroutines, pending scene loads, LateUpdate, WaitForEndOfFrame, destroys.
        public static void Frame()
        {
            if (InFrame)
            {
                return;
            }
            InFrame = true;
            try
            {
                float dt = Math.Min(FrameDeltaTime, Time.maximumDeltaTime);
                Time.s_FrameCount++;
                Time.s_UnscaledDeltaTime = dt;
                Time.s_UnscaledTime += dt;
                Time.s_DeltaTime = dt * Time.timeScale;
                Time.s_Time += Time.s_DeltaTime;

                Engine.RunStarts();
                while (Time.s_FixedTime + Time.fixedDeltaTime <= Time.s_Time + 1e-6)
                {
                    Time.s_FixedTime += Time.fixedDeltaTime;
                    Time.s_InFixedStep = true;
                    try
                    {
                        Engine.RunUpdate("FixedUpdate");
                        Physics2D.Step(Time.fixedDeltaTime);
                        Engine.RunCoroutines(Engine.FixedPhase);
                    }
                    finally
                    {
                        Time.s_InFixedStep = false;
                    }
                }
                Engine.RunStarts();
                Engine.RunUpdate("Update");
                Engine.RunInvokes();
                Engine.RunCoroutines(Engine.UpdatePhase);
                SceneManager.ProcessPending();
                Engine.RunUpdate("LateUpdate");
                Engine.RunCoroutines(Engine.EndOfFramePhase);
                UI.LayoutRebuilder.RebuildMarkedLayouts();
                Engine.ProcessDestroys();
                Engine.Compact();
            }
            finally
            {
                InFrame = false;
            }
        }

        // Runs frames until this much unscaled time has passed.
        public static void Run(float seconds)
        {
            if (FrameDeltaTime <= 0f)
            {
                return;
            }
            double end = Time.s_UnscaledTime + seconds;
            while (Time.s_UnscaledTime + 1e-6 < end)
            {
                Frame();
            }
        }

        // Drops every object without sending messages (they all compare equal to null afterwards), stops coroutines,
        // invokes and pending destroys, unloads every scene and forgets pending loads and scene event subscribers,
        // rewinds Time to frame 0 with default settings (timeScale 1, fixedDeltaTime 0.02) and FrameDeltaTime to 1/60,
        // clears QuitRequested and resets Physics2D settings, shader globals, input, Rewired players and marked layouts, and reseeds Random with 0. Kept: the host's scene build list, Application settings and the Debug sink.
        public static void Reset()
        {
            Engine.Reset();
            SceneManager.ResetScenes();
            Physics2D.Reset();
            Shader.ResetGlobals();
            Input.ResetInputAxes();
            Rewired.ReInput.Reset();
            UI.LayoutRebuilder.ClearMarkedLayouts();
            Time.ResetClock();
            Random.InitState(0);
            FrameDeltaTime = DefaultFrameDeltaTime;
            QuitRequested = false;
        }
    }
}
