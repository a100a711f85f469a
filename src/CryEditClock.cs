using UnityEngine;

// The clock an effect runs on: UnityEngine.Time while playing, otherwise a clock
// that is advanced by hand through Advance().
public static class CryEditClock
{
    public static int Frame =>
        UnityEngine.Application.isPlaying ? UnityEngine.Time.frameCount : s_frame;
    public static float Dt =>
        UnityEngine.Application.isPlaying ? UnityEngine.Time.deltaTime : s_dt;

    public static float Now =>
        UnityEngine.Application.isPlaying ? UnityEngine.Time.time : (float)s_now;

    private static double s_now;

    private static int s_frame = 0;
    private static float s_dt = 0.016f;
    private static double s_last;

    // Advances the clock to wall-clock time t; calls closer than 2 ms to the last one are ignored.
    public static void Advance(double t)
    {
        // Calls within 2 ms of the previous one, or going backwards in time, change nothing, so
        // frame and delta only move on a real step.
        if (t - s_last <= 0.002) return;

        s_frame += 1;
        // The step is clamped to 0.1 ms..100 ms; a 0.5 s gap after a pause still yields a Dt of
        // 0.1.
        s_dt = UnityEngine.Mathf.Clamp((float)(t - s_last), 0.0001f, 0.1f);
        s_last = t;
        s_now = t;
    }
}
