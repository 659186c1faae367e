/*
 * Keeps separate lists of timed rumble requests for the left and right gamepad motors. Callers
 * queue requests with StartNewLeftVibration or StartNewRightVibration, and UpdateVibrations, which
 * PlayerController calls each Update with the current gamepad, drops requests whose duration and
 * fade window have both passed. It then sums the values of the remaining requests per side and
 * sends the two sums to the motors. Each request records Time.time when it is created, so all
 * timing is in game time.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Plain data for one request: a motor value that is kept for the duration, then for a further fade
/// window, before the request is removed.
/// </summary>
public class GamepadVibration
{
    public GamepadVibration(float flVibrationValue, float flVibrationDuration, float flVibrationFadeDuration)
    {
        m_flVibrationValue = flVibrationValue;
        m_flVibrationDuration = flVibrationDuration;
        m_flVibrationFadeDuration = flVibrationFadeDuration;
        // The start time is taken at construction, so a request begins counting as soon as it is
        // queued.
        m_flVibrationStartTime = Time.time;
    }
    public float m_flVibrationValue;
    public float m_flVibrationDuration;
    public float m_flVibrationFadeDuration;
    public float m_flVibrationStartTime;
}

public class GamepadVibrator : MonoBehaviour
{
    /// <summary>
    /// The lists grow with every queued request and shrink only when UpdateVibrations expires
    /// entries or a stop-all call clears them.
    /// </summary>
    List<GamepadVibration> m_LeftVibrations = new List<GamepadVibration>();
    List<GamepadVibration> m_RightVibrations = new List<GamepadVibration>();

    /// <summary>
    /// With bStopAllPrevious set, earlier left requests are dropped so only the new one drives that
    /// motor.
    /// </summary>
    public void StartNewLeftVibration(float flLeftVibrationValue, float flVibrationDuration, float flFadeDuration, bool bStopAllPrevious = false)
    {
        if (bStopAllPrevious)
        {
            m_LeftVibrations.Clear();
        }
        
        GamepadVibration newLeftVibration = new GamepadVibration(flLeftVibrationValue, flVibrationDuration, flFadeDuration);

        m_LeftVibrations.Add(newLeftVibration);
    }

    public void StartNewRightVibration(float flRightVibrationValue, float flVibrationDuration, float flFadeDuration, bool bStopAllPrevious = false)
    {
        if (bStopAllPrevious)
        {
            m_RightVibrations.Clear();
        }
        
        GamepadVibration newRightVibration = new GamepadVibration(flRightVibrationValue, flVibrationDuration, flFadeDuration);

        m_RightVibrations.Add(newRightVibration);
    }

    public void UpdateVibrations(Gamepad gamepad)
    {
        // A missing gamepad only logs a warning; the lists are still aged and pruned below.
        if (gamepad == null)
        {
            Debug.LogWarning("No gamepad found for controller vibrations.");
        }

        float flLeftMotorValue = 0.0f;
        float flRightMotorValue = 0.0f;

        //Update left
        for (int iLoop = 0; iLoop < m_LeftVibrations.Count; iLoop++)
        {
            float flVibrationStrength = m_LeftVibrations[iLoop].m_flVibrationValue;
            
            //Check and see if we need to fade away this vibration
            if (Time.time > m_LeftVibrations[iLoop].m_flVibrationDuration + m_LeftVibrations[iLoop].m_flVibrationStartTime)
            {
                float flVibrationTime = m_LeftVibrations[iLoop].m_flVibrationDuration + m_LeftVibrations[iLoop].m_flVibrationStartTime;
                // The fraction of the fade window still left, 1 at the end of the duration and 0
                // once the fade has elapsed. Example: duration 0.45 and fade 0.2 started at 10
                // give (10.55 - 10.45) / 0.2 = 0.5 at 10.55, so the fraction is 0.5. With a zero
                // fade the division yields negative infinity one frame past the end, so the entry
                // is removed at once.
                float flVibratinFade = 1.0f - ((Time.time - flVibrationTime) / m_LeftVibrations[iLoop].m_flVibrationFadeDuration);
                flVibratinFade = Mathf.Max(0.0f, flVibratinFade);
                
                //Remove it, it has faded to nothing
                if (flVibratinFade <= 0.0f)
                {
                    m_LeftVibrations.RemoveAt(iLoop);
                    // Steps the index back after removal so the entry that shifted into this slot
                    // is checked too.
                    iLoop--;
                    continue;
                }
            }
            
            // Each kept entry adds its full value, so overlapping requests add up.
            flLeftMotorValue += flVibrationStrength;
        }
        
        //Update right
        for (int iLoop = 0; iLoop < m_RightVibrations.Count; iLoop++)
        {
            float flVibrationStrength = m_RightVibrations[iLoop].m_flVibrationValue;
            
            //Check and see if we need to fade away this vibration
            if (Time.time > m_RightVibrations[iLoop].m_flVibrationDuration + m_RightVibrations[iLoop].m_flVibrationStartTime)
            {
                float flVibrationTime = m_RightVibrations[iLoop].m_flVibrationDuration + m_RightVibrations[iLoop].m_flVibrationStartTime;
                float flVibratinFade = 1.0f - ((Time.time - flVibrationTime) / m_RightVibrations[iLoop].m_flVibrationFadeDuration);
                flVibratinFade = Mathf.Max(0.0f, flVibratinFade);
                
                //Remove it, it has faded to nothing
                if (flVibratinFade <= 0.0f)
                {
                    m_RightVibrations.RemoveAt(iLoop);
                    iLoop--;
                    continue;
                }
            }
            
            flRightMotorValue += flVibrationStrength;
        }
        
        //Handle processing
        if (gamepad != null)
        {
            gamepad.SetMotorSpeeds(flLeftMotorValue, flRightMotorValue);
        }
    }
}
