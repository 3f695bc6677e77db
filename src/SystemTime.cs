/*
 * Exposes, through a lazily created singleton, the real time between consecutive LateUpdate calls,
 * measured with a Stopwatch so it is unaffected by Time.timeScale.
 */
using UnityEngine;

public class SystemTime : MonoBehaviour
{
private static SystemTime _instance;

private double _frameTimerPrevSample;
private System.Diagnostics.Stopwatch _frameTimer;
private float _deltaTime;

public static float deltaTime
{
    get
    {
        if (_instance == null)
            _instance = Support.CreateObject<SystemTime>();
        return _instance._deltaTime;
    }
}

private void OnEnable()
{
    // Frame timer
    _frameTimer = new System.Diagnostics.Stopwatch();
    _frameTimer.Start();
    _frameTimerPrevSample = 0;
    _deltaTime = 0;
}

private void OnDisable()
{
    _frameTimer.Stop();
}

private void LateUpdate()
{
    // Before the first LateUpdate the value is 0, and the first delta counts from OnEnable, which
    // restarts the timer.
    double frameTimerCurSample = _frameTimer.Elapsed.TotalSeconds;
    _deltaTime = (float)(frameTimerCurSample - _frameTimerPrevSample);
    _frameTimerPrevSample = frameTimerCurSample;
}

}
